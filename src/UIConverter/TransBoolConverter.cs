/*
 * Extends BoolConverter: a string result from the base conversion is passed to
 * Application.Current.FindStrToken with true and a fixed fallback text, and that call's result is
 * returned. Other results pass through unchanged.
 */
using Aurora;
using Aurora.View;
using System;
using System.Globalization;
using System.Windows;

namespace AuroraUIComponent.UIConverter
{
    public class TransBoolConverter : BoolConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object ret = base.Convert(value, targetType, parameter, culture);
            // Null or non-string base results skip the lookup.
            if (ret is string tResource)
            {
                return Application.Current.FindStrToken(tResource, true, "뭔가 잘못했어!");
            }
            else
            {
                return ret;
            }
        }
        /// <summary>
        /// Overrides the base, so callers going through IValueConverter, as bindings do, get these
        /// methods.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
