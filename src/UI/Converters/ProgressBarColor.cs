/*
 * Chooses a brush from a bound progress value: exactly 100 gives CompleteBrush and anything else
 * gives IncompleteBrush, and conversion works in one direction only.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace CalneTia.UI.Converters
{
    public class ProgressBarColor : IValueConverter
    {
        public SolidColorBrush IncompleteBrush { get; set; }
        public SolidColorBrush CompleteBrush { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a boxed double, so null or a boxed int makes this cast
            // throw; for example, 99.9 still gets the incomplete brush.
            double progress = (double)value;
            if (progress == 100)
                return CompleteBrush;
            else
                return IncompleteBrush;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
