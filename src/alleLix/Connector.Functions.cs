/*
 * Static helpers on the partial Connector class. They convert loosely typed values to nullable
 * dates and doubles, map between letter codes and numbers (A=1, Z=26, AA=27), and resolve report
 * date ranges. Argument lists become a parameter dictionary through ParseArguments or
 * AddArguments; GetStartDate and GetEndDate read that dictionary and produce formatted date
 * strings; ApplyDuration then fills in the missing end or start. ApplyDuration reads year, month
 * and day by fixed character positions, so dates it receives must have been written in the same
 * format it uses. Every dictionary key, period name and unit name is looked up by index in
 * aeCore.AeStrings, so callers must pass exactly those entries.
 */
using System;
using System.Collections.Generic;

namespace PririTia.alleLix
{
    internal partial class Connector
    {
        /// <summary>
        /// Static field shared by every caller; none of the helpers here read or assign it.
        /// </summary>
        internal static Connector Instance;

        /// <summary>
        /// Keeps null as null rather than turning it into an empty string, so callers can tell a
        /// missing value from an empty one.
        /// </summary>
        internal static string ToString(object o)
        {
            if (o == null)
                return null;
            else
                return o.ToString();
        }

        /// <summary>
        /// A boxed DateTime is returned as is; any other object is parsed from its ToString text,
        /// and text that fails to parse gives null instead of throwing.
        /// </summary>
        internal static DateTime? ToDateTime(object o)
        {
            if (o == null)
                return null;
            else if (o.GetType() == typeof(DateTime))
                return (DateTime?)o;
            else
            {
                DateTime d;
                // TryParse here uses the current culture, so the same text can parse differently
                // on machines with other regional settings.
                var r = DateTime.TryParse(o.ToString(), out d);
                if (r)
                    return d;
                else
                    return null;
            }
        }
        /// <summary>
        /// Parses with the invariant culture and DateTimeStyles.None, so the text must match the
        /// format exactly; surrounding white space makes it fail and return null.
        /// </summary>
        internal static DateTime? ToDateTime(string s, string format)
        {
            if (s == null)
                return null;
            DateTime d;
            var r = DateTime.TryParseExact(s, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d);
            if (r)
                return d;
            else
                return null;
        }

        /// <summary>
        /// Boxed doubles are returned directly and decimals are converted numerically; every other
        /// type, including int, goes through ToString and a current-culture parse.
        /// </summary>
        internal static double? ToDouble(object o)
        {
            if (o == null)
                return null;
            else if (o.GetType() == typeof(double))
                return (double?)o;
            else if (o.GetType() == typeof(decimal))
                return Convert.ToDouble(o);
            else
            {
                double d;
                // A failed parse returns null rather than zero, so callers can tell bad input from
                // a real 0.
                var r = double.TryParse(o.ToString(), out d);
                if (r)
                    return d;
                else
                    return null;
            }
        }

        /// <summary>
        /// Uses the current culture and the default number styles, so a group separator is accepted
        /// but a currency symbol is not.
        /// </summary>
        internal static double? ToDouble(string s)
        {
            if (s == null)
                return null;
            double d;
            var r = double.TryParse(s, out d);
            if (r)
                return d;
            else
                return null;
        }

        /// <summary>
        /// NumberStyles.Any also accepts currency symbols, parentheses, exponents and thousands
        /// separators as the given format defines them.
        /// </summary>
        internal static double? ToDouble(string s, System.Globalization.NumberFormatInfo numberFormat)
        {
            if (s == null)
                return null;

            double d;
            var r = double.TryParse(s, System.Globalization.NumberStyles.Any, numberFormat, out d);
            if (r)
                return d;
            else
                return null;
        }

