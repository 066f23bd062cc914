/*
 * Stores a table as typed columns under zero-based column ids, with ColumnTypes recording which of
 * StringColumns, NumberColumns or DateColumns holds each column's values and ColumnNames holding
 * its header. LoadArray builds a table from a 2-D object array, choosing one type per column by
 * scanning the cells below the header. The add, insert, remove, replace and set methods keep the
 * value dictionaries, names and types in step, while the GetColumnAs and GetValuesAs methods
 * convert any column to text, numbers or dates when it is read, using OLE Automation values to
 * move between numbers and dates. AppendRows stacks another table's rows under columns with
 * matching names, and MergeByKeys joins another table's non-key columns onto rows whose key values
 * match, appending the rows that have no match.
 */
using System;
using System.Collections.Generic;

#pragma warning disable IDE1006 // Naming Styles

namespace PririTia;

/// <summary>
/// Column ids are expected to run from 0 to ColumnNames.Count - 1 without gaps: addColumn uses
/// ColumnNames.Count as the next id, and InsertColumn and RemoveColumn shift ids to keep them
/// contiguous. A type-0 column has a name and a type but no entry in any value dictionary, so
/// getters hand out null-filled placeholders for it.
/// </summary>
class ColumnTable
{
    /// <summary>
    /// The limit is compared against the array's upper row index, not against a count of rows, so
    /// with a lower bound of 1 and a header the scan covers rows 2 to 2000.
    /// </summary>
    private const int MaxTypeScanRows = 2000; //Any column for which we cannot guess the type based on the top MaxTypeScanRows rows will default to a string type.
    /// <summary>
    /// Value lists for type-1 columns, keyed by column id; each list should hold one entry per row,
    /// with null for an empty cell.
    /// </summary>
    internal Dictionary<int, List<string>> StringColumns;
    /// <summary>
    /// Value lists for type-2 columns; null marks a missing or unparseable number.
    /// </summary>
    internal Dictionary<int, List<double?>> NumberColumns;
    /// <summary>
    /// Value lists for type-3 columns; null marks a missing or unparseable date.
    /// </summary>
    internal Dictionary<int, List<DateTime?>> DateColumns;
    internal SortedDictionary<int, string> ColumnNames; // int is the column id (key of the other dictionaries), string is the column name
    internal SortedDictionary<int, int> ColumnTypes;  // int is the column id (key of the other dictionaries), value is the data type, 0 undefined (just the header), 1 string, 2 numeric, 3 DateTime
    /// <summary>
    /// Number of data rows, not counting the header. Several getters size their placeholder lists
    /// from it, and NormalizeRowCount recomputes it as the longest value list and pads the shorter
    /// ones.
    /// </summary>
    internal int RowCount = 0;
    /// <summary>
    /// Clear does not reset Caption, SourceName or AeErrorText, and no method here reads or writes
    /// them.
    /// </summary>
    internal string Caption = null;
    internal string SourceName = null;
    internal string AeErrorText = null;

    internal ColumnTable()
    {
        // Without this call the dictionaries stay null and every member that touches them throws.
        Clear();
    }
    internal ColumnTable(object[,] values, bool hasHeader)
    {
        // Clear must run first, because LoadArray recreates only the names and types dictionaries
        // and adds into the existing value dictionaries.
        Clear();
        // With trimPartial false, every array row is loaded and an empty column does not end the
        // load early.
        LoadArray(values, hasHeader, false);
    }


    /// <summary>
    /// Replaces all five dictionaries with new instances instead of emptying them, so lists
    /// returned earlier by GetStringColumn and similar getters are no longer tied to this table.
    /// </summary>
    internal void Clear()
    {
        StringColumns = new Dictionary<int, List<string>>();
        NumberColumns = new Dictionary<int, List<double?>>();
        DateColumns = new Dictionary<int, List<DateTime?>>();
        ColumnNames = new SortedDictionary<int, string>();
        ColumnTypes = new SortedDictionary<int, int>();
        RowCount = 0;
    }

    /// <summary>
    /// Packs the table into a five-element array in a fixed order: types, names, then the string,
    /// number and date values as arrays keyed by column id. The types and names dictionaries are
    /// the live instances, while each value list is copied into a new array, so later in-place
    /// edits to names or types show through but edits to values do not.
    /// </summary>
    internal object[] objects()
    {
        Dictionary<int, string[]> stringArrays = new Dictionary<int, string[]>();
        Dictionary<int, double?[]> numberArrays = new Dictionary<int, double?[]>();
        Dictionary<int, DateTime?[]> dateArrays = new Dictionary<int, DateTime?[]>();
        foreach (int n in StringColumns.Keys)
            stringArrays.Add(n, StringColumns[n].ToArray());
        foreach (int n in NumberColumns.Keys)
            numberArrays.Add(n, NumberColumns[n].ToArray());
        foreach (int n in DateColumns.Keys)
            dateArrays.Add(n, DateColumns[n].ToArray());
        return new object[5] { ColumnTypes, ColumnNames, stringArrays, numberArrays, dateArrays };
    }


    /// <summary>
    /// Text conversion that keeps null as null, used by LoadArray to fill string columns.
    /// </summary>
    internal static string? ToString(object? o)
    {
        if (o == null) return null;
        return o.ToString();
    }

    /// <summary>
    /// A boxed DateTime passes through unchanged; any other value is parsed from its text with
    /// DateTime.TryParse under the current culture, and text that does not parse yields null
    /// instead of throwing.
    /// </summary>
    internal static DateTime? ToDateTime(object? o)
    {
        if (o == null) return null;
        if (o.GetType() == typeof(DateTime)) { return (DateTime)o; }
        if (DateTime.TryParse(o.ToString(), out var parsed))
            return parsed;
        return null;
    }
    /// <summary>
    /// Doubles pass through directly, and other values, ints included, are parsed from their text
    /// with NumberStyles.Any under the invariant culture, so "1,234.5" reads as 1234.5. Text that
    /// does not parse gives null.
    /// </summary>
    internal static double? ToDouble(object? o)
    {
        if (o == null) return null;
        if (o.GetType() == typeof(double)) { return (double)o; }
        if (o.GetType() == typeof(decimal)) { return Convert.ToDouble(o); }
        if (double.TryParse(o.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var parsed))
            return parsed;
        return null;
    }


    /// <summary>
    /// Zero-based form of NumberToLetters: index 0 becomes 1 and yields the letter A, and index 27
    /// becomes 28 and yields AB.
    /// </summary>
    internal static string IndexToLetters(int index)
    {
        return NumberToLetters(index + 1);
    }

    /// <summary>
    /// Converts a one-based number to bijective base-26 letters (1 = A, 26 = Z, 27 = AA) and puts
    /// them in front of the starting text taken from aeCore.AeStrings[116]. Each pass takes
    /// (remaining - 1) mod 26 as the next letter from the right, then removes that digit and
    /// divides by 26. Example: 28 gives digit 1 ('B') and remaining (28 - 2) / 26 = 1, then digit 0
    /// ('A') and remaining 0, so the letters are AB. Zero or a negative number adds no letters.
    /// </summary>
    internal static string NumberToLetters(int number)
    {
        string letters = aeCore.AeStrings[116];
        // Integer division is exact here, because remaining - (digit + 1) is always a multiple of
        // 26 for a positive remaining.
        decimal remaining = number;
        while (remaining > 0)
        {
            decimal digit = (remaining - 1) % 26;
            // Adding the digit (0 to 25) to 65 maps it onto the ASCII capitals 'A' to 'Z'.
            char letter = (char)(digit + 65);
            letters = letter + letters;
            remaining = (remaining - (digit + 1)) / 26;
        }
        return letters;
    }

