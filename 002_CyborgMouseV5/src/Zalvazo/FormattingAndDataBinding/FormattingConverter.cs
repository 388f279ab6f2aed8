/*
 * One-way WPF binding converter that turns any bound value into display text.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Zalvazo.FormattingAndDataBinding
{
    [ValueConversion(typeof(object), typeof(string))]
    public class FormattingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string format = parameter as string;
            if (format != null)
            {
                // The parameter is used as a composite format, so "{0:F1}%" with 12.34 under en-US
                // gives "12.3%".
                return string.Format(culture, format, value);
            }
            // A missing or non-string parameter falls back to ToString, and null stays null.
            return value == null ? null : value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
