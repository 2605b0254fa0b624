using CalneTia.Native.Printer;

namespace CalneTia.Printer
{
    /// <summary>
    /// 프린터의 기본 색상, 기본 용지와 사용 가능한 용지입니다.
    /// </summary>
    public struct PrinterSetting
    {
        public DMCOLOR ColorMode;
        public DMPAPER DefaultSize;
        public DMPAPER[] AvailableSize;
    }
}