    /// <summary>
    /// Adds the column at id ColumnNames.Count, which is a fresh id only while ids run contiguously
    /// from 0. RowCount grows to the list's length, but shorter lists in other columns are not
    /// padded until NormalizeRowCount runs. The list is stored by reference, so later changes the
    /// caller makes to it change the table.
    /// </summary>
    internal void addColumn(List<string> values, string name)
    {
        int columnIndex = ColumnNames.Count;
        StringColumns.Add(columnIndex, values);
        ColumnNames.Add(columnIndex, name);
        ColumnTypes.Add(columnIndex, 1);
        if (values.Count > RowCount) RowCount = values.Count;
    }
    /// <summary>
    /// Numeric counterpart of the string overload: same id rule, RowCount growth and stored
    /// reference.
    /// </summary>
    internal void addColumn(List<double?> values, string name)
    {
        int columnIndex = ColumnNames.Count;
        NumberColumns.Add(columnIndex, values);
        ColumnNames.Add(columnIndex, name);
        ColumnTypes.Add(columnIndex, 2);
        if (values.Count > RowCount) RowCount = values.Count;
    }
    /// <summary>
    /// Date counterpart of the string overload: same id rule, RowCount growth and stored reference.
    /// </summary>
    internal void addColumn(List<DateTime?> values, string name)
    {
        int columnIndex = ColumnNames.Count;
        DateColumns.Add(columnIndex, values);
        ColumnNames.Add(columnIndex, name);
        ColumnTypes.Add(columnIndex, 3);
        if (values.Count > RowCount) RowCount = values.Count;
    }
    /// <summary>
    /// Adds a type-0 column with a name but no value list, leaving RowCount alone; getters return
    /// RowCount nulls for it until a Set or Replace call gives it values.
    /// </summary>
    internal void addHeaderColumn(string name)
    {
        int columnIndex = ColumnNames.Count;
        ColumnNames.Add(columnIndex, name);
        ColumnTypes.Add(columnIndex, 0);
    }

    /// <summary>
    /// Swaps an existing column's values for a string list and removes its old list from whichever
    /// dictionary its current type points to; a type-0 column has no list to remove. The name is
    /// kept, and the list's length is not checked against RowCount. An unknown id makes the
    /// ColumnTypes indexer throw KeyNotFoundException.
    /// </summary>
    internal void ReplaceColumn(int columnIndex, List<string> values)
    {
        if (ColumnTypes[columnIndex] == 1)
            StringColumns.Remove(columnIndex);
        else if (ColumnTypes[columnIndex] == 2)
            NumberColumns.Remove(columnIndex);
        else if (ColumnTypes[columnIndex] == 3)
            DateColumns.Remove(columnIndex);
        // Add throws on a duplicate id, which the removal above prevents as long as each column's
        // type and its dictionary entry agree.
        StringColumns.Add(columnIndex, values);
        ColumnTypes[columnIndex] = 1;
    }
    /// <summary>
    /// Numeric counterpart of the string overload, with the same removal and length rules.
    /// </summary>
    internal void ReplaceColumn(int columnIndex, List<double?> values)
    {
        if (ColumnTypes[columnIndex] == 1)
            StringColumns.Remove(columnIndex);
        else if (ColumnTypes[columnIndex] == 2)
            NumberColumns.Remove(columnIndex);
        else if (ColumnTypes[columnIndex] == 3)
            DateColumns.Remove(columnIndex);
        NumberColumns.Add(columnIndex, values);
        ColumnTypes[columnIndex] = 2;
    }
    /// <summary>
    /// Date counterpart of the string overload, with the same removal and length rules.
    /// </summary>
    internal void ReplaceColumn(int columnIndex, List<DateTime?> values)
    {
        if (ColumnTypes[columnIndex] == 1)
            StringColumns.Remove(columnIndex);
        else if (ColumnTypes[columnIndex] == 2)
            NumberColumns.Remove(columnIndex);
        else if (ColumnTypes[columnIndex] == 3)
            DateColumns.Remove(columnIndex);
        DateColumns.Add(columnIndex, values);
        ColumnTypes[columnIndex] = 3;
    }


    #region Column

