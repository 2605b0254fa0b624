/*
 * Code-behind for a printer list in which each row's buttons remove, rename or open settings for a
 * printer, while a separate install button adds one. All actual work is delegated to the
 * SettingViewModel, which is also the DataContext. Renaming swaps a row between display and edit
 * mode by finding its sibling controls through the visual tree by child index, so it depends on
 * the row template's element order. Renaming and checking the free box first ask for a yes/no
 * confirmation through the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CalneTia.UI.Windows.Setting {
    public partial class PrinterListControl : UserControl {
        /// <summary>
        /// Kept so handlers can call the same view model that the bindings use.
        /// </summary>
        private SettingViewModel viewModel;

        public PrinterListControl(SettingViewModel viewModel) {
            InitializeComponent();
            this.DataContext = this.viewModel = viewModel;
        }

        private async void installButton_Click(object sender, RoutedEventArgs e) {
            // Both install controls stay disabled until the awaited install finishes, so a second
            // install can't start meanwhile.
            installComboBox.IsEnabled = installButton.IsEnabled = false;
            await viewModel.InstallPrinter();
            installComboBox.IsEnabled = installButton.IsEnabled = true;
        }

        private async void removeButton_Click(object sender, RoutedEventArgs e) {
            // A row's button inherits that row's PrinterInfo as its DataContext, which identifies
            // the printer to remove.
            await viewModel.RemovePrinter((sender as FrameworkElement).DataContext as SettingViewModel.PrinterInfo);
        }

        private void renameButton_Click(object sender, RoutedEventArgs e) {
            renamePrinter(sender, RenameOperationType.Start);
        }

        private void renameOKButton_Click(object sender, RoutedEventArgs e) {
            renamePrinter(sender, RenameOperationType.Rename);
        }

        private void renameCancelButton_Click(object sender, RoutedEventArgs e) {
            renamePrinter(sender, RenameOperationType.Cancel);
        }

        /// <summary>
        /// Enter and Escape give the edit box the same effect as the OK and Cancel buttons.
        /// </summary>
        private void printerNameTextBox_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Enter) {
                renamePrinter(sender, RenameOperationType.Rename);
            } else if (e.Key == Key.Escape) {
                renamePrinter(sender, RenameOperationType.Cancel);
            }
        }

        private void renamePrinter(object sender, RenameOperationType type) {
            // The sender's parent is the row panel, whose children must be, in order: an element
            // whose first child is the name TextBlock, the TextBox, then the rename, OK and cancel
            // buttons.
            var parent = VisualTreeHelper.GetParent(sender as DependencyObject);

            var nameContainer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(parent, 0), 0) as TextBlock;
            var nameEntry = VisualTreeHelper.GetChild(parent, 1) as TextBox;
            var renameButton = VisualTreeHelper.GetChild(parent, 2) as Button;
            var okButton = VisualTreeHelper.GetChild(parent, 3) as Button;
            var cancelButton = VisualTreeHelper.GetChild(parent, 4) as Button;

            var targetInfo = (sender as FrameworkElement).DataContext as SettingViewModel.PrinterInfo;

            switch (type) {
                case RenameOperationType.Start:
                    nameContainer.Visibility = Visibility.Collapsed;
                    nameEntry.Visibility = Visibility.Visible;
                    // The edit box is filled with the view model's default name, not the current
                    // one, and fully selected so typing replaces it.
                    nameEntry.Text = viewModel.GetDefaultName();
                    nameEntry.Focus();
                    nameEntry.SelectAll();
                    renameButton.Visibility = Visibility.Collapsed;
                    okButton.Visibility = cancelButton.Visibility = Visibility.Visible;
                    break;
                case RenameOperationType.Rename:
                    // If the user declines, the row stays in edit mode and keeps the typed text.
                    if (viewModel.ShowYesNoMessage("정말로 변경하시겠습니까?", "경고")) {
                        viewModel.RenamePrinter(targetInfo, nameEntry.Text);

                        nameContainer.Visibility = renameButton.Visibility = Visibility.Visible;
                        nameEntry.Visibility = Visibility.Collapsed;
                        okButton.Visibility = cancelButton.Visibility = Visibility.Collapsed;
                    }
                    break;
                case RenameOperationType.Cancel:
                    nameContainer.Visibility = renameButton.Visibility = Visibility.Visible;
                    nameEntry.Visibility = Visibility.Collapsed;
                    okButton.Visibility = cancelButton.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private void freeCheckBox_Checked(object sender, RoutedEventArgs e) {
            // Declining reverts the check.
            if (!viewModel.ShowYesNoMessage("정말로 설정하시겠습니까?", "경고")) {
                (sender as CheckBox).IsChecked = false;
            }
        }

        private void openPrinterSettingWindowButton_Click(object sender, RoutedEventArgs e) {
            var targetInfo = (sender as FrameworkElement).DataContext;
            // The row item's index in the list view is reused to index PrinterInfoCollection, so
            // both must keep the same order.
            var index = printerListView.Items.IndexOf(targetInfo);
            // The name is quoted, e.g. /p /n "Office Printer", so a name with spaces stays one
            // argument.
            Printer.PrinterManagement.RunPrintUI(string.Format(@"/p /n ""{0}""", viewModel.PrinterInfoCollection[index].Name));
        }

        /// <summary>
        /// Selects which display or edit transition renamePrinter applies to a row.
        /// </summary>
        private enum RenameOperationType {
            Start, Rename, Cancel
        }
    }
}
