/*
 * Saves each installed printer's settings to a machine-wide registry area and puts them back
 * later. Printer holds one printer's name, driver, port, flags and Devmode, built from a stored
 * registry subkey or from a WMI Win32_Printer object. Store writes a Printer under
 * Restore\Printers, and Restore applies it through WMI and the current user's DevModePerUser key.
 * RestorePrinters runs a full restore on a background thread: it restores drivers and ports,
 * installs stored printers that are missing, calls Restore on each stored printer, and can remove
 * printers that were never stored. Installs and removals go through printui.dll's PrintUIEntry,
 * and RunPrintUI waits for each command to finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Management;
using System.Windows;

using Microsoft.Win32;

namespace CalneTia.Printer
{
    public static class PrinterManagement
    {
        /// <summary>
        /// The PRINT-based paths are opened under HKEY_LOCAL_MACHINE, and DEVMODEPERUSER is opened
        /// under HKEY_CURRENT_USER.
        /// </summary>
        public static string PRINT = @"SYSTEM\CurrentControlSet\Control\Print";
        public static string PRINTERS = PRINT + @"\Printers";
        public static string RESTORE = PRINT + @"\Restore";
        public static string STORED_PRINTERS = RESTORE + @"\Printers";
        public static string DEVMODEPERUSER = @"Printers\DevModePerUser";
        public static string DEVMODES2 = @"Printers\DevModes2";

        public class Printer
        {
            public string Name { get; private set; }
            public string DriverName { get; private set; }
            public string PortName { get; private set; }
            public byte[] Devmode { get; private set; }

            public bool Queued { get; private set; }
            public bool Direct { get; private set; }
            public bool Default { get; private set; }
            public bool EnableDevQueryPrint { get; private set; }
            public bool KeepPrintedJobs { get; private set; }
            public bool DoCompleteFirst { get; private set; }
            public bool WorkOffline { get; private set; }
            public bool EnableBIDI { get; private set; }
            public bool RawOnly { get; private set; }

            public Printer(RegistryKey key)
            {
                // The subkey name is the printer name as written by Store, with each backslash of a
                // network printer's name (\\server\printer) kept as a comma, as Windows does.
                Name = key.Name.Split('\\').Last().Replace(',', '\\');
                // Convert.ToString turns a missing value (null) into an empty string, and
                // Convert.ToBoolean turns it into false. Store writes the flags as bool objects,
                // which the registry keeps as the strings "True"/"False", and Convert.ToBoolean
                // parses them back.
                DriverName = Convert.ToString(key.GetValue("DriverName"));
                PortName = Convert.ToString(key.GetValue("PortName"));

                Queued = Convert.ToBoolean(key.GetValue("Queued"));
                Direct = Convert.ToBoolean(key.GetValue("Direct"));
                Default = Convert.ToBoolean(key.GetValue("Default"));
                EnableDevQueryPrint = Convert.ToBoolean(key.GetValue("EnableDevQueryPrint"));
                KeepPrintedJobs = Convert.ToBoolean(key.GetValue("KeepPrintedJobs"));
                DoCompleteFirst = Convert.ToBoolean(key.GetValue("DoCompleteFirst"));
                WorkOffline = Convert.ToBoolean(key.GetValue("WorkOffline"));
                EnableBIDI = Convert.ToBoolean(key.GetValue("EnableBIDI"));
                RawOnly = Convert.ToBoolean(key.GetValue("RawOnly"));

                // Devmode stays null when the stored subkey has no Devmode value, because Store
                // writes one only when it finds a Devmode to copy.
                Devmode = (byte[])key.GetValue("Devmode");
            }

            /// <summary>
            /// Devmode is left null for a printer read from WMI.
            /// </summary>
            public Printer(ManagementObject printer)
            {
                Name = Convert.ToString(printer["Name"]);
                DriverName = Convert.ToString(printer["DriverName"]);
                PortName = Convert.ToString(printer["PortName"]);

                Queued = Convert.ToBoolean(printer["Queued"]);
                Direct = Convert.ToBoolean(printer["Direct"]);
                Default = Convert.ToBoolean(printer["Default"]);
                EnableDevQueryPrint = Convert.ToBoolean(printer["EnableDevQueryPrint"]);
                KeepPrintedJobs = Convert.ToBoolean(printer["KeepPrintedJobs"]);
                DoCompleteFirst = Convert.ToBoolean(printer["DoCompleteFirst"]);
                WorkOffline = Convert.ToBoolean(printer["WorkOffline"]);
                EnableBIDI = Convert.ToBoolean(printer["EnableBIDI"]);
                RawOnly = Convert.ToBoolean(printer["RawOnly"]);
            }

            /// <summary>
            /// Applies the stored settings to the installed printer of the same name and returns
            /// false if any step throws, for example when the stored subkey is missing. The stored
            /// Devmode goes to the current user's DevModePerUser value named after the printer, not
            /// to the machine default.
            /// </summary>
            public bool Restore()
            {
                try
                {
                    using (RegistryKey printers = Registry.LocalMachine.OpenSubKey(STORED_PRINTERS))
                    using (RegistryKey key = printers.OpenSubKey(this.Name.Replace('\\', ',')))
                    {
                        // The name is escaped for a WQL string literal: each backslash is doubled
                        // and each quote gets a backslash, so \\srv\p becomes \\\\srv\\p inside
                        // the query.
                        string escapedName = this.Name.Replace("\\", "\\\\").Replace("'", "\\'");
                        ManagementObjectSearcher search = new ManagementObjectSearcher(string.Format("SELECT * FROM Win32_Printer WHERE Name='{0}'", escapedName));
                        // Only the first match is updated because the loop breaks after Put, which
                        // commits the properties. With no match the WMI step is skipped and the
                        // Devmode is still written.
                        foreach (ManagementObject printer in search.Get())
                        {
                            printer["Name"] = this.Name;
                            printer["DriverName"] = this.DriverName;
                            printer["PortName"] = this.PortName;

                            printer["Queued"] = this.Queued;
                            printer["Direct"] = this.Direct;
                            printer["Default"] = this.Default;
                            printer["EnableDevQueryPrint"] = this.EnableDevQueryPrint;
                            printer["KeepPrintedJobs"] = this.KeepPrintedJobs;
                            printer["DoCompleteFirst"] = this.DoCompleteFirst;
                            printer["WorkOffline"] = this.WorkOffline;
                            printer["EnableBIDI"] = this.EnableBIDI;
                            printer["RawOnly"] = this.RawOnly;
                            printer.Put();
                            break;
                        }

                        using (RegistryKey devmodes = Registry.CurrentUser.CreateSubKey(DEVMODEPERUSER))
                        {
                            devmodes.SetValue(this.Name, key.GetValue("Devmode"));
                        }
                        return true;
                    }
                }
                catch (Exception) { return false; }
            }

            /// <summary>
            /// Saves this snapshot in a subkey named after the printer, with each backslash turned
            /// into a comma, so \\srv\p is stored as ,,srv,p. CreateSubKey reopens an existing
            /// subkey, so storing a printer again overwrites its values in place. Exceptions are
            /// not caught here.
            /// </summary>
            public void Store()
            {
                using (RegistryKey printers = Registry.LocalMachine.OpenSubKey(STORED_PRINTERS, true))
                using (RegistryKey key = printers.CreateSubKey(this.Name.Replace('\\', ',')))
                {
                    key.SetValue("Name", this.Name);
                    key.SetValue("DriverName", this.DriverName);
                    key.SetValue("PortName", this.PortName);

                    key.SetValue("Queued", this.Queued);
                    key.SetValue("Direct", this.Direct);
                    key.SetValue("Default", this.Default);
                    key.SetValue("EnableDevQueryPrint", this.EnableDevQueryPrint);
                    key.SetValue("KeepPrintedJobs", this.KeepPrintedJobs);
                    key.SetValue("DoCompleteFirst", this.DoCompleteFirst);
                    key.SetValue("WorkOffline", this.WorkOffline);
                    key.SetValue("EnableBIDI", this.EnableBIDI);
                    key.SetValue("RawOnly", this.RawOnly);

                    // The current user's per-printer Devmode is used first, and the machine
                    // printer's Default DevMode is the fallback.
                    object devmode;
                    using (RegistryKey devmodes = Registry.CurrentUser.OpenSubKey(DEVMODEPERUSER, true))
                    {
                        devmode = devmodes?.GetValue(Name);
                    }

                    if (devmode == null)
                    {
                        using (RegistryKey printer = Registry.LocalMachine.OpenSubKey(PRINTERS + @"\" + Name))
                        {
                            devmode = printer?.GetValue("Default DevMode");
                        }
                    }

                    // When neither source has a Devmode, any Devmode already in the stored subkey
                    // is left unchanged.
                    if (devmode != null)
                        key.SetValue("Devmode", devmode);
                }
            }

            /// <summary>
            /// Gives the printer name and a file path to PrintUIEntry /Ss, which saves the settings
            /// to that file; RestorePrinterData uses /Sr to load them back.
            /// </summary>
            private void ExtractPrinterData(string path)
            {
                RunPrintUI(string.Format("/Ss /n \"{0}\" /a \"{1}\"", this.Name, path));
            }

            private void RestorePrinterData(string path)
            {
                RunPrintUI(string.Format("/Sr /n \"{0}\" /a \"{1}\"", this.Name, path));
            }
        }

        /// <summary>
        /// The lock covers the check and set of restoring, so only one restore run starts at a
        /// time; a call made during a run only shows a message. The worker thread clears restoring
        /// when the run ends, whether it succeeds or fails.
        /// </summary>
        private static object locker = new object();
        private static bool restoring = false;
        public static void RestorePrinters()
        {
            lock (locker)
            {
                if (restoring == false)
                {
                    restoring = true;

                    // The caller returns at once. A failing step ends the run and its exception is
                    // shown. The thread is a foreground thread, so it keeps the process alive until
                    // it finishes.
                    new Thread(() =>
                    {
                        try
                        {
                            // Drivers and ports are handled before any install because
                            // InstallPrinter passes each printer's port and driver names to
                            // PrintUIEntry.
                            DriverManagement.RestoreDrivers();
                            PortManagement.RestorePorts();

                            List<Printer> Printers = GetStoredPrinterList();

                            IEnumerable<string> printerNameList = PrinterSettings.InstalledPrinters.Cast<string>();
                            // ToList copies the stored list, so Printers stays whole. With A and B
                            // stored and only A installed, NotInstalled holds just B.
                            List<Printer> NotInstalled = Printers.ToList();
                            NotInstalled.RemoveAll(printer => printerNameList.Contains(printer.Name));

                            foreach (Printer printer in NotInstalled)
                            {
                                InstallPrinter(printer);
                            }

                            // Every stored printer is restored, including those just installed, so
                            // their settings are applied after installation.
                            foreach (Printer printer in Printers)
                            {
                                printer.Restore();
                            }

                            using (RegistryKey restore = Registry.LocalMachine.OpenSubKey(STORED_PRINTERS))
                            {
                                // Convert.ToInt32 turns a missing Option value into 0, so printers
                                // outside the store are removed only when Option is 1.
                                if (Convert.ToInt32(restore.GetValue("Option")) == 1)
                                {
                                    UninstallNotStoredPrinters();
                                }
                            }
                        }
                        catch (Exception ex) { MessageBox.Show(ex.ToString()); }
                        finally
                        {
                            restoring = false;
                        }
                    }).Start();
                }
                else
                {
                    MessageBox.Show("이미 진행 중입니다.");
                }
            }
        }

        /// <summary>
        /// Installs with /if, using the stored name as the base name (/b), the port (/r) and the
        /// driver model (/m), then reports whether that name now appears among the installed
        /// printers.
        /// </summary>
        private static bool InstallPrinter(Printer printer)
        {
            RunPrintUI(string.Format("/if /b \"{0}\" /r \"{1}\" /m \"{2}\"", printer.Name, printer.PortName, printer.DriverName));
            return PrinterSettings.InstalledPrinters.Cast<string>().Contains(printer.Name);
        }

        private static void UninstallPrinter(string printerName)
        {
            RunPrintUI(string.Format("/dl /n \"{0}\"", printerName));
        }

        /// <summary>
        /// GetStoredPrinterNameList turns commas back into backslashes, so the stored ,,srv,p
        /// matches the installed \\srv\p and that printer is kept.
        /// </summary>
        private static void UninstallNotStoredPrinters()
        {
            List<string> StoredPrinterName = GetStoredPrinterNameList();
            foreach (string printerName in PrinterSettings.InstalledPrinters.Cast<string>())
            {
                if (StoredPrinterName.Contains(printerName) == false)
                {
                    UninstallPrinter(printerName);
                }
            }
        }

        /// <summary>
        /// On an error it shows the exception and returns the printers gathered so far.
        /// </summary>
        public static List<Printer> GetPrinterList()
        {
            List<Printer> printers = new List<Printer>();
            try
            {
                ManagementObjectSearcher search = new ManagementObjectSearcher("SELECT * FROM Win32_Printer");
                foreach (ManagementObject printer in search.Get())
                {
                    printers.Add(new Printer(printer));
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.ToString());}
            return printers;
        }

        /// <summary>
        /// Any failure is swallowed and the partial list is returned, which is empty when the
        /// Restore\Printers key is missing.
        /// </summary>
        private static List<Printer> GetStoredPrinterList()
        {
            List<Printer> printers = new List<Printer>();
            try
            {
                using (RegistryKey restore = Registry.LocalMachine.OpenSubKey(STORED_PRINTERS))
                {
                    foreach (string subKeyName in restore.GetSubKeyNames())
                    {
                        using (RegistryKey key = restore.OpenSubKey(subKeyName))
                        {
                            printers.Add(new Printer(key));
                        }
                    }
                }
            }
            catch { }
            return printers;
        }

        private static List<string> GetStoredPrinterNameList()
        {
            try
            {
                using (RegistryKey restore = Registry.LocalMachine.OpenSubKey(STORED_PRINTERS))
                {
                    return restore.GetSubKeyNames().Select(name => name.Replace(',', '\\')).ToList();
                }
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// /q is put before every command to suppress PrintUIEntry's message boxes. The call blocks
        /// until rundll32 exits, and no exit code is read.
        /// </summary>
        public static void RunPrintUI(string command)
        {
            using Process process = new Process();
            process.StartInfo = new ProcessStartInfo();
            process.StartInfo.FileName = "rundll32.exe";
            process.StartInfo.Arguments = @"printui.dll, PrintUIEntry /q " + command;
            process.StartInfo.UseShellExecute = true;

            process.Start();
            process.WaitForExit();
        }
    }
}
