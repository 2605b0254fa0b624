using System.Windows;
using CalneTia.Settings;
using CalneTia.UI.Windows.Setting;

namespace CalneTia
{
    /// <summary>
    /// App.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // 설정 창은 생성자에서 스스로 표시됩니다.
            new SettingWindow(true);
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            ClientSettings.Default.Save();
        }
    }
}
