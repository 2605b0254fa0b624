/*
 * Drives SettingModel and the PrinterManagement, PortManagement and DriverManagement classes
 * against printers made through Machine. Results are checked in CUPS through Machine.Queues and
 * Machine.DefaultQueue, in the registry and in WMI queries. The constructor empties CUPS before
 * each test, so list and Single() assertions see only the printers that test adds. Entries written
 * under the stored-printer keys outlive a test, because every test shares one registry folder and
 * runs one at a time.
 */
using System;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CalneTia.Printer;
using CalneTia.UI.Windows.Setting;
using Microsoft.Win32;
using Xunit;

namespace CalneTia.Tests
{
    /// <summary>The WPF program's printer work in SettingModel (P4, P5, P7, P9) and the restore calls (L1), on the spooler stand-in.</summary>
    public class PrinterModelTests
    {
        private readonly SettingModel model = new SettingModel();

        public PrinterModelTests()
        {
            Machine.RemoveAllPrinters();
            Settings.ClientSettings.Default.ClientID = "101";
        }

        [Fact]
        public async Task P4_Installed_printers_are_listed_renamed_and_removed()
        {
            var first = Machine.AddPrinter("First Printer");
            var second = Machine.AddPrinter("Second Printer");
            var listed = model.GetInstalledPrinterList();
            // AddPrinter returns queue names with spaces made underscores, so the listed names are
            // First_Printer and Second_Printer; they are sorted because the list order is not
            // asserted.
            Assert.Equal(new[] { first, second }, listed.Select(p => p.Name).OrderBy(n => n));
            Assert.All(listed, p => Assert.Equal(Machine.Model, p.Driver));

            string message;
            // The new name is given with its space, yet the check still finds the queue
            // Second_Printer and refuses.
            Assert.False(model.RenamePrinter(first, "Second Printer", out message));
            Assert.Equal("이미 같은 이름의 프린터가 있습니다.", message);
            Assert.False(model.RenamePrinter("Missing Printer", "Any Name", out message));
            Assert.Equal("다른 작업을 종료하고 다시 시도해 주십시오.", message);
            // Add2Paper Printer becomes the queue Add2Paper_Printer, which the final queue check
            // expects.
            Assert.True(model.RenamePrinter(first, "Add2Paper Printer", out message));
            Assert.Equal("프린터 이름을 변경하였습니다.", message);

            Assert.True(await model.RemovePrinter(second));
            Assert.False(await model.RemovePrinter(second));
            Assert.Equal(new[] { "Add2Paper_Printer" }, Machine.Queues());
        }

        [Fact]
        public async Task P5_Installs_an_installable_printer_under_the_given_name_as_default()
        {
            var printer = new SettingViewModel.InstallablePrinter
            {
                Name = "Lab Color", DriverUrl = "http://127.0.0.1:8390/drivers/color_laser.zip",
                Model = "Stand-in Color Laser", Port = "127.0.0.1", Inf = "x64/colorlaser.inf"
            };
            Assert.True(await model.InstallPrinter(printer, "Add2Paper Printer"));
            Assert.Equal(new[] { "Add2Paper_Printer" }, Machine.Queues());
            // The name passed in, not printer.Name, becomes the queue, and that queue is made the
            // CUPS default.
            Assert.Equal("Add2Paper_Printer", Machine.DefaultQueue());

            printer.Model = "Unlisted Model";
            Assert.True(await model.InstallPrinter(printer, "Other Printer"));
            // With the model changed, InstallPrinter still returns true, but no Other_Printer
            // queue appears and the list stays as before.
            Assert.Equal(new[] { "Add2Paper_Printer" }, Machine.Queues());
        }

        [Fact]
        public void P9_Free_printer_drivers_are_registered_by_hash()
        {
            Assert.True(model.RegisterFreePrinterList(new[] { "Free Driver", "Other Driver" }));
            // The key read here is one that Machine's seeding creates, so OpenSubKey does not
            // return null; the test expects 40 bytes for the two registered names.
            Assert.Equal(40, ((byte[])Registry.LocalMachine.OpenSubKey(@"Software\JalvaNorClient").GetValue("Exception")).Length);
            Assert.True(model.CheckFreePrinter("Other Driver"));
            Assert.False(model.CheckFreePrinter("Paid Driver"));
        }

        [Fact]
        public async Task P7_The_spool_server_connection_is_checked()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the OS pick a free port; once the listener stops, nothing accepts there,
            // so the second check must fail.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Assert.True(await model.CheckTCPConnect(IPAddress.Loopback, port));
            listener.Stop();
            Assert.False(await model.CheckTCPConnect(IPAddress.Loopback, port));
        }

