/*
 * Runs the settings form as a user would, on a display. Open shows the form and pumps messages
 * until the installable printer list has loaded from the server. Dialogs reaches private controls
 * by field name and answers message boxes, while Machine sets up printers and reads CUPS. Each
 * test starts with no queues and client ID 101, and Dispose frees whatever form the test left in
 * the field. Results are checked in the form's controls and status text, in ClientSettings, and in
 * CUPS, the registry, WMI and the service controller.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.ServiceProcess;
using System.Windows.Forms;
using CalneTia.Native.Printer;
using CalneTia.Printer;
using CalneTia.Settings;
using Microsoft.Win32;
using Xunit;
using static CalneTia.Tests.Dialogs;

namespace CalneTia.Tests
{
    /// <summary>The WinForms settings program (jobs W1-W11), on the Xvfb display of stubs/host.</summary>
    public class SettingFormTests : IDisposable
    {
        /// <summary>
        /// Holds the form the test opened, even one replaced mid-test, so Dispose frees the latest.
        /// </summary>
        private SettingForm form;

        public SettingFormTests()
        {
            Machine.RemoveAllPrinters();
            ClientSettings.Default.ClientID = "101";
        }

        private SettingForm Open()
        {
            form = new SettingForm();
            form.Show();
            // The installable list fills from an asynchronous load, so the form is pumped with
            // Application.DoEvents until the list has items, for up to Machine.Until's 20 seconds.
            Machine.Until(() => Control<ListBox>(form, "lbInstallablePrinter").Items.Count > 0);
            return form;
        }

        public void Dispose()
        {
            if (form != null)
                form.Dispose();
        }

        /// <summary>
        /// The first item of the status strip, where the form reports save and install results.
        /// </summary>
        private string Status { get { return Control<StatusStrip>(form, "status").Items[0].Text; } }

        [Fact]
        public void W1_Open_shows_printers_settings_and_the_place_from_the_server()
        {
            ClientSettings.Default.Shortcut = true;
            var queue = Machine.AddPrinter("Office Printer");
            Open();
            var printers = Control<CheckedListBox>(form, "clbPrinter");
            // The single printer shows ticked and is also selected in the rename list.
            Assert.Equal(new[] { queue }, printers.Items.Cast<string>());
            Assert.Single(printers.CheckedItems);
            Assert.Equal(queue, Control<ComboBox>(form, "cbPrinterList").SelectedItem);
            Assert.Equal("101", Control<TextBox>(form, "clientIdText").Text);
            Assert.True(Control<CheckBox>(form, "setShortcut").Checked);
            // The place for client ID 101 is read from the server, as is IsRalvotec, which is
            // false here and true for 102 in W2.
            Assert.Contains("공학관 101호", Control<Label>(form, "clientIdDesc").Text);
            Assert.Equal(new[] { "Lab Color", "Lab Mono" }, Control<ListBox>(form, "lbInstallablePrinter").Items.Cast<object>().Select(p => p.ToString()));
            Assert.False(form.IsRalvotec);

            // With the server down the form still opens and says so.
            form.Dispose();
            // Resources keeps its ResourceManager in the private static resourceMan. Swapping it
            // for ServerDown makes every string the form looks up, the web API address among them,
            // come back as a closed-port URL.
            var resources = typeof(SettingForm).Assembly.GetType("CalneTia.Properties.Resources").GetField("resourceMan", BindingFlags.Static | BindingFlags.NonPublic);
            var saved = resources.GetValue(null);
            resources.SetValue(null, new ServerDown());
            try
            {
                // Answer waits for one box because the box appears after the form is shown, when
                // the driver list load fails.
                var shown = Answer(DialogResult.OK, () => { form = new SettingForm(); form.Show(); }, 1);
                Assert.Equal(new[] { "드라이버 리스트를 불러올 수 없습니다." }, shown);
                Assert.Equal("PC 정보를 불러올 수 없습니다.", Control<Label>(form, "clientIdDesc").Text);
            }
            finally
            {
                // Put back in finally so later tests reach the real server.
                resources.SetValue(null, saved);
            }
        }

        /// <summary>Points the program's web API address at a closed port, as when its server is down.</summary>
        private class ServerDown : ResourceManager
        {
            /// <summary>
            /// Every name returns the same URL, on port 9, where nothing is expected to listen.
            /// </summary>
            public override string GetString(string name, CultureInfo culture) { return "http://127.0.0.1:9/"; }
        }

        [Fact]
        public void W2_Saving_a_client_id_reloads_the_place_and_its_printers()
        {
            Open();
            Control<TextBox>(form, "clientIdText").Text = "102";
            Click(form, "btnClientIdSave");
            var installable = Control<ListBox>(form, "lbInstallablePrinter");
            // The list and IsRalvotec change only after the reload finishes, so the form is pumped
            // until 102's single installable printer and its flag are in.
            Machine.Until(() => installable.Items.Count == 1 && form.IsRalvotec);
            Assert.Equal("102", ClientSettings.Default.ClientID);
            Assert.Contains("도서관", Control<Label>(form, "clientIdDesc").Text);

            Control<TextBox>(form, "clientIdText").Text = "999";
            Click(form, "btnClientIdSave");
            // An unknown ID empties the list instead of keeping 102's printers.
            Machine.Until(() => installable.Items.Count == 0);
            Assert.Contains("등록되지 않은 클라이언트 ID", Control<Label>(form, "clientIdDesc").Text);
        }

        [Fact]
        public void W3_Printer_defaults_are_shown_saved_and_asked_for_when_leaving()
        {
            var first = Machine.AddPrinter("First Printer");
            var second = Machine.AddPrinter("Second Printer");
            Open();
            Click(form, "btnSave");
            Assert.Equal("프린터를 선택하세요!", Status);

            var printers = Control<CheckedListBox>(form, "clbPrinter");
            printers.SelectedItem = first;
            Assert.True(Control<RadioButton>(form, "radioColor").Checked);
            Assert.Equal(DMPAPER.A4, Control<ComboBox>(form, "comboPaperSize").SelectedItem);
            // A freshly added printer shows colour and A4 from its new devmode, with A4 ticked as
            // available.
            Assert.True(Control<CheckBox>(form, "checkA4").Checked);

            Control<RadioButton>(form, "radioMonochrome").Checked = true;
            Control<ComboBox>(form, "comboPaperSize").SelectedItem = DMPAPER.A3;
            Click(form, "btnSave");
            Assert.Equal("성공적으로 저장했습니다 (" + first + ")", Status);
            var saved = PrinterInfo.GetPrinter(first).Setting;
            Assert.Equal(DMCOLOR.Monochrome, saved.ColorMode);
            Assert.Equal(DMPAPER.A3, saved.DefaultSize);
            // A3 is saved as available though only A4 was ticked, because the default paper is
            // always added.
            Assert.Equal(new[] { DMPAPER.A3, DMPAPER.A4 }, saved.AvailableSize);

            printers.SelectedItem = second;
            Control<CheckBox>(form, "checkB4").Checked = true;
            Control<RadioButton>(form, "radioMonochrome").Checked = true;
            // No wait count is given: the question is shown while the selection changes, and the
            // timer answers it from inside the box's modal loop, so the action returns after Yes.
            var asked = Answer(DialogResult.Yes, () => printers.SelectedItem = first);
            Assert.Equal(new[] { "프린터 설정이 변경되었습니다. 저장할까요?" }, asked);
            // Answering Yes saved the second printer's edits, A4 plus the ticked B4.
            Assert.Equal(new[] { DMPAPER.A4, DMPAPER.B4 }, PrinterInfo.GetPrinter(second).Setting.AvailableSize);
        }

        [Fact]
        public void W4_Refresh_lists_printers_added_since_opening()
        {
            Open();
            var queue = Machine.AddPrinter("Late Printer");
            Click(form, "btnRefresh");
            Assert.Equal(new[] { queue }, Control<CheckedListBox>(form, "clbPrinter").Items.Cast<string>());
            Assert.Equal(new[] { queue }, Control<ComboBox>(form, "cbPrinterList").Items.Cast<string>());
        }

        [Fact]
        public void W5_Remove_deletes_only_the_ticked_printers()
        {
            var kept = Machine.AddPrinter("Kept Printer");
            var removed = Machine.AddPrinter("Removed Printer");
            Open();
            var printers = Control<CheckedListBox>(form, "clbPrinter");
            // Every printer starts ticked, so unticking one leaves only the other to remove.
            printers.SetItemChecked(printers.Items.IndexOf(kept), false);
            Click(form, "btnRemove");
            Assert.Equal(new[] { kept }, Machine.Queues());
            Assert.Equal(new[] { kept }, printers.Items.Cast<string>());
        }

        [Fact]
        public void W6_Rename_makes_the_chosen_printer_the_default_program_printer()
        {
            Open();
            Assert.Equal(new[] { "사용 가능한 프린터가 없습니다!" }, Answer(DialogResult.OK, () => Click(form, "btnRenamePrinter")));

            Machine.AddPrinter("Other Printer");
            var chosen = Machine.AddPrinter("Chosen Printer");
            // Refresh is needed because the printers were added after the form opened.
            Click(form, "btnRefresh");
            Control<ComboBox>(form, "cbPrinterList").SelectedItem = chosen;
            Click(form, "btnRenamePrinter");
            // The chosen queue takes the fixed name the test expects and becomes the default,
            // while the other printer keeps its name.
            Assert.Equal(new[] { "JalvaNor_Printer", "Other_Printer" }, Machine.Queues().OrderBy(q => q));
            Assert.Equal("JalvaNor_Printer", Machine.DefaultQueue());

            foreach (var taken in new[] { "Other_Printer", "JalvaNor_Printer" })
            {
                Control<ComboBox>(form, "cbPrinterList").SelectedItem = taken;
                Click(form, "btnRenamePrinter");
            }
            // Renaming another printer onto the taken name, or the renamed one onto itself, leaves
            // the queues unchanged.
            Assert.Equal(new[] { "JalvaNor_Printer", "Other_Printer" }, Machine.Queues().OrderBy(q => q));
        }

        [Fact]
        public void W7_Install_downloads_the_driver_and_adds_the_default_printer()
        {
            Open();
            Click(form, "btnInstall");
            Assert.Equal("설치할 프린터를 선택하세요.", Status);

            var installable = Control<ListBox>(form, "lbInstallablePrinter");
            installable.SetSelected(0, true);
            installable.SetSelected(1, true);
            Click(form, "btnInstall");
            Assert.Equal("드라이버를 설치했습니다.", Status);
            // Both selected drivers are installed, but only one queue is made, under the same
            // fixed name as a rename, and made the default; its driver is the mono one.
            Assert.Equal(new[] { "JalvaNor_Printer" }, Machine.Queues());
            Assert.Equal("JalvaNor_Printer", Machine.DefaultQueue());
            using (var key = Registry.LocalMachine.OpenSubKey(Machine.Printers + @"\JalvaNor_Printer"))
                Assert.Equal("Stand-in Mono Laser", key.GetValue("Printer Driver"));
            Assert.Equal(new[] { "JalvaNor_Printer" }, Control<CheckedListBox>(form, "clbPrinter").Items.Cast<string>());
            Assert.Equal(new[] { "Stand-in Color Laser,3,Windows x64", "Stand-in Mono Laser,3,Windows x64" },
                new ManagementObjectSearcher("SELECT * FROM Win32_PrinterDriver").Get().Select(d => (string)d["Name"]).Where(n => n.StartsWith("Stand-in")).OrderBy(n => n));
            Assert.Equal(ServiceControllerStatus.Running, new ServiceController("Spooler").Status);

            // The server no longer has the picked driver: the progress window closes and the status says so.
            installable.ClearSelected();
            installable.SetSelected(0, true);
            var picked = installable.Items[0];
            picked.GetType().GetProperty("DriverUrl").SetValue(picked, "http://127.0.0.1:8390/drivers/missing.zip");
            bool stuck = false;
            // A 20-second guard whose ticks run in the progress window's modal loop during the
            // click. If the window is still open by then, it clears installing, closes the window
            // and marks the test as stuck, so a hang becomes a failure instead of blocking the
            // run.
            using (var timer = new Timer { Interval = 20000 })
            {
                timer.Tick += (s, e) =>
                {
                    stuck = true;
                    timer.Stop();
                    foreach (var modal in Application.OpenForms.OfType<ProgressBarModal>().ToList())
                    {
                        typeof(ProgressBarModal).GetField("installing", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(modal, false);
                        modal.Close();
                    }
                };
                timer.Start();
                Click(form, "btnInstall");
            }
            Assert.False(stuck, "the progress window stayed open");
            // The failed download is reported in the status with an error prefix.
            Assert.StartsWith("에러 - ", Status);
        }

        [Fact]
        public void W8_Options_are_stored_and_delayed_printing_enables_the_spool_fields()
        {
            // All three options start false, so each tick below is a real change.
            ClientSettings.Default.Wallpaper = ClientSettings.Default.Shortcut = ClientSettings.Default.Delayed = false;
            Open();
            Control<CheckBox>(form, "setWallpaper").Checked = true;
            Control<CheckBox>(form, "setShortcut").Checked = true;
            Assert.False(Control<TextBox>(form, "spoolServerIp").Enabled);
            Control<CheckBox>(form, "setDelayed").Checked = true;
            // The options are written to ClientSettings as soon as the boxes change, with no save
            // button.
            Assert.True(ClientSettings.Default.Wallpaper && ClientSettings.Default.Shortcut && ClientSettings.Default.Delayed);
            // Ticking delayed printing enables both spool server fields, which were off before.
            Assert.True(Control<TextBox>(form, "spoolServerIp").Enabled && Control<TextBox>(form, "spoolServerPort").Enabled);
        }

        [Fact]
        public void W9_Control_panel_lock_writes_both_policies()
        {
            Open();
            const string policies = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\Explorer";
            Click(form, "btnEnableNoAddRemovePrograms");
            // Lock sets both policies to 1 in both HKLM and HKCU.
            foreach (var hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
                using (var key = hive.OpenSubKey(policies))
                    Assert.Equal(new object[] { 1, 1 }, new[] { key.GetValue("NoControlPanel"), key.GetValue("NoSetFolders") });
            Click(form, "btnDisabledNoAddRemovePrograms");
            using (var key = Registry.CurrentUser.OpenSubKey(policies))
                Assert.Equal(0, key.GetValue("NoControlPanel"));
        }

        [Fact]
        public void W10_Spool_server_is_tested_and_saved()
        {
            Open();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the OS pick a free port; stopping the listener makes the second test
            // fail to connect.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Control<TextBox>(form, "spoolServerIp").Text = "127.0.0.1";
            Control<TextBox>(form, "spoolServerPort").Text = port.ToString();
            Assert.Equal(new[] { "연결 확인됐습니다." }, Answer(DialogResult.OK, () => Click(form, "btnTestSpoolServer")));
            listener.Stop();
            Assert.Equal(new[] { "서버에 접속할 수 없습니다." }, Answer(DialogResult.OK, () => Click(form, "btnTestSpoolServer")));

            // Save stores the fields as entered; a failed connection test does not block it.
            Click(form, "btnSaveSpoolServer");
            Assert.Equal("127.0.0.1", ClientSettings.Default.SpoolServerIp);
            Assert.Equal(port, ClientSettings.Default.SpoolServerPort);
            Control<TextBox>(form, "spoolServerPort").Text = "포트";
            Assert.Equal(new[] { "올바른 값을 입력하세요." }, Answer(DialogResult.OK, () => Click(form, "btnSaveSpoolServer")));
            // A non-numeric port shows a box and leaves the saved port unchanged.
            Assert.Equal(port, ClientSettings.Default.SpoolServerPort);
        }

        [Fact]
        public void W11_Closing_starts_the_print_service()
        {
            // The service key comes from Machine's seeding; it is stopped first, so the check
            // below proves that closing the form starts it.
            var service = new ServiceController("Add Add Add");
            if (service.Status == ServiceControllerStatus.Running)
                service.Stop();
            Open();
            form.Close();
            Assert.Equal(ServiceControllerStatus.Running, new ServiceController("Add Add Add").Status);
        }
    }
}
