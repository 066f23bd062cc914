/*
 * Fetches one query's rows page by page, reshapes them into a requested column order, sorts and
 * trims them, and translates codes and column names for display. RunRequestAsync holds a slot of a
 * shared SemaphoreSlim while QueryAllPagesAsync runs, then stores the table in RequestResults at
 * the request's index, so parallel requests fill separate slots. QueryAllPagesAsync posts the body
 * repeatedly through PostQueryAsync and rewrites its row window after each full page. It then
 * renames and reorders columns, may add a compare-mode flag column, and sorts through
 * BuildSortOrder. BuildSortOrder ranks rows one sort column at a time, using HeapSort, SiftDown,
 * Precedes and Swap to order values while keeping track of their original row positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace PririTia.alleLix
{
    internal partial class Connector
    {
        // Runs request 'index' of 'count' through QueryAllPagesAsync within the throttle and always leaves its table in RequestResults[index].
        private async Task RunRequestAsync(System.Text.StringBuilder url, string requestBody, int index, ColumnTable constantColumns, string token, List<string> dimensions, List<string> metrics,
            bool compareMode, List<string> sortColumns, int rowLimit, bool translate, SemaphoreSlim throttle, int count, CancellationTokenSource cts)
        {
            // Starts as an empty table, so a cancellation while waiting for the throttle still
            // stores a table that carries only the error text.
            ColumnTable result = new ColumnTable();
            try
            {
                // The wait takes the token, so cancellation can end it; in that case no slot was
                // acquired and the inner finally, which releases one, is never entered.
                await throttle.WaitAsync(cts.Token).ConfigureAwait(false);
                try
                {
                    // The URL builder is read only at this point, after a slot has become free.
                    result = await QueryAllPagesAsync(this, index, count, url.ToString(), token, requestBody, compareMode, constantColumns, dimensions, metrics, translate, sortColumns, rowLimit, cts).ConfigureAwait(false);
                }
                finally
                {
                    // Released here so each acquired slot goes back to the throttle even when the
                    // query throws, which lets the next waiting request start.
                    throttle.Release();
                }
            }
            catch (OperationCanceledException)
            {
                // QueryAllPagesAsync catches cancellation itself, so this mainly covers
                // cancellation during the wait for the throttle.
                result.AeErrorText = aeCore.AeStrings[0];
            }
            // Each request writes only its own index, so concurrent requests do not overwrite each
            // other's tables; RequestResults must already have a slot at index.
            RequestResults[index] = result;
        }
        // Called while waiting for the requests; nothing to pump here.
        private void DoEvents()
        {
        }

        /// <summary>
        /// Returns one table for a single request: all pages merged, then columns renamed and
        /// ordered as constant columns, dimensions and metrics, then optionally sorted and cut to
        /// rowLimit, and translated when asked. Any exception is turned into AeErrorText instead of
        /// propagating, and "OK" marks success. connector is passed in only to reach its
        /// DimensionNames and MetricNames for header translation.
        /// </summary>
        private static async Task<ColumnTable> QueryAllPagesAsync(Connector connector, int requestIndex, int requestCount, string url, string token, string requestBody, bool compareMode,
            ColumnTable constantColumns, List<string> dimensions, List<string> metrics, bool translate, List<string> sortColumns, int rowLimit, CancellationTokenSource cts)
        {
            // Stays empty until a page with rows arrives, which then becomes the merged table.
            ColumnTable result = new ColumnTable();
            try
            {
                // A null URL ends paging; the URL is set to null once a page comes back short.
                while (!string.IsNullOrEmpty(url))
                {
                    ColumnTable page = await PostQueryAsync(url, token, requestBody, compareMode, cts).ConfigureAwait(false);

                    // While nothing has been collected, the page replaces the result and brings
                    // its columns and error text along; later pages are appended row by row.
                    if (result.RowCount == 0)
                        result = page;
                    else
                        result.AppendRows(page);

                    // Checked after merging, so any rows of a failing page are already in the
                    // result when it returns with that page's error text.
                    if (page.AeErrorText != "OK")
                    {
                        result.AeErrorText = page.AeErrorText;
                        return result;
                    }
                    // A page under 24500 rows is taken as the last one. Example: pages of 25000
                    // and 3000 rows produce a second request with startRow 25000, then paging
                    // stops after the 3000-row page with 28000 rows merged.
                    if (page.RowCount < 24500) url = null;
                    else
                    {
                        string body = requestBody;
                        // The body must contain "rowLimit"; everything from that key on is cut off
                        // and rebuilt, so the key has to sit at the end of the body. If it is
                        // absent, IndexOf gives -1, Substring throws, and the outer catch turns
                        // that into error text.
                        body = body.Substring(0, body.IndexOf("\"rowLimit\""));
                        // startRow is the number of rows merged so far, so each further request
                        // asks for the window right after them.
                        body += "\"rowLimit\":25000,\"startRow\":" + result.RowCount.ToString() + aeCore.AeStrings[558];
                        requestBody = body;
                        // Passes AeStrings[65] followed by the running row count to AeReadyFlag
                        // before the next page is fetched.
                        aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[65] + result.RowCount.ToString());
                        // The delay does not take the token, so cancellation here is noticed only
                        // by the check that follows it.
                        await Task.Delay(50);
                        if (cts.IsCancellationRequested)
                        {
                            result.AeErrorText = aeCore.AeStrings[0];
                            return result;
                        }
                    }
                }

                SortedDictionary<int, string> columnNames = result.ColumnNames;

                // Reshaping runs only when the response has more columns than there are
                // dimensions; otherwise the merged table goes on to sorting as it is, without the
                // constant columns.
                if (columnNames.Count > dimensions.Count)
                {
                    for (int i = 0; i < dimensions.Count; i++)
                    {
                        // The first dimensions.Count columns are matched to dimensions by
                        // position, and a column whose name contains AeStrings[559] takes the
                        // dimension's name.
                        if (columnNames[i].Contains(aeCore.AeStrings[559]))
                        {
                            columnNames[i] = dimensions[i];

                            // Values that are not keys in CountryNames are left as they are.
                            if (dimensions[i] == aeCore.AeStrings[494] & translate)
                            {
                                List<string> values = result.StringColumns[i];
                                for (int row = 0; row < result.RowCount; row++)
                                {
                                    if (CountryNames.ContainsKey(values[row]))
                                        values[row] = CountryNames[values[row]];
                                }
                            }

                            // Same replacement using SearchAppearanceNames; unknown values are
                            // kept.
                            if (dimensions[i] == aeCore.AeStrings[501] & translate)
                            {
                                List<string> values = result.StringColumns[i];
                                for (int row = 0; row < result.RowCount; row++)
                                {
                                    if (SearchAppearanceNames.ContainsKey(values[row]))
                                        values[row] = SearchAppearanceNames[values[row]];
                                }
                            }

                            // DeviceNames is scanned as a list, so the first item whose Key equals
                            // the value wins, and with no match the value is left unchanged.
                            if (dimensions[i] == aeCore.AeStrings[465] & translate)
                            {
                                List<string> values = result.StringColumns[i];
                                for (int row = 0; row < result.RowCount; row++)
                                {
#pragma warning disable CS0618 // Type or member is obsolete
                                    foreach (Item item in DeviceNames)
                                    {
                                        if (item.Key == values[row])
                                        {
                                            values[row] = item.Value;
                                            break;
                                        }
                                    }
#pragma warning restore CS0618 // Type or member is obsolete
                                }
                            }

                            // Same first-match scan, over SearchTypeNames.
                            if (dimensions[i] == aeCore.AeStrings[539] & translate)
                            {
                                List<string> values = result.StringColumns[i];
                                for (int row = 0; row < result.RowCount; row++)
                                {
#pragma warning disable CS0618 // Type or member is obsolete
                                    foreach (Item item in SearchTypeNames)
                                    {
                                        if (item.Key == values[row])
                                        {
                                            values[row] = item.Value;
                                            break;
                                        }
                                    }
#pragma warning restore CS0618 // Type or member is obsolete
                                }
                            }

                        }
                    }
                    // Rebuilds the table column by column: constant columns first, then the
                    // columns named in dimensions, metrics and any compare flag, in that order.
                    // Result columns whose names are not in that list are dropped.
                    ColumnTable table = new ColumnTable();
                    int rowCount = result.RowCount;
                    int columnCount = constantColumns.ColumnNames.Count;
                    for (int col = 0; col < columnCount; col++)
                    {
                        // Each constant column repeats its first value on every row, by its type:
                        // 1 string, 2 number, 3 date; other types are skipped. Its first row must
                        // exist. Example: a string constant "x" with 3 result rows becomes x, x,
                        // x.
                        if (constantColumns.ColumnTypes[col] == 1)
                        {
                            string name = constantColumns.ColumnNames[col];
                            string value = constantColumns.StringColumns[col][0];
                            List<string> column = new List<string>();
                            for (int r = 0; r < rowCount; r++) column.Add(value);
                            table.addColumn(column, name);
                        }
                        else if (constantColumns.ColumnTypes[col] == 2)
                        {
                            string name = constantColumns.ColumnNames[col];
                            double? value = constantColumns.NumberColumns[col][0];
                            List<double?> column = new List<double?>();
                            for (int r = 0; r < rowCount; r++) column.Add(value);
                            table.addColumn(column, name);
                        }
                        else if (constantColumns.ColumnTypes[col] == 3)
                        {
                            string name = constantColumns.ColumnNames[col];
                            DateTime? value = constantColumns.DateColumns[col][0];
                            List<DateTime?> column = new List<DateTime?>();
                            for (int r = 0; r < rowCount; r++) column.Add(value);
                            table.addColumn(column, name);
                        }
                    }
                    SortedDictionary<int, int> columnTypes = result.ColumnTypes;
                    int columnTotal = result.ColumnNames.Count;
                    List<string> columnOrder = new List<string>();
                    // Sets the order of the output columns: dimensions, then metrics, then the
                    // flag column when compare mode adds one.
                    columnOrder.AddRange(dimensions);
                    columnOrder.AddRange(metrics);
                    if (compareMode)
                    {
                        // Whether dimensions include AeStrings[519] decides which name the last
                        // column must have for a flag to be built; the flag itself is computed the
                        // same way in both branches.
                        if (dimensions.Contains(aeCore.AeStrings[519]))
                        {
                            int firstColumn = 0;
                            if (result.ColumnNames[columnTotal - 1] == aeCore.AeStrings[562])
                            {
                                // The threshold is the first row of the last column. Each row's
                                // first column is compared to it with culture-sensitive
                                // string.Compare: empty gives null, lower gives 0, equal or higher
                                // gives 1. Example: threshold "m" and values "a", "", "t" give 0,
                                // null, 1.
                                string threshold = result.StringColumns[columnTotal - 1][0];
                                List<double?> flags = new List<double?>();
                                for (int row = 0; row < result.RowCount; row++)
                                {
                                    if (string.IsNullOrEmpty(result.StringColumns[firstColumn][row]))
                                        flags.Add(null);
                                    else
                                    {
                                        if (string.Compare(result.StringColumns[firstColumn][row], threshold) < 0)
                                            flags.Add(0);
                                        else
                                            flags.Add(1);
                                    }
                                }
                                // The flag is added to result under AeStrings[563] and queued in
                                // columnOrder under the same name.
                                result.addColumn(flags, aeCore.AeStrings[563]);
                                columnOrder.Add(aeCore.AeStrings[563]);
                            }
                        }
                        else
                        {
                            // Same flag as in the branch above, built when the last column has the
                            // name AeStrings[564].
                            if (result.ColumnNames[columnTotal - 1] == aeCore.AeStrings[564])
                            {
                                int firstColumn = 0;
                                string threshold = result.StringColumns[columnTotal - 1][0];
                                List<double?> flags = new List<double?>();
                                for (int row = 0; row < result.RowCount; row++)
                                {
                                    if (string.IsNullOrEmpty(result.StringColumns[firstColumn][row]))
                                        flags.Add(null);
                                    else
                                    {
                                        if (string.Compare(result.StringColumns[firstColumn][row], threshold) < 0)
                                            flags.Add(0);
                                        else
                                            flags.Add(1);
                                    }
                                }
                                result.addColumn(flags, aeCore.AeStrings[563]);
                                columnOrder.Add(aeCore.AeStrings[563]);
                            }
                        }
                    }
                    // Every result column whose name equals the key is copied, so duplicate names
                    // give duplicate columns. Types 3, 2 and 1 copy dates, numbers and strings;
                    // any other type, or a key with no matching column, adds a header-only column
                    // so the requested position still exists.
                    foreach (string key in columnOrder)
                    {
                        bool found = false;
                        for (int index = 0; index < columnNames.Count; index++)
                        {
                            if (columnNames[index] == key)
                            {
                                found = true;
                                if (columnTypes[index] == 3) table.addColumn(result.GetDateColumn(index), key);
                                else if (columnTypes[index] == 2) table.addColumn(result.GetNumberColumn(index), key);
                                else if (columnTypes[index] == 1) table.addColumn(result.GetStringColumn(index), key);
                                else table.addHeaderColumn(key);
                            }
                        }
                        if (!found)
                        {
                            table.addHeaderColumn(key);
                        }
                    }
                    table.NormalizeRowCount();
                    table.AeErrorText = result.AeErrorText;
                    result = table;
                }



                List<int> sortIndexes = new List<int>();
                Dictionary<int, bool> descending = new Dictionary<int, bool>();
                // With no sort columns but a positive rowLimit, rows are ranked by the first
                // column named AeStrings[560] with descending false, so the cut below takes rows
                // in that column's order.
                if (sortColumns.Count == 0 && rowLimit > 0)
                {
                    string columnName = aeCore.AeStrings[560];
                    for (int index = 0; index < result.ColumnNames.Count(); index++)
                    {
                        if (result.ColumnNames[index] == columnName)
                        {
                            sortIndexes.Add(index);
                            descending.Add(index, false);
                            break;
                        }
                    }
                }
                else
                {
                    foreach (string spec in sortColumns)
                    {
                        // The name is the text starting one past where AeStrings[427] first
                        // occurs; if it does not occur, IndexOf gives -1 and the whole spec is
                        // used as the name.
                        string columnName = spec.Substring(spec.IndexOf(aeCore.AeStrings[427]) + 1);
                        for (int index = 0; index < result.ColumnNames.Count(); index++)
                        {
                            if (result.ColumnNames[index] == columnName)
                            {
                                sortIndexes.Add(index);
                                // A spec starting with AeStrings[561] sorts that column
                                // descending. Specs naming no column are skipped, and two specs
                                // naming the same column make descending.Add throw, which the
                                // outer catch reports as error text.
                                descending.Add(index, spec.StartsWith(aeCore.AeStrings[561]));
                                break;
                            }
                        }
                    }
                }
                // When no sort column was matched, no sort runs and rowLimit is not applied.
                if (sortIndexes.Count > 0)
                {
                    List<int> order = new List<int>();
                    // order receives row indexes of the whole table in sorted sequence; subset
                    // null means level 0 starts from all rows.
                    string error = BuildSortOrder(null, result, ref order, 0, sortIndexes, descending);

                    if (string.IsNullOrEmpty(error))
                    {
                        ColumnTable sorted = new ColumnTable();
                        int totalRows = result.RowCount;
                        for (int columnCount = result.ColumnNames.Count(), col = 0; col < columnCount; col++)
                        {
                            int type = result.GetColumnType(col);
                            // max is the number of rows to keep: rowLimit, or all rows when
                            // rowLimit is 0 or more than the table holds. Example: 30000 rows with
                            // rowLimit 1000 keep the first 1000 indexes of order, while 500 rows
                            // with rowLimit 1000 keep 500.
                            int max = rowLimit;
                            if (rowLimit == 0 || totalRows < rowLimit) max = totalRows;
                            if (type == 1)
                            {
                                List<string> source = result.GetStringColumn(col);
                                List<string> selected = new List<string>();
                                int taken = 0;
                                // Rows are copied in sorted order, and every column follows the
                                // same index list, so the rows stay aligned across columns.
                                foreach (int r in order)
                                {
                                    if (taken >= max) break;
                                    selected.Add(source[r]);
                                    taken++;
                                }
                                sorted.addColumn(selected, result.GetColumnName(col));
                            }
                            else if (type == 2)
                            {
                                List<double?> source = result.GetNumberColumn(col);
                                List<double?> selected = new List<double?>();
                                int taken = 0;
                                foreach (int r in order)
                                {
                                    if (taken >= max) break;
                                    selected.Add(source[r]);
                                    taken++;
                                }
                                sorted.addColumn(selected, result.GetColumnName(col));
                            }
                            else if (type == 3)
                            {
                                List<DateTime?> source = result.GetDateColumn(col);
                                List<DateTime?> selected = new List<DateTime?>();
                                int taken = 0;
                                foreach (int r in order)
                                {
                                    if (taken >= max) break;
                                    selected.Add(source[r]);
                                    taken++;
                                }
                                sorted.addColumn(selected, result.GetColumnName(col));
                            }
                            else
                            {
                                // Untyped columns with one of these four names get max null
                                // numbers so they line up with the data; any other untyped column
                                // stays header-only.
                                if (result.ColumnNames[col] == aeCore.AeStrings[560] || result.ColumnNames[col] == aeCore.AeStrings[565] || result.ColumnNames[col] == aeCore.AeStrings[566] || result.ColumnNames[col] == aeCore.AeStrings[567])
                                {
                                    List<double?> selected = new List<double?>(new double?[max]);
                                    sorted.addColumn(selected, result.GetColumnName(col));
                                }
                                else
                                    sorted.addHeaderColumn(result.GetColumnName(col));
                            }
                        }
                        sorted.NormalizeRowCount();
                        sorted.AeErrorText = result.AeErrorText;
                        result = sorted;
                    }
                }

                if (translate)
                {
                    // The keys are copied first because setting a value in a SortedDictionary
                    // while enumerating its keys invalidates the enumerator.
                    List<int> keys = new List<int>();
                    foreach (int index in result.ColumnNames.Keys) keys.Add(index);
                    foreach (int index in keys)
                    {
                        // A failure while renaming one column is ignored, so the remaining columns
                        // still get translated.
                        try
                        {
                            bool renamed = false;
#pragma warning disable CS0618 // Type or member is obsolete
                            // A column is renamed by the first DimensionNames item whose Key
                            // equals its name; MetricNames is tried only when none matches.
                            foreach (Item item in connector.DimensionNames)
                            {
                                if (result.ColumnNames[index] == item.Key)
                                {
                                    result.ColumnNames[index] = item.Value;
                                    renamed = true;
                                    break;
                                }
                            }
                            if (!renamed)
                            {
                                foreach (Item item in connector.MetricNames)
                                {
                                    // A metric match needs the name to end with the key, and
                                    // Replace then swaps every occurrence of the key in the name,
                                    // not just the ending; a null name is treated as empty.
                                    string current = result.ColumnNames[index] ?? string.Empty;
                                    if (current.EndsWith(item.Key))
                                    {
                                        result.ColumnNames[index] = current.Replace(item.Key, item.Value);
                                        break;
                                    }
                                }
                            }
#pragma warning restore CS0618 // Type or member is obsolete
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // A table that got through without error text is marked "OK", the same value the
                // paging loop checks on each page.
                if (string.IsNullOrEmpty(result.AeErrorText)) result.AeErrorText = "OK";
            }
            catch (OperationCanceledException)
            {
                // Cancellation is reported with AeStrings[0] on whatever result had been built up
                // to that point.
                result.AeErrorText = aeCore.AeStrings[0];
            }
            catch (Exception ex)
            {
                // Any other failure becomes AeExceptionPrefix plus the exception message, set on
                // the partly built result.
                result.AeErrorText = aeCore.AeExceptionPrefix + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Appends the table's row indexes to order, sorted by sortIndexes[level] and, within runs
        /// of equal values, by the later sort columns through recursion. subset is null at the top
        /// level, meaning all rows, and otherwise lists the absolute row indexes of one run of
        /// ties. A non-empty returned string stops the sort and is passed up to the caller.
        /// </summary>
        private static string BuildSortOrder(List<int> subset, ColumnTable table, ref List<int> order, int level, List<int> sortIndexes, Dictionary<int, bool> descending)
        {
            if (level > sortIndexes.Count - 1) return null;
            int column = sortIndexes[level];
            bool desc = false;
            if (descending.ContainsKey(column)) desc = descending[column];
            // A sort index past the last column adds nothing to order.
            if (column >= table.ColumnNames.Count) return null;
            int type = table.GetColumnType(column);
            List<int> positions = new List<int>();
            // Only one of these arrays is filled, depending on kind; the grouping loop compares
            // texts for kind 1 and numbers for kind 2.
            string[] texts = new string[0];
            int[] ints = new int[0];
            double?[] numbers = new double?[0];
            int kind = 0;
            // 1. string
            // 2. double
            // 3. datetime
            if (type == 1)
            {
                kind = 1;
                // A column named AeStrings[568] is sorted by text mapped through the table below,
                // with unmapped values kept, so its order follows the mapped text rather than the
                // stored text.
                if (table.GetColumnName(column) == aeCore.AeStrings[568])
                {
                    Dictionary<string, string> messages = new Dictionary<string, string>();
                    messages.Add(aeCore.AeStrings[569], aeCore.AeStrings[259]);
                    messages.Add(aeCore.AeStrings[570], aeCore.AeStrings[571]);
                    messages.Add(aeCore.AeStrings[572], aeCore.AeStrings[573]);
                    messages.Add(aeCore.AeStrings[574], aeCore.AeStrings[575]);
                    messages.Add(aeCore.AeStrings[576], aeCore.AeStrings[577]);
                    messages.Add(aeCore.AeStrings[578], aeCore.AeStrings[579]);
                    messages.Add(aeCore.AeStrings[580], aeCore.AeStrings[581]);
                    if (subset == null)
                    {
                        texts = new string[table.RowCount];
                        for (int r = 0; r < table.RowCount; r++)
                        {
                            string text = table.StringColumns[column][r];
                            if (messages.ContainsKey(text)) texts[r] = messages[text];
                            else texts[r] = text;
                        }
                    }
                    else
                    {
                        // For a subset, the values must come in subset order, because sorted
                        // positions are mapped back through subset further down.
                        texts = table.GetStringValues(column, subset);
                        for (int k = 0; k < texts.Count(); k++)
                        {
                            string text = texts[k];
                            if (messages.ContainsKey(text)) texts[k] = messages[text];
                        }
                    }
                }
                else
                {
                    // ToArray gives a new array, which HeapSort reorders in place, so the table's
                    // own column keeps its row order.
                    if (subset == null) texts = (string[])table.GetStringColumn(column).ToArray().Clone();
                    else texts = table.GetStringValues(column, subset);
                }

                // HeapSort reorders texts in place and returns, for each sorted slot, the position
                // that value had before sorting.
                positions = HeapSort<string>(ref texts, desc);
            }
            else if (type == 2)
            {
                kind = 2;
                if (subset == null) numbers = (double?[])table.GetNumberColumn(column).ToArray().Clone();
                else numbers = table.GetNumberValues(column, subset);
                positions = HeapSort<double?>(ref numbers, desc);
            }
            else if (type == 3)
            {
                kind = 2;
                // Date columns are converted to numbers and then compared on the numeric path used
                // for kind 2.
                if (subset == null) numbers = (double?[])table.GetColumnAsNumbers(column).ToArray().Clone();
                else numbers = table.GetValuesAsNumbers(column, subset);
                positions = HeapSort<double?>(ref numbers, desc);
            }
            else
            {
                kind = 1;
                // Any other column type is compared as text.
                if (subset == null) texts = (string[])table.GetStringColumn(column).ToArray().Clone();
                else texts = table.GetStringValues(column, subset);
                positions = HeapSort<string>(ref texts, desc);
            }


            // Walks the sorted values and collects runs of equal neighbours in group. Example:
            // sorted texts a, a, b with positions 2, 0, 1 and no subset: row 2 starts a group, row
            // 0 closes it as 2, 0 for the next level or for order, and row 1 goes straight to
            // order.
            List<int> group = new List<int>();
            for (int i = 0; i < positions.Count; i++)
            {
                bool same = false;
                if (i < positions.Count - 1)
                {
                    if (kind == 1)
                    {
                        if (texts[i] == texts[i + 1]) same = true;
                    }
                    else if (kind == 2)
                    {
                        if (numbers[i] == numbers[i + 1]) same = true;
                    }
                    else if (kind == 4)
                    {
                        if (ints[i] == ints[i + 1]) same = true;
                    }
                }
                if (same)
                {
                    // With a subset, positions index into the subset, so they are mapped back to
                    // table rows.
                    if (subset == null)
                        group.Add(positions[i]);
                    else group.Add(subset[positions[i]]);
                    continue;
                }
                else if (group.Count > 0)
                {
                    if (subset == null)
                        group.Add(positions[i]);
                    else group.Add(subset[positions[i]]);
                    // A run of ties is sorted by the next column when there is one; at the last
                    // level it is appended in the order the heap sort left it.
                    if (level < sortIndexes.Count - 1)
                    {
                        string result = BuildSortOrder(group, table, ref order, level + 1, sortIndexes, descending);
                        if (!string.IsNullOrEmpty(result))
                        {
                            return result;
                        }
                    }
                    else
                    {
                        foreach (int index in group)
                        {
                            order.Add(index);
                        }
                    }
                    group = new List<int>();
                    continue;
                }
                else
                {
                    if (subset == null)
                        order.Add(positions[i]);
                    else order.Add(subset[positions[i]]);
                    continue;
                }
            }
            return null;
        }

        /// <summary>
        /// Sorts values in place and returns, for each new slot, the index the value started at. It
        /// builds a heap where the value Precedes favours sits at the root, then repeatedly swaps
        /// the root to the end and sifts the rest. Example with descending false: 1, 3, 2 becomes
        /// 3, 2, 1 with indexes 1, 2, 0. An array of zero or one element is returned unchanged.
        /// </summary>
        private static List<int> HeapSort<T>(ref T[] values, bool descending)
        {
            int length = values.GetLength(0);
            int[] indexes = new int[length];
            for (int i = 0; i < length; i++) indexes[i] = i;
            for (int start = length / 2 - 1; start >= 0; start--)
            {
                SiftDown(start, length, ref values, ref indexes, descending);
            }
            for (int end = length - 1; end >= 1; end--)
            {
                Swap<T>(0, end, ref values, ref indexes);
                SiftDown(0, end, ref values, ref indexes, descending);
            }
            return indexes.ToList();
        }

        /// <summary>
        /// Moves the value at root down while a child Precedes it, each time swapping with
        /// whichever child Precedes the other; end bounds the heap so the tail already placed is
        /// left alone.
        /// </summary>
        private static void SiftDown<T>(int root, int end, ref T[] values, ref int[] indexes, bool descending)
        {
            while (true)
            {
                try
                {
                    int left, right, child;
                    left = root * 2 + 1;
                    if (left >= end) return;
                    right = left + 1;
                    if (right >= end) child = left;
                    else if (Precedes<T>(values[right], values[left], descending)) child = right;
                    else child = left;
                    if (Precedes<T>(values[child], values[root], descending))
                    {
                        // swap
                        Swap<T>(root, child, ref values, ref indexes);
                        root = child;
                    }
                    else return;
                }
                catch
                {

                }
            }
        }

        private static bool Precedes<T>(T first, T second, bool descending)
        {
            // A null first value precedes anything, another null included, and a null second value
            // loses to any non-null first value.
            if (first is null) return true;
            if (second is null) return false;
            // Non-null values use Comparer<T>.Default: with descending false the smaller value
            // precedes, with descending true the larger one, and equal values never precede.
            int comparison = Comparer<T>.Default.Compare(first, second);
            if (descending)
            {
                if (comparison > 0) return true;
                else return false;
            }
            else
            {
                if (comparison < 0) return true;
                else return false;
            }
        }

        /// <summary>
        /// Swaps the indexes together with the values, so each slot keeps the original position of
        /// the value it now holds.
        /// </summary>
        private static void Swap<T>(int x, int y, ref T[] values, ref int[] indexes)
        {
            var temp = values[x];
            values[x] = values[y];
            values[y] = temp;
            var tempIndex = indexes[x];
            indexes[x] = indexes[y];
            indexes[y] = tempIndex;
        }

        /// <summary>
        /// Builds the lookup from consecutive AeStrings entries, each even-indexed entry as the key
        /// for the next one; Dictionary.Add throws on a repeated key, so the keys must all differ.
        /// </summary>
        internal Dictionary<string, string> GetSearchAppearanceNames()
        {
            Dictionary<string, string> names = new Dictionary<string, string>();
            names.Add(aeCore.AeStrings[596], aeCore.AeStrings[597]);
            names.Add(aeCore.AeStrings[598], aeCore.AeStrings[599]);
            names.Add(aeCore.AeStrings[600], aeCore.AeStrings[601]);
            names.Add(aeCore.AeStrings[602], aeCore.AeStrings[603]);
            names.Add(aeCore.AeStrings[604], aeCore.AeStrings[605]);
            names.Add(aeCore.AeStrings[606], aeCore.AeStrings[607]);
            names.Add(aeCore.AeStrings[608], aeCore.AeStrings[609]);
            names.Add(aeCore.AeStrings[610], aeCore.AeStrings[611]);
            names.Add(aeCore.AeStrings[612], aeCore.AeStrings[613]);
            names.Add(aeCore.AeStrings[614], aeCore.AeStrings[615]);
            names.Add(aeCore.AeStrings[616], aeCore.AeStrings[617]);
            names.Add(aeCore.AeStrings[618], aeCore.AeStrings[619]);
            names.Add(aeCore.AeStrings[620], aeCore.AeStrings[621]);
            names.Add(aeCore.AeStrings[622], aeCore.AeStrings[623]);
            names.Add(aeCore.AeStrings[624], aeCore.AeStrings[625]);
            names.Add(aeCore.AeStrings[626], aeCore.AeStrings[627]);
            names.Add(aeCore.AeStrings[628], aeCore.AeStrings[629]);
            names.Add(aeCore.AeStrings[630], aeCore.AeStrings[631]);
            names.Add(aeCore.AeStrings[632], aeCore.AeStrings[633]);
            names.Add(aeCore.AeStrings[634], aeCore.AeStrings[635]);
            names.Add(aeCore.AeStrings[636], aeCore.AeStrings[637]);
            names.Add(aeCore.AeStrings[638], aeCore.AeStrings[639]);
            names.Add(aeCore.AeStrings[640], aeCore.AeStrings[641]);
            names.Add(aeCore.AeStrings[642], aeCore.AeStrings[643]);
            names.Add(aeCore.AeStrings[644], aeCore.AeStrings[645]);
            names.Add(aeCore.AeStrings[646], aeCore.AeStrings[647]);
            names.Add(aeCore.AeStrings[648], aeCore.AeStrings[649]);
            names.Add(aeCore.AeStrings[650], aeCore.AeStrings[651]);
            names.Add(aeCore.AeStrings[652], aeCore.AeStrings[653]);

            return names;
        }

    }
}
