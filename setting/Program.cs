using System;
using System.Windows.Forms;
using CalneTia.Settings;

namespace CalneTia
{
    static class Program
    {
        /// <summary>
        /// 이전 버전의 설정 프로그램(SettingForm)을 실행하고, 닫히면 설정을 저장합니다.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new SettingForm());
            ClientSettings.Default.Save();
        }
    }
}
