/*
 * A settings tab page that shares the window's SettingViewModel as its data context and forwards
 * the uninstall button click to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalneTia.UI.Windows.Setting
{
    /// <summary>
    /// UninstallControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UninstallControl : UserControl
    {
        private SettingViewModel viewModel;

        public UninstallControl(SettingViewModel viewModel)
        {
            InitializeComponent();
            // The same instance is shared with the other pages, so Uninstall runs against the
            // window's shared state.
            this.viewModel = viewModel;
            DataContext = viewModel;
        }

        private void uninstallButton_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Uninstall();
        }
    }
}
