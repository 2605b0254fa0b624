/*
 * Reads the assembly's version and the hardware address of the first adapter that is up and not
 * loopback. With several such adapters, the result depends on the order NetworkInterface lists
 * them in.
 */
using System.Linq;
using System.Net.NetworkInformation;

namespace CalneTia
{
    public static class Utility
    {
        public static string GetVersion()
        {
            return typeof(Utility).Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// 동작 중인 첫 네트워크 어댑터의 주소입니다. 없으면 빈 문자열입니다.
        /// </summary>
        public static string GetMacAddress()
        {
            var adapter = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            // PhysicalAddress.ToString gives upper-case hex digits without separators, e.g.
            // 001122334455.
            return adapter == null ? string.Empty : adapter.GetPhysicalAddress().ToString();
        }
    }
}
