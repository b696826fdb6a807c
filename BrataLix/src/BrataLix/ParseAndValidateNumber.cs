/*
 * Parses text into an int or double and checks it against optional bounds, reporting the first
 * failed rule as a message. Parsing branches on the runtime type of T. Min and Max are inclusive
 * limits and LargerThan and LowerThan exclusive ones, checked in that order, and any left null is
 * skipped.
 */
using System;
using System.Collections.Generic;

namespace BrataLix
{
    public class ParseAndValidateNumber<T> where T : struct, IComparable<T>
    {
        public T? Min { get; set; }
        public T? Max { get; set; }
        public T? LargerThan { get; set; }
        public T? LowerThan { get; set; }

        public bool TryParse(string input, out T value, out string errorMessage)
        {
            // Any other T, even another numeric struct such as float, fails with the unsupported
            // message; ChangeType here only turns the parsed value back into T, which is already
            // that type.
            if (typeof(T) == typeof(int))
            {
                int intValue;
                if (int.TryParse(input, out intValue))
                {
                    value = (T)Convert.ChangeType(intValue, typeof(T));
                }
                else
                {
                    value = default(T);
                    errorMessage = "Value must be whole number.";
                    return false;
                }
            }
            else if (typeof(T) == typeof(double))
            {
                double doubleValue;
                // double.TryParse uses the current culture, so the decimal separator follows the
                // user's settings.
                if (double.TryParse(input, out doubleValue))
                {
                    value = (T)Convert.ChangeType(doubleValue, typeof(T));
                }
                else
                {
                    value = default(T);
                    errorMessage = "Value must be numeric.";
                    return false;
                }
            }
            else
            {
                value = default(T);
                errorMessage = "Only whole and decimal numbers are supported.";
                return false;
            }

            // Example with Min 0 and LargerThan 0: input "0" passes Min but fails LargerThan with
            // "Value must be larger than 0.", while "-1" fails Min first with "Minimum value is
            // 0."
            if (Min.HasValue && Comparer<T>.Default.Compare(value, Min.Value) < 0)
            {
                errorMessage = string.Format("Minimum value is {0}.", Min);
                return false;
            }

            if (Max.HasValue && Comparer<T>.Default.Compare(value, Max.Value) > 0)
            {
                errorMessage = string.Format("Maximum value is {0}.", Max);
                return false;
            }

            if (LargerThan.HasValue && Comparer<T>.Default.Compare(value, LargerThan.Value) <= 0)
            {
                errorMessage = string.Format("Value must be larger than {0}.", LargerThan);
                return false;
            }

            if (LowerThan.HasValue && Comparer<T>.Default.Compare(value, LowerThan.Value) >= 0)
            {
                errorMessage = string.Format("Value must be lower than {0}.", LowerThan);
                return false;
            }

            // Success leaves errorMessage empty rather than null.
            errorMessage = "";
            return true;
        }
    }
}