    /// <summary>
    /// Returns null for an unknown id instead of throwing.
    /// </summary>
    internal string? GetColumnName(int columnIndex)
    {
        if (ColumnNames.TryGetValue(columnIndex, out var name))
            return name;
        return null;
    }
    /// <summary>
    /// An unknown id reports 0, the same value as a header-only column, so callers cannot tell the
    /// two apart by this result.
    /// </summary>
    internal int GetColumnType(int columnIndex)
    {
        if (ColumnTypes.TryGetValue(columnIndex, out var result))
            return result;
        else
            return 0;
    }
    /// <summary>
    /// Returns the stored list itself when the column holds strings, so edits to it change the
    /// table; for any other type or an unknown id it builds a new list of RowCount nulls without
    /// converting the values.
    /// </summary>
    internal List<string> GetStringColumn(int columnIndex)
    {
        if (StringColumns.TryGetValue(columnIndex, out var strings))
            return strings;
        else
        {
            var result = new List<string>();
            for (int n = 0; n < RowCount; n++)
            {
                result.Add(null);
            }
            return result;
        }
    }
    /// <summary>
    /// Converts any column type to text. Strings come back as the stored list rather than a copy,
    /// numbers go through Convert.ToString under the current culture, dates use the format in
    /// aeCore.AeDateFormat, and type 0 gives RowCount nulls. Converted lists follow the source
    /// list's length, not RowCount, and the id must exist in ColumnTypes.
    /// </summary>
    internal List<string> GetColumnAsStrings(int columnIndex)
    {
        if (ColumnTypes[columnIndex] == 1)
        {
            // Covers a type-1 column that has no list in StringColumns.
            if (!StringColumns.TryGetValue(columnIndex, out var result))
            {
                result = new List<string>();
                for (int n = 0; n < RowCount; n++)
                {
                    result.Add(null);
                }
            }
            return result;
        }
        else if (ColumnTypes[columnIndex] == 2)
        {
            var result = new List<string>();
            var numbers = NumberColumns[columnIndex];
            for (int i = 0; i < numbers.Count; i++)
            {
                if (numbers[i] == null)
                    result.Add(null);
                else
                    result.Add(Convert.ToString(numbers[i]));
            }
            return result;
        }
        else if (ColumnTypes[columnIndex] == 3)
        {
            var result = new List<string>();
            var dates = DateColumns[columnIndex];
            for (int i = 0; i < dates.Count; i++)
            {
                if (dates[i] == null)
                    result.Add(null);
                else
                    result.Add(((DateTime)dates[i]).ToString(aeCore.AeDateFormat));
            }
            return result;
        }
        else
        {
            var result = new List<string>();
            for (int n = 0; n < RowCount; n++)
            {
                result.Add(null);
            }
            return result;
        }
    }
    /// <summary>
    /// Same as GetColumnAsStrings except that date columns use the given format. The date loop runs
    /// to RowCount rather than to the list's length, so the date list must hold at least RowCount
    /// entries.
    /// </summary>
    internal List<string> GetColumnAsStrings(int columnIndex, string format)
    {
        var result = new List<string>();
        if (ColumnTypes[columnIndex] == 3)
        {
            var dates = DateColumns[columnIndex];
            for (int i = 0; i < RowCount; i++)
            {
                if (dates[i] == null)
                    result.Add(null);
                else
                    result.Add(((DateTime)dates[i]).ToString(format));
            }
        }
        else result = GetColumnAsStrings(columnIndex);
        return result;
    }
    /// <summary>
    /// Renders any column as dates in the given format. Text is parsed with DateTime.TryParse under
    /// the current culture, and numbers are read as OLE Automation dates, whose integer part counts
    /// days and whose fraction is the time of day, so 1.5 is noon on the day after 1.0. Null, empty
    /// or unparseable entries stay null, and type-0 or missing columns give RowCount nulls.
    /// </summary>
    internal List<string> GetColumnAsDateStrings(int columnIndex, string format)
    {
        if (ColumnTypes[columnIndex] == 1)
        {
            var strings = StringColumns[columnIndex];
            int count = strings.Count;
            var result = new List<string>(new string[count]);
            for (int i = 0; i < count; i++)
            {
                string o = strings[i];
                if (!string.IsNullOrEmpty(o))
                {
                    DateTime dt = DateTime.MinValue;
                    if (DateTime.TryParse(o, out dt))
                    {
                        // SpecifyKind only relabels the parsed value as Local and leaves its clock
                        // time unchanged, so the output matches the parsed time unless the format
                        // prints a time zone offset.
                        DateTime dt2 = DateTime.SpecifyKind(dt, DateTimeKind.Local);
                        result[i] = dt2.ToString(format);
                    }
                }
            }
            return result;
        }
        else if (ColumnTypes[columnIndex] == 2)
        {
            var numbers = NumberColumns[columnIndex];
            int n = numbers.Count;
            var result = new List<string>(new string[n]);
            for (int i = 0; i < n; i++)
            {
                var d = numbers[i];
                if (d != null)
                    result[i] = DateTime.FromOADate((double)d).ToString(format);
            }
            return result;
        }
        else
        {
            // A type-3 column with no list in DateColumns falls through to the RowCount-null
            // result below.
            if (ColumnTypes[columnIndex] == 3)
            {
                if (DateColumns.TryGetValue(columnIndex, out var dates))
                {
                    int n = dates.Count;
                    var result = new List<string>(new string[n]);
                    for (int i = 0; i < n; i++)
                    {
                        var d = dates[i];
                        if (d != null)
                            result[i] = d?.ToString(format);
                    }
                    return result;
                }
            }
            return new List<string>(new string[RowCount]);
        }
    }
    /// <summary>
    /// Picks the listed rows from a string column in the order given, keeping duplicates. Row
    /// numbers at or past RowCount are skipped, so the result can be shorter than rows; a column
    /// that is not a string column gives a null for each row that would have been kept.
    /// </summary>
    internal string[] GetStringValues(int columnIndex, List<int> rows)
    {
        if (StringColumns.TryGetValue(columnIndex, out var strings))
        {
            var values = new List<string>();
            for (int n = 0; n < rows.Count; n++)
            {
                if (rows[n] < RowCount)
                    values.Add(strings[rows[n]]);
            }
            return values.ToArray();
        }
        else
        {
            var values = new List<string>();
            for (int n = 0; n < rows.Count; n++)
            {
                if (rows[n] < RowCount)
                    values.Add(null);
            }
            return values.ToArray();
        }
    }
    /// <summary>
    /// Returns the live numeric list for a type-2 column, or a new list of RowCount nulls for any
    /// other column, without converting values.
    /// </summary>
    internal List<double?> GetNumberColumn(int columnIndex)
    {
        if (NumberColumns.TryGetValue(columnIndex, out var numbers))
            return numbers;
        else
            return new List<double?>(new double?[RowCount]);
    }
    /// <summary>
    /// Converts any column to numbers. Strings get a strict invariant-culture parse and then, if
    /// that fails, a salvage pass; number lists are copied into a new list; dates become OLE
    /// Automation values; type 0 gives RowCount nulls.
    /// </summary>
    internal List<double?> GetColumnAsNumbers(int columnIndex)
    {
        var result = new List<double?>();
        if (ColumnTypes[columnIndex] == 1)
        {
            var strings = StringColumns[columnIndex];
            int n = strings.Count;
            // Sized to the string list, with every entry null until a parse succeeds.
            result = new List<double?>(new double?[n]);
            for (int i = 0; i < n; i++)
            {
                string o = strings[i];
                if (o != null)
                {
                    //Clean up
                    if (double.TryParse(o, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double d))
                        result[i] = d;
                    else
                    {
                        // The salvage pass keeps digits, a '-' only while nothing has been kept
                        // yet, and the first '.'. Example: "USD -12.50 net" keeps "-12.50" and
                        // parses to -12.5, "1.2.3" keeps "1.23", "5-3" keeps "53", and "ab" keeps
                        // nothing, so the entry stays null.
                        int len = o.Length;
                        var sb = new System.Text.StringBuilder(len);
                        for (int ih = 0; ih < len; ih++)
                            if (char.IsDigit(o[ih]) || (o[ih] == '-' && sb.Length == 0) || (o[ih] == '.' && !sb.ToString().Contains('.'))) sb.Append(o[ih]);
                        o = sb.ToString();

                        if (double.TryParse(o, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d))
                            result[i] = d;
                    }
                }
            }
        }
        else if (ColumnTypes[columnIndex] == 2)
        {
            // The values are copied, so changing the result does not change the table.
            if (NumberColumns.TryGetValue(columnIndex, out var numbers))
            {
                foreach (var o in numbers)
                {
                    result.Add(o);
                }

            }
            else
                result = new List<double?>(new double?[RowCount]);
        }

        else if (ColumnTypes[columnIndex] == 3)
        {
            // Each date becomes its OLE Automation value, the inverse of the FromOADate reading
            // used by the date getters.
            var dates = DateColumns[columnIndex];
            int n = dates.Count;
            result = new List<double?>(new double?[n]);
            for (int i = 0; i < n; i++)
            {
                var d = dates[i];
                if (d != null)
                    result[i] = ((DateTime)d).ToOADate();
            }
        }
        else
            result = new List<double?>(new double?[RowCount]);

        return result;
    }
    /// <summary>
    /// Uses the same row selection as GetStringValues. When the column is not numeric, the result
    /// holds one null for every requested row, including rows past RowCount, so its length can
    /// differ from the numeric case.
    /// </summary>
    internal double?[] GetNumberValues(int columnIndex, List<int> rows)
    {
        if (NumberColumns.TryGetValue(columnIndex, out var numbers))
        {
            var result = new List<double?>();
            for (int n = 0; n < rows.Count; n++)
            {
                if (rows[n] < RowCount)
                    result.Add(numbers[rows[n]]);
            }
            return result.ToArray();
        }
        return new double?[rows.Count];
    }
    /// <summary>
    /// Row-selected form of GetColumnAsNumbers, using the same strict-then-salvage parse for
    /// strings. The result length depends on the branch taken: string, number and date columns drop
    /// rows at or past RowCount, but a type-0 column gives rows.Count nulls.
    /// </summary>
    internal double?[] GetValuesAsNumbers(int columnIndex, List<int> rows)
    {
        double?[] result;
        if (ColumnTypes[columnIndex] == 1)
        {
            // Rows are read through GetStringValues, so skipped rows are already gone and i
            // indexes the kept rows, not table rows.
            var strings = GetStringValues(columnIndex, rows);
            int n = strings.Length;
            result = new double?[n];
            for (int i = 0; i < n; i++)
            {
                string o = strings[i];
                if (o != null)
                {
                    //Clean up
                    if (double.TryParse(o, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var parsed))
                        result[i] = parsed;
                    else
                    {
                        int len = o.Length;
                        var sb = new System.Text.StringBuilder(len);
                        for (int ih = 0; ih < len; ih++)
                            if (char.IsDigit(o[ih]) || (o[ih] == '-' && sb.Length == 0) || (o[ih] == '.' && !sb.ToString().Contains('.'))) sb.Append(o[ih]);
                        o = sb.ToString();

                        if (double.TryParse(o, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out parsed))
                            result[i] = parsed;
                    }
                }
            }
        }
        else if (ColumnTypes[columnIndex] == 2)
        {
            result = GetNumberValues(columnIndex, rows);
        }
        else if (ColumnTypes[columnIndex] == 3)
        {
            // Dates are selected first and then turned into OLE Automation values, with the same
            // row skipping as GetDateValues.
            var dates = GetDateValues(columnIndex, rows);
            int n = dates.Length;
            result = new double?[n];
            for (int i = 0; i < n; i++)
            {
                var d = dates[i];
                if (d != null) result[i] = dates[i].Value.ToOADate();
            }
        }
        else result = new double?[rows.Count];
        return result;
    }
    /// <summary>
    /// Returns the live date list for a type-3 column, or a new list of RowCount nulls otherwise,
    /// without converting values.
    /// </summary>
    internal List<DateTime?> GetDateColumn(int columnIndex)
    {
        if (DateColumns.TryGetValue(columnIndex, out var dates))
            return dates;
        else
            return new List<DateTime?>(new DateTime?[RowCount]);
    }
    /// <summary>
    /// Converts any column to dates. Text parses as in GetColumnAsDateStrings and is marked Local,
    /// numbers go through FromOADate, and a date column returns its stored list itself rather than
    /// a copy.
    /// </summary>
    internal List<DateTime?> GetColumnAsDates(int columnIndex)
    {
        if (ColumnTypes[columnIndex] == 1)
        {
            var strings = StringColumns[columnIndex];
            int n = strings.Count;
            var result = new List<DateTime?>(new DateTime?[n]);
            for (int i = 0; i < n; i++)
            {
                string o = strings[i];
                if (!string.IsNullOrEmpty(o))
                {
                    DateTime dt = DateTime.MinValue;
                    if (DateTime.TryParse(o, out dt))
                    {
                        DateTime dt2 = DateTime.SpecifyKind(dt, DateTimeKind.Local);
                        result[i] = dt2;
                    }
                }
            }
            return result;
        }
        else if (ColumnTypes[columnIndex] == 2)
        {
            var numbers = NumberColumns[columnIndex];
            int n = numbers.Count;
            var result = new List<DateTime?>(new DateTime?[n]);
            for (int i = 0; i < n; i++)
            {
                var d = numbers[i];
                if (d != null)
                    result[i] = DateTime.FromOADate((double)d);
            }
            return result;
        }
        else
        {
            if (ColumnTypes[columnIndex] == 3)
                if (DateColumns.TryGetValue(columnIndex, out var dates)) return dates;
            return new List<DateTime?>(new DateTime?[RowCount]);
        }
    }
    /// <summary>
    /// Same row selection as GetStringValues; a column that is not a date column gives rows.Count
    /// nulls.
    /// </summary>
    internal DateTime?[] GetDateValues(int columnIndex, List<int> rows)
    {
        if (DateColumns.TryGetValue(columnIndex, out var dates))
        {
            var result = new List<DateTime?>();
            for (int n = 0; n < rows.Count; n++)
            {
                if (rows[n] < RowCount)
                    result.Add(dates[rows[n]]);
            }
            return result.ToArray();
        }
        else
            return new DateTime?[rows.Count];
    }



