/*
 * Compares two values and appends each change to a caller-owned list of DifferenceItem entries,
 * each with a label, the old text and the new text. CheckPrimaryTypeAll handles nulls, enums, a
 * fixed set of primitive types and lists of them. List items are paired by index and labelled
 * "prefix #n". GetDiffString turns a changed scalar pair into display text. CheckCustomType<T>
 * handles a list of T or an object of exactly type T, and passes every item pair or property pair
 * back to the subclass's CheckDifference, which is how nested values recurse.
 */
using Aurora;
using Aurora.View;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace AuroraUIComponent.Util
{
    public abstract class IDataDifferenceCheck : NotifyPropertyChangedBase
    {
        /// <summary>
        /// CheckCustomType calls this with an already extended prefix, "prefix #n" for list items
        /// and "prefix [Name]" for properties, and ignores its return value.
        /// </summary>
        public abstract bool CheckDifference(ref List<DifferenceItem> difference, String prefix, Object org, Object diff);

        /// <summary>
        /// If both values are lists of T, compares them index by index and returns true. If both
        /// are scalars of T, records a change when GetDiffString reports one but still returns
        /// false, so CheckPrimaryTypeAll goes on to later types, none of which can match the same
        /// boxed value. Example: [1,2,3] against [1,5] gives "#2" 2 to 5 and "#3" 3 to Deleted.
        /// </summary>
        protected bool CheckPrimaryType<T>(ref List<DifferenceItem> difference, String prefix, Object org, Object diff)
        {
            if (org is IList<T> primaryTypeArrayOrg && diff is IList<T> primaryTypeArrayDiff)
            {
                // Runs to the longer length so that items present on only one side are still
                // reported.
                int arrayCount = Math.Max(primaryTypeArrayOrg.Count(), primaryTypeArrayDiff.Count());
                for (int i = 0; i < arrayCount; i++)
                {
                    if (i < primaryTypeArrayOrg.Count() && i < primaryTypeArrayDiff.Count())
                    {
                        // Item labels are 1-based. CheckPrimaryTypeAll also reports an item that
                        // turns null or stops being null.
                        CheckPrimaryTypeAll(ref difference, $"{prefix} #{i + 1}", primaryTypeArrayOrg.ElementAt(i), primaryTypeArrayDiff.ElementAt(i));
                    } else
                    {
                        // Past the end of the shorter list, an index only the original has is
                        // reported as deleted with its old text, and one only the new list has is
                        // reported as added.
                        if (i < primaryTypeArrayOrg.Count())
                        {
                            difference.Add(new DifferenceItem($"{prefix} #{i + 1}", $"{primaryTypeArrayOrg.ElementAt(i)}", "Deleted"));
                        } else if (i < primaryTypeArrayDiff.Count())
                        {
                            difference.Add(new DifferenceItem($"{prefix} #{i + 1}", $"Added", $"{primaryTypeArrayDiff.ElementAt(i)}"));
                        }
                    }
                }
                return true;
            } else if (org is T org_value && diff is T diff_value)
            {
                var diffStrings = GetDiffString(org_value, diff_value);
                // A non-empty string means GetDiffString matched and found a change. (null, null)
                // means equal values or mismatched types, and adds nothing.
                if (!string.IsNullOrEmpty(diffStrings.Item1) || !string.IsNullOrEmpty(diffStrings.Item2))
                {
                    difference.Add(new DifferenceItem(prefix, diffStrings.Item1, diffStrings.Item2));
                }
            }            
            return false;
        }

        /// <summary>
        /// 원시형 타입을 string으로 변환
        /// </summary>
        protected (string, string) GetDiffString(Object org, Object diff)
        {
            // Each branch fires only when both values have exactly that runtime type and differ,
            // so int against long falls through to (null, null). Doubles and floats show three
            // decimals, so 1.0001 against 1.0002 is still reported, but both sides read 1.000.
            if (org is double org_double && diff is double diff_double && org_double != diff_double)
            {
                return (org_double.ToString("F3"), diff_double.ToString("F3"));
            } else if (org is float org_float && diff is float diff_float && org_float != diff_float)
            {
                return ($"{org_float:F3}", $"{diff_float:F3}");
            } else if (org is ulong org_u64 && diff is ulong diff_u64 && org_u64 != diff_u64)
            {
                return ($"{org_u64}", $"{diff_u64}");
            } else if (org is long org_i64 && diff is long diff_i64 && org_i64 != diff_i64)
            {
                return ($"{org_i64}", $"{diff_i64}");
            } else if (org is uint org_u32 && diff is uint diff_u32 && org_u32 != diff_u32)
            {
                return ($"{org_u32}", $"{diff_u32}");
            } else if (org is int org_i32 && diff is int diff_i32 && org_i32 != diff_i32)
            {
                return ($"{org_i32}", $"{diff_i32}");
            } else if (org is ushort org_u16 && diff is ushort diff_u16 && org_u16 != diff_u16)
            {
                return ($"{org_u16}", $"{diff_u16}");
            } else if (org is short org_i16 && diff is short diff_i16 && org_i16 != diff_i16)
            {
                return ($"{org_i16}", $"{diff_i16}");
            } else if (org is String org_String && diff is String diff_String && org_String != diff_String)
            {
                return ($"{org_String}", $"{diff_String}");
            } else if (org is char org_char && diff is char diff_char && org_char != diff_char)
            {
                return ($"{org_char}", $"{diff_char}");
            } else if (org is bool org_bool && diff is bool diff_bool && org_bool != diff_bool)
            {
                return ($"{org_bool}", $"{diff_bool}");
            }

            return (null, null);
        }


        public bool CheckPrimaryTypeAll(ref List<DifferenceItem> difference, String prefix, Object org, Object diff)
        {
            // Looks only at attributes declared directly on the runtime type of org, not inherited
            // ones. A null org yields null here and comparison goes on.
            object jsonIgnoreAttribute = org?.GetType().GetCustomAttributes(typeof(JsonIgnoreAttribute), false).FirstOrDefault();
            if (jsonIgnoreAttribute != null)
            {
                // Ignore this property
                return true;
            }

            // Both values are not exist
            if (org == null && diff == null)
            {
                return true;
            }

            // After modification is null
            if (diff == null)
            {
                difference.Add(new DifferenceItem(prefix, $"{org}", "Deleted"));
                return true;
            }

            // Before modificaiton is null
            if (org == null)
            {
                difference.Add(new DifferenceItem(prefix, $"Added", $"{diff}"));
                return true;
            }

            // Enums are compared by name, even across different enum types. True is returned
            // whether or not a change was recorded.
            if (org.GetType().IsEnum && diff.GetType().IsEnum)
            {
                if (org.ToString() != diff.ToString())
                {
                    difference.Add(new DifferenceItem(prefix, $"{org}", $"{diff}"));
                }
                return true;
            }

            // Tries each type in turn until a list of that type matches. Only a list match gives
            // true. A scalar of a listed type, changed or not, leaves false, as does an
            // unsupported type, which adds nothing.
            bool check_value = CheckPrimaryType<double>(ref difference, prefix, org, diff);
            if (!check_value) check_value = CheckPrimaryType<float>(ref difference, prefix, org, diff);
            if (!check_value) check_value = CheckPrimaryType<UInt64>(ref difference, prefix, org, diff);
            if (!check_value) check_value = CheckPrimaryType<Int64>(ref difference, prefix, org, diff);
            if (!check_value) check_value = CheckPrimaryType<UInt32>(ref difference, prefix, org, diff);
            if (!check_value) check_value = CheckPrimaryType<Int32>(ref difference, prefix, org, diff);
            if (!check_value) check_value = CheckPrimaryType<UInt16>(ref difference, prefix, org, diff);
            if (!check_value) check_value = CheckPrimaryType<Int16>(ref difference, prefix, org, diff);
            if (!check_value) check_value = CheckPrimaryType<String>(ref difference, prefix, org, diff);
            if (!check_value) check_value = CheckPrimaryType<char>(ref difference, prefix, org, diff);
            if (!check_value) check_value = CheckPrimaryType<bool>(ref difference, prefix, org, diff);

            return check_value;
        }

        /// <summary>
        /// A list of T is compared index by index, with each pair passed to CheckDifference. An
        /// object whose runtime type is exactly T, not a subclass, has each public property passed
        /// on under "prefix [Name]", for example "Device [Port]". When neither shape fits, it
        /// returns false and adds nothing.
        /// </summary>
        protected bool CheckCustomType<T>(ref List<DifferenceItem> difference, String prefix, Object org, Object diff)
        {
            // Both values are not exist
            if (org == null && diff == null)
            {
                return true;
            }

            // After modification is null
            if (diff == null)
            {
                difference.Add(new DifferenceItem(prefix, $"{org}", "Deleted"));
                return true;
            }

            // Before modificaiton is null
            if (org == null)
            {
                difference.Add(new DifferenceItem(prefix, $"Added", $"{diff}"));
                return true;
            }

            //ObservableCollection<DeviceSetting> override IList<DeviceSetting> 임에도 불구하고 
            //org is IList<DeviceSetting> false를 반환하는 문제 있어 별도로 확인처리
            if (org is ObservableCollection<T> org_ObservableCollection && diff is ObservableCollection<T> diff_ObservableCollection)
            {
                org = org_ObservableCollection.ToList();
                diff = diff_ObservableCollection.ToList();
            }

            if (org is IList<T> org_List && diff is IList<T> diff_List)
            {
                for (int i = 0; i < Math.Max(org_List.Count(), diff_List.Count()); i++)
                {
                    if (org_List.Count > i && diff_List.Count > i)
                    {
                        // The subclass decides how each item pair is compared.
                        CheckDifference(ref difference, $"{prefix} #{i + 1}", org_List[i], diff_List[i]);
                    } else
                    {
                        if (i < org_List.Count())
                        {
                            difference.Add(new DifferenceItem($"{prefix} #{i + 1}", $"{org_List[i]}", "Deleted"));
                        } else if (i < diff_List.Count())
                        {
                            difference.Add(new DifferenceItem($"{prefix} #{i + 1}", $"Added", $"{diff_List[i]}"));
                        }
                    }
                }
                return true;
            } else if (org.GetType() == typeof(T) && diff.GetType() == typeof(T))
            {
                PropertyInfo[] propertyInfos = typeof(T).GetProperties();
                foreach (PropertyInfo propertyInfo in propertyInfos)
                {
                    CheckDifference(ref difference, prefix + " [" + propertyInfo.Name + "]", propertyInfo.GetValue(org), propertyInfo.GetValue(diff));
                }
                return true;
            } 
            return false;
        }
    }
}