        /// <summary>
        /// Zero-based version of LettersToNumber: "A" gives 0 and "AB" gives 27.
        /// </summary>
        internal static int LettersToIndex(string letters)
        {
            return LettersToNumber(letters) - 1;
        }
        /// <summary>
        /// Reads the letters as a base-26 number with digits A=1 through Z=26. A null argument
        /// throws at ToUpper.
        /// </summary>
        internal static int LettersToNumber(string letters)
        {
            var result = 0;
            var s = letters.ToUpper();
            // Anything longer than three letters gives 0, so the largest result is "ZZZ" = 17576 +
            // 676 + 26 = 18278.
            if (letters.Length > 3)
                return 0;

            for (var i = s.Length - 1; i >= 0; i--)
            {
                Char c = s[i];
                // 'A' (65) maps to 1. Characters outside A–Z are not rejected and add their own
                // offsets.
                var x = c - 64;
                // Walks from the rightmost character with a rising power of 26; for "AB": 'B' adds
                // 2*1 = 2 and 'A' adds 1*26 = 26, giving 28.
                result = result + (int)(x * Math.Pow(26, (s.Length - (i + 1))));
            }
            return result;
        }
        /// <summary>
        /// Inverse of LettersToIndex, so index 0 gives "A" and index 27 gives "AB".
        /// </summary>
        internal static string IndexToLetters(int index)
        {
            return NumberToLetters(index + 1);
        }
        /// <summary>
        /// Inverse of LettersToNumber. Zero or a negative number skips the loop and returns an
        /// empty string.
        /// </summary>
        internal static string NumberToLetters(int number)
        {
            var result = string.Empty;
            decimal x = number;
            while (x > 0)
            {
                // Subtracting 1 before the modulo makes 26 come out as 'Z' rather than spilling
                // into a new digit. For 28: b = 1 gives 'B', then x = (28 - 2) / 26 = 1, b = 0
                // gives 'A', and the result is "AB".
                decimal b = ((x - 1) % 26);
                char c = (char)(b + 65);
                result = c + result;
                x = (x - (b + 1)) / 26;
            }
            return result;
        }

        /// <summary>
        /// Null or empty text is never a number.
        /// </summary>
        internal static bool IsNumber(string s, System.Globalization.NumberFormatInfo numberFormat)
        {
            if (string.IsNullOrEmpty(s))
                return false;
            double d;
            var r = double.TryParse(s, System.Globalization.NumberStyles.Any, numberFormat, out d);
            // Rejects text that starts with '0' but is worth 1 or more, so "007" is false while
            // "0.5" still passes. Text that fails to parse leaves d at 0 and returns false through
            // r.
            if ((s[0] == '0') && (d >= 1))
                return false;
            return r;
        }

        /// <summary>
        /// Gathers the three possible start inputs from the parameters. Only the default is read
        /// with dateFormat; the core overload below picks one of them.
        /// </summary>
        internal static string GetStartDate(Dictionary<string, object> parameters, string dateFormat)
        {
            string startDate = GetString(parameters, aeCore.AeStrings[99]);
            string startPeriod = GetString(parameters, aeCore.AeStrings[100]);
            string startDefault = GetString(parameters, aeCore.AeStrings[101], dateFormat);
            // If the first default entry is missing or empty, a second key is tried as the
            // default.
            if (string.IsNullOrEmpty(startDefault))
                startDefault = GetString(parameters, aeCore.AeStrings[102], dateFormat);
            return GetStartDate(startDate, startPeriod, startDefault, dateFormat);
        }

