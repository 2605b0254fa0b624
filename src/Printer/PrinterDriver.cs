/*
 * Prepares network printers. AddPort writes a Standard TCP/IP Port entry directly into the port
 * monitor's registry key when no entry of that name exists yet. Install runs printui.dll's
 * PrintUIEntry to install a printer from an INF file on a named port. AddPort reports its errors
 * instead of throwing, and Install blocks until rundll32 exits.
 */
using Microsoft.Win32;

using System;
using System.Diagnostics;
using System.Management;
using System.Security.AccessControl;
using System.Windows.Forms;

namespace CalneTia.Printer
{
    public class PrinterDriver
    {
        /// <summary>
        /// The port name is used both as the subkey name and as HostName, so AddPort("prn1")
        /// creates Ports\prn1 with HostName prn1. An existing subkey of that name is left
        /// untouched.
        /// </summary>
        public static void AddPort(string port)
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Print\Monitors\Standard TCP/IP Port\Ports", true))
                {
                    using var existing = key.OpenSubKey(port);
                    if (existing == null)
                    {
                        // Adds a rule for the current user to the Ports key's own access list, which
                        // keeps its other rules, before the new subkey is created under it.
                        string access = Environment.UserDomainName + @"\" + Environment.UserName;
                        var accessControl = key.GetAccessControl();
                        RegistryAccessRule rule =
                            new RegistryAccessRule(
                                access,
                                RegistryRights.QueryValues |
                                RegistryRights.SetValue |
                                RegistryRights.CreateSubKey |
                                RegistryRights.EnumerateSubKeys |
                                RegistryRights.Notify |
                                RegistryRights.ReadPermissions |
                                RegistryRights.ChangePermissions,
                                InheritanceFlags.None,
                                PropagationFlags.None,
                                AccessControlType.Allow
                                );
                        accessControl.AddAccessRule(rule);
                        key.SetAccessControl(accessControl);

                        // The subkey is created and closed, then reopened writable so its values
                        // can be set.
                        key.CreateSubKey(port).Close();
                        using (var subkey = key.OpenSubKey(port, true))
                        {
                            subkey.SetValue("HostName", port);
                            // HWAddress and IPAddress are written empty, leaving HostName as the
                            // only address written for the port.
                            subkey.SetValue("HWAddress", "");
                            subkey.SetValue("IPAddress", "");
                            subkey.SetValue("PortMonMibPortIndex", 1, RegistryValueKind.DWord);
                            subkey.SetValue("PortNumber", 9100, RegistryValueKind.DWord);
                            subkey.SetValue("Protocol", 1, RegistryValueKind.DWord);
                            subkey.SetValue("SNMP Community", "public");
                            subkey.SetValue("SNMP Enabled", 0, RegistryValueKind.DWord);
                            subkey.SetValue("SNMP Index", 0, RegistryValueKind.DWord);

                            if (Environment.OSVersion.Version.Major > 5)
                            {
                                subkey.SetValue("Version", 2, RegistryValueKind.DWord);
                            }
                            else
                            {
                                subkey.SetValue("Version", 1, RegistryValueKind.DWord);
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Logging.NetworkLog.SendError(err);
            }
        }

        /// <summary>
        /// Runs PrintUIEntry /if with the base name (/b), INF file (/f), port (/r) and model (/m);
        /// /u reuses a driver that is already installed. Unlike RunPrintUI, no /q is passed.
        /// </summary>
        public static void Install(string name, string inf, string model, string port)
        {
            using Process process = new Process();
            process.StartInfo = new ProcessStartInfo();
            process.StartInfo.FileName = "rundll32.exe";
            process.StartInfo.Arguments =
                string.Format(@"printui.dll, PrintUIEntry /if /b ""{0}"" /f ""{1}"" /r ""{2}"" /m ""{3}"" /u", name, inf, port, model);
            process.StartInfo.UseShellExecute = true;

            process.Start();
            process.WaitForExit();
        }
    }

}
