/*
 * A settings panel for an optional spool server. A checkbox turns the IP and port fields and the
 * check button on or off. Unchecking also clears Delayed, SpoolServerIp and SpoolServerPort in the
 * view model. Checking asks for a yes/no confirmation first. The check button passes the raw IP
 * and port text to the view model and blanks both fields if the check fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalneTia.UI.Windows.Setting
{
    /// <summary>
    /// DelayedControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DelayedControl : UserControl
    {
        SettingViewModel viewModel;

        public DelayedControl(SettingViewModel viewModel)
        {
            InitializeComponent();
            DataContext = this.viewModel = viewModel;
            // The chained assignment sets the checkbox and the enabled state of all three inputs
            // from the stored Delayed flag.
            useDelayedCheckBox.IsChecked = serverIpTextBox.IsEnabled = serverPortTextBox.IsEnabled = checkServerButton.IsEnabled = viewModel.Delayed;
            if(viewModel.Delayed)
            {
                serverIpTextBox.Text = viewModel.SpoolServerIp;
                serverPortTextBox.Text = viewModel.SpoolServerPort.ToString();
            }
        }

        //-----------------------------------------------------
        private async void checkServerButton_Click(object sender, RoutedEventArgs e)
        {
            // Every control is locked while the check runs, so the values cannot be edited and the
            // check cannot be started twice.
            useDelayedCheckBox.IsEnabled = serverIpTextBox.IsEnabled = serverPortTextBox.IsEnabled = checkServerButton.IsEnabled = false;
            // The port is passed as text, so parsing it is left to the view model.
            if(!await viewModel.CheckSpoolServer(serverIpTextBox.Text, serverPortTextBox.Text))
                serverIpTextBox.Text = serverPortTextBox.Text = "";

            useDelayedCheckBox.IsEnabled = serverIpTextBox.IsEnabled = serverPortTextBox.IsEnabled = checkServerButton.IsEnabled = true;
        }

        //-----------------------------------------------------
        private void useDelayedCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            serverIpTextBox.IsEnabled = serverPortTextBox.IsEnabled = checkServerButton.IsEnabled = true;
        }

        //-----------------------------------------------------
        private void useDelayedCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            serverIpTextBox.Text = serverPortTextBox.Text = "";
            serverIpTextBox.IsEnabled = serverPortTextBox.IsEnabled = checkServerButton.IsEnabled = false;
            // The stored server settings are reset along with the fields, so turning the option
            // off discards the saved address.
            viewModel.Delayed = false;
            viewModel.SpoolServerIp = "";
            viewModel.SpoolServerPort = 0;
        }

        //-----------------------------------------------------
        private void useDelayedCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // By the time Click runs, the box is already checked. If the user declines, setting it
            // back to false raises Unchecked.
            if(useDelayedCheckBox.IsChecked == true && !viewModel.ShowYesNoMessage("정말로 사용하시겠습니까?", "경고"))
                useDelayedCheckBox.IsChecked = false;
        }
    }
}
