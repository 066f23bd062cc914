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
    public class aeTable {
        public Dictionary<int, string[]> Ae8qQz8q;
        public Dictionary<int, double?[]> AeW3k0z;
        public Dictionary<int, DateTime?[]> AeQZgk;
        public Dictionary<int, string> Ae0y6bb;
        public SortedDictionary<int, string> AeyB4k;     // display headers
        public SortedDictionary<int, string> ColumnNames => AeyB4k;
        public SortedDictionary<int, int> Ae1gwb;       // for each column index, what dictionary type 
        public SortedDictionary<int, int> ColumnTypes => Ae1gwb;
        // types: 0 = intentional gap in the display 
        //        1 = string[], 2 = double?[], 3 = DateTime?[]
        public int AeQxxj;
        public string Ae9qg8kG = null;        // for off loading events
        public string AeErrorText { get => Ae9qg8kG; set => Ae9qg8kG = value; }
        public aeTable() {
            Clear();
        }
        public aeTable(object o) { // use for sending/receiving tables from plugins
            Clear();
            if (o.GetType() == typeof(object[])) {
                object[] oa = (object[])o;
                if (oa.Length == 6) {
                    Ae1gwb = (SortedDictionary<int, int>)oa[0];
                    AeyB4k = (SortedDictionary<int, string>)oa[1];
                    Ae8qQz8q = (Dictionary<int, string[]>)oa[2];
                    AeW3k0z = (Dictionary<int, double?[]>)oa[3];
                    AeQZgk = (Dictionary<int, DateTime?[]>)oa[4];
                    Ae0y6bb = (Dictionary<int, string>)oa[5];
                    AeQxxj = 0;
                    List<int> stringKeys = (Ae8qQz8q.Keys).ToList();
                    foreach (int key in stringKeys) {
                        if (AeQxxj < Ae8qQz8q[key].Length) AeQxxj = Ae8qQz8q[key].Length;
                    }
                    List<int> numberKeys = (AeW3k0z.Keys).ToList();
                    foreach (int key in numberKeys) {
                        if (AeQxxj < AeW3k0z[key].Length) AeQxxj = AeW3k0z[key].Length;
                    }
                    List<int> dateKeys = (AeQZgk.Keys).ToList();
                    foreach (int key in dateKeys) {
                        if (AeQxxj < AeQZgk[key].Length) AeQxxj = AeQZgk[key].Length;
                    }
                    foreach (int key in stringKeys) {
                        if (AeQxxj > Ae8qQz8q[key].Length) {
                            string[] stringArray = Ae8qQz8q[key];
                            Array.Resize(ref stringArray, AeQxxj);
                            Ae8qQz8q[key] = stringArray;
                        }
                    }
                    foreach (int key in numberKeys) {
                        if (AeQxxj > AeW3k0z[key].Length) {
                            double?[] doubleArray = AeW3k0z[key];
                            Array.Resize(ref doubleArray, AeQxxj);
                            AeW3k0z[key] = doubleArray;
                        }
                    }
                    foreach (int key in dateKeys) {
                        if (AeQxxj > AeQZgk[key].Length) {
                            DateTime?[] dateArray = AeQZgk[key];
                            Array.Resize(ref dateArray, AeQxxj);
                            AeQZgk[key] = dateArray;
                        }
                    }
                } else if (oa.Length == 5) {
                    Ae1gwb = (SortedDictionary<int, int>)oa[0];
                    AeyB4k = (SortedDictionary<int, string>)oa[1];
                    Ae8qQz8q = (Dictionary<int, string[]>)oa[2];
                    AeW3k0z = (Dictionary<int, double?[]>)oa[3];
                    AeQZgk = (Dictionary<int, DateTime?[]>)oa[4];
                    AeQxxj = 0;
                    List<int> stringKeys = (Ae8qQz8q.Keys).ToList();
                    foreach (int key in stringKeys) {
                        if (AeQxxj < Ae8qQz8q[key].Length) AeQxxj = Ae8qQz8q[key].Length;
                    }
                    List<int> numberKeys = (AeW3k0z.Keys).ToList();
                    foreach (int key in numberKeys) {
                        if (AeQxxj < AeW3k0z[key].Length) AeQxxj = AeW3k0z[key].Length;
                    }
                    List<int> dateKeys = (AeQZgk.Keys).ToList();
                    foreach (int key in dateKeys) {
                        if (AeQxxj < AeQZgk[key].Length) AeQxxj = AeQZgk[key].Length;
                    }
                    foreach (int key in stringKeys) {
                        if (AeQxxj > Ae8qQz8q[key].Length) {
                            string[] stringArray = Ae8qQz8q[key];
                            Array.Resize(ref stringArray, AeQxxj);
                            Ae8qQz8q[key] = stringArray;
                        }
                    }
                    foreach (int key in numberKeys) {
                        if (AeQxxj > AeW3k0z[key].Length) {
                            double?[] doubleArray = AeW3k0z[key];
                            Array.Resize(ref doubleArray, AeQxxj);
                            AeW3k0z[key] = doubleArray;
                        }
                    }
                    foreach (int key in dateKeys) {
                        if (AeQxxj > AeQZgk[key].Length) {
                            DateTime?[] dateArray = AeQZgk[key];
                            Array.Resize(ref dateArray, AeQxxj);
                            AeQZgk[key] = dateArray;
                        }
                    }
                }
            }
        }
        public void Clear() {
            Ae8qQz8q = new Dictionary<int, string[]>();
            AeW3k0z = new Dictionary<int, double?[]>();
            AeQZgk = new Dictionary<int, DateTime?[]>();
            Ae0y6bb = new Dictionary<int, string>();
            AeyB4k = new SortedDictionary<int, string>();
            Ae1gwb = new SortedDictionary<int, int>();
            AeQxxj = 0;
        }
        public void addColumn(string[] values, string header) {
            int column = AeyB4k.Count;
            Ae1gwb.Add(column, 1);
            AeyB4k.Add(column, header?.Trim());
            Ae8qQz8q.Add(column, values);
            if (values.Length != AeQxxj) Aeqgj();
        }
        public void addColumn(double?[] values, string header) {
            int column = AeyB4k.Count;
            Ae1gwb.Add(column, 2);
            AeyB4k.Add(column, header?.Trim());
            AeW3k0z.Add(column, values);
            if (values.Length != AeQxxj) Aeqgj();
        }
        public void addColumn(DateTime?[] values, string header) {
            int column = AeyB4k.Count;
            Ae1gwb.Add(column, 3);
            AeyB4k.Add(column, header?.Trim());
            AeQZgk.Add(column, values);
            if (values.Length != AeQxxj) Aeqgj();
        }
        public void AegQ3w(string header) {
            int column = AeyB4k.Count;
            AeyB4k.Add(column, header?.Trim());
            Ae1gwb.Add(column, 0);
        }
        public void Aeggw(int column, string[] values) {
            if (Ae1gwb[column] == 1) Ae8qQz8q.Remove(column);
            else if (Ae1gwb[column] == 2) AeW3k0z.Remove(column);
            else if (Ae1gwb[column] == 3) AeQZgk.Remove(column);
            Ae8qQz8q.Add(column, values);
            Ae1gwb[column] = 1;
        }
        public void Aeggw(int column, double?[] values) {
            if (Ae1gwb[column] == 1) Ae8qQz8q.Remove(column);
            else if (Ae1gwb[column] == 2) AeW3k0z.Remove(column);
            else if (Ae1gwb[column] == 3) AeQZgk.Remove(column);
            AeW3k0z.Add(column, values);
            Ae1gwb[column] = 2;
        }
        public void Aeggw(int column, DateTime?[] values) {
            if (Ae1gwb[column] == 1) Ae8qQz8q.Remove(column);
            else if (Ae1gwb[column] == 2) AeW3k0z.Remove(column);
            else if (Ae1gwb[column] == 3) AeQZgk.Remove(column);
            AeQZgk.Add(column, values);
            Ae1gwb[column] = 3;
        }
        public string Aeq7jvB(int column) {
            string header;
            bool found = AeyB4k.TryGetValue(column, out header);
            if (found) return header;
            return null;
        }
        public int Aeg7v3q(int column) {
            int type;
            bool found = Ae1gwb.TryGetValue(column, out type);
            if (found) return type;
            return 0;
        }
        public string[] AeG0v8v(int column) {
            string[] values;
            bool found = Ae8qQz8q.TryGetValue(column, out values);
            if (found) {
                return values;
            } else {
                return new string[AeQxxj];
            }
        }
        public string[] AeYgb(int column) {
            string[] result;
            bool found = Ae1gwb.TryGetValue(column, out int type);
            if (!found) return new string[AeQxxj];
            else if (type == 1) {
                found = Ae8qQz8q.TryGetValue(column, out result);
                if (found) {
                    return result;
                } else {
                    return new string[AeQxxj];
                }
            } else if (type == 2) {
                double?[] a = AeW3k0z[column];
                int count = a.Length;
                result = new string[count];
                for (int i = 0; i < count; i++) {
                    if (a[i] != null) result[i] = a[i].ToString();
                }
            } else if (type == 3) {
                DateTime?[] a = AeQZgk[column];
                result = new string[a.Length];
                for (int i = 0; i < a.Length; i++) {
                    if (a[i] != null) {
                        result[i] = a[i].Value.ToString("yyyy-MM-dd");
                    }
                }
            } else {
                result = new string[AeQxxj];
            }
            return result;
        }
        public string[] AeYgb(int column, string dateFormat) { // apply date formatting
            string[] result;
            bool found = Ae1gwb.TryGetValue(column, out int type);
            if (!found) return new string[AeQxxj];
            else if (type == 1) {
                found = Ae8qQz8q.TryGetValue(column, out result);
                if (found) {
                    return result;
                } else {
                    return new string[AeQxxj];
                }
            } else if (type == 2) {
                double?[] a = AeW3k0z[column];
                result = new string[a.Length];
                for (int i = 0; i < a.Length; i++) {
                    if (a[i] != null) result[i] = a[i].ToString();
                }
            } else if (type == 3) {
                DateTime?[] a = AeQZgk[column];
                result = new string[a.Length];
                for (int i = 0; i < a.Length; i++) {
                    if (a[i] != null) {
                        result[i] = a[i].Value.ToString(dateFormat);
                    }
                }
            } else {
                result = new string[AeQxxj];
            }
            return result;
        }
        public double?[] Ae7yjx(int column) {
            double?[] values;
            bool found = AeW3k0z.TryGetValue(column, out values);
            if (found) return values;
            return new double?[AeQxxj];
        }
        public double?[] AeVgQ(int column) {
            double?[] result;
            if (Ae1gwb[column] == 1) {
                string[] a = Ae8qQz8q[column];
                int count = a.Length;
                result = new double?[count];
                for (int i = 0; i < count; i++) {
                    string vs = a[i];
                    if (vs != null) {
                        if (Double.TryParse(vs, out double parsedValue))
                            result[i] = parsedValue;
                        else {      // try removing all letters and converting
                            int len = vs.Length;
                            StringBuilder digits = new StringBuilder(len);
                            char point = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0];
                            for (int k = 0; k < len; k++)
                                if (Char.IsDigit(vs, k) || (vs[k] == '-' && digits.Length == 0) || (vs[k] == point && !digits.ToString().Contains(point))) digits.Append(vs[k]);
                            vs = digits.ToString();
                            if (Double.TryParse(vs, out parsedValue)) result[i] = parsedValue;
                        }
                    }
                }
            } else if (Ae1gwb[column] == 2) {
                bool found = AeW3k0z.TryGetValue(column, out result);
                if (found) return result;
                return Array.Empty<double?>();
            } else if (Ae1gwb[column] == 3) {
                DateTime?[] a = AeQZgk[column];
                int count = a.Length;
                result = new double?[count];
                for (int i = 0; i < count; i++) {
                    DateTime? date = a[i];
                    if (date.HasValue) result[i] = date.Value.ToOADate();
                }
            } else result = new double?[AeQxxj];
            return result;
        }
        public DateTime?[] AeGVj(int column) {
            DateTime?[] values;
            bool found = AeQZgk.TryGetValue(column, out values);
            if (found) return values;
            return new DateTime?[AeQxxj];
        }
        public DateTime?[] Aeygv(int column) {
            DateTime?[] result;
            if (Ae1gwb[column] == 1) {
                string[] a = Ae8qQz8q[column];
                int count = a.Length;
                result = new DateTime?[count];
                for (int i = 0; i < count; i++) {
                    string vs = a[i];
                    if (!String.IsNullOrEmpty(vs)) {
                        DateTime parsedValue = DateTime.MinValue;
                        if (DateTime.TryParse(vs, out parsedValue)) {
                            DateTime localValue = DateTime.SpecifyKind(parsedValue, DateTimeKind.Local);
                            result[i] = localValue;
                        }
                    }
                }
            } else if (Ae1gwb[column] == 2) {
                double?[] a = AeW3k0z[column];
                int count = a.Length;
                result = new DateTime?[count];
                for (int i = 0; i < count; i++) {
                    double? number = a[i];
                    if (number != null) result[i] = DateTime.FromOADate((double)number);
                }                
            } else if (Ae1gwb[column] == 3) {
                bool found = AeQZgk.TryGetValue(column, out result);
                if (found) return result;
                return new DateTime?[AeQxxj];
            } else result = new DateTime?[AeQxxj];
            return result;
        }
        internal void Aej8g8q(object[,] cells,  bool hasHeaders) { // evalute contents of cells to find thier true type and store them in the appropriate dictionary
            int newColumn = AeyB4k.Count;
            int firstRow = cells.GetLowerBound(0);
            int lastRow = cells.GetUpperBound(0);
            if (hasHeaders) firstRow++;
            int firstCol = cells.GetLowerBound(1);
            int lastCol = cells.GetUpperBound(1);
            int lastUsedRow = lastRow;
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
                if (AeQxxj > 0 && length < AeQxxj) length = AeQxxj;
                if (type == 1) {       //string
                    string[] strings = new string[length];
                    for (int i = startRow; i <= lastRow; i++) {
                        object cell = cells[i, c];
                        if ((cell != null) && (cell.GetType() == typeof(DateTime)))
                            strings[i - startRow] = ((DateTime)cells[i, c]).ToString("yyyy-MM-dd");
                        else strings[i - startRow] = cells[i, c]?.ToString();
                    }
                    Ae8qQz8q.Add(newColumn, strings);
                    if (strings.Length > AeQxxj) AeQxxj = strings.Length;
                } else if (type == 2) {        // double
                    double?[] numbers = new double?[length];
                    for (int i = startRow; i <= lastRow; i++) {
                        object cell = cells[i, c];
                        numbers[i - startRow] = aeCore.AeToDouble(cell);            
                    }
                    AeW3k0z.Add(newColumn, numbers);
                    if (numbers.Length > AeQxxj) AeQxxj = numbers.Length;
                } else if (type == 3) {        //datetime
                    DateTime?[] dates = new DateTime?[length];
                    for (int i = startRow; i <= lastRow; i++) {
                        object cell = cells[i, c];
                        dates[i - startRow] = aeCore.AeToDateTime(cell);
                    }
                    AeQZgk.Add(newColumn, dates);
                    if (dates.Length > AeQxxj) AeQxxj = dates.Length;
                }
                object headerCell = cells[cells.GetLowerBound(0), c];   // variable or string in 1st row
                if ((type > 0) || (hasHeaders && !String.IsNullOrEmpty(headerCell?.ToString()))) {
                    Ae1gwb.Add(newColumn, type);
                    if (hasHeaders) {
                        if (headerCell != null && !String.IsNullOrEmpty(headerCell.ToString())) {
                            string headerText = headerCell.ToString();
                            if (headerCell.GetType() == typeof(DateTime))
                                headerText = ((DateTime)headerCell).ToString("yyyy-MM-dd");
                            AeyB4k.Add(newColumn, headerText.Trim());
                        }
                        else AeyB4k.Add(newColumn, String.Empty);
                    }
                    else if (firstCol == 1) AeyB4k.Add(newColumn, aeCore.AeStrings[344] + aeCore.AeNumberToLetters(c));
                    else AeyB4k.Add(newColumn, aeCore.AeStrings[344] + aeCore.IndexToLetters(c));
                    newColumn++;
                }
            }
            // end for each column
        }
        internal void Aeqgj() { // standardizes all columns to be the length of the largest column
            int maxLength = 0;
            foreach (int key in Ae8qQz8q.Keys) {
                if (Ae8qQz8q[key].Length > maxLength) maxLength = Ae8qQz8q[key].Length;
            }
            foreach (int key in AeW3k0z.Keys) {
                if (AeW3k0z[key].Length > maxLength) maxLength = AeW3k0z[key].Length;
            }
            foreach (int key in AeQZgk.Keys) {
                if (AeQZgk[key].Length > maxLength) maxLength = AeQZgk[key].Length;
            }
            foreach (int key in Ae8qQz8q.Keys) {
                string[] values = Ae8qQz8q[key];
                if (values.Length != maxLength) {
                    int oldLength = values.Length;
                    string[] resized = new string[maxLength];
                    for (int k = 0; k < maxLength; k++) {
                        if (k < oldLength) resized[k] = values[k];
                    }
                    Ae8qQz8q[key] = resized;
                }
            }
            foreach (int key in AeW3k0z.Keys) {
                double?[] values = AeW3k0z[key];
                if (values.Length != maxLength) {
                    int oldLength = values.Length;
                    double?[] resized = new double?[maxLength];
                    for (int k = 0; k < maxLength; k++) {
                        if (k < oldLength) resized[k] = values[k];
                    }
                    AeW3k0z[key] = resized;
                }
            }
            foreach (int key in AeQZgk.Keys) {
                DateTime?[] values = AeQZgk[key];
                if (values.Length != maxLength) {
                    int oldLength = values.Length;
                    DateTime?[] resized = new DateTime?[maxLength];
                    for (int k = 0; k < maxLength; k++) {
                        if (k < oldLength) resized[k] = values[k];
                    }
                    AeQZgk[key] = resized;
                }
            }
            AeQxxj = maxLength;
        }
        public string[] AekJq(int column, List<int> rows) {
            string[] values;
            bool found = Ae8qQz8q.TryGetValue(column, out values);
            if (found) {
                List<string> list = new List<string>();
                foreach (int row in rows) {
                    if (row < AeQxxj) list.Add(values[row]);
                }
                return list.ToArray();
            } else {
                List<string> list = new List<string>();
                foreach (int row in rows) {
                    if (row < AeQxxj) list.Add(null);
                }
                return list.ToArray();
            }
        }
        private string[] TruncatedDateStrings(int column, string dateFormat, Aeqkwz.Aej2k7b truncation) { // for date truncating
            string[] result = new string[AeQxxj];
            if (Ae1gwb[column] == 3) {
                DateTime?[] a = AeQZgk[column];
                for (int i = 0; i < AeQxxj; i++) {
                    if (a[i] != null) {
                        DateTime d = (DateTime)a[i];
                        if (truncation == Aeqkwz.Aej2k7b.AeqV6jV) {
                            d = new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0);
                        } else if (truncation == Aeqkwz.Aej2k7b.AeQwZB) {
                            d = new DateTime(d.Year, d.Month, d.Day, d.Hour, 0, 0);
                        } else if (truncation == Aeqkwz.Aej2k7b.AeQgKQ) {
                            d = d.Date;
                        } else if (truncation == Aeqkwz.Aej2k7b.Ae2qWQ4j) { // week starting sunday
                            int offset = (int)d.DayOfWeek - 0;
                            if (offset < 0) offset += 7;
                            d = new DateTime(d.Year, d.Month, d.Day).AddDays(-1 * offset);
                        } else if (truncation == Aeqkwz.Aej2k7b.Ae5qXYX) { // week monday
                            int offset = (int)d.DayOfWeek - 1;
                            if (offset < 0) offset += 7;
                            d = new DateTime(d.Year, d.Month, d.Day).AddDays(-1 * offset);
                        } else if (truncation == Aeqkwz.Aej2k7b.Aeqby1k) {       // month
                            d = new DateTime(d.Year, d.Month, 1);
                        } else if (truncation == Aeqkwz.Aej2k7b.Aeq0xWZ) {       // quarter
                            if (d.Month >= 1 && d.Month <= 3) d = new DateTime(d.Year, 1, 1);
                            else if (d.Month >= 4 && d.Month <= 6) d = new DateTime(d.Year, 4, 1);
                            else if (d.Month >= 7 && d.Month <= 9) d = new DateTime(d.Year, 7, 1);
                            else if (d.Month >= 10 && d.Month <= 12) d = new DateTime(d.Year, 10, 1);
                        } else if (truncation == Aeqkwz.Aej2k7b.Ae6qwQy) {
                            d = new DateTime(d.Year, 1, 1);
                        }
                        result[i] = d.ToString(dateFormat);
                    }
                }
            }
            return result;
        }
        public int[] Ae1j8y3g(int column) { // return lengths of strings 
            int[] lengths;
            if (Ae1gwb[column] == 1) {
                string[] a = Ae8qQz8q[column];
                int count = a.Length;
                lengths = new int[count];
                for (int i = 0; i < count; i++) {
                    if (a[i] != null) lengths[i] = a[i].Length;
                    else lengths[i] = 0;
                }
            } else lengths = new int[AeQxxj];
            return lengths;
        }
        public int[] Ae1yz(int column, List<int> rows) {
            int[] lengths;
            if (Ae1gwb[column] == 1) {
                string[] values = Ae8qQz8q[column];
                int count = rows.Count;
                lengths = new int[count];
                for (int i = 0; i < rows.Count; i++) {
                    if (values[rows[i]] != null) lengths[i] = values[rows[i]].Length;
                    else lengths[i] = 0;
                }
            } else lengths = new int[rows.Count];
            return lengths;
        }
        public double?[] Ae8jwQ(int column, List<int> rows) {
            double?[] values;
            bool found = AeW3k0z.TryGetValue(column, out values);
            if (found) {    
                List<double?> list = new List<double?>();
                foreach (int row in rows) {
                    if (row < AeQxxj) list.Add(values[row]);
                }
                return list.ToArray();
            } else return new double?[rows.Count];
        }
        public double?[] Aejq2x(int column, List<int> rows) {
            double?[] values;
            if (Ae1gwb[column] == 1) {
                string[] strings = AekJq(column, rows);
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
            } else if (Ae1gwb[column] == 2) {
                values = Ae8jwQ(column, rows);
            } else if (Ae1gwb[column] == 3) {
                DateTime?[] dates = Aek6jZ(column, rows);
                int count = dates.Length;
                values = new double?[count];
                for (int i = 0; i < count; i++) {
                    DateTime? date = dates[i];
                    if (date != null) values[i] = ((DateTime)date).ToOADate();
                }
            } else values = new double?[rows.Count];
            return values;
        }
        public DateTime?[] Aek6jZ(int column, List<int> rows) {
            DateTime?[] values;
            bool found = AeQZgk.TryGetValue(column, out values);
            if (found) {                               
                List<DateTime?> list = new List<DateTime?>();
                foreach (int row in rows) {
                    if (row < AeQxxj) list.Add(values[row]);
                }
                return list.ToArray();
            } else return new DateTime?[rows.Count];
        }
        public void Ae8qJgv(int column, string header) {        // change displayed header 
            if (column < AeyB4k.Count && !String.IsNullOrEmpty(header))
                AeyB4k[column] = header;
        }
        public async Task<aeTable> AeKyV(List<int> groupColumns, bool ignoreCase, bool skipBlankSplits, int splitColumn, int valueColumn,
            Aeqkwz.AeY0yw aggregation, string dateFormat, Aeqkwz.Aej2k7b dateTruncation, DateTime? rangeStart, DateTime? rangeEnd, bool zeroForBlanks, 
            bool limitSize, CancellationTokenSource cts) {
            aeTable result = new aeTable(); // the new table

            int firstSplitColumn = groupColumns.Count;                   // first split column of new table is on this index
            int nextRow = 0;                                    // index for next row in new table
            Dictionary<string, int> rowByHash = new Dictionary<string, int>();           // key-value pairs for group_by columns
            Dictionary<string, int> columnBySplit = new Dictionary<string, int>();     // key-value pairs for split variable.  
            Dictionary<int, int> sourceRowByNewRow = new Dictionary<int, int>();            // key-value pairs for New table rows mapped to group_by columns
            Dictionary<int, string> splitHeaders = new Dictionary<int, string>();

            int?[] newRowOfCell = new int?[AeQxxj];                           // mapping of new table rows to return cells
            int?[] newColumnOfCell = new int?[AeQxxj];                           // mapping of new table columns to return cells

            Dictionary<Tuple<int, int>, List<int>> intersections = new Dictionary<Tuple<int, int>, List<int>>();     // return rows of every intersection

            string[] splitValues = null;
            if (dateTruncation != Aeqkwz.Aej2k7b.AeQwGB && rangeStart != null && rangeEnd != null) {   // add missing dates to split and column lists
                List<string> labels = DateLabelsInRange(dateFormat, dateTruncation, (DateTime)rangeStart, (DateTime)rangeEnd);
                int i = 0;
                foreach (string label in labels) {
                    columnBySplit.Add(ignoreCase ? label.ToLower() : label, firstSplitColumn + i);
                    splitHeaders.Add(firstSplitColumn + i, label);
                    i++;
                }
                splitValues = TruncatedDateStrings(splitColumn, dateFormat, dateTruncation);
            } else {
                splitValues = AeYgb(splitColumn, dateFormat);
            }

            int valueType = Ae1gwb[valueColumn];                                    // this is the Type of the value column
            if (aggregation == Aeqkwz.AeY0yw.Ae2q1w9z4x || aggregation == Aeqkwz.AeY0yw.Aew5yq ||
                aggregation == Aeqkwz.AeY0yw.Aeq9zQK) { valueType = 2; }
               

            int maxCells = 1000000000;
            if (valueType == 1) { maxCells = 400000000; }
            bool limitReached = false;

            int processedRows = 0;             // rows processed before the limit

            for (int row = 0; row < AeQxxj; row++) {             // for each row
                int newRow = 0;        // row index for returned rows
                StringBuilder hash;      // build a key of the values of the intersecting columns
                hash = new StringBuilder();
                foreach (int column in groupColumns) {  // groupColumns is just a list of column indices, either from split list or column one item list
                    if (Ae1gwb[column] == 1) {
                        string text = ignoreCase ? Ae8qQz8q[column][row]?.ToLower() : Ae8qQz8q[column][row];
                        hash.Append(text == null ? "~" : text.Length + ":" + text);
                    } else if (Ae1gwb[column] == 2) 
                        hash.Append(AeW3k0z[column][row]?.ToString("R") + ";");
                    else if (Ae1gwb[column] == 3) 
                        hash.Append(AeQZgk[column][row]?.Ticks + ";");
                    else hash.Append(";");
                }
                string hashCode = hash.ToString();
                if (rowByHash.TryGetValue(hashCode, out newRow) == false) {
                    if (limitReached) continue;              // no more new rows allowed
                    // create new row
                    newRow = nextRow;                      // index for new table's row
                    rowByHash.Add(hashCode, newRow);           // links the group key to the new table row
                    sourceRowByNewRow.Add(newRow, row);             // links the new table row to the old table row
                    nextRow++;
                }

                int newColumn = firstSplitColumn + columnBySplit.Count;     // next available column in new table
                string splitValue = (splitValues[row] ?? String.Empty).Trim();
                if (ignoreCase) splitValue = splitValue.ToLower();
                if (skipBlankSplits && String.IsNullOrEmpty(splitValue)) {
                    continue;           // do not add columns for null or empty splitters
                }
                if (columnBySplit.TryGetValue(splitValue, out newColumn) == false) {
                    if (limitReached) continue;              // no more new cols allowed
                    newColumn = firstSplitColumn + columnBySplit.Count;     // next available column in new table
                    columnBySplit.Add(splitValue, newColumn);          // links the column header value to the table column
                }
                splitHeaders.TryAdd(newColumn, splitValue);      // used to add the new column headers later
                newRowOfCell[row] = newRow;                   // new table row index associated with the return cell
                newColumnOfCell[row] = newColumn;               // new table column index associated with the return cell

                // set up for individual aggregation
                Tuple<int, int> key = Tuple.Create(newRow, newColumn);    // intersection of returned row and column
                if (intersections.TryGetValue(key, out List<int> sourceRows)) {
                    sourceRows.Add(row);
                } else {
                    var list = new List<int>();
                    list.Add(row);
                    intersections.Add(key, list);              // row intersection and list of return rows
                }
                if (cts.IsCancellationRequested) return aeCore.AeErrorTable(aeCore.AeStrings[0]);      // ABORT!

                if (limitSize && (columnBySplit.Count * sourceRowByNewRow.Count) > maxCells) {        // Up to max values
                    limitReached = true;
                    break;
                }                
                processedRows++;
            } // end for each for loop
            aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[345] + columnBySplit.Count.ToString());
            aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[346] + sourceRowByNewRow.Count.ToString());
            if (limitReached) {
                aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[347] + processedRows.ToString() + "/" + AeQxxj.ToString());
            }

            int newRowCount = sourceRowByNewRow.Count;     // number of rows in the new table

            foreach (int c in groupColumns) {     // columns from old table, some may exist in new table
                if (Ae1gwb[c] == 1) {
                    string[] values = new string[newRowCount];
                    foreach (int newRow in sourceRowByNewRow.Keys) {    // fill by row
                        values[newRow] = Ae8qQz8q[c][sourceRowByNewRow[newRow]];
                    }
                    result.addColumn(values, AeyB4k[c]);
                } else if (Ae1gwb[c] == 2) {
                    double?[] values = new double?[newRowCount];
                    foreach (int newRow in sourceRowByNewRow.Keys) {    // fill by row
                        values[newRow] = AeW3k0z[c][sourceRowByNewRow[newRow]];
                    }
                    result.addColumn(values, AeyB4k[c]);
                } else if (Ae1gwb[c] == 3) {
                    DateTime?[] values = new DateTime?[newRowCount];
                    foreach (int newRow in sourceRowByNewRow.Keys) {
                        values[newRow] = AeQZgk[c][sourceRowByNewRow[newRow]];
                    }
                    result.addColumn(values, AeyB4k[c]);
                } else result.AegQ3w(AeyB4k[c]);
            }

            if (cts.IsCancellationRequested) {
                await Task.Yield();
                return aeCore.AeErrorTable(aeCore.AeStrings[0]);      // ABORT!
            }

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
                    result.AegQ3w(splitHeaders[c]);
                }
            }

            if (valueType == 1) {  // if first value item is of the same type, then use it as is
                if (aggregation == Aeqkwz.AeY0yw.Aew2yj) {
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        foreach (int r in sourceRows) {
                            string vs = Ae8qQz8q[valueColumn][r];
                            if (!String.IsNullOrEmpty(vs)) {
                                result.Ae8qQz8q[newColumn][newRow] = vs;
                                break;                                              // the first non-blank one sets the value
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                } else if (aggregation == Aeqkwz.AeY0yw.AegkK) {
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        foreach (int r in sourceRows) {
                            string vs = Ae8qQz8q[valueColumn][r];
                            if (!String.IsNullOrEmpty(vs)) {
                                result.Ae8qQz8q[newColumn][newRow] = vs;
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                } else if (aggregation == Aeqkwz.AeY0yw.AeqVjj) {
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];               // rows in original table to locate value
                        int length = 0;
                        foreach (int r in sourceRows) {
                            string vs = Ae8qQz8q[valueColumn][r];
                            if (vs != null && vs.Length > length) {
                                result.Ae8qQz8q[newColumn][newRow] = vs;
                                length = vs.Length;                              // the longest value will win
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                } else if (aggregation == Aeqkwz.AeY0yw.Ae5qxWq) {
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        int length = Int32.MaxValue;
                        foreach (int r in sourceRows) {
                            string vs = Ae8qQz8q[valueColumn][r];
                            if (vs != null && vs.Length < length) {
                                result.Ae8qQz8q[newColumn][newRow] = vs;
                                length = vs.Length;                              // the shortest value will win
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                } else if (aggregation == Aeqkwz.AeY0yw.AejzwK) {
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        List<string> unique = new List<string>();
                        foreach (int r in sourceRows) {
                            string vs = Ae8qQz8q[valueColumn][r];
                            if (!String.IsNullOrEmpty(vs) && !unique.Contains(vs)) {
                                unique.Add(vs);                              // collect unique values for intersection
                            }
                        }
                        result.Ae8qQz8q[newColumn][newRow] = String.Join(',', unique);
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                }

            } else if (valueType == 2) { // numeric value


                if (Ae1gwb[valueColumn] == 2) {      // if a numeric value, then we need to aggregate spliters by the requested values criteria
                    if (aggregation == Aeqkwz.AeY0yw.AeQwzV) {        // first
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            foreach (int r in sourceRows) {
                                double? number = AeW3k0z[valueColumn][r];
                                if (number != null) {
                                    result.AeW3k0z[newColumn][newRow] = number;
                                    break;                                              // the first non-blank one sets the value
                                }
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.Aeq8g2k5j) {      // last
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            foreach (int r in sourceRows) {
                                double? number = AeW3k0z[valueColumn][r];
                                if (number != null) {
                                    result.AeW3k0z[newColumn][newRow] = number;
                                }
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.Ae0gk2j) {      // first nonzero
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            foreach (int r in sourceRows) {
                                double? number = AeW3k0z[valueColumn][r];
                                if (number != null && number != 0) {
                                    result.AeW3k0z[newColumn][newRow] = number;
                                    break;                                              // the first nonzero one sets the value
                                }
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.AeQzqW) {      // last nonzero
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            foreach (int r in sourceRows) {
                                double? number = AeW3k0z[valueColumn][r];
                                if (number != null && number != 0) {
                                    result.AeW3k0z[newColumn][newRow] = number;
                                }
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.Ae9jzg2q) {      // sum
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double sum = 0;
                            foreach (int r in sourceRows) {
                                double? number = AeW3k0z[valueColumn][r];
                                if (number != null && number != 0) {
                                    sum += (double)number;
                                }
                            }
                            result.AeW3k0z[newColumn][newRow] = sum;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.Aeq0v3q8g) {      // average
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double sum = 0;
                            double count = 0;
                            foreach (int r in sourceRows) {
                                double? number = AeW3k0z[valueColumn][r];
                                if (number != null) {
                                    sum += (double)number;
                                    count++;
                                }
                            }
                            if (count > 0) result.AeW3k0z[newColumn][newRow] = sum / count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.Aeq8b0y4x) {      // median
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            List<double> numbers = new List<double>();
                            foreach (int r in sourceRows) {
                                double? number = AeW3k0z[valueColumn][r];
                                if (number != null) {
                                    numbers.Add((double)number);
                                }
                            }
                            numbers.Sort();
                            if (numbers.Count > 1) {
                                if (numbers.Count % 2 == 0) {
                                    int index = (numbers.Count / 2) - 1;
                                    result.AeW3k0z[newColumn][newRow] = (numbers[index] + numbers[index + 1]) / 2;
                                } else {
                                    int index = numbers.Count / 2;
                                    result.AeW3k0z[newColumn][newRow] = numbers[index];
                                }
                            } else if (numbers.Count > 0) {
                                result.AeW3k0z[newColumn][newRow] = numbers[0];
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.AeJzwW) {      // Q1
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            List<double> numbers = new List<double>();
                            foreach (int r in sourceRows) {
                                double? number = AeW3k0z[valueColumn][r];
                                if (number != null) {
                                    numbers.Add((double)number);
                                }
                            }
                            numbers.Sort();
                            if (numbers.Count > 2) {
                                int index = ((numbers.Count + 2) / 4) - 1;
                                double step = numbers[index + 1] - numbers[index];
                                double fraction = Convert.ToDouble((numbers.Count + 2) % 4) / 4;
                                result.AeW3k0z[newColumn][newRow] = numbers[index] + fraction * step;
                            } else if (numbers.Count > 0) {
                                result.AeW3k0z[newColumn][newRow] = numbers[0];
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.AeJzWg) {      // Q3
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            List<double> numbers = new List<double>();
                            foreach (int r in sourceRows) {
                                double? number = AeW3k0z[valueColumn][r];
                                if (number != null) {
                                    numbers.Add((double)number);
                                }
                            }
                            numbers.Sort();
                            if (numbers.Count > 2) {
                                int index = ((3 * numbers.Count + 2) / 4) - 1;
                                double step = numbers[index + 1] - numbers[index];
                                double fraction = Convert.ToDouble((3 * numbers.Count + 2) % 4) / 4;
                                result.AeW3k0z[newColumn][newRow] = numbers[index] + fraction * step;
                            } else if (numbers.Count > 1) {
                                result.AeW3k0z[newColumn][newRow] = numbers[1];
                            } else if (numbers.Count > 0) {
                                result.AeW3k0z[newColumn][newRow] = numbers[0];
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.AeqVJK) {      // min
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double extreme = Double.MaxValue;
                            foreach (int r in sourceRows) {
                                double? number = AeW3k0z[valueColumn][r];
                                if (number != null && number < extreme) {
                                    result.AeW3k0z[newColumn][newRow] = number;
                                    extreme = (double)number;
                                }
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.Ae3qv0j0x) {      // max
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double extreme = Double.MinValue;
                            foreach (int r in sourceRows) {
                                double? number = AeW3k0z[valueColumn][r];
                                if (number != null && number > extreme) {
                                    result.AeW3k0z[newColumn][newRow] = number;
                                    extreme = (double)number;
                                }
                            }
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.Ae2q1w9z4x) {      // count
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double count = 0;
                            foreach (int r in sourceRows) {
                                double? number = AeW3k0z[valueColumn][r];
                                if (number != null) {
                                    count++;
                                }
                            }
                            result.AeW3k0z[newColumn][newRow] = count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.Aew5yq) {      // count rows
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double count = sourceRows.Count;
                            result.AeW3k0z[newColumn][newRow] = count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.Aeq9zQK) {      // unique nonblank
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            List<double> unique = new List<double>();
                            foreach (int r in sourceRows) {
                                double? number = AeW3k0z[valueColumn][r];
                                if (number != null && !unique.Contains((double)number)) {
                                    unique.Add((double)number);
                                }
                            }
                            result.AeW3k0z[newColumn][newRow] = (double)unique.Count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    }
                } else if (Ae1gwb[valueColumn] == 1) {      // if a string value item and numeric aggregator, then we need to aggregate spliters by the requested values criteria
                    if (aggregation == Aeqkwz.AeY0yw.Ae2q1w9z4x) {      // count
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double count = 0;
                            foreach (int r in sourceRows) {
                                string vs = Ae8qQz8q[valueColumn][r];
                                if (!String.IsNullOrEmpty(vs)) {
                                    count++;
                                }
                            }
                            result.AeW3k0z[newColumn][newRow] = count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.Aew5yq) {      // count rows
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double count = sourceRows.Count;
                            result.AeW3k0z[newColumn][newRow] = count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.Aeq9zQK) {      // unique nonblank
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            List<string> unique = new List<string>();
                            foreach (int r in sourceRows) {
                                string vs = Ae8qQz8q[valueColumn][r];
                                if (!String.IsNullOrEmpty(vs) && !unique.Contains(vs)) {
                                    unique.Add(vs);
                                }
                            }
                            result.AeW3k0z[newColumn][newRow] = (double)unique.Count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    }
                } else if (Ae1gwb[valueColumn] == 3) {      // if a DateTime value item and numeric aggregator, then we need to aggregate spliters by the requested values criteria
                    if (aggregation == Aeqkwz.AeY0yw.Ae2q1w9z4x) {      // count
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double count = 0;
                            foreach (int r in sourceRows) {
                                DateTime? dt = AeQZgk[valueColumn][r];
                                if (dt != null) {
                                    count++;
                                }
                            }
                            result.AeW3k0z[newColumn][newRow] = count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.Aew5yq) {      // count rows
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            double count = sourceRows.Count;
                            result.AeW3k0z[newColumn][newRow] = count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    } else if (aggregation == Aeqkwz.AeY0yw.Aeq9zQK) {      // unique nonblank
                        foreach (var key in intersections.Keys) {              // find all rows that intersect
                            int newRow = key.Item1;                      // new table row of value
                            int newColumn = key.Item2;                      // new table column for value
                            List<int> sourceRows = intersections[key];             // rows in original table to locate value
                            List<DateTime> unique = new List<DateTime>();
                            foreach (int r in sourceRows) {
                                DateTime? dt = AeQZgk[valueColumn][r];
                                if (dt != null && !unique.Contains((DateTime)dt)) {
                                    unique.Add((DateTime)dt);
                                }
                            }
                            result.AeW3k0z[newColumn][newRow] = (double)unique.Count;
                            if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                        }
                    }
                }
            } else if (valueType == 3) { // date value

                if (aggregation == Aeqkwz.AeY0yw.Aew2yj) {        // first
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        foreach (int r in sourceRows) {
                            DateTime? dt = AeQZgk[valueColumn][r];
                            if (dt != null) {
                                result.AeQZgk[newColumn][newRow] = dt;
                                break;                                              // the first non-blank one sets the value
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                } else if (aggregation == Aeqkwz.AeY0yw.AegkK) {      // last
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        foreach (int r in sourceRows) {
                            DateTime? dt = AeQZgk[valueColumn][r];
                            if (dt != null) {
                                result.AeQZgk[newColumn][newRow] = dt;
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                } else if (aggregation == Aeqkwz.AeY0yw.Ae5qX8y2q) {      // min
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        DateTime extreme = DateTime.MaxValue;
                        foreach (int r in sourceRows) {
                            DateTime? dt = AeQZgk[valueColumn][r];
                            if (dt != null && dt < extreme) {
                                result.AeQZgk[newColumn][newRow] = dt;
                                extreme = (DateTime)dt;
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                } else if (aggregation == Aeqkwz.AeY0yw.Aeq8bYj) {      // max
                    foreach (var key in intersections.Keys) {              // find all rows that intersect
                        int newRow = key.Item1;                      // new table row of value
                        int newColumn = key.Item2;                      // new table column for value
                        List<int> sourceRows = intersections[key];             // rows in original table to locate value
                        DateTime extreme = DateTime.MinValue;
                        foreach (int r in sourceRows) {
                            DateTime? dt = AeQZgk[valueColumn][r];
                            if (dt != null && dt > extreme) {
                                result.AeQZgk[newColumn][newRow] = dt;
                                extreme = (DateTime)dt;
                            }
                        }
                        if (cts.IsCancellationRequested) { return aeCore.AeErrorTable(aeCore.AeStrings[0]); }      // ABORT!
                    }
                }
            }
                

            if (zeroForBlanks) {   // replace nulls in last table
                for (int i = firstSplitColumn; i < result.AeyB4k.Count; i++) {
                    if (result.Ae1gwb[i] == 2) {
                        double?[] values = result.AeW3k0z[i];
                        for (int r = 0; r < result.AeQxxj; r++) {
                            if (values[r] == null) values[r] = 0d;
                        }
                    }
                }
            }

            return result;        // return new aeTable
        }

        private static List<string> DateLabelsInRange(string dateFormat, Aeqkwz.Aej2k7b truncation, DateTime rangeStart, DateTime rangeEnd) {   // for pivot tables with dates of types other than occured
            List<string> labels = new List<string>();
            if (rangeStart == DateTime.MaxValue || rangeEnd == DateTime.MinValue) return labels;  // empty range selected
            DateTime current = rangeStart;      // range min

            int guard = 0;         // safety counter
            if (truncation == Aeqkwz.Aej2k7b.AeqV6jV) {
                current = new DateTime(current.Year, current.Month, current.Day, current.Hour, current.Minute, 0);
                while (current <= rangeEnd && guard<64000) {     
                    string label = current.ToString(dateFormat);
                    if (!labels.Contains(label))
                        labels.Add(label);
                    current = current.AddMinutes(1);
                    guard++;
                }
            } else if (truncation == Aeqkwz.Aej2k7b.AeQwZB) {
                current = new DateTime(current.Year, current.Month, current.Day, current.Hour, 0, 0);
                while (current <= rangeEnd && guard < 64000) {
                    string label = current.ToString(dateFormat);
                    if (!labels.Contains(label))
                        labels.Add(label);
                    current = current.AddHours(1);
                    guard++;
                }
            } else if (truncation == Aeqkwz.Aej2k7b.AeQgKQ) {
                current = current.Date;
                while (current <= rangeEnd && guard < 64000) {
                    string label = current.ToString(dateFormat);
                    if (!labels.Contains(label))
                        labels.Add(label);
                    current = current.AddDays(1);
                    guard++;
                }
            } else if (truncation == Aeqkwz.Aej2k7b.Ae2qWQ4j) {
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
            } else if (truncation == Aeqkwz.Aej2k7b.Ae5qXYX) {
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
            } else if (truncation == Aeqkwz.Aej2k7b.Aeqby1k) {
                current = new DateTime(current.Year, current.Month, 1);
                while (current <= rangeEnd && guard < 64000) {     
                    string label = current.ToString(dateFormat);
                    if (!labels.Contains(label))
                        labels.Add(label);
                    current = current.AddMonths(1);
                    guard++;
                }
            } else if (truncation == Aeqkwz.Aej2k7b.Aeq0xWZ) {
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
            } else if (truncation == Aeqkwz.Aej2k7b.Ae6qwQy) {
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
        public void AeQZj9g(int column, out DateTime earliest, out DateTime latest) {
            earliest = DateTime.MaxValue;
            latest = DateTime.MinValue;
            if (column < 0 || column >= AeyB4k.Count || Ae1gwb[column] != 3) return;
            foreach (DateTime? date in AeQZgk[column]) {
                if (date != null && date > latest) latest = (DateTime)date;
                if (date != null && date < earliest) earliest = (DateTime)date;
            }
        }
        public aeTable Ae2j8k3w(bool skipBlankRows, bool skipEmptyColumns) {   // skipBlankRows removes blank rows, skipEmptyColumns removes columns without values
            aeTable result = new aeTable();
            List<int> keptRows = new List<int>();
            for (int row = 0; row < AeQxxj; row++) {
                bool keep = true;
                if (skipBlankRows) {
                    keep = false;
                    foreach (int key in Ae8qQz8q.Keys) {
                        if (Ae8qQz8q[key][row] != null) {
                            keep = true;
                            break;
                        }
                    }
                    if (keep == false) {
                        foreach (int key in AeW3k0z.Keys) {
                            if (AeW3k0z[key][row] != null) {
                                keep = true;
                                break;
                            }
                        }
                    }
                    if (keep == false) {
                        foreach (int key in AeQZgk.Keys) {
                            if (AeQZgk[key][row] != null) {
                                keep = true;
                                break;
                            }
                        }
                    }                                    
                }
                if (keep) keptRows.Add(row);
            }

            int keptCount = keptRows.Count;
            for (int c = 0; c < AeyB4k.Count; c++) {
                int type = Ae1gwb[c];
                if (type == 1) {
                    bool keep = false;
                    if (skipEmptyColumns) {
                        foreach (int r in keptRows) {
                            if (!String.IsNullOrEmpty(Ae8qQz8q[c][r])) {
                                keep = true;
                                break;
                            }
                        }
                    } else keep = true;
                    if (keep){             
                        string[] values = new string[keptCount];
                        int r1 = 0;
                        foreach (int r in keptRows) {
                            values[r1] = Ae8qQz8q[c][r];
                            r1++;
                        }
                        result.addColumn(values, AeyB4k[c]);
                    }
                } else if (type == 2) {                   
                    bool keep = false;
                    if (skipEmptyColumns) {
                        foreach (int r in keptRows) {
                            if (AeW3k0z[c][r] != null) {
                                keep = true;
                                break;
                            }
                        }
                    } else keep = true;
                    if (keep) {                        
                        double?[] values = new double?[keptCount];
                        int r1 = 0;
                        foreach (int r in keptRows) {
                            values[r1] = AeW3k0z[c][r];
                            r1++;
                        }
                        result.addColumn(values, AeyB4k[c]);
                    }
                } else if (type == 3) {                   
                    bool keep = false;
                    if (skipEmptyColumns) {
                        foreach (int r in keptRows) {
                            if (AeQZgk[c][r] != null) {
                                keep = true;
                                break;
                            }
                        }
                    } else keep = true;
                    if (keep) {                        
                        DateTime?[] values = new DateTime?[keptCount];
                        int r1 = 0;
                        foreach (int r in keptRows) {
                            values[r1] = AeQZgk[c][r];
                            r1++;
                        }
                        result.addColumn(values, AeyB4k[c]);
                    }
                } else result.AegQ3w(AeyB4k[c]);
            }
            return result;        // return new aeTable
       
        }
        public async Task<aeTable> AekqB(bool keepMatches, bool skipBlankRows, bool skipEmptyColumns, List<string> filters, 
            CancellationTokenSource cts) { // conditionally build a new aeTable and return it, keepMatches false keeps the rows that do not match

            // create the new table
            aeTable result = new aeTable(); // the new table
            List<int> keptRows = new List<int>();             // rows of the source table for the return rows

            int filterCount = filters.Count;                // number of Restrictions
            int[] filterColumn = new int[filterCount];        // index of the column of the Restriction
            int[] filterType = new int[filterCount];         // type of the column of the Restriction
            Aeqkwz.AeyJ5z[] fs = new Aeqkwz.AeyJ5z[filterCount];  // selector on string relative restriction
            string[] vs = new string[filterCount];             // comparator value for string restriction
            Aeqkwz.AeyQ1g[] fn = new Aeqkwz.AeyQ1g[filterCount];  // selector on numeric relative restriction
            double?[] vn = new double?[filterCount];             // comparator value for double restriction
            Aeqkwz.AewYy[] fd = new Aeqkwz.AewYy[filterCount];         // selector on DateTime relative restriction
            DateTime?[] vd = new DateTime?[filterCount];             // comparator value for DateTime restriction

            List<int> AND = new List<int>();
            List<List<int>> OR = new List<List<int>>();
            for (int i = 0; i < filterCount; i++) {  // run each restriction row
                string exp = filters[i] ?? String.Empty;
                string expression = exp;
                if (expression != null && expression.EndsWith(Char.ToString(' ') + Char.ToString((char)9830)))
                    expression += " ";     // fix trimmed trailing spaces
                bool startsGroup = false;
                if (expression.StartsWith(aeCore.AeStrings[348])) {
                    expression = expression.Substring(4);
                    startsGroup = false;
                } else if (expression.StartsWith(aeCore.AeStrings[349])) {
                    expression = expression.Substring(3);
                    startsGroup = true;
                }
                if (i == 0) startsGroup = false;  //no OR for 1st expression

                bool byLetter = false;
                if (expression.Contains(aeCore.AeStrings[131])) byLetter = true;
                string[] parts = expression.Split(new string[] { aeCore.AeContinuation }, StringSplitOptions.None);
                if (parts.GetLength(0) > 1) {
                    string columnName = parts[0];        // column name
                    int column = -1;
                    if (byLetter) {
                        column = aeCore.AeColumnToIndex(columnName);
                    } else {
                        for (int c = 0; c < AeyB4k.Count; c++) {    // find column name in headers
                            if (Aeq7jvB(c).Equals(columnName, StringComparison.OrdinalIgnoreCase)) {
                                column = c;
                                break;
                            }
                        }
                    }
                    if (column == -1) {
                        result.Ae9qg8kG = aeCore.AeStrings[350] + columnName;
                        return result;
                    }
                    int type = Aeg7v3q(column);
                    filterColumn[i] = column;
                    filterType[i] = type;
                    if (type == 1) {
                        string tok = parts[1];
                        if (expression.Contains(aeCore.AeStrings[132])) tok += aeCore.AeStrings[351];
                        fs[i] = Aeqkwz.AevJx(tok);
                        if (parts.GetLength(0) > 2) vs[i] = parts[2];
                    } else if (type == 2) {
                        string tok = parts[1];
                        fn[i] = Aeqkwz.AeVJj(tok);
                        if (parts.GetLength(0) > 2) {
                            bool ok = Double.TryParse(parts[2], out double n);
                            if (ok) vn[i] = n;
                        }
                    } else if (type == 3) {
                        string tok = parts[1];
                        fd[i] = Aeqkwz.Ae7bV6j(tok);
                        if (parts.GetLength(0) > 2) {
                            bool ok = DateTime.TryParse(parts[2], out DateTime d);
                            if (ok) vd[i] = d;
                        }
                    }
                    // add to OR / AND list
                    if (startsGroup) {
                        OR.Add(AND);
                        AND = new List<int>();
                    }
                    AND.Add(i);
                }
            }
            if (AND.Count > 0) OR.Add(AND);

            for (int r = 0; r < AeQxxj; r++) {                // running the restrictions. r is the row being checked
                bool matched = false;          // assume false at first
                if (OR.Count > 0) {
                    foreach (List<int> group in OR) {
                        if (matched == true) {
                            break;      // or is satisfied
                        }
                        // AND section - assume true until falsified. 
                        foreach (int i in group) {
                            bool ok = false;
                            if (filterType[i] == 1) {
                                string value = Ae8qQz8q[filterColumn[i]][r];      // value to test
                                string comparand = vs[i];                       // comparator value
                                Aeqkwz.AeyJ5z op = fs[i];           // enum comparator type
                                if (String.IsNullOrEmpty(value)) {
                                    if (op == Aeqkwz.AeyJ5z.Ae0qbyZ || op == Aeqkwz.AeyJ5z.AeQz7qb) {
                                        if (String.IsNullOrEmpty(comparand)) {
                                            ok = true;                                                  // null = null or empty
                                        }
                                    } else if (op == Aeqkwz.AeyJ5z.AeQxyJ || op == Aeqkwz.AeyJ5z.Aewy9x) {
                                        ok = true;
                                    } else if (op == Aeqkwz.AeyJ5z.Aevqv || op == Aeqkwz.AeyJ5z.AeJ3yV) {
                                        ok = true;
                                    }
                                } else if (op == Aeqkwz.AeyJ5z.AeGKY || op == Aeqkwz.AeyJ5z.AeVW7y) {
                                    ok = true;
                                } else if (op == Aeqkwz.AeyJ5z.AeYwW || op == Aeqkwz.AeyJ5z.Ae1k8bg) {
                                    if (aeCore.AeIsNumber(value)) ok = true;
                                } else if (op == Aeqkwz.AeyJ5z.Aevqv || op == Aeqkwz.AeyJ5z.AeJ3yV) {
                                    if (!aeCore.AeIsNumber(value)) ok = true;
                                } else if (!String.IsNullOrEmpty(comparand)) // beyond this point , don't care about null            
                                  {
                                    switch (op) {
                                        case Aeqkwz.AeyJ5z.Ae6bKv:          // starts with
                                            if (value.StartsWith(comparand, StringComparison.Ordinal)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.AeQZq5x:         // starts with, ignore case
                                            if (value.StartsWith(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.Ae7w0yz:          // contains
                                            if (value.Contains(comparand)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.AeqxYz:         // contains, ignore case
                                            if (value.Contains(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.Ae2ywY:          // ends with
                                            if (value.EndsWith(comparand, StringComparison.Ordinal)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.Ae3qjxv:         // ends with, ignore case
                                            if (value.EndsWith(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.AeQz7qb:          // equal, case sensitive
                                            if (value.Equals(comparand, StringComparison.Ordinal)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.Ae0qbyZ:          // equal, ignore case
                                            if (value.Equals(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.AeKq0k:
                                            if (!value.StartsWith(comparand, StringComparison.Ordinal)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.AeYQ9v:
                                            if (!value.StartsWith(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.Ae8vwb:
                                            if (!value.Contains(comparand)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.AeGkb:
                                            if (!value.Contains(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.AeV6qK:
                                            if (!value.EndsWith(comparand, StringComparison.Ordinal)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.Aewy5v:
                                            if (!value.EndsWith(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.Aey2qB:         // not equal case sensitive
                                            if (!value.Equals(comparand, StringComparison.Ordinal)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.AeQQ7jW:         // not equal case insensitive
                                            if (!value.Equals(comparand, StringComparison.OrdinalIgnoreCase)) ok = true;
                                            break;
                                        case Aeqkwz.AeyJ5z.Ae4wyk:         // regex matching
                                        case Aeqkwz.AeyJ5z.Ae6vQx:
                                            try { if (Regex.Match(value, comparand, op == Aeqkwz.AeyJ5z.Ae4wyk ? RegexOptions.IgnoreCase : RegexOptions.None).Success) ok = true; }
                                            catch (Exception e) { return aeCore.AeErrorTable(aeCore.AeStrings[352] + aeCore.AeContinuation + e?.Message); }
                                            break;
                                        case Aeqkwz.AeyJ5z.Ae2vWW:         // does not match
                                        case Aeqkwz.AeyJ5z.Ae3xQ3g:
                                            try { if (!Regex.Match(value, comparand, op == Aeqkwz.AeyJ5z.Ae2vWW ? RegexOptions.IgnoreCase : RegexOptions.None).Success) ok = true; }
                                            catch (Exception e) { return aeCore.AeErrorTable(aeCore.AeStrings[352] + aeCore.AeContinuation + e?.Message); }
                                            break;
                                    }
                                }
                            } else if (filterType[i] == 2) {
                                double? value = AeW3k0z[filterColumn[i]][r];      // value to test
                                double? comparand = vn[i];                       // comparator value
                                Aeqkwz.AeyQ1g op = fn[i];           // enum comparator type
                                if (value != null && comparand != null) {
                                    switch (op) {
                                        case Aeqkwz.AeyQ1g.Ae0qbyZ:          // =
                                            if (value == comparand) ok = true;
                                            break;
                                        case Aeqkwz.AeyQ1g.AeQQ7jW:          // not equal
                                            if (value != comparand) ok = true;
                                            break;
                                        case Aeqkwz.AeyQ1g.Ae1g1k9x:          // >
                                            if (value > comparand) ok = true;
                                            break;
                                        case Aeqkwz.AeyQ1g.Aexq5w:         // >=
                                            if (value >= comparand) ok = true;
                                            break;
                                        case Aeqkwz.AeyQ1g.Ae6qJXw:          // <
                                            if (value < comparand) ok = true;
                                            break;
                                        case Aeqkwz.AeyQ1g.AeKYz:         // <=
                                            if (value <= comparand) ok = true;
                                            break;
                                    }
                                }
                            } else if (filterType[i] == 3) {
                                DateTime? value = AeQZgk[filterColumn[i]][r];      // value to test
                                DateTime? comparand = vd[i];                       // comparator value
                                Aeqkwz.AewYy op = fd[i];           // enum comparator type
                                if (value != null && comparand != null) {
                                    switch (op) {
                                        case Aeqkwz.AewYy.Ae0qbyZ:          // =
                                            if (value == comparand) ok = true;
                                            break;
                                        case Aeqkwz.AewYy.AeQQ7jW:          // not equal
                                            if (value != comparand) ok = true;
                                            break;
                                        case Aeqkwz.AewYy.AeY5qk:          // >=
                                            if (value >= comparand) ok = true;
                                            break;
                                        case Aeqkwz.AewYy.Aebkk:         // <=
                                            if (value <= comparand) ok = true;
                                            break;
                                        case Aeqkwz.AewYy.AeqWzj:          // >
                                            if (value > comparand) ok = true;
                                            break;
                                        case Aeqkwz.AewYy.Aeq1bbW:         // <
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
                    keepMatches = true;
                    matched = true;
                }
                if (keepMatches & matched || !(keepMatches || matched)) {      // matching rows, or the non-matching ones when not keeping matches
                    bool keep = true;
                    if (skipBlankRows) {
                        keep = false;
                        foreach (int key in Ae8qQz8q.Keys) {
                            if (Ae8qQz8q[key][r] != null) {
                                keep = true;
                                break;
                            }
                        }
                        if (keep == false) {
                            foreach (int key in AeW3k0z.Keys) {
                                if (AeW3k0z[key][r] != null) {
                                    keep = true;
                                    break;
                                }
                            }
                        }
                        if (keep == false) {
                            foreach (int key in AeQZgk.Keys) {
                                if (AeQZgk[key][r] != null) {
                                    keep = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (keep) keptRows.Add(r);
                }

                if (cts.IsCancellationRequested) {
                    await Task.Yield();
                    return aeCore.AeErrorTable(aeCore.AeStrings[0]);      // ABORT!
                }
            }

            // copy the AND/OR filtered rows into aeTable
            int keptCount = keptRows.Count;
            for (int c = 0; c < AeyB4k.Count; c++) {
                int type = Ae1gwb[c];
                if (type == 1) {
                    bool keep = false;
                    if (skipEmptyColumns) {
                        foreach (int r in keptRows) {
                            if (!String.IsNullOrEmpty(Ae8qQz8q[c][r])) {
                                keep = true;
                                break;
                            }
                        }
                    } else keep = true;
                    if (keep) {
                        string[] values = new string[keptCount];
                        int r1 = 0;
                        foreach (int r in keptRows) {
                            values[r1] = Ae8qQz8q[c][r];
                            r1++;
                        }
                        result.addColumn(values, AeyB4k[c]);
                    }
                } else if (type == 2) {
                    bool keep = false;
                    if (skipEmptyColumns) {
                        foreach (int r in keptRows) {
                            if (AeW3k0z[c][r] != null) {
                                keep = true;
                                break;
                            }
                        }
                    } else keep = true;
                    if (keep) {
                        double?[] values = new double?[keptCount];
                        int r1 = 0;
                        foreach (int r in keptRows) {
                            values[r1] = AeW3k0z[c][r];
                            r1++;
                        }
                        result.addColumn(values, AeyB4k[c]);
                    }
                } else if (type == 3) {
                    bool keep = false;
                    if (skipEmptyColumns) {
                        foreach (int r in keptRows) {
                            if (AeQZgk[c][r] != null) {
                                keep = true;
                                break;
                            }
                        }
                    } else keep = true;
                    if (keep) {
                        DateTime?[] values = new DateTime?[keptCount];
                        int r1 = 0;
                        foreach (int r in keptRows) {
                            values[r1] = AeQZgk[c][r];
                            r1++;
                        }
                        result.addColumn(values, AeyB4k[c]);
                    }
                } else if (!skipEmptyColumns) result.AegQ3w(AeyB4k[c]);
                if (cts.IsCancellationRequested) {
                    return aeCore.AeErrorTable(aeCore.AeStrings[0]);      // ABORT!
                }
            }
            return result;        // return new aeTable
        }
        public async Task<string> Ae3kgk(string path, string separator, bool omitHeaders, bool transpose, // file path, separator, omit headers, one line per column
            string dateFormat, CancellationTokenSource cts) {     // date format
            int lineCount = 0;
            try {
                using StreamWriter sw = new StreamWriter(path);
                if (transpose) {
                    int rowCount = AeQxxj;
                    for (int col = 0; col < AeyB4k.Count; col++) {
                        bool needSeparator = false;
                        if (!omitHeaders) {       // if OmitHeaders then do not write headers
                            string value = Aeq7jvB(col);
                            if (!String.IsNullOrEmpty(value)) {
                                if (value.IndexOf('"') + value.IndexOf(separator) > -2)
                                    sw.Write("\"" + value.Replace(Char.ToString('"'), Char.ToString('"') + Char.ToString('"')) + "\"");
                                else sw.Write(value);
                            }
                            needSeparator = true;
                        }
                        for (int row = 0; row < rowCount; row++) {
                            if (needSeparator) sw.Write(separator);
                            else needSeparator = true;
                            int type = Ae1gwb[col];
                            if (type == 1) {
                                string value = Ae8qQz8q[col][row];
                                if (!String.IsNullOrEmpty(value)) {
                                    if (value.IndexOf('"') + value.IndexOf(separator) > -2)
                                        sw.Write("\"" + value.Replace(Char.ToString('"'), Char.ToString('"') + Char.ToString('"')) + "\"");
                                    else sw.Write(value);
                                }            // test if text contains the delimiter
                            } else if (type == 2) {
                                double? value = AeW3k0z[col][row];
                                if (value != null) {
                                    sw.Write(((double)value).ToString(CultureInfo.InvariantCulture));
                                }
                            } else if (type == 3) {
                                DateTime? dt = AeQZgk[col][row];
                                if (dt != null) {
                                    string value = ((DateTime)dt).ToString(dateFormat); // DateFormat
                                    if (value.IndexOf('"') + value.IndexOf(separator) > -2)
                                        sw.Write("\"" + value.Replace(Char.ToString('"'), Char.ToString('"') + Char.ToString('"')) + "\"");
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
                } else {
                    if (!omitHeaders) {        // if OmitHeaders then do not write headers
                        for (int col = 0; col < AeyB4k.Count; col++) {
                            if (col > 0) sw.Write(separator);
                            string value = Aeq7jvB(col);
                            if (value.IndexOf('"') + value.IndexOf(separator) > -2)
                                sw.Write("\"" + value.Replace(Char.ToString('"'), Char.ToString('"') + Char.ToString('"')) + "\"");
                            else sw.Write(value);            // test if text contains the delimiter
                        }
                        sw.WriteLine();
                    }

                    for (int rowCount = AeQxxj, row = 0; row < rowCount; row++) {
                        bool needSeparator = false;
                        for (int col = 0; col < AeyB4k.Count; col++) {
                            if (needSeparator) sw.Write(separator);
                            else needSeparator = true;
                            int type = Ae1gwb[col];
                            if (type == 1) {
                                string value = Ae8qQz8q[col][row];
                                if (!String.IsNullOrEmpty(value)) {

                                    if (value.IndexOf('"') + value.IndexOf(separator) > -2)
                                        sw.Write("\"" + value.Replace(Char.ToString('"'), Char.ToString('"') + Char.ToString('"')) + "\"");
                                    else sw.Write(value);
                                }    // test if text contains the delimiter 
                            } else if (type == 2) {
                                double? value = AeW3k0z[col][row];
                                if (value != null) sw.Write(((double)value).ToString(CultureInfo.InvariantCulture));
                            } else if (type == 3) {
                                DateTime? dt = AeQZgk[col][row];
                                if (dt != null) {
                                    string value = ((DateTime)dt).ToString(dateFormat); // date format
                                    if (value.IndexOf('"') + value.IndexOf(separator) > -2)
                                        sw.Write("\"" + value.Replace(Char.ToString('"'), Char.ToString('"') + Char.ToString('"')) + "\"");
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
                return lineCount.ToString() + aeCore.AeStrings[353];
            } catch (Exception e) {
                return "!Exception " + aeCore.AeStrings[238] + aeCore.AeContinuation + e?.Message;
            }
        }

    } // end class aeTable



} // end of namespace PririTia
