/*
 * Handles the settings window's server calls and local printer administration. LoginAsync stores
 * an auth token in the shared authToken field. Logout, GetClientList and RunUninstaller read that
 * token, so they depend on a prior successful login. Installed printers are listed, removed and
 * renamed through WMI Win32_Printer queries. Driver and uninstaller packages are downloaded into
 * fresh temp directories and unpacked by ExtractZip. A list of driver names is stored as
 * concatenated SHA-1 hashes in a LocalMachine registry value, and CheckFreePrinter checks names
 * against it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using CalneTia.Logging;
using CalneTia.Native.Printer;
using CalneTia.Network;
using CalneTia.Printer;
using CalneTia.Properties;
using Ionic.Zip;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace CalneTia.UI.Windows.Setting
{
    public class SettingModel
    {
        /// <summary>
        /// Set only by a successful LoginAsync and cleared by Logout; null means no session, which
        /// Logout reports as a failure.
        /// </summary>
        private string authToken;
        private readonly ApiWebClient https;

        public SettingModel()
        {
            // One client built on the URL_A2P base address serves every API call in this class;
            // the relative paths below are resolved against it.
            https = new ApiWebClientEx(Properties.Resources.URL_A2P);
        }

        public async Task<string> LoginAsync(string username, string password)
        {
            try
            {
                var deviceID = Settings.ClientSettings.Default.ClientID;
                var data = new Dictionary<string, string>
                {
                    { "username", username },
                    { "password", password },
                    { "print_client_id", string.IsNullOrWhiteSpace(deviceID) ? "-1" : deviceID},
                    { "version", Settings.ClientSettings.Default.LastInstalledVersion}
                };

                var response = await https.ExecutePostAsync("client6/api/settings/login/", data);
                // Callers compare the returned string with "success": the status string comes back
                // on success, the server's response text on failure, and the exception text if the
                // call throws.
                if (response.status == "success")
                {
                    authToken = response.response.auth_token;
                    return response.status;
                }
                else
                {
                    return response.response;
                }
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        public bool Logout(out string message)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(authToken))
                {
                    message = "잘못된 접근입니다.";
                    return false;
                }

                var data = new Dictionary<string, string>()
                {
                    {"auth_token", authToken}
                };

                // The server's reply is ignored, so the token is cleared and true returned
                // whenever the POST does not throw.
                https.ExecutePost("client6/api/settings/logout/", data);
                authToken = null;
                message = "로그아웃에 성공했습니다.";
                return true;
            }
            catch (Exception e)
            {
                message = e.ToString();
                return false;
            }
        }

        public List<SettingViewModel.ClientInfo> GetClientList(out string message)
        {
            try
            {
                var data = new Dictionary<string, string>()
                {
                    {"auth_token", authToken}
                };

                // The token is sent even when null; the server's reply then decides between the
                // list and the failure branch.
                var response = https.ExecuteGet("client6/api/settings/print_client/", data);
                if (response.status == "success")
                {
                    var list = new List<SettingViewModel.ClientInfo>();
                    foreach (var item in response.response.print_client_list)
                    {
                        // Each dynamic item field is converted individually, so a missing or
                        // non-numeric id throws and the whole call falls through to the catch with
                        // an empty list.
                        list.Add(new SettingViewModel.ClientInfo(
                            Convert.ToInt32(item.id),
                            Convert.ToString(item.manager_name),
                            Convert.ToString(item.univ),
                            Convert.ToString(item.bldg),
                            Convert.ToString(item.room),
                            Convert.ToString(item.name)
                        ));
                    }
                    message = "클라이언트 목록 조회에 성공했습니다.";
                    return list;
                }
                else
                {
                    message = response.response;
                    return new List<SettingViewModel.ClientInfo>();
                }
            }
            catch (Exception e)
            {
                message = e.ToString();
                return new List<SettingViewModel.ClientInfo>();
            }
        }

        public List<SettingViewModel.PrinterInfo> GetInstalledPrinterList()
        {
            try
            {
                var query = new ObjectQuery("SELECT * FROM Win32_Printer");
                var searcher = new ManagementObjectSearcher(query);
                var results = searcher.Get();

                var list = new List<SettingViewModel.PrinterInfo>();
                foreach (var result in results)
                {
                    // A printer with a null Name or DriverName makes ToString throw, and the catch
                    // then discards every entry collected so far.
                    list.Add(new SettingViewModel.PrinterInfo(result["Name"].ToString(),result["DriverName"].ToString()));
                }
                return list;
            }
            catch
            {
                return new List<SettingViewModel.PrinterInfo>();
            }
        }

        public async Task<bool> RemovePrinter(string name)
        {
            return await Task.Run(() =>
            {
                try
                {
                    var query = new ObjectQuery("SELECT * FROM Win32_Printer");
                    var searcher = new ManagementObjectSearcher(query);
                    var results = searcher.Get();
                    // First throws when no printer has this name, and the catch turns that into
                    // false, as it does for a failed Delete.
                    var result = results.Cast<ManagementObject>().First(p => ((p.Properties["Name"].Value).ToString() == name));
                    result.Delete();
                    return true;
                }
                catch
                {
                    return false;
                }
            });
        }

        /// <summary>
        /// The request is built from the stored ClientID and the OS bitness, and the clientID
        /// argument does not enter it.
        /// </summary>
        public async Task<List<SettingViewModel.InstallablePrinter>> GetInstallablePrinterList(int clientID)
        {
            try
            {
                var data = new Dictionary<string,string>();
                data["print_client_id"] = Settings.ClientSettings.Default.ClientID;
                data["platform"] = Environment.Is64BitOperatingSystem ? "64" : "32";

                var response = await https.ExecutePostAsync("client6/driver/list/", data);
                if (response.status == "success")
                {
                    // printer_list is serialised back to JSON text and then deserialised, turning
                    // the dynamic value into typed InstallablePrinter objects.
                    List<SettingViewModel.InstallablePrinter> printerList = JsonConvert.DeserializeObject<List<SettingViewModel.InstallablePrinter>>(Convert.ToString(response.response.printer_list));
                    return printerList;
                }
                else
                {
                    return new List<SettingViewModel.InstallablePrinter>();
                }
            }
            catch (Exception e)
            {
                NetworkLog.SendError(e);
                return new List<SettingViewModel.InstallablePrinter>();
            }
        }

        public Task<bool> InstallPrinter(SettingViewModel.InstallablePrinter printer, string printerName)
        {
            return Task.Run(() =>
                {
                    try
                    {
                        // GetTempFileName creates a real file, for example tmpA1B2.tmp; deleting
                        // it and stripping the extension gives tmpA1B2, a unique directory name to
                        // create.
                        var dir = Path.GetTempFileName();
                        File.Delete(dir);
                        dir = dir.Substring(0, dir.LastIndexOf('.'));
                        Directory.CreateDirectory(dir);

                        var file = Path.Combine(dir, "a2p.zip");
                        var client = new WebClient();
                        client.DownloadFile(new Uri(printer.DriverUrl), file);

                        ExtractZip(file, dir);

                        // The port is added while the spooler is stopped, and Install runs only
                        // after the spooler has been restarted with that port present.
                        SpoolerControl.StopSpooler();
                        PrinterDriver.AddPort(printer.Port);
                        SpoolerControl.StartSpooler();
                        PrinterDriver.Install(printerName, Path.Combine(dir, printer.Inf), printer.Model, printer.Port);

                        // The newly installed printer becomes the default, and the temp directory
                        // is removed only on the success path.
                        NativeMethods.SetDefaultPrinter(printerName);
                        Directory.Delete(dir, true);
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                );
        }

        public bool RunUninstaller()
        {
            try
            {
                var dir = Path.GetTempFileName();
                File.Delete(dir);
                dir = dir.Substring(0, dir.LastIndexOf('.'));
                Directory.CreateDirectory(dir);

                var file = Path.Combine(dir, "a2u.zip");
                var client = new WebClient();
                // The uninstaller package comes from the same base URL as the API, with
                // "clientuninstaller" appended.
                client.DownloadFile(new Uri(Properties.Resources.URL_A2P + "clientuninstaller"), file);

                ExtractZip(file, dir);

                // The auth token is passed as the command line, so a null token starts the program
                // with no arguments.
                var process = new Process
                {
                    StartInfo =
                    {
                        FileName = Path.Combine(dir, "Add2Uninstall.exe"),
                        WorkingDirectory = dir,
                        Arguments = authToken
                    }
                };
                // The process is not awaited: true means it started, and the temp directory stays
                // because the program runs from it.
                process.Start();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void ExtractZip(string file, string dir)
        {
            // Appending the separator keeps a sibling such as C:\T\dir2\x from matching a root of
            // C:\T\dir.
            var root = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (var zip = new ZipFile(file))
            {
                // Every entry is resolved and checked before ExtractAll, so an entry whose path,
                // such as "..\evil.exe", leads outside the root throws before anything is written.
                foreach (var entry in zip)
                {
                    var target = Path.GetFullPath(Path.Combine(root, entry.FileName));
                    if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                        throw new InvalidDataException("Zip entry is outside the target directory: " + entry.FileName);
                }
                zip.ExtractAll(dir);
            }
        }

        public async Task<bool> CheckItasa()
        {
            try
            {
                var data = new Dictionary<string, string>();
                data["print_client_id"] = Settings.ClientSettings.Default.ClientID;

                var response = await https.ExecutePostAsync("client6/api/info/", data);
                if (response.status == "success")
                {
                    // Returns the server's iprint_banner flag; any failure status or exception
                    // yields false.
                    return Convert.ToBoolean(response.response.iprint_banner);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                NetworkLog.SendError(e);
                return false;
            }
        }

        /// <summary>
        /// Each name is salted, hashed with SHA-1 to 20 bytes, and appended, so three names produce
        /// one 60-byte binary value that replaces any earlier list.
        /// </summary>
        public bool RegisterFreePrinterList(IEnumerable<string> driverNames)
        {
            try
            {
                var sha = new SHA1CryptoServiceProvider();
                var key = "SALT_PLACEHOLDER";

                var hashList = new List<byte>();
                foreach (var name in driverNames)
                    hashList.AddRange(sha.ComputeHash(Encoding.UTF8.GetBytes(key + name)));

                // OpenSubKey returns null when the key is absent or cannot be opened for writing,
                // and the resulting NullReferenceException is reported as false.
                Registry.LocalMachine
                    .OpenSubKey("Software\\JalvaNorClient", true)
                    .SetValue("Exception", hashList.ToArray(), RegistryValueKind.Binary);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool CheckFreePrinter(string driverName)
        {
            try
            {
                var sha = new SHA1CryptoServiceProvider();
                var key = "SALT_PLACEHOLDER";
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key + driverName));;

                // A missing key or value leaves a null, and the exception this raises makes the
                // method return false.
                var exception = Registry.LocalMachine
                    .OpenSubKey("Software\\JalvaNorClient")
                    .GetValue("Exception") as byte[];

                var hashList = new List<byte[]>();
                // The stored bytes are split into 20-byte SHA-1 chunks; a length that is not a
                // multiple of 20 makes BlockCopy throw on the last chunk, which returns false.
                for (var i = 0; i < exception.Length; i += 20)
                {
                    var hashElement = new byte[20];
                    Buffer.BlockCopy(exception, i, hashElement, 0, 20);
                    hashList.Add(hashElement);
                }

                foreach (var item in hashList)
                {
                    if (hash.SequenceEqual(item))
                        return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public bool RenamePrinter(string name, string newName, out string message)
        {
            try
            {
                // The foreach acts as an existence test: any printer already named newName stops
                // the rename at its first result.
                var query = new ObjectQuery("SELECT * FROM Win32_Printer WHERE Name='"+EscapeWql(newName)+"'");
                var searcher = new ManagementObjectSearcher(query);
                var results = searcher.Get();
                // ReSharper disable once UnusedVariable
                foreach (ManagementObject printer in results)
                {
                    message = "이미 같은 이름의 프린터가 있습니다.";
                    return false;
                }

                query = new ObjectQuery("SELECT * FROM Win32_Printer WHERE Name='"+EscapeWql(name)+"'");
                searcher = new ManagementObjectSearcher(query);
                results = searcher.Get();
                // Only the first printer matching the old name is renamed; no match falls through
                // to the retry message.
                foreach (ManagementObject printer in results)
                {
                    printer.InvokeMethod("RenamePrinter", new object[]{ newName });
                    message = "프린터 이름을 변경하였습니다.";
                    return true;
                }

                message = "다른 작업을 종료하고 다시 시도해 주십시오.";
                return false;
            }
            catch (Exception e)
            {
                message = e.ToString();
                return false;
            }
        }

        private static string EscapeWql(string value)
        {
            // Backslashes are doubled before quotes are escaped, since the reverse order would
            // double the backslash added for each quote; O'Neil becomes O\'Neil inside the quoted
            // WQL literal.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        public async Task<bool> CheckTCPConnect(IPAddress serverIp, int serverPort)
        {
            try
            {
                // The client is disposed right after connecting; the check only proves that a
                // connection to the address and port could be opened, and any exception gives
                // false.
                using (var tcpClient = new TcpClient())
                {
                    await tcpClient.ConnectAsync(serverIp, serverPort);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
