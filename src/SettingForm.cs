/*
 * Lets a user configure this PC's print client. The constructor loads stored values from
 * ClientSettings, fetches PC info and a list of installable drivers from a web API, and fills the
 * lists of local printers. Choosing a printer in clbPrinter loads it into CurrentPrinter and shows
 * its colour and paper setting in the controls. Edits set _dirty, so the user is asked to save
 * before switching to another printer. Driver installs run on a BackgroundWorker and both printer
 * lists reload afterwards. Other handlers write Explorer policy values, rename or delete printers
 * through WMI, and start a named service when the form closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;
using Microsoft.Win32;
using System.Management;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Collections.Generic;
using System.ComponentModel;

using CalneTia.Printer;
using CalneTia.Native.Printer;
using CalneTia.Settings;
using CalneTia.Logging;
using System.Net;
using System.IO;
using Ionic.Zip;
using Newtonsoft.Json;
using CalneTia.Network;

namespace CalneTia
{
    public partial class SettingForm : Form
    {
        /// <summary>
        /// Index in clbPrinter of the printer held in CurrentPrinter. It is set only after
        /// PrinterInfo.GetPrinter succeeds.
        /// </summary>
        public int CurrentPrinterIdx
        {
            get;
            private set;
        }

        /// <summary>
        /// The printer whose setting the controls show. It is null until the first selection, and
        /// btnSave_Click refuses to save while it is null.
        /// </summary>
        public PrinterInfo CurrentPrinter
        {
            get;
            private set;
        }

        /// <summary>
        /// Set asynchronously by CheckIfRalvotec and false until a successful response arrives. It
        /// picks which fixed name the rename and install steps give a printer.
        /// </summary>
        public bool IsRalvotec
        {
            get;
            private set;
        }

        public SettingForm()
        {
            InitializeComponent();
            // LoadData runs first, so both printer lists and the paper combo are filled before the
            // stored settings are copied in.
            LoadData();

            {
                clientIdText.Text = ClientSettings.Default.ClientID;
                setShortcut.Checked = ClientSettings.Default.Shortcut;
                setWallpaper.Checked = ClientSettings.Default.Wallpaper;
                setDelayed.Checked = ClientSettings.Default.Delayed;

                spoolServerIp.Text = ClientSettings.Default.SpoolServerIp;
                spoolServerPort.Text = ClientSettings.Default.SpoolServerPort.ToString();
                // The spool server boxes are editable only while delayed printing is on, and
                // setDelayed_CheckedChanged keeps them in step afterwards.
                spoolServerIp.Enabled = spoolServerPort.Enabled = setDelayed.Checked;
            }

            RequestPCInfo();
        }

        /// <summary>
        /// Requests the PC info text for the current client ID and falls back to a fixed message on
        /// any error. It then starts two async void calls that are not awaited, so they finish
        /// after this method returns.
        /// </summary>
        private void RequestPCInfo()
        {
            string url = Properties.Resources.URL_A2P + "client/api/config/pc/?client_id=" + ClientSettings.Default.ClientID;
            try
            {
                // The whole response body becomes the label text as is, without any parsing.
                using (WebClient wc = new WebClient())
                using (StreamReader reader = new StreamReader(wc.OpenRead(url)))
                    clientIdDesc.Text = reader.ReadToEnd();
            }
            catch (Exception)
            {
                clientIdDesc.Text = "PC 정보를 불러올 수 없습니다.";
            }

            var https = new ApiWebClientEx(Properties.Resources.URL_A2P);
            LoadInstallablePrinters(https);
            CheckIfRalvotec(https);
        }

        /// <summary>
        /// Shape of each entry in the driver-list response, with the API's snake_case keys mapped
        /// by JsonProperty. ToString returns Name, so the ListBox shows printer names.
        /// </summary>
        private class InstallablePrinter
        {
            [JsonProperty(PropertyName = "printer_name")]
            public string Name { get; set; }

            [JsonProperty(PropertyName = "driver_url")]
            public string DriverUrl { get; set; }

            [JsonProperty(PropertyName = "driver_model")]
            public string Model { get; set; }

            [JsonProperty(PropertyName = "driver_port")]
            public string Port { get; set; }

            [JsonProperty(PropertyName = "driver_inf")]
            public string Inf { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Posts the client ID and the OS bitness ("64" or "32") and fills the list from the reply.
        /// The list is cleared first, so a repeat after a client ID change does not append
        /// duplicates.
        /// </summary>
        private async void LoadInstallablePrinters(ApiWebClient https)
        {
            try
            {
                lbInstallablePrinter.Items.Clear();
                var data =  new Dictionary<string, string>();
                data["print_client_id"] = ClientSettings.Default.ClientID;
                data["platform"] = Environment.Is64BitOperatingSystem ? "64" : "32";
                var res = await https.ExecutePostAsync("client6/driver/list/", data);

                if (res.status == "success")
                {
                    // printer_list is turned back into JSON text and deserialized into typed
                    // entries. They are added in the same order as _installablePrinterList, so a
                    // ListBox index is also an index into that list, which btnInstall_Click relies
                    // on.
                    _installablePrinterList = JsonConvert.DeserializeObject<List<InstallablePrinter>>(Convert.ToString(res.response.printer_list));
                    lbInstallablePrinter.Items.AddRange(_installablePrinterList.ToArray());
                }
            }
            catch (Exception ex)
            {
                NetworkLog.SendError(ex);
                MessageBox.Show("드라이버 리스트를 불러올 수 없습니다.", "에러", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reads iprint_banner from the info endpoint into IsRalvotec. Failures are only logged,
        /// and the previous value stays.
        /// </summary>
        private async void CheckIfRalvotec(ApiWebClient https)
        {
            try
            {
                var data = new Dictionary<string, string>();
                data["print_client_id"] = ClientSettings.Default.ClientID;
                var res = await https.ExecutePostAsync("client6/api/info/", data);

                if (res.status == "success")
                    IsRalvotec = Convert.ToBoolean(res.response.iprint_banner);
            }
            catch (Exception ex)
            {
                NetworkLog.SendError(ex);
            }
        }

        /// <summary>
        /// LoadPrinterRegList only appends, so the list must be cleared before it is called again.
        /// </summary>
        private void RefreshPrinterRegList()
        {
            clbPrinter.Items.Clear();
            LoadPrinterRegList();
        }

        /// <summary>
        /// Adds every installed printer and checks each one. Every listed printer therefore starts
        /// out marked for btnRemove_Click until the user unchecks it.
        /// </summary>
        private void LoadPrinterRegList()
        {
            try
            {
                foreach (String printer in PrinterSettings.InstalledPrinters)
                {
                    clbPrinter.Items.Add(printer);
                }

                for (int i = 0; i < clbPrinter.Items.Count; i++)
                {
                    clbPrinter.SetItemChecked(i, true);
                }
            }
            catch
            {
                MessageBox.Show("프린터 불러오기 실패!", "에러", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Reset after a reload so the next selection does not prompt to save.
            _dirty = false;
        }

        /// <summary>
        /// Adds A4, A3 and B4 to the combo and selects A4 before attaching setting_Changed. Because
        /// of that order, the initial selection neither marks the form dirty nor ticks a checkbox.
        /// </summary>
        private void LoadData()
        {
            LoadPrinterList();
            LoadPrinterRegList();

            CurrentPrinter = null;

            comboPaperSize.Items.Add(DMPAPER.A4);
            comboPaperSize.Items.Add(DMPAPER.A3);
            comboPaperSize.Items.Add(DMPAPER.B4);
            comboPaperSize.SelectedIndex = 0;

            comboPaperSize.SelectedIndexChanged += setting_Changed;
        }

        /// <summary>
        /// Writes the controls into CurrentPrinter.Setting and saves it. The allowed sizes are the
        /// ticked boxes in the order A3, A4, B4, with the default added if it is missing. For
        /// example, with A3 ticked and B4 as default the result is [A3, B4]. If CurrentPrinter is
        /// null, the access throws and the general catch shows the message.
        /// </summary>
        private void SaveSetting()
        {
            try
            {
                var setting = CurrentPrinter.Setting;
                setting.ColorMode = radioMonochrome.Checked ? DMCOLOR.Monochrome : DMCOLOR.Color;
                setting.DefaultSize = (DMPAPER)comboPaperSize.SelectedItem;

                List<DMPAPER> availableSize = new List<DMPAPER>();

                if (checkA3.Checked)
                    availableSize.Add(DMPAPER.A3);

                if (checkA4.Checked)
                    availableSize.Add(DMPAPER.A4);

                if (checkB4.Checked)
                    availableSize.Add(DMPAPER.B4);

                if (!availableSize.Contains(setting.DefaultSize))
                    availableSize.Add(setting.DefaultSize);

                setting.AvailableSize = availableSize.ToArray();

                CurrentPrinter.SaveSetting(setting);
                statusText.Text = "성공적으로 저장했습니다 (" + CurrentPrinter.Name + ")";
                // Cleared only on success, so a failed save keeps the pending-change prompt.
                _dirty = false;
            }
            catch (PrinterException ex)
            {
                statusText.Text = "에러 - " + ex.Message + " (" + ex.Error + ")";
            }
            catch (Exception ex)
            {
                statusText.Text = "에러 - " + ex.Message;
            }
        }

        /// <summary>
        /// Pushes CurrentPrinter.Setting into the controls. Changing the radio buttons or the combo
        /// raises setting_Changed, which sets _dirty and ticks the box of the combo's size, so
        /// callers reset _dirty afterwards.
        /// </summary>
        private void RenderSetting()
        {
            var setting = CurrentPrinter.Setting;

            if (setting.ColorMode == DMCOLOR.Color)
            {
                radioColor.Checked = true;
            }
            else
            {
                radioMonochrome.Checked = true;
            }

            // Cleared after the radio update, because that update can tick the previous default's
            // box through setting_Changed.
            checkA3.Checked = false;
            checkA4.Checked = false;
            checkB4.Checked = false;

            // Selecting the default ticks its box through setting_Changed even if AvailableSize
            // lacks it. The loop below then ticks the rest.
            comboPaperSize.SelectedItem = setting.DefaultSize;

            foreach (DMPAPER papersize in setting.AvailableSize)
            {
                switch (papersize)
                {
                    case DMPAPER.A3:
                        checkA3.Checked = true;
                        break;

                    case DMPAPER.A4:
                        checkA4.Checked = true;
                        break;

                    case DMPAPER.B4:
                        checkB4.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Offers to save the previous printer's edits first, since CurrentPrinter still refers to
        /// that printer at this point. It then loads the newly selected printer and shows its
        /// setting.
        /// </summary>
        private void clbPrinter_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_dirty)
            {
                if (MessageBox.Show("프린터 설정이 변경되었습니다. 저장할까요?", "저장 확인", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    SaveSetting();
                    _dirty = false;
                }
            }

            try
            {
                if (clbPrinter.SelectedIndex == -1)
                {
                    // With nothing selected, the first printer is chosen. This assignment can
                    // raise this handler again before the code below runs.
                    clbPrinter.SelectedIndex = 0;
                }

                string printerName = clbPrinter.SelectedItem as string;

                CurrentPrinter = PrinterInfo.GetPrinter(printerName);
                CurrentPrinterIdx = clbPrinter.SelectedIndex;
                statusText.Text = "현재 프린터: " + printerName;
                RenderSetting();
                // RenderSetting's control updates marked the form dirty, and merely viewing a
                // printer should not count as an edit.
                _dirty = false;
            }
            catch (PrinterException ex)
            {
                statusText.Text = "에러 - " + ex.Message + " (" + ex.Error + ")";
            }
            catch (Exception ex)
            {
                statusText.Text = "에러 - " + ex.Message;
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (CurrentPrinter == null)
            {
                statusText.Text = "프린터를 선택하세요!";
                return;
            }

            SaveSetting();
        }

        private bool _dirty;

        /// <summary>
        /// Shared by both radio buttons and, from LoadData, the paper combo. It marks pending edits
        /// and ticks the checkbox of the chosen default size, so the default always shows as
        /// allowed.
        /// </summary>
        private void setting_Changed(object sender, EventArgs e)
        {
            _dirty = true;

            switch ((DMPAPER)comboPaperSize.SelectedItem)
            {
                case DMPAPER.A3:
                    checkA3.Checked = true;
                    break;
                case DMPAPER.B4:
                    checkB4.Checked = true;
                    break;
                case DMPAPER.A4:
                    checkA4.Checked = true;
                    break;

            }
        }

        /// <summary>
        /// Reloads both the rename combo and the checked list, since both come from the installed
        /// printer list.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            LoadPrinterList();

            RefreshPrinterRegList();
        }

        /// <summary>
        /// Fills the rename combo. With no printers, selecting index 0 throws and the empty catch
        /// leaves the combo empty, which btnRenamePrinter_Click checks for.
        /// </summary>
        private void LoadPrinterList()
        {
            cbPrinterList.Items.Clear();

            try
            {
                foreach (String printer in PrinterSettings.InstalledPrinters)
                {
                    cbPrinterList.Items.Add(printer);
                }

                cbPrinterList.SelectedIndex = 0;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the new ID, then fetches the PC info, driver list and IsRalvotec again with it.
        /// </summary>
        private void btnClientIdSave_Click(object sender, EventArgs e)
        {
            ClientSettings.Default.ClientID = clientIdText.Text;

            RequestPCInfo();
        }

        private void setWallpaper_CheckedChanged(object sender, EventArgs e)
        {
            ClientSettings.Default.Wallpaper = setWallpaper.Checked;
        }

        private void setShortcut_CheckedChanged(object sender, EventArgs e)
        {
            ClientSettings.Default.Shortcut = setShortcut.Checked;
        }

        private void setDelayed_CheckedChanged(object sender, EventArgs e)
        {
            spoolServerIp.Enabled = spoolServerPort.Enabled = setDelayed.Checked;
            ClientSettings.Default.Delayed = setDelayed.Checked;
        }

        private void btnEnableNoAddRemovePrograms_Click(object sender, EventArgs e)
        {
            ControlPanel_Block(true);
        }

        private void btnDisabledNoAddRemovePrograms_Click(object sender, EventArgs e)
        {
            ControlPanel_Block(false);
        }

        /// <summary>
        /// Sets NoControlPanel and NoSetFolders to 1 when flag is true or 0 when false. The values
        /// go under the Explorer policies key in both HKLM and HKCU, using the registry view that
        /// matches the OS bitness. On the first failure it logs, shows a message and returns false,
        /// and any values already written stay.
        /// </summary>
        private bool ControlPanel_Block(bool flag)
        {
            var HKLM = Environment.Is64BitOperatingSystem
                ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                : RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

            var HKCU = Environment.Is64BitOperatingSystem
                ? RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64)
                : RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);

            var subKeys = new string[] { "NoControlPanel", "NoSetFolders" };
            var checkFlag = flag ? 1 : 0;

            foreach (var key in subKeys)
            {
                try
                {
                    // CreateSubKey opens the key, creating it if it does not exist. Writing under
                    // HKLM normally needs administrator rights, and a refusal lands in the catch.
                    using (var policy = HKLM.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\Explorer"))
                        policy.SetValue(key, checkFlag);
                    using (var policy = HKCU.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\Explorer"))
                        policy.SetValue(key, checkFlag);
                }
                catch (Exception ex)
                {
                    NetworkLog.SendError(ex);
                    MessageBox.Show("제어판 잠금을 변경할 수 없습니다.", "에러", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            return true;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Finds the selected printer through WMI, makes it the default and renames it to a fixed
        /// name chosen by IsRalvotec. The combo is reloaded afterwards.
        /// </summary>
        private void btnRenamePrinter_Click(object sender, EventArgs e)
        {
            if (cbPrinterList.Items.Count == 0)
            {
                MessageBox.Show("사용 가능한 프린터가 없습니다!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            int idx = cbPrinterList.SelectedIndex;

            if (idx != -1)
            {
                string origPrinterName = cbPrinterList.Items[idx] as string;
                // Escapes the name for a WQL string literal, with backslash first so the added
                // escapes are not doubled again. For example, Office's becomes Office\'s.
                string escapedPrinterName = (origPrinterName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                var searcher = new ManagementObjectSearcher("select * from Win32_Printer where Name='" + escapedPrinterName + "'");
                string newPrinterName = IsRalvotec ? "ralvoTec5.0 Printer" : "JalvaNor Printer";

                foreach (ManagementObject printer in searcher.Get())
                {
                    printer.InvokeMethod("SetDefaultPrinter", new string[] { origPrinterName });
                    printer.InvokeMethod("RenamePrinter", new string[] { newPrinterName });
                }

                LoadPrinterList();
            }
        }

        /// <summary>
        /// Downloads the driver zip into a fresh temp folder and extracts it. It then stops the
        /// spooler, adds the port, restarts the spooler, installs the driver from the INF, sets the
        /// printer as default and deletes the folder. Progress -1 only sends a message, and any
        /// exception reaches the BackgroundWorker.
        /// </summary>
        void InstallPrinterDriver(InstallablePrinter printer, BackgroundWorker worker)
        {
            var extractDir = Path.GetTempFileName();
            File.Delete(extractDir);
            // Deleting the temp file and dropping its extension gives a new directory name. For
            // example, tmpA1B2.tmp becomes tmpA1B2.
            extractDir = extractDir.Substring(0, extractDir.LastIndexOf('.'));
            Directory.CreateDirectory(extractDir);

            var zipPath = Path.Combine(extractDir, "a2p.zip");

            var wc = new WebClient();

            worker.ReportProgress(-1, "드라이버를 다운로드하고 있습니다.");
            wc.DownloadFile(new Uri(printer.DriverUrl), zipPath);

            worker.ReportProgress(-1, "압축을 풀고 있습니다.");
            using (var zip = new ZipFile(zipPath))
            {
                // Every entry path is checked before ExtractAll. If any entry resolves outside the
                // folder, nothing is extracted.
                foreach (var entry in zip.Entries)
                    ResolveInsideDirectory(extractDir, entry.FileName);

                zip.ExtractAll(extractDir);
            }

            worker.ReportProgress(-1, "스풀러를 중지합니다.");
            SpoolerControl.StopSpooler();

            worker.ReportProgress(-1, "포트를 추가합니다.");
            PrinterDriver.AddPort(printer.Port);

            worker.ReportProgress(-1, "스풀러를 시작합니다.");
            SpoolerControl.StartSpooler();

            var printerName = IsRalvotec ? "ralvoTec5.0 Printer" : "JalvaNor Printer";
            worker.ReportProgress(-1, "드라이버를 설치합니다.");
            PrinterDriver.Install(printerName, ResolveInsideDirectory(extractDir, printer.Inf), printer.Model, printer.Port);

            NativeMethods.SetDefaultPrinter(printerName);

            Directory.Delete(extractDir, true);
        }

        /// <summary>
        /// Returns the absolute path of relativePath under baseDir and throws IOException if it
        /// resolves anywhere else. The trailing separator keeps a sibling such as tmp10 from
        /// passing the prefix test for tmp1. A null path resolves to the folder itself.
        /// </summary>
        private static string ResolveInsideDirectory(string baseDir, string relativePath)
        {
            var root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(root, relativePath ?? string.Empty));

            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Path lies outside the extraction folder: " + relativePath);

            return fullPath;
        }

        /// <summary>
        /// Installs every selected driver in list order on a BackgroundWorker, then reloads both
        /// printer lists. The status shows the error that RunWorkerCompleted captured, if any.
        /// </summary>
        private void btnInstall_Click(object sender, EventArgs e)
        {
            if (lbInstallablePrinter.SelectedIndex == -1)
            {
                statusText.Text = "설치할 프린터를 선택하세요.";
                return;
            }

            // Read here on the UI thread; DoWork runs on a background thread.
            var selectedIndices = new int[lbInstallablePrinter.SelectedIndices.Count];
            lbInstallablePrinter.SelectedIndices.CopyTo(selectedIndices, 0);

            var bw = new BackgroundWorker();
            bw.DoWork += (s, ee) =>
            {
                // The worker is read from the DoWork argument, so it must be started with itself
                // as that argument. Otherwise worker is null.
                var worker = ee.Argument as BackgroundWorker;
                var progress = 0;
                var idx = 1;
                var num_total_items = selectedIndices.Length;
                foreach (var i in selectedIndices)
                {
                    worker.ReportProgress(progress, string.Format("드라이버 설치 중 ({0}/{1})", idx, selectedIndices.Length));
                    InstallPrinterDriver(_installablePrinterList[i], worker);

                    // Integer percentage after each install. For 3 items this gives 33, 66 and
                    // 100. An exception stops the loop, so later printers are skipped.
                    progress = (int)((double)(idx++) / num_total_items * 100);
                    worker.ReportProgress(progress);
                }
            };

            Exception error = null;
            bw.RunWorkerCompleted += (s, ee) => error = ee.Error;
            ProgressBarModal.CreateProgressBar("드라이버 설치", bw);

            LoadPrinterList();
            RefreshPrinterRegList();

            statusText.Text = error == null ? "드라이버를 설치했습니다." : "에러 - " + error.Message;
        }

        private List<InstallablePrinter> _installablePrinterList;

        /// <summary>
        /// Starts the named Windows service if it is not running. Any error is shown as raw text,
        /// and closing goes ahead either way.
        /// </summary>
        private void SettingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                using var sc = new ServiceController("Add Add Add");
                if (sc.Status != ServiceControllerStatus.Running)
                {
                    sc.Start();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Tries a TCP connection with the typed IP and port. Any failure, including port text that
        /// does not parse, shows the failure message.
        /// </summary>
        private void btnTestSpoolServer_Click(object sender, EventArgs e)
        {
            try
            {
                using (var c = new TcpClient())
                {
                    c.Connect(spoolServerIp.Text, int.Parse(spoolServerPort.Text));
                }

                MessageBox.Show("연결 확인됐습니다.", "성공", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch
            {
                MessageBox.Show("서버에 접속할 수 없습니다.", "실패", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The IP is stored before the port is parsed. A bad port therefore keeps the new IP but
        /// leaves the old port.
        /// </summary>
        private void btnSaveSpoolServer_Click(object sender, EventArgs e)
        {
            try
            {
                ClientSettings.Default.SpoolServerIp = spoolServerIp.Text;
                ClientSettings.Default.SpoolServerPort = int.Parse(spoolServerPort.Text);
            }
            catch
            {
                MessageBox.Show("올바른 값을 입력하세요.", "에러", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Deletes each WMI printer whose Name exactly matches a checked item, comparing
        /// case-sensitively. Both lists then reload whether or not an error occurred.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            try
            {
                var searcher = new ManagementObjectSearcher("select * from Win32_Printer");

                foreach (ManagementObject printer in searcher.Get())
                {
                    var printerName = printer.Properties["Name"].Value as string;

                    foreach (var item in clbPrinter.CheckedItems)
                    {
                        if (((string)item).Equals(printerName))
                        {
                            printer.Delete();
                            break;
                        }
                    }
                }

                // With no printers left, this throws and the bare catch ignores it.
                cbPrinterList.SelectedIndex = 0;
            }
            catch (ManagementException ex)
            {
                statusText.Text = "에러 - " + ex.Message;
            }
            catch
            {
            }

            RefreshPrinterRegList();
            LoadPrinterList();
        }
    }
}
