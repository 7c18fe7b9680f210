/*
 * Value converters for WPF bindings that compare, range-check or rescale a bound value.
 * EqualConverter and InRangeConverter check one bound value against their configured properties
 * and return the configured TrueValue or FalseValue; their multi-binding forms take the comparison
 * values from other bindings instead. EqualConverter2 returns a bare bool and only matches pairs
 * of the same runtime type. InRangeConverter's multi-binding form writes its bounds into the
 * instance's properties and then runs the single-value check, so both forms on one instance share
 * the last bounds used. IndexConverter and MultiplyConverter map numbers both ways.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace AuroraUIComponent.UIConverter
{
    /// <summary>
    /// CompareValueType decides how both sides are normalised before they are compared. Under
    /// OBJECT, boxed values of different types never match, so a CompareValue of string "1" does
    /// not equal a bound int 1 unless STRING or INT is chosen.
    /// </summary>
    public class EqualConverter : IValueConverter, IMultiValueConverter
    {
        public object CompareValue { get; set; } = null;
        public object TrueValue { get; set; } = true;
        public object FalseValue { get; set; } = false;
        public ConverterType CompareValueType { get; set; } = ConverterType.OBJECT;

        public enum ConverterType
        {
            OBJECT,
            STRING,
            INT,
            DOUBLE,
            FLOAT,
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no CompareValue the result is a plain bool saying whether value is null, not
            // TrueValue or FalseValue.
            if (CompareValue == null)
            {
                return value == null;
            }

            switch (CompareValueType)
            {
                // Enum values other than the listed ones fall through to the OBJECT comparison.
                default:
                case ConverterType.OBJECT:
                    return CompareValue.Equals(value) ? TrueValue : FalseValue;

                case ConverterType.STRING:
                    // A null bound value gives FalseValue here, and in the numeric cases
                    // Convert.ToXxx turns null into 0, so null equals a CompareValue of 0.
                    return CompareValue.ToString().Equals(value?.ToString()) ? TrueValue : FalseValue;

                case ConverterType.INT:
                    // Convert.ToInt32 rounds a fraction to the nearest even integer, so with
                    // CompareValue 2 both 2.5 and 1.5 match. Text that is not an integer throws
                    // FormatException.
                    return System.Convert.ToInt32(CompareValue).Equals(System.Convert.ToInt32(value)) ? TrueValue : FalseValue;

                case ConverterType.DOUBLE:
                    // double.Equals treats NaN as equal to NaN, unlike ==, so two NaN inputs give
                    // TrueValue.
                    return System.Convert.ToDouble(CompareValue).Equals(System.Convert.ToDouble(value)) ? TrueValue : FalseValue;

                case ConverterType.FLOAT:
                    // Both sides are narrowed to float first, so values that differ only beyond
                    // float precision match; for example, 16777217 and 16777216 both become
                    // 16777216f.
                    return System.Convert.ToSingle(CompareValue).Equals(System.Convert.ToSingle(value)) ? TrueValue : FalseValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any write-back through a binding throws, so bindings using this converter must not
            // push values to the source.
            throw new NotImplementedException();
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than two values throws, and values past the second are ignored.
            if (values == null || values.Length < 2)
            {
                throw new NotImplementedException();
            }

            // A null on either side gives FalseValue, so two nulls do not match here, unlike the
            // single-value form.
            if (values[0] == null || values[1] == null)
            {
                return FalseValue;
            }

            // The second binding value is compared against here; CompareValue is left as
            // configured for single-value conversions on the same instance.
            object compareValue = values[1];
            switch (CompareValueType)
            {
                default:
                case ConverterType.OBJECT:
                    return compareValue.Equals(values[0]) ? TrueValue : FalseValue;

                case ConverterType.STRING:
                    return compareValue.ToString().Equals(values[0].ToString()) ? TrueValue : FalseValue;

                case ConverterType.INT:
                    // The numeric cases need both values to be IConvertible. Anything else, such
                    // as DependencyProperty.UnsetValue while a binding is unresolved, makes the
                    // conversion throw.
                    return System.Convert.ToInt32(compareValue).Equals(System.Convert.ToInt32(values[0])) ? TrueValue : FalseValue;

                case ConverterType.DOUBLE:
                    return System.Convert.ToDouble(compareValue).Equals(System.Convert.ToDouble(values[0])) ? TrueValue : FalseValue;

                case ConverterType.FLOAT:
                    return System.Convert.ToSingle(compareValue).Equals(System.Convert.ToSingle(values[0])) ? TrueValue : FalseValue;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Matches only when both values have the same runtime type among string, double, float, int
    /// and bool. An int 1 against a double 1.0, or any null, gives false.
    /// </summary>
    public class EqualConverter2 : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2)
            {
                throw new NotImplementedException();
            }

            //string
            if (values[0] is string && values[1] is string)
            {
                // Ordinal, case-sensitive comparison.
                return ((string)values[0]).Equals((string)values[1]);
            }

            if (values[0] is double && values[1] is double)
            {
                // This uses ==, so two NaN values give false here, unlike EqualConverter's DOUBLE
                // case.
                return (double)values[0] == (double)values[1];
            }

            if (values[0] is float && values[1] is float)
            {
                return (float)values[0] == (float)values[1];
            }

            if (values[0] is int && values[1] is int)
            {
                return ((int)values[0]).Equals((int)values[1]);
            }

            if (values[0] is bool && values[1] is bool)
            {
                return ((bool)values[0]).Equals((bool)values[1]);
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A null bound leaves that side open, and IncludeLowEq and IncludeHighEq choose inclusive or
    /// strict comparison at each end. With Low 0 and High 10, a value of 10 gives TrueValue by
    /// default and FalseValue once IncludeHighEq is false.
    /// </summary>
    public class InRangeConverter : IValueConverter, IMultiValueConverter
    {
        public object CompareValueLow { get; set; } = null;
        public object CompareValueHigh { get; set; } = null;
        public object TrueValue { get; set; } = true;
        public object FalseValue { get; set; } = false;
        public bool IncludeLowEq { get; set; } = true;
        public bool IncludeHighEq { get; set; } = true;
        public ConverterType CompareValueType { get; set; } = ConverterType.DOUBLE;

        public enum ConverterType
        {
            INT,
            DOUBLE,
            FLOAT,
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value);
        }

        private object Convert(object value)
        {
            // At least one bound must be set; with neither set, the check throws.
            if (CompareValueLow == null && CompareValueHigh == null)
            {
                throw new NotImplementedException();
            }

            bool ret = true;
            switch (CompareValueType)
            {
                case ConverterType.INT:
                    // Bound and value both go through Convert.ToInt32, which rounds. So 9.4 counts
                    // as 9 and falls inside 0..9, while 9.6 becomes 10 and falls outside. A null
                    // value counts as 0.
                    bool low = CompareValueLow == null || (IncludeLowEq ? System.Convert.ToInt32(CompareValueLow) <= System.Convert.ToInt32(value)
                                                        : System.Convert.ToInt32(CompareValueLow) < System.Convert.ToInt32(value));
                    bool high = CompareValueHigh == null || (IncludeHighEq ? System.Convert.ToInt32(CompareValueHigh) >= System.Convert.ToInt32(value)
                                                        : System.Convert.ToInt32(CompareValueHigh) > System.Convert.ToInt32(value));
                    ret = low && high;
                    break;

                case ConverterType.DOUBLE:
                    bool low2 = CompareValueLow == null || (IncludeLowEq ? System.Convert.ToDouble(CompareValueLow) <= System.Convert.ToDouble(value)
                                                        : System.Convert.ToDouble(CompareValueLow) < System.Convert.ToDouble(value));
                    bool high2 = CompareValueHigh == null || (IncludeHighEq ? System.Convert.ToDouble(CompareValueHigh) >= System.Convert.ToDouble(value)
                                                        : System.Convert.ToDouble(CompareValueHigh) > System.Convert.ToDouble(value));
                    ret = low2 && high2;
                    break;

                case ConverterType.FLOAT:
                    bool low3 = CompareValueLow == null || (IncludeLowEq ? System.Convert.ToSingle(CompareValueLow) <= System.Convert.ToSingle(value)
                                                        : System.Convert.ToSingle(CompareValueLow) < System.Convert.ToSingle(value));
                    bool high3 = CompareValueHigh == null || (IncludeHighEq ? System.Convert.ToSingle(CompareValueHigh) >= System.Convert.ToSingle(value)
                                                        : System.Convert.ToSingle(CompareValueHigh) > System.Convert.ToSingle(value));
                    ret = low3 && high3;
                    break;

                // Enum values other than INT, DOUBLE and FLOAT throw.
                default:
                    throw new NotImplementedException();
            }

            return ret ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects the value, the low bound and the high bound in that order; fewer than three
            // values throws.
            if (values == null || values.Length < 3)
            {
                throw new NotImplementedException();
            }

            // The bounds are stored on the instance rather than passed along, so they stay set
            // afterwards and a later single-value Convert uses them. A null bound here opens that
            // side, and two nulls throw.
            CompareValueLow = values[1];
            CompareValueHigh = values[2];

            return Convert(values[0]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The new CompareValue hides the base property rather than replacing it. The inherited Convert
    /// reads EqualConverter.CompareValue, which stays null unless set through the base type, so the
    /// result is a plain bool saying whether the bound value is null.
    /// </summary>
    public class NullCheckConverter : EqualConverter
    {
        public new object CompareValue { get; set; } = null;
    }

    public class EnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Gives null for a null value, otherwise whether value equals parameter. A boxed enum
            // equals only a parameter of the same enum type and value, so a plain string parameter
            // compares false.
            return value?.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a true input writes parameter back. False or null returns Binding.DoNothing, so
            // clearing a check leaves the source as it was.
            return (value != null && value.Equals(true)) ? parameter : Binding.DoNothing;
        }
    }

    /// <summary>
    /// Shows a zero-based index as Offset-shifted text with Prefix and Postfix, and parses such
    /// text back. With Prefix "No.", Offset 1 and IndexDigit 3, index 11 shows as "No.012", and
    /// "No.012" converts back to 11.
    /// </summary>
    public class IndexConverter : IValueConverter
    {
        public string Prefix { get; set; } = string.Empty;
        public string Postfix { get; set; } = string.Empty;
        public int Offset { get; set; } = 1;
        public int IndexDigit { get; set; } = -1;

        /// <summary>
        /// 원하는 형태의 표시 string 변환 (자리수에 맞춰 0으로 채움)
        /// e.g. 0 -> 00001
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int idx = -1;
            if (value is int)
                idx = (int)value;
            else
            {
                try
                {
                    // Unboxing to int fails for null and for any box that is not an int, and the
                    // value is then returned unchanged.
                    idx = (int)value;
                }
                catch (Exception)
                {
                    return value;
                }
            }

            // A negative IndexDigit means no padding. D formatting puts the sign before the zeros,
            // so an index plus Offset of -5 with IndexDigit 3 shows as "-005".
            if (IndexDigit < 0)
            {
                return Prefix + (idx + Offset).ToString() + Postfix;
            }
            else
            {
                return Prefix + (idx + Offset).ToString($"D{IndexDigit}") + Postfix;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                string val = value as string;
                // Replace removes every occurrence anywhere in the text, not only at the start or
                // end.
                if (!string.IsNullOrEmpty(Prefix) && val.Contains(Prefix))
                {
                    val = val.Replace(Prefix, string.Empty);
                }

                if (!string.IsNullOrEmpty(Postfix) && val.Contains(Postfix))
                {
                    val = val.Replace(Postfix, string.Empty);
                }

                // Text that still does not parse as an int is returned as the original value.
                if (int.TryParse(val, out int iVal))
                {
                    return iVal - Offset;
                }
            }

            return value;
        }
    }

    /// <summary>
    /// Scales numbers by Multiply and returns a double, and ConvertBack divides them back. With
    /// Multiply 100, 0.25 shows as 25.0, and 25 converts back to 0.25.
    /// </summary>
    public class MultiplyConverter : IValueConverter
    {
        public double Multiply { get; set; } = 1;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                double val = (double)value;
                return val * Multiply;
            }
            else if (value is decimal)
            {
                decimal dval = (decimal)value;
                return (System.Convert.ToDouble(dval) * Multiply);
            }
            else if (value is int)
            {
                int ival = (int)value;
                return ival * Multiply;
            }
            else if (value is float || value is long)
            {
                return System.Convert.ToDouble(value) * Multiply;
            }

            // Other types, null included, give int 0 rather than a double.
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double val;
            decimal dval;
            int ival;

            // A zero factor returns int 0 instead of dividing, which would give infinity or NaN.
            if (Multiply == 0)
                return 0;

            // Only double, decimal and int are divided back; float, long and other types give int
            // 0.
            if (value is double)
            {
                val = (double)value;
                return val / Multiply;
            }
            else if (value is decimal)
            {
                dval = (decimal)value;
                return (System.Convert.ToDouble(dval) / Multiply);
            }
            else if (value is int)
            {
                ival = (int)value;
                // Dividing by the double Multiply makes this a floating-point division, so 5 with
                // Multiply 2 gives 2.5, not 2.
                return ival / Multiply;
            }

            return 0;
        }
    }
}
