/*
 * Checks PrinterInfo against a printer that Machine installs fresh before each test through the
 * printui command. The new registry entry for that printer holds a 220-byte Default DevMode set to
 * A4 and colour. Each test reads or edits that printer's key under Print\Printers directly, then
 * compares it with what PrinterInfo reads, saves or copies.
 */
using System;
using CalneTia.Native.Printer;
using CalneTia.Printer;
using Microsoft.Win32;
using Xunit;

namespace CalneTia.Tests
{
    /// <summary>A printer's defaults in its registry DEVMODE (W3's model, L2).</summary>
    public class PrinterInfoTests
    {
        private readonly string queue;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from one queue,
        /// Info_Printer, the name AddPrinter returns after replacing the space.
        /// </summary>
        public PrinterInfoTests()
        {
            Machine.RemoveAllPrinters();
            queue = Machine.AddPrinter("Info Printer");
        }

        private RegistryKey Key(bool writable = false)
        {
            return Registry.LocalMachine.OpenSubKey(Machine.Printers + @"\" + queue, writable);
        }

        [Fact]
        public void W3_Reads_the_devmode_and_saves_colour_paper_and_available_papers()
        {
            var info = PrinterInfo.GetPrinter(queue);
            Assert.Equal(DMCOLOR.Color, info.Setting.ColorMode);
            Assert.Equal(DMPAPER.A4, info.Setting.DefaultSize);
            Assert.Equal(new[] { DMPAPER.A4 }, info.Setting.AvailableSize);

            info.SaveSetting(new PrinterSetting { ColorMode = DMCOLOR.Monochrome, DefaultSize = DMPAPER.B4, AvailableSize = new[] { DMPAPER.A3, DMPAPER.B4 } });
            using (var key = Key())
            {
                // Available papers go into a value of their own, two bytes per paper for the two
                // saved here.
                Assert.Equal(new byte[] { 0, 8, 0, 12 }, key.GetValue("AvailablePapers"));
                var devmode = (byte[])key.GetValue("Default DevMode");
                Assert.Equal(220, devmode.Length);
                // Offsets 78 and 92 are where Spooler.NewDevmode puts dmPaperSize and dmColor, so
                // the saved default paper and colour land in the devmode itself, and its 220-byte
                // size is kept.
                Assert.Equal(12, BitConverter.ToInt16(devmode, 78));
                Assert.Equal(1, BitConverter.ToInt16(devmode, 92));
            }
            var read = PrinterInfo.GetPrinter(queue).Setting;
            Assert.Equal(DMCOLOR.Monochrome, read.ColorMode);
            Assert.Equal(new[] { DMPAPER.A3, DMPAPER.B4 }, read.AvailableSize);
        }

        [Fact]
        public void The_default_paper_is_always_available()
        {
            // Only A3 is stored, yet A4, the devmode's default paper, comes back as available too.
            using (var key = Key(true))
                key.SetValue("AvailablePapers", new byte[] { 0, 8 });
            Assert.Equal(new[] { DMPAPER.A3, DMPAPER.A4 }, PrinterInfo.GetPrinter(queue).Setting.AvailableSize);
        }

        [Fact]
        public void A_printer_without_a_devmode_asks_for_its_driver_again()
        {
            using (var key = Key(true))
                key.DeleteValue("Default DevMode");
            var error = Assert.Throws<PrinterException>(() => PrinterInfo.GetPrinter(queue));
            Assert.Equal("프린터 드라이버 재설치 요망", error.Message);
            // The same missing value makes copying to the user return false rather than throw.
            Assert.False(PrinterInfo.CopyDefaultSettingToUser(queue));
        }

        [Fact]
        public void L2_Enumerates_printers_and_copies_the_default_to_the_user()
        {
            Assert.Contains(queue.ToLowerInvariant(), PrinterInfo.EnumPrinters());
            // The seeded per-user key is removed first, so the copy has to create it.
            Registry.CurrentUser.DeleteSubKeyTree(@"Printers\DevModePerUser", false);
            Assert.True(PrinterInfo.CopyDefaultSettingToUser(queue));
            using (var perUser = Registry.CurrentUser.OpenSubKey(@"Printers\DevModePerUser"))
            using (var key = Key())
                Assert.Equal(key.GetValue("Default DevMode"), perUser.GetValue(queue));
        }
    }
}
