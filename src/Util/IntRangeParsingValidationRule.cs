/*
 * Validates and expands WPF text input listing integers and inclusive ranges, such as "1,3~5,10".
 * Validate checks the text against a digits-only pattern, then checks every number and range end
 * against MinValue and MaxValue, and returns the first error it finds. Parse turns text that
 * matches the same pattern into a sorted list of distinct integers within those bounds. Both
 * methods read the bounds at call time.
 */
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
    public class IntRangeParsingValidationRule : ValidationRule
    {
        /// <summary>
        /// These are inclusive bounds. The defaults span all of int, so until they are set only
        /// overflow can fail the range checks.
        /// </summary>
        public int MinValue { get; set; } = Int32.MinValue;
        public int MaxValue { get; set; } = Int32.MaxValue;        

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Empty or whitespace-only input counts as valid, so the field may be left blank.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return ValidationResult.ValidResult;
            }
            string str_value = value.ToString();
            // Each comma-separated token is either digits or digits~digits, with no spaces or
            // minus signs. Input such as "-1" or "1, 2" is therefore reported as Not Supported
            // Format.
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
                        // The pattern already puts digits on both sides of "~", so a parse fails
                        // only when an end exceeds int. "1~99999999999" is reported as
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

                        // The ends are bounded but not ordered, so "9~2" passes when both ends lie
                        // inside the bounds.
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
                        // After the pattern check, only a value too large for int fails here, for
                        // example "3000000000".
                        if (!int.TryParse(number, out val))
                        {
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
        /// Returns null when the text fails the pattern, including the empty string. Tokens that
        /// overflow int are skipped silently, and values outside the bounds are dropped rather than
        /// rejected. Example with MinValue 2: "3,1~4,2" adds 3, then 2 and 4 from the range (1 is
        /// out of bounds, 3 is a duplicate), skips the last 2, and sorts to [2, 3, 4].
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

                        // Ends given high to low are swapped, so "5~3" yields 3, 4, 5. i is a long,
                        // so a range ending at int.MaxValue still ends.
                        for (long i = Math.Min(from, to); i <= Math.Max(from, to); i++)
                        {
                            // Every integer in the range is visited even when it lies outside the
                            // bounds, and Contains scans the list each time, so a wide range costs
                            // time that grows with its width and with the list.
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
    }
}
