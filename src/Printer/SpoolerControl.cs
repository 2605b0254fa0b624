/*
 * Stops or starts the Windows print spooler service. Each call opens its own ServiceController and
 * blocks until the service reaches the wanted state, and WaitForStatus throws
 * System.ServiceProcess.TimeoutException after thirty seconds.
 */
using System;
using System.ServiceProcess;

namespace CalneTia.Printer
{
    /// <summary>
    /// Windows 인쇄 스풀러 서비스(Spooler)를 멈추고 다시 시작합니다.
    /// </summary>
    public static class SpoolerControl
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        public static void StopSpooler()
        {
            using (var spooler = new ServiceController("Spooler"))
            {
                // Status is read once: a service that is already stopped is left alone, and any
                // other state, pending ones included, gets a Stop request.
                if (spooler.Status != ServiceControllerStatus.Stopped)
                {
                    spooler.Stop();
                    spooler.WaitForStatus(ServiceControllerStatus.Stopped, Timeout);
                }
            }
        }

        public static void StartSpooler()
        {
            using (var spooler = new ServiceController("Spooler"))
            {
                if (spooler.Status != ServiceControllerStatus.Running)
                {
                    spooler.Start();
                    spooler.WaitForStatus(ServiceControllerStatus.Running, Timeout);
                }
            }
        }
    }
}
