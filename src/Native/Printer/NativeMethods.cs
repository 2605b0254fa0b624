/*
 * Declares the winspool SetDefaultPrinter call; on a false return, Marshal.GetLastWin32Error gives
 * the cause.
 */
using System.Runtime.InteropServices;

namespace CalneTia.Native.Printer
{
    public static class NativeMethods
    {
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetDefaultPrinter(string name);
    }
}