    /// <summary>
    /// Frees the id columnIndex by moving each column from the last one down to columnIndex one id
    /// higher, highest first so that each target id is already empty, and then stores a string
    /// column there. Example: with ids 0 to 2 and columnIndex 1, id 2 moves to 3 and id 1 moves to
    /// 2, leaving 1 free. An index equal to the column count simply appends. RowCount is not
    /// updated and the list's length is not checked.
    /// </summary>
    internal void InsertColumn(int columnIndex, List<string> values, string name)
    {
        int columnCount = ColumnNames.Count;
        for (int n = columnCount; n > columnIndex; n--)
        {
            if (ColumnTypes[n - 1] == 1)
            {
                StringColumns.Add(n, StringColumns[n - 1]);
                StringColumns.Remove(n - 1);
                ColumnNames.Add(n, ColumnNames[n - 1]);
                ColumnNames.Remove(n - 1);
                ColumnTypes.Add(n, 1);
                ColumnTypes.Remove(n - 1);
            }
            else if (ColumnTypes[n - 1] == 2)
            {
                NumberColumns.Add(n, NumberColumns[n - 1]);
                NumberColumns.Remove(n - 1);
                ColumnNames.Add(n, ColumnNames[n - 1]);
                ColumnNames.Remove(n - 1);
                ColumnTypes.Add(n, 2);
                ColumnTypes.Remove(n - 1);
            }
            else if (ColumnTypes[n - 1] == 3)
            {
                DateColumns.Add(n, DateColumns[n - 1]);
                DateColumns.Remove(n - 1);
                ColumnNames.Add(n, ColumnNames[n - 1]);
                ColumnNames.Remove(n - 1);
                ColumnTypes.Add(n, 3);
                ColumnTypes.Remove(n - 1);
            }
            else
            {
                // A type-0 column has no value list, so only its name and type move.
                ColumnNames.Add(n, ColumnNames[n - 1]);
                ColumnNames.Remove(n - 1);
                ColumnTypes.Add(n, 0);
                ColumnTypes.Remove(n - 1);
            }
        }
        StringColumns.Add(columnIndex, values);
        ColumnNames.Add(columnIndex, name);
        ColumnTypes.Add(columnIndex, 1);
    }

