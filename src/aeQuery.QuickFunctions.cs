/*
 * Implements query commands that act on the table stored in Tables under aeCore.AeCurrentTable:
 * filtering, pivoting, sorting, keeping or dropping leading or trailing rows, and writing the
 * table to a text file. Each command first makes sure an entry exists for the current table key,
 * then reads its parameters through GetString, GetStringList, GetInt and IsFlagSet. When
 * useOptions is false, most optional flags keep their defaults. Every transform builds a new
 * aeTable and stores it back under the same key only when no error occurred. Each method returns
 * null on success or a message string otherwise, and the copy loops check cts for cancellation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PririTia
{
    public partial class aeQuery
    {
        /// <summary>
        /// Filters the current table by the rules list; keepMatches is true only when the mode text
        /// equals AeStrings[280], ignoring case.
        /// </summary>
        private async Task<string> RunFilterAsync(string command, bool useOptions, CancellationTokenSource cts)
        {
            // Creates an empty table for a missing key so the indexer reads below cannot throw;
            // later commands then see RowCount 0.
            if (!Tables.ContainsKey(aeCore.AeCurrentTable)) Tables.Add(aeCore.AeCurrentTable, new aeTable(this));

            string mode = GetString(aeCore.AeStrings[279]);
            bool keepMatches = mode.Equals(aeCore.AeStrings[280], StringComparison.OrdinalIgnoreCase);

            // The three filter flags stay false unless useOptions is set, so a plain call filters
            // with only the mode and rules.
            bool skipBlankRows = false;
            if (useOptions) skipBlankRows = IsFlagSet(aeCore.AeStrings[281]);

            bool skipEmptyColumns = false;
            if (useOptions) skipEmptyColumns = IsFlagSet(aeCore.AeStrings[282]);

            bool errorIfEmpty = false;
            if (useOptions) errorIfEmpty = IsFlagSet(aeCore.AeStrings[283]);

            List<string> rules = GetStringList(aeCore.AeStrings[284]);

            aeTable table = Tables[aeCore.AeCurrentTable];

            // With errorIfEmpty set, an empty input table is reported as AeStrings[285] before any
            // filtering is tried.
            if (errorIfEmpty && table.RowCount == 0)
                return aeCore.AeStrings[285];

            // Without errorIfEmpty, an empty table is a silent success and nothing is replaced.
            if (table.RowCount == 0) return null;

            var result = await table.FilterAsync(keepMatches, skipBlankRows, skipEmptyColumns, rules ,cts);
            // Only a result without error text replaces the stored table; otherwise the old table
            // stays and the error text is returned.
            if (string.IsNullOrEmpty(result.AeErrorText)) Tables[aeCore.AeCurrentTable] = result;
            else return result.AeErrorText;

            // The same empty check is repeated on the output, so a filter that removes every row
            // is reported, although the empty result has already been stored.
            if (errorIfEmpty && result.RowCount == 0)
            {
                return aeCore.AeStrings[285];
            }

            return null;
        }

        /// <summary>
        /// Builds a pivot of the current table: group-by columns, a pivot (split) column, a value
        /// column and an aggregation, optionally limited to a date range.
        /// </summary>
        private async Task<string> RunPivotAsync(string command, bool useOptions, CancellationTokenSource cts)
        {
            if (!Tables.ContainsKey(aeCore.AeCurrentTable)) Tables.Add(aeCore.AeCurrentTable, new aeTable(this));

            var table = Tables[aeCore.AeCurrentTable];
            if (table.RowCount == 0) return null;

            // Picks the addressing mode. If parameter AeStrings[250] is present, its flag being
            // set means letters; otherwise names are used only when flag AeStrings[247] is set.
            bool byName = true;
            if (HasParameter(aeCore.AeStrings[250]))
            {
                byName = !IsFlagSet(aeCore.AeStrings[250]);
            }
            else if (!IsFlagSet(aeCore.AeStrings[247]))
            {
                byName = false;
            }
            // columnLetters is a CSV read only under options; in letters mode it takes precedence
            // over the columnNames list.
            string columnLetters = string.Empty;
            if (useOptions) columnLetters = GetCsv(aeCore.AeStrings[251]);
            List<string> columnNames = GetStringList(aeCore.AeStrings[286]);
            bool ignoreCase = false;
            if (useOptions) ignoreCase = IsFlagSet("ignorecase");
            string pivotColumn = GetString(aeCore.AeStrings[287]);
            bool skipBlankSplits = false;
            if (useOptions) skipBlankSplits = IsFlagSet(aeCore.AeStrings[288]);
            bool zeroForBlanks = false;
            if (useOptions) zeroForBlanks = IsFlagSet(aeCore.AeStrings[289]);
            bool limitSize = false;
            if (useOptions) limitSize = IsFlagSet(aeCore.AeStrings[290]);
            string valueColumn = GetString(aeCore.AeStrings[291]);
            string aggregateName = GetString(aeCore.AeStrings[292]);
            aeQuery.Aggregation aggregate = ParseAggregation(aggregateName);
            // The date format is read only under options. AeStrings[294] as its value redirects to
            // a second parameter, and an empty result falls back to aeCore.AeDateFormat.
            string dateFormat = null;
            if (useOptions) dateFormat = GetString(aeCore.AeStrings[293]);
            if (dateFormat == aeCore.AeStrings[294]) dateFormat = GetString(aeCore.AeStrings[295]);
            if (string.IsNullOrEmpty(dateFormat)) dateFormat = aeCore.AeDateFormat;

            List<int> columnIndexes = new();
            // Letter mode with options and a non-empty CSV: each comma-separated letter is
            // converted with AeColumnToIndex.
            if (!byName && !string.IsNullOrEmpty(columnLetters))
            {
                if (useOptions)
                {
                    string[] letters = columnLetters.Split(',');
                    foreach (string letter in letters)
                    {
                        int index = aeCore.AeColumnToIndex(letter);
                        columnIndexes.Add(index);
                    }
                }
            }
            else if (!byName)
            {
                foreach (string letter in columnNames)
                {
                    int index = aeCore.AeColumnToIndex(letter);
                    columnIndexes.Add(index);
                }
            }
            else
            {
                // Name mode: each name is matched exactly and case-sensitively against the table's
                // column names. An unmatched name is added as a header-only column, and its new
                // last index is used, so the table gains columns here.
                foreach (string name in columnNames)
                {
                    int index = -1;
                    for (int count = table.ColumnNames.Count, i = 0; i < count; i++)
                    {
                        if (table.ColumnNames[i] == name)
                        {
                            index = i;
                            break;
                        }
                    }
                    if (index > -1) columnIndexes.Add(index);
                    else
                    {
                        table.addHeaderColumn(name);
                        columnIndexes.Add(table.ColumnNames.Count - 1);
                    }
                }
            }

            int pivotIndex = 0;
            int valueIndex = 0;
            int valueType = 0;

            // In name mode, an unmatched pivot or value column leaves its index at -1, which
            // triggers the error returns below.
            if (byName)
            {
                int index = -1;
                int count = table.ColumnNames.Count;
                for (int i = 0; i < count; i++)
                {
                    if (table.ColumnNames[i] == pivotColumn)
                    {
                        index = i;
                        break;
                    }
                }
                pivotIndex = index;
                int found = -1;
                for (int i = 0; i < count; i++)
                {
                    if (table.ColumnNames[i] == valueColumn)
                    {
                        found = i;
                        break;
                    }
                }
                valueIndex = found;
                valueType = table.GetColumnType(valueIndex);
            }
            else
            {
                // In letter mode, anything after the first space is dropped before conversion, so
                // "B Amount" resolves as "B".
                if (pivotColumn.Contains(' ')) pivotColumn = pivotColumn.Substring(0, pivotColumn.IndexOf(' '));
                pivotIndex = aeCore.AeColumnToIndex(pivotColumn);
                if (valueColumn.Contains(' ')) valueColumn = valueColumn.Substring(0, valueColumn.IndexOf(' '));
                valueIndex = aeCore.AeColumnToIndex(valueColumn);
                valueType = table.GetColumnType(valueIndex);
            }

            if (pivotIndex < 0) return aeCore.AeStrings[296];
            if (valueIndex < 0) return aeCore.AeStrings[297];

            // The date-range path runs only when this flag is set. The range values come from
            // parameters read only under options.
            bool useDateRange = IsFlagSet(aeCore.AeStrings[298]);

            if (useDateRange)
            {
                if (useOptions)
                {
                    string periodName = GetString(aeCore.AeStrings[299]);
                    aeQuery.DateTruncation period = ParseDateTruncation(periodName);

                    bool extraFlag = IsFlagSet(aeCore.AeStrings[300]);
                    string startText = GetString(aeCore.AeStrings[301]);

                    bool relativeToEnd = IsFlagSet(aeCore.AeStrings[302]);
                    bool wholePeriods = IsFlagSet(aeCore.AeStrings[303]);
                    int periodCount = GetInt(aeCore.AeStrings[124]);

                    string unitName = GetString(aeCore.AeStrings[304]);
                    aeQuery.PeriodUnit unit = ParsePeriodUnit(unitName);

                    bool otherFlag = IsFlagSet(aeCore.AeStrings[305]);
                    string endText = GetString(aeCore.AeStrings[306]);

                    string endModeName = GetString(aeCore.AeStrings[307]);
                    aeQuery.RelativeDate endMode = ParseRelativeDate(endModeName);

                    // MaxValue and MinValue act as sentinels. They are replaced only when the
                    // pivot column has type 3 and GetDateRange fills them.
                    DateTime minDate = DateTime.MaxValue;
                    DateTime maxDate = DateTime.MinValue;
                    if (table.GetColumnType(pivotIndex) == 3)
                        table.GetDateRange(pivotIndex, out minDate, out maxDate);

                    // endDate defaults to the latest date in the pivot column. Explicit end text
                    // wins over endMode; text Convert.ToDateTime cannot parse throws
                    // FormatException out of this method.
                    DateTime endDate = maxDate;
                    if (!string.IsNullOrEmpty(endText))
                        endDate = Convert.ToDateTime(endText);
                    else if (endMode != default)
                    {
                        DateTime today = DateTime.Today;
                        if (endMode == aeQuery.RelativeDate.Today)
                        {
                            endDate = today;
                        }
                        else if (endMode == aeQuery.RelativeDate.Yesterday)
                        {
                            endDate = today.AddDays(-1);
                        }
                        else if (endMode == aeQuery.RelativeDate.ThisWeekSunday)
                        {
                            // DayOfWeek runs from Sunday = 0 to Saturday = 6, so the offset is
                            // never negative and lands on the coming Saturday. Example: Wednesday
                            // (3) gives 3 days ahead.
                            int offset = 6 - (int)today.DayOfWeek;
                            if (offset < 0) offset += 7;
                            endDate = today.AddDays(offset);
                        }
                        else if (endMode == aeQuery.RelativeDate.ThisWeekMonday)
                        {
                            // Lands on the coming Sunday, or today if it is Sunday. Example:
                            // Wednesday gives -3 + 7 = 4 days ahead.
                            int offset = 0 - (int)today.DayOfWeek;
                            if (offset < 0) offset += 7;
                            endDate = today.AddDays(offset);
                        }
                        else if (endMode == aeQuery.RelativeDate.ThisMonth)
                        {
                            // First day of next month minus one day gives the last day of this
                            // month, so February in a leap year ends on the 29th.
                            DateTime anchor;
                            anchor = new DateTime(today.Year, today.Month, 1);
                            anchor = anchor.AddMonths(1);
                            endDate = anchor.AddDays(-1);
                        }
                        else if (endMode == aeQuery.RelativeDate.ThisQuarter)
                        {
                            DateTime anchor;
                            // Each branch anchors on the first day of the next quarter and steps
                            // back one day. Example: May gives 1 July minus 1, which is 30 June.
                            if (today.Month >= 1 && today.Month <= 3)
                            {
                                anchor = new DateTime(today.Year, 4, 1);
                                endDate = anchor.AddDays(-1);
                            }
                            else if (today.Month >= 4 && today.Month <= 6)
                            {
                                anchor = new DateTime(today.Year, 7, 1);
                                endDate = anchor.AddDays(-1);
                            }
                            else if (today.Month >= 7 && today.Month <= 9)
                            {
                                anchor = new DateTime(today.Year, 10, 1);
                                endDate = anchor.AddDays(-1);
                            }
                            else if (today.Month >= 10 && today.Month <= 12)
                            {
                                anchor = new DateTime(today.Year + 1, 1, 1);
                                endDate = anchor.AddDays(-1);
                            }
                        }
                        else if (endMode == aeQuery.RelativeDate.ThisYear)
                        {
                            DateTime anchor = new DateTime(today.Year + 1, 1, 1);
                            endDate = anchor.AddDays(-1);
                        }
                        else if (endMode == aeQuery.RelativeDate.LastWeekSunday)
                        {
                            // Always at least one day back, landing on the most recent Saturday
                            // before today. Example: Wednesday gives -4; Sunday gives -1.
                            int offset = -1 - (int)today.DayOfWeek;
                            if (offset > 0) offset -= 7;
                            endDate = today.AddDays(offset);
                        }
                        else if (endMode == aeQuery.RelativeDate.LastWeekMonday)
                        {
                            // Lands on the Sunday before today; on a Sunday the offset 0 becomes
                            // -7, the previous Sunday.
                            int offset = 0 - (int)today.DayOfWeek;
                            if (offset >= 0) offset -= 7;
                            endDate = today.AddDays(offset);
                        }
                        else if (endMode == aeQuery.RelativeDate.LastMonth)
                        {
                            // The day before the first of this month is the last day of the
                            // previous month.
                            DateTime anchor = new DateTime(today.Year, today.Month, 1);
                            endDate = anchor.AddDays(-1);
                        }
                        else if (endMode == aeQuery.RelativeDate.LastQuarter)
                        {
                            DateTime anchor;
                            // The day before the current quarter's first day ends the previous
                            // quarter. Example: February gives 1 January minus 1, which is 31
                            // December of the prior year.
                            if (today.Month >= 1 && today.Month <= 3)
                            {
                                anchor = new DateTime(today.Year, 1, 1);
                                endDate = anchor.AddDays(-1);
                            }
                            else if (today.Month >= 4 && today.Month <= 6)
                            {
                                anchor = new DateTime(today.Year, 4, 1);
                                endDate = anchor.AddDays(-1);
                            }
                            else if (today.Month >= 7 && today.Month <= 9)
                            {
                                anchor = new DateTime(today.Year, 7, 1);
                                endDate = anchor.AddDays(-1);
                            }
                            else if (today.Month >= 10 && today.Month <= 12)
                            {
                                anchor = new DateTime(today.Year, 10, 1);
                                endDate = anchor.AddDays(-1);
                            }
                        }
                        else if (endMode == aeQuery.RelativeDate.LastYear)
                        {
                            DateTime anchor = new DateTime(today.Year, 1, 1);
                            endDate = anchor.AddDays(-1);
                        }
                    }

                    // startDate defaults to the earliest date. Explicit start text wins, then
                    // relativeToEnd, then wholePeriods; otherwise the default stays.
                    DateTime startDate = minDate;
                    if (!string.IsNullOrEmpty(startText))
                        startDate = Convert.ToDateTime(startText);
                    else if (relativeToEnd)
                    {
                        // Counts periodCount units back from endDate, inclusive. Example: Day with
                        // count 7 and end on the 10th starts on the 4th; Month with count 3 ending
                        // 31 March starts 1 January.
                        if (unit == aeQuery.PeriodUnit.Day)
                        {
                            startDate = endDate.AddDays(-1 * periodCount + 1);
                        }
                        else if (unit == aeQuery.PeriodUnit.WeekSunday)
                        {
                            startDate = endDate.AddDays(-7 * periodCount + 1);
                        }
                        else if (unit == aeQuery.PeriodUnit.WeekMonday)
                        {
                            startDate = endDate.AddDays(-7 * periodCount + 1);
                        }
                        else if (unit == aeQuery.PeriodUnit.Month)
                        {
                            startDate = endDate.AddDays(1).AddMonths(-1 * periodCount);
                        }
                        else if (unit == aeQuery.PeriodUnit.Quarter)
                        {
                            startDate = endDate.AddDays(1).AddMonths(-3 * periodCount);
                        }
                        else if (unit == aeQuery.PeriodUnit.Year)
                        {
                            startDate = endDate.AddDays(1).AddYears(-1 * periodCount);
                        }
                    }
                    else if (wholePeriods)
                    {
                        // Aligns the start to whole units that end with the unit containing
                        // endDate, while endDate itself is not moved.
                        if (unit == aeQuery.PeriodUnit.Day)
                        {
                            startDate = endDate.AddDays(-1 * periodCount + 1);
                        }
                        else if (unit == aeQuery.PeriodUnit.WeekSunday)
                        {
                            // Finds the Saturday of endDate's week, moves to the next Sunday and
                            // steps back count weeks. Example: count 2 starts on the Sunday two
                            // weeks before that.
                            int offset = 6 - (int)endDate.DayOfWeek;
                            if (offset < 0) offset += 7;
                            DateTime anchor = endDate.AddDays(offset + 1);
                            startDate = anchor.AddDays(-7 * periodCount);
                        }
                        else if (unit == aeQuery.PeriodUnit.WeekMonday)
                        {
                            int offset = 0 - (int)endDate.DayOfWeek;
                            if (offset < 0) offset += 7;
                            DateTime anchor = endDate.AddDays(offset + 1);
                            startDate = anchor.AddDays(-7 * periodCount);
                        }
                        else if (unit == aeQuery.PeriodUnit.Month)
                        {
                            // Example: endDate 15 March with count 2 anchors at 1 April and starts
                            // 1 February.
                            DateTime anchor = new DateTime(endDate.Year, endDate.Month, 1);
                            anchor = anchor.AddMonths(1);
                            startDate = anchor.AddMonths(-1 * periodCount);
                        }
                        else if (unit == aeQuery.PeriodUnit.Quarter)
                        {
                            DateTime anchor;
                            // Anchors on the first day of the quarter after endDate's. Example: a
                            // May end with count 1 gives 1 July minus 3 months, which is 1 April.
                            if (endDate.Month >= 1 && endDate.Month <= 3)
                            {
                                anchor = new DateTime(endDate.Year, 4, 1);
                                startDate = anchor.AddMonths(-3 * periodCount);
                            }
                            else if (endDate.Month >= 4 && endDate.Month <= 6)
                            {
                                anchor = new DateTime(endDate.Year, 7, 1);
                                startDate = anchor.AddMonths(-3 * periodCount);
                            }
                            else if (endDate.Month >= 7 && endDate.Month <= 9)
                            {
                                anchor = new DateTime(endDate.Year, 10, 1);
                                startDate = anchor.AddMonths(-3 * periodCount);
                            }
                            else if (endDate.Month >= 10 && endDate.Month <= 12)
                            {
                                anchor = new DateTime(endDate.Year + 1, 1, 1);
                                startDate = anchor.AddMonths(-3 * periodCount);
                            }
                        }
                        else if (unit == aeQuery.PeriodUnit.Year)
                        {
                            // Example: an end in mid-year with count 2 anchors on 1 January of the
                            // next year and starts two years earlier.
                            DateTime anchor = new DateTime(endDate.Year + 1, 1, 1);
                            startDate = anchor.AddYears(-1 * periodCount);
                        }
                    }
                    // A start after the end is clamped so the range holds at least the end date.
                    if (startDate > endDate) startDate = endDate;
                    // If a sentinel survived, meaning there were no column dates and no explicit
                    // or relative end, no pivot runs and the table is left unchanged.
                    if (startDate == DateTime.MaxValue || endDate == DateTime.MinValue) return null;

                    // The pivot result replaces the stored table only when it carries no error
                    // text.
                    var result = await table.PivotAsync(columnIndexes, ignoreCase, skipBlankSplits, pivotIndex, valueIndex, aggregate, dateFormat, period, startDate, endDate, zeroForBlanks, limitSize, cts);
                    if (!string.IsNullOrEmpty(result.AeErrorText)) return result.AeErrorText;
                    Tables[aeCore.AeCurrentTable] = result;
                }
            }
            else
            {
                // Pivot without a date range: no truncation and null bounds.
                var result = await table.PivotAsync(columnIndexes, ignoreCase, skipBlankSplits, pivotIndex, valueIndex, aggregate, dateFormat, DateTruncation.None, null, null, zeroForBlanks, limitSize, cts);
                if (!string.IsNullOrEmpty(result.AeErrorText)) return result.AeErrorText;
                Tables[aeCore.AeCurrentTable] = result;
            }
            return null;
        }

        /// <summary>
        /// Reorders the current table's rows, either by generated rules for numeric columns or by
        /// the given formula list.
        /// </summary>
        private async Task<string> RunSortAsync(string command, bool useOptions, CancellationTokenSource cts)
        {
            if (!Tables.ContainsKey(aeCore.AeCurrentTable)) Tables.Add(aeCore.AeCurrentTable, new aeTable(this));

            var table = Tables[aeCore.AeCurrentTable]; if (table.RowCount == 0) return null;

            string sortMode = GetString(aeCore.AeStrings[308]) ?? string.Empty;
            List<string> formulas = GetStringList(aeCore.AeStrings[309]);
            bool appendRules = false; if (useOptions) appendRules = IsFlagSet(aeCore.AeStrings[310]);
            bool descending = false; if (useOptions) descending = IsFlagSet(aeCore.AeStrings[311]);
            // The operand placed in each generated rule comes from AeStrings[312], or
            // AeStrings[313] when descending is set.
            string operand = aeCore.AeStrings[312]; if (descending) operand = aeCore.AeStrings[313];

            List<string> rules = new();
            // Automatic mode, chosen by a case-insensitive prefix match, builds a rule only for
            // columns of type 2, and only under options. Otherwise rules stay empty.
            if (sortMode.StartsWith(aeCore.AeStrings[314], StringComparison.OrdinalIgnoreCase))
            {
                if (useOptions)
                {
                    for (int count = table.ColumnNames.Count, column = 0; column < count; column++)
                    {
                        if (table.GetColumnType(column) == 2)
                        {
                            // Appending keeps column order, while inserting at the front reverses
                            // it. Example: numeric columns A and C give [A, C] or [C, A].
                            if (appendRules)
                            {
                                rules.Add(aeCore.IndexToLetters(column) + aeCore.AeContinuation + aeCore.AeStrings[135] + aeCore.AeContinuation + operand + aeCore.AeContinuation + aeCore.AeStrings[131]);
                            }
                            else
                            {
                                rules.Insert(0, aeCore.IndexToLetters(column) + aeCore.AeContinuation + aeCore.AeStrings[135] + aeCore.AeContinuation + operand + aeCore.AeContinuation + aeCore.AeStrings[131]);
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (string formula in formulas) rules.Add(formula);
            }
            // SortRows fills rows with source row indexes in their new order; any error text it
            // returns aborts before the table changes.
            List<int> rows = new();
            var err = SortRows(rules, 0, null, table, ref rows);
            if (!string.IsNullOrEmpty(err)) return err;

            // Copies every column through the row order into a new table. Columns of other types
            // keep only their header.
            var filtered = new aeTable(this);
            int rowCount = table.RowCount;
            for (int columnCount = table.ColumnNames.Count, col = 0; col < columnCount; col++)
            {
                int t = table.GetColumnType(col);
                if (t == 1) // TYPE_STRING
                {
                    string[] values = table.GetStringColumn(col);
                    string[] selected = new string[rowCount];
                    int row = 0;
                    foreach (int r in rows) { selected[row] = values[r]; row++; }
                    filtered.addColumn(selected, table.GetColumnName(col));
                }
                else if (t == 2) // TYPE_DOUBLE
                {
                    double? [] values = table.GetNumberColumn(col);
                    double? [] selected = new double?[rowCount];
                    int row = 0;
                    foreach (int r in rows) { selected[row] = values[r]; row++; }
                    filtered.addColumn(selected, table.GetColumnName(col));
                }
                else if (t == 3) // TYPE_DATETIME
                {
                    DateTime? [] values = table.GetDateColumn(col);
                    DateTime? [] selected = new DateTime?[rowCount];
                    int row = 0; foreach (int r in rows) { selected[row] = values[r]; row++; }
                    filtered.addColumn(selected, table.GetColumnName(col));
                }
                else filtered.addHeaderColumn(table.GetColumnName(col));
                // Cancellation returns AeStrings[0] after yielding; the stored table is untouched
                // because assignment happens only after the loop.
                if (cts.IsCancellationRequested) { await Task.Yield(); return aeCore.AeStrings[0]; }
            }
            Tables[aeCore.AeCurrentTable] = filtered;
            return null;
        }

        /// <summary>
        /// Keeps or drops a count of rows from the top or bottom of the current table. Without
        /// options it keeps the top rows.
        /// </summary>
        private async Task<string> RunTopAsync(string command, bool useOptions, CancellationTokenSource cts)
        {
            if (!Tables.ContainsKey(aeCore.AeCurrentTable)) Tables.Add(aeCore.AeCurrentTable, new aeTable(this));

            aeTable table = Tables[aeCore.AeCurrentTable]; if (table.RowCount == 0) return null;
            bool keep = true; if (useOptions) keep = IsFlagSet(aeCore.AeStrings[315]);
            bool top = true; if (useOptions) top = IsFlagSet(aeCore.AeStrings[316]);
            int count = GetInt(aeCore.AeStrings[317]);
            // A count of zero or less leaves the table unchanged; a count above RowCount is
            // clamped to it.
            if (count > 0)
            {
                var result = new aeTable(this);
                int rowCount = table.RowCount;
                if (count > rowCount) count = rowCount;
                // Row window [first, last] of length size. Example with 10 rows and count 3: keep
                // top gives 0..2; drop top gives 3..9; keep bottom gives 7..9; drop bottom gives
                // 0..6.
                int first = 0, last = count - 1, size = count;
                if (top && !keep)
                {
                    first = count; last = rowCount - 1; size = rowCount - count;
                }
                else if (!top & keep)
                {
                    first = rowCount - count; last = rowCount - 1; size = count;
                }
                else if (!top && !keep)
                {
                    first = 0; last = rowCount - 1 - count; size = rowCount - count;
                }
                for (int columnCount = table.ColumnNames.Count, column = 0; column < columnCount; column++)
                {
                    // When size is 0, such as when dropping every row, each column is added as
                    // header only. Columns of other types are also header only.
                    if (size > 0 && table.GetColumnType(column) == 1) // TYPE_STRING
                    {
                        string[] target = new string[size];
                        string[] source = table.StringColumns[column];
                        int r2 = 0;
                        for (int r = first; r <= last; r++) { target[r2] = source[r]; r2++; }
                        result.addColumn(target, table.GetColumnName(column));
                    }
                    else if (size > 0 && table.GetColumnType(column) == 2) // TYPE_DOUBLE
                    {
                        double? [] target = new double?[size];
                        double? [] source = table.NumberColumns[column];
                        int r2 = 0;
                        for (int r = first; r <= last; r++) { target[r2] = source[r]; r2++; if (r2 >= size) break; }
                        result.addColumn(target, table.GetColumnName(column));
                    }
                    else if (size > 0 && table.GetColumnType(column) == 3) // TYPE_DATETIME
                    {
                        DateTime? [] target = new DateTime?[size];
                        DateTime? [] source = table.DateColumns[column];
                        int r2 = 0;
                        for (int r = first; r <= last; r++) { target[r2] = source[r]; r2++; }
                        result.addColumn(target, table.GetColumnName(column));
                    }
                    else
                    {
                        result.addHeaderColumn(table.GetColumnName(column));
                    }
                    // On cancellation, returns AeStrings[0] and leaves the stored table unchanged.
                    if (cts.IsCancellationRequested) { await Task.Yield(); return aeCore.AeStrings[0]; }
                }
                Tables[aeCore.AeCurrentTable] = result;
            }
            return null;
        }

        /// <summary>
        /// Writes the current table to a text file, building the path from folder, file name,
        /// optional timestamp and an extension chosen by the delimiter.
        /// </summary>
        private async Task<string> RunWriteToTextFileAsync(string command, bool useOptions, CancellationTokenSource cts)
        {
            if (!Tables.ContainsKey(aeCore.AeCurrentTable)) Tables.Add(aeCore.AeCurrentTable, new aeTable(this));
            // RunMessage is cleared first so it holds a path only after this run succeeds.
            RunMessage = null;

            string folder = GetString(aeCore.AeStrings[318]);
            if (string.IsNullOrEmpty(folder))
            {
                folder = aeCore.AeDocumentsFolder;
            }

            string fileName = GetString(aeCore.AeStrings[319]);
            string delimiter = GetString(aeCore.AeStrings[320]);
            string extension = aeCore.AeStrings[67];
            // AeStrings[321] as the delimiter means the real delimiter is read from a second
            // parameter, which can itself be one of the named forms below.
            if (delimiter.Equals(aeCore.AeStrings[321], StringComparison.OrdinalIgnoreCase)) delimiter = GetString(aeCore.AeStrings[322]);
            // Named delimiters map to a space, comma, tab, AeStrings[328] or a newline. Only the
            // comma and tab forms change the default extension.
            if (delimiter.Equals(aeCore.AeStrings[323], StringComparison.OrdinalIgnoreCase)) delimiter = " ";
            else if (delimiter.Equals(aeCore.AeStrings[324], StringComparison.OrdinalIgnoreCase))
            {
                delimiter = ","; 
                extension = aeCore.AeStrings[73];
            }
            else if (delimiter.Equals(aeCore.AeStrings[325], StringComparison.OrdinalIgnoreCase))
            {
                delimiter = "\t"; 
                extension = aeCore.AeStrings[326];
            }
            else if (delimiter.Equals(aeCore.AeStrings[327], StringComparison.OrdinalIgnoreCase)) delimiter = aeCore.AeStrings[328];
            else if (delimiter.Equals(aeCore.AeStrings[329], StringComparison.OrdinalIgnoreCase)) delimiter = Environment.NewLine;

            string dateFormat = GetString(aeCore.AeStrings[330]);
            string timestampFormat = GetString(aeCore.AeStrings[331]);
            string baseName = System.IO.Path.GetFileNameWithoutExtension(fileName);

            // An extension given in the file name overrides the delimiter-based default.
            var ext = System.IO.Path.GetExtension(fileName);
            if (!string.IsNullOrEmpty(ext))
            {
                extension = ext;
            }

            // A timestamp format puts the current local time between the base name and the
            // extension.
            if (!string.IsNullOrEmpty(timestampFormat)) fileName = baseName + DateTime.Now.ToString(timestampFormat) + extension;
            else
            {
                fileName = baseName + extension;
            }

            // Any directory part of the given file name was dropped by
            // GetFileNameWithoutExtension, so the folder defaults to AeDocumentsFolder when empty.
            if (!string.IsNullOrEmpty(folder))
            {
                fileName = System.IO.Path.Combine(folder, fileName);
            }

            bool omitHeaders = false, transpose = false;
            if (useOptions) { omitHeaders = IsFlagSet(aeCore.AeStrings[332]); transpose = IsFlagSet(aeCore.AeStrings[333]); }
            if (string.IsNullOrEmpty(dateFormat)) dateFormat = aeCore.AeDateFormat;

            var table = Tables[aeCore.AeCurrentTable];
            string err = await table.WriteToTextFileAsync(fileName, delimiter, omitHeaders, transpose, dateFormat, cts);
            // Non-null text not starting with '!' counts as success: the path goes to RunMessage
            // and null is returned. A '!' prefix is passed back as an error.
            if (err != null && !err.StartsWith('!')) { RunMessage = fileName; err = null; }
            return err;
        }
    }
}
