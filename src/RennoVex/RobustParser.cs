/*
 * Parses numbers and dates whose text may follow either of two cultures' conventions. It keeps one
 * current culture, starting from the thread's, and tries it first; on failure it tries the other
 * candidate, the invariant culture when the current one uses a comma decimal separator and a fixed
 * local culture otherwise. A successful fallback makes that culture current for later calls, so
 * after the first value of a file the rest parse on the first try. Both methods share this state
 * and are synchronized, which for static methods locks on the type.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;

namespace RennoVex
{
    public static class RobustParser
    {
        private static CultureInfo invariantCulture, localCulture, currentCulture;

        private static NumberFormatInfo invariantFormat, localFormat, currentFormat;

        private static NumberStyles numberStyle;

        private static DateTimeStyles dateTimeStyle;

        private static bool isLocalFormat;

        static RobustParser()
        {
            invariantCulture = CultureInfo.InvariantCulture;
            localCulture = new CultureInfo("hu-HU");

            invariantFormat = invariantCulture.NumberFormat;
            localFormat = localCulture.NumberFormat;

            // Captured once when the class is first used; later changes to the thread culture are
            // not seen.
            currentCulture = Thread.CurrentThread.CurrentCulture;
            currentFormat = currentCulture.NumberFormat;

            // Float allows sign, decimal point, exponent and surrounding white space but no group
            // separators, so "1,5" under a "." culture fails instead of being read as 15.
            numberStyle = NumberStyles.Float;

            dateTimeStyle = DateTimeStyles.AllowLeadingWhite
                | DateTimeStyles.AllowTrailingWhite
                | DateTimeStyles.AllowInnerWhite
                | DateTimeStyles.AssumeLocal;

            // Any current culture with a "," decimal separator counts as the local kind, so its
            // fallback is invariant.
            isLocalFormat = currentFormat.NumberDecimalSeparator == ",";
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool TryParse(string s, out double result)
        {
            if (double.TryParse(s, numberStyle, currentFormat, out result))
            {
                return true;
            }

            // E.g. with a "." current culture, "1,5" fails the first try and goes to the local
            // culture; if that parses it, the local culture becomes current.
            if (isLocalFormat)
            {
                if (double.TryParse(s, numberStyle, invariantFormat, out result))
                {
                    // Switch so the next call tries this culture first.
                    currentCulture = invariantCulture;
                    currentFormat = currentCulture.NumberFormat;
                    isLocalFormat = false;
                    return true;
                }

                // Failure leaves the current culture as it was and reports NaN.
                result = double.NaN;
                return false;
            }
            else
            {
                if (double.TryParse(s, numberStyle, localFormat, out result))
                {
                    currentCulture = localCulture;
                    currentFormat = localCulture.NumberFormat;
                    isLocalFormat = true;
                    return true;
                }

                result = double.NaN;
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool TryParse(string s, out DateTime result)
        {
            // Dates share the same current culture, so a date parsed by the fallback also changes
            // which format numbers try first.
            if (DateTime.TryParse(s, currentCulture, dateTimeStyle, out result))
            {
                return true;
            }

            if (isLocalFormat)
            {
                if (DateTime.TryParse(s, invariantCulture, dateTimeStyle, out result))
                {
                    currentCulture = invariantCulture;
                    currentFormat = currentCulture.NumberFormat;
                    isLocalFormat = false;
                    return true;
                }

                result = DateTime.MinValue;
                return false;
            }
            else
            {
                if (DateTime.TryParse(s, localCulture, dateTimeStyle, out result))
                {
                    currentCulture = localCulture;
                    currentFormat = localCulture.NumberFormat;
                    isLocalFormat = true;
                    return true;
                }

                result = DateTime.MinValue;
                return false;
            }
        }
    }
}