    /// <summary>
    /// Deletes a column and renumbers every later column one id lower, walking upward so that id n
    /// - 1 is already free or already moved before column n lands on it. Names and types are
    /// overwritten in place during the walk, so only the last id's name and type are removed at the
    /// end. Example: removing 1 from ids 0 to 3 drops the values of 1, moves 2 to 1 and 3 to 2,
    /// then deletes name and type 3. Ids out of range are ignored, and RowCount is not changed.
    /// </summary>
    internal void RemoveColumn(int columnIndex)
    {
        int columnCount = ColumnNames.Count;
        if (columnIndex >= 0 && columnIndex < columnCount)
        {
            for (int n = 0; n < columnCount; n++)
            {
                if (n == columnIndex)
                {
                    if (ColumnTypes[n] == 1)
                    {
                        StringColumns.Remove(n);
                    }
                    else if (ColumnTypes[n] == 2)
                    {
                        NumberColumns.Remove(n);
                    }
                    else if (ColumnTypes[n] == 3)
                    {
                        DateColumns.Remove(n);
                    }
                }
                else if (n > columnIndex)
                {
                    if (ColumnTypes[n] == 1)
                    {
                        StringColumns.Add(n - 1, StringColumns[n]);
                        StringColumns.Remove(n);
                        ColumnTypes[n - 1] = 1;
                        ColumnNames[n - 1] = ColumnNames[n];
                    }
                    else if (ColumnTypes[n] == 2)
                    {
                        NumberColumns.Add(n - 1, NumberColumns[n]);
                        NumberColumns.Remove(n);
                        ColumnTypes[n - 1] = 2;
                        ColumnNames[n - 1] = ColumnNames[n];
                    }
                    else if (ColumnTypes[n] == 3)
                    {
                        DateColumns.Add(n - 1, DateColumns[n]);
                        DateColumns.Remove(n);
                        ColumnTypes[n - 1] = 3;
                        ColumnNames[n - 1] = ColumnNames[n];
                    }
                    else
                    {
                        ColumnTypes[n - 1] = 0;
                        ColumnNames[n - 1] = ColumnNames[n];
                    }
                }
            }
            // After the shift the last id holds a stale copy of the name and type now stored one
            // id lower.
            ColumnNames.Remove(columnCount - 1);
            ColumnTypes.Remove(columnCount - 1);
        }
    }

    /// <summary>
    /// Overwrites a column with a string list, changing its type to 1 if needed. Returns false when
    /// the id is out of range or the new list's length differs from the existing value list;
    /// RowCount may already have been set from the list by then. A type-0 column accepts any
    /// length. The name changes only when name is non-null and the old type was not 1.
    /// </summary>
    internal bool SetColumn(int columnIndex, List<string> values, string name)
    {
        int columnCount = ColumnNames.Count;
        if (columnIndex < 0 || columnIndex >= columnCount) return false;
        // RowCount is taken from the list only when the table has no rows yet; otherwise it is
        // left as it is.
        if (RowCount == 0) RowCount = values.Count;
        
        if (ColumnTypes[columnIndex] == 1)
        {
            // A column that already holds strings keeps its name even when a new name is passed.
            if (StringColumns[columnIndex].Count != values.Count) return false;
            StringColumns[columnIndex] = values;
        }
        else if (ColumnTypes[columnIndex] == 2)
        {
            if (NumberColumns[columnIndex].Count != values.Count) return false;
            StringColumns.Add(columnIndex, values);
            NumberColumns.Remove(columnIndex);
            ColumnTypes[columnIndex] = 1;
            if (name != null) ColumnNames[columnIndex] = name;
        }
        else if (ColumnTypes[columnIndex] == 3)
        {
            if (DateColumns[columnIndex].Count != values.Count) return false;
            StringColumns.Add(columnIndex, values);
            DateColumns.Remove(columnIndex);
            ColumnTypes[columnIndex] = 1;
            if (name != null) ColumnNames[columnIndex] = name;
        }
        else
        {
            StringColumns.Add(columnIndex, values);
            ColumnTypes[columnIndex] = 1;
            if (name != null) ColumnNames[columnIndex] = name;
        }
        return true;
    }
    /// <summary>
    /// Date counterpart of SetColumn. Unlike the string overload, it also returns false when the
    /// list's length differs from RowCount. Example: on a table with RowCount 0, a 5-entry list
    /// first sets RowCount to 5 and then passes that check.
    /// </summary>
    internal bool SetColumn(int columnIndex, List<DateTime?> values, string name)
    {
        int columnCount = ColumnNames.Count;
        if (columnIndex < 0 || columnIndex >= columnCount) return false;
        if (RowCount == 0) RowCount = values.Count;

        if (values.Count != RowCount) return false;

        if (ColumnTypes[columnIndex] == 3)
        {
            if (DateColumns[columnIndex].Count != values.Count) return false;
            DateColumns[columnIndex] = values;
        }
        else if (ColumnTypes[columnIndex] == 2)
        {
            if (NumberColumns[columnIndex].Count != values.Count) return false;
            DateColumns.Add(columnIndex, values);
            NumberColumns.Remove(columnIndex);
            ColumnTypes[columnIndex] = 3;
            if (name != null) ColumnNames[columnIndex] = name;
        }
        else if (ColumnTypes[columnIndex] == 1)
        {
            if (StringColumns[columnIndex].Count != values.Count) return false;
            DateColumns.Add(columnIndex, values);
            StringColumns.Remove(columnIndex);
            ColumnTypes[columnIndex] = 3;
            if (name != null) ColumnNames[columnIndex] = name;
        }
        else
        {
            DateColumns.Add(columnIndex, values);
            ColumnTypes[columnIndex] = 3;
            if (name != null) ColumnNames[columnIndex] = name;
        }
        return true;
    }
    /// <summary>
    /// Numeric counterpart of SetColumn, with the same RowCount check as the date overload and the
    /// same rule that the name changes only when the type changes.
    /// </summary>
    internal bool SetColumn(int columnIndex, List<double?> values, string name)
    {
        int columnCount = ColumnNames.Count;
        if (columnIndex < 0 || columnIndex >= columnCount) return false;
        if (RowCount == 0) RowCount = values.Count;

        if (values.Count != RowCount) return false;

        if (ColumnTypes[columnIndex] == 2)
        {
            if (NumberColumns[columnIndex].Count != values.Count) return false;
            NumberColumns[columnIndex] = values;
        }
        else if (ColumnTypes[columnIndex] == 1)
        {
            if (StringColumns[columnIndex].Count != values.Count) return false;
            NumberColumns.Add(columnIndex, values);
            StringColumns.Remove(columnIndex);
            ColumnTypes[columnIndex] = 2;
            if (name != null) ColumnNames[columnIndex] = name;
        }
        else if (ColumnTypes[columnIndex] == 3)
        {
            if (DateColumns[columnIndex].Count != values.Count) return false;
            NumberColumns.Add(columnIndex, values);
            DateColumns.Remove(columnIndex);
            ColumnTypes[columnIndex] = 2;
            if (name != null) ColumnNames[columnIndex] = name;
        }
        else
        {
            NumberColumns.Add(columnIndex, values);
            ColumnTypes[columnIndex] = 2;
            if (name != null) ColumnNames[columnIndex] = name;
        }
        return true;
    }

    /// <summary>
    /// Works in two passes: first it sets RowCount to the longest value list across all three
    /// dictionaries, then it appends nulls to every shorter list until each reaches that length.
    /// Example: lists of 3, 5 and 4 entries give RowCount 5 and receive 2, 0 and 1 nulls. Lists are
    /// never shortened, and type-0 columns have no list to pad.
    /// </summary>
    internal int NormalizeRowCount()
    {
        // Resetting first lets RowCount shrink when the longest list has been removed.
        RowCount = 0;
        foreach (int n in StringColumns.Keys)
        {
            if (StringColumns[n].Count > RowCount)
                RowCount = StringColumns[n].Count;
        }
        foreach (int n in NumberColumns.Keys)
        {
            if (NumberColumns[n].Count > RowCount)
                RowCount = NumberColumns[n].Count;
        }
        foreach (int n in DateColumns.Keys)
        {
            if (DateColumns[n].Count > RowCount)
                RowCount = DateColumns[n].Count;
        }
        foreach (int n in StringColumns.Keys)
        {
            while (StringColumns[n].Count < RowCount)
            {
                StringColumns[n].Add(null);
            }
        }
        foreach (int n in NumberColumns.Keys)
        {
            while (NumberColumns[n].Count < RowCount)
            {
                NumberColumns[n].Add(null);
            }
        }
        foreach (int n in DateColumns.Keys)
        {
            while (DateColumns[n].Count < RowCount)
            {
                DateColumns[n].Add(null);
            }
        }
        return RowCount;
    }
    #endregion

