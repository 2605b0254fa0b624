/*
 * Shows or hides a hint label inside the template of a TextBox or PasswordBox, depending on
 * whether the control currently holds any text.
 */
namespace CalneTia.UI.Resources
{
    /// <summary>
    /// Dictionary_common.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Dictionary_common : System.Windows.ResourceDictionary
    {
        /// <summary>
        /// 입력컨트롤에 텍스트가 있는지 검사하여 없다면 Hint 레이블을 나타내는 메서드
        /// </summary>
        private void HintInputBox_Changed(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.Control _control = sender as System.Windows.Controls.Control;
            // The control's template must contain a Label named HintLabel, because the lookup is
            // scoped to this control's template instance.
            System.Windows.Controls.Label _hintLabel = _control.Template.FindName("HintLabel", _control) as System.Windows.Controls.Label;

            // Stays 0 for any control that is neither a TextBox nor a PasswordBox, so the hint is
            // shown for those.
            int _textLength = 0;
            if (_control is System.Windows.Controls.TextBox)
                _textLength = (_control as System.Windows.Controls.TextBox).Text.Length;
            else if (_control is System.Windows.Controls.PasswordBox)
                _textLength = (_control as System.Windows.Controls.PasswordBox).Password.Length;

            // Opacity 0 hides the label but keeps it laid out.
            if (_textLength > 0)
                _hintLabel.Opacity = 0;
            else
                _hintLabel.Opacity = 1;
        }
    }
}
