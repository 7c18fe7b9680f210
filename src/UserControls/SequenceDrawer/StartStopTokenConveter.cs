/*
 * Turns a boolean into a localized caption for binding: true gives the "Stop" token and false the
 * "Start" token, each looked up through FindStrToken on the current application.
 */
using Aurora;
using System;
using System.Windows;
using System.Windows.Data;

namespace AuroraUIComponent.UserControls.SequenceDrawer
{
    class StartStopTokenConveter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
            {
                return Application.Current.FindStrToken("Stop", true, "뭔가 잘못했어!");
            }
            else
                return Application.Current.FindStrToken("Start", true, "뭔가 잘못했어!");
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way only, so a binding that writes back to the source throws
            // here.
            throw new NotImplementedException();
        }
    }
}
