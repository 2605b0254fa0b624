using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalneTia.Tests
{
    /// <summary>
    /// The test's own Windows: a registry folder of its own (MONO_REGISTRY_PATH, set before the
    /// registry is first used), seeded by the rundll32 stand-in, and printers made through it on
    /// the CUPS that stubs/host runs. Tests run beside rundll32.exe, as the programs do.
    /// </summary>
    public static class Machine
    {
        public const string Printers = @"SYSTEM\CurrentControlSet\Control\Print\Printers";
        public const string Model = "Test Laser";
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        static Machine()
        {
            string registry = Path.Combine(Path.GetTempPath(), "calnetia-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            Environment.CurrentDirectory = Dir;
            Assert.Equal(0, PrintUI("--seed"));
            Settings.ClientSettings.Default.ClientID = "101";
        }

        public static void Init() { }

        /// <summary>Runs the rundll32 stand-in; returns its exit code.</summary>
        public static int PrintUI(string arguments)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(Dir, "rundll32.exe") + "\" " + arguments) { UseShellExecute = false };
            using (var process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>Installs a printer with a driver from an .inf of the test's own.</summary>
        public static string AddPrinter(string name)
        {
            string inf = Path.Combine(Dir, "test.inf");
            File.WriteAllText(inf, "[Models.NTamd64]\n\"" + Model + "\"=test\n");
            Assert.Equal(0, PrintUI(string.Format("printui.dll,PrintUIEntry /if /b \"{0}\" /f \"{1}\" /r 127.0.0.1 /m \"{2}\"", name, inf, Model)));
            return name.Replace(' ', '_');
        }

        /// <summary>The CUPS queues, and the default one (or null).</summary>
        public static string[] Queues()
        {
            return Cups("lpstat", "-e").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string DefaultQueue()
        {
            string output = Cups("lpstat", "-d");
            return output.Contains(": ") ? output.Substring(output.IndexOf(": ") + 2).Trim() : null;
        }

        /// <summary>Removes every queue, so each test starts with the printers it makes.</summary>
        public static void RemoveAllPrinters()
        {
            foreach (var queue in Queues())
                PrintUI("printui.dll,PrintUIEntry /dl /n \"" + queue + "\"");
        }

        static string Cups(string command, string arguments)
        {
            var info = new ProcessStartInfo(command, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>Pumps the form's messages until the condition holds (async loads post back to it).</summary>
        public static void Until(Func<bool> condition, int seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
