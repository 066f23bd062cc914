using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PririTia
{
    public partial class Aeqkwz
    {
        private async Task<string> Ae6gkZ(string p, bool useOptions, CancellationTokenSource cts)
        {
            if (!Ae6qXJV.ContainsKey("ᴁ Current Table")) Ae6qXJV.Add("ᴁ Current Table", new aeTable(this));

            string mode = Ae8qqx0b(aeCore.AeStrings[279]);
            bool useAlternateMode = mode.Equals(aeCore.AeStrings[280], StringComparison.OrdinalIgnoreCase);

            bool firstOption = false;
            if (useOptions) firstOption = AejWX(aeCore.AeStrings[281]);

            bool secondOption = false;
            if (useOptions) secondOption = AejWX(aeCore.AeStrings[282]);

            bool errorIfEmpty = false;
            if (useOptions) errorIfEmpty = AejWX(aeCore.AeStrings[283]);

            List<string> columns = Ae8kj7j(aeCore.AeStrings[284]);

            aeTable table = Ae6qXJV["ᴁ Current Table"];

            if (errorIfEmpty && table.AeQxxj == 0)
                return aeCore.AeStrings[285];

            if (table.AeQxxj == 0) return null;

            var result = await table.AekqB(useAlternateMode, firstOption, secondOption, columns ,cts);
            if (string.IsNullOrEmpty(result.Ae9qg8kG)) Ae6qXJV["ᴁ Current Table"] = result;
            else return result.Ae9qg8kG;

            if (errorIfEmpty && result.AeQxxj == 0)
            {
                return aeCore.AeStrings[285];
            }

            return null;
        }

        private async Task<string> AeQzqJ(string arguments, bool useOptions, CancellationTokenSource cts)
        {
            if (!Ae6qXJV.ContainsKey("ᴁ Current Table")) Ae6qXJV.Add("ᴁ Current Table", new aeTable(this));

            var table = Ae6qXJV["ᴁ Current Table"];
            if (table.AeQxxj == 0) return null;

            bool byName = true;
            if (Ae0bV8w(aeCore.AeStrings[250]))
            {
                byName = !AejWX(aeCore.AeStrings[250]);
            }
            else if (!AejWX(aeCore.AeStrings[247]))
            {
                byName = false;
            }
            string columnLetters = string.Empty;
            if (useOptions) columnLetters = AeK5yy(aeCore.AeStrings[251]);
            List<string> columnNames = Ae8kj7j(aeCore.AeStrings[286]);
            bool ignoreCase = false;
            if (useOptions) ignoreCase = AejWX("ignorecase");
            string dateColumn = Ae8qqx0b(aeCore.AeStrings[287]);
            bool flagA = false;
            if (useOptions) flagA = AejWX(aeCore.AeStrings[288]);
            bool flagB = false;
            if (useOptions) flagB = AejWX(aeCore.AeStrings[289]);
            bool flagC = false;
            if (useOptions) flagC = AejWX(aeCore.AeStrings[290]);
            string valueColumn = Ae8qqx0b(aeCore.AeStrings[291]);
            string aggregateName = Ae8qqx0b(aeCore.AeStrings[292]);
            Aeqkwz.AeY0yw aggregate = AevgZ(aggregateName);
            string dateFormat = null;
            if (useOptions) dateFormat = Ae8qqx0b(aeCore.AeStrings[293]);
            if (dateFormat == aeCore.AeStrings[294]) dateFormat = Ae8qqx0b(aeCore.AeStrings[295]);
            if (string.IsNullOrEmpty(dateFormat)) dateFormat = "yyyy-MM-dd";

            List<int> columnIndexes = new();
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
                foreach (string name in columnNames)
                {
                    int index = -1;
                    for (int count = table.AeyB4k.Count, i = 0; i < count; i++)
                    {
                        if (table.AeyB4k[i] == name)
                        {
                            index = i;
                            break;
                        }
                    }
                    if (index > -1) columnIndexes.Add(index);
                    else
                    {
                        table.AegQ3w(name);
                        columnIndexes.Add(table.AeyB4k.Count - 1);
                    }
                }
            }

            int dateIndex = 0;
            int valueIndex = 0;
            int valueType = 0;

            if (byName)
            {
                int index = -1;
                int count = table.AeyB4k.Count;
                for (int i = 0; i < count; i++)
                {
                    if (table.AeyB4k[i] == dateColumn)
                    {
                        index = i;
                        break;
                    }
                }
                dateIndex = index;
                int found = -1;
                for (int i = 0; i < count; i++)
                {
                    if (table.AeyB4k[i] == valueColumn)
                    {
                        found = i;
                        break;
                    }
                }
                valueIndex = found;
                valueType = table.Aeg7v3q(valueIndex);
            }
            else
            {
                if (dateColumn.Contains(' ')) dateColumn = dateColumn.Substring(0, dateColumn.IndexOf(' '));
                dateIndex = aeCore.AeColumnToIndex(dateColumn);
                if (valueColumn.Contains(' ')) valueColumn = valueColumn.Substring(0, valueColumn.IndexOf(' '));
                valueIndex = aeCore.AeColumnToIndex(valueColumn);
                valueType = table.Aeg7v3q(valueIndex);
            }

            if (dateIndex < 0) return aeCore.AeStrings[296];
            if (valueIndex < 0) return aeCore.AeStrings[297];

            bool useDateRange = AejWX(aeCore.AeStrings[298]);

            if (useDateRange)
            {
                if (useOptions)
                {
                    string periodName = Ae8qqx0b(aeCore.AeStrings[299]);
                    Aeqkwz.Aej2k7b period = AeJw1z(periodName);

                    bool extraFlag = AejWX(aeCore.AeStrings[300]);
                    string startText = Ae8qqx0b(aeCore.AeStrings[301]);

                    bool relativeToEnd = AejWX(aeCore.AeStrings[302]);
                    bool wholePeriods = AejWX(aeCore.AeStrings[303]);
                    int periodCount = Aew8w3z(aeCore.AeStrings[124]);

                    string unitName = Ae8qqx0b(aeCore.AeStrings[304]);
                    Aeqkwz.Ae1qJ6wZ unit = AeGvX(unitName);

                    bool otherFlag = AejWX(aeCore.AeStrings[305]);
                    string endText = Ae8qqx0b(aeCore.AeStrings[306]);

                    string endModeName = Ae8qqx0b(aeCore.AeStrings[307]);
                    Aeqkwz.AebQV endMode = AekQ5w(endModeName);

                    DateTime minDate = DateTime.MaxValue;
                    DateTime maxDate = DateTime.MinValue;
                    if (table.Aeg7v3q(dateIndex) == 3)
                        table.AeQZj9g(dateIndex, out minDate, out maxDate);

                    DateTime endDate = maxDate;
                    if (!string.IsNullOrEmpty(endText))
                        endDate = Convert.ToDateTime(endText);
                    else if (endMode != default)
                    {
                        DateTime today = DateTime.Today;
                        if (endMode == Aeqkwz.AebQV.Aeqw3qq)
                        {
                            endDate = today;
                        }
                        else if (endMode == Aeqkwz.AebQV.AeqjVZ)
                        {
                            endDate = today.AddDays(-1);
                        }
                        else if (endMode == Aeqkwz.AebQV.Aeqx7wx)
                        {
                            int offset = 6 - (int)today.DayOfWeek;
                            if (offset < 0) offset += 7;
                            endDate = today.AddDays(offset);
                        }
                        else if (endMode == Aeqkwz.AebQV.AeQzJK)
                        {
                            int offset = 0 - (int)today.DayOfWeek;
                            if (offset < 0) offset += 7;
                            endDate = today.AddDays(offset);
                        }
                        else if (endMode == Aeqkwz.AebQV.AeqJkJ)
                        {
                            DateTime anchor;
                            anchor = new DateTime(today.Year, today.Month, 1);
                            anchor = anchor.AddMonths(1);
                            endDate = anchor.AddDays(-1);
                        }
                        else if (endMode == Aeqkwz.AebQV.AeqZJ2v)
                        {
                            DateTime anchor;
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
                        else if (endMode == Aeqkwz.AebQV.Ae2qxWk)
                        {
                            DateTime anchor = new DateTime(today.Year + 1, 1, 1);
                            endDate = anchor.AddDays(-1);
                        }
                        else if (endMode == Aeqkwz.AebQV.AeqxY2k)
                        {
                            int offset = -1 - (int)today.DayOfWeek;
                            if (offset > 0) offset -= 7;
                            endDate = today.AddDays(offset);
                        }
                        else if (endMode == Aeqkwz.AebQV.AeQ6zQy)
                        {
                            int offset = 0 - (int)today.DayOfWeek;
                            if (offset >= 0) offset -= 7;
                            endDate = today.AddDays(offset);
                        }
                        else if (endMode == Aeqkwz.AebQV.Ae3q9jxy)
                        {
                            DateTime anchor = new DateTime(today.Year, today.Month, 1);
                            endDate = anchor.AddDays(-1);
                        }
                        else if (endMode == Aeqkwz.AebQV.Ae3qz4qG)
                        {
                            DateTime anchor;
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
                        else if (endMode == Aeqkwz.AebQV.AeqXyV)
                        {
                            DateTime anchor = new DateTime(today.Year, 1, 1);
                            endDate = anchor.AddDays(-1);
                        }
                    }

                    DateTime startDate = minDate;
                    if (!string.IsNullOrEmpty(startText))
                        startDate = Convert.ToDateTime(startText);
                    else if (relativeToEnd)
                    {
                        if (unit == Aeqkwz.Ae1qJ6wZ.Ae0j7zW0v)
                        {
                            startDate = endDate.AddDays(-1 * periodCount + 1);
                        }
                        else if (unit == Aeqkwz.Ae1qJ6wZ.Ae5qG7vj)
                        {
                            startDate = endDate.AddDays(-7 * periodCount + 1);
                        }
                        else if (unit == Aeqkwz.Ae1qJ6wZ.AeQ7v9jz)
                        {
                            startDate = endDate.AddDays(-7 * periodCount + 1);
                        }
                        else if (unit == Aeqkwz.Ae1qJ6wZ.AeQwzY)
                        {
                            startDate = endDate.AddDays(1).AddMonths(-1 * periodCount);
                        }
                        else if (unit == Aeqkwz.Ae1qJ6wZ.Ae1q7v0jW)
                        {
                            startDate = endDate.AddDays(1).AddMonths(-3 * periodCount);
                        }
                        else if (unit == Aeqkwz.Ae1qJ6wZ.AeQGvx)
                        {
                            startDate = endDate.AddDays(1).AddYears(-1 * periodCount);
                        }
                    }
                    else if (wholePeriods)
                    {
                        if (unit == Aeqkwz.Ae1qJ6wZ.Ae0j7zW0v)
                        {
                            startDate = endDate.AddDays(-1 * periodCount + 1);
                        }
                        else if (unit == Aeqkwz.Ae1qJ6wZ.Ae5qG7vj)
                        {
                            int offset = 6 - (int)endDate.DayOfWeek;
                            if (offset < 0) offset += 7;
                            DateTime anchor = endDate.AddDays(offset + 1);
                            startDate = anchor.AddDays(-7 * periodCount);
                        }
                        else if (unit == Aeqkwz.Ae1qJ6wZ.AeQ7v9jz)
                        {
                            int offset = 0 - (int)endDate.DayOfWeek;
                            if (offset < 0) offset += 7;
                            DateTime anchor = endDate.AddDays(offset + 1);
                            startDate = anchor.AddDays(-7 * periodCount);
                        }
                        else if (unit == Aeqkwz.Ae1qJ6wZ.AeQwzY)
                        {
                            DateTime anchor = new DateTime(endDate.Year, endDate.Month, 1);
                            anchor = anchor.AddMonths(1);
                            startDate = anchor.AddMonths(-1 * periodCount);
                        }
                        else if (unit == Aeqkwz.Ae1qJ6wZ.Ae1q7v0jW)
                        {
                            DateTime anchor;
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
                        else if (unit == Aeqkwz.Ae1qJ6wZ.AeQGvx)
                        {
                            DateTime anchor = new DateTime(endDate.Year + 1, 1, 1);
                            startDate = anchor.AddYears(-1 * periodCount);
                        }
                    }
                    if (startDate > endDate) startDate = endDate;
                    if (startDate == DateTime.MaxValue || endDate == DateTime.MinValue) return null;

                    var result = await table.AeKyV(columnIndexes, ignoreCase, flagA, dateIndex, valueIndex, aggregate, dateFormat, period, startDate, endDate, flagB, flagC, cts);
                    if (!string.IsNullOrEmpty(result.Ae9qg8kG)) return result.Ae9qg8kG;
                    Ae6qXJV["ᴁ Current Table"] = result;
                }
            }
            else
            {
                var result = await table.AeKyV(columnIndexes, ignoreCase, flagA, dateIndex, valueIndex, aggregate, dateFormat, Aej2k7b.AeqG5ky, null, null, flagB, flagC, cts);
                if (!string.IsNullOrEmpty(result.Ae9qg8kG)) return result.Ae9qg8kG;
                Ae6qXJV["ᴁ Current Table"] = result;
            }
            return null;
        }

        private async Task<string> Aeqq0jv(string p, bool useOptions, CancellationTokenSource cts)
        {
            if (!Ae6qXJV.ContainsKey("ᴁ Current Table")) Ae6qXJV.Add("ᴁ Current Table", new aeTable(this));

            var table = Ae6qXJV["ᴁ Current Table"]; if (table.AeQxxj == 0) return null;

            string filterMode = Ae8qqx0b(aeCore.AeStrings[308]) ?? string.Empty;
            List<string> formulas = Ae8kj7j(aeCore.AeStrings[309]);
            bool appendRules = false; if (useOptions) appendRules = AejWX(aeCore.AeStrings[310]);
            bool useAlternateOperand = false; if (useOptions) useAlternateOperand = AejWX(aeCore.AeStrings[311]);
            string operand = aeCore.AeStrings[312]; if (useAlternateOperand) operand = aeCore.AeStrings[313];

            List<string> rules = new();
            if (filterMode.StartsWith(aeCore.AeStrings[314], StringComparison.OrdinalIgnoreCase))
            {
                if (useOptions)
                {
                    for (int count = table.AeyB4k.Count, column = 0; column < count; column++)
                    {
                        if (table.Aeg7v3q(column) == 2)
                        {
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
            List<int> rows = new();
            var err = Ae1qxz6z(rules, 0, null, table, ref rows);
            if (!string.IsNullOrEmpty(err)) return err;

            var filtered = new aeTable(this);
            int rowCount = table.AeQxxj;
            for (int columnCount = table.AeyB4k.Count, col = 0; col < columnCount; col++)
            {
                int t = table.Aeg7v3q(col);
                if (t == 1) // TYPE_STRING
                {
                    string[] values = table.AeG0v8v(col);
                    string[] selected = new string[rowCount];
                    int row = 0;
                    foreach (int r in rows) { selected[row] = values[r]; row++; }
                    filtered.addColumn(selected, table.Aeq7jvB(col));
                }
                else if (t == 2) // TYPE_DOUBLE
                {
                    double? [] values = table.Ae7yjx(col);
                    double? [] selected = new double?[rowCount];
                    int row = 0;
                    foreach (int r in rows) { selected[row] = values[r]; row++; }
                    filtered.addColumn(selected, table.Aeq7jvB(col));
                }
                else if (t == 3) // TYPE_DATETIME
                {
                    DateTime? [] values = table.AeGVj(col);
                    DateTime? [] selected = new DateTime?[rowCount];
                    int row = 0; foreach (int r in rows) { selected[row] = values[r]; row++; }
                    filtered.addColumn(selected, table.Aeq7jvB(col));
                }
                else filtered.AegQ3w(table.Aeq7jvB(col));
                if (cts.IsCancellationRequested) { await Task.Yield(); return aeCore.AeStrings[0]; }
            }
            Ae6qXJV["ᴁ Current Table"] = filtered;
            return null;
        }

        private async Task<string> Ae5qjXQ(string p, bool useOptions, CancellationTokenSource cts)
        {
            if (!Ae6qXJV.ContainsKey("ᴁ Current Table")) Ae6qXJV.Add("ᴁ Current Table", new aeTable(this));

            aeTable table = Ae6qXJV["ᴁ Current Table"]; if (table.AeQxxj == 0) return null;
            bool keep = true; if (useOptions) keep = AejWX(aeCore.AeStrings[315]);
            bool top = true; if (useOptions) top = AejWX(aeCore.AeStrings[316]);
            int count = Aew8w3z(aeCore.AeStrings[317]);
            if (count > 0)
            {
                var result = new aeTable(this);
                int rowCount = table.AeQxxj;
                if (count > rowCount) count = rowCount;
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
                for (int columnCount = table.AeyB4k.Count, column = 0; column < columnCount; column++)
                {
                    if (size > 0 && table.Aeg7v3q(column) == 1) // TYPE_STRING
                    {
                        string[] target = new string[size];
                        string[] source = table.Ae8qQz8q[column];
                        int r2 = 0;
                        for (int r = first; r <= last; r++) { target[r2] = source[r]; r2++; }
                        result.addColumn(target, table.Aeq7jvB(column));
                    }
                    else if (size > 0 && table.Aeg7v3q(column) == 2) // TYPE_DOUBLE
                    {
                        double? [] target = new double?[size];
                        double? [] source = table.AeW3k0z[column];
                        int r2 = 0;
                        for (int r = first; r <= last; r++) { target[r2] = source[r]; r2++; if (r2 >= size) break; }
                        result.addColumn(target, table.Aeq7jvB(column));
                    }
                    else if (size > 0 && table.Aeg7v3q(column) == 3) // TYPE_DATETIME
                    {
                        DateTime? [] target = new DateTime?[size];
                        DateTime? [] source = table.AeQZgk[column];
                        int r2 = 0;
                        for (int r = first; r <= last; r++) { target[r2] = source[r]; r2++; }
                        result.addColumn(target, table.Aeq7jvB(column));
                    }
                    else
                    {
                        result.AegQ3w(table.Aeq7jvB(column));
                    }
                    if (cts.IsCancellationRequested) { await Task.Yield(); return aeCore.AeStrings[0]; }
                }
                Ae6qXJV["ᴁ Current Table"] = result;
            }
            return null;
        }

        private async Task<string> AeX5bg(string p, bool useOptions, CancellationTokenSource cts)
        {
            if (!Ae6qXJV.ContainsKey("ᴁ Current Table")) Ae6qXJV.Add("ᴁ Current Table", new aeTable(this));
            Ae3qXx0z = null;

            string folder = Ae8qqx0b(aeCore.AeStrings[318]);
            if (string.IsNullOrEmpty(folder))
            {
                folder = aeCore.AeDocumentsFolder;
            }

            string fileName = Ae8qqx0b(aeCore.AeStrings[319]);
            string delimiter = Ae8qqx0b(aeCore.AeStrings[320]);
            string extension = aeCore.AeStrings[67];
            if (delimiter.Equals(aeCore.AeStrings[321], StringComparison.OrdinalIgnoreCase)) delimiter = Ae8qqx0b(aeCore.AeStrings[322]);
            if (delimiter.Equals(aeCore.AeStrings[323], StringComparison.OrdinalIgnoreCase)) delimiter = char.ToString(' ');
            else if (delimiter.Equals(aeCore.AeStrings[324], StringComparison.OrdinalIgnoreCase))
            {
                delimiter = char.ToString(','); 
                extension = aeCore.AeStrings[73];
            }
            else if (delimiter.Equals(aeCore.AeStrings[325], StringComparison.OrdinalIgnoreCase))
            {
                delimiter = "\t"; 
                extension = aeCore.AeStrings[326];
            }
            else if (delimiter.Equals(aeCore.AeStrings[327], StringComparison.OrdinalIgnoreCase)) delimiter = aeCore.AeStrings[328];
            else if (delimiter.Equals(aeCore.AeStrings[329], StringComparison.OrdinalIgnoreCase)) delimiter = Environment.NewLine;

            string dateFormat = Ae8qqx0b(aeCore.AeStrings[330]);
            string timestampFormat = Ae8qqx0b(aeCore.AeStrings[331]);
            string baseName = System.IO.Path.GetFileNameWithoutExtension(fileName);

            var ext = System.IO.Path.GetExtension(fileName);
            if (!string.IsNullOrEmpty(ext))
            {
                extension = ext;
            }

            if (!string.IsNullOrEmpty(timestampFormat)) fileName = baseName + DateTime.Now.ToString(timestampFormat) + extension;
            else
            {
                fileName = baseName + extension;
            }

            if (!string.IsNullOrEmpty(folder))
            {
                fileName = System.IO.Path.Combine(folder, fileName);
            }

            bool firstOption = false, secondOption = false;
            if (useOptions) { firstOption = AejWX(aeCore.AeStrings[332]); secondOption = AejWX(aeCore.AeStrings[333]); }
            if (string.IsNullOrEmpty(dateFormat)) dateFormat = "yyyy-MM-dd";

            var table = Ae6qXJV["ᴁ Current Table"];
            string err = await table.Ae3kgk(fileName, delimiter, firstOption, secondOption, dateFormat, cts);
            if (err != null && !err.StartsWith('!')) { Ae3qXx0z = fileName; err = null; }
            return err;
        }
    }
}
