/*
 * Works out the start and end of a date range from settings read through GetString. Each resolver
 * tries an explicit value first, then a named period counted from today, then a reference. A
 * reference is used as it is, or passed through ResolveReferenceAsync when it contains '!'.
 * GetEndDateTextAsync returns the end as formatted text, while GetStartDateAsync and
 * GetEndDateAsync return nullable DateTime values parsed exactly with the invariant culture. The
 * two CompleteDateRange overloads then fill in whichever side is missing from a length and a unit,
 * so they belong after the resolvers.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace PririTia
{
    public partial class aeQuery
    {
        /// <summary>
        /// Returns the end of the range as text rather than a DateTime, and returns null only when
        /// cancellation was already requested on entry.
        /// </summary>
        internal async Task<string> GetEndDateTextAsync(string dateFormat, CancellationTokenSource cts)
        {
            // Cancellation is checked only here, before any setting is read; after this point only
            // the token passed to ResolveReferenceAsync can observe it.
            if (cts.IsCancellationRequested) return null;
            string endDate = GetString(aeCore.AeStrings[117]);
            string endPeriod = GetString(aeCore.AeStrings[118]);
            // The reference setting is the only one read with the date format, and the key at
            // index 120 is tried when the first one comes back null or empty.
            string endReference = GetString(aeCore.AeStrings[119], dateFormat);
            if (string.IsNullOrEmpty(endReference))
                endReference = GetString(aeCore.AeStrings[120], dateFormat);

            // Precedence is explicit value, then period, then reference: a non-empty earlier
            // setting wins even if a later one is also set.
            if (!string.IsNullOrEmpty(endDate))
            {
                // The explicit end text is returned as read; unlike GetEndDateAsync, nothing
                // checks that it matches dateFormat.
                return endDate;
            }
            else if (!string.IsNullOrEmpty(endPeriod))
            {
                // Every period rule pairs with the start rule under the same key in
                // GetStartDateAsync, so both ends describe one span.
                var today = DateTime.Today;
                if (endPeriod.Equals(aeCore.AeStrings[103], StringComparison.Ordinal)) return today.ToString(dateFormat);
                if (endPeriod.Equals(aeCore.AeStrings[104], StringComparison.Ordinal)) return today.AddDays(-1).ToString(dateFormat);
                // Returns the Saturday on or after today: on a Wednesday (3) the offset is 6 - 3 =
                // 3; on a Saturday it is 0, so today is returned.
                if (endPeriod.Equals(aeCore.AeStrings[105], StringComparison.Ordinal)) { int offset = (int)DayOfWeek.Saturday - (int)today.DayOfWeek; if (offset < 0) offset += 7; return today.AddDays(offset).ToString(dateFormat); }
                // Returns the Sunday on or after today: on a Wednesday the offset -3 becomes 4; on
                // a Sunday it stays 0.
                if (endPeriod.Equals(aeCore.AeStrings[106], StringComparison.Ordinal)) { int offset = (int)DayOfWeek.Sunday - (int)today.DayOfWeek; if (offset < 0) offset += 7; return today.AddDays(offset).ToString(dateFormat); }
                // Last day of the current month: the first of the month, one month on, one day
                // back. This avoids handling month lengths directly.
                if (endPeriod.StartsWith(aeCore.AeStrings[107], StringComparison.Ordinal)) { return new DateTime(today.Year, today.Month, 1).AddMonths(1).AddDays(-1).ToString(dateFormat); }
                // Last day of the calendar quarter holding today. The month thresholds 4, 7 and 10
                // split the year into three-month blocks.
                if (endPeriod.StartsWith(aeCore.AeStrings[108], StringComparison.Ordinal))
                {
                    int month = today.Month;
                    if (month < 4) return new DateTime(today.Year, 3, 31).ToString(dateFormat);
                    if (month < 7) return new DateTime(today.Year, 6, 30).ToString(dateFormat);
                    if (month < 10) return new DateTime(today.Year, 9, 30).ToString(dateFormat);
                    return new DateTime(today.Year, 12, 31).ToString(dateFormat);
                }
                // Last day of the current year.
                if (endPeriod.StartsWith(aeCore.AeStrings[109], StringComparison.Ordinal)) return new DateTime(today.Year, 12, 31).ToString(dateFormat);
                // Saturday just before the Sunday-started current week: on a Wednesday (3) it
                // steps back 4 days, on a Sunday back 1, on a Saturday back 7.
                if (endPeriod.Equals(aeCore.AeStrings[110], StringComparison.Ordinal)) { int offset = (int)today.DayOfWeek - (int)DayOfWeek.Sunday; offset += 1; return today.AddDays(-offset).ToString(dateFormat); }
                // The most recent Sunday strictly before today: on a Wednesday back 3, and on a
                // Sunday back a full 7 rather than 0.
                if (endPeriod.Equals(aeCore.AeStrings[111], StringComparison.Ordinal)) { int offset = (int)today.DayOfWeek - (int)DayOfWeek.Sunday; if (offset == 0) offset = 7; return today.AddDays(-offset).ToString(dateFormat); }
                // Day before the first of this month, which is the last day of the previous month.
                if (endPeriod.Equals(aeCore.AeStrings[112], StringComparison.Ordinal)) { return new DateTime(today.Year, today.Month, 1).AddDays(-1).ToString(dateFormat); }
                // End of the previous quarter. In January to March this rolls back to 31 December
                // of the previous year.
                if (endPeriod.StartsWith(aeCore.AeStrings[113], StringComparison.Ordinal))
                {
                    int month = today.Month;
                    if (month < 4) return new DateTime(today.Year - 1, 12, 31).ToString(dateFormat);
                    if (month < 7) return new DateTime(today.Year, 3, 31).ToString(dateFormat);
                    if (month < 10) return new DateTime(today.Year, 6, 30).ToString(dateFormat);
                    return new DateTime(today.Year, 9, 30).ToString(dateFormat);
                }
                // If endPeriod is set but matches no rule, control leaves this branch and falls
                // through to the default at the end.
                if (endPeriod.StartsWith(aeCore.AeStrings[114], StringComparison.Ordinal)) return new DateTime(today.Year - 1, 12, 31).ToString(dateFormat);
            }
            else if (!string.IsNullOrEmpty(endReference))
            {
                // A '!' marks a reference that must be resolved; the resolved text is returned
                // without checking it against dateFormat.
                if (endReference.Contains('!'))
                {
                    return await ResolveReferenceAsync(endReference, aeCore.AeStrings[115], cts);
                }
                return endReference;
            }
            // Default text used when no setting applied or a period was not recognised.
            return aeCore.AeStrings[116];
        }
        /// <summary>
        /// Fills the empty side of a string date range from a length and unit. It changes a ref
        /// only after the new value is fully computed, so any failure leaves both ends as they
        /// were.
        /// </summary>
        internal void CompleteDateRange(ref string startDate, ref string endDate, string dateFormat)
        {
            // Any exception is swallowed. This covers a null format or date, an unparsable field
            // giving new DateTime(0, 0, 0), and arithmetic past DateTime's range.
            try
            {
                // Runs only when the format contains all three required substrings, each non-empty
                // date has exactly the format's length, and at least one date is empty. If both
                // are empty, neither branch below runs.
                if (dateFormat.Contains(aeCore.AeStrings[121]) && dateFormat.Contains(aeCore.AeStrings[122]) && dateFormat.Contains(aeCore.AeStrings[123]) && (startDate.Length == 0 || dateFormat.Length == startDate.Length) && (endDate.Length == 0 || dateFormat.Length == endDate.Length) && (startDate.Length == 0 || endDate.Length == 0))
                {
                    // Length and unit come from settings rather than parameters; a length that is
                    // not an integer leaves both dates unchanged.
                    string lengthText = GetString(aeCore.AeStrings[124]);
                    string lengthUnit = GetString(aeCore.AeStrings[125]);
                    int parsedYear = 0;
                    int parsedMonth = 0;
                    int parsedDay = 0;

                    // Field positions are taken from the first 'y', 'M' and 'd' in the format,
                    // which assumes fixed-width fields. For "yyyy-MM-dd" they are 0, 5 and 8.
                    int yearIndex = dateFormat.IndexOf('y');
                    int monthIndex = dateFormat.IndexOf('M');
                    int dayIndex = dateFormat.IndexOf('d');

                    if (int.TryParse(lengthText, out int length))
                    {
                        if (!string.IsNullOrEmpty(startDate))
                        {
                            // Reads a 4-digit year and 2-digit month and day at those positions. A
                            // failed TryParse leaves 0, which makes the constructor below throw.
                            int.TryParse(startDate.AsSpan(yearIndex, 4), out parsedYear); int.TryParse(startDate.AsSpan(monthIndex, 2), out parsedMonth); int.TryParse(startDate.AsSpan(dayIndex, 2), out parsedDay);
                            DateTime start = new DateTime(parsedYear, parsedMonth, parsedDay);
                            // Range ends are inclusive: a length of 1 day gives end == start, and
                            // 2 weeks gives start + 13 days.
                            if (lengthUnit == aeCore.AeStrings[126]) endDate = start.AddDays(length - 1).ToString(dateFormat); // Day
                            else if (lengthUnit == aeCore.AeStrings[127]) endDate = start.AddDays(length * 7 - 1).ToString(dateFormat); // Week
                            else if (lengthUnit == aeCore.AeStrings[128]) endDate = start.AddMonths(length).AddDays(-1).ToString(dateFormat); // Month
                            else if (lengthUnit == aeCore.AeStrings[129]) // Quarter
                            {
                                // Quarter length ignores the start's day: the end is always the
                                // last day of a quarter, counting the start's own quarter as the
                                // first.
                                int year = start.Year;
                                int month = start.Month;
                                int quarter = 0;
                                if (month < 4) quarter = 1; else if (month < 7) quarter = 2; else if (month < 10) quarter = 3; else quarter = 4;
                                // Advances length - 1 quarters, wrapping from 4 to 1 and bumping
                                // the year. Starting in May (Q2) with length 3 reaches Q4, ending
                                // 31 December. A length of 1 or less leaves the start's quarter.
                                for (int i = 2; i <= length; i++)
                                {
                                    quarter++; if (quarter > 4) { quarter = 1; year++; }
                                }
                                if (quarter == 1) endDate = new DateTime(year, 3, 31).ToString(dateFormat); else if (quarter == 2) endDate = new DateTime(year, 6, 30).ToString(dateFormat); else if (quarter == 3) endDate = new DateTime(year, 9, 30).ToString(dateFormat); else endDate = new DateTime(year, 12, 31).ToString(dateFormat);
                            }
                            else if (lengthUnit == aeCore.AeStrings[130]) endDate = start.AddYears(length).AddDays(-1).ToString(dateFormat); // Year
                        }
                        else if (!string.IsNullOrEmpty(endDate))
                        {
                            // Same fixed-position parse as above, applied to the end date.
                            int.TryParse(endDate.AsSpan(yearIndex, 4), out parsedYear); int.TryParse(endDate.AsSpan(monthIndex, 2), out parsedMonth); int.TryParse(endDate.AsSpan(dayIndex, 2), out parsedDay);
                            DateTime end = new DateTime(parsedYear, parsedMonth, parsedDay);
                            // Mirror of the forward day rule: end minus (length - 1) days, so
                            // length 1 gives start == end.
                            if (lengthUnit.Equals(aeCore.AeStrings[126], StringComparison.InvariantCultureIgnoreCase)) startDate = end.AddDays(-(length - 1)).ToString(dateFormat);
                            else if (lengthUnit.Equals(aeCore.AeStrings[127], StringComparison.InvariantCultureIgnoreCase)) startDate = end.AddDays(-(length * 7) + 1).ToString(dateFormat);
                            else if (lengthUnit.Equals(aeCore.AeStrings[128], StringComparison.InvariantCultureIgnoreCase)) startDate = end.AddDays(1).AddMonths(-length).ToString(dateFormat);
                            else if (lengthUnit.Equals(aeCore.AeStrings[129], StringComparison.InvariantCultureIgnoreCase)) // Quarter
                            {
                                // Backward quarter count: the end's quarter is the last of length
                                // quarters, and the start is the first day of the earliest one.
                                int year = end.Year;
                                int month = end.Month;
                                int quarter = 0;
                                if (month < 4) quarter = 1; else if (month < 7) quarter = 2; else if (month < 10) quarter = 3; else quarter = 4;

                                // Steps back length - 1 quarters, wrapping 1 to 4 and decrementing
                                // the year. An end in February (Q1) with length 2 gives 1 October
                                // of the previous year.
                                for (int i = 2; i <= length; i++)
                                {
                                    quarter--; if (quarter < 1) { quarter = 4; year--; }
                                }
                                if (quarter == 1) startDate = new DateTime(year, 1, 1).ToString(dateFormat); else if (quarter == 2) startDate = new DateTime(year, 4, 1).ToString(dateFormat); else if (quarter == 3) startDate = new DateTime(year, 7, 1).ToString(dateFormat); else startDate = new DateTime(year, 10, 1).ToString(dateFormat);
                            }
                            else if (lengthUnit.Equals(aeCore.AeStrings[130], StringComparison.InvariantCultureIgnoreCase)) startDate = end.AddDays(1).AddYears(-length).ToString(dateFormat);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns null on cancellation at entry, on an unrecognised period, on text not matching
        /// dateFormat exactly, or when no setting is present.
        /// </summary>
        internal async Task<DateTime?> GetStartDateAsync(string dateFormat, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return null;
            string startDate = GetString(aeCore.AeStrings[99]);
            string startPeriod = GetString(aeCore.AeStrings[100]);
            string startReference = GetString(aeCore.AeStrings[101], dateFormat);
            if (string.IsNullOrEmpty(startReference))
                startReference = GetString(aeCore.AeStrings[102], dateFormat);

            // Same precedence as the end resolvers: explicit value, then period, then reference.
            if (!string.IsNullOrEmpty(startDate))
            {
                // Parsing is exact and culture-invariant, so the text must match dateFormat
                // character for character.
                return DateTime.TryParseExact(startDate, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed) ? parsed : null;
            }
            else if (!string.IsNullOrEmpty(startPeriod))
            {
                var today = DateTime.Today;
                if (startPeriod.Equals(aeCore.AeStrings[103], StringComparison.Ordinal)) return today;
                if (startPeriod.Equals(aeCore.AeStrings[104], StringComparison.Ordinal)) return today.AddDays(-1);
                // Sunday on or before today: offset is 0 - dayOfWeek, never positive, and 0 on a
                // Sunday. This pairs with the Saturday end rule.
                if (startPeriod.Equals(aeCore.AeStrings[105], StringComparison.Ordinal)) { int offset = (int)DayOfWeek.Sunday - (int)today.DayOfWeek; return today.AddDays(offset); }
                // Monday on or before today: on a Sunday the offset +1 becomes -6, so the week
                // runs Monday to Sunday.
                if (startPeriod.Equals(aeCore.AeStrings[106], StringComparison.Ordinal)) { int offset = (int)DayOfWeek.Monday - (int)today.DayOfWeek; if (offset > 0) offset -= 7; return today.AddDays(offset); }
                // First day of the current month, reached by stepping back Day - 1 days.
                if (startPeriod.StartsWith(aeCore.AeStrings[107], StringComparison.Ordinal)) { int offset = 1 - today.Day; return today.AddDays(offset); }
                // First day of the quarter containing today.
                if (startPeriod.StartsWith(aeCore.AeStrings[108], StringComparison.Ordinal))
                {
                    int month = today.Month;
                    if (month < 4) return new DateTime(today.Year, 1, 1);
                    if (month < 7) return new DateTime(today.Year, 4, 1);
                    if (month < 10) return new DateTime(today.Year, 7, 1);
                    return new DateTime(today.Year, 10, 1);
                }
                if (startPeriod.StartsWith(aeCore.AeStrings[109], StringComparison.Ordinal)) return new DateTime(today.Year, 1, 1);
                // Sunday on or before today, moved back one week: the start of the previous
                // Sunday-to-Saturday week.
                if (startPeriod.Equals(aeCore.AeStrings[110], StringComparison.Ordinal)) { int offset = (int)DayOfWeek.Sunday - (int)today.DayOfWeek; return today.AddDays(offset - 7); }
                // Monday of the current Monday-started week minus 7 days, which pairs with the end
                // rule giving the most recent Sunday before today.
                if (startPeriod.Equals(aeCore.AeStrings[111], StringComparison.Ordinal)) { int offset = (int)DayOfWeek.Monday - (int)today.DayOfWeek; if (offset > 0) offset -= 7; return today.AddDays(offset - 7); }
                // First of this month moved back one month, which is the first of the previous
                // month.
                if (startPeriod.Equals(aeCore.AeStrings[112], StringComparison.Ordinal)) { int offset = 1 - today.Day; return today.AddDays(offset).AddMonths(-1); }
                // Start of the previous quarter. In January to March this gives 1 October of the
                // previous year.
                if (startPeriod.StartsWith(aeCore.AeStrings[113], StringComparison.Ordinal))
                {
                    int month = today.Month;
                    if (month < 4) return new DateTime(today.Year - 1, 10, 1);
                    if (month < 7) return new DateTime(today.Year, 1, 1);
                    if (month < 10) return new DateTime(today.Year, 4, 1);
                    return new DateTime(today.Year, 7, 1);
                }
                // First day of the previous year.
                if (startPeriod.StartsWith(aeCore.AeStrings[114], StringComparison.Ordinal)) return new DateTime(today.Year - 1, 1, 1);
            }
            else if (!string.IsNullOrEmpty(startReference))
            {
                // A '!' reference is resolved first, and the resolved text must still match
                // dateFormat exactly or null is returned.
                if (startReference.Contains('!'))
                {
                    string resolved = await ResolveReferenceAsync(startReference, aeCore.AeStrings[115], cts);
                    return DateTime.TryParseExact(resolved, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime resolvedDate) ? resolvedDate : null;
                }
                return DateTime.TryParseExact(startReference, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime referenceDate) ? referenceDate : null;
            }
            return null;
        }
        /// <summary>
        /// DateTime counterpart of GetEndDateTextAsync with the same settings and rules. It returns
        /// null where the text version returns its default string, and it parses explicit and
        /// reference text against dateFormat.
        /// </summary>
        internal async Task<DateTime?> GetEndDateAsync(string dateFormat, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return null;
            string endDate = GetString(aeCore.AeStrings[117]);
            string endPeriod = GetString(aeCore.AeStrings[118]);
            string endReference = GetString(aeCore.AeStrings[119], dateFormat);
            if (string.IsNullOrEmpty(endReference))
                endReference = GetString(aeCore.AeStrings[120], dateFormat);

            if (!string.IsNullOrEmpty(endDate))
            {
                // Unlike the text version, explicit end text that does not match dateFormat gives
                // null instead of being passed through.
                return DateTime.TryParseExact(endDate, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed) ? parsed : null;
            }
            else if (!string.IsNullOrEmpty(endPeriod))
            {
                var today = DateTime.Today;
                if (endPeriod.Equals(aeCore.AeStrings[103], StringComparison.Ordinal)) return today;
                if (endPeriod.Equals(aeCore.AeStrings[104], StringComparison.Ordinal)) return today.AddDays(-1);
                if (endPeriod.Equals(aeCore.AeStrings[105], StringComparison.Ordinal)) { int offset = (int)DayOfWeek.Saturday - (int)today.DayOfWeek; if (offset < 0) offset += 7; return today.AddDays(offset); }
                if (endPeriod.Equals(aeCore.AeStrings[106], StringComparison.Ordinal)) { int offset = (int)DayOfWeek.Sunday - (int)today.DayOfWeek; if (offset < 0) offset += 7; return today.AddDays(offset); }
                if (endPeriod.StartsWith(aeCore.AeStrings[107], StringComparison.Ordinal)) { return new DateTime(today.Year, today.Month, 1).AddMonths(1).AddDays(-1); }
                if (endPeriod.StartsWith(aeCore.AeStrings[108], StringComparison.Ordinal))
                {
                    int month = today.Month;
                    if (month < 4) return new DateTime(today.Year, 3, 31);
                    if (month < 7) return new DateTime(today.Year, 6, 30);
                    if (month < 10) return new DateTime(today.Year, 9, 30);
                    return new DateTime(today.Year, 12, 31);
                }
                if (endPeriod.StartsWith(aeCore.AeStrings[109], StringComparison.Ordinal)) return new DateTime(today.Year, 12, 31);
                // Saturday before the current Sunday-started week: day-of-week plus one days back,
                // so on a Wednesday it goes back 4 days.
                if (endPeriod.Equals(aeCore.AeStrings[110], StringComparison.Ordinal)) { int offset = (int)today.DayOfWeek - (int)DayOfWeek.Sunday; offset++; return today.AddDays(-offset); }
                // Most recent Sunday strictly before today; on a Sunday it goes back 7 days.
                if (endPeriod.Equals(aeCore.AeStrings[111], StringComparison.Ordinal)) { int offset = (int)today.DayOfWeek - (int)DayOfWeek.Sunday; if (offset == 0) offset = 7; return today.AddDays(-offset); }
                if (endPeriod.Equals(aeCore.AeStrings[112], StringComparison.Ordinal)) { return new DateTime(today.Year, today.Month, 1).AddDays(-1); }
                if (endPeriod.StartsWith(aeCore.AeStrings[113], StringComparison.Ordinal))
                {
                    int month = today.Month;
                    if (month < 4) return new DateTime(today.Year - 1, 12, 31);
                    if (month < 7) return new DateTime(today.Year, 3, 31);
                    if (month < 10) return new DateTime(today.Year, 6, 30);
                    return new DateTime(today.Year, 9, 30);
                }
                // An unmatched period falls out of this branch to the null return below.
                if (endPeriod.StartsWith(aeCore.AeStrings[114], StringComparison.Ordinal)) return new DateTime(today.Year - 1, 12, 31);
            }
            else if (!string.IsNullOrEmpty(endReference))
            {
                if (endReference.Contains('!'))
                {
                    string resolved = await ResolveReferenceAsync(endReference, aeCore.AeStrings[115], cts);
                    return DateTime.TryParseExact(resolved, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime resolvedDate) ? resolvedDate : null;
                }
                return DateTime.TryParseExact(endReference, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime referenceDate) ? referenceDate : null;
            }
            // No usable setting: the caller receives null, which CompleteDateRange treats as the
            // side to fill.
            return null;
        }
        /// <summary>
        /// DateTime? overload of CompleteDateRange with the same length and unit rules but no
        /// string parsing. null marks the missing side.
        /// </summary>
        internal void CompleteDateRange(ref DateTime? startDate, ref DateTime? endDate, string dateFormat)
        {
            // Exceptions are swallowed here too, such as a null format or a length that pushes a
            // date past DateTime's range; the refs then keep their earlier values.
            try
            {
                // The format still must contain the three required substrings even though no text
                // is parsed. When both dates are null, neither branch below does anything.
                if (dateFormat.Contains(aeCore.AeStrings[121]) && dateFormat.Contains(aeCore.AeStrings[122]) && dateFormat.Contains(aeCore.AeStrings[123]) && (startDate == null || endDate == null))
                {
                    string lengthText = GetString(aeCore.AeStrings[124]);
                    string lengthUnit = GetString(aeCore.AeStrings[125]);
                    if (int.TryParse(lengthText, out int length))
                    {
                        // startDate takes priority: when both are set the outer condition already
                        // fails, so only one branch ever runs.
                        if (startDate is DateTime)
                        {
                            // Inclusive day count, identical to the string overload: length 1
                            // gives end == start.
                            if (lengthUnit == aeCore.AeStrings[126]) endDate = startDate.Value.AddDays(length - 1);
                            else if (lengthUnit == aeCore.AeStrings[127]) endDate = startDate.Value.AddDays(length * 7 - 1);
                            else if (lengthUnit == aeCore.AeStrings[128]) endDate = startDate.Value.AddMonths(length).AddDays(-1);
                            else if (lengthUnit == aeCore.AeStrings[129])
                            {
                                // Forward quarter count, ending on the last day of the quarter
                                // reached after length - 1 steps.
                                int year = startDate.Value.Year;
                                int month = startDate.Value.Month;
                                int quarter = 0;
                                if (month < 4) quarter = 1; else if (month < 7) quarter = 2; else if (month < 10) quarter = 3; else quarter = 4;
                                for (int i = 2; i <= length; i++)
                                {
                                    quarter++; if (quarter > 4) { quarter = 1; year++; }
                                }
                                if (quarter == 1) endDate = new DateTime(year, 3, 31); else if (quarter == 2) endDate = new DateTime(year, 6, 30); else if (quarter == 3) endDate = new DateTime(year, 9, 30); else endDate = new DateTime(year, 12, 31);
                            }
                            else if (lengthUnit == aeCore.AeStrings[130]) endDate = startDate.Value.AddYears(length).AddDays(-1);
                        }
                        else if (endDate is DateTime)
                        {
                            // Backward day rule: end minus (length - 1) days.
                            if (lengthUnit.Equals(aeCore.AeStrings[126], StringComparison.InvariantCultureIgnoreCase)) startDate = endDate.Value.AddDays(-(length - 1));
                            else if (lengthUnit.Equals(aeCore.AeStrings[127], StringComparison.InvariantCultureIgnoreCase)) startDate = endDate.Value.AddDays(-(length * 7) + 1);
                            else if (lengthUnit.Equals(aeCore.AeStrings[128], StringComparison.InvariantCultureIgnoreCase)) startDate = endDate.Value.AddDays(1).AddMonths(-length);
                            else if (lengthUnit.Equals(aeCore.AeStrings[129], StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Backward quarter count, starting on the first day of the quarter
                                // reached after length - 1 steps back.
                                int year = endDate.Value.Year;
                                int month = endDate.Value.Month;
                                int quarter = 0;
                                if (month < 4) quarter = 1; else if (month < 7) quarter = 2; else if (month < 10) quarter = 3; else quarter = 4;

                                for (int i = 2; i <= length; i++)
                                {
                                    quarter--; if (quarter < 1) { quarter = 4; year--; }
                                }
                                if (quarter == 1) startDate = new DateTime(year, 1, 1); else if (quarter == 2) startDate = new DateTime(year, 4, 1); else if (quarter == 3) startDate = new DateTime(year, 7, 1); else startDate = new DateTime(year, 10, 1);
                            }
                            else if (lengthUnit.Equals(aeCore.AeStrings[130], StringComparison.InvariantCultureIgnoreCase)) startDate = endDate.Value.AddDays(1).AddYears(-length);
                        }
                    }
                }
            }
            catch { }
        }
    }
}