        /// <summary>
        /// Precedence is explicit date, then named period, then default. The explicit date and the
        /// default are returned as given, without reformatting.
        /// </summary>
        internal static string GetStartDate(string startDate, string startPeriod, string startDefault, string dateFormat)
        {
            if (!string.IsNullOrEmpty(startDate))
                return startDate;
            else if (!string.IsNullOrEmpty(startPeriod))
            {
                // Today's date
                DateTime today = DateTime.Today;

                // Today
                if (startPeriod.Equals(aeCore.AeStrings[103], StringComparison.Ordinal))
                    return today.ToString(dateFormat);

                // Yesterday
                if (startPeriod.Equals(aeCore.AeStrings[104], StringComparison.Ordinal))
                    return today.AddDays(-1).ToString(dateFormat);

                // This Week (from Sunday)
                if (startPeriod.Equals(aeCore.AeStrings[105], StringComparison.Ordinal))
                    return today.AddDays(0 - (int)today.DayOfWeek).ToString(dateFormat);

                // This Week (from Monday)
                if (startPeriod.Equals(aeCore.AeStrings[106], StringComparison.Ordinal))
                {
                    // Counts back to the most recent Monday. Wednesday (3) gives -2. Sunday (0)
                    // would give +1, which points into the future, so it becomes -6.
                    var offset = 1 - (int)today.DayOfWeek;
                    if (offset > 0)
                        offset = offset - 7;
                    return today.AddDays(offset).ToString(dateFormat);
                }

                // This Month
                if (startPeriod.StartsWith(aeCore.AeStrings[107], StringComparison.Ordinal))
                    return today.AddDays(1 - today.Day).ToString(dateFormat);

                // This Quarter
                if (startPeriod.StartsWith(aeCore.AeStrings[108], StringComparison.Ordinal))
                {
                    // Months 1–3, 4–6, 7–9 and 10–12 map to quarter starts on the 1st of January,
                    // April, July and October.
                    var m = today.Month;
                    if (m < 4)
                        return new DateTime(today.Year, 1, 1).ToString(dateFormat);
                    else if (m < 7)
                        return new DateTime(today.Year, 4, 1).ToString(dateFormat);
                    else if (m < 10)
                        return new DateTime(today.Year, 7, 1).ToString(dateFormat);
                    else
                        return new DateTime(today.Year, 10, 1).ToString(dateFormat);
                }

                // This Year
                if (startPeriod.StartsWith(aeCore.AeStrings[109], StringComparison.Ordinal))
                    return new DateTime(today.Year, 1, 1).ToString(dateFormat);

                // Last Week (from Sunday)
                if (startPeriod.Equals(aeCore.AeStrings[110], StringComparison.Ordinal))
                    return today.AddDays(0 - (int)today.DayOfWeek - 7).ToString(dateFormat);

                // Last Week (from Monday)
                if (startPeriod.Equals(aeCore.AeStrings[111], StringComparison.Ordinal))
                {
                    // Finds the same Monday as the this-week branch and steps back seven more
                    // days.
                    var offset = 1 - (int)today.DayOfWeek;
                    if (offset > 0)
                        offset = offset - 7;
                    return today.AddDays(offset - 7).ToString(dateFormat);
                }

                // Last Month
                if (startPeriod.Equals(aeCore.AeStrings[112], StringComparison.Ordinal))
                    return today.AddDays(1 - today.Day).AddMonths(-1).ToString(dateFormat);

                // Last Quarter
                if (startPeriod.StartsWith(aeCore.AeStrings[113], StringComparison.Ordinal))
                {
                    // In the first quarter, the previous quarter began in October of the prior
                    // year.
                    var m = today.Month;
                    if (m < 4)
                        return new DateTime(today.Year - 1, 10, 1).ToString(dateFormat);
                    else if (m < 7)
                        return new DateTime(today.Year, 1, 1).ToString(dateFormat);
                    else if (m < 10)
                        return new DateTime(today.Year, 4, 1).ToString(dateFormat);
                    else
                        return new DateTime(today.Year, 7, 1).ToString(dateFormat);
                }

                // Last Year
                if (startPeriod.StartsWith(aeCore.AeStrings[114], StringComparison.Ordinal))
                    return new DateTime(today.Year - 1, 1, 1).ToString(dateFormat);
            }
            else if (!string.IsNullOrEmpty(startDefault))
            {
                return startDefault;
            }
            // Also reached when a period is given but matches none of the names. The default is
            // not consulted in that case, because it sits in an else branch.
            return string.Empty;
        }

        /// <summary>
        /// Mirror of the start overload, with its own key entries for date, period and the two
        /// defaults. The period names, though, are the same entries the start logic compares
        /// against.
        /// </summary>
        internal static string GetEndDate(Dictionary<string, object> parameters, string dateFormat)
        {
            string endDate = GetString(parameters, aeCore.AeStrings[117]);
            string endPeriod = GetString(parameters, aeCore.AeStrings[118]);
            string endDefault = GetString(parameters, aeCore.AeStrings[119], dateFormat);
            if (string.IsNullOrEmpty(endDefault))
                endDefault = GetString(parameters, aeCore.AeStrings[120], dateFormat);
            return GetEndDate(endDate, endPeriod, endDefault, dateFormat);
        }

