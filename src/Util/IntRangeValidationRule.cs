/*
 * Checks and expands WPF input text made of integers and inclusive ranges separated by commas,
 * such as "2,7~9". Validate reports the first token that breaks the digits-only pattern, overflows
 * int or falls outside MinValue to MaxValue. Parse returns the sorted, duplicate-free integers
 * from matching text that lie inside those bounds, or null when the text fails the pattern. Both
 * read the bounds when called, so SetRange takes effect only for later calls.
 */
using Aurora.Api.Devices;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace AuroraUIComponent.Util
{
    /// <summary>
    /// 숫자 범위 지정을 지원하는 Validation Rule
    /// </summary>
    public class IntRangeValidationRule : ValidationRule
    {
        /// <summary>
        /// These are inclusive limits, spanning all of int by default.
        /// </summary>
        public int MinValue { get; set; } = Int32.MinValue;
        public int MaxValue { get; set; } = Int32.MaxValue;        

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Blank input passes, so an empty field is allowed.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return ValidationResult.ValidResult;
            }
            string str_value = value.ToString();
            // Only unsigned digit tokens and digit~digit ranges joined by commas, without spaces,
            // match. "-1" and "1 ,2" fall through to Not Supported Format.
            String value_validation_format = @"^(\d+~\d+|\d+)(,(\d+~\d+|\d+))*$";
            Regex regex = new Regex(value_validation_format);
            if (regex.IsMatch(str_value))
            {
                string[] numbers = str_value.Split(',');
                foreach(var number in numbers)
                {
                    if (number.Contains("~"))
                    {
                        string[] range = number.Split('~');
                        if (range.Count() < 2)
                        {
                            return new ValidationResult(false, $"Incompleted");
                        }

                        int from;
                        // The pattern already forces digits on both sides of "~", so a failed
                        // parse means an end exceeds int.MaxValue, which is reported as
                        // Incompleted.
                        if (!int.TryParse(range[0], out from))
                        {
                            return new ValidationResult(false, $"Incompleted");
                        }

                        int to;
                        if (!int.TryParse(range[1], out to))
                        {
                            return new ValidationResult(false, $"Incompleted");
                        }

                        // Both ends are bounded but not ordered, so a reversed range such as "8~4"
                        // is valid when both ends fit.
                        if (MinValue > from || MaxValue < from)
                        {
                            return new ValidationResult(false, $"Over Range (Valid : {MinValue} ~ {MaxValue})");
                        }
                        if (MinValue > to || MaxValue < to)
                        {
                            return new ValidationResult(false, $"Over Range (Valid : {MinValue} ~ {MaxValue})");
                        }
                    } else
                    {
                        int val;
                        if (!int.TryParse(number, out val))
                        {
                            // Once the pattern has matched, only overflow gets here, for example
                            // "5000000000".
                            return new ValidationResult(false, $"Over Integer Range");
                        }

                        if (MinValue > val || MaxValue < val)
                        {
                            return new ValidationResult(false, $"Over Range (Valid : {MinValue} ~ {MaxValue})");
                        }
                    }
                }
                
                return ValidationResult.ValidResult;
            }
            return new ValidationResult(false, $"Not Supported Format [{value}]");
        }

        /// <summary>
        /// Non-matching text, including the empty string, gives null. Overflowing tokens are
        /// skipped, and out-of-bounds values are left out. Example with MaxValue 6: "5~8,1,5" adds
        /// 5 and 6 from the range (7 and 8 exceed the bound), then 1, skips the repeated 5, and
        /// sorts to [1, 5, 6].
        /// </summary>
        public List<int> Parse(String value)
        {
            String VALIDATION_FORMAT = @"^(\d+~\d+|\d+)(,(\d+~\d+|\d+))*$";
            Regex regex = new Regex(VALIDATION_FORMAT);
            if (regex.IsMatch(value))
            {
                string[] numbers = value.Split(',');
                List<int> result = new List<int>();
                foreach (var number in numbers)
                {
                    if (number.Contains("~"))
                    {
                        string[] range = number.Split('~');
                        if (range.Count() < 2)
                        {
                            continue;
                        }

                        int from;
                        if (!int.TryParse(range[0], out from))
                        {
                            continue;
                        }

                        int to;
                        if (!int.TryParse(range[1], out to))
                        {
                            continue;
                        }

                        // Reversed ranges are walked from the lower end. i is a long, so a range
                        // ending at int.MaxValue still ends.
                        for (long i = Math.Min(from, to); i <= Math.Max(from, to); i++)
                        {
                            // Contains scans the whole list for every candidate, and out-of-bounds
                            // values in the range are still walked, so very wide ranges take long.
                            if (result.Contains((int)i) == false && MinValue <= i && MaxValue >= i)
                            {
                                result.Add((int)i);
                            }
                        }                        
                    }
                    else
                    {
                        int val;
                        if (int.TryParse(number, out val))
                        {
                            if (result.Contains(val) == false && MinValue <= val && MaxValue >= val)
                            {
                                result.Add(val);
                            }
                        }
                    }
                }
                
                result.Sort();
                return result;
            }
            return null;
        }

        /// <summary>
        /// A null range leaves the current limits unchanged. Min is not checked against Max, and if
        /// Min exceeds Max, every value fails the bounds checks in Validate and Parse returns an
        /// empty list.
        /// </summary>
        public void SetRange(Range<int> range)
        {
            if (range != null)
            {
                MinValue = range.Min;
                MaxValue = range.Max;
            }
        }
    }
}
