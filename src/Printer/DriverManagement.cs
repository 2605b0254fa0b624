/*
 * Reinstalls printer drivers that saved printers in the registry still name but that Windows no
 * longer reports as installed. Driver names come from each stored printer's subkey under
 * PrinterManagement.STORED_PRINTERS, minus those WMI lists. For each missing driver, the web API
 * supplies a download URL, a package folder name, an INF file and a model name. The zip is
 * unpacked into a temp folder for this run and installed through PrinterManagement.RunPrintUI. An
 * error on one driver is logged and the loop moves on.
 */
using CalneTia.Logging;
using CalneTia.Network;
using CalneTia.Properties;
using Ionic.Zip;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Windows.Controls;

namespace CalneTia.Printer
{
    public static class DriverManagement
    {
        /// <summary>
        /// One static client is created once and serves every GetDriverInfo request.
        /// </summary>
        private static ApiWebClient https = new ApiWebClientEx(Resources.URL_A2P);

        public static void RestoreDrivers()
        {
            // GetTempFileName creates an empty file with a unique name; deleting it and cutting
            // the extension gives a fresh folder name, e.g. tmp1A2B.tmp becomes tmp1A2B.
            string tempDirectory = Path.GetTempFileName();
            File.Delete(tempDirectory);
            tempDirectory = tempDirectory.Substring(0, tempDirectory.LastIndexOf('.'));
            Directory.CreateDirectory(tempDirectory);

            var storedDrivers = GetStoredDriverList();
            var drivers = GetDriverList();

            // Matching is exact, case-sensitive string equality; with stored {A, B} and installed
            // {A}, only B is fetched and installed.
            var newDriverList = storedDrivers.ToList();
            newDriverList.RemoveAll(storedDriver => drivers.Contains(storedDriver));

            foreach (var driver in newDriverList)
            {
                // The try is per driver, so an unregistered model or failed download for one name
                // does not stop the others.
                try
                {
                    var driverInfo = GetDriverInfo(driver);
                    string path = Path.Combine(tempDirectory, driverInfo.Package);
                    if (DownloadDriver(driverInfo.DownloadUrl, path))
                    {
                        InstallDriver(path, driverInfo);
                    }
                }
                catch (Exception exception)
                {
                    Log.Error(exception.ToString(), "RestoreDrivers");
                }
            }

            // Removes every package downloaded in this run, after all installs have finished with
            // them.
            Directory.Delete(tempDirectory, true);
        }

        /// <summary>
        /// Sends the model name and the OS bitness ("64" or "32") and reads the dynamic JSON reply;
        /// on status "success", driver_url, driver_name (used as the package folder), inf and
        /// model_name become a DriverInfo, and any other status throws, which RestoreDrivers logs.
        /// </summary>
        private static DriverInfo GetDriverInfo(string driverName)
        {
            Dictionary<string, string> Params = new Dictionary<string, string>();
            Params.Add("model_name", driverName);
            Params.Add("os", Environment.Is64BitOperatingSystem ? "64" : "32");
            dynamic response = https.ExecuteGet("client6/api/settings/driver/info/", Params);

            if (response.status == "success")
            {
                return new DriverInfo((string)response.response.driver_url, (string)response.response.driver_name, (string)response.response.inf, (string)response.response.model_name);
            }
            else
            {
                throw new InvalidOperationException(driverName + " 모델이 등록되지 않음");
            }
        }

        private static bool DownloadDriver(string url, string path)
        {
            try
            {
                // An existing folder counts as already downloaded, so two models sharing one
                // package name fetch it only once per run, since the temp folder starts empty.
                if (Directory.Exists(path))
                {
                    return true;
                }

                Directory.CreateDirectory(path);

                // The zip is saved inside the package folder, extracted there, then deleted,
                // leaving only the extracted files that InstallDriver points at.
                string filePath = Path.Combine(path, "driver.zip");

                using WebClient client = new WebClient();
                client.DownloadFile(new Uri(url), filePath);

                using (ZipFile zip = new ZipFile(filePath))
                {
                    zip.ExtractAll(path);
                }

                File.Delete(filePath);

                return true;
            }
            catch (Exception exception)
            {
                // Errors go to the console rather than the log; returning false makes
                // RestoreDrivers skip installing this driver.
                Console.WriteLine(exception.ToString());
                return false;
            }
        }

        private static void InstallDriver(string path, DriverInfo info)
        {
            // /ia installs from the INF found at path plus Inf under the model name given by /m;
            // quotes are stripped because each value is wrapped in quotes on the command line, and
            // a null model becomes empty.
            PrinterManagement.RunPrintUI(String.Format("/ia /f \"{0}\" /m \"{1}\"", Path.Combine(path, info.Inf).Replace("\"", string.Empty), (info.Model ?? string.Empty).Replace("\"", string.Empty)));
        }

        private static void UninstallDriver(string driverName)
        {
            // /dd removes the driver whose model name is given by /m, with quotes stripped and
            // null treated as empty.
            PrinterManagement.RunPrintUI(String.Format("/dd /m \"{0}\"", (driverName ?? string.Empty).Replace("\"", string.Empty)));
        }

        private static List<string> GetDriverList()
        {
            HashSet<string> driverList = new HashSet<string>();

            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PrinterDriver");
                foreach (ManagementObject driver in searcher.Get())
                {
                    // WMI reports Name as comma-separated fields with the driver name first, e.g.
                    // "Generic Driver,3,Windows x64" gives "Generic Driver"; the HashSet collapses
                    // one driver listed for several environments.
                    driverList.Add(Convert.ToString(driver["Name"]).Split(',')[0]);
                }
            }
            catch
            {

            }

            return driverList.ToList<string>();
        }

        private static List<string> GetStoredDriverList()
        {
            HashSet<string> driverList = new HashSet<string>();

            try
            {
                using (RegistryKey printerKey = Registry.LocalMachine.OpenSubKey(PrinterManagement.STORED_PRINTERS))
                {
                    // A missing STORED_PRINTERS key or any read error ends the scan in the catch
                    // below, returning the names gathered so far.
                    foreach (string printerName in printerKey.GetSubKeyNames())
                    {
                        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PrinterManagement.STORED_PRINTERS + "\\" + printerName))
                        {
                            string driverName = key.GetValue("DriverName") as string;

                            // Stored printers without a string DriverName value are skipped; the
                            // set keeps each driver once even when several printers share it.
                            if (driverName != null)
                            {
                                driverList.Add(driverName);
                            }
                        }
                    }
                }
            }
            catch
            {

            }

            return driverList.ToList<string>();
        }

        /// <summary>
        /// Values from the API reply that tell DownloadDriver and InstallDriver where to fetch,
        /// unpack and install a driver.
        /// </summary>
        public class DriverInfo
        {
            public string DownloadUrl { get; private set; }
            public string Package { get; private set; }
            public string Inf { get; private set; }
            public string Model { get; private set; }

            public DriverInfo(string downloadUrl, string package, string inf, string model)
            {
                DownloadUrl = downloadUrl;
                Package = package;
                Inf = inf;
                Model = model;
            }
        }
    }
}
