/*
 * Maps a bound value to the Type of its runtime value when that is double, int, string or bool.
 * Null or any other type gives typeof(int); for example, a long or float value gives typeof(int).
 * It cannot convert back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace AuroraUIComponent.UIConverter
{
    public class TypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
                return typeof(double);
            else if (value is int)
                return typeof(int);
            else if (value is string)
                return typeof(string);
            else if (value is bool)
                return typeof(bool);


            return typeof(int);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
