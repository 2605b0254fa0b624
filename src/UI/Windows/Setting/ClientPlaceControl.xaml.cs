/*
 * A settings panel whose bindings read from the shared SettingViewModel. Changing the place
 * selection makes the view model update the client ID asynchronously, with the combo box locked
 * until that finishes. A helper limits a text box to digit entry and lets Enter press a given
 * button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CalneTia.UI.Windows.Setting
{
    /// <summary>
    /// ClientPlaceControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ClientPlaceControl : UserControl
    {
        SettingViewModel viewModel;

        public ClientPlaceControl(SettingViewModel viewModel)
        {
            InitializeComponent();
            DataContext = this.viewModel = viewModel;
        }

        //-----------------------------------------------------
        private void setTextBoxToNumeric(TextBox textBox, Button button)
        {
            // Removing the context menu takes away menu-based paste, so text can only arrive
            // through the filtered key and text input.
            textBox.ContextMenu = null;
            textBox.PreviewKeyDown += (s, e) =>
            {
                // Enter presses the paired button. Space, IME-composed keys and any key held with
                // a modifier (for example Ctrl+V) are swallowed.
                if(e.Key == System.Windows.Input.Key.Return)
                    button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                else if(e.Key == System.Windows.Input.Key.Space || e.Key == System.Windows.Input.Key.ImeProcessed || System.Windows.Input.Keyboard.Modifiers != System.Windows.Input.ModifierKeys.None)
                    e.Handled = true;
            };
            textBox.PreviewTextInput += (s, e) =>
            {
                int num;
                // Each input chunk must parse as an integer, so "7" passes while "a" or "-" is
                // rejected.
                if(!int.TryParse(e.Text, out num))
                    e.Handled = true;
            };
        }

        //-----------------------------------------------------
        private async void placeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo box stays disabled during the await so a second selection cannot start an
            // overlapping update.
            placeComboBox.IsEnabled = false;
            await viewModel.SetClientIDAsync();
            placeComboBox.IsEnabled = true;
        }
    }
}