    internal void LoadArray(object[,] values, bool hasHeader, bool trimPartial)
    {

        ColumnNames = new SortedDictionary<int, string>();
        ColumnTypes = new SortedDictionary<int, int>();
        RowCount = 0;

        int column = 0;
        int firstRow = values.GetLowerBound(0);
        int lastRow = values.GetUpperBound(0);
        int firstCol = values.GetLowerBound(1);
        int lastCol = values.GetUpperBound(1);
        //Remove partial download
        if (trimPartial)
        {
            // With trimPartial, the data ends just before the first row whose first-column cell is
            // null or renders as empty text, and that row and every row below it are ignored. The
            // header row is checked too, so an empty first header cell ends the load with no
            // columns.
            for (int lh = firstRow; lh <= lastRow; lh++)
            {
                var cell = values[lh, firstCol];
                if (cell == null || string.IsNullOrEmpty(cell.ToString()))
                {
                    lastRow = lh - 1;
                    break;
                }
            }
        }

        for (int n = firstCol; n <= lastCol; n++)
        {
            // columnType starts at 0 (nothing seen), takes the type of the first non-empty cell,
            // and drops to 1 as soon as a later cell disagrees; 1 is final and ends the scan.
            int columnType = 0;
            int scanStart = firstRow;
            int scanEnd = lastRow;
            if (hasHeader) scanStart++;
            // The limit applies to the row index, so the scan covers data rows up to index
            // MaxTypeScanRows at most.
            if (scanEnd > MaxTypeScanRows) scanEnd = MaxTypeScanRows;

            for (int i = scanStart; i <= scanEnd; i++)
            {
                var o = values[i, n];
                int cellType = 0;
                // Any value that is not a string, bool or DateTime, such as a double, int or
                // decimal, counts as numeric, while a string holding digits still counts as text.
                if (o != null && !string.IsNullOrEmpty(o.ToString()))
                {
                    //Consider numbers as doubles for better recognizing column types
                    cellType = 2;
                    if (o.GetType() == typeof(string))
                        cellType = 1;
                    else if (o.GetType() == typeof(bool))
                        cellType = 1;
                    else if (o.GetType() == typeof(DateTime))
                        cellType = 3;

                    if (cellType > 0)
                    {
                        switch (columnType)
                        {
                            case 0:
                                if (cellType == 2)
                                {
                                    columnType = 2;
                                }
                                else if (cellType == 3)
                                {
                                    columnType = 3;
                                }
                                else
                                {
                                    columnType = 1;
                                }
                                break;
                            case 2:
                                if (cellType != 2)
                                {
                                    columnType = 1;
                                }
                                break;
                            case 3:
                                if (cellType != 3)
                                {
                                    columnType = 1;
                                }
                                break;
                            case 1:
                                break;
                            default:
                                break;
                        }
                    }
                    if (columnType == 1)
                        break;
                }
                else// Check for existing data only if there is no empty cell:
                    if (trimPartial && i == scanStart)
                    break;
            }
            // The return keeps the columns finished so far, and no later column is loaded.
            if (trimPartial && columnType == 0) return; //revert to simple listing if empty column detected.
            // Without trimPartial, a column empty in every scanned row becomes text when unscanned
            // rows remain, so values past the scan limit still load; a fully scanned empty column
            // stays type 0 and gets no value list.
            if (columnType == 0 && scanEnd < lastRow) columnType = 1;

            // The table id comes from the column counter, not from the array index n, so ids start
            // at 0 whatever the array's lower bound is.
            ColumnTypes.Add(column, columnType);
            int dataStart = firstRow;
            if (hasHeader)
            {
                dataStart++;
            }

            // Example: row bounds 1 to 11 with a header give dataStart 2 and 1 + 11 - 2 = 10 data
            // rows.
            var dataCount = 1 + lastRow - dataStart;
            if (columnType == 1)
            {
                List<string> v = new List<string>(new string[dataCount]);
                for (int i = dataStart; i <= lastRow; i++)
                {
                    object o = values[i, n];
                    // Text columns render every cell with its own ToString, so a double 3.5
                    // becomes its current-culture text.
                    v[i - dataStart] = ToString(o);
                }
                StringColumns.Add(column, v);
                if (v.Count > RowCount) RowCount = v.Count;
            }
            else if (columnType == 2)
            {
                List<double?> v = new List<double?>(new double?[dataCount]);
                for (int i = dataStart; i <= lastRow; i++)
                {
                    object o = values[i, n];
                    // Cells past the scan limit that hold text that does not parse become null in
                    // a numeric column.
                    v[i - dataStart] = ToDouble(o);
                }
                NumberColumns.Add(column, v);
                if (v.Count > RowCount) RowCount = v.Count;
            }
            else if (columnType == 3)
            {
                List<DateTime?> v = new List<DateTime?>(new DateTime?[dataCount]);
                for (int i = dataStart; i <= lastRow; i++)
                {
                    var o = values[i, n];
                    v[i - dataStart] = ToDateTime(o);
                }
                DateColumns.Add(column, v);
                if (v.Count > RowCount) RowCount = v.Count;
            }

            if (hasHeader)
            {
                // The header always comes from the array's first row, even when trimPartial has
                // cut rows from the bottom; it is trimmed, and a null or empty header gives an
                // empty name.
                var o = values[values.GetLowerBound(0), n];
                if (o != null && !string.IsNullOrEmpty(o.ToString()))
                    ColumnNames.Add(column, o.ToString().Trim());
                else
                    ColumnNames.Add(column, string.Empty);
            }
            else if (firstCol == 1)
                ColumnNames.Add(column, aeCore.AeStrings[344] + NumberToLetters(n));
            else
                ColumnNames.Add(column, aeCore.AeStrings[344] + IndexToLetters(n));
            column++;
        }
    }




