/*
 * Saves and recreates Standard TCP/IP printer ports. A TCPIPPrinterPort is built either from a
 * live WMI Win32_TCPIPPrinterPort object or from a registry subkey under STORED_PORTS. Store
 * writes its settings to a subkey named after the port, and Restore creates or updates the WMI
 * port with those settings. GetPortList returns the current WMI ports, whose Store calls fill the
 * registry. RestorePorts reads every stored subkey back and calls Restore on each.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Windows.Controls;

namespace CalneTia.Printer
{
    public static class PortManagement
    {
        /// <summary>
        /// Each saved port is one subkey here named after the port, holding the values Store
        /// writes.
        /// </summary>
        public static string STORED_PORTS = PrinterManagement.RESTORE + "\\Ports";

        public static void RestorePorts()
        {
            List<TCPIPPrinterPort> storedPorts = GetStoredPortList();

            // RemoveAll calls Restore once per stored port; ports whose Restore returns false are
            // dropped from the local list.
            storedPorts.RemoveAll(storedPort => !storedPort.Restore());
        }

        public static List<TCPIPPrinterPort> GetPortList()
        {
            List<TCPIPPrinterPort> ports = new List<TCPIPPrinterPort>();

            try
            {
                using ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_TCPIPPrinterPort");
                using ManagementObjectCollection results = searcher.Get();
                foreach (ManagementObject port in results)
                {
                    ports.Add(new TCPIPPrinterPort(port));
                }
            }
            catch
            {

            }

            return ports;
        }

        private static List<TCPIPPrinterPort> GetStoredPortList()
        {
            List<TCPIPPrinterPort> ports = new List<TCPIPPrinterPort>();

            try
            {
                // A missing STORED_PORTS key or any read error ends the scan in the catch below,
                // returning the ports read so far.
                using (RegistryKey portKey = Registry.LocalMachine.OpenSubKey(STORED_PORTS))
                {
                    foreach (string portName in portKey.GetSubKeyNames())
                    {
                        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(STORED_PORTS + "\\" + portName))
                        {
                            // The constructor copies every value while the subkey is still open,
                            // before the using block disposes it.
                            ports.Add(new TCPIPPrinterPort(key));
                        }
                    }
                }
            }
            catch
            {

            }

            return ports;
        }

        public class TCPIPPrinterPort
        {
            public string Name { get; private set; }
            public string HostAddress { get; private set; }
            public int Protocol { get; private set; }
            public int PortNumber { get; private set; }
            public bool SNMPEnabled { get; private set; }
            public string SNMPCommunity { get; private set; }
            public int SNMPDevIndex { get; private set; }
            public string Queue { get; private set; }
            public bool ByteCount { get; private set; }
            private RegistryKey key;

            public TCPIPPrinterPort(ManagementObject port)
            {
                // Convert turns a missing WMI property into "", 0 or false instead of throwing.
                Name = Convert.ToString(port["Name"]);
                HostAddress = Convert.ToString(port["HostAddress"]);
                Protocol = Convert.ToInt32(port["Protocol"]);
                PortNumber = Convert.ToInt32(port["PortNumber"]);
                SNMPEnabled = Convert.ToBoolean(port["SNMPEnabled"]);
                SNMPCommunity = Convert.ToString(port["SNMPCommunity"]);
                SNMPDevIndex = Convert.ToInt32(port["SNMPDevIndex"]);
                Queue = Convert.ToString(port["Queue"]);
                ByteCount = Convert.ToBoolean(port["ByteCount"]);
            }

            public TCPIPPrinterPort(RegistryKey key)
            {
                this.key = key;

                // The registry key name is a full path, so its last segment is the port name Store
                // used as the subkey name.
                Name = key.Name.Split('\\').Last();
                // Absent values become "", 0 or false; booleans that Store wrote as the strings
                // "True" or "False" parse back through Convert.ToBoolean.
                HostAddress = Convert.ToString(key.GetValue("HostAddress"));
                Protocol = Convert.ToInt32(key.GetValue("Protocol"));
                PortNumber = Convert.ToInt32(key.GetValue("PortNumber"));
                SNMPEnabled = Convert.ToBoolean(key.GetValue("SNMPEnabled"));
                SNMPCommunity = Convert.ToString(key.GetValue("SNMPCommunity"));
                SNMPDevIndex = Convert.ToInt32(key.GetValue("SNMPDevIndex"));
                Queue = Convert.ToString(key.GetValue("Queue"));
                ByteCount = Convert.ToBoolean(key.GetValue("ByteCount"));
            }

            /// <summary>
            /// Builds a new WMI port instance from the saved fields and commits it; returns false
            /// only when WMI raises a ManagementException, while other exceptions reach the caller.
            /// </summary>
            public bool Restore()
            {
                try
                {
                    using ManagementClass portClass = new ManagementClass("Win32_TCPIPPrinterPort");
                    using ManagementObject port = portClass.CreateInstance();

                    port["Name"] = Name;
                    port["HostAddress"] = HostAddress;
                    port["Protocol"] = Protocol;
                    // Only the fields for the chosen protocol are set, so with Protocol 2 the
                    // stored PortNumber is not sent.
                    if (Protocol == 1) // RAW
                    {
                        port["PortNumber"] = PortNumber;
                    }
                    else // LPR
                    {
                        port["Queue"] = Queue;
                        port["ByteCount"] = ByteCount;
                    }

                    // The community name and device index are sent only when SNMP is on; otherwise
                    // SNMP is explicitly switched off.
                    if (SNMPEnabled)
                    {
                        port["SNMPEnabled"] = SNMPEnabled;
                        port["SNMPCommunity"] = SNMPCommunity;
                        port["SNMPDevIndex"] = SNMPDevIndex;
                    }
                    else
                    {
                        port["SNMPEnabled"] = false;
                    }

                    PutOptions options = new PutOptions();
                    // UpdateOrCreate overwrites an existing port of the same name instead of
                    // failing because it already exists.
                    options.Type = PutType.UpdateOrCreate;
                    port.Put(options);

                    return true;
                }
                catch (ManagementException)
                {
                    return false;
                }
            }

            /// <summary>
            /// Writing needs write access to HKLM; integers are stored as DWORD values, while
            /// strings and booleans are stored as strings, which is the form the registry
            /// constructor reads back.
            /// </summary>
            public void Store()
            {
                using (RegistryKey portKey = Registry.LocalMachine.OpenSubKey(STORED_PORTS, true))
                using (RegistryKey key = portKey.CreateSubKey(Name))
                {
                    key.SetValue("HostAddress", HostAddress);
                    key.SetValue("Protocol", Protocol);
                    key.SetValue("PortNumber", PortNumber);
                    key.SetValue("SNMPEnabled", SNMPEnabled);
                    key.SetValue("SNMPCommunity", SNMPCommunity);
                    key.SetValue("SNMPDevIndex", SNMPDevIndex);
                    key.SetValue("Queue", Queue);
                    key.SetValue("ByteCount", ByteCount);
                }
            }
        }
    }
}
