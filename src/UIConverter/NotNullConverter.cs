using System;
using System.Globalization;
using System.Windows.Data;

namespace AuroraUIComponent.UIConverter
{
    /// <summary>
    /// Passes a value both ways unchanged, except that a null from the target is never written back to the source,
    /// as when a selector loses its selected item while its list is replaced.
    /// </summary>
    public class NotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value ?? Binding.DoNothing;
    }
}
