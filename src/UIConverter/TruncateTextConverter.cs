/*
 * Shortens a bound value's text to its first Length characters plus "...", e.g. "Inspection" with
 * Length 5 becomes "Inspe...". Text no longer than Length, empty text and null pass through as the
 * original object.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace AuroraUIComponent.UIConverter
{
    public class TruncateTextConverter : IValueConverter
    {
        public int Length { get; set; } = 5;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value?.ToString();
            if (!string.IsNullOrEmpty(text) && text.Length> Length)
            {
                return text.Substring(0, Length) + "...";
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
