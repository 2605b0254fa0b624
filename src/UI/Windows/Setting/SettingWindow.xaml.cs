/*
 * Hosts the settings UI: a login control shown first in a small window, then a tab control whose
 * five pages are built in code, all sharing one SettingViewModel that also receives this window.
 * The first flag chooses how closing works. On a first run, closing really closes the window,
 * requires a place to be chosen, calls CloseSetting and starts a Windows service. Otherwise,
 * closing only hides the window, and showing it again resets it to the login view. A null
 * ClientSettings ClientID blocks leaving the place tab and blocks closing while several places
 * exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ServiceProcess;
using System.ComponentModel;
using CalneTia.Settings;

namespace CalneTia.UI.Windows.Setting
{
    /// <summary>
    /// SettingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SettingWindow : Window
    {
        private SettingViewModel viewModel;
        private LoginControl loginControl;
        private ClientPlaceControl clientPlaceControl;
        private PrinterListControl printerListControl;
        private OtherSettingsControl otherSettingsControl;
        private DelayedControl delayedControl;
        private UninstallControl uninstallControl;

        public SettingWindow(bool first = false)
        {
            // The DataContext is set before InitializeComponent, so XAML bindings find the view
            // model as soon as they are created.
            DataContext = viewModel = new SettingViewModel(this);

            InitializeComponent();
            loginControl = new LoginControl(viewModel);
            clientPlaceControl = new ClientPlaceControl(viewModel);
            printerListControl = new PrinterListControl(viewModel);
            otherSettingsControl = new OtherSettingsControl(viewModel);
            delayedControl = new DelayedControl(viewModel);
            uninstallControl = new UninstallControl(viewModel);

            //tabControl
            UserControl[] tabControlControls = new UserControl[] {
                clientPlaceControl,
                printerListControl,
                otherSettingsControl,
                delayedControl,
                uninstallControl
            };
            // Tab order sets the indexes, and clientPlaceControl must stay at index 0 because
            // tabControl_SelectionChanged treats index 0 as the only tab allowed without a
            // ClientID. Each page needs a non-null Tag for its header text.
            foreach (UserControl item in tabControlControls)
            {
                TextBlock textblock = new TextBlock();
                textblock.Text = item.Tag.ToString();
                textblock.FontSize = 14;

                TabItem tabItem = new TabItem();
                tabItem.Header = textblock;
                tabItem.Content = item;

                tabControl.Items.Add(tabItem);
            }
            // The tabs stay hidden until login, and the login control is placed directly in the
            // grid rather than in a tab.
            tabControl.Visibility = Visibility.Hidden;
            
            grid.Children.Add(loginControl);
            loginControl.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            loginControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

            // Constructing the window also displays it.
            Show();

            if (first)
            {
                Closing += window_Closing;
            }
            else
            {
                Closing += window_Hide;
                IsVisibleChanged += window_IsVisibleChanged;
            }
        }

        /// <summary>
        /// Only Visible and Hidden are handled, so Collapsed changes nothing. The login view uses a
        /// 300x400 window and the tab view uses 700x500.
        /// </summary>
        public void SetLoginControlVisibility(Visibility visibility)
        {
            if (visibility == Visibility.Visible)
            {
                loginControl.Visibility = Visibility.Visible;
                tabControl.Visibility = Visibility.Hidden;
                Width = 300;
                Height = 400;
            }
            else if (visibility == Visibility.Hidden)
            {
                loginControl.Visibility = Visibility.Hidden;
                tabControl.Visibility = Visibility.Visible;
                Width = 700;
                Height = 500;
            }
        }

        public void ShowMessageBox(string message, string caption = "")
        {
            MessageBox.Show(message, caption);
        }

        public bool ShowYesNoMessageBox(string message, string caption)
        {
            if (MessageBox.Show(message, caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The close is always cancelled, so this window is only hidden and never disposed; hiding
        /// raises IsVisibleChanged, which saves the settings.
        /// </summary>
        private void window_Hide(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            
            // Hiding is refused only after login, with no ClientID, and with more than one place
            // to choose from; with zero or one place, it hides anyway.
            if (loginControl.Visibility == Visibility.Hidden && checkClientID() == false && viewModel.ClientInfoCollection.Count > 1)
            {
                ShowMessageBox("장소를 먼저 선택해주세요.");
                return;
            }
            this.Visibility = Visibility.Hidden;
        }

        private void window_Closing(object sender, CancelEventArgs e)
        {
            // While the login view is shown, the window closes without saving or starting the
            // service.
            if (loginControl.Visibility == Visibility.Visible)
            {
                return;
            }

            if (checkClientID() == false && viewModel.ClientInfoCollection.Count > 1)
            {
                ShowMessageBox("장소를 먼저 선택해주세요.");
                e.Cancel = true;
                return;
            }
            else
            {
                viewModel.CloseSetting();
            }
            
            // The service is started only after the settings are saved; any failure, such as the
            // named service not existing, is shown as the exception text.
            try
            {
                using ServiceController sc = new ServiceController("Add Add Add");

                if (sc.Status != ServiceControllerStatus.Running)
                    sc.Start();
            }
            catch (Exception ex)
            {
                ShowMessageBox(ex.ToString());
            }
        }

        /// <summary>
        /// Reopening the window resets it to the login view and the first tab. Hiding it from the
        /// tab view saves through CloseSetting.
        /// </summary>
        private void window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Visibility == Visibility.Visible)
            {
                SetLoginControlVisibility(Visibility.Visible);
                tabControl.SelectedIndex = 0;
            }
            else if (Visibility == Visibility.Hidden && loginControl.Visibility == Visibility.Hidden)
            {
                viewModel.CloseSetting();
            }
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting the index back to 0 raises this handler again with index 0, which passes the
            // check.
            if (tabControl.SelectedIndex != 0 && checkClientID() == false)
            {
                ShowMessageBox("장소를 먼저 선택해주세요.");
                tabControl.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Only null counts as no place chosen.
        /// </summary>
        private bool checkClientID()
        {
            if (ClientSettings.Default.ClientID == null)
            {
                return false;
            }
            else
                return true;
        }
    }
}
