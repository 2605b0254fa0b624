// Stand-in for System.ServiceProcess.ServiceController: each service is one registry entry,
// HKLM\SYSTEM\CurrentControlSet\Services\<name>, whose "State" value holds its status. The host
// script makes "Spooler" (running) and "Add Add Add" (stopped). Only the members CalneTia calls.
using Microsoft.Win32;

namespace System.ServiceProcess
{
    /// <summary>
    /// Keeps each service's status as a DWORD in the registry, so Start and Stop change it at once.
    /// </summary>
    public enum ServiceControllerStatus
    {
        Stopped = 1, StartPending = 2, StopPending = 3, Running = 4,
        ContinuePending = 5, PausePending = 6, Paused = 7
    }

    public class ServiceController : IDisposable
    {
        private const string Services = @"SYSTEM\CurrentControlSet\Services";
        private readonly string name;

        public ServiceController(string name) { this.name = name; }

        public ServiceControllerStatus Status
        {
            get { return (ServiceControllerStatus)Convert.ToInt32(Key(false).GetValue("State")); }
        }

        public void Start() { Set(ServiceControllerStatus.Running); }

        public void Stop() { Set(ServiceControllerStatus.Stopped); }

        /// <summary>
        /// Checks once and throws at once, unlike Windows, which polls until the timeout.
        /// </summary>
        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            if (Status != desiredStatus)
                throw new TimeoutException("Time out has expired and the operation has not been completed.");
        }

        public void Dispose() { }

        private void Set(ServiceControllerStatus status)
        {
            using (var key = Key(true))
            {
                if (Status == status)
                    throw new InvalidOperationException("Cannot " + (status == ServiceControllerStatus.Running ? "start" : "stop") + " service " + name + " on computer '.'.");
                key.SetValue("State", (int)status, RegistryValueKind.DWord);
            }
        }

        /// <summary>An unknown service throws, as on Windows.</summary>
        private RegistryKey Key(bool writable)
        {
            var key = Registry.LocalMachine.OpenSubKey(Services + @"\" + name, writable);
            if (key == null)
                throw new InvalidOperationException("Service " + name + " was not found on computer '.'.");
            return key;
        }
    }
}
