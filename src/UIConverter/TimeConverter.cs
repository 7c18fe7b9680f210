/*
 * Formats a bound DateTime as month/day and time with milliseconds, e.g. 09/24 16:59:42.487, and
 * shows a dash for the default DateTime.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace AuroraUIComponent.UIConverter
{
    public class TimeConverter : IValueConverter // DateTime
    {
        /// <summary>
        /// The '/' and ':' in this format are replaced by the current culture's date and time
        /// separators.
        /// </summary>
        public string StrFormat { get; } = "MM/dd HH:mm:ss.fff";
        public string UnsetValue { get; } = "-";
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((DateTime)value == default(DateTime))
                return UnsetValue;
            else
                return ((DateTime)value).ToString(StrFormat);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return parameter;
        }
    }
}
