/*
 * Hosts the remaining settings. Its code only builds the XAML content and binds it to the shared
 * SettingViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalneTia.UI.Windows.Setting
{
    /// <summary>
    /// OtherSettingsControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class OtherSettingsControl : UserControl
    {
        SettingViewModel viewModel;

        public OtherSettingsControl(SettingViewModel viewModel)
        {
            InitializeComponent();
            DataContext = this.viewModel = viewModel;
        }
    }
}
