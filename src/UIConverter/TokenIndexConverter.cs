using System;
using System.Globalization;
using System.Windows.Data;

namespace AuroraUIComponent.UIConverter
{
    public class TokenIndexConverter : IValueConverter
    {
        /// <summary>
        /// Replaces {i} placeholders in the bound string; with a string array, {0} takes
        /// parameter[0], {1} parameter[1], and so on.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // {0} => parameter[0]
            // {1} => parameter[1]
            // {2} => parameter[2]
            if (value is string str)
            {
                if (parameter is string[] strArray)
                {
                    for (int i = 0; i < strArray.Length; i++)
                    {
                        string rep = $"{{{i}}}";
                        str = str.Replace(rep, strArray[i]);
                    }
                }
                else if (parameter is string strParam)
                {
                    // With a single string, every {i} for i below the parameter's length takes
                    // that whole string; for "ab", {0} and {1} both become "ab".
                    for (int i = 0; i < strParam.Length; i++)
                    {
                        string rep = $"{{{i}}}";
                        str = str.Replace(rep, strParam);
                    }
                }
                return str;
            }

            // Non-string values pass through unchanged.
            return value;
        }

        /// <summary>
        /// Turns each array entry back into its {i} placeholder, in array order, so an earlier
        /// entry that occurs inside a later one is replaced first. An empty or null entry has no
        /// text to find and is skipped.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string str && parameter is string[] strArray)
            {
                for (int i = 0; i < strArray.Length; i++)
                {
                    string rep = $"{{{i}}}";
                    if (!string.IsNullOrEmpty(strArray[i]))
                        str = str.Replace(strArray[i], rep);
                }
                return str;
            }

            return value;
        }
    }
}
