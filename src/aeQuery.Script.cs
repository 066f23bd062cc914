/*
 * Sorts table rows by a list of sort specifications, turns script tokens from aeCore.AeStrings
 * into enum values, and runs a script of commands. SortRows handles one spec per recursion level
 * and orders the current rows with an index-tracking heap sort built from HeapSort, SiftDown,
 * Precedes and Swap. Rows whose key is unique are appended straight to a shared result list, and
 * each run of equal keys is passed to the next level. Every Parse-style method compares its text
 * against fixed tokens in a fixed order and returns one fallback member for null, empty or
 * unmatched text. RunScriptAsync walks the commands in order and dispatches each one by prefix,
 * calling KeepSystemParameters around run commands. It stops when a run command or an unknown
 * prefix reports an error, and it counts the scripts that end without one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PririTia
{
    public partial class aeQuery
    {
        /// <summary>
        /// Orders rows by sortSpecs[level] and recurses to break ties. A null rows on the first
        /// call means every table row; otherwise rows holds table row indices. Sorted row indices
        /// are appended to result, so the caller should pass an empty list. The return is null on
        /// success, or an error string built from AeStrings[134] and the column text when a column
        /// can't be found. On error, result keeps whatever rows were appended before it.
        /// </summary>
        string SortRows(List<string> sortSpecs, int level, List<int> rows, aeTable table, ref List<int> result)
        {
            // This branch is reached past the last spec, or at once for an empty spec list. Rows
            // still tied on every key are emitted in ascending row-index order, which also settles
            // the arbitrary order the unstable heap sort gives to ties.
            if (level >= sortSpecs.Count)
            {
                // When a top-level call has no spec at all, this yields rows 0..RowCount-1, so the
                // result is the table's natural order.
                rows ??= Enumerable.Range(0, table.RowCount).ToList();
                if (rows is not null && rows.Count > 0)
                {
                    rows.Sort();
                    result.AddRange(rows);
                }
                return null;
            }
            else
            {
                string text = sortSpecs[level] ?? string.Empty;
                // A null or empty spec is skipped, and the same rows go on to the next level
                // unchanged.
                if (string.IsNullOrEmpty(text)) return SortRows(sortSpecs, level + 1, rows, table, ref result);

                // Pad a trailing " ♦" marker with one more space
                if (text.EndsWith(" ♦"))
                    text += ' ';

                bool byColumnIndex = false;
                bool caseSensitive = false;
                string columnText = string.Empty;
                string sortKind = string.Empty;
                bool reverseOrder = false;
                // After the split on AeContinuation, parts[0] is the column, parts[1] the sort
                // kind, parts[2] the direction and parts[3] an optional flag. More than four parts
                // forces lookup by column index together with case-sensitive comparison. Otherwise
                // parts[3] picks exactly one of the two, and any other value leaves both off.
                string[] parts = text.Split(new string[] { aeCore.AeContinuation }, StringSplitOptions.None);
                if (parts.Length > 4)
                {
                    byColumnIndex = true;
                    caseSensitive = true;
                }
                else if (parts.Length > 3 && parts[3] == aeCore.AeStrings[131])
                {
                    byColumnIndex = true;
                    caseSensitive = false;
                }
                else if (parts.Length > 3 && parts[3] == aeCore.AeStrings[132])
                {
                    byColumnIndex = false;
                    caseSensitive = true;
                }
                else
                {
                    byColumnIndex = false;
                    caseSensitive = false;
                }

                // With two or fewer parts, columnText stays empty, so the name lookup below
                // normally finds nothing and the column-not-found error is returned.
                if (parts.Length > 2)
                {
                    columnText = parts[0];
                    sortKind = parts[1];
                    // The direction is matched on a prefix, ignoring case; HeapSort shows how this
                    // flag maps to the final order.
                    reverseOrder = parts[2].StartsWith(aeCore.AeStrings[133], StringComparison.OrdinalIgnoreCase);
                }

                int columnIndex = -1;
                if (byColumnIndex)
                {
                    // The check below treats only -1 as "not found", so any other value
                    // AeColumnToIndex returns is used as the column.
                    columnIndex = aeCore.AeColumnToIndex(columnText);
                }
                else
                {
                    // The name lookup ignores case and stops at the first match, so a later column
                    // with the same name is never chosen.
                    for (int columnCount = table.ColumnNames.Count, i = 0; i < columnCount; i++)
                    {
                        if (table.GetColumnName(i).Equals(columnText, StringComparison.OrdinalIgnoreCase))
                        {
                            columnIndex = i;
                            break;
                        }
                    }
                }
                if (columnIndex == -1) return aeCore.AeStrings[134] + aeCore.AeContinuation + columnText;

                // Each branch fills exactly one of data, dataInt or dataDouble and records which
                // one in keyType. The tie scan below reads only that array.
                int columnType = table.GetColumnType(columnIndex);
                var order = new List<int>();
                string[] data = Array.Empty<string>();
                int[] dataInt = Array.Empty<int>();
                double?[] dataDouble = Array.Empty<double?>();
                int keyType = 0; // 1 string, 2 double, 4 int

                // For type-1 columns the sort kind picks the key. An unrecognised kind leaves
                // keyType at 0, and this level is then skipped.
                if (columnType == 1)
                {
                    if (sortKind.Equals(aeCore.AeStrings[135], StringComparison.OrdinalIgnoreCase))
                    {
                        keyType = 1; // string
                        // The whole-column array is cloned because HeapSort reorders its argument
                        // in place. Sorting it directly would reorder the table's own column
                        // storage.
                        if (rows is null) data = (string[])table.GetStringColumn(columnIndex).Clone();
                        else data = table.GetStringValues(columnIndex, rows);
                        int len = data.Length;
                        if (!caseSensitive)
                        {
                            // Lowercasing the copy folds case for both sorting and tie detection.
                            // Nulls stay null and still sort last.
                            for (int i = 0; i < len; i++) if (data[i] is not null) data[i] = data[i].ToLowerInvariant();
                        }
                        order = HeapSort(ref data, reverseOrder);
                    }
                    else if (sortKind.Equals(aeCore.AeStrings[136], StringComparison.OrdinalIgnoreCase))
                    {
                        keyType = 4; // int
                        // The key is each value's string length, compared as an int.
                        if (rows is null) dataInt = (int[])table.GetStringLengths(columnIndex).Clone();
                        else dataInt = table.GetStringLengths(columnIndex, rows);
                        order = HeapSort(ref dataInt, reverseOrder);
                    }
                    else if (sortKind.Equals(aeCore.AeStrings[137], StringComparison.OrdinalIgnoreCase))
                    {
                        keyType = 1; // string domain
                        if (rows is null) data = (string[])table.GetStringColumn(columnIndex).Clone();
                        else data = table.GetStringValues(columnIndex, rows);
                        int len = data.Length;
                        // The key is the text from the first '@' to the end, so "Ann@Host" becomes
                        // "@host" when not case-sensitive. Values without '@' are kept whole,
                        // lowercased unless case-sensitive.
                        for (int i = 0; i < len; i++)
                        {
                            string item = data[i];
                            if (item is not null)
                            {
                                if (item.Contains('@'))
                                {
                                    // Keep the part from '@' on
                                    if (caseSensitive) data[i] = item.Substring(item.IndexOf('@'), item.Length - item.IndexOf('@'));
                                    else data[i] = item.Substring(item.IndexOf('@'), item.Length - item.IndexOf('@')).ToLowerInvariant();
                                }
                                else
                                {
                                    if (caseSensitive) data[i] = item; else data[i] = item.ToLowerInvariant();
                                }
                            }
                        }
                        order = HeapSort(ref data, reverseOrder);
                    }
                    else if (sortKind.Equals(aeCore.AeStrings[138], StringComparison.OrdinalIgnoreCase))
                    {
                        keyType = 2; // doubles
                        // The key is the column's values converted to numbers; null entries end up
                        // last after sorting.
                        if (rows is null) dataDouble = (double?[])table.GetColumnAsNumbers(columnIndex).Clone();
                        else dataDouble = table.GetValuesAsNumbers(columnIndex, rows);
                        order = HeapSort(ref dataDouble, reverseOrder);
                    }
                }
                else if (columnType == 2)
                {
                    keyType = 2; // doubles
                    // Number columns are sorted on their stored numeric values.
                    if (rows is null) dataDouble = (double?[])table.GetNumberColumn(columnIndex).Clone();
                    else dataDouble = table.GetNumberValues(columnIndex, rows);
                    order = HeapSort(ref dataDouble, reverseOrder);
                }
                else if (columnType == 3)
                {
                    keyType = 2;
                    // Type-3 columns are sorted on their values converted to numbers, the same way
                    // as the type-1 numeric sort kind.
                    if (rows is null) dataDouble = (double?[])table.GetColumnAsNumbers(columnIndex).Clone();
                    else dataDouble = table.GetValuesAsNumbers(columnIndex, rows);
                    order = HeapSort(ref dataDouble, reverseOrder);
                }
                else 
                {
                    // Any other column type is sorted as raw strings with no lowercasing, so case
                    // is never folded here even when the spec turns case sensitivity off.
                    keyType = 1;
                    if (rows is null) data = (string[])table.GetStringColumn(columnIndex).Clone();
                    else data = table.GetStringValues(columnIndex, rows);
                    order = HeapSort(ref data, reverseOrder);
                }

                // keyType is still 0 only after an unknown sort kind on a type-1 column.
                if (keyType == 0) return SortRows(sortSpecs, level + 1, rows, table, ref result);
                // HeapSort sorted the key array in place, and order[x] is the original position of
                // the key now at index x, so neighbouring keys can be compared directly. Runs of
                // equal keys are collected in tied as table row indices and handed to the next
                // level as a group.
                var tied = new List<int>();
                for (int x = 0; x < order.Count; x++)
                {
                    bool sameAsNext = false;
                    if (x < order.Count - 1)
                    {
                        if (keyType == 1)
                        {
                            // String == is ordinal, so with case-sensitive keys "A" and "a" form
                            // separate runs. Two nulls count as equal.
                            if (data[x] == data[x + 1]) sameAsNext = true;
                        }
                        else if (keyType == 2)
                        {
                            double? current = dataDouble[x];
                            double? next = dataDouble[x + 1];
                            // The lifted comparison treats two nulls as equal, but a null and a
                            // number as different.
                            if (current == next) sameAsNext = true;
                        }
                        else if (keyType == 4)
                        {
                            if (dataInt[x] == dataInt[x + 1]) sameAsNext = true;
                        }
                    }

                    // Trace keys [b, a, b] with rows null: the sorted keys put both b's side by
                    // side. The first b joins tied, the second closes the run, and both go to the
                    // next level together, while a is appended directly.
                    if (sameAsNext)
                    {
                        // When rows is given, order[x] is a position within rows, so it is mapped
                        // back through rows to a table row index.
                        if (rows is null) tied.Add(order[x]);
                        else tied.Add(rows[order[x]]);
                    }
                    else if (tied.Count > 0)
                    {
                        // The last member of a run has sameAsNext false, so it is added here, just
                        // before the run is sorted by the remaining specs.
                        if (rows is null) tied.Add(order[x]);
                        else tied.Add(rows[order[x]]);
                        // The recursion appends the tied rows to result in their sub-order before
                        // the scan moves on, so the output keeps this level's ordering around the
                        // run.
                        string subError = SortRows(sortSpecs, level + 1, tied, table, ref result);
                        // An error from a lower level ends the whole sort immediately.
                        if (!string.IsNullOrEmpty(subError)) return subError;
                        // A fresh list is used because the recursion received the old one as its
                        // rows.
                        tied = new List<int>();
                    }
                    else
                    {
                        if (rows is null) result.Add(order[x]);
                        else result.Add(rows[order[x]]);
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Sorts values in place with an unstable heap sort and returns, for each sorted position,
        /// the index that value had before sorting. SiftDown keeps at the root the element that
        /// Precedes the others, and each pass moves the root to the end. So reverse false gives
        /// largest to smallest, and reverse true gives smallest to largest. Nulls always precede,
        /// so they end up last either way. Example: [3,1,2] with reverse false becomes [3,2,1] and
        /// returns [0,2,1].
        /// </summary>
        List<int> HeapSort<T>(ref T[] values, bool reverse)
        {
            int n = values.GetLength(0);
            int[] idx = new int[n];
            for (int i = 0; i < n; i++) idx[i] = i;

            // Builds the heap by sifting down from the last parent (n/2-1) back to the root. For n
            // of 0 or 1, neither loop runs and the identity order is returned.
            for (int i = n / 2 - 1; i >= 0; i--)
            {
                SiftDown(i, n, ref values, ref idx, reverse);
            }
            // Each pass swaps the root into the shrinking tail and restores the heap over the
            // first i elements.
            for (int i = n - 1; i >= 1; i--)
            {
                Swap(0, i, ref values, ref idx);
                SiftDown(0, i, ref values, ref idx, reverse);
            }
            return Enumerable.ToList(idx);
        }
        /// <summary>
        /// Moves the element at root down while a child precedes it, choosing whichever child
        /// precedes its sibling. count bounds the live heap, so elements already placed in the tail
        /// are never touched. Values and indexes are swapped together, so indexes keeps tracking
        /// original positions.
        /// </summary>
        void SiftDown<T>(int root, int count, ref T[] values, ref int[] indexes, bool reverse)
        {
            int child;
            int leftChild = root * 2 + 1;
            int rightChild = leftChild + 1;
            while (true)
            {
                try
                {
                    if (leftChild >= count) return;
                    if (rightChild >= count) child = leftChild;
                    else
                    {
                        if (Precedes(values[rightChild], values[leftChild], reverse)) child = rightChild;
                        else child = leftChild;
                    }
                    if (Precedes(values[child], values[root], reverse))
                    {
                        Swap(root, child, ref values, ref indexes);
                        root = child;
                        leftChild = child * 2 + 1;
                        rightChild = leftChild + 1;
                    }
                    else return;
                }
                catch { }
            }
        }
        /// <summary>
        /// This is the ordering the heap uses. With reverse false, left precedes when it is
        /// smaller; with reverse true, when it is larger. A null left always precedes and a null
        /// right never does; left is checked first, so two nulls count as preceding.
        /// Comparer&lt;T&gt;.Default is used, so strings compare culture-sensitively here, unlike
        /// the ordinal == used for ties.
        /// </summary>
        bool Precedes<T>(T left, T right, bool reverse)
        {
            if (left == null) return true;
            if (right == null) return false;
            int cmp = Comparer<T>.Default.Compare(left, right);
            if (reverse) { if (cmp > 0) return true; else return false; }
            if (cmp < 0) return true; else return false;
        }
        /// <summary>
        /// Swaps the same two positions in both arrays, keeping each value paired with its original
        /// index.
        /// </summary>
        void Swap<T>(int x, int y, ref T[] values, ref int[] indexes)
        {
            T temp = values[x];
            values[x] = values[y];
            values[y] = temp;
            int tempIndex = indexes[x];
            indexes[x] = indexes[y];
            indexes[y] = tempIndex;
        }

        /// <summary>
        /// Returns the given file name asynchronously.
        /// </summary>
        /// <param name="fileName">File name provided</param>
        /// <param name="cts">Cancellation token.</param>
        /// <returns>The file name, or null when cancelled.</returns>
        public async Task<string> ResolveReferenceAsync(string fileName, CancellationTokenSource cts)
        {
            // A token that is already cancelled yields null. Otherwise Task.Yield makes the method
            // complete asynchronously, and the name comes back unchanged.
            if (cts.IsCancellationRequested) return null;
            await Task.Yield();
            return fileName;
        }

        /// <summary>
        /// Returns the given file name asynchronously; the extension is not applied.
        /// </summary>
        /// <param name="fileName">File name provided</param>
        /// <param name="extension">New extension</param>
        /// <param name="cts">Cancellation token</param>
        /// <returns>The file name, or null when cancelled.</returns>
        public async Task<string> ResolveReferenceAsync(string fileName, string extension, CancellationTokenSource cts)
        {
            // Cancellation is checked only before the yield, so a cancel requested afterwards
            // still returns the name.
            if (cts.IsCancellationRequested) return null;
            await Task.Yield();
            return fileName;
        }

        /// <summary>
        /// Parses string to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static TextComparison ParseTextComparison(string value)
        {
            // Tokens are matched whole and ordinally (case-sensitive) in this order, and the first
            // match wins.
            if (string.IsNullOrEmpty(value)) return TextComparison.None;
            else if (value.Equals(aeCore.AeStrings[139], StringComparison.Ordinal)) return TextComparison.IsEqual;
            else if (value.Equals(aeCore.AeStrings[140], StringComparison.Ordinal)) return TextComparison.StartsWith;
            else if (value.Equals(aeCore.AeStrings[141], StringComparison.Ordinal)) return TextComparison.EndsWith;
            else if (value.Equals(aeCore.AeStrings[142], StringComparison.Ordinal)) return TextComparison.Contains;
            else if (value.Equals(aeCore.AeStrings[143], StringComparison.Ordinal)) return TextComparison.IsEmpty;
            else if (value.Equals(aeCore.AeStrings[144], StringComparison.Ordinal)) return TextComparison.IsNumeric;
            else if (value.Equals(aeCore.AeStrings[145], StringComparison.Ordinal)) return TextComparison.IsNumericCaseSensitive;
            else if (value.Equals(aeCore.AeStrings[146], StringComparison.Ordinal)) return TextComparison.IsEqualCaseSensitive;
            else if (value.Equals(aeCore.AeStrings[147], StringComparison.Ordinal)) return TextComparison.StartsWithCaseSensitive;
            else if (value.Equals(aeCore.AeStrings[148], StringComparison.Ordinal)) return TextComparison.EndsWithCaseSensitive;
            else if (value.Equals(aeCore.AeStrings[149], StringComparison.Ordinal)) return TextComparison.ContainsCaseSensitive;
            else if (value.Equals(aeCore.AeStrings[150], StringComparison.Ordinal)) return TextComparison.IsEmptyCaseSensitive;
            else if (value.Equals(aeCore.AeStrings[151], StringComparison.Ordinal)) return TextComparison.IsNotEqual;
            else if (value.Equals(aeCore.AeStrings[152], StringComparison.Ordinal)) return TextComparison.DoesNotStartWith;
            else if (value.Equals(aeCore.AeStrings[153], StringComparison.Ordinal)) return TextComparison.DoesNotEndWith;
            else if (value.Equals(aeCore.AeStrings[154], StringComparison.Ordinal)) return TextComparison.DoesNotContain;
            else if (value.Equals(aeCore.AeStrings[155], StringComparison.Ordinal)) return TextComparison.IsNotEmpty;
            else if (value.Equals(aeCore.AeStrings[156], StringComparison.Ordinal)) return TextComparison.IsNotEqualCaseSensitive;
            else if (value.Equals(aeCore.AeStrings[157], StringComparison.Ordinal)) return TextComparison.DoesNotStartWithCaseSensitive;
            else if (value.Equals(aeCore.AeStrings[158], StringComparison.Ordinal)) return TextComparison.DoesNotEndWithCaseSensitive;
            else if (value.Equals(aeCore.AeStrings[159], StringComparison.Ordinal)) return TextComparison.DoesNotContainCaseSensitive;
            else if (value.Equals(aeCore.AeStrings[160], StringComparison.Ordinal)) return TextComparison.IsNotEmptyCaseSensitive;
            else if (value.Equals(aeCore.AeStrings[161], StringComparison.Ordinal)) return TextComparison.IsNotNumeric;
            else if (value.Equals(aeCore.AeStrings[162], StringComparison.Ordinal)) return TextComparison.IsNotNumericCaseSensitive;
            else if (value.Equals(aeCore.AeStrings[163], StringComparison.Ordinal)) return TextComparison.Matches;
            else if (value.Equals(aeCore.AeStrings[164], StringComparison.Ordinal)) return TextComparison.DoesNotMatch;
            else if (value.Equals(aeCore.AeStrings[165], StringComparison.Ordinal)) return TextComparison.MatchesCaseSensitive;
            else if (value.Equals(aeCore.AeStrings[166], StringComparison.Ordinal)) return TextComparison.DoesNotMatchCaseSensitive;
            else return TextComparison.None;
        }

        /// <summary>
        /// Parses string to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static NumberComparison ParseNumberComparison(string value)
        {
            // Tokens [139] and [151] are the same ones read by ParseTextComparison and
            // ParseDateComparison, so the same text means equal and not-equal in all three.
            if (string.IsNullOrEmpty(value)) return NumberComparison.None;
            else if (value.Equals(aeCore.AeStrings[139], StringComparison.Ordinal)) return NumberComparison.IsEqual;
            else if (value.Equals(aeCore.AeStrings[151], StringComparison.Ordinal)) return NumberComparison.IsNotEqual;
            else if (value.Equals(aeCore.AeStrings[167], StringComparison.Ordinal)) return NumberComparison.IsGreaterThan;
            else if (value.Equals(aeCore.AeStrings[168], StringComparison.Ordinal)) return NumberComparison.IsGreaterThanOrEqual;
            else if (value.Equals(aeCore.AeStrings[169], StringComparison.Ordinal)) return NumberComparison.IsLessThan;
            else if (value.Equals(aeCore.AeStrings[170], StringComparison.Ordinal)) return NumberComparison.IsLessThanOrEqual;
            else return NumberComparison.None;
        }

        /// <summary>
        /// Parses string to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static DateComparison ParseDateComparison(string value)
        {
            // Exact ordinal matching; anything unmatched, including a token in different case,
            // gives None.
            if (string.IsNullOrEmpty(value)) return DateComparison.None;
            else if (value.Equals(aeCore.AeStrings[139], StringComparison.Ordinal)) return DateComparison.IsEqual;
            else if (value.Equals(aeCore.AeStrings[151], StringComparison.Ordinal)) return DateComparison.IsNotEqual;
            else if (value.Equals(aeCore.AeStrings[171], StringComparison.Ordinal)) return DateComparison.IsBefore;
            else if (value.Equals(aeCore.AeStrings[172], StringComparison.Ordinal)) return DateComparison.IsAfter;
            else if (value.Equals(aeCore.AeStrings[173], StringComparison.Ordinal)) return DateComparison.IsOnOrBefore;
            else if (value.Equals(aeCore.AeStrings[174], StringComparison.Ordinal)) return DateComparison.IsOnOrAfter;
            else if (value.Equals(aeCore.AeStrings[175], StringComparison.Ordinal)) return DateComparison.Ae3yW8g;
            else if (value.Equals(aeCore.AeStrings[176], StringComparison.Ordinal)) return DateComparison.Ae0q7vJ0q;
            else return DateComparison.None;
        }

        /// <summary>
        /// Parses string prefix to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static AeyQQ Ae7vq5g(string value)
        {
            // Matching is by prefix, so text with extra characters after a known token still
            // matches. The order of checks decides the member when one token starts with another.
            if (string.IsNullOrEmpty(value)) return AeyQQ.AeqG5ky;
            else if (value.StartsWith(aeCore.AeStrings[177], StringComparison.Ordinal)) return AeyQQ.AeqjKQ;
            else if (value.StartsWith(aeCore.AeStrings[178], StringComparison.Ordinal)) return AeyQQ.AeQ2z8jX;
            else if (value.StartsWith(aeCore.AeStrings[179], StringComparison.Ordinal)) return AeyQQ.Aeqj0kZ;
            else if (value.StartsWith(aeCore.AeStrings[180], StringComparison.Ordinal)) return AeyQQ.AeQZJq;
            else if (value.StartsWith(aeCore.AeStrings[181], StringComparison.Ordinal)) return AeyQQ.Aew0yB;
            else if (value.StartsWith(aeCore.AeStrings[182], StringComparison.Ordinal)) return AeyQQ.AeQZJ4z;
            else if (value.StartsWith(aeCore.AeStrings[183], StringComparison.Ordinal)) return AeyQQ.AeQ9j1xx;
            else if (value.StartsWith(aeCore.AeStrings[184], StringComparison.Ordinal)) return AeyQQ.AeQ6zqV;
            else if (value.StartsWith(aeCore.AeStrings[185], StringComparison.Ordinal)) return AeyQQ.AeQJXj;
            else return AeyQQ.AeqG5ky;
        }

        /// <summary>
        /// Parses string prefix to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static PeriodUnit ParsePeriodUnit(string value)
        {
            // Ordinal prefix matching; earlier checks win when tokens overlap.
            if (string.IsNullOrEmpty(value)) return PeriodUnit.None;
            else if (value.StartsWith(aeCore.AeStrings[186], StringComparison.Ordinal)) return PeriodUnit.Day;
            else if (value.StartsWith(aeCore.AeStrings[187], StringComparison.Ordinal)) return PeriodUnit.WeekSunday;
            else if (value.StartsWith(aeCore.AeStrings[188], StringComparison.Ordinal)) return PeriodUnit.WeekMonday;
            else if (value.StartsWith(aeCore.AeStrings[189], StringComparison.Ordinal)) return PeriodUnit.Month;
            else if (value.StartsWith(aeCore.AeStrings[190], StringComparison.Ordinal)) return PeriodUnit.Quarter;
            else if (value.StartsWith(aeCore.AeStrings[191], StringComparison.Ordinal)) return PeriodUnit.Year;
            else return PeriodUnit.None;
        }

        /// <summary>
        /// Parses string to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static RelativeDate ParseRelativeDate(string value)
        {
            // Every token except [107] must match exactly. [107] is a prefix, so any text starting
            // with it gives ThisMonth, and it is tested before [108] through [114].
            if (string.IsNullOrEmpty(value)) return RelativeDate.None;
            else if (value.Equals(aeCore.AeStrings[103], StringComparison.Ordinal)) return RelativeDate.Today;
            else if (value.Equals(aeCore.AeStrings[104], StringComparison.Ordinal)) return RelativeDate.Yesterday;
            else if (value.Equals(aeCore.AeStrings[105], StringComparison.Ordinal)) return RelativeDate.ThisWeekSunday;
            else if (value.Equals(aeCore.AeStrings[106], StringComparison.Ordinal)) return RelativeDate.ThisWeekMonday;
            else if (value.StartsWith(aeCore.AeStrings[107], StringComparison.Ordinal)) return RelativeDate.ThisMonth;
            else if (value.Equals(aeCore.AeStrings[108], StringComparison.Ordinal)) return RelativeDate.ThisQuarter;
            else if (value.Equals(aeCore.AeStrings[109], StringComparison.Ordinal)) return RelativeDate.ThisYear;
            else if (value.Equals(aeCore.AeStrings[110], StringComparison.Ordinal)) return RelativeDate.LastWeekSunday;
            else if (value.Equals(aeCore.AeStrings[111], StringComparison.Ordinal)) return RelativeDate.LastWeekMonday;
            else if (value.Equals(aeCore.AeStrings[112], StringComparison.Ordinal)) return RelativeDate.LastMonth;
            else if (value.Equals(aeCore.AeStrings[113], StringComparison.Ordinal)) return RelativeDate.LastQuarter;
            else if (value.Equals(aeCore.AeStrings[114], StringComparison.Ordinal)) return RelativeDate.LastYear;
            else return RelativeDate.None;
        }

        /// <summary>
        /// Parses string to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static Aggregation ParseAggregation(string value)
        {
            // Only [198] is matched as a prefix, so text that continues past it still gives Join.
            // Every other entry must match whole.
            if (string.IsNullOrEmpty(value)) return Aggregation.None;
            else if (value.Equals(aeCore.AeStrings[192], StringComparison.Ordinal)) return Aggregation.First;
            else if (value.Equals(aeCore.AeStrings[193], StringComparison.Ordinal)) return Aggregation.FirstNonBlank;
            else if (value.Equals(aeCore.AeStrings[194], StringComparison.Ordinal)) return Aggregation.FirstNonZero;
            else if (value.Equals(aeCore.AeStrings[195], StringComparison.Ordinal)) return Aggregation.Last;
            else if (value.Equals(aeCore.AeStrings[196], StringComparison.Ordinal)) return Aggregation.LastNonBlank;
            else if (value.Equals(aeCore.AeStrings[197], StringComparison.Ordinal)) return Aggregation.LastNonZero;
            else if (value.StartsWith(aeCore.AeStrings[198], StringComparison.Ordinal)) return Aggregation.Join;
            else if (value.Equals(aeCore.AeStrings[199], StringComparison.Ordinal)) return Aggregation.Longest;
            else if (value.Equals(aeCore.AeStrings[200], StringComparison.Ordinal)) return Aggregation.Shortest;
            else if (value.Equals(aeCore.AeStrings[201], StringComparison.Ordinal)) return Aggregation.Sum;
            else if (value.Equals(aeCore.AeStrings[202], StringComparison.Ordinal)) return Aggregation.Average;
            else if (value.Equals(aeCore.AeStrings[203], StringComparison.Ordinal)) return Aggregation.CountValues;
            else if (value.Equals(aeCore.AeStrings[204], StringComparison.Ordinal)) return Aggregation.Count;
            else if (value.Equals(aeCore.AeStrings[205], StringComparison.Ordinal)) return Aggregation.CountUnique;
            else if (value.Equals(aeCore.AeStrings[206], StringComparison.Ordinal)) return Aggregation.Median;
            else if (value.Equals(aeCore.AeStrings[207], StringComparison.Ordinal)) return Aggregation.FirstQuartile;
            else if (value.Equals(aeCore.AeStrings[208], StringComparison.Ordinal)) return Aggregation.ThirdQuartile;
            else if (value.Equals(aeCore.AeStrings[209], StringComparison.Ordinal)) return Aggregation.Minimum;
            else if (value.Equals(aeCore.AeStrings[210], StringComparison.Ordinal)) return Aggregation.Maximum;
            else if (value.Equals(aeCore.AeStrings[211], StringComparison.Ordinal)) return Aggregation.Earliest;
            else if (value.Equals(aeCore.AeStrings[212], StringComparison.Ordinal)) return Aggregation.Latest;
            else return Aggregation.None;
        }

        /// <summary>
        /// Parses string to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static Ae7qVVv AeQ7q9xv(string value)
        {
            // Tokens [201], [202], [203], [209] and [210] are the same ones ParseAggregation
            // reads. [219] is matched as a prefix; the rest must match whole.
            if (string.IsNullOrEmpty(value)) return Ae7qVVv.AeqG5ky;
            else if (value.Equals(aeCore.AeStrings[213], StringComparison.Ordinal)) return Ae7qVVv.Ae1jZwX;
            else if (value.Equals(aeCore.AeStrings[214], StringComparison.Ordinal)) return Ae7qVVv.AeQxwj;
            else if (value.Equals(aeCore.AeStrings[215], StringComparison.Ordinal)) return Ae7qVVv.Aeqz3jJ;
            else if (value.Equals(aeCore.AeStrings[216], StringComparison.Ordinal)) return Ae7qVVv.AeqX3yb;
            else if (value.Equals(aeCore.AeStrings[217], StringComparison.Ordinal)) return Ae7qVVv.AeQ1bB7g;
            else if (value.Equals(aeCore.AeStrings[218], StringComparison.Ordinal)) return Ae7qVVv.AeQJX4k;
            else if (value.StartsWith(aeCore.AeStrings[219], StringComparison.Ordinal)) return Ae7qVVv.Ae3qBYQ;
            else if (value.Equals(aeCore.AeStrings[220], StringComparison.Ordinal)) return Ae7qVVv.AeQ0j0xB;
            else if (value.Equals(aeCore.AeStrings[202], StringComparison.Ordinal)) return Ae7qVVv.Aeq0v3q8g;
            else if (value.Equals(aeCore.AeStrings[203], StringComparison.Ordinal)) return Ae7qVVv.Ae2q1w9z4x;
            else if (value.Equals(aeCore.AeStrings[209], StringComparison.Ordinal)) return Ae7qVVv.AeqVJK;
            else if (value.Equals(aeCore.AeStrings[210], StringComparison.Ordinal)) return Ae7qVVv.Ae3qv0j0x;
            else if (value.Equals(aeCore.AeStrings[201], StringComparison.Ordinal)) return Ae7qVVv.Ae9jzg2q;
            else if (value.Equals(aeCore.AeStrings[221], StringComparison.Ordinal)) return Ae7qVVv.AeQ0xBg;
            else return Ae7qVVv.AeqG5ky;
        }

        /// <summary>
        /// Parses string to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static DateTruncation ParseDateTruncation(string value)
        {
            // Exact ordinal matching; unmatched text gives None.
            if (string.IsNullOrEmpty(value)) return DateTruncation.None;
            else if (value.Equals(aeCore.AeStrings[222], StringComparison.Ordinal)) return DateTruncation.Minute;
            else if (value.Equals(aeCore.AeStrings[223], StringComparison.Ordinal)) return DateTruncation.Hour;
            else if (value.Equals(aeCore.AeStrings[224], StringComparison.Ordinal)) return DateTruncation.Day;
            else if (value.Equals(aeCore.AeStrings[225], StringComparison.Ordinal)) return DateTruncation.WeekSunday;
            else if (value.Equals(aeCore.AeStrings[226], StringComparison.Ordinal)) return DateTruncation.WeekMonday;
            else if (value.Equals(aeCore.AeStrings[227], StringComparison.Ordinal)) return DateTruncation.Month;
            else if (value.Equals(aeCore.AeStrings[228], StringComparison.Ordinal)) return DateTruncation.Quarter;
            else if (value.Equals(aeCore.AeStrings[229], StringComparison.Ordinal)) return DateTruncation.Year;
            else return DateTruncation.None;
        }
        // The number of scripts run without error.
        internal int SuccessfulRunCount;
        /// <summary>
        /// Executes a list of script commands in order.
        /// </summary>
        /// <param name="commands">String list of commands to be executed</param>
        /// <param name="stopOnError">Flag passed on to each command's execution</param>
        /// <param name="cts">Cancellation token to stop execution</param>
        /// <returns>Error code. If null or string empty normal execution; otherwise aborted execution</returns>
        internal async Task<string> RunScriptAsync(List<string> commands, bool stopOnError, CancellationTokenSource cts)
        {
            // A token cancelled before the script starts returns null, the same value as a normal
            // run, and SuccessfulRunCount is not changed.
            if (cts.IsCancellationRequested) return null;
            
            string err = null;

            if (string.IsNullOrEmpty(err))
            {
                // A null or empty command list is reported with the same AeStrings[0] code that
                // cancellation uses below.
                if (commands == null || commands.Count == 0)
                {
                    err = aeCore.AeStrings[0];
                }
                else
                {

                    // Ensures the table keyed by AeCurrentTable exists before any command runs.
                    if (!Tables.ContainsKey(aeCore.AeCurrentTable)) Tables.Add(aeCore.AeCurrentTable, new aeTable(this));

                    foreach (string cmd in commands)
                    {
                        // Cancellation is checked only between commands, so this loop never
                        // interrupts a command that is already running.
                        if (cts.IsCancellationRequested) 
                        {
                            KeepSystemParameters();
                            err = aeCore.AeStrings[0];
                            break;
                        }

                        // Null or empty lines are skipped without effect.
                        if (string.IsNullOrEmpty(cmd)) continue;

                        // Prefixes are tested in this order, ignoring case, and each branch strips
                        // its prefix before passing on the rest.
                        if (cmd.StartsWith(aeCore.AeStrings[230], StringComparison.OrdinalIgnoreCase))
                        {
                            // This result does not break the loop. A later run command or an
                            // unknown line may replace err, and if this is the last line its value
                            // becomes the script's result.
                            err = ParseParameterDeclaration(cmd.Substring(aeCore.AeStrings[230].Length));
                        }
                        else if (cmd.StartsWith(aeCore.AeStrings[87], StringComparison.OrdinalIgnoreCase))
                        {

                            string commandText = cmd.Substring(aeCore.AeStrings[87].Length);
                            
                            // Run the command on a background thread
                            try 
                            {
                                // Task.Run with an async lambda unwraps to Task<string>, so err
                                // receives the command's own result while the command runs on a
                                // thread-pool thread.
                                err = await Task.Run(async () => 
                                {
                                    return await RunCommandAsync(commandText, stopOnError, cts);
                                }); 
                            }
                            catch(Exception ex)
                            {
                                // Any exception from the command becomes an error string starting
                                // with "!", which ends the script.
                                err = "!" + ex?.Message;
                            }


                            // A command that returns no error after cancellation was requested
                            // still ends the script with the cancellation code.
                            if (cts.IsCancellationRequested && string.IsNullOrEmpty(err))
                            {
                                err = aeCore.AeStrings[0];
                            }

                            // Runs after every run command, whether it succeeded or failed, before
                            // the break check.
                            KeepSystemParameters();
                            if (!string.IsNullOrEmpty(err)) break;
                        }
                        else if (cmd.StartsWith(aeCore.AeFunctionPrefix, StringComparison.OrdinalIgnoreCase))
                        {
                            // Runs before the ready flag is raised for the function line.
                            KeepSystemParameters();

                            // This branch leaves err unchanged, so a function line never stops the
                            // script by itself.
                            string commandText = cmd.Substring(aeCore.AeFunctionPrefix.Length);
                            
                            Core.AeReadyFlag(aeCore.AeStrings[231] + commandText);
                        }
                        else
                        {
                            // Any other non-empty line aborts the script with AeStrings[232].
                            err = aeCore.AeStrings[232];
                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(err))
                    {
                        // Counts only scripts whose final err is null or empty.
                        SuccessfulRunCount++;
                    }
                    else
                    {
                        // On the cancellation and run-command error paths, KeepSystemParameters
                        // has already been called before the break, so it runs again here.
                        KeepSystemParameters();
                    }
                }
            }
            return err;
        }
    }
}
