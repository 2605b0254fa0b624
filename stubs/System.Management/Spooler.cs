// Stand-in: the Windows print spooler's store, shared by the System.Management and rundll32
// stand-ins. A printer is a CUPS queue (lpadmin, lpstat) plus its Windows data where Windows
// keeps it, in the registry under Print\Printers\<queue>. CUPS refuses spaces and a few other
// characters in queue names, so every name goes through Queue().
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace StandIn
{
    internal static class Spooler
    {
        public const string Print = @"SYSTEM\CurrentControlSet\Control\Print";
        public const string Printers = Print + @"\Printers";
        public const string Ports = Print + @"\Monitors\Standard TCP/IP Port\Ports";
        public const string Drivers = Print + @"\Environments\Windows x64\Drivers\Version-3";
        public const string Services = @"SYSTEM\CurrentControlSet\Services";

        public static string Queue(string name)
        {
            return Regex.Replace(name ?? "", @"[\s/\\#?'""]", "_");
        }

        /// <summary>Runs a CUPS command; returns its output, throws with its message on failure.</summary>
        public static string Cups(string command, params string[] args)
        {
            var info = new ProcessStartInfo(command, string.Join(" ", args.Select(a => "\"" + a.Replace("\"", "\\\"") + "\"")))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd(), error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(command + ": " + error.Trim());
                return output;
            }
        }

        public static List<string> QueueNames()
        {
            try { return Cups("lpstat", "-e").Split('\n').Where(n => n != "").ToList(); }
            catch (InvalidOperationException) { return new List<string>(); }
        }

        public static string DefaultQueue()
        {
            string output;
            try { output = Cups("lpstat", "-d"); }
            catch (InvalidOperationException) { return null; }
            int colon = output.IndexOf(": ");
            return colon < 0 ? null : output.Substring(colon + 2).Trim();
        }

        public static bool Exists(string name)
        {
            return QueueNames().Contains(Queue(name));
        }

        public static void SetDefault(string name)
        {
            Cups("lpadmin", "-d", Queue(name));
        }

        public static RegistryKey PrinterKey(string name, bool writable = false)
        {
            return Registry.LocalMachine.OpenSubKey(Printers + @"\" + Queue(name), writable);
        }

        public static bool DriverInstalled(string model)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(Drivers + @"\" + model))
                return key != null;
        }

        public static void InstallDriver(string model, string inf)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(Drivers + @"\" + model))
            {
                key.SetValue("Name", model);
                key.SetValue("InfPath", inf ?? "");
            }
        }

        /// <summary>The port's address: its registry entry (as PrinterDriver.AddPort writes it), else the name as the host.</summary>
        public static string DeviceUri(string port)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(Ports + @"\" + port))
            {
                string host = key == null ? port : Convert.ToString(key.GetValue("HostName") ?? port);
                int number = key == null ? 9100 : Convert.ToInt32(key.GetValue("PortNumber") ?? 9100);
                return "ipp://" + host + ":" + number + "/";
            }
        }

        /// <summary>Makes the queue and its Windows data: A4 and colour by default, as a new driver does.</summary>
        public static void AddPrinter(string name, string model, string port)
        {
            string queue = Queue(name);
            Cups("lpadmin", "-p", queue, "-E", "-v", DeviceUri(port));
            using (var key = Registry.LocalMachine.CreateSubKey(Printers + @"\" + queue))
            {
                key.SetValue("Name", queue);
                key.SetValue("Printer Driver", model);
                key.SetValue("Port", port);
                key.SetValue("Attributes", 0x40 | 0x800, RegistryValueKind.DWord);
                key.SetValue("Default DevMode", NewDevmode(queue), RegistryValueKind.Binary);
            }
        }

        public static void DeletePrinter(string name)
        {
            string queue = Queue(name);
            Cups("lpadmin", "-x", queue);
            Registry.LocalMachine.DeleteSubKeyTree(Printers + @"\" + queue, false);
        }

        /// <summary>CUPS cannot rename a queue: a new one is made on the same device and the old one removed.</summary>
        public static void RenamePrinter(string name, string newName)
        {
            string queue = Queue(name), newQueue = Queue(newName);
            if (newQueue == queue)
                return;
            string device = Cups("lpstat", "-v", queue);
            bool wasDefault = DefaultQueue() == queue;
            Cups("lpadmin", "-p", newQueue, "-E", "-v", device.Substring(device.IndexOf(": ") + 2).Trim());
            using (var from = PrinterKey(queue))
            using (var to = Registry.LocalMachine.CreateSubKey(Printers + @"\" + newQueue))
            {
                if (from != null)
                    foreach (var value in from.GetValueNames())
                        to.SetValue(value, from.GetValue(value), from.GetValueKind(value));
                to.SetValue("Name", newQueue);
            }
            DeletePrinter(queue);
            if (wasDefault)
                SetDefault(newQueue);
        }

        /// <summary>A DEVMODEW of 220 bytes: device name, dmSize, fields for paper and colour, A4, colour.</summary>
        public static byte[] NewDevmode(string deviceName)
        {
            var devmode = new byte[220];
            var nameBytes = System.Text.Encoding.Unicode.GetBytes(deviceName.Length > 31 ? deviceName.Substring(0, 31) : deviceName);
            Buffer.BlockCopy(nameBytes, 0, devmode, 0, nameBytes.Length);
            BitConverter.GetBytes((short)0x401).CopyTo(devmode, 64);   // dmSpecVersion
            BitConverter.GetBytes((short)220).CopyTo(devmode, 68);     // dmSize
            BitConverter.GetBytes(0x2 | 0x800).CopyTo(devmode, 72);    // dmFields: DM_PAPERSIZE | DM_COLOR
            BitConverter.GetBytes((short)9).CopyTo(devmode, 78);       // dmPaperSize: DMPAPER_A4
            BitConverter.GetBytes((short)1).CopyTo(devmode, 86);       // dmCopies
            BitConverter.GetBytes((short)2).CopyTo(devmode, 92);       // dmColor: DMCOLOR_COLOR
            return devmode;
        }
    }
}
