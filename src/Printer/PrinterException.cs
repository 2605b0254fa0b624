/*
 * Exception for printer operations that records the thread's last Win32 error code when it is
 * constructed, along with an optional extra object.
 */
using System;
using System.Runtime.InteropServices;

namespace CalneTia.Printer
{
    public class PrinterException : Exception
    {
        public int Error { get; private set; }
        public Object Extra { get; private set; }
        public PrinterException(string why, Object extra)
            : base(why)
        {
            Error = Marshal.GetLastWin32Error();
            Extra = extra;
        }
        public PrinterException(string why)
            : this(why, null)
        { }
    }
}
