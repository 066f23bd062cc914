/*
 * Keeps a column-oriented table: each column is an array of nullable strings, numbers or dates
 * held in one of three dictionaries keyed by column index, with ColumnTypes naming the dictionary
 * and ColumnNames the header. Columns arrive through the add methods, through LoadArray, which
 * infers types from a two-dimensional cell array, or through a five- or six-element object array.
 * NormalizeRowCount pads all arrays to the longest so RowCount bounds every row loop. Readers
 * return columns raw or converted, PivotAsync, FilterAsync and CopyWithoutBlanks each build a new
 * table, and WriteToTextFileAsync saves one as delimited text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace PririTia {
    /// <summary>
    /// Column indices are expected to run from 0 to ColumnNames.Count-1 without holes, because new
    /// columns take ColumnNames.Count as their key and most loops walk that range. A gap column
    /// (type 0) fills an index without owning any data array.
    /// </summary>
    public class aeTable {
        /// <summary>
        /// Each typed column index is stored in the dictionary that matches its ColumnTypes code (1
        /// strings, 2 numbers, 3 dates). addColumn, ReplaceColumn and LoadArray keep that pairing,
        /// and most readers index these dictionaries through ColumnTypes without further checks.
        /// Missing cells are null entries.
        /// </summary>
        public Dictionary<int, string[]> StringColumns;
        public Dictionary<int, double?[]> NumberColumns;
        public Dictionary<int, DateTime?[]> DateColumns;
        /// <summary>
        /// Filled from the sixth element of a six-element constructor array and reset to a new
        /// empty dictionary by Clear.
        /// </summary>
        public Dictionary<int, string> Ae0y6bb;
        /// <summary>
        /// Being sorted, ColumnNames enumerates by index. Its Count doubles as the next free column
        /// index and as the column loop bound when copying, filtering and writing.
        /// </summary>
        public SortedDictionary<int, string> ColumnNames;     // display headers
        public SortedDictionary<int, int> ColumnTypes;       // for each column index, what dictionary type 
        // types: 0 = intentional gap in the display 
        //        1 = string[], 2 = double?[], 3 = DateTime?[]
        public int RowCount;
        /// <summary>
        /// Stays null on success. FilterAsync sets it on the table it returns, which then has no
        /// columns, when a filter names a column it cannot find.
        /// </summary>
        public string AeErrorText = null;        // for off loading events
        /// <summary>
        /// Starts with empty dictionaries and zero rows through Clear.
        /// </summary>
        public aeTable() {
            Clear();
        }
        /// <summary>
        /// Accepts an object[] of five or six elements holding, in order, ColumnTypes, ColumnNames
        /// and the string, number and date dictionaries, plus Ae0y6bb as the sixth. Each element
        /// must be exactly that generic type, or the cast throws InvalidCastException. The
        /// dictionaries are adopted by reference, not copied, so the sender and this table share
        /// them, and the padding below replaces arrays inside those shared dictionaries. Any other
        /// array length, or a non-array argument, leaves the empty table from Clear.
        /// </summary>
        public aeTable(object o) { // use for sending/receiving tables from plugins
            Clear();
            if (o.GetType() == typeof(object[])) {
                object[] oa = (object[])o;
                if (oa.Length == 6) {
                    ColumnTypes = (SortedDictionary<int, int>)oa[0];
                    ColumnNames = (SortedDictionary<int, string>)oa[1];
                    StringColumns = (Dictionary<int, string[]>)oa[2];
                    NumberColumns = (Dictionary<int, double?[]>)oa[3];
                    DateColumns = (Dictionary<int, DateTime?[]>)oa[4];
                    Ae0y6bb = (Dictionary<int, string>)oa[5];
                    RowCount = 0;
                    // RowCount is taken as the longest array across all three dictionaries;
                    // ColumnNames and ColumnTypes play no part in it.
                    List<int> stringKeys = (StringColumns.Keys).ToList();
                    foreach (int key in stringKeys) {
                        if (RowCount < StringColumns[key].Length) RowCount = StringColumns[key].Length;
                    }
                    List<int> numberKeys = (NumberColumns.Keys).ToList();
                    foreach (int key in numberKeys) {
                        if (RowCount < NumberColumns[key].Length) RowCount = NumberColumns[key].Length;
                    }
                    List<int> dateKeys = (DateColumns.Keys).ToList();
                    foreach (int key in dateKeys) {
                        if (RowCount < DateColumns[key].Length) RowCount = DateColumns[key].Length;
                    }
                    // Array.Resize allocates a larger array, copies the old items and leaves the
                    // new tail null. With lengths 3 and 5, for example, RowCount becomes 5 and the
                    // 3-element array gains two null rows.
                    foreach (int key in stringKeys) {
                        if (RowCount > StringColumns[key].Length) {
                            string[] stringArray = StringColumns[key];
                            Array.Resize(ref stringArray, RowCount);
                            StringColumns[key] = stringArray;
                        }
                    }
                    foreach (int key in numberKeys) {
                        if (RowCount > NumberColumns[key].Length) {
                            double?[] doubleArray = NumberColumns[key];
                            Array.Resize(ref doubleArray, RowCount);
                            NumberColumns[key] = doubleArray;
                        }
                    }
                    foreach (int key in dateKeys) {
                        if (RowCount > DateColumns[key].Length) {
                            DateTime?[] dateArray = DateColumns[key];
                            Array.Resize(ref dateArray, RowCount);
                            DateColumns[key] = dateArray;
                        }
                    }
                } else if (oa.Length == 5) {
                    // The five-element form repeats the same steps without Ae0y6bb, which keeps
                    // the empty dictionary made by Clear.
                    ColumnTypes = (SortedDictionary<int, int>)oa[0];
                    ColumnNames = (SortedDictionary<int, string>)oa[1];
                    StringColumns = (Dictionary<int, string[]>)oa[2];
                    NumberColumns = (Dictionary<int, double?[]>)oa[3];
                    DateColumns = (Dictionary<int, DateTime?[]>)oa[4];
                    RowCount = 0;
                    List<int> stringKeys = (StringColumns.Keys).ToList();
                    foreach (int key in stringKeys) {
                        if (RowCount < StringColumns[key].Length) RowCount = StringColumns[key].Length;
                    }
                    List<int> numberKeys = (NumberColumns.Keys).ToList();
                    foreach (int key in numberKeys) {
                        if (RowCount < NumberColumns[key].Length) RowCount = NumberColumns[key].Length;
                    }
                    List<int> dateKeys = (DateColumns.Keys).ToList();
                    foreach (int key in dateKeys) {
                        if (RowCount < DateColumns[key].Length) RowCount = DateColumns[key].Length;
                    }
                    foreach (int key in stringKeys) {
                        if (RowCount > StringColumns[key].Length) {
                            string[] stringArray = StringColumns[key];
                            Array.Resize(ref stringArray, RowCount);
                            StringColumns[key] = stringArray;
                        }
                    }
                    foreach (int key in numberKeys) {
                        if (RowCount > NumberColumns[key].Length) {
                            double?[] doubleArray = NumberColumns[key];
                            Array.Resize(ref doubleArray, RowCount);
                            NumberColumns[key] = doubleArray;
                        }
                    }
                    foreach (int key in dateKeys) {
                        if (RowCount > DateColumns[key].Length) {
                            DateTime?[] dateArray = DateColumns[key];
                            Array.Resize(ref dateArray, RowCount);
                            DateColumns[key] = dateArray;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each collection is replaced by a new empty instance rather than cleared in place, so
        /// dictionaries handed out earlier, such as ones shared through the object-array
        /// constructor, keep their contents.
        /// </summary>
        public void Clear() {
            StringColumns = new Dictionary<int, string[]>();
            NumberColumns = new Dictionary<int, double?[]>();
            DateColumns = new Dictionary<int, DateTime?[]>();
            Ae0y6bb = new Dictionary<int, string>();
            ColumnNames = new SortedDictionary<int, string>();
            ColumnTypes = new SortedDictionary<int, int>();
            RowCount = 0;
        }
        /// <summary>
        /// Appends a string column under key ColumnNames.Count, with its header trimmed; a null
        /// header stays null. The array itself is stored, not copied. When its length differs from
        /// RowCount, NormalizeRowCount pads every column to the longest. Adding a 5-row column to a
        /// 3-row table grows all the others to 5 with nulls. Adding a 2-row column to a 3-row table
        /// replaces the new column's stored array with a padded copy, so the caller's array is no
        /// longer the one in the table.
        /// </summary>
        public void addColumn(string[] values, string header) {
            int column = ColumnNames.Count;
            ColumnTypes.Add(column, 1);
            ColumnNames.Add(column, header?.Trim());
            StringColumns.Add(column, values);
            if (values.Length != RowCount) NormalizeRowCount();
        }
        /// <summary>
        /// Same steps as the string overload, storing the array in NumberColumns under type code 2.
        /// </summary>
        public void addColumn(double?[] values, string header) {
            int column = ColumnNames.Count;
            ColumnTypes.Add(column, 2);
            ColumnNames.Add(column, header?.Trim());
            NumberColumns.Add(column, values);
            if (values.Length != RowCount) NormalizeRowCount();
        }
        /// <summary>
        /// Same steps again for dates, under type code 3.
        /// </summary>
        public void addColumn(DateTime?[] values, string header) {
            int column = ColumnNames.Count;
            ColumnTypes.Add(column, 3);
            ColumnNames.Add(column, header?.Trim());
            DateColumns.Add(column, values);
            if (values.Length != RowCount) NormalizeRowCount();
        }
        /// <summary>
        /// Registers a header-only gap column (type 0) with no data array. RowCount and the data
        /// dictionaries are unchanged, and the converting readers return arrays of nulls for it.
        /// </summary>
        public void addHeaderColumn(string header) {
            int column = ColumnNames.Count;
            ColumnNames.Add(column, header?.Trim());
            ColumnTypes.Add(column, 0);
        }
        /// <summary>
        /// Moves the column to the string dictionary. The old array is removed from whichever
        /// dictionary its current type names, the new one is added and the type is switched, while
        /// the header is kept. The column must already be in ColumnTypes, or the indexer throws
        /// KeyNotFoundException. No padding is done, so an array of a different length is stored as
        /// is and RowCount is left alone.
        /// </summary>
        public void ReplaceColumn(int column, string[] values) {
            if (ColumnTypes[column] == 1) StringColumns.Remove(column);
            else if (ColumnTypes[column] == 2) NumberColumns.Remove(column);
            else if (ColumnTypes[column] == 3) DateColumns.Remove(column);
            StringColumns.Add(column, values);
            ColumnTypes[column] = 1;
        }
        /// <summary>
        /// Numeric counterpart of the string ReplaceColumn, ending with type code 2.
        /// </summary>
        public void ReplaceColumn(int column, double?[] values) {
            if (ColumnTypes[column] == 1) StringColumns.Remove(column);
            else if (ColumnTypes[column] == 2) NumberColumns.Remove(column);
            else if (ColumnTypes[column] == 3) DateColumns.Remove(column);
            NumberColumns.Add(column, values);
            ColumnTypes[column] = 2;
        }
        /// <summary>
        /// Date counterpart of the string ReplaceColumn, ending with type code 3.
        /// </summary>
        public void ReplaceColumn(int column, DateTime?[] values) {
            if (ColumnTypes[column] == 1) StringColumns.Remove(column);
            else if (ColumnTypes[column] == 2) NumberColumns.Remove(column);
            else if (ColumnTypes[column] == 3) DateColumns.Remove(column);
            DateColumns.Add(column, values);
            ColumnTypes[column] = 3;
        }
        /// <summary>
        /// Returns null for an index that has no header.
        /// </summary>
        public string GetColumnName(int column) {
            string header;
            bool found = ColumnNames.TryGetValue(column, out header);
            if (found) return header;
            return null;
        }
        /// <summary>
        /// An unknown index reports 0, the same code a gap column has, so callers cannot tell the
        /// two apart from the result.
        /// </summary>
        public int GetColumnType(int column) {
            int type;
            bool found = ColumnTypes.TryGetValue(column, out type);
            if (found) return type;
            return 0;
        }
        /// <summary>
        /// Returns the stored array itself when present, so writes to it change the table. For a
        /// missing or non-string column, a new array of RowCount nulls is returned instead.
        /// </summary>
        public string[] GetStringColumn(int column) {
            string[] values;
            bool found = StringColumns.TryGetValue(column, out values);
            if (found) {
                return values;
            } else {
                return new string[RowCount];
            }
        }
        /// <summary>
        /// Text cells come back as the stored array itself; other types are formatted into a new
        /// array. Numbers use the nullable's ToString, which follows the current culture, and dates
        /// use aeCore.AeDateFormat. Unknown and gap columns give RowCount nulls, and null cells
        /// stay null.
        /// </summary>
        public string[] GetColumnAsStrings(int column) {
            string[] result;
            bool found = ColumnTypes.TryGetValue(column, out int type);
            if (!found) return new string[RowCount];
            else if (type == 1) {
                found = StringColumns.TryGetValue(column, out result);
                if (found) {
                    return result;
                } else {
                    return new string[RowCount];
                }
            } else if (type == 2) {
                double?[] a = NumberColumns[column];
                int count = a.Length;
                result = new string[count];
                for (int i = 0; i < count; i++) {
                    if (a[i] != null) result[i] = a[i].ToString();
                }
            } else if (type == 3) {
                DateTime?[] a = DateColumns[column];
                result = new string[a.Length];
                for (int i = 0; i < a.Length; i++) {
                    if (a[i] != null) {
                        result[i] = a[i].Value.ToString(aeCore.AeDateFormat);
                    }
                }
            } else {
                result = new string[RowCount];
            }
            return result;
        }
        /// <summary>
        /// Same as the other overload, except that dates use the dateFormat argument; PivotAsync
        /// calls this one to turn split values into header text.
        /// </summary>
        public string[] GetColumnAsStrings(int column, string dateFormat) { // apply date formatting
            string[] result;
            bool found = ColumnTypes.TryGetValue(column, out int type);
            if (!found) return new string[RowCount];
            else if (type == 1) {
                found = StringColumns.TryGetValue(column, out result);
                if (found) {
                    return result;
                } else {
                    return new string[RowCount];
                }
            } else if (type == 2) {
                double?[] a = NumberColumns[column];
                result = new string[a.Length];
                for (int i = 0; i < a.Length; i++) {
                    if (a[i] != null) result[i] = a[i].ToString();
                }
            } else if (type == 3) {
                DateTime?[] a = DateColumns[column];
                result = new string[a.Length];
                for (int i = 0; i < a.Length; i++) {
                    if (a[i] != null) {
                        result[i] = a[i].Value.ToString(dateFormat);
                    }
                }
            } else {
                result = new string[RowCount];
            }
            return result;
        }
        /// <summary>
        /// Stored numeric array, or RowCount nulls, as GetStringColumn does for text.
        /// </summary>
        public double?[] GetNumberColumn(int column) {
            double?[] values;
            bool found = NumberColumns.TryGetValue(column, out values);
            if (found) return values;
            return new double?[RowCount];
        }
        /// <summary>
        /// Converts any column to numbers in a new array, except a numeric column, whose stored
        /// array is returned. The column must exist in ColumnTypes, since its type is read with the
        /// indexer. Text is parsed, dates become OLE Automation values through ToOADate, and gap
        /// columns give RowCount nulls.
        /// </summary>
        public double?[] GetColumnAsNumbers(int column) {
            double?[] result;
            if (ColumnTypes[column] == 1) {
                string[] a = StringColumns[column];
                int count = a.Length;
                result = new double?[count];
                for (int i = 0; i < count; i++) {
                    string vs = a[i];
                    if (vs != null) {
                        // First attempt: Double.TryParse with the current culture, so thousands
                        // separators and exponents valid in that culture parse directly.
                        if (Double.TryParse(vs, out double parsedValue))
                            result[i] = parsedValue;
                        else {      // try removing all letters and converting
                            int len = vs.Length;
                            StringBuilder digits = new StringBuilder(len);
                            // Fallback: keep only digits, a minus sign seen before any digit, and
                            // the first current-culture decimal separator, then parse again. With
                            // '.' as the separator, "USD 1,234.50" becomes "1234.50" and gives
                            // 1234.5. "-$5" becomes "-5", and "12-3" becomes "123" because the
                            // late minus is dropped. "abc" becomes empty and stays null.
                            char point = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0];
                            for (int k = 0; k < len; k++)
                                if (Char.IsDigit(vs, k) || (vs[k] == '-' && digits.Length == 0) || (vs[k] == point && !digits.ToString().Contains(point))) digits.Append(vs[k]);
                            vs = digits.ToString();
                            if (Double.TryParse(vs, out parsedValue)) result[i] = parsedValue;
                        }
                    }
                }
            } else if (ColumnTypes[column] == 2) {
                // A numeric column missing from NumberColumns yields an empty array here, not
                // RowCount nulls.
                bool found = NumberColumns.TryGetValue(column, out result);
                if (found) return result;
                return Array.Empty<double?>();
            } else if (ColumnTypes[column] == 3) {
                DateTime?[] a = DateColumns[column];
                int count = a.Length;
                result = new double?[count];
                for (int i = 0; i < count; i++) {
                    DateTime? date = a[i];
                    // ToOADate gives whole days counted from the OLE Automation epoch, with the
                    // time of day as the fraction, so noon on a day is that day's count plus 0.5.
                    if (date.HasValue) result[i] = date.Value.ToOADate();
                }
            } else result = new double?[RowCount];
            return result;
        }
        public DateTime?[] GetDateColumn(int column) {
            DateTime?[] values;
            bool found = DateColumns.TryGetValue(column, out values);
            if (found) return values;
            return new DateTime?[RowCount];
        }
        /// <summary>
        /// Builds a new date array from a text or number column, returns the stored array for a
        /// date column, and gives RowCount nulls for a gap column. As in GetColumnAsNumbers, the
        /// index must exist in ColumnTypes.
        /// </summary>
        public DateTime?[] GetColumnAsDates(int column) {
            DateTime?[] result;
            if (ColumnTypes[column] == 1) {
                string[] a = StringColumns[column];
                int count = a.Length;
                result = new DateTime?[count];
                for (int i = 0; i < count; i++) {
                    string vs = a[i];
                    // Null or empty strings are skipped, and text that does not parse under the
                    // current culture stays null.
                    if (!String.IsNullOrEmpty(vs)) {
                        DateTime parsedValue = DateTime.MinValue;
                        if (DateTime.TryParse(vs, out parsedValue)) {
                            // SpecifyKind relabels the value as Local without changing its clock
                            // fields, so every parsed date carries Local kind whatever kind
                            // TryParse returned.
                            DateTime localValue = DateTime.SpecifyKind(parsedValue, DateTimeKind.Local);
                            result[i] = localValue;
                        }
                    }
                }
            } else if (ColumnTypes[column] == 2) {
                double?[] a = NumberColumns[column];
                int count = a.Length;
                result = new DateTime?[count];
                for (int i = 0; i < count; i++) {
                    double? number = a[i];
                    // FromOADate reverses ToOADate: the whole part is the day count and the
                    // fraction is the time of day, so a value 0.25 past a day count is 06:00 on
                    // that day.
                    if (number != null) result[i] = DateTime.FromOADate((double)number);
                }                
            } else if (ColumnTypes[column] == 3) {
                bool found = DateColumns.TryGetValue(column, out result);
                if (found) return result;
                return new DateTime?[RowCount];
            } else result = new DateTime?[RowCount];
            return result;
        }
        /// <summary>
        /// Appends columns after the existing ones from a rectangular cell array whose bounds may
        /// start at 0 or 1. With hasHeaders the first row supplies the headers and the data start
        /// one row below. Each column's type is inferred from its non-blank cells, its values are
        /// converted into a new typed array, and RowCount grows to the longest column. Columns that
        /// are blank and have no header are dropped without taking an index.
        /// </summary>
        internal void LoadArray(object[,] cells,  bool hasHeaders) { // evalute contents of cells to find thier true type and store them in the appropriate dictionary
            int newColumn = ColumnNames.Count;
            int firstRow = cells.GetLowerBound(0);
            int lastRow = cells.GetUpperBound(0);
            // Only the data start moves. The header is read later from the array's true first row
            // through GetLowerBound(0).
            if (hasHeaders) firstRow++;
            int firstCol = cells.GetLowerBound(1);
            int lastCol = cells.GetUpperBound(1);
            int lastUsedRow = lastRow;
            // Walks upward from the last row and stops at the first row holding any cell with
            // non-empty text, so trailing blank rows are not loaded. Whitespace-only cells count
            // as filled here, unlike in the type scan below, which trims.
            for (int i = lastRow; i > firstRow; i--){  // ignore trailing blank rows
                bool found = false;
                for (int c = firstCol; c <= lastCol; c++) {
                    if (!String.IsNullOrEmpty(cells[i, c]?.ToString())) {
                        found = true;
                        break;
                    }
                }
                if (found) {
                    lastUsedRow = i; break;
                }
            }
            lastRow = lastUsedRow;
            // The first non-blank cell picks type 2 for double or decimal, 3 for DateTime and 1
            // for anything else. Any later cell of another kind demotes the column to 1, and
            // reaching 1 stops the scan. Blank or whitespace cells are ignored, so [3.5, blank, 7]
            // stays numeric, [3.5, "n/a"] becomes text, and a mix of numbers and dates becomes
            // text. An all-blank column stays 0 and gets no array.
            for (int c = firstCol; c <= lastCol; c++) {
                int type = 0;
                for (int i = firstRow; i <= lastRow; i++) {
                    object cell = cells[i, c];
                    Type cellType = null;
                    if ((cell != null) && (!String.IsNullOrEmpty(cell.ToString().Trim()))) {
                        cellType = cell.GetType();
                        if (type == 0) {
                            if (cellType == typeof(double) || cellType == typeof(decimal))
                                type = 2;
                            else if (cellType ==  typeof(DateTime))
                                type = 3;
                            else {
                                type = 1;
                                break;
                            }
                        } else if (type == 2) {
                            if (cellType != typeof(double) && cellType != typeof(decimal)) {
                                type = 1;
                                break;
                            }
                        } else if (type == 3) {
                            if (cellType != typeof(DateTime)) {
                                type = 1;
                                break;
                            }
                        } else if (type == 1) {
                            break;
                        }
                    }
                }
                int startRow = firstRow;
                int length = 1 + lastRow - startRow;
                // Arrays span the used rows. When the table already has rows and this column is
                // shorter, it is lengthened to RowCount to match the existing columns: 4 used rows
                // loaded into a 10-row table give a 10-element array with six trailing nulls.
                if (RowCount > 0 && length < RowCount) length = RowCount;
                if (type == 1) {       //string
                    string[] strings = new string[length];
                    for (int i = startRow; i <= lastRow; i++) {
                        object cell = cells[i, c];
                        // In a text column, DateTime cells are formatted with aeCore.AeDateFormat
                        // and every other cell uses its own ToString, so numbers mixed into text
                        // keep current-culture formatting.
                        if ((cell != null) && (cell.GetType() == typeof(DateTime)))
                            strings[i - startRow] = ((DateTime)cells[i, c]).ToString(aeCore.AeDateFormat);
                        else strings[i - startRow] = cells[i, c]?.ToString();
                    }
                    StringColumns.Add(newColumn, strings);
                    if (strings.Length > RowCount) RowCount = strings.Length;
                } else if (type == 2) {        // double
                    double?[] numbers = new double?[length];
                    for (int i = startRow; i <= lastRow; i++) {
                        object cell = cells[i, c];
                        // Each cell, blank ones included, is converted by aeCore.AeToDouble; the
                        // date branch below does the same through aeCore.AeToDateTime.
                        numbers[i - startRow] = aeCore.AeToDouble(cell);            
                    }
                    NumberColumns.Add(newColumn, numbers);
                    if (numbers.Length > RowCount) RowCount = numbers.Length;
                } else if (type == 3) {        //datetime
                    DateTime?[] dates = new DateTime?[length];
                    for (int i = startRow; i <= lastRow; i++) {
                        object cell = cells[i, c];
                        dates[i - startRow] = aeCore.AeToDateTime(cell);
                    }
                    DateColumns.Add(newColumn, dates);
                    if (dates.Length > RowCount) RowCount = dates.Length;
                }
                // The header cell comes from the array's first row, whether or not data start
                // below it.
                object headerCell = cells[cells.GetLowerBound(0), c];   // variable or string in 1st row
                // A column is registered only when it got a data type or, with hasHeaders, a
                // non-empty header; a header over blank cells becomes a gap column of type 0.
                // Headers are trimmed, DateTime headers use aeCore.AeDateFormat, and an empty
                // header cell gives an empty name. Without hasHeaders the name is
                // aeCore.AeStrings[344] plus letters for the column index, made by
                // AeNumberToLetters for 1-based arrays and by IndexToLetters otherwise.
                if ((type > 0) || (hasHeaders && !String.IsNullOrEmpty(headerCell?.ToString()))) {
                    ColumnTypes.Add(newColumn, type);
                    if (hasHeaders) {
                        if (headerCell != null && !String.IsNullOrEmpty(headerCell.ToString())) {
                            string headerText = headerCell.ToString();
                            if (headerCell.GetType() == typeof(DateTime))
                                headerText = ((DateTime)headerCell).ToString(aeCore.AeDateFormat);
                            ColumnNames.Add(newColumn, headerText.Trim());
                        }
                        else ColumnNames.Add(newColumn, String.Empty);
                    }
                    else if (firstCol == 1) ColumnNames.Add(newColumn, aeCore.AeStrings[344] + aeCore.AeNumberToLetters(c));
                    else ColumnNames.Add(newColumn, aeCore.AeStrings[344] + aeCore.IndexToLetters(c));
                    // newColumn advances only for registered columns, so a skipped blank column
                    // leaves no hole in the index sequence.
                    newColumn++;
                }
            }
            // end for each column
        }
        /// <summary>
        /// Pads every typed array to the length of the longest, copying the old values and leaving
        /// new slots null. Arrays are never shortened, since none exceeds the maximum. Gap columns
        /// have no array and are ignored.
        /// </summary>
        internal void NormalizeRowCount() { // standardizes all columns to be the length of the largest column
            int maxLength = 0;
            foreach (int key in StringColumns.Keys) {
                if (StringColumns[key].Length > maxLength) maxLength = StringColumns[key].Length;
            }
            foreach (int key in NumberColumns.Keys) {
                if (NumberColumns[key].Length > maxLength) maxLength = NumberColumns[key].Length;
            }
            foreach (int key in DateColumns.Keys) {
                if (DateColumns[key].Length > maxLength) maxLength = DateColumns[key].Length;
            }
            foreach (int key in StringColumns.Keys) {
                string[] values = StringColumns[key];
                if (values.Length != maxLength) {
                    int oldLength = values.Length;
                    string[] resized = new string[maxLength];
                    for (int k = 0; k < maxLength; k++) {
                        if (k < oldLength) resized[k] = values[k];
                    }
                    StringColumns[key] = resized;
                }
            }
            foreach (int key in NumberColumns.Keys) {
                double?[] values = NumberColumns[key];
                if (values.Length != maxLength) {
                    int oldLength = values.Length;
                    double?[] resized = new double?[maxLength];
                    for (int k = 0; k < maxLength; k++) {
                        if (k < oldLength) resized[k] = values[k];
                    }
                    NumberColumns[key] = resized;
                }
            }
            foreach (int key in DateColumns.Keys) {
                DateTime?[] values = DateColumns[key];
                if (values.Length != maxLength) {
                    int oldLength = values.Length;
                    DateTime?[] resized = new DateTime?[maxLength];
                    for (int k = 0; k < maxLength; k++) {
                        if (k < oldLength) resized[k] = values[k];
                    }
                    DateColumns[key] = resized;
                }
            }
            // RowCount ends as that maximum, or 0 when there are no typed columns, even if it was
            // larger before.
            RowCount = maxLength;
        }
        /// <summary>
        /// Gathers the cells at the listed row indices in list order, keeping repeats. Indices at
        /// or beyond RowCount are dropped, so the result can be shorter than rows. A column not in
        /// StringColumns gives one null per in-range index.
        /// </summary>
        public string[] GetStringValues(int column, List<int> rows) {
            string[] values;
            bool found = StringColumns.TryGetValue(column, out values);
            if (found) {
                List<string> list = new List<string>();
                foreach (int row in rows) {
                    if (row < RowCount) list.Add(values[row]);
                }
                return list.ToArray();
            } else {
                List<string> list = new List<string>();
                foreach (int row in rows) {
                    if (row < RowCount) list.Add(null);
                }
                return list.ToArray();
            }
        }
        /// <summary>
        /// Rounds each date of a date column down to the start of its minute, hour, day, week,
        /// month, quarter or year and formats it, giving RowCount strings with null for empty
        /// cells. A non-date column yields all nulls, and any other truncation value formats the
        /// date unchanged. PivotAsync uses these strings as split keys, so all dates in one period
        /// share a column.
        /// </summary>
        private string[] TruncatedDateStrings(int column, string dateFormat, aeQuery.DateTruncation truncation) { // for date truncating
            string[] result = new string[RowCount];
            if (ColumnTypes[column] == 3) {
                DateTime?[] a = DateColumns[column];
                for (int i = 0; i < RowCount; i++) {
                    if (a[i] != null) {
                        DateTime d = (DateTime)a[i];
                        if (truncation == aeQuery.DateTruncation.Minute) {
                            // Rebuilding through the DateTime constructor drops seconds and finer
                            // parts, and the new value has Unspecified kind.
                            d = new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0);
                        } else if (truncation == aeQuery.DateTruncation.Hour) {
                            d = new DateTime(d.Year, d.Month, d.Day, d.Hour, 0, 0);
                        } else if (truncation == aeQuery.DateTruncation.Day) {
                            d = d.Date;
                        } else if (truncation == aeQuery.DateTruncation.WeekSunday) { // week starting sunday
                            // DayOfWeek runs from Sunday as 0 to Saturday as 6, so the offset is
                            // the number of days since Sunday; a Wednesday (3) moves back three
                            // days.
                            int offset = (int)d.DayOfWeek - 0;
                            if (offset < 0) offset += 7;
                            d = new DateTime(d.Year, d.Month, d.Day).AddDays(-1 * offset);
                        } else if (truncation == aeQuery.DateTruncation.WeekMonday) { // week monday
                            // For Monday weeks the offset is one less, with negatives wrapped by
                            // adding 7. A Wednesday moves back two days; a Sunday gives -1, then
                            // 6, and moves back to the previous Monday.
                            int offset = (int)d.DayOfWeek - 1;
                            if (offset < 0) offset += 7;
                            d = new DateTime(d.Year, d.Month, d.Day).AddDays(-1 * offset);
                        } else if (truncation == aeQuery.DateTruncation.Month) {       // month
                            d = new DateTime(d.Year, d.Month, 1);
                        } else if (truncation == aeQuery.DateTruncation.Quarter) {       // quarter
                            // Months 1-3, 4-6, 7-9 and 10-12 map to the first day of months 1, 4,
                            // 7 and 10, so month 8 becomes month 7, day 1.
                            if (d.Month >= 1 && d.Month <= 3) d = new DateTime(d.Year, 1, 1);
                            else if (d.Month >= 4 && d.Month <= 6) d = new DateTime(d.Year, 4, 1);
                            else if (d.Month >= 7 && d.Month <= 9) d = new DateTime(d.Year, 7, 1);
                            else if (d.Month >= 10 && d.Month <= 12) d = new DateTime(d.Year, 10, 1);
                        } else if (truncation == aeQuery.DateTruncation.Year) {
                            d = new DateTime(d.Year, 1, 1);
                        }
                        // The truncated value is formatted with the caller's format, so two dates
                        // in one period give identical strings only if the format shows nothing
                        // finer than the period.
                        result[i] = d.ToString(dateFormat);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns each string's length, with 0 for null cells, or RowCount zeros for a non-string
        /// column; the column must exist in ColumnTypes.
        /// </summary>
        public int[] GetStringLengths(int column) { // return lengths of strings 
            int[] lengths;
            if (ColumnTypes[column] == 1) {
                string[] a = StringColumns[column];
                int count = a.Length;
                lengths = new int[count];
                for (int i = 0; i < count; i++) {
                    if (a[i] != null) lengths[i] = a[i].Length;
                    else lengths[i] = 0;
                }
            } else lengths = new int[RowCount];
            return lengths;
        }
        /// <summary>
        /// Lengths for the listed rows, in list order. Unlike GetStringValues, no index is dropped,
        /// so every listed index must lie within the stored array. Non-string columns give
        /// rows.Count zeros.
        /// </summary>
        public int[] GetStringLengths(int column, List<int> rows) {
            int[] lengths;
            if (ColumnTypes[column] == 1) {
                string[] values = StringColumns[column];
                int count = rows.Count;
                lengths = new int[count];
                for (int i = 0; i < rows.Count; i++) {
                    if (values[rows[i]] != null) lengths[i] = values[rows[i]].Length;
                    else lengths[i] = 0;
                }
            } else lengths = new int[rows.Count];
            return lengths;
        }
        /// <summary>
        /// Selected numeric cells in list order, with indices at or beyond RowCount dropped. A
        /// missing numeric column instead gives rows.Count nulls, one per listed index, whether in
        /// range or not.
        /// </summary>
        public double?[] GetNumberValues(int column, List<int> rows) {
            double?[] values;
            bool found = NumberColumns.TryGetValue(column, out values);
            if (found) {    
                List<double?> list = new List<double?>();
                foreach (int row in rows) {
                    if (row < RowCount) list.Add(values[row]);
                }
                return list.ToArray();
            } else return new double?[rows.Count];
        }
        /// <summary>
        /// Row-filtered counterpart of GetColumnAsNumbers. Text from GetStringValues is parsed with
        /// the same two-step fallback, numbers come from GetNumberValues, and dates come from
        /// GetDateValues through ToOADate, so dropped out-of-range indices shorten the result. Gap
        /// columns give rows.Count nulls.
        /// </summary>
        public double?[] GetValuesAsNumbers(int column, List<int> rows) {
            double?[] values;
            if (ColumnTypes[column] == 1) {
                string[] strings = GetStringValues(column, rows);
                int count = strings.Length;
                values = new double?[count];
                for (int i = 0; i < count; i++) {
                    string vs = strings[i];
                    if (vs != null) {                    
                        if (Double.TryParse(vs, out double parsedValue))
                            values[i] = parsedValue;
                        else {      // try removing all letters and converting
                            int len = vs.Length;
                            StringBuilder digits = new StringBuilder(len);
                            char point = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0];
                            for (int k = 0; k < len; k++)
                                if (Char.IsDigit(vs, k) || (vs[k] == '-' && digits.Length == 0) || (vs[k] == point && !digits.ToString().Contains(point))) digits.Append(vs[k]);
                            vs = digits.ToString();
                            if (Double.TryParse(vs, out parsedValue)) values[i] = parsedValue;
                        }
                    }
                }
            } else if (ColumnTypes[column] == 2) {
                values = GetNumberValues(column, rows);
            } else if (ColumnTypes[column] == 3) {
                DateTime?[] dates = GetDateValues(column, rows);
                int count = dates.Length;
                values = new double?[count];
                for (int i = 0; i < count; i++) {
                    DateTime? date = dates[i];
                    if (date != null) values[i] = ((DateTime)date).ToOADate();
                }
            } else values = new double?[rows.Count];
            return values;
        }
        /// <summary>
        /// Date counterpart of GetNumberValues, with the same handling of out-of-range indices and
        /// missing columns.
        /// </summary>
        public DateTime?[] GetDateValues(int column, List<int> rows) {
            DateTime?[] values;
            bool found = DateColumns.TryGetValue(column, out values);
            if (found) {                               
                List<DateTime?> list = new List<DateTime?>();
                foreach (int row in rows) {
                    if (row < RowCount) list.Add(values[row]);
                }
                return list.ToArray();
            } else return new DateTime?[rows.Count];
        }
        /// <summary>
        /// Renames only an index below ColumnNames.Count, and only with a non-empty header. Unlike
        /// addColumn, the header is stored without trimming, and a null or empty header leaves the
        /// old name.
        /// </summary>
        public void SetColumnName(int column, string header) {        // change displayed header 
            if (column < ColumnNames.Count && !String.IsNullOrEmpty(header))
                ColumnNames[column] = header;
        }
        /// <summary>
        /// Builds a cross-tab. Each distinct combination of groupColumns values becomes an output
        /// row, each distinct split value becomes an output column after the copied group columns,
        /// and each cell aggregates valueColumn over the source rows that share its row and column.
        /// A first pass over the source rows fills the lookup maps and intersection lists; the
        /// layout is then created, and a second pass over the intersections writes the aggregates.
        /// Cancellation returns aeCore.AeErrorTable(aeCore.AeStrings[0]), and limitSize stops
        /// taking rows once columns times rows exceeds a cap.
        /// </summary>
        public async Task<aeTable> PivotAsync(List<int> groupColumns, bool ignoreCase, bool skipBlankSplits, int splitColumn, int valueColumn,
            aeQuery.Aggregation aggregation, string dateFormat, aeQuery.DateTruncation dateTruncation, DateTime? rangeStart, DateTime? rangeEnd, bool zeroForBlanks, 
            bool limitSize, CancellationTokenSource cts) {
            aeTable result = new aeTable(); // the new table

            // Output columns 0 to groupColumns.Count-1 hold the copied group values, so the first
            // split value lands at this index and every split index below is offset by it.
            int firstSplitColumn = groupColumns.Count;                   // first split column of new table is on this index
            int nextRow = 0;                                    // index for next row in new table
            // Maps the encoded group key of a source row to its output row; output rows are
            // numbered 0, 1, 2 in order of first appearance.
            Dictionary<string, int> rowByHash = new Dictionary<string, int>();           // key-value pairs for group_by columns
            // Maps a split value, lowercased when ignoreCase is set, to its output column. The
            // column is firstSplitColumn plus the map's size at insertion, so split columns are
            // contiguous and in first-seen order, after any pre-seeded date labels.
            Dictionary<string, int> columnBySplit = new Dictionary<string, int>();     // key-value pairs for split variable.  
            // Records, for each output row, the first source row of its group; that row's group
            // values are copied to the output, so with ignoreCase the first-seen casing is shown.
            Dictionary<int, int> sourceRowByNewRow = new Dictionary<int, int>();            // key-value pairs for New table rows mapped to group_by columns
            // Output column index to header text. Every columnBySplit entry gets one, and the
            // layout loops below depend on that.
            Dictionary<int, string> splitHeaders = new Dictionary<int, string>();

            int?[] newRowOfCell = new int?[RowCount];                           // mapping of new table rows to return cells
            int?[] newColumnOfCell = new int?[RowCount];                           // mapping of new table columns to return cells

            // For each (output row, output column) cell, the source rows that fall in it, appended
            // in ascending source order; the First and Last aggregations rely on that order.
            Dictionary<Tuple<int, int>, List<int>> intersections = new Dictionary<Tuple<int, int>, List<int>>();     // return rows of every intersection

            string[] splitValues = null;
            // With a date truncation and both range ends, every period label from rangeStart to
            // rangeEnd is registered first as a column in calendar order, so periods with no data
            // still get an empty column. Split values then come from TruncatedDateStrings, which
            // yields null, and so a blank split, for a non-date split column. Otherwise the split
            // values are the split column as text, with dates formatted by dateFormat.
            if (dateTruncation != aeQuery.DateTruncation.None && rangeStart != null && rangeEnd != null) {   // add missing dates to split and column lists
                List<string> labels = DateLabelsInRange(dateFormat, dateTruncation, (DateTime)rangeStart, (DateTime)rangeEnd);
                int i = 0;
                foreach (string label in labels) {
                    columnBySplit.Add(ignoreCase ? label.ToLower() : label, firstSplitColumn + i);
                    splitHeaders.Add(firstSplitColumn + i, label);
                    i++;
                }
                splitValues = TruncatedDateStrings(splitColumn, dateFormat, dateTruncation);
            } else {
                splitValues = GetColumnAsStrings(splitColumn, dateFormat);
            }

            // The output cell type is the value column's own type, except that the three count
            // aggregations always produce numbers. The value column must exist in ColumnTypes.
            int valueType = ColumnTypes[valueColumn];                                    // this is the Type of the value column
            if (aggregation == aeQuery.Aggregation.CountValues || aggregation == aeQuery.Aggregation.Count ||
                aggregation == aeQuery.Aggregation.CountUnique) { valueType = 2; }
               

            // Cap on output columns times output rows when limitSize is set: one billion for
            // numeric or date output, 400 million for text output.
            int maxCells = 1000000000;
            if (valueType == 1) { maxCells = 400000000; }
            bool limitReached = false;

            int processedRows = 0;             // rows processed before the limit

            for (int row = 0; row < RowCount; row++) {             // for each row
                int newRow = 0;        // row index for returned rows
                StringBuilder hash;      // build a key of the values of the intersecting columns
                hash = new StringBuilder();
                // The group key concatenates each group column's value. Text is written as its
                // length, a colon and the text, with null as "~". Numbers use round-trip "R" form
                // and dates use ticks, each followed by ";", and gap columns add just ";". The
                // length prefix keeps "ab"+"c" ("2:ab1:c") apart from "a"+"bc" ("1:a2:bc"), and a
                // null number or date contributes only ";".
                foreach (int column in groupColumns) {  // groupColumns is just a list of column indices, either from split list or column one item list
                    if (ColumnTypes[column] == 1) {
                        string text = ignoreCase ? StringColumns[column][row]?.ToLower() : StringColumns[column][row];
                        hash.Append(text == null ? "~" : text.Length + ":" + text);
                    } else if (ColumnTypes[column] == 2) 
                        hash.Append(NumberColumns[column][row]?.ToString("R") + ";");
                    else if (ColumnTypes[column] == 3) 
                        hash.Append(DateColumns[column][row]?.Ticks + ";");
                    else hash.Append(";");
                }
                string hashCode = hash.ToString();
                // A key not yet seen opens a new output row and remembers this source row as its
                // representative; later rows with the same key reuse that output row.
                if (rowByHash.TryGetValue(hashCode, out newRow) == false) {
                    if (limitReached) continue;              // no more new rows allowed
                    // create new row
                    newRow = nextRow;                      // index for new table's row
                    rowByHash.Add(hashCode, newRow);           // links the group key to the new table row
                    sourceRowByNewRow.Add(newRow, row);             // links the new table row to the old table row
                    nextRow++;
                }

                int newColumn = firstSplitColumn + columnBySplit.Count;     // next available column in new table
                // Split text is trimmed, null becomes empty, and with ignoreCase the text is
                // lowercased before the lookup.
                string splitValue = (splitValues[row] ?? String.Empty).Trim();
                if (ignoreCase) splitValue = splitValue.ToLower();
                // The output row has already been created above, so a group whose rows all have
                // blank splits still appears in the result, with no cells filled.
                if (skipBlankSplits && String.IsNullOrEmpty(splitValue)) {
                    continue;           // do not add columns for null or empty splitters
                }
                // An unknown split value takes the next contiguous column. Pre-seeded date labels
                // are found here without adding, while a truncated date outside the seeded range
                // is appended after them.
                if (columnBySplit.TryGetValue(splitValue, out newColumn) == false) {
                    if (limitReached) continue;              // no more new cols allowed
                    newColumn = firstSplitColumn + columnBySplit.Count;     // next available column in new table
                    columnBySplit.Add(splitValue, newColumn);          // links the column header value to the table column
                }
                // TryAdd keeps the first header for a column, so pre-seeded labels keep their
                // original casing, while columns first added here are headed by the trimmed,
                // possibly lowercased split value.
                splitHeaders.TryAdd(newColumn, splitValue);      // used to add the new column headers later
                newRowOfCell[row] = newRow;                   // new table row index associated with the return cell
                newColumnOfCell[row] = newColumn;               // new table column index associated with the return cell

                // set up for individual aggregation
                Tuple<int, int> key = Tuple.Create(newRow, newColumn);    // intersection of returned row and column
                // Appends this source row to its cell's list, creating the list on first use.
                if (intersections.TryGetValue(key, out List<int> sourceRows)) {
                    sourceRows.Add(row);
                } else {
                    var list = new List<int>();
                    list.Add(row);
                    intersections.Add(key, list);              // row intersection and list of return rows
                }
                // Checked once per source row. An async method runs on the caller's thread until
                // its first await, and the only await here sits on the cancellation path after the
                // group columns, so the pivot normally finishes synchronously before the task is
                // returned.
                if (cts.IsCancellationRequested) return aeCore.AeErrorTable(aeCore.AeStrings[0]);      // ABORT!

                // Checked after the row is recorded, so the row that crosses the cap stays in the
                // result but is not counted in processedRows. For example, 40000 columns and 25001
                // rows give 1000040000 cells, over the one-billion numeric cap, and the loop stops
                // there.
                if (limitSize && (columnBySplit.Count * sourceRowByNewRow.Count) > maxCells) {        // Up to max values
                    limitReached = true;
                    break;
                }                
                processedRows++;
            } // end for each for loop
            // Reports the split column count, the output row count and, when the cap was hit,
            // processed versus total source rows through aeCore.AeStaticRef.AeReadyFlag.
            aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[345] + columnBySplit.Count.ToString());
            aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[346] + sourceRowByNewRow.Count.ToString());
            if (limitReached) {
                aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[347] + processedRows.ToString() + "/" + RowCount.ToString());
            }

            // Equals nextRow, since every new output row adds exactly one representative entry.
            int newRowCount = sourceRowByNewRow.Count;     // number of rows in the new table

            // Group columns are copied in groupColumns order from each output row's representative
            // source row. addColumn assigns indices 0, 1, and so on, so these columns fill exactly
            // the range before firstSplitColumn. A gap group column becomes a header-only column.
            foreach (int c in groupColumns) {     // columns from old table, some may exist in new table
                if (ColumnTypes[c] == 1) {
                    string[] values = new string[newRowCount];
                    foreach (int newRow in sourceRowByNewRow.Keys) {    // fill by row
                        values[newRow] = StringColumns[c][sourceRowByNewRow[newRow]];
                    }
                    result.addColumn(values, ColumnNames[c]);
                } else if (ColumnTypes[c] == 2) {
                    double?[] values = new double?[newRowCount];
                    foreach (int newRow in sourceRowByNewRow.Keys) {    // fill by row
                        values[newRow] = NumberColumns[c][sourceRowByNewRow[newRow]];
                    }
                    result.addColumn(values, ColumnNames[c]);
                } else if (ColumnTypes[c] == 3) {
                    DateTime?[] values = new DateTime?[newRowCount];
                    foreach (int newRow in sourceRowByNewRow.Keys) {
                        values[newRow] = DateColumns[c][sourceRowByNewRow[newRow]];
                    }
                    result.addColumn(values, ColumnNames[c]);
                } else result.addHeaderColumn(ColumnNames[c]);
            }

            // Second cancellation point, between building the group columns and the aggregation
            // pass.
            if (cts.IsCancellationRequested) {
                await Task.Yield();
                return aeCore.AeErrorTable(aeCore.AeStrings[0]);      // ABORT!
            }

            // Adds one empty split column per header, typed by valueType, in index order from
            // firstSplitColumn, so result column c matches the newColumn values stored in
            // intersections. A gap value column gives header-only split columns and no aggregates.
            if (valueType == 1) {
                for (int c = firstSplitColumn; c < (firstSplitColumn + splitHeaders.Count); c++) {     // columns from new aggregated (split ) columns
                    string[] values = new string[newRowCount];
                    result.addColumn(values, splitHeaders[c]);
                }
            } else if (valueType == 2) {

                for (int c = firstSplitColumn; c < (firstSplitColumn + splitHeaders.Count); c++) {     // columns from new aggregated (split ) columns
                    double?[] values = new double?[newRowCount];
                    result.addColumn(values, splitHeaders[c]);
                }
            } else if (valueType == 3) {
                for (int c = firstSplitColumn; c < (firstSplitColumn + splitHeaders.Count); c++) {     // columns from new aggregated (split ) columns
                    DateTime?[] values = new DateTime?[newRowCount];
                    result.addColumn(values, splitHeaders[c]);
                }
            } else {
                for (int c = firstSplitColumn; c < (firstSplitColumn + splitHeaders.Count); c++) {     // columns from new aggregated (split ) columns
                    result.addHeaderColumn(splitHeaders[c]);
                }
            }

            // Text aggregations. Any aggregation not handled below leaves the text cells null.
            if (valueType == 1) {  // if first value item is of the same type, then use it as is
                if (aggregation == aeQuery.Aggregation.FirstNonBlank) {
                    // The first non-empty text wins, scanning rows in source order.
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        foreach (int r in sourceRows) {
                            string vs = StringColumns[valueColumn][r];
                            if (!String.IsNullOrEmpty(vs)) {
                                result.StringColumns[newColumn][newRow] = vs;
                                break;                                              // the first non-blank one sets the value
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                } else if (aggregation == aeQuery.Aggregation.LastNonBlank) {
                    // Each later non-empty text overwrites the cell, so the last non-empty one
                    // remains.
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        foreach (int r in sourceRows) {
                            string vs = StringColumns[valueColumn][r];
                            if (!String.IsNullOrEmpty(vs)) {
                                result.StringColumns[newColumn][newRow] = vs;
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                } else if (aggregation == aeQuery.Aggregation.Longest) {
                    // Only a strictly longer text replaces the cell, so ties keep the earliest.
                    // Empty strings never beat the starting length 0, so a cell whose texts are
                    // all empty or null stays null.
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];               // rows in original table to locate value
                        int length = 0;
                        foreach (int r in sourceRows) {
                            string vs = StringColumns[valueColumn][r];
                            if (vs != null && vs.Length > length) {
                                result.StringColumns[newColumn][newRow] = vs;
                                length = vs.Length;                              // the longest value will win
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                } else if (aggregation == aeQuery.Aggregation.Shortest) {
                    // Only a strictly shorter non-null text replaces the cell, so ties keep the
                    // earliest, and an empty string wins with length 0.
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        int length = Int32.MaxValue;
                        foreach (int r in sourceRows) {
                            string vs = StringColumns[valueColumn][r];
                            if (vs != null && vs.Length < length) {
                                result.StringColumns[newColumn][newRow] = vs;
                                length = vs.Length;                              // the shortest value will win
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                } else if (aggregation == aeQuery.Aggregation.Join) {
                    // Distinct non-empty texts are joined with commas in first-seen order,
                    // compared case-sensitively by List.Contains; ["b","a","b",""] gives "b,a". A
                    // cell holding only blanks gets an empty string rather than null.
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        List<string> unique = new List<string>();
                        foreach (int r in sourceRows) {
                            string vs = StringColumns[valueColumn][r];
                            if (!String.IsNullOrEmpty(vs) && !unique.Contains(vs)) {
                                unique.Add(vs);                              // collect unique values for intersection
                            }
                        }
                        result.StringColumns[newColumn][newRow] = String.Join(',', unique);
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                }

            } else if (valueType == 2) { // numeric value


                // Numeric output from a numeric value column. The branches for text and date value
                // columns below handle only the three count aggregations.
                if (ColumnTypes[valueColumn] == 2) {      // if a numeric value, then we need to aggregate spliters by the requested values criteria
                    // First non-null number in source order; Last, below, lets each later non-null
                    // value overwrite.
                    if (aggregation == aeQuery.Aggregation.First) {        // first
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            foreach (int r in sourceRows) {
                                double? number = NumberColumns[valueColumn][r];
                                if (number != null) {
                                    result.NumberColumns[newColumn][newRow] = number;
                                    break;                                              // the first non-blank one sets the value
                                }
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.Last) {      // last
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            foreach (int r in sourceRows) {
                                double? number = NumberColumns[valueColumn][r];
                                if (number != null) {
                                    result.NumberColumns[newColumn][newRow] = number;
                                }
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.FirstNonZero) {      // first nonzero
                        // Like First and Last, but zero is treated like null.
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            foreach (int r in sourceRows) {
                                double? number = NumberColumns[valueColumn][r];
                                if (number != null && number != 0) {
                                    result.NumberColumns[newColumn][newRow] = number;
                                    break;                                              // the first nonzero one sets the value
                                }
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.LastNonZero) {      // last nonzero
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            foreach (int r in sourceRows) {
                                double? number = NumberColumns[valueColumn][r];
                                if (number != null && number != 0) {
                                    result.NumberColumns[newColumn][newRow] = number;
                                }
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.Sum) {      // sum
                        // Sums the non-null values; zeros add nothing and are skipped. A cell
                        // whose values are all null gets 0, while output cells with no source rows
                        // at all stay null.
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double sum = 0;
                            foreach (int r in sourceRows) {
                                double? number = NumberColumns[valueColumn][r];
                                if (number != null && number != 0) {
                                    sum += (double)number;
                                }
                            }
                            result.NumberColumns[newColumn][newRow] = sum;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.Average) {      // average
                        // Mean over the non-null values only: [2, null, 4] gives 3. A cell holding
                        // only nulls stays null.
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double sum = 0;
                            double count = 0;
                            foreach (int r in sourceRows) {
                                double? number = NumberColumns[valueColumn][r];
                                if (number != null) {
                                    sum += (double)number;
                                    count++;
                                }
                            }
                            if (count > 0) result.NumberColumns[newColumn][newRow] = sum / count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.Median) {      // median
                        // Sorts the non-null values. An even count averages the two middle ones
                        // and an odd count takes the middle one. [5,1,3,9] sorts to [1,3,5,9],
                        // index 1, giving (3+5)/2 = 4; [9,1,3] gives 3; a single value is returned
                        // as is.
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            List<double> numbers = new List<double>();
                            foreach (int r in sourceRows) {
                                double? number = NumberColumns[valueColumn][r];
                                if (number != null) {
                                    numbers.Add((double)number);
                                }
                            }
                            numbers.Sort();
                            if (numbers.Count > 1) {
                                if (numbers.Count % 2 == 0) {
                                    int index = (numbers.Count / 2) - 1;
                                    result.NumberColumns[newColumn][newRow] = (numbers[index] + numbers[index + 1]) / 2;
                                } else {
                                    int index = numbers.Count / 2;
                                    result.NumberColumns[newColumn][newRow] = numbers[index];
                                }
                            } else if (numbers.Count > 0) {
                                result.NumberColumns[newColumn][newRow] = numbers[0];
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.FirstQuartile) {      // Q1
                        // Q1 by interpolation. With n sorted values, the index is (n+2)/4 - 1 in
                        // integer division, and ((n+2) mod 4)/4 of the gap to the next value is
                        // added. [10,20,30] gives index 0 and fraction 1/4, so 12.5. [1,2,3,4,5]
                        // gives index 0 and fraction 3/4, so 1.75. Six values give fraction 0 and
                        // return the second value. One or two values give the smallest.
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            List<double> numbers = new List<double>();
                            foreach (int r in sourceRows) {
                                double? number = NumberColumns[valueColumn][r];
                                if (number != null) {
                                    numbers.Add((double)number);
                                }
                            }
                            numbers.Sort();
                            if (numbers.Count > 2) {
                                int index = ((numbers.Count + 2) / 4) - 1;
                                double step = numbers[index + 1] - numbers[index];
                                double fraction = Convert.ToDouble((numbers.Count + 2) % 4) / 4;
                                result.NumberColumns[newColumn][newRow] = numbers[index] + fraction * step;
                            } else if (numbers.Count > 0) {
                                result.NumberColumns[newColumn][newRow] = numbers[0];
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.ThirdQuartile) {      // Q3
                        // Q3 uses (3n+2)/4 - 1 and ((3n+2) mod 4)/4 the same way. [10,20,30] gives
                        // index 1 and fraction 3/4, so 20 + 0.75*10 = 27.5. [1,2,3,4,5] gives
                        // index 3 and fraction 1/4, so 4.25. Two values give the larger one, and a
                        // single value gives itself.
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            List<double> numbers = new List<double>();
                            foreach (int r in sourceRows) {
                                double? number = NumberColumns[valueColumn][r];
                                if (number != null) {
                                    numbers.Add((double)number);
                                }
                            }
                            numbers.Sort();
                            if (numbers.Count > 2) {
                                int index = ((3 * numbers.Count + 2) / 4) - 1;
                                double step = numbers[index + 1] - numbers[index];
                                double fraction = Convert.ToDouble((3 * numbers.Count + 2) % 4) / 4;
                                result.NumberColumns[newColumn][newRow] = numbers[index] + fraction * step;
                            } else if (numbers.Count > 1) {
                                result.NumberColumns[newColumn][newRow] = numbers[1];
                            } else if (numbers.Count > 0) {
                                result.NumberColumns[newColumn][newRow] = numbers[0];
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.Minimum) {      // min
                        // Running minimum over the non-null values, written each time a smaller
                        // one appears; an all-null cell stays null.
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double extreme = Double.MaxValue;
                            foreach (int r in sourceRows) {
                                double? number = NumberColumns[valueColumn][r];
                                if (number != null && number < extreme) {
                                    result.NumberColumns[newColumn][newRow] = number;
                                    extreme = (double)number;
                                }
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.Maximum) {      // max
                        // Running maximum, mirroring Minimum.
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double extreme = Double.MinValue;
                            foreach (int r in sourceRows) {
                                double? number = NumberColumns[valueColumn][r];
                                if (number != null && number > extreme) {
                                    result.NumberColumns[newColumn][newRow] = number;
                                    extreme = (double)number;
                                }
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.CountValues) {      // count
                        // Counts non-null numbers.
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double count = 0;
                            foreach (int r in sourceRows) {
                                double? number = NumberColumns[valueColumn][r];
                                if (number != null) {
                                    count++;
                                }
                            }
                            result.NumberColumns[newColumn][newRow] = count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.Count) {      // count rows
                        // Counts every source row in the cell, including rows whose value is null.
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double count = sourceRows.Count;
                            result.NumberColumns[newColumn][newRow] = count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.CountUnique) {      // unique nonblank
                        // Counts distinct non-null numbers by double equality.
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            List<double> unique = new List<double>();
                            foreach (int r in sourceRows) {
                                double? number = NumberColumns[valueColumn][r];
                                if (number != null && !unique.Contains((double)number)) {
                                    unique.Add((double)number);
                                }
                            }
                            result.NumberColumns[newColumn][newRow] = (double)unique.Count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    }
                } else if (ColumnTypes[valueColumn] == 1) {      // if a string value item and numeric aggregator, then we need to aggregate spliters by the requested values criteria
                    // For text value columns, CountValues counts only non-empty strings, so an
                    // empty string counts as missing here, unlike a zero in a numeric column.
                    if (aggregation == aeQuery.Aggregation.CountValues) {      // count
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double count = 0;
                            foreach (int r in sourceRows) {
                                string vs = StringColumns[valueColumn][r];
                                if (!String.IsNullOrEmpty(vs)) {
                                    count++;
                                }
                            }
                            result.NumberColumns[newColumn][newRow] = count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.Count) {      // count rows
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double count = sourceRows.Count;
                            result.NumberColumns[newColumn][newRow] = count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.CountUnique) {      // unique nonblank
                        // Counts distinct non-empty strings, compared case-sensitively.
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            List<string> unique = new List<string>();
                            foreach (int r in sourceRows) {
                                string vs = StringColumns[valueColumn][r];
                                if (!String.IsNullOrEmpty(vs) && !unique.Contains(vs)) {
                                    unique.Add(vs);
                                }
                            }
                            result.NumberColumns[newColumn][newRow] = (double)unique.Count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    }
                } else if (ColumnTypes[valueColumn] == 3) {      // if a DateTime value item and numeric aggregator, then we need to aggregate spliters by the requested values criteria
                    // For date value columns, CountValues counts non-null dates.
                    if (aggregation == aeQuery.Aggregation.CountValues) {      // count
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double count = 0;
                            foreach (int r in sourceRows) {
                                DateTime? dt = DateColumns[valueColumn][r];
                                if (dt != null) {
                                    count++;
                                }
                            }
                            result.NumberColumns[newColumn][newRow] = count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.Count) {      // count rows
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double count = sourceRows.Count;
                            result.NumberColumns[newColumn][newRow] = count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == aeQuery.Aggregation.CountUnique) {      // unique nonblank
                        // Distinct dates are compared with DateTime equality, which looks at ticks
                        // and ignores Kind.
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            List<DateTime> unique = new List<DateTime>();
                            foreach (int r in sourceRows) {
                                DateTime? dt = DateColumns[valueColumn][r];
                                if (dt != null && !unique.Contains((DateTime)dt)) {
                                    unique.Add((DateTime)dt);
                                }
                            }
                            result.NumberColumns[newColumn][newRow] = (double)unique.Count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    }
                }
            } else if (valueType == 3) { // date value

                // Date output: the first and last non-null dates in source order, then the
                // earliest and latest by DateTime comparison. Other aggregations leave the cells
                // null.
                if (aggregation == aeQuery.Aggregation.FirstNonBlank) {        // first
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        foreach (int r in sourceRows) {
                            DateTime? dt = DateColumns[valueColumn][r];
                            if (dt != null) {
                                result.DateColumns[newColumn][newRow] = dt;
                                break;                                              // the first non-blank one sets the value
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                } else if (aggregation == aeQuery.Aggregation.LastNonBlank) {      // last
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        foreach (int r in sourceRows) {
                            DateTime? dt = DateColumns[valueColumn][r];
                            if (dt != null) {
                                result.DateColumns[newColumn][newRow] = dt;
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                } else if (aggregation == aeQuery.Aggregation.Earliest) {      // min
                    // Running minimum starting from DateTime.MaxValue; an all-null cell stays
                    // null. Latest mirrors it from DateTime.MinValue.
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        DateTime extreme = DateTime.MaxValue;
                        foreach (int r in sourceRows) {
                            DateTime? dt = DateColumns[valueColumn][r];
                            if (dt != null && dt < extreme) {
                                result.DateColumns[newColumn][newRow] = dt;
                                extreme = (DateTime)dt;
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                } else if (aggregation == aeQuery.Aggregation.Latest) {      // max
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        DateTime extreme = DateTime.MinValue;
                        foreach (int r in sourceRows) {
                            DateTime? dt = DateColumns[valueColumn][r];
                            if (dt != null && dt > extreme) {
                                result.DateColumns[newColumn][newRow] = dt;
                                extreme = (DateTime)dt;
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                }
            }
                

            // With zeroForBlanks, null cells in numeric split columns become 0, covering both
            // combinations with no source rows and cells whose aggregate stayed null. Text and
            // date columns and the copied group columns are left as they are.
            if (zeroForBlanks) {   // replace nulls in last table
                for (int i = firstSplitColumn; i < result.ColumnNames.Count; i++) {
                    if (result.ColumnTypes[i] == 2) {
                        double?[] values = result.NumberColumns[i];
                        for (int r = 0; r < result.RowCount; r++) {
                            if (values[r] == null) values[r] = 0d;
                        }
                    }
                }
            }

            return result;        // return new aeTable
        }

        /// <summary>
        /// Lists the formatted labels of every truncation period, from the one containing
        /// rangeStart through rangeEnd, in order and without duplicates. The start is aligned as
        /// TruncatedDateStrings aligns data, so the labels match those split keys when both use the
        /// same format. Minutes, hours and days step one unit, weeks seven days, months one month,
        /// quarters three months and years one year. An unhandled truncation returns an empty list.
        /// </summary>
        private static List<string> DateLabelsInRange(string dateFormat, aeQuery.DateTruncation truncation, DateTime rangeStart, DateTime rangeEnd) {   // for pivot tables with dates of types other than occured
            List<string> labels = new List<string>();
            // A MaxValue start or a MinValue end is what GetDateRange reports for a column with no
            // dates, and it produces no labels.
            if (rangeStart == DateTime.MaxValue || rangeEnd == DateTime.MinValue) return labels;  // empty range selected
            DateTime current = rangeStart;      // range min

            // Each loop stops after 64000 steps even if rangeEnd has not been reached, so minute
            // labels cover at most 64000 minutes, about 44 days.
            int guard = 0;         // safety counter
            if (truncation == aeQuery.DateTruncation.Minute) {
                current = new DateTime(current.Year, current.Month, current.Day, current.Hour, current.Minute, 0);
                while (current <= rangeEnd && guard<64000) {     
                    string label = current.ToString(dateFormat);
                    // A label already present is not added again. This matters when the format is
                    // coarser than the step: hourly steps under a day-only format give one label
                    // per day.
                    if (!labels.Contains(label))
                        labels.Add(label);
                    current = current.AddMinutes(1);
                    guard++;
                }
            } else if (truncation == aeQuery.DateTruncation.Hour) {
                current = new DateTime(current.Year, current.Month, current.Day, current.Hour, 0, 0);
                while (current <= rangeEnd && guard < 64000) {
                    string label = current.ToString(dateFormat);
                    if (!labels.Contains(label))
                        labels.Add(label);
                    current = current.AddHours(1);
                    guard++;
                }
            } else if (truncation == aeQuery.DateTruncation.Day) {
                current = current.Date;
                while (current <= rangeEnd && guard < 64000) {
                    string label = current.ToString(dateFormat);
                    if (!labels.Contains(label))
                        labels.Add(label);
                    current = current.AddDays(1);
                    guard++;
                }
            } else if (truncation == aeQuery.DateTruncation.WeekSunday) {
                // Same week alignment as in TruncatedDateStrings, then the loop steps whole weeks.
                int offset = (int)current.DayOfWeek - 0;
                if (offset < 0) offset += 7;
                current = new DateTime(current.Year, current.Month, current.Day).AddDays(-1 * offset);
                while (current <= rangeEnd && guard < 64000) {     
                    string label = current.ToString(dateFormat);
                    if (!labels.Contains(label))
                        labels.Add(label);
                    current = current.AddDays(7);                          // week starting sunday
                    guard++;
                }
            } else if (truncation == aeQuery.DateTruncation.WeekMonday) {
                int offset = (int)current.DayOfWeek - 1;
                if (offset < 0) offset += 7;
                current = new DateTime(current.Year, current.Month, current.Day).AddDays(-1 * offset);
                while (current <= rangeEnd && guard < 64000) {     
                    string label = current.ToString(dateFormat);
                    if (!labels.Contains(label))
                        labels.Add(label);
                    current = current.AddDays(7);                          // week starting monday
                    guard++;
                }
            } else if (truncation == aeQuery.DateTruncation.Month) {
                // Aligned to day 1, AddMonths keeps every step on day 1, so differing month
                // lengths cannot shift the labels.
                current = new DateTime(current.Year, current.Month, 1);
                while (current <= rangeEnd && guard < 64000) {     
                    string label = current.ToString(dateFormat);
                    if (!labels.Contains(label))
                        labels.Add(label);
                    current = current.AddMonths(1);
                    guard++;
                }
            } else if (truncation == aeQuery.DateTruncation.Quarter) {
                // The quarter's start month is chosen as in TruncatedDateStrings, then the loop
                // steps three months at a time.
                if (current.Month >= 1 && current.Month <= 3) current = new DateTime(current.Year, 1, 1);
                else if (current.Month >= 4 && current.Month <= 6) current = new DateTime(current.Year, 4, 1);
                else if (current.Month >= 7 && current.Month <= 9) current = new DateTime(current.Year, 7, 1);
                else if (current.Month >= 10 && current.Month <= 12) current = new DateTime(current.Year, 10, 1);
                while (current <= rangeEnd && guard < 64000) {    
                    string label = current.ToString(dateFormat);
                    if (!labels.Contains(label))
                        labels.Add(label);
                    current = current.AddMonths(3);
                    guard++;
                }
            } else if (truncation == aeQuery.DateTruncation.Year) {
                current = new DateTime(current.Year, 1, 1);
                while (current <= rangeEnd && guard < 64000) {  
                    string label = current.ToString(dateFormat);
                    if (!labels.Contains(label))
                        labels.Add(label);
                    current = current.AddYears(1);
                    guard++;
                }
            }
            return labels;
        }
        /// <summary>
        /// Scans a date column for its earliest and latest non-null values. An index out of range,
        /// a non-date column or a column with no dates leaves earliest at DateTime.MaxValue and
        /// latest at DateTime.MinValue, which DateLabelsInRange treats as an empty range. The range
        /// test runs first, so the ColumnTypes indexer only sees indices below ColumnNames.Count.
        /// </summary>
        public void GetDateRange(int column, out DateTime earliest, out DateTime latest) {
            earliest = DateTime.MaxValue;
            latest = DateTime.MinValue;
            if (column < 0 || column >= ColumnNames.Count || ColumnTypes[column] != 3) return;
            foreach (DateTime? date in DateColumns[column]) {
                if (date != null && date > latest) latest = (DateTime)date;
                if (date != null && date < earliest) earliest = (DateTime)date;
            }
        }
        /// <summary>
        /// Returns a new table holding the rows and columns that survive the two options, with
        /// values copied into new arrays. A row is blank when all its typed cells are null; an
        /// empty string counts as a value there. For skipEmptyColumns, though, a text column whose
        /// kept cells are all null or empty is dropped. Gap columns are always kept. addColumn
        /// renumbers kept columns from 0, so indices after a dropped column shift down.
        /// </summary>
        public aeTable CopyWithoutBlanks(bool skipBlankRows, bool skipEmptyColumns) {   // skipBlankRows removes blank rows, skipEmptyColumns removes columns without values
            aeTable result = new aeTable();
            List<int> keptRows = new List<int>();
            for (int row = 0; row < RowCount; row++) {
                bool keep = true;
                // The row test tries strings, then numbers, then dates, stopping at the first
                // non-null cell. Arrays are indexed up to RowCount, so they must be normalized.
                if (skipBlankRows) {
                    keep = false;
                    foreach (int key in StringColumns.Keys) {
                        if (StringColumns[key][row] != null) {
                            keep = true;
                            break;
                        }
                    }
                    if (keep == false) {
                        foreach (int key in NumberColumns.Keys) {
                            if (NumberColumns[key][row] != null) {
                                keep = true;
                                break;
                            }
                        }
                    }
                    if (keep == false) {
                        foreach (int key in DateColumns.Keys) {
                            if (DateColumns[key][row] != null) {
                                keep = true;
                                break;
                            }
                        }
                    }                                    
                }
                if (keep) keptRows.Add(row);
            }

            int keptCount = keptRows.Count;
            // Columns are visited from 0 to ColumnNames.Count-1, with the type read per index. The
            // first addColumn call normalizes the result, so its RowCount equals the kept row
            // count.
            for (int c = 0; c < ColumnNames.Count; c++) {
                int type = ColumnTypes[c];
                if (type == 1) {
                    bool keep = false;
                    if (skipEmptyColumns) {
                        foreach (int r in keptRows) {
                            if (!String.IsNullOrEmpty(StringColumns[c][r])) {
                                keep = true;
                                break;
                            }
                        }
                    } else keep = true;
                    if (keep){             
                        string[] values = new string[keptCount];
                        int r1 = 0;
                        foreach (int r in keptRows) {
                            values[r1] = StringColumns[c][r];
                            r1++;
                        }
                        result.addColumn(values, ColumnNames[c]);
                    }
                } else if (type == 2) {                   
                    bool keep = false;
                    if (skipEmptyColumns) {
                        foreach (int r in keptRows) {
                            if (NumberColumns[c][r] != null) {
                                keep = true;
                                break;
                            }
                        }
                    } else keep = true;
                    if (keep) {                        
                        double?[] values = new double?[keptCount];
                        int r1 = 0;
                        foreach (int r in keptRows) {
                            values[r1] = NumberColumns[c][r];
                            r1++;
                        }
                        result.addColumn(values, ColumnNames[c]);
                    }
                } else if (type == 3) {                   
                    bool keep = false;
                    if (skipEmptyColumns) {
                        foreach (int r in keptRows) {
                            if (DateColumns[c][r] != null) {
                                keep = true;
                                break;
                            }
                        }
                    } else keep = true;
                    if (keep) {                        
                        DateTime?[] values = new DateTime?[keptCount];
                        int r1 = 0;
                        foreach (int r in keptRows) {
                            values[r1] = DateColumns[c][r];
                            r1++;
                        }
                        result.addColumn(values, ColumnNames[c]);
                    }
                } else result.addHeaderColumn(ColumnNames[c]);
            }
            return result;        // return new aeTable
       
        }
        /// <summary>
        /// Returns a new table with the rows that satisfy the filters (or, with keepMatches false,
        /// the rows that do not), after the same blank-row and empty-column options as
        /// CopyWithoutBlanks. Each filter string holds a column, an operator token and an optional
        /// comparand separated by aeCore.AeContinuation, and may carry a prefix that keeps the
        /// current AND group or starts a new OR group. Filters are parsed once into parallel
        /// arrays, then each row is tested; an empty filter list keeps every row.
        /// </summary>
        public async Task<aeTable> FilterAsync(bool keepMatches, bool skipBlankRows, bool skipEmptyColumns, List<string> filters, 
            CancellationTokenSource cts) { // conditionally build a new aeTable and return it, keepMatches false keeps the rows that do not match

            // create the new table
            aeTable result = new aeTable(); // the new table
            List<int> keptRows = new List<int>();             // rows of the source table for the return rows

            // The parallel arrays are indexed by filter position. Only the entries for a filter's
            // own column type are filled, so the others keep their default values.
            int filterCount = filters.Count;                // number of Restrictions
            int[] filterColumn = new int[filterCount];        // index of the column of the Restriction
            int[] filterType = new int[filterCount];         // type of the column of the Restriction
            aeQuery.TextComparison[] textComparisons = new aeQuery.TextComparison[filterCount];  // selector on string relative restriction
            string[] textComparands = new string[filterCount];             // comparator value for string restriction
            aeQuery.NumberComparison[] numberComparisons = new aeQuery.NumberComparison[filterCount];  // selector on numeric relative restriction
            double?[] numberComparands = new double?[filterCount];             // comparator value for double restriction
            aeQuery.DateComparison[] dateComparisons = new aeQuery.DateComparison[filterCount];         // selector on DateTime relative restriction
            DateTime?[] dateComparands = new DateTime?[filterCount];             // comparator value for DateTime restriction

            // The groups form an OR of ANDs. Filter A, then B with the aeCore.AeStrings[349]
            // prefix, then C with the other prefix or none, give [[A],[B,C]], meaning A or (B and
            // C).
            List<int> andGroup = new List<int>();
            List<List<int>> orGroups = new List<List<int>>();
            for (int i = 0; i < filterCount; i++) {  // run each restriction row
                string expression = filters[i] ?? String.Empty;
                if (expression != null && expression.EndsWith(" ♦"))
                    expression += " ";     // fix trimmed trailing spaces
                // A leading aeCore.AeStrings[348] is cut as four characters and keeps the current
                // group; a leading aeCore.AeStrings[349] is cut as three and starts a new group. A
                // filter with neither prefix also joins the current group.
                bool startsGroup = false;
                if (expression.StartsWith(aeCore.AeStrings[348])) {
                    expression = expression.Substring(4);
                    startsGroup = false;
                } else if (expression.StartsWith(aeCore.AeStrings[349])) {
                    expression = expression.Substring(3);
                    startsGroup = true;
                }
                if (i == 0) startsGroup = false;  //no OR for 1st expression

                // If the expression contains aeCore.AeStrings[131], the column part goes to
                // aeCore.AeColumnToIndex. Otherwise it is matched against the headers ignoring
                // case, and the first match is taken.
                bool byLetter = false;
                if (expression.Contains(aeCore.AeStrings[131])) byLetter = true;
                string[] parts = expression.Split(new string[] { aeCore.AeContinuation }, StringSplitOptions.None);
                // An expression that splits into fewer than two parts is skipped entirely and
                // joins no group. A third part, when present, is the comparand; any further parts
                // are ignored.
                if (parts.GetLength(0) > 1) {
                    string columnName = parts[0];        // column name
                    int column = -1;
                    if (byLetter) {
                        column = aeCore.AeColumnToIndex(columnName);
                    } else {
                        for (int c = 0; c < ColumnNames.Count; c++) {    // find column name in headers
                            if (GetColumnName(c).Equals(columnName, StringComparison.OrdinalIgnoreCase)) {
                                column = c;
                                break;
                            }
                        }
                    }
                    // An unresolved name ends the filter at once with an empty result table whose
                    // AeErrorText names the column.
                    if (column == -1) {
                        result.AeErrorText = aeCore.AeStrings[350] + columnName;
                        return result;
                    }
                    int type = GetColumnType(column);
                    filterColumn[i] = column;
                    filterType[i] = type;
                    if (type == 1) {
                        // For text columns, the operator token gets aeCore.AeStrings[351] appended
                        // when the whole expression contains aeCore.AeStrings[132], before
                        // aeQuery.ParseTextComparison reads it.
                        string tok = parts[1];
                        if (expression.Contains(aeCore.AeStrings[132])) tok += aeCore.AeStrings[351];
                        textComparisons[i] = aeQuery.ParseTextComparison(tok);
                        if (parts.GetLength(0) > 2) textComparands[i] = parts[2];
                    } else if (type == 2) {
                        string tok = parts[1];
                        numberComparisons[i] = aeQuery.ParseNumberComparison(tok);
                        // Number and date comparands are parsed with the current culture. Text
                        // that fails to parse leaves the comparand null, and that filter then
                        // rejects every row. A filter on a gap column also rejects every row,
                        // since none of the type branches below sets ok for it.
                        if (parts.GetLength(0) > 2) {
                            bool ok = Double.TryParse(parts[2], out double n);
                            if (ok) numberComparands[i] = n;
                        }
                    } else if (type == 3) {
                        string tok = parts[1];
                        dateComparisons[i] = aeQuery.ParseDateComparison(tok);
                        if (parts.GetLength(0) > 2) {
                            bool ok = DateTime.TryParse(parts[2], out DateTime d);
                            if (ok) dateComparands[i] = d;
                        }
                    }
                    // add to OR / AND list
                    if (startsGroup) {
                        // This prefix closes the group built so far, and this filter opens the
                        // next one.
                        orGroups.Add(andGroup);
                        andGroup = new List<int>();
                    }
                    andGroup.Add(i);
                }
            }
            // The last open group is added after the loop.
            if (andGroup.Count > 0) orGroups.Add(andGroup);

            for (int r = 0; r < RowCount; r++) {                // running the restrictions. r is the row being checked
                bool matched = false;          // assume false at first
                if (orGroups.Count > 0) {
                    // Groups are tried in order, and the row matches as soon as one group passes.
                    // Within a group, the first failing filter ends it with matched false; matched
                    // becomes true only after a filter passes.
                    foreach (List<int> group in orGroups) {
                        if (matched == true) {
                            break;      // or is satisfied
                        }
                        // AND section - assume true until falsified. 
                        foreach (int i in group) {
                            bool ok = false;
                            if (filterType[i] == 1) {
                                string value = StringColumns[filterColumn[i]][r];      // value to test
                                string comparand = textComparands[i];                       // comparator value
                                aeQuery.TextComparison op = textComparisons[i];           // enum comparator type
                                // For empty or null cell text, IsEqual passes only when the
                                // comparand is also empty, IsEmpty and IsNotNumeric always pass,
                                // and every other operator fails. For non-empty text, IsNotEmpty
                                // passes, IsNumeric and IsNotNumeric defer to aeCore.AeIsNumber,
                                // and the remaining operators fail when the comparand is empty,
                                // negated ones included.
                                if (String.IsNullOrEmpty(value)) {
                                    if (op == aeQuery.TextComparison.IsEqual || op == aeQuery.TextComparison.IsEqualCaseSensitive) {
                                        if (String.IsNullOrEmpty(comparand)) {
                                            ok = true;                                                  // null = null or empty
                                        }
                                    } else if (op == aeQuery.TextComparison.IsEmpty || op == aeQuery.TextComparison.IsEmptyCaseSensitive) {
                                        ok = true;
                                    } else if (op == aeQuery.TextComparison.IsNotNumeric || op == aeQuery.TextComparison.IsNotNumericCaseSensitive) {
                                        ok = true;
                                    }
                                } else if (op == aeQuery.TextComparison.IsNotEmpty || op == aeQuery.TextComparison.IsNotEmptyCaseSensitive) {
                                    ok = true;
                                } else if (op == aeQuery.TextComparison.IsNumeric || op == aeQuery.TextComparison.IsNumericCaseSensitive) {
                                    if (aeCore.AeIsNumber(value)) ok = true;
                                } else if (op == aeQuery.TextComparison.IsNotNumeric || op == aeQuery.TextComparison.IsNotNumericCaseSensitive) {
                                    if (!aeCore.AeIsNumber(value)) ok = true;
                                } else if (!String.IsNullOrEmpty(comparand)) // beyond this point , don't care about null            
                                  {
                                    // Operators without CaseSensitive in the name compare
                                    // ordinally ignoring case; CaseSensitive ones compare
                                    // ordinally as is. An operator with no case here, such as
                                    // IsEmpty on non-empty text, fails.
                                    switch (op) {
                                        case aeQuery.TextComparison.StartsWithCaseSensitive:          // starts with
                                            if (value.StartsWith(comparand, StringComparison.Ordinal)) ok = true;
                                            break;
                                        case aeQuery.TextComparison.StartsWith:         // starts with, ignore case
                                            if (value.StartsWith(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        case aeQuery.TextComparison.ContainsCaseSensitive:          // contains
                                            if (value.Contains(comparand)) ok = true;
                                            break;
                                        case aeQuery.TextComparison.Contains:         // contains, ignore case
                                            if (value.Contains(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        case aeQuery.TextComparison.EndsWithCaseSensitive:          // ends with
                                            if (value.EndsWith(comparand, StringComparison.Ordinal)) ok = true;
                                            break;
                                        case aeQuery.TextComparison.EndsWith:         // ends with, ignore case
                                            if (value.EndsWith(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        case aeQuery.TextComparison.IsEqualCaseSensitive:          // equal, case sensitive
                                            if (value.Equals(comparand, StringComparison.Ordinal)) ok = true;
                                            break;
                                        case aeQuery.TextComparison.IsEqual:          // equal, ignore case
                                            if (value.Equals(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        case aeQuery.TextComparison.DoesNotStartWithCaseSensitive:
                                            if (!value.StartsWith(comparand, StringComparison.Ordinal)) ok = true;
                                            break;
                                        case aeQuery.TextComparison.DoesNotStartWith:
                                            if (!value.StartsWith(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        case aeQuery.TextComparison.DoesNotContainCaseSensitive:
                                            if (!value.Contains(comparand)) ok = true;
                                            break;
                                        case aeQuery.TextComparison.DoesNotContain:
                                            if (!value.Contains(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        case aeQuery.TextComparison.DoesNotEndWithCaseSensitive:
                                            if (!value.EndsWith(comparand, StringComparison.Ordinal)) ok = true;
                                            break;
                                        case aeQuery.TextComparison.DoesNotEndWith:
                                            if (!value.EndsWith(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        case aeQuery.TextComparison.IsNotEqualCaseSensitive:         // not equal case sensitive
                                            if (!value.Equals(comparand, StringComparison.Ordinal)) ok = true;
                                            break;
                                        case aeQuery.TextComparison.IsNotEqual:         // not equal case insensitive
                                            if (!value.Equals(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        // Regex matching ignores case for the plain names and
                                        // respects it for the CaseSensitive ones. An invalid
                                        // pattern makes Regex.Match throw, and the filter then
                                        // returns an error table carrying aeCore.AeStrings[352]
                                        // and the exception message.
                                        case aeQuery.TextComparison.Matches:         // regex matching
                                        case aeQuery.TextComparison.MatchesCaseSensitive:
                                            try { if (Regex.Match(value, comparand, op == aeQuery.TextComparison.Matches ? RegexOptions.IgnoreCase : RegexOptions.None).Success) ok = true; }
                                            catch (Exception e) { return aeCore.AeErrorTable(aeCore.AeStrings[352] + aeCore.AeContinuation + e?.Message); }
                                            break;
                                        case aeQuery.TextComparison.DoesNotMatch:         // does not match
                                        case aeQuery.TextComparison.DoesNotMatchCaseSensitive:
                                            try { if (!Regex.Match(value, comparand, op == aeQuery.TextComparison.DoesNotMatch ? RegexOptions.IgnoreCase : RegexOptions.None).Success) ok = true; }
                                            catch (Exception e) { return aeCore.AeErrorTable(aeCore.AeStrings[352] + aeCore.AeContinuation + e?.Message); }
                                            break;
                                    }
                                }
                            } else if (filterType[i] == 2) {
                                double? value = NumberColumns[filterColumn[i]][r];      // value to test
                                double? comparand = numberComparands[i];                       // comparator value
                                aeQuery.NumberComparison op = numberComparisons[i];           // enum comparator type
                                // Both value and comparand must be present, so a null cell fails
                                // every numeric test, IsNotEqual included.
                                if (value != null && comparand != null) {
                                    switch (op) {
                                        case aeQuery.NumberComparison.IsEqual:          // =
                                            if (value == comparand) ok = true;
                                            break;
                                        case aeQuery.NumberComparison.IsNotEqual:          // not equal
                                            if (value != comparand) ok = true;
                                            break;
                                        case aeQuery.NumberComparison.IsGreaterThan:          // >
                                            if (value > comparand) ok = true;
                                            break;
                                        case aeQuery.NumberComparison.IsGreaterThanOrEqual:         // >=
                                            if (value >= comparand) ok = true;
                                            break;
                                        case aeQuery.NumberComparison.IsLessThan:          // <
                                            if (value < comparand) ok = true;
                                            break;
                                        case aeQuery.NumberComparison.IsLessThanOrEqual:         // <=
                                            if (value <= comparand) ok = true;
                                            break;
                                    }
                                }
                            } else if (filterType[i] == 3) {
                                DateTime? value = DateColumns[filterColumn[i]][r];      // value to test
                                DateTime? comparand = dateComparands[i];                       // comparator value
                                aeQuery.DateComparison op = dateComparisons[i];           // enum comparator type
                                // Dates follow the same rule; DateTime comparisons use ticks and
                                // ignore Kind.
                                if (value != null && comparand != null) {
                                    switch (op) {
                                        case aeQuery.DateComparison.IsEqual:          // =
                                            if (value == comparand) ok = true;
                                            break;
                                        case aeQuery.DateComparison.IsNotEqual:          // not equal
                                            if (value != comparand) ok = true;
                                            break;
                                        case aeQuery.DateComparison.IsOnOrAfter:          // >=
                                            if (value >= comparand) ok = true;
                                            break;
                                        case aeQuery.DateComparison.IsOnOrBefore:         // <=
                                            if (value <= comparand) ok = true;
                                            break;
                                        case aeQuery.DateComparison.IsAfter:          // >
                                            if (value > comparand) ok = true;
                                            break;
                                        case aeQuery.DateComparison.IsBefore:         // <
                                            if (value < comparand) ok = true;
                                            break;
                                    }
                                }
                            }
                            if (!ok) {
                                matched = false;  //ANDie restrictions fail
                                break;
                            }
                            matched = true;
                        }
                    }
                } else {                        // no restriction, keep every row
                    // With no groups, every row is treated as matched, and keepMatches is forced
                    // true, so the keep test below admits the row whatever the caller passed.
                    keepMatches = true;
                    matched = true;
                }
                // The test is equivalent to keepMatches == matched: true and true keep matches,
                // false and false keep non-matches. A kept row can still be dropped by
                // skipBlankRows when all its typed cells are null.
                if (keepMatches & matched || !(keepMatches || matched)) {      // matching rows, or the non-matching ones when not keeping matches
                    bool keep = true;
                    if (skipBlankRows) {
                        keep = false;
                        foreach (int key in StringColumns.Keys) {
                            if (StringColumns[key][r] != null) {
                                keep = true;
                                break;
                            }
                        }
                        if (keep == false) {
                            foreach (int key in NumberColumns.Keys) {
                                if (NumberColumns[key][r] != null) {
                                    keep = true;
                                    break;
                                }
                            }
                        }
                        if (keep == false) {
                            foreach (int key in DateColumns.Keys) {
                                if (DateColumns[key][r] != null) {
                                    keep = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (keep) keptRows.Add(r);
                }

                // Cancellation is checked after every row and ends with an error table instead of
                // a partial result.
                if (cts.IsCancellationRequested) {
                    await Task.Yield();
                    return aeCore.AeErrorTable(aeCore.AeStrings[0]);      // ABORT!
                }
            }

            // copy the AND/OR filtered rows into aeTable
            int keptCount = keptRows.Count;
            // Copies the kept rows as CopyWithoutBlanks does, except that gap columns are dropped
            // when skipEmptyColumns is set, and cancellation is also checked per column.
            for (int c = 0; c < ColumnNames.Count; c++) {
                int type = ColumnTypes[c];
                if (type == 1) {
                    bool keep = false;
                    if (skipEmptyColumns) {
                        foreach (int r in keptRows) {
                            if (!String.IsNullOrEmpty(StringColumns[c][r])) {
                                keep = true;
                                break;
                            }
                        }
                    } else keep = true;
                    if (keep) {
                        string[] values = new string[keptCount];
                        int r1 = 0;
                        foreach (int r in keptRows) {
                            values[r1] = StringColumns[c][r];
                            r1++;
                        }
                        result.addColumn(values, ColumnNames[c]);
                    }
                } else if (type == 2) {
                    bool keep = false;
                    if (skipEmptyColumns) {
                        foreach (int r in keptRows) {
                            if (NumberColumns[c][r] != null) {
                                keep = true;
                                break;
                            }
                        }
                    } else keep = true;
                    if (keep) {
                        double?[] values = new double?[keptCount];
                        int r1 = 0;
                        foreach (int r in keptRows) {
                            values[r1] = NumberColumns[c][r];
                            r1++;
                        }
                        result.addColumn(values, ColumnNames[c]);
                    }
                } else if (type == 3) {
                    bool keep = false;
                    if (skipEmptyColumns) {
                        foreach (int r in keptRows) {
                            if (DateColumns[c][r] != null) {
                                keep = true;
                                break;
                            }
                        }
                    } else keep = true;
                    if (keep) {
                        DateTime?[] values = new DateTime?[keptCount];
                        int r1 = 0;
                        foreach (int r in keptRows) {
                            values[r1] = DateColumns[c][r];
                            r1++;
                        }
                        result.addColumn(values, ColumnNames[c]);
                    }
                } else if (!skipEmptyColumns) result.addHeaderColumn(ColumnNames[c]);
                if (cts.IsCancellationRequested) {
                    return aeCore.AeErrorTable(aeCore.AeStrings[0]);      // ABORT!
                }
            }
            return result;        // return new aeTable
        }
        /// <summary>
        /// Writes the table to path as delimited text and returns a status string. It returns the
        /// line count followed by aeCore.AeStrings[353], aeCore.AeStrings[0] on cancellation, or
        /// aeCore.AeExceptionPrefix, aeCore.AeStrings[238] and the message on any exception.
        /// Normally the header row comes first, then one line per row; with transpose each column
        /// becomes one line that starts with its header. Numbers use the invariant culture and
        /// dates use dateFormat.
        /// </summary>
        public async Task<string> WriteToTextFileAsync(string path, string separator, bool omitHeaders, bool transpose, // file path, separator, omit headers, one line per column
            string dateFormat, CancellationTokenSource cts) {     // date format
            int lineCount = 0;
            // StreamWriter(path) creates or overwrites the file. The using declaration flushes and
            // closes it on every exit, so a cancelled write leaves the lines written so far.
            try {
                using StreamWriter sw = new StreamWriter(path);
                // Transposed output: one line per column, with the header first unless omitHeaders
                // is set, then that column's value in every row. needSeparator suppresses the
                // separator before the first field. A gap column yields a line of separators with
                // empty fields.
                if (transpose) {
                    int rowCount = RowCount;
                    for (int col = 0; col < ColumnNames.Count; col++) {
                        bool needSeparator = false;
                        if (!omitHeaders) {       // if OmitHeaders then do not write headers
                            string value = GetColumnName(col);
                            if (!String.IsNullOrEmpty(value)) {
                                // IndexOf returns -1 when the text is absent, so the sum exceeds
                                // -2 exactly when the value contains a quote, the separator, or
                                // both. Such values are wrapped in quotes with inner quotes
                                // doubled: with separator ",", 3,5 is written as "3,5" and 5"x as
                                // "5""x". An empty separator is found at index 0, so every value
                                // is then quoted.
                                if (value.IndexOf('"') + value.IndexOf(separator) > -2)
                                    sw.Write("\"" + value.Replace("\"", "\"\"") + "\"");
                                else sw.Write(value);
                            }
                            needSeparator = true;
                        }
                        for (int row = 0; row < rowCount; row++) {
                            if (needSeparator) sw.Write(separator);
                            else needSeparator = true;
                            int type = ColumnTypes[col];
                            if (type == 1) {
                                string value = StringColumns[col][row];
                                if (!String.IsNullOrEmpty(value)) {
                                    if (value.IndexOf('"') + value.IndexOf(separator) > -2)
                                        sw.Write("\"" + value.Replace("\"", "\"\"") + "\"");
                                    else sw.Write(value);
                                }            // test if text contains the delimiter
                            } else if (type == 2) {
                                double? value = NumberColumns[col][row];
                                if (value != null) {
                                    // The invariant culture keeps '.' as the decimal mark, so
                                    // numbers do not clash with a comma separator in cultures that
                                    // use a decimal comma.
                                    sw.Write(((double)value).ToString(CultureInfo.InvariantCulture));
                                }
                            } else if (type == 3) {
                                DateTime? dt = DateColumns[col][row];
                                if (dt != null) {
                                    string value = ((DateTime)dt).ToString(dateFormat); // DateFormat
                                    if (value.IndexOf('"') + value.IndexOf(separator) > -2)
                                        sw.Write("\"" + value.Replace("\"", "\"\"") + "\"");
                                    else sw.Write(value);
                                }
                            }
                        }
                        sw.WriteLine();
                        // Here every column line is counted, header included, while in row mode
                        // the header line is not counted.
                        lineCount++;
                        if (cts.IsCancellationRequested) {
                            await Task.Yield();
                            return aeCore.AeStrings[0];      // ABORT!
                        }
                    }
                } else {
                    // Header row in column order, quoted by the same rule; gap columns still
                    // contribute their names.
                    if (!omitHeaders) {        // if OmitHeaders then do not write headers
                        for (int col = 0; col < ColumnNames.Count; col++) {
                            if (col > 0) sw.Write(separator);
                            string value = GetColumnName(col);
                            if (value.IndexOf('"') + value.IndexOf(separator) > -2)
                                sw.Write("\"" + value.Replace("\"", "\"\"") + "\"");
                            else sw.Write(value);            // test if text contains the delimiter
                        }
                        sw.WriteLine();
                    }

                    // One line per row. Every column, gap columns included, adds a field, so each
                    // line has ColumnNames.Count-1 separators.
                    for (int rowCount = RowCount, row = 0; row < rowCount; row++) {
                        bool needSeparator = false;
                        for (int col = 0; col < ColumnNames.Count; col++) {
                            if (needSeparator) sw.Write(separator);
                            else needSeparator = true;
                            int type = ColumnTypes[col];
                            if (type == 1) {
                                string value = StringColumns[col][row];
                                if (!String.IsNullOrEmpty(value)) {

                                    if (value.IndexOf('"') + value.IndexOf(separator) > -2)
                                        sw.Write("\"" + value.Replace("\"", "\"\"") + "\"");
                                    else sw.Write(value);
                                }    // test if text contains the delimiter 
                            } else if (type == 2) {
                                double? value = NumberColumns[col][row];
                                if (value != null) sw.Write(((double)value).ToString(CultureInfo.InvariantCulture));
                            } else if (type == 3) {
                                DateTime? dt = DateColumns[col][row];
                                if (dt != null) {
                                    string value = ((DateTime)dt).ToString(dateFormat); // date format
                                    if (value.IndexOf('"') + value.IndexOf(separator) > -2)
                                        sw.Write("\"" + value.Replace("\"", "\"\"") + "\"");
                                    else sw.Write(value);
                                }
                            }
                        }
                        sw.WriteLine();
                        lineCount++;
                        if (cts.IsCancellationRequested) {
                            await Task.Yield();
                            return aeCore.AeStrings[0];      // ABORT!
                        }
                    }
                }
                // Reached only when every line has been written; in row mode the count excludes
                // the header line.
                return lineCount.ToString() + aeCore.AeStrings[353];
            } catch (Exception e) {
                // Any exception, such as an unwritable path, becomes a returned message instead of
                // reaching the caller.
                return aeCore.AeExceptionPrefix + aeCore.AeStrings[238] + aeCore.AeContinuation + e?.Message;
            }
        }

    } // end class aeTable



} // end of namespace PririTia
