/*
 * Validates text as a number within an inclusive range [MinValue, MaxValue]. Validate parses as
 * int first, falls back to double, and then compares the result against both bounds. It fails with
 * a message when parsing fails or when the value is out of range. The SetRange overloads replace
 * both bounds at once.
 */
using Aurora.Api.Devices;
using System;
using System.Windows.Controls;

namespace AuroraUIComponent.Util
{
    /// <summary>
    /// Range : double.MinValue~double.MaxValue
    /// </summary>
    public class DoubleRangeValidationRule : ValidationRule
    {
        public double MinValue { get; set; } = double.MinValue;
        public double MaxValue { get; set; } = double.MaxValue;

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string strIn = value.ToString();

            double parseTo = 0;

            // Int로 먼저 파싱해보고, 안되면 Double해봄.
            if (!int.TryParse(strIn, out int tryInt))
            {
                if (!double.TryParse(strIn, out double tryDouble))
                {
                    return new ValidationResult(false, "Cannot Parse to Double");
                }
                parseTo = tryDouble;
            }
            else
            {
                parseTo = tryInt;
            }

            // Both bounds are inclusive: with MinValue 0 and MaxValue 10, "10" passes and "10.5"
            // fails.
            if(MinValue > parseTo || MaxValue < parseTo)
            {
                return new ValidationResult(false, string.Format("Over Range (Valid : {0} ~ {1})", MinValue, MaxValue));
            }

            return ValidationResult.ValidResult;
        }

        public void SetRange(Range<double> range)
        {
            // A null range leaves the current bounds unchanged.
            if(range != null)
            {
                MinValue = range.Min;
                MaxValue = range.Max;
            }
        }

        /// <summary>
        /// The arguments may come in either order: SetRange(5, -2) gives MinValue -2 and MaxValue
        /// 5.
        /// </summary>
        public void SetRange(double x, double y)
        {
            MinValue = Math.Min(x, y);
            MaxValue = Math.Max(x, y);
        }
    }
}