    /// <summary>
    /// Stacks the other table's rows beneath this table's rows, matching columns by name. A
    /// same-named column of the same type is extended. When both sides are typed but their types
    /// differ, both are first rewritten as strings, which also changes other. A type-0 column here
    /// is given existingRows nulls of the incoming type. An incoming column with no match is added
    /// with existingRows nulls in front. Columns that other lacks are padded by NormalizeRowCount
    /// at the end.
    /// </summary>
    internal void AppendRows(ColumnTable other)//add rows from given table
    {

        int newRows = other.RowCount;
        // An empty other table leaves this table unchanged, including its column list.
        if (newRows == 0) return;

        int existingRows = RowCount;

        int existingColumns = ColumnNames.Count;
        int newColumns = other.ColumnNames.Count;
        for (int n = 0; n < newColumns; n++)
        {
            var columnName = other.ColumnNames[n];
            int columnType = other.ColumnTypes[n];

            int existingIndex = -1;
            for (int i = 0; i < existingColumns; i++)
            {
                // Only the first existing column with this name is used, and names are compared
                // with ordinal string equality.
                if (columnName == ColumnNames[i])
                {
                    if (columnType == ColumnTypes[i])
                    {
                        existingIndex = i;
                        break;
                    }
                    else if (ColumnTypes[i] > 0) // types differ => convert both to strings
                    {
                        columnType = 1;
                        var v0 = GetColumnAsStrings(i);
                        SetColumn(i, v0, columnName);

                        var v1 = other.GetColumnAsStrings(n);
                        other.SetColumn(n, v1, columnName);

                        existingIndex = i;
                        break;
                    }
                    else if (columnType == 1)
                    {
                        // The existing column is type 0 here, so it gets existingRows nulls of the
                        // incoming type before the incoming values are appended below.
                        List<string> v = new List<string>(new string[existingRows]);
                        SetColumn(i, v, columnName);
                        existingIndex = i;
                        break;
                    }
                    else if (columnType == 2)
                    {
                        var v = new List<double?>(new double?[existingRows]);
                        SetColumn(i, v, columnName);
                        existingIndex = i;
                        break;
                    }
                    else if (columnType == 3)
                    {
                        var v = new List<DateTime?>(new DateTime?[existingRows]);
                        SetColumn(i, v, columnName);
                        existingIndex = i;
                        break;
                    }
                }
            }
            if (existingIndex == -1) //add new column
            {
                if (columnType == 1)
                {
                    // Starting with existingRows nulls lines the incoming values up under the new
                    // rows.
                    List<string> v = new List<string>(new string[existingRows]);
                    for (int i = 0; i < newRows; i++)
                    {
                        v.Add(other.StringColumns[n][i]);
                    }
                    addColumn(v, columnName);
                }
                else if (columnType == 2)
                {
                    var v = new List<double?>(new double?[existingRows]);
                    for (int i = 0; i < newRows; i++)
                    {
                        v.Add(other.NumberColumns[n][i]);
                    }
                    addColumn(v, columnName);
                }
                else if (columnType == 3)
                {
                    var v = new List<DateTime?>(new DateTime?[existingRows]);
                    for (int i = 0; i < newRows; i++)
                    {
                        v.Add(other.DateColumns[n][i]);
                    }
                    addColumn(v, columnName);
                }
                else
                    addHeaderColumn(columnName);
            }
            else
            {
                // A matched column of type 0 on both sides falls through here, and no values are
                // appended.
                if (columnType == 1)
                {
                    var v = StringColumns[existingIndex];
                    for (int i = 0; i < newRows; i++)
                    {
                        v.Add(other.StringColumns[n][i]);
                    }
                }
                else if (columnType == 2)
                {
                    var v = NumberColumns[existingIndex];
                    for (int i = 0; i < newRows; i++)
                    {
                        v.Add(other.NumberColumns[n][i]);
                    }
                }
                else if (columnType == 3)
                {
                    var v = DateColumns[existingIndex];
                    for (int i = 0; i < newRows; i++)
                    {
                        v.Add(other.DateColumns[n][i]);
                    }
                }
            }
        }
        // Pads every list to the longest one, which fills columns missing from other and makes
        // RowCount equal to the existing rows plus the new rows.
        NormalizeRowCount();
    }

