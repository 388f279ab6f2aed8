using System;
using System.Windows.Data;
using System.Globalization;

namespace Zalvazo.FormattingAndDataBinding
{
    /// <summary>
    /// FormattingConverter class useful when converting for formatting
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class FormattingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is a composite format string. For example, "{0:F1}" turns 2.36 into
            // "2.4" under the binding's culture.
            string format = parameter as string;
            if (format != null)
            {
                return string.Format(culture, format, value);
            }
            else
            {
                // Without a format the culture is ignored, and a null value yields
                // null.
                return value == null ? null : value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Back converting not applicable in this converter.
            return null;
        }
    }
}