        /// <summary>
        /// Same precedence as GetStartDate: explicit date, then named period, then default,
        /// otherwise an empty string.
        /// </summary>
        internal static string GetEndDate(string endDate, string endPeriod, string endDefault, string dateFormat)
        {
            if (!string.IsNullOrEmpty(endDate))
                return endDate;
            else if (!string.IsNullOrEmpty(endPeriod))
            {
                // Today's date
                DateTime today = DateTime.Today;

                // Today
                if (endPeriod.Equals(aeCore.AeStrings[103], StringComparison.Ordinal))
                    return today.ToString(dateFormat);

                // Yesterday
                if (endPeriod.Equals(aeCore.AeStrings[104], StringComparison.Ordinal))
                    return today.AddDays(-1).ToString(dateFormat);

                // This Week (from Sunday)
                if (endPeriod.Equals(aeCore.AeStrings[105], StringComparison.Ordinal))
                {
                    // Gives the coming Saturday, or today if today is Saturday. DayOfWeek never
                    // exceeds 6, so the correction below cannot trigger here.
                    var dayOfWeek = 6 - (int)today.DayOfWeek;
                    if (dayOfWeek < 0)
                        dayOfWeek = dayOfWeek + 7;
                    return today.AddDays(dayOfWeek).ToString(dateFormat);
                }

                // This Week (from Monday)
                if (endPeriod.Equals(aeCore.AeStrings[106], StringComparison.Ordinal))
                {
                    // Gives the coming Sunday. On Sunday the offset is 0, so the week ends today.
                    var dayOfWeek = 0 - (int)today.DayOfWeek;
                    if (dayOfWeek < 0)
                        dayOfWeek = dayOfWeek + 7;
                    return today.AddDays(dayOfWeek).ToString(dateFormat);
                }

                // This Month
                if (endPeriod.StartsWith(aeCore.AeStrings[107], StringComparison.Ordinal))
                {
                    // Going to the first of the month, forward one month and back one day lands on
                    // the true last day, including 29 in a leap February.
                    var dt = new DateTime(today.Year, today.Month, 1);
                    dt = dt.AddMonths(1).AddDays(-1);
                    return dt.ToString(dateFormat);
                }

                // This Quarter
                if (endPeriod.StartsWith(aeCore.AeStrings[108], StringComparison.Ordinal))
                {
                    var m = today.Month;
                    if (m < 4)
                        return new DateTime(today.Year, 3, 31).ToString(dateFormat);
                    else if (m < 7)
                        return new DateTime(today.Year, 6, 30).ToString(dateFormat);
                    else if (m < 10)
                        return new DateTime(today.Year, 9, 30).ToString(dateFormat);
                    else
                        return new DateTime(today.Year, 12, 31).ToString(dateFormat);
                }

                // This Year
                if (endPeriod.StartsWith(aeCore.AeStrings[109], StringComparison.Ordinal))
                {
                    return new DateTime(today.Year, 12, 31).ToString(dateFormat);
                }

                // Last Week (from Sunday)
                if (endPeriod.Equals(aeCore.AeStrings[110], StringComparison.Ordinal))
                {
                    // Steps back past today's weekday to the previous Saturday; a Sunday goes back
                    // 1 day and a Saturday goes back 7.
                    int k = (int)today.DayOfWeek - 0;
                    k = k + 1;
                    return today.AddDays(-k).ToString(dateFormat);
                }
                // Last Week (from Monday)
                if (endPeriod.Equals(aeCore.AeStrings[111], StringComparison.Ordinal))
                {
                    // Moves Monday to 0 before the modulo, so Monday steps back 1 day to Sunday
                    // and Sunday steps back 7 days to the previous Sunday.
                    int k = ((int)today.DayOfWeek + 6) % 7 + 1;
                    return today.AddDays(-k).ToString(dateFormat);
                }

                // Last Month
                if (endPeriod.Equals(aeCore.AeStrings[112], StringComparison.Ordinal))
                {
                    // The day before the first of this month is the last day of last month.
                    var dt = new DateTime(today.Year, today.Month, 1);
                    return dt.AddDays(-1).ToString(dateFormat);
                }

                // Last Quarter
                if (endPeriod.StartsWith(aeCore.AeStrings[113], StringComparison.Ordinal))
                {
                    // In the first quarter, the last quarter ended on the 31st of December of the
                    // prior year.
                    var m = today.Month;
                    if (m < 4)
                        return new DateTime(today.Year - 1, 12, 31).ToString(dateFormat);
                    else if (m < 7)
                        return new DateTime(today.Year, 3, 31).ToString(dateFormat);
                    else if (m < 10)
                        return new DateTime(today.Year, 6, 30).ToString(dateFormat);
                    else
                        return new DateTime(today.Year, 9, 30).ToString(dateFormat);
                }

                // Last Year
                if (endPeriod.StartsWith(aeCore.AeStrings[114], StringComparison.Ordinal))
                {
                    return new DateTime(today.Year - 1, 12, 31).ToString(dateFormat);
                }
            }
            else if (!string.IsNullOrEmpty(endDefault))
            {
                return endDefault;
            }
            // Reached when no input is given, or when the period name is not recognised.
            return string.Empty;
        }

        /// <summary>
        /// Reads the count and the unit from the parameters and hands them to the string overload,
        /// which may rewrite either date through the ref arguments.
        /// </summary>
        internal static void ApplyDuration(Dictionary<string, object> parameters, ref string startDate, ref string endDate, string dateFormat)
        {
            string duration = GetString(parameters, aeCore.AeStrings[124]);
            string durationUnit = GetString(parameters, aeCore.AeStrings[125]);
            ApplyDuration(duration, durationUnit, ref startDate, ref endDate, dateFormat);
        }

