// Stand-in for System.Management (WMI): only the members CalneTia calls, over the spooler
// stand-in (Spooler.cs: CUPS queues and the registry). WQL: SELECT * FROM <class> with an
// optional WHERE Name='...' (backslash and quote escaped). Classes: Win32_Printer,
// Win32_PrinterDriver, Win32_TCPIPPrinterPort.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using StandIn;

namespace System.Management
{
    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }

    public enum PutType { None = 0, UpdateOnly = 1, CreateOnly = 2, UpdateOrCreate = 3 }

    public class PutOptions
    {
        public PutType Type { get; set; }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query) { QueryString = query; }
        public string QueryString { get; set; }
    }

    public class PropertyData
    {
        private readonly ManagementBaseObject owner;
        private readonly string name;
        internal PropertyData(ManagementBaseObject owner, string name) { this.owner = owner; this.name = name; }
        public object Value { get { return owner[name]; } set { owner[name] = value; } }
    }

    public class PropertyDataCollection
    {
        private readonly ManagementBaseObject owner;
        internal PropertyDataCollection(ManagementBaseObject owner) { this.owner = owner; }
        /// <summary>
        /// Any name yields a PropertyData in this stub, whereas the real collection throws
        /// ManagementException for a property the class lacks.
        /// </summary>
        public PropertyData this[string name] { get { return new PropertyData(owner, name); } }
    }

    public class ManagementBaseObject : IDisposable
    {
        internal readonly string ClassName;
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        internal ManagementBaseObject(string className) { ClassName = className; }

        public object this[string name]
        {
            // A property that was never set reads as null here, whereas real WMI throws
            // ManagementException for a name the class does not define.
            get { object value; return Values.TryGetValue(name, out value) ? value : null; }
            set { Values[name] = value; }
        }

        public PropertyDataCollection Properties { get { return new PropertyDataCollection(this); } }

        public void Dispose() { }
    }

    public class ManagementObject : ManagementBaseObject
    {
        /// <summary>The printer's name as read, so a Put that changes "Name" still finds it.</summary>
        private string key;

        internal ManagementObject(string className, string key) : base(className) { this.key = key; }

        public void Delete()
        {
            Run(() =>
            {
                // Only printers and TCP/IP ports can be deleted here; real WMI deletes an instance
                // of any class whose provider allows it.
                if (ClassName == "Win32_Printer")
                    Spooler.DeletePrinter(key);
                else if (ClassName == "Win32_TCPIPPrinterPort")
                    Registry.LocalMachine.DeleteSubKeyTree(Spooler.Ports + @"\" + key, false);
                else
                    throw new ManagementException("Not supported");
            });
        }

        public ManagementPath Put() { return Put(new PutOptions { Type = PutType.UpdateOrCreate }); }

        /// <summary>
        /// options.Type is applied only to ports in this stub; real WMI passes it on for every
        /// class.
        /// </summary>
        public ManagementPath Put(PutOptions options)
        {
            Run(() =>
            {
                if (ClassName == "Win32_Printer")
                    PutPrinter();
                else if (ClassName == "Win32_TCPIPPrinterPort")
                    PutPort(options.Type);
                else
                    throw new ManagementException("Not supported");
            });
            // Returns an empty path, whereas the real Put returns the path of the written
            // instance.
            return new ManagementPath();
        }

        public object InvokeMethod(string methodName, object[] args)
        {
            if (ClassName != "Win32_Printer")
                throw new ManagementException("Not supported");
            // Only SetDefaultPrinter and RenamePrinter on Win32_Printer are answered; real WMI
            // invokes any method the class defines.
            if (methodName != "SetDefaultPrinter" && methodName != "RenamePrinter")
                throw new ManagementException("Method not found: " + methodName);
            // A refused method answers with its Win32 error code, as WMI does; only WMI's own failures throw.
            string newName = methodName == "RenamePrinter" ? Convert.ToString(args[0]) : null;
            if (!Spooler.Exists(key))
                return 1801;   // ERROR_INVALID_PRINTER_NAME
            if (newName != null && Spooler.Queue(newName) != key && Spooler.Exists(newName))
                return 1802;   // ERROR_PRINTER_ALREADY_EXISTS
            Run(() =>
            {
                if (newName == null)
                    Spooler.SetDefault(key);
                else
                {
                    Spooler.RenamePrinter(key, newName);
                    key = Spooler.Queue(newName);
                    this["Name"] = key;
                }
            });
            return 0;
        }

        private void PutPrinter()
        {
            using (var printer = Spooler.PrinterKey(key, true))
            {
                if (printer == null)
                    throw new ManagementException("Not found");
                printer.SetValue("Printer Driver", Convert.ToString(this["DriverName"]));
                printer.SetValue("Port", Convert.ToString(this["PortName"]));
                int attributes = Convert.ToInt32(printer.GetValue("Attributes") ?? 0);
                foreach (var flag in PrinterFlags)
                    attributes = Convert.ToBoolean(this[flag.Key]) ? attributes | flag.Value : attributes & ~flag.Value;
                printer.SetValue("Attributes", attributes, RegistryValueKind.DWord);
            }
            if (Convert.ToBoolean(this["Default"]))
                Spooler.SetDefault(key);
        }

        private void PutPort(PutType type)
        {
            string name = Convert.ToString(this["Name"]);
            bool exists = Registry.LocalMachine.OpenSubKey(Spooler.Ports + @"\" + name) != null;
            if ((exists && type == PutType.CreateOnly) || (!exists && type == PutType.UpdateOnly))
                throw new ManagementException(exists ? "Already exists" : "Not found");
            using (var port = Registry.LocalMachine.CreateSubKey(Spooler.Ports + @"\" + name))
            {
                port.SetValue("Name", name);
                port.SetValue("HostName", Convert.ToString(this["HostAddress"]));
                port.SetValue("Protocol", Convert.ToInt32(this["Protocol"] ?? 1), RegistryValueKind.DWord);
                port.SetValue("PortNumber", Convert.ToInt32(this["PortNumber"] ?? 9100), RegistryValueKind.DWord);
                port.SetValue("SNMP Enabled", Convert.ToBoolean(this["SNMPEnabled"]) ? 1 : 0, RegistryValueKind.DWord);
                port.SetValue("SNMP Community", Convert.ToString(this["SNMPCommunity"]));
                port.SetValue("SNMP Index", Convert.ToInt32(this["SNMPDevIndex"]), RegistryValueKind.DWord);
                port.SetValue("Queue", Convert.ToString(this["Queue"]));
                port.SetValue("Byte Count", Convert.ToBoolean(this["ByteCount"]) ? 1 : 0, RegistryValueKind.DWord);
            }
        }

        private static void Run(Action action)
        {
            try { action(); }
            catch (ManagementException) { throw; }
            catch (Exception e) { throw new ManagementException(e.Message); }
        }

        /// <summary>Win32_Printer flags kept in the printer's Attributes value (PRINTER_ATTRIBUTE_*).</summary>
        internal static readonly Dictionary<string, int> PrinterFlags = new Dictionary<string, int>
        {
            { "Queued", 0x1 }, { "Direct", 0x2 }, { "EnableDevQueryPrint", 0x80 }, { "KeepPrintedJobs", 0x100 },
            { "DoCompleteFirst", 0x200 }, { "WorkOffline", 0x400 }, { "EnableBIDI", 0x800 }, { "RawOnly", 0x1000 }
        };
    }

    public class ManagementPath { }

    public class ManagementClass : ManagementObject
    {
        /// <summary>
        /// The path is kept whole as the class name, so only a bare name such as Win32_Printer
        /// matches in Put and Delete; the real class also accepts full namespace paths.
        /// </summary>
        public ManagementClass(string path) : base(path, null) { }

        public ManagementObject CreateInstance() { return new ManagementObject(ClassName, null); }
    }

    /// <summary>
    /// Enumerates ManagementBaseObject through the generic interface, whereas the real collection
    /// implements only the non-generic ICollection and IEnumerable.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable<ManagementBaseObject>, IDisposable
    {
        private readonly List<ManagementBaseObject> items;
        internal ManagementObjectCollection(List<ManagementBaseObject> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public IEnumerator<ManagementBaseObject> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex Wql = new Regex(
            @"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+Name\s*=\s*'((?:[^'\\]|\\.)*)')?\s*$",
            RegexOptions.IgnoreCase);
        private readonly string query;

        public ManagementObjectSearcher(string queryString) { query = queryString; }
        public ManagementObjectSearcher(ObjectQuery query) : this(query.QueryString) { }

        public ManagementObjectCollection Get()
        {
            var match = Wql.Match(query);
            if (!match.Success)
                throw new ManagementException("Invalid query");
            string name = match.Groups[2].Success ? Regex.Unescape(match.Groups[2].Value) : null;
            List<ManagementBaseObject> items;
            switch (match.Groups[1].Value.ToLowerInvariant())
            {
                case "win32_printer": items = GetPrinters(); break;
                case "win32_printerdriver": items = GetDrivers(); break;
                case "win32_tcpipprinterport": items = GetPorts(); break;
                default: throw new ManagementException("Invalid class");
            }
            if (name != null)
                items = items.Where(item => string.Equals(Convert.ToString(item["Name"]), Spooler.Queue(name), StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Convert.ToString(item["Name"]), name, StringComparison.OrdinalIgnoreCase)).ToList();
            return new ManagementObjectCollection(items);
        }

        public void Dispose() { }

        private static List<ManagementBaseObject> GetPrinters()
        {
            string defaultQueue = Spooler.DefaultQueue();
            var printers = new List<ManagementBaseObject>();
            foreach (var queue in Spooler.QueueNames())
            {
                var printer = new ManagementObject("Win32_Printer", queue);
                printer["Name"] = queue;
                printer["Default"] = queue == defaultQueue;
                using (var key = Spooler.PrinterKey(queue))
                {
                    printer["DriverName"] = key == null ? "" : Convert.ToString(key.GetValue("Printer Driver"));
                    printer["PortName"] = key == null ? "" : Convert.ToString(key.GetValue("Port"));
                    int attributes = key == null ? 0 : Convert.ToInt32(key.GetValue("Attributes") ?? 0);
                    foreach (var flag in ManagementObject.PrinterFlags)
                        printer[flag.Key] = (attributes & flag.Value) != 0;
                }
                printers.Add(printer);
            }
            return printers;
        }

        private static List<ManagementBaseObject> GetDrivers()
        {
            // Version and environment are fixed to 3 and Windows x64 here, whereas a real
            // Win32_PrinterDriver name carries each driver's own version and environment.
            return SubKeys(Spooler.Drivers, (driver, key) =>
                driver["Name"] = Convert.ToString(key.GetValue("Name")) + ",3,Windows x64");
        }

        private static List<ManagementBaseObject> GetPorts()
        {
            return SubKeys(Spooler.Ports, (port, key) =>
            {
                port["HostAddress"] = Convert.ToString(key.GetValue("HostName"));
                port["Protocol"] = Convert.ToInt32(key.GetValue("Protocol") ?? 1);
                port["PortNumber"] = Convert.ToInt32(key.GetValue("PortNumber") ?? 9100);
                port["SNMPEnabled"] = Convert.ToInt32(key.GetValue("SNMP Enabled") ?? 0) != 0;
                port["SNMPCommunity"] = Convert.ToString(key.GetValue("SNMP Community"));
                port["SNMPDevIndex"] = Convert.ToInt32(key.GetValue("SNMP Index") ?? 0);
                port["Queue"] = Convert.ToString(key.GetValue("Queue"));
                port["ByteCount"] = Convert.ToInt32(key.GetValue("Byte Count") ?? 0) != 0;
            });
        }

        /// <summary>One object per subkey; the registry keeps key names in lower case here, so "Name" comes from the key's value when it has one.</summary>
        private static List<ManagementBaseObject> SubKeys(string path, Action<ManagementObject, RegistryKey> fill)
        {
            var items = new List<ManagementBaseObject>();
            using (var parent = Registry.LocalMachine.OpenSubKey(path))
            {
                if (parent == null)
                    return items;
                foreach (var subKey in parent.GetSubKeyNames())
                    using (var key = parent.OpenSubKey(subKey))
                    {
                        string name = Convert.ToString(key.GetValue("Name") ?? subKey);
                        var item = new ManagementObject(path == Spooler.Ports ? "Win32_TCPIPPrinterPort" : "Win32_PrinterDriver", name);
                        item["Name"] = name;
                        fill(item, key);
                        items.Add(item);
                    }
            }
            return items;
        }
    }
}