    /// <summary>
    /// Joins the other table's non-key columns onto this table by comparing composite key values.
    /// Both tables first receive any key column they lack, as header-only columns, and other's
    /// non-key columns are renamed with prefix inside other itself. Each row of other then either
    /// fills the added columns of the first matching row here or is appended as a new row. With no
    /// key columns, other's columns are placed side by side instead. The method always returns
    /// null.
    /// </summary>
    internal string MergeByKeys(ColumnTable other, List<string> keyColumns, string prefix)
    {
        // A table with no rows and one empty-named column counts as empty, so that column is
        // removed before merging.
        if (RowCount == 0 && ColumnNames.Count == 1 && ColumnNames[0] == string.Empty)
            RemoveColumn(0);
        //add missing columns
        for (int n = 0; n < keyColumns.Count; n++)
        {
            int o = -1;
            for (int i = 0; i < ColumnNames.Count; i++)
            {
                if (keyColumns[n].Equals(ColumnNames[i]))
                {
                    o = i;
                    break;
                }
            }
            if (o < 0)
            {
                addHeaderColumn(keyColumns[n]);
            }

            int otherIndex = -1;
            for (int i = 0; i < other.ColumnNames.Count; i++)
            {
                if (keyColumns[n].Equals(other.ColumnNames[i]))
                {
                    otherIndex = i;
                    break;
                }
            }
            if (otherIndex < 0)
            {
                other.addHeaderColumn(keyColumns[n]);
            }
        }
        //Prefix columns of the other table which are not key columns
        for (int n = 0; n < other.ColumnNames.Count; n++)
        {
            string columnName = other.ColumnNames[n];
            // Keys keep their names in both tables, so they still match in the lookups below; the
            // renaming stays in other after the call.
            if (!keyColumns.Contains(columnName))//prefix
            {
                other.ColumnNames[n] = prefix + columnName;
            }
        }
        //no key columns: append all columns of the other table
        if (keyColumns.Count == 0)
        {
            // With no keys, other's value lists are shared with this table rather than copied, so
            // the padding done by NormalizeRowCount also lengthens other's lists.
            foreach (int n in other.ColumnNames.Keys)
            {
                string columnName = other.ColumnNames[n];
                if (!keyColumns.Contains(columnName))
                {
                    if (other.ColumnTypes[n] == 1 && other.StringColumns.ContainsKey(n))
                    {
                        addColumn(other.StringColumns[n], columnName);
                    }
                    else if (other.ColumnTypes[n] == 2 && other.NumberColumns.ContainsKey(n))
                    {
                        addColumn(other.NumberColumns[n], columnName);
                    }
                    else if (other.ColumnTypes[n] == 3 && other.DateColumns.ContainsKey(n))
                    {
                        addColumn(other.DateColumns[n], columnName);
                    }
                    else addHeaderColumn(columnName);
                }
            }
            NormalizeRowCount();
        }
        else
        {
            int keyCount = keyColumns.Count;
            List<int> keyIndexes = new List<int>();
            List<int> otherKeyIndexes = new List<int>();
            // The first loop guarantees that every key name exists in both tables, so both index
            // lists end up with keyCount entries in key order.
            for (int n = 0; n < keyCount; n++)//get key column indexes
            {
                foreach (int ih in ColumnNames.Keys)
                {
                    if (keyColumns[n].Equals(ColumnNames[ih]))
                    {
                        keyIndexes.Add(ih);
                        break;
                    }
                }
                foreach (int otherColumn in other.ColumnNames.Keys)
                {
                    if (keyColumns[n].Equals(other.ColumnNames[otherColumn]))
                    {
                        otherKeyIndexes.Add(otherColumn);
                        break;
                    }
                }
            }

            // Each key value is written with aeCore.AeMarker in front, and the values are joined
            // in key order; numbers and dates use their default current-culture text and nulls add
            // nothing. Since keys compare as text, a number 2 here matches a string "2" in other.
            // Type-0 key columns add nothing, and TryAdd keeps the first row for a repeated key.
            var rowsByKey = new Dictionary<string, int>();
            for (int row = 0; row < RowCount; row++)
            {
                System.Text.StringBuilder keyBuilder = new System.Text.StringBuilder();
                foreach (int n in keyIndexes)
                {
                    int o = ColumnTypes[n];
                    if (o == 1 && StringColumns.ContainsKey(n))
                    {
                        keyBuilder.Append(aeCore.AeMarker);
                        keyBuilder.Append(StringColumns[n][row]);
                    }
                    else if (o == 2 && NumberColumns.ContainsKey(n))
                    {
                        keyBuilder.Append(aeCore.AeMarker);
                        keyBuilder.Append(NumberColumns[n][row]);
                    }
                    else if (o == 3 && DateColumns.ContainsKey(n))
                    {
                        keyBuilder.Append(aeCore.AeMarker);
                        keyBuilder.Append(DateColumns[n][row]);
                    }
                }
                var key = keyBuilder.ToString();
                rowsByKey.TryAdd(key, row);
            }
            // addedColumns maps a prefixed name to its new id here, and otherColumns maps the same
            // name to its id in other; Dictionary.Add throws if other has two non-key columns with
            // the same name.
            var addedColumns = new Dictionary<string, int>();
            var otherColumns = new Dictionary<string, int>();

            int otherColumnCount = other.ColumnNames.Count;

            for (int i = 0; i < otherColumnCount; i++)
            {
                string t = other.ColumnNames[i];
                if (!keyColumns.Contains(t))
                {
                    int bo = other.ColumnTypes[i];
                    if (bo == 1 && other.StringColumns.ContainsKey(i))
                    {
                        // Placeholder list of RowCount nulls, filled in by matching rows below.
                        addColumn(new List<string>(new string[RowCount]), t);

                    }
                    else if (bo == 2 && other.NumberColumns.ContainsKey(i))
                    {
                        addColumn(new List<double?>(new double?[RowCount]), t);
                    }
                    else if (bo == 3 && other.DateColumns.ContainsKey(i))
                    {
                        addColumn(new List<DateTime?>(new DateTime?[RowCount]), t);
                    }
                    else
                    {
                        addHeaderColumn(t);
                    }
                    addedColumns.Add(t, ColumnNames.Count - 1);
                    otherColumns.Add(t, i);
                }
            }

            // Brings all lists to the same length before rows of other are matched or appended.
            NormalizeRowCount();

            for (int otherRow = 0; otherRow < other.RowCount; otherRow++)
            {
                System.Text.StringBuilder otherKeyBuilder = new System.Text.StringBuilder();
                foreach (int i in otherKeyIndexes)
                {
                    int o = other.ColumnTypes[i];
                    if (o == 1 && other.StringColumns.ContainsKey(i))
                    {
                        otherKeyBuilder.Append(aeCore.AeMarker);
                        otherKeyBuilder.Append(other.StringColumns[i][otherRow]);
                    }
                    else if (o == 2 && other.NumberColumns.ContainsKey(i))
                    {
                        otherKeyBuilder.Append(aeCore.AeMarker);
                        otherKeyBuilder.Append(other.NumberColumns[i][otherRow]);
                    }
                    else if (o == 3 && other.DateColumns.ContainsKey(i))
                    {
                        otherKeyBuilder.Append(aeCore.AeMarker);
                        otherKeyBuilder.Append(other.DateColumns[i][otherRow]);
                    }
                }
                string t = otherKeyBuilder.ToString();

                if (rowsByKey.ContainsKey(t))
                {
                    // A matching row has each added column overwritten from this row of other, so
                    // a later row of other with the same key replaces the values of an earlier
                    // one.
                    int n = rowsByKey[t];
                    if (n > -1)
                    {
                        int otherColumnCount2 = other.ColumnNames.Count;
                        for (int i = 0; i < otherColumnCount2; i++)
                        {
                            string columnName = other.ColumnNames[i];
                            if (addedColumns.ContainsKey(columnName))
                            {
                                int ih = addedColumns[columnName];
                                if (other.ColumnTypes[i] == 1)
                                    StringColumns[ih][n] = other.StringColumns[i][otherRow];
                                else if (other.ColumnTypes[i] == 2)
                                    NumberColumns[ih][n] = other.NumberColumns[i][otherRow];
                                else if (other.ColumnTypes[i] == 3)
                                    DateColumns[ih][n] = other.DateColumns[i][otherRow];
                            }
                        }
                    }
                }
                else
                {
                    //append as new row: key values first
                    for (int i = 0; i < keyIndexes.Count; i++)
                    {
                        int o = ColumnTypes[keyIndexes[i]];
                        int otherType = other.ColumnTypes[otherKeyIndexes[i]];
                        if (o == 1)
                        {
                            if (otherType == 1)
                                StringColumns[keyIndexes[i]].Add(other.StringColumns[otherKeyIndexes[i]][otherRow]);
                            else
                                StringColumns[keyIndexes[i]].Add(null);
                        }
                        else if (o == 2)
                        {
                            if (otherType == 2)
                                NumberColumns[keyIndexes[i]].Add(other.NumberColumns[otherKeyIndexes[i]][otherRow]);
                            else
                                NumberColumns[keyIndexes[i]].Add(null);
                        }
                        else if (o == 3)
                        {
                            if (otherType == 3)
                                DateColumns[keyIndexes[i]].Add(other.DateColumns[otherKeyIndexes[i]][otherRow]);
                            else
                                DateColumns[keyIndexes[i]].Add(null);
                        }
                        else if (o == 0)
                        {
                            if (otherType == 1)
                            {
                                ReplaceColumn(keyIndexes[i], new List<string>(new string[RowCount]));
                                StringColumns[keyIndexes[i]].Add(other.StringColumns[otherKeyIndexes[i]][otherRow]);
                            }
                            else if (otherType == 2)
                            {
                                ReplaceColumn(keyIndexes[i], new List<double?>(new double?[RowCount]));
                                NumberColumns[keyIndexes[i]].Add(other.NumberColumns[otherKeyIndexes[i]][otherRow]);
                            }
                            else if (otherType == 3)
                            {
                                ReplaceColumn(keyIndexes[i], new List<DateTime?>(new DateTime?[RowCount]));
                                DateColumns[keyIndexes[i]].Add(other.DateColumns[otherKeyIndexes[i]][otherRow]);
                            }
                        }
                    }
                    // Then every non-key column gets one entry: columns that came from other copy
                    // this row's value and the rest get null, so each typed non-key column grows
                    // by one.
                    int columnCount = ColumnNames.Count;
                    for (int i = 0; i < columnCount; i++)
                    {
                        string columnName = ColumnNames[i];
                        if (otherColumns.ContainsKey(columnName))
                        {
                            if (ColumnTypes[i] == 1)
                                StringColumns[i].Add(other.StringColumns[otherColumns[columnName]][otherRow]);
                            else if (ColumnTypes[i] == 2)
                                NumberColumns[i].Add(other.NumberColumns[otherColumns[columnName]][otherRow]);
                            else if (ColumnTypes[i] == 3)
                                DateColumns[i].Add(other.DateColumns[otherColumns[columnName]][otherRow]);
                        }
                        else if (!keyIndexes.Contains(i))
                        {
                            if (ColumnTypes[i] == 1)
                                StringColumns[i].Add(null);
                            else if (ColumnTypes[i] == 2)
                                NumberColumns[i].Add(null);
                            else if (ColumnTypes[i] == 3)
                                DateColumns[i].Add(null);
                        }
                    }
                    // Registering the appended row's key lets later rows of other with the same
                    // key fill this row instead of appending another.
                    rowsByKey.Add(t, RowCount);
                    RowCount = RowCount + 1;
                }
            }
        }
        return null;
    }

}