        /// <summary>
        /// Fills in whichever of startDate and endDate is empty, using a whole-number count of a
        /// unit. Any exception, including a null date or an impossible date, is swallowed and
        /// leaves both values as they were.
        /// </summary>
        internal static void ApplyDuration(string duration, string durationUnit, ref string startDate, ref string endDate, string dateFormat)
        {
            // An empty format falls back to the shared default, so that positions and output use
            // the same layout.
            if (string.IsNullOrEmpty(dateFormat))
                dateFormat = aeCore.AeDateFormat;
            try
            {
                // Works only when the format contains all three required entries, each non-empty
                // date is exactly as long as the format, and at least one date is empty, so an
                // already complete range is never touched.
                if (dateFormat.Contains(aeCore.AeStrings[121]) && dateFormat.Contains(aeCore.AeStrings[122]) && dateFormat.Contains(aeCore.AeStrings[123])
                    && (startDate.Length == 0 || dateFormat.Length == startDate.Length) && (endDate.Length == 0 || dateFormat.Length == endDate.Length) && (startDate.Length == 0 || endDate.Length == 0))
                {
                    int i;
                    int year;
                    int month;
                    int day;
                    DateTime dt;
                    // Positions of the year, month and day fields inside the format; the fields
                    // are then cut out of the date strings at these fixed offsets, 4 characters
                    // for the year and 2 for the others.
                    var yearIndex = dateFormat.IndexOf(aeCore.AeStrings[409]);
                    var monthIndex = dateFormat.IndexOf(aeCore.AeStrings[410]);
                    var dayIndex = dateFormat.IndexOf(aeCore.AeStrings[411]);
                    // A count that is not an integer leaves both dates unchanged.
                    if (!Int32.TryParse(duration, out i))
                        return;

                    if (!(string.IsNullOrEmpty(startDate)))
                    {
                        // A field that fails to parse stays 0, which makes the DateTime
                        // constructor throw, and the catch below turns that into no change.
                        Int32.TryParse(startDate.Substring(yearIndex, 4), out year);
                        Int32.TryParse(startDate.Substring(monthIndex, 2), out month);
                        Int32.TryParse(startDate.Substring(dayIndex, 2), out day);

                        // Counts are inclusive of the start day. For days, a start on the 10th
                        // with 3 gives the 12th. Weeks end 7*n - 1 days later. Months and years
                        // end the day before the same date n units on. An unrecognised unit
                        // changes nothing.
                        dt = new DateTime(year, month, day);
                        if (durationUnit == aeCore.AeStrings[126])
                            endDate = dt.AddDays(i - 1).ToString(dateFormat);
                        else if (durationUnit == aeCore.AeStrings[127])
                            endDate = dt.AddDays((i * 7) - 1).ToString(dateFormat);
                        else if (durationUnit == aeCore.AeStrings[128])
                            endDate = dt.AddMonths(i).AddDays(-1).ToString(dateFormat);
                        else if (durationUnit == aeCore.AeStrings[129])
                        {
                            // The quarter unit works by calendar quarter, not by adding 3 months
                            // per count. The start's quarter counts as the first, and the end is
                            // the last day of the nth quarter whatever the start day is.
                            var y = dt.Year;
                            var m = dt.Month;
                            int q = 0;
                            if (m < 4)
                                q = 1;
                            else if (m < 7)
                                q = 2;
                            else if (m < 10)
                                q = 3;
                            else
                                q = 4;
                            // Each further count moves one quarter on and wraps from 4 to 1 with a
                            // new year. A start in May (q=2) with a count of 3 ends on the 31st of
                            // December; counts of 0 or 1 end the start's own quarter.
                            for (var c = 2; c <= i; c++)
                            {
                                q++;
                                if (q > 4)
                                {
                                    q = 1;
                                    y = y + 1;
                                }
                            }
                            if (q == 1)
                                endDate = new DateTime(y, 3, 31).ToString(dateFormat);
                            else if (q == 2)
                                endDate = new DateTime(y, 6, 30).ToString(dateFormat);
                            else if (q == 3)
                                endDate = new DateTime(y, 9, 30).ToString(dateFormat);
                            else
                                endDate = new DateTime(y, 12, 31).ToString(dateFormat);
                        }
                        else if (durationUnit == aeCore.AeStrings[130])
                            endDate = dt.AddYears(i).AddDays(-1).ToString(dateFormat);
                    }
                    else if (!(string.IsNullOrEmpty(endDate)))
                    {
                        // Only the end is known, so the same rules run backwards to find the
                        // start.
                        Int32.TryParse(endDate.Substring(yearIndex, 4), out year);
                        Int32.TryParse(endDate.Substring(monthIndex, 2), out month);
                        Int32.TryParse(endDate.Substring(dayIndex, 2), out day);

                        // Backward steps mirror the forward ones. For months, a day is added
                        // before subtracting, so an end on the 31st of a month with a count of 1
                        // gives the 1st of that same month.
                        dt = new DateTime(year, month, day);
                        if (durationUnit == aeCore.AeStrings[126])
                            startDate = dt.AddDays(-(i - 1)).ToString(dateFormat);
                        else if (durationUnit == aeCore.AeStrings[127])
                            startDate = dt.AddDays(-(i * 7) + 1).ToString(dateFormat);
                        else if (durationUnit == aeCore.AeStrings[128])
                            startDate = dt.AddDays(1).AddMonths(-i).ToString(dateFormat);
                        else if (durationUnit == aeCore.AeStrings[129])
                        {
                            // Walks back count - 1 quarters from the end's quarter, wrapping from
                            // 1 to 4 into the prior year, and returns that quarter's first day.
                            var y = dt.Year;
                            var m = dt.Month;
                            int q = 0;
                            if (m < 4)
                                q = 1;
                            else if (m < 7)
                                q = 2;
                            else if (m < 10)
                                q = 3;
                            else
                                q = 4;
                            for (var c = 2; c <= i; c++)
                            {
                                q--;
                                if (q < 1)
                                {
                                    q = 4;
                                    y = y - 1;
                                }
                            }
                            if (q == 1)
                                startDate = new DateTime(y, 1, 1).ToString(dateFormat);
                            else if (q == 2)
                                startDate = new DateTime(y, 4, 1).ToString(dateFormat);
                            else if (q == 3)
                                startDate = new DateTime(y, 7, 1).ToString(dateFormat);
                            else
                                startDate = new DateTime(y, 10, 1).ToString(dateFormat);
                        }
                        else if (durationUnit == aeCore.AeStrings[130])
                            startDate = dt.AddDays(1).AddYears(-i).ToString(dateFormat);
                    }
                }
            }
            catch { }
        }


