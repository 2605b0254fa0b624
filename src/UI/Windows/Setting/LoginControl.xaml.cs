/*
 * A login panel that sends the typed ID and password to the view model's LoginAsync. It clears
 * both fields after the call returns, whatever the result. A hint over the password box is visible
 * only while the box is unfocused and empty. The hint is recomputed on focus changes, at
 * construction and after login.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CalneTia.UI.Windows.Setting
{
    /// <summary>
    /// LoginControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LoginControl : UserControl
    {
        SettingViewModel viewModel;

        public LoginControl(SettingViewModel viewModel)
        {
            InitializeComponent();
            DataContext = this.viewModel = viewModel;
            // Both logical and keyboard focus events are hooked so that either kind of focus
            // change refreshes the hint.
            passwdTextBox.GotFocus += (s, e) => setPasswordHintVisibility();
            passwdTextBox.GotKeyboardFocus += (s, e) => setPasswordHintVisibility();
            passwdTextBox.LostFocus += (s, e) => setPasswordHintVisibility();
            passwdTextBox.LostKeyboardFocus += (s, e) => setPasswordHintVisibility();
            setPasswordHintVisibility();
        }

        //-----------------------------------------------------
        private async void loginButton_Click(object sender, RoutedEventArgs e)
        {
            // The inputs stay disabled during the await so a second login cannot start while the
            // first is pending.
            loginButton.IsEnabled = idTextBox.IsEnabled = passwdTextBox.IsEnabled = false;
            await viewModel.LoginAsync(idTextBox.Text, passwdTextBox.Password);
            idTextBox.Text = passwdTextBox.Password = "";
            setPasswordHintVisibility();
            loginButton.IsEnabled = idTextBox.IsEnabled = passwdTextBox.IsEnabled = true;
            // Focus returns to the ID box so the next attempt can be typed right away.
            idTextBox.Focus();
        }

        //-----------------------------------------------------
        private void passwdTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
                loginButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        //-----------------------------------------------------
        private void setPasswordHintVisibility()
        {
            // The hint is hidden if the box has focus or any password text, for example while the
            // user is typing.
            if(passwdTextBox.IsFocused || !string.IsNullOrEmpty(passwdTextBox.Password))
                passwdHintTextBlock.Visibility = Visibility.Hidden;
            else
                passwdHintTextBlock.Visibility = Visibility.Visible;
        }
    }
}
