/*
 * Turns a bool into a display string for a pause/resume toggle. It does this by looking up the
 * application's string token named "Resume" for true or "Pause" for false. Only the forward
 * direction is supported.
 */
using Aurora;
using System;
using System.Windows.Data;

namespace AuroraUIComponent.UserControls.SequenceDrawer
{
    class PauseResumeTokenConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The incoming value must be a boxed bool, since the direct cast throws on null or on
            // any other type.
            if ((bool)value)
            {
                return System.Windows.Application.Current.FindStrToken("Resume");
            }
            else
                return System.Windows.Application.Current.FindStrToken("Pause");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