        /// <summary>
        /// Variant that always uses the shared default format. It can first move both dates back a
        /// year, and then it always recomputes the end from the start, or the start from the end,
        /// even when both are already set.
        /// </summary>
        internal static void ApplyDuration(ref string startDate, ref string endDate, bool previousYear, string duration, string durationUnit)
        {
            string dateFormat = aeCore.AeDateFormat;
            var yearIndex = dateFormat.IndexOf(aeCore.AeStrings[409]);
            var monthIndex = dateFormat.IndexOf(aeCore.AeStrings[410]);
            var dayIndex = dateFormat.IndexOf(aeCore.AeStrings[411]);
            try
            {
                // Unlike the other overload, the format's contents are not checked and a complete
                // range is allowed through; errors inside are still swallowed by the catch.
                if ((startDate.Length == 0 || dateFormat.Length == startDate.Length) && (endDate.Length == 0 || dateFormat.Length == endDate.Length))
                {
                    int t = 0;
                    int j = 0;
                    int year;
                    int month;
                    DateTime dt;
                    // With previousYear, each non-empty date is moved back one year and rewritten
                    // in the default format; a 29 February becomes 28 February.
                    if (!(string.IsNullOrEmpty(startDate)))
                    {
                        Int32.TryParse(startDate.Substring(yearIndex, 4), out t);
                        Int32.TryParse(startDate.Substring(monthIndex, 2), out j);
                        Int32.TryParse(startDate.Substring(dayIndex, 2), out year);
                        dt = new DateTime(t, j, year);
                        if (previousYear)
                        {
                            dt = dt.AddYears(-1);
                            startDate = dt.ToString(dateFormat);
                        }
                    }
                    if (!(string.IsNullOrEmpty(endDate)))
                    {
                        Int32.TryParse(endDate.Substring(yearIndex, 4), out t);
                        Int32.TryParse(endDate.Substring(monthIndex, 2), out j);
                        Int32.TryParse(endDate.Substring(dayIndex, 2), out month);
                        dt = new DateTime(t, j, month);
                        if (previousYear)
                        {
                            dt = dt.AddYears(-1);
                            endDate = dt.ToString(dateFormat);
                        }
                    }

                    // The year shift has already been written to the ref arguments, so a
                    // non-numeric duration returns here with the shifted dates kept.
                    var count = 0;
                    if (!Int32.TryParse(duration, out count))
                        return;
                    // A start date wins, so the end date is overwritten from the possibly shifted
                    // start, using the same inclusive unit rules as the string overload.
                    if (!(string.IsNullOrEmpty(startDate)))
                    {
                        Int32.TryParse(startDate.Substring(yearIndex, 4), out t);
                        Int32.TryParse(startDate.Substring(monthIndex, 2), out j);
                        Int32.TryParse(startDate.Substring(dayIndex, 2), out year);
                        dt = new DateTime(t, j, year);
                        if (durationUnit == aeCore.AeStrings[126])
                            endDate = dt.AddDays(count - 1).ToString(dateFormat);
                        else if (durationUnit == aeCore.AeStrings[127])
                            endDate = dt.AddDays((count * 7) - 1).ToString(dateFormat);
                        else if (durationUnit == aeCore.AeStrings[128])
                            endDate = dt.AddMonths(count).AddDays(-1).ToString(dateFormat);
                        else if (durationUnit == aeCore.AeStrings[129])
                        {
                            var vy = dt.Year;
                            var vm = dt.Month;
                            int q = 0;
                            if (vm < 4)
                                q = 1;
                            else if (vm < 7)
                                q = 2;
                            else if (vm < 10)
                                q = 3;
                            else
                                q = 4;
                            for (var c = 2; c <= count; c++)
                            {
                                q++;
                                if (q > 4)
                                {
                                    q = 1;
                                    vy = vy + 1;
                                }
                            }
                            if (q == 1)
                                endDate = new DateTime(vy, 3, 31).ToString(dateFormat);
                            else if (q == 2)
                                endDate = new DateTime(vy, 6, 30).ToString(dateFormat);
                            else if (q == 3)
                                endDate = new DateTime(vy, 9, 30).ToString(dateFormat);
                            else
                                endDate = new DateTime(vy, 12, 31).ToString(dateFormat);
                        }
                        else if (durationUnit == aeCore.AeStrings[130])
                            endDate = dt.AddYears(count).AddDays(-1).ToString(dateFormat);
                    }
                    else if (!(string.IsNullOrEmpty(endDate)))
                    {
                        // Without a start, the start is derived backwards from the end, with the
                        // same rules as the string overload.
                        Int32.TryParse(endDate.Substring(yearIndex, 4), out t);
                        Int32.TryParse(endDate.Substring(monthIndex, 2), out j);
                        Int32.TryParse(endDate.Substring(dayIndex, 2), out year);
                        dt = new DateTime(t, j, year);
                        if (durationUnit == aeCore.AeStrings[126])
                            startDate = dt.AddDays(-(count - 1)).ToString(dateFormat);
                        else if (durationUnit == aeCore.AeStrings[127])
                            startDate = dt.AddDays(-(count * 7) + 1).ToString(dateFormat);
                        else if (durationUnit == aeCore.AeStrings[128])
                            startDate = dt.AddDays(1).AddMonths(-count).ToString(dateFormat);
                        else if (durationUnit == aeCore.AeStrings[129])
                        {
                            var y = dt.Year;
                            var m = dt.Month;
                            int q = 0;
                            if (m < 4)
                                q = 1;
                            else if (m < 7)
                                q = 2;
                            else if (m < 10)
                                q = 3;
                            else
                                q = 4;
                            for (var c = 2; c <= count; c++)
                            {
                                q--;
                                if (q < 1)
                                {
                                    q = 4;
                                    y = y - 1;
                                }
                            }
                            if (q == 1)
                                startDate = new DateTime(y, 1, 1).ToString(dateFormat);
                            else if (q == 2)
                                startDate = new DateTime(y, 4, 1).ToString(dateFormat);
                            else if (q == 3)
                                startDate = new DateTime(y, 7, 1).ToString(dateFormat);
                            else
                                startDate = new DateTime(y, 10, 1).ToString(dateFormat);
                        }
                        else if (durationUnit == aeCore.AeStrings[130])
                            startDate = dt.AddDays(1).AddYears(-count).ToString(dateFormat);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds a fresh dictionary from arguments that carry the prefix entry; all other
        /// arguments are ignored.
        /// </summary>
        internal static Dictionary<string, object> ParseArguments(List<string> arguments)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            foreach (string p in arguments)
            {
                if (p.StartsWith(aeCore.AeStrings[230]))
                {
                    var s = p.Substring(aeCore.AeStrings[230].Length);
                    // Splits at the first separator, so later separators stay in the value. An
                    // argument that has the prefix but no separator makes Substring throw, and
                    // this method does not catch that.
                    var key = s.Substring(0, s.IndexOf(aeCore.AeStrings[412]));
                    var value = s.Substring(s.IndexOf(aeCore.AeStrings[412]) + 1);
                    // Repeated keys collect their values in order: the second occurrence turns the
                    // string into a two-item list, and later ones append.
                    if (parameters.ContainsKey(key))
                    {
                        var o = parameters[key];
                        if (o.GetType() == typeof(string))
                        {
                            List<string> selections = new List<string>();
                            selections.Add((string)o);
                            selections.Add(value);
                            parameters.Remove(key);
                            parameters.Add(key, selections);
                        }
                        else if (o.GetType() == typeof(List<string>))
                        {
                            // A new list is built and stored in place of the old one, so a list a
                            // caller got from an earlier lookup is not changed.
                            List<string> selections = new List<string>((List<string>)o);
                            selections.Add(value);
                            parameters.Remove(key);
                            parameters.Add(key, selections);
                        }
                    }
                    else
                        parameters.Add(key, value);
                }
            }
            return parameters;
        }

        /// <summary>
        /// Keeps only keys that start with the marker and removes all others in place. A null
        /// dictionary is left alone.
        /// </summary>
        internal static void RemoveNonUserParameters(Dictionary<string, object> parameters)
        {
            if (parameters != null)
            {
                // Keys are collected first and removed afterwards, because removing from a
                // Dictionary while enumerating its Keys throws InvalidOperationException.
                List<string> keysToRemove = new List<string>();
                foreach (var p in parameters.Keys)
                {
                    if (!(p.StartsWith(aeCore.AeMarker)))
                        keysToRemove.Add(p);
                }
                foreach (var p in keysToRemove)
                {
                    parameters.Remove(p);
                }
            }
        }

        /// <summary>
        /// Text wrapped in square brackets is treated as a reference to a marker-prefixed
        /// parameter. Any other text, or a reference with no match, comes back unchanged, brackets
        /// included.
        /// </summary>
        internal static string ResolveParameter(Dictionary<string, object> parameters, string p)
        {
            if (!string.IsNullOrEmpty(p))
            {
                if (p.StartsWith(char.ToString('[')) && p.EndsWith(char.ToString(']')))
                {
                    foreach (var k in parameters.Keys)
                    {
                        if (!string.IsNullOrEmpty(k))
                        {
                            if (k.StartsWith(aeCore.AeMarker, StringComparison.Ordinal))
                            {
                                // The lookup drops the key's first character and wraps the rest in
                                // brackets, so the text inside the brackets must equal the key
                                // minus that character.
                                var lookup = "[" + k.Substring(1) + "]";
                                if (p == lookup)
                                {
                                    var o = parameters[k];
                                    // A list yields its first selection, or null if it is empty;
                                    // other values use ToString. A null value stored under the key
                                    // would throw at GetType.
                                    if (o.GetType() == typeof(List<string>))
                                    {
                                        List<string> selections = (List<string>)o;
                                        if (selections.Count > 0)
                                            return selections[0];
                                        return null;
                                    }
                                    else if (o.GetType() == typeof(string))
                                    {
                                        return (string)o;
                                    }
                                    else
                                    {
                                        return o.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return p;
        }

        /// <summary>
        /// Same parsing and merging as ParseArguments, but into an existing dictionary, so values
        /// already present gain the new ones after them.
        /// </summary>
        internal static void AddArguments(Dictionary<string, object> parameters, List<string> arguments)
        {
            foreach (string p in arguments)
            {
                if (p.StartsWith(aeCore.AeStrings[230]))
                {
                    var s = p.Substring(aeCore.AeStrings[230].Length);
                    var key = s.Substring(0, s.IndexOf(aeCore.AeStrings[412]));
                    var value = s.Substring(s.IndexOf(aeCore.AeStrings[412]) + 1);
                    if (parameters.ContainsKey(key))
                    {
                        var o = parameters[key];
                        // An existing value that is neither a string nor a list of strings is left
                        // as it is, and the new value is dropped.
                        if (o.GetType() == typeof(string))
                        {
                            List<string> selections = new List<string>();
                            selections.Add((string)o);
                            selections.Add(value);
                            parameters.Remove(key);
                            parameters.Add(key, selections);
                        }
                        else if (o.GetType() == typeof(List<string>))
                        {
                            List<string> selections = new List<string>((List<string>)o);
                            selections.Add(value);
                            parameters.Remove(key);
                            parameters.Add(key, selections);
                        }
                    }
                    else
                        parameters.Add(key, value);
                }
            }
        }
    }
}