        [Fact]
        public void P9_Stored_printers_and_ports_keep_their_settings_and_devmode()
        {
            var queue = Machine.AddPrinter("Stored Printer");
            Registry.LocalMachine.CreateSubKey(PortManagement.STORED_PORTS).Close();
            // Single() holds because the constructor removed every other queue; the WMI printer
            // comes from the queue AddPrinter made.
            var printer = new ManagementObjectSearcher("SELECT * FROM Win32_Printer").Get().Cast<ManagementObject>().Single();
            // A user who never changed a printer's settings has no per-user devmodes.
            Registry.CurrentUser.DeleteSubKeyTree(PrinterManagement.DEVMODEPERUSER, false);
            new PrinterManagement.Printer(printer).Store();
            var port = new ManagementClass("Win32_TCPIPPrinterPort").CreateInstance();
            port["Name"] = "IP_127.0.0.1";
            port["HostAddress"] = "127.0.0.1";
            port["Protocol"] = 1;
            port.Put();
            // GetPortList must return only the port Put above; AddPrinter writes no port entry for
            // its /r value.
            PortManagement.GetPortList().Single().Store();

            using (var stored = Registry.LocalMachine.OpenSubKey(PrinterManagement.STORED_PRINTERS + @"\" + queue))
            using (var key = Registry.LocalMachine.OpenSubKey(Machine.Printers + @"\" + queue))
            {
                Assert.Equal(Machine.Model, stored.GetValue("DriverName"));
                Assert.Equal("127.0.0.1", stored.GetValue("PortName"));
                Assert.Equal("True", stored.GetValue("EnableBIDI"));
                // With no per-user devmode, the stored Devmode is the printer's Default DevMode.
                Assert.Equal(key.GetValue("Default DevMode"), stored.GetValue("Devmode"));
            }
            using (var stored = Registry.LocalMachine.OpenSubKey(PortManagement.STORED_PORTS + @"\IP_127.0.0.1"))
                Assert.Equal("127.0.0.1", stored.GetValue("HostAddress"));

            // A network printer's name holds backslashes; it is stored as one key and read back whole.
            const string shared = @"\\print-server\lab";
            var connection = new ManagementClass("Win32_Printer").CreateInstance();
            connection["Name"] = shared;
            connection["DriverName"] = Machine.Model;
            // A per-user devmode is stored under the full backslashed name before Store runs.
            using (var perUser = Registry.CurrentUser.CreateSubKey(PrinterManagement.DEVMODEPERUSER))
                perUser.SetValue(shared, new byte[] { 4, 5, 6 });
            new PrinterManagement.Printer(connection).Store();
            using (var stored = Registry.LocalMachine.OpenSubKey(PrinterManagement.STORED_PRINTERS))
            {
                var read = stored.GetSubKeyNames().Select(name => new PrinterManagement.Printer(stored.OpenSubKey(name))).ToList();
                // Names read back from stored keys come in lower case, as the local queue's
                // comparison shows.
                Assert.Contains(queue.ToLowerInvariant(), read.Select(p => p.Name));
                Assert.True(read.Single(p => p.Name == shared).Restore());
            }
        }

        [Fact]
        public void L1_Missing_drivers_ports_and_printer_settings_are_restored()
        {
            // The stored driver differs from Test Laser, the one the printer was installed with,
            // so a successful restore shows in Printer Driver.
            const string model = "Stand-in Mono Laser", ports = @"SYSTEM\CurrentControlSet\Control\Print\Monitors\Standard TCP/IP Port\Ports";
            var queue = Machine.AddPrinter("Restored Printer");
            using (var stored = Registry.LocalMachine.CreateSubKey(PrinterManagement.STORED_PRINTERS + @"\" + queue))
            {
                stored.SetValue("DriverName", model);
                stored.SetValue("PortName", "localhost");
                // Default is true, and the test expects Restore to make this queue the CUPS
                // default.
                stored.SetValue("Default", true);
                stored.SetValue("Devmode", new byte[] { 1, 2, 3 });
            }
            using (var stored = Registry.LocalMachine.CreateSubKey(PortManagement.STORED_PORTS + @"\Restored Port"))
            {
                stored.SetValue("HostAddress", "localhost");
                stored.SetValue("Protocol", 1);
                stored.SetValue("PortNumber", 9101);
            }
            try
            {
                DriverManagement.RestoreDrivers();
                Assert.Contains(model + ",3,Windows x64", new ManagementObjectSearcher("SELECT * FROM Win32_PrinterDriver").Get().Select(d => (string)d["Name"]));

                PortManagement.RestorePorts();
                // The restored port is opened under a lower-case name; its HostName and PortNumber
                // are the values Spooler.DeviceUri reads to build a printer's address.
                using (var port = Registry.LocalMachine.OpenSubKey(ports + @"\restored port"))
                    Assert.Equal(new object[] { "localhost", 9101 }, new[] { port.GetValue("HostName"), port.GetValue("PortNumber") });

                var printer = new PrinterManagement.Printer(Registry.LocalMachine.OpenSubKey(PrinterManagement.STORED_PRINTERS + @"\" + queue));
                // Removing the per-user key first makes Restore create it to hold the stored
                // devmode.
                Registry.CurrentUser.DeleteSubKeyTree(PrinterManagement.DEVMODEPERUSER, false);
                Assert.True(printer.Restore());
                using (var key = Registry.LocalMachine.OpenSubKey(Machine.Printers + @"\" + queue))
                    Assert.Equal(model, key.GetValue("Printer Driver"));
                Assert.Equal(queue, Machine.DefaultQueue());
                using (var perUser = Registry.CurrentUser.OpenSubKey(PrinterManagement.DEVMODEPERUSER))
                    Assert.Equal(new byte[] { 1, 2, 3 }, perUser.GetValue(printer.Name));
            }
            finally
            {
                // Clears what this test stored and recreates an empty STORED_PRINTERS key, because
                // every later test shares this registry folder.
                Registry.LocalMachine.DeleteSubKeyTree(PrinterManagement.RESTORE);
                Registry.LocalMachine.CreateSubKey(PrinterManagement.STORED_PRINTERS).Close();
            }
        }
    }
}
