/*
 * Lays out the Windows DEVMODEW structure for platform invoke, with enums for the paper sizes and
 * color modes the program uses. Sequential layout and the Unicode charset keep each field at its
 * native offset, so Win32 printer calls can fill or read the struct.
 */
using System.Runtime.InteropServices;

namespace CalneTia.Native.Printer
{
    /// <summary>
    /// wingdi.h의 DEVMODEW (220 바이트). 프린터 항목만 이름을 붙였습니다.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        /// <summary>
        /// Windows reads the size of the public part from dmSize, and from dmDriverExtra the number
        /// of driver-private bytes that follow the struct.
        /// </summary>
        public short dmSize;
        public short dmDriverExtra;
        /// <summary>
        /// Bit mask telling Windows which of the later fields hold meaningful values.
        /// </summary>
        public int dmFields;
        public short dmOrientation;
        /// <summary>
        /// Typed as the short-based DMPAPER so it keeps its two-byte width; codes other than the
        /// three named ones still pass through as plain numbers.
        /// </summary>
        public DMPAPER dmPaperSize;
        public short dmPaperLength;
        public short dmPaperWidth;
        public short dmScale;
        public short dmCopies;
        public short dmDefaultSource;
        public short dmPrintQuality;
        public DMCOLOR dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;
        public int dmPanningWidth;
        public int dmPanningHeight;
    }

    /// <summary>
    /// DEVMODE.dmPaperSize 값 (wingdi.h의 DMPAPER_*).
    /// </summary>
    public enum DMPAPER : short
    {
        A3 = 8,
        A4 = 9,
        B4 = 12
    }

    /// <summary>
    /// DEVMODE.dmColor 값 (wingdi.h의 DMCOLOR_*). Auto는 드라이버에 맡깁니다.
    /// </summary>
    public enum DMCOLOR : short
    {
        Auto = 0,
        Monochrome = 1,
        Color = 2
    }
}
