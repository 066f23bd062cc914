/*
 * Runs query commands against a set of named tables and reshapes the columns of the current one.
 * RunCommandAsync logs each command and takes its name from the text before the first '.', ',' or
 * space. It then either hands the command to the connector runner or routes it to one of six
 * section runners, and on success it reports the current table's row and column counts. Arrange
 * reads options through GetStringList, GetCsv, IsFlagSet and ParameterData. It builds a new table
 * from the table under aeCore.AeCurrentTable by selecting, reordering or uniting columns, and
 * stores the result under that same key. Both methods signal success with a null or empty string
 * and failure with message text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace PririTia
{
    public partial class aeQuery
    {
        // The commands run, in order.
        internal List<string> CommandLog = new List<string>();

        /// <summary>
        /// Runs one command and returns its error text, or null or empty on success. If
        /// cancellation was already requested on entry it returns null straight away, without
        /// logging or running anything. The 50 ms delay takes no token, so a cancellation that
        /// arrives during the delay does not stop the command from being logged and run.
        /// </summary>
        private async Task<string> RunCommandAsync(string command, bool stopOnError, System.Threading.CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return null;
            await Task.Delay(50);

            // The command is logged before dispatch, so commands that later fail or are not
            // recognised still appear in CommandLog.
            CommandLog.Add(command);

            // The name is cut at the first '.', then at the first ',' of what remains, then at the
            // first space. For example "abc def.g,h" becomes "abc def" after the first cut, is
            // unchanged by the second, and becomes "abc" after the third.
            string functionName = command;
            if (functionName.Contains('.')) functionName = functionName.Substring(0, functionName.IndexOf('.'));
            if (functionName.Contains(',')) functionName = functionName.Substring(0, functionName.IndexOf(','));
            if (functionName.Contains(' ')) functionName = functionName.Substring(0, functionName.IndexOf(' '));

            string err;
            // Any name not in SectionNames goes to the connector. A section name is compared
            // case-insensitively with six AeStrings entries, and a section name that matches none
            // of them yields the AeStrings[239] error.
            if (!SectionNames.Contains(functionName)) // connector command
            {
                // stopOnError is passed only to the connector runner; each section runner below is
                // always given true.
                err = await RunConnectorMethodAsync(stopOnError, command, cts);
                // A connector run that reports no error but was cancelled is turned into the
                // cancellation message, so the caller sees the stop as a failure and not as a
                // success.
                if (cts.IsCancellationRequested && string.IsNullOrEmpty(err)) err = aeCore.AeStrings[0];      // OPERATION CANCELED BY USER.
            }
            else if (functionName.Equals(aeCore.AeStrings[233], StringComparison.OrdinalIgnoreCase)) err = await RunPivotAsync(command, true, cts);
            else if (functionName.Equals(aeCore.AeStrings[234], StringComparison.OrdinalIgnoreCase)) err = await RunArrangeAsync(command, true, cts);
            else if (functionName.Equals(aeCore.AeStrings[235], StringComparison.OrdinalIgnoreCase)) err = await RunFilterAsync(command, true, cts);
            else if (functionName.Equals(aeCore.AeStrings[236], StringComparison.OrdinalIgnoreCase)) err = await RunSortAsync(command, true, cts);
            else if (functionName.Equals(aeCore.AeStrings[237], StringComparison.OrdinalIgnoreCase)) err = await RunTopAsync(command, true, cts);
            else if (functionName.Equals(aeCore.AeStrings[238], StringComparison.OrdinalIgnoreCase)) err = await RunWriteToTextFileAsync(command, true, cts);
            else err = aeCore.AeStrings[239];        // This is not a valid command

            // The ready status is set only after success. It is the AeStrings[240] prefix followed
            // by rows/columns of the current table, so 120 rows and 8 columns show as 120/8.
            if (string.IsNullOrEmpty(err))
            {
                aeTable table = Tables[aeCore.AeCurrentTable];
                aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[240] + table.RowCount.ToString() + "/" + table.ColumnNames.Count.ToString());
            }

            // A section runner's own result is passed through unchanged, so callers should test it
            // with IsNullOrEmpty rather than against null.
            return err;
        }

        /// <summary>
        /// Replaces the current table with a rearranged table. The mode is chosen by the first
        /// parameter key found, in this order: select by name, select by column letter, reorder a
        /// range of columns, or unite suffixed columns. It returns null on success, and also when
        /// no mode key is present. It returns error text only when a requested name is missing and
        /// the AeStrings[260] flag is set.
        /// </summary>
        private string Arrange(string command)
        {
            // An empty current table is created if none exists, so every later lookup of the
            // current key succeeds.
            if (!Tables.ContainsKey(aeCore.AeCurrentTable)) Tables.Add(aeCore.AeCurrentTable, new aeTable(this));

            aeTable current = Tables[aeCore.AeCurrentTable];

            // Select-by-name mode: the new table holds only the requested columns, in the
            // requested order.
            if (ParameterData.ContainsKey(aeCore.AeStrings[247]))
            {
                aeTable buf = new aeTable(this);
                var ColumnDescriptions = current.ColumnNames;
                var ColumnDataTypes = current.ColumnTypes;
                List<int> AeykJ = new List<int>();
                int columnCount = current.ColumnNames.Count;
                int rowCount = current.RowCount;

                // Each requested name is compared with every source column, so a name shared by
                // two columns copies both, in source order. Type code 3 copies a date column, 2 a
                // number column and 1 a string column; any other code adds only the header. For
                // example, names [C, A] over columns A, B, C give a table with C then A.
                List<string> names = GetStringList(aeCore.AeStrings[248]);
                bool hasmissed = IsFlagSet(aeCore.AeStrings[260]);
                foreach (string ii in names)
                {
                    bool found = false;
                    for (int j = 0; j < columnCount; j++)
                    {
                        if (ColumnDescriptions[j] == ii)
                        {
                            found = true;
                            if (ColumnDataTypes[j] == 3) buf.addColumn(current.GetDateColumn(j), ii);
                            else if (ColumnDataTypes[j] == 2) buf.addColumn(current.GetNumberColumn(j), ii);
                            else if (ColumnDataTypes[j] == 1) buf.addColumn(current.GetStringColumn(j), ii);
                            else buf.addHeaderColumn(ii);
                        }
                    }
                    // An unknown name either aborts with the AeStrings[249] message plus that
                    // name, leaving the current table unchanged, or, when the flag is clear, adds
                    // an empty header column with that name.
                    if (!found)
                    {
                        if (hasmissed) return aeCore.AeStrings[249] + ii;    // The Select index did not exist:
                        else
                        {
                            buf.addHeaderColumn(ii);
                        }
                    }
                }
                // The new table is stored only after every name has been handled, so an abort
                // partway through never leaves a half-built table in place.
                Tables[aeCore.AeCurrentTable] = buf;
            }
            else if (ParameterData.ContainsKey(aeCore.AeStrings[250]))
            {
                // This mode acts only when the AeStrings[251] key is also present; otherwise the
                // table is left as it is and null is returned.
                if (ParameterData.ContainsKey(aeCore.AeStrings[251]))
                {
                    aeTable buf = new aeTable(this);
                    var ColumnDescriptions = current.ColumnNames;
                    var ColumnDataTypes = current.ColumnTypes;

                    // GetCsv joins the letters and they are split back on commas. Each letter
                    // becomes an index through AeColumnToIndex, and any index at or past the
                    // column count is skipped. A repeated letter copies its column again. If the
                    // list is empty, the current table is replaced by an empty table.
                    string letters = GetCsv(aeCore.AeStrings[251]);
                    if (!string.IsNullOrEmpty(letters))
                    {
                        string[] letterList = letters.Split(',');
                        foreach (string ii in letterList)
                        {
                            int i = aeCore.AeColumnToIndex(ii);

                            if (i < current.ColumnNames.Count)
                            {
                                if (ColumnDataTypes[i] == 1) buf.addColumn(current.GetStringColumn(i), ColumnDescriptions[i]);
                                else if (ColumnDataTypes[i] == 2) buf.addColumn(current.GetNumberColumn(i), ColumnDescriptions[i]);
                                else if (ColumnDataTypes[i] == 3) buf.addColumn(current.GetDateColumn(i), ColumnDescriptions[i]);
                                else buf.addHeaderColumn(ColumnDescriptions[i]);
                            }
                        }
                    }

                    Tables[aeCore.AeCurrentTable] = buf;
                }
            }
            else if (ParameterData.ContainsKey(aeCore.AeStrings[252]))     // parameter Order
            {
                // Reorder mode: only the chosen column slots are rearranged, and every other
                // column keeps its position.
                int columnCount = current.ColumnNames.Count;
                var ColumnDescriptions = current.ColumnNames;
                var ColumnDataTypes = current.ColumnTypes;

                List<int> drops = new List<int>();
                // Each listed letter that gives an index inside the table adds that index to the
                // set of slots to reorder. The aeCore.ZZZ token is not converted to an index.
                List<string> s = GetStringList(aeCore.AeStrings[253]);
                foreach (string ii in s)
                {
                    if (ii != aeCore.ZZZ)   // all
                    {
                        int i = aeCore.AeColumnToIndex(ii);
                        if (i < columnCount) drops.Add(i);
                    }
                }
                // When the ZZZ token is listed together with at least one valid letter, the slot
                // set becomes every column from the lowest listed index through the last column.
                // For example, a letter for index 2 plus the token on a six-column table gives
                // slots 2, 3, 4 and 5. The token on its own leaves the set empty, and then nothing
                // moves.
                if (s.Contains(aeCore.ZZZ) && drops.Count > 0)    // all
                {
                    drops.Sort();
                    int i = drops[0];
                    if (i < columnCount)
                    {
                        drops.Clear();
                        for (int j = i; j < columnCount; j++)
                        {
                            drops.Add(j);
                        }
                    }
                }

                // Slots are grouped by column name. keys holds each distinct name once, sorted
                // with the default string comparer and reversed for descending order. Each key's
                // list keeps slot order, so columns with equal names stay in their original
                // relative order.
                if (ParameterData.ContainsKey(aeCore.AeStrings[254]))     // parameter Lexicographic
                {
                    bool descending = IsFlagSet(aeCore.AeStrings[255]);     // parameter descending or desc.

                    Dictionary<string, List<int>> buffer = new Dictionary<string, List<int>>();
                    List<string> keys = new List<string>();
                    List<int> addiis = new List<int>();
                    foreach (int ii in drops)
                    {
                        if (buffer.TryGetValue(ColumnDescriptions[ii], out var nn))
                        {
                            nn.Add(ii);
                            buffer[ColumnDescriptions[ii]] = nn;
                        }
                        else
                        {
                            keys.Add(ColumnDescriptions[ii]);
                            buffer.Add(ColumnDescriptions[ii], new List<int>() { ii });
                        }
                    }
                    keys.Sort();
                    if (descending) keys.Reverse();

                    aeTable buf = new aeTable(this);
                    // keyenum walks the sorted keys and iienum walks the column indices under the
                    // current key. The first key is loaded before the loop so that the first slot
                    // can draw from it directly.
                    IEnumerator keyenum = keys.GetEnumerator();
                    IEnumerator<int> iienum = (new List<int>()).GetEnumerator();
                    if (keyenum.MoveNext())
                    {
                        string key = (string)keyenum.Current;
                        addiis = buffer[key];
                        iienum = addiis.GetEnumerator();
                    }
                    // Non-slot columns are copied in place. Each slot, visited from left to right,
                    // receives the next column in key order. For example, names b, a, c in slots 0
                    // to 2 sorted ascending give a, b, c: slot 0 gets column 1, slot 1 gets column
                    // 0 and slot 2 gets column 2.
                    for (int i = 0; i < columnCount; i++)
                    {
                        if (!drops.Contains(i))
                        {
                            if (ColumnDataTypes[i] == 1) buf.addColumn(current.GetStringColumn(i), ColumnDescriptions[i]);
                            else if (ColumnDataTypes[i] == 2) buf.addColumn(current.GetNumberColumn(i), ColumnDescriptions[i]);
                            else if (ColumnDataTypes[i] == 3) buf.addColumn(current.GetDateColumn(i), ColumnDescriptions[i]);
                            else buf.addHeaderColumn(ColumnDescriptions[i]);
                        }
                        else
                        {
                            // If both enumerators are exhausted, the slot falls back to its own
                            // column.
                            int ii = i;
                            if (iienum.MoveNext())
                            {
                                ii = iienum.Current;
                            }
                            else if (keyenum.MoveNext())
                            {
                                string key = (string)keyenum.Current;
                                addiis = buffer[key];
                                iienum = addiis.GetEnumerator();
                                if (iienum.MoveNext())
                                {
                                    ii = iienum.Current;
                                }
                            }
                            if (ColumnDataTypes[ii] == 1) buf.addColumn(current.GetStringColumn(ii), ColumnDescriptions[ii]);
                            else if (ColumnDataTypes[ii] == 2) buf.addColumn(current.GetNumberColumn(ii), ColumnDescriptions[ii]);
                            else if (ColumnDataTypes[ii] == 3) buf.addColumn(current.GetDateColumn(ii), ColumnDescriptions[ii]);
                            else buf.addHeaderColumn(ColumnDescriptions[ii]);
                        }
                    }
                    Tables[aeCore.AeCurrentTable] = buf;
                }
                else if (ParameterData.ContainsKey(aeCore.AeStrings[256]))     // parameter Quantitative
                {
                    bool descending = IsFlagSet(aeCore.AeStrings[255]);     // parameter descending or desc.

                    Dictionary<double, List<int>> buffer = new Dictionary<double, List<int>>();
                    List<double> keys = new List<double>();
                    List<int> addiis = new List<int>();
                    foreach (int ii in drops)
                    {
                        // Names are parsed with double.TryParse using the current culture. Every
                        // name that fails to parse shares the key double.MinValue, so those
                        // columns sort first when ascending and last when descending, and keep
                        // their slot order among themselves. For example, names "10", "2", "x"
                        // ascending become x, 2, 10.
                        string key = ColumnDescriptions[ii];
                        double num = double.MinValue;
                        bool isnumeric = double.TryParse(key, out num);
                        if (!isnumeric) num = double.MinValue;

                        if (buffer.TryGetValue(num, out var nn))
                        {
                            nn.Add(ii);
                            buffer[num] = nn;
                        }
                        else
                        {
                            keys.Add(num);
                            buffer.Add(num, new List<int>() { ii });
                        }
                    }
                    keys.Sort();
                    if (descending) keys.Reverse();

                    aeTable buf = new aeTable(this);
                    IEnumerator keyenum = keys.GetEnumerator();
                    IEnumerator<int> iienum = (new List<int>()).GetEnumerator();
                    if (keyenum.MoveNext())
                    {
                        double key = (double)keyenum.Current;
                        addiis = buffer[key];
                        iienum = addiis.GetEnumerator();
                    }
                    for (int i = 0; i < columnCount; i++)
                    {
                        if (!drops.Contains(i))
                        {
                            if (ColumnDataTypes[i] == 1) buf.addColumn(current.GetStringColumn(i), ColumnDescriptions[i]);
                            else if (ColumnDataTypes[i] == 2) buf.addColumn(current.GetNumberColumn(i), ColumnDescriptions[i]);
                            else if (ColumnDataTypes[i] == 3) buf.addColumn(current.GetDateColumn(i), ColumnDescriptions[i]);
                            else buf.addHeaderColumn(ColumnDescriptions[i]);
                        }
                        else
                        {
                            // The fill loop is the same as in the lexicographic branch, but the
                            // lookups are keyed by the parsed number.
                            int ii = i;
                            if (iienum.MoveNext())
                            {
                                ii = iienum.Current;
                            }
                            else if (keyenum.MoveNext())
                            {
                                double key = (double)keyenum.Current;
                                addiis = buffer[key];
                                iienum = addiis.GetEnumerator();
                                if (iienum.MoveNext())
                                {
                                    ii = iienum.Current;
                                }
                            }

                            if (ColumnDataTypes[ii] == 1) buf.addColumn(current.GetStringColumn(ii), ColumnDescriptions[ii]);
                            else if (ColumnDataTypes[ii] == 2) buf.addColumn(current.GetNumberColumn(ii), ColumnDescriptions[ii]);
                            else if (ColumnDataTypes[ii] == 3) buf.addColumn(current.GetDateColumn(ii), ColumnDescriptions[ii]);
                            else buf.addHeaderColumn(ColumnDescriptions[ii]);
                        }
                    }
                    Tables[aeCore.AeCurrentTable] = buf;
                }
                else if (ParameterData.ContainsKey(aeCore.AeStrings[257]))     // parameter Chronological
                {
                    bool descending = IsFlagSet(aeCore.AeStrings[255]);     // parameter descending or desc.

                    Dictionary<DateTime, List<int>> buffer = new Dictionary<DateTime, List<int>>();
                    List<DateTime> keys = new List<DateTime>();
                    List<int> addiis = new List<int>();
                    foreach (int ii in drops)
                    {
                        // Names are parsed with DateTime.TryParse. A failed parse leaves
                        // DateTime.MinValue, so all unparsed names form one group that sorts first
                        // when ascending and last when descending.
                        string key = ColumnDescriptions[ii];
                        DateTime num = DateTime.MinValue;
                        bool isDateTime = DateTime.TryParse(key, out num);

                        if (buffer.TryGetValue(num, out var nn))
                        {
                            nn.Add(ii);
                            buffer[num] = nn;
                        }
                        else
                        {
                            keys.Add(num);
                            buffer.Add(num, new List<int>() { ii });
                        }
                    }
                    keys.Sort();
                    if (descending) keys.Reverse();

                    aeTable buf = new aeTable(this);
                    IEnumerator keyenum = keys.GetEnumerator();
                    IEnumerator<int> iienum = (new List<int>()).GetEnumerator();
                    if (keyenum.MoveNext())
                    {
                        DateTime key = (DateTime)keyenum.Current;
                        addiis = buffer[key];
                        iienum = addiis.GetEnumerator();
                    }
                    for (int i = 0; i < columnCount; i++)
                    {
                        if (!drops.Contains(i))
                        {
                            if (ColumnDataTypes[i] == 1) buf.addColumn(current.GetStringColumn(i), ColumnDescriptions[i]);
                            else if (ColumnDataTypes[i] == 2) buf.addColumn(current.GetNumberColumn(i), ColumnDescriptions[i]);
                            else if (ColumnDataTypes[i] == 3) buf.addColumn(current.GetDateColumn(i), ColumnDescriptions[i]);
                            else buf.addHeaderColumn(ColumnDescriptions[i]);
                        }
                        else
                        {
                            // The fill loop is the same as in the lexicographic branch, but the
                            // lookups are keyed by the parsed date.
                            int ii = i;
                            if (iienum.MoveNext())
                            {
                                ii = iienum.Current;
                            }
                            else if (keyenum.MoveNext())
                            {
                                DateTime key = (DateTime)keyenum.Current;
                                addiis = buffer[key];
                                iienum = addiis.GetEnumerator();
                                if (iienum.MoveNext())
                                {
                                    ii = iienum.Current;
                                }
                            }
                            if (ColumnDataTypes[ii] == 1) buf.addColumn(current.GetStringColumn(ii), ColumnDescriptions[ii]);
                            else if (ColumnDataTypes[ii] == 2) buf.addColumn(current.GetNumberColumn(ii), ColumnDescriptions[ii]);
                            else if (ColumnDataTypes[ii] == 3) buf.addColumn(current.GetDateColumn(ii), ColumnDescriptions[ii]);
                            else buf.addHeaderColumn(ColumnDescriptions[ii]);
                        }
                    }
                    Tables[aeCore.AeCurrentTable] = buf;
                }
            }
            else if (ParameterData.ContainsKey(aeCore.AeStrings[258]))     // parameter Unite
            {
                {
                    // matrix of numbers (0 = no clue)
                    // 0 means a character field
                    // otherwise the field is numrow
                    var ColumnDescriptions = current.ColumnNames;
                    var ColumnDataTypes = current.ColumnTypes;
                    // Each column name is split on '/' into segments, and maxsplit is the largest
                    // segment count. For example, names "A" and "A/B-2" give 2. A null name is
                    // treated as an empty string.
                    int npar = current.ColumnNames.Count;

                    int maxsplit = 0;
                    for (int j = 0; j < npar; j++)
                    {
                        string vls = ColumnDescriptions[j] ?? string.Empty;
                        int parts = 1;
                        if (vls.Contains('/')) parts = vls.Split('/').Length;
                        if (parts > maxsplit) maxsplit = parts;
                    }

                    // matrike[j, i] holds the numeric suffix of segment i of column j, or 0 when
                    // that segment is treated as plain text. maxstrings[i] lists the plain texts
                    // seen at segment position i, and maxnumcols[i] holds the largest suffix seen
                    // there.
                    int[,] matrike = new int[npar, maxsplit];

                    int[] maxnumcols = new int[maxsplit];
                    List<string>[] maxstrings = new List<string>[maxsplit];
                    for (int s = 0; s < maxsplit; s++) maxstrings[s] = new List<string>();

                    for (int j = 0; j < npar; j++)
                    {
                        string vls = ColumnDescriptions[j] ?? string.Empty;

                        string[] split = new string[1] { vls };
                        if (vls.Contains('/')) split = vls.Split('/');

                        for (int i = 0; i < split.Length; i++)
                        {
                            string sp = split[i];
                            // A segment of the form text-N, split at its last '-', gets N only
                            // when text already appeared earlier as a plain segment at the same
                            // position. Otherwise the whole segment is registered as plain text.
                            // For example, names Sales, Sales-2, Sales-3 give 0, 2 and 3, while
                            // Q-1 and Q-2 with no plain Q both give 0 and stay separate names.
                            if (sp.Contains('-'))
                            {
                                string numpart;
                                numpart = sp.Substring(sp.LastIndexOf('-') + 1);

                                int ndx = 0;
                                bool OK = int.TryParse(numpart, out ndx);

                                if (OK)
                                {
                                    string strpart;
                                    strpart = sp.Substring(0, sp.LastIndexOf('-'));
                                    if (maxstrings[i].Contains(strpart))
                                    {
                                        matrike[j, i] = ndx;
                                        if (ndx > maxnumcols[i]) maxnumcols[i] = ndx;
                                    }
                                    else
                                    {
                                        matrike[j, i] = 0;   // a new character record
                                        if (!maxstrings[i].Contains(sp)) maxstrings[i].Add(sp);
                                    }
                                }
                                else
                                {
                                    matrike[j, i] = 0;
                                    if (!maxstrings[i].Contains(sp)) maxstrings[i].Add(sp);
                                }
                            }
                            else
                            {
                                matrike[j, i] = 0;  // just a string
                                if (!maxstrings[i].Contains(sp)) maxstrings[i].Add(sp);
                            }
                        }
                    }
                    // all matrix values are set.

                    int maxcol = 1;
                    // maxcol is the largest suffix over all positions, and is never less than 1.
                    foreach (int ii in maxnumcols)
                    {
                        if (maxcol < ii) maxcol = ii;
                    }

                    // digits is the width to which each suffix is zero-padded, so that the padded
                    // vectors sort as strings in numeric order. For example, a largest suffix of
                    // 12 gives width 2, so suffix 3 becomes "03" and sorts before "12".
                    int digits = 6;
                    if (maxcol > 9999) digits = 5;
                    else if (maxcol > 999) digits = 4;
                    else if (maxcol > 99) digits = 3;
                    else if (maxcol > 9) digits = 2;
                    else digits = 1;

                    // lets collect descriptions and lexicographic vectors
                    List<string> headNames = new List<string>();
                    List<int> headDataType = new List<int>();
                    int[] headOrder = new int[npar];

                    SortedList<string, List<int>> records = new SortedList<string, List<int>>();

                    // For each column, sb builds the merged header name with the suffixes
                    // stripped, and sbLex builds the concatenated padded suffix vector. Positions
                    // beyond the column's own segments are padded with zeros. With width 1,
                    // "Sales-2" gives the name Sales and the vector "2", and "Sales" gives Sales
                    // and "0".
                    for (int j = 0; j < npar; j++)
                    {
                        string vls = ColumnDescriptions[j] ?? string.Empty;

                        string[] split = new string[1] { vls };
                        if (vls.Contains('/')) split = vls.Split('/');

                        StringBuilder sb = new StringBuilder();
                        StringBuilder sbLex = new StringBuilder();
                        for (int i = 0; i < maxsplit; i++)
                        {
                            if (split.Length > i)
                            {
                                if (matrike[j, i] == 0)
                                {
                                    if (sb.Length > 0) sb.Append('/');
                                    sb.Append(split[i]);
                                }
                                else
                                {
                                    string str = split[i];
                                    str = str.Substring(0, str.LastIndexOf('-'));
                                    if (sb.Length > 0) sb.Append('/');
                                    sb.Append(str);
                                }

                                char[] numstr = matrike[j, i].ToString().ToCharArray();
                                int moreToAdd = digits - numstr.Length;
                                if (moreToAdd > 0)
                                {
                                    for (int k = 0; k < moreToAdd; k++) sbLex.Append(aeCore.AeStrings[259]);    // '0'
                                }
                                sbLex.Append(numstr);
                            }
                            else
                            {
                                for (int k = 0; k < digits; k++) sbLex.Append(aeCore.AeStrings[259]);
                            }
                        }
                        // Columns that share a stripped name map to one output column through
                        // headOrder. That output column's type is merged: an untyped (0) group
                        // takes the column's type, and any other disagreement with a typed column
                        // forces type 1.
                        if (headNames.Contains(sb.ToString()))
                        {
                            for (int n = headNames.Count, i = 0; i < n; i++)
                            {
                                if (headNames[i] == sb.ToString())
                                {
                                    headOrder[j] = i;
                                    if (headDataType[i] != ColumnDataTypes[j])
                                    {
                                        if (headDataType[i] == 0) headDataType[i] = ColumnDataTypes[j];
                                        else if (ColumnDataTypes[j] > 0) headDataType[i] = 1;    // Any inconsistency leads to strings
                                    }
                                }
                            }
                        }
                        else
                        {
                            headNames.Add(sb.ToString());
                            headOrder[j] = headNames.Count - 1;
                            headDataType.Add(ColumnDataTypes[j]);
                        }

                        // records groups columns by vector, sorted by the SortedList's default
                        // string comparer. Each distinct vector becomes one output sub-row.
                        if (records.ContainsKey(sbLex.ToString())) records[sbLex.ToString()].Add(j);
                        else records.Add(sbLex.ToString(), new List<int>() { j });
                    }

                    // Time to map the sorted records. 
                    Dictionary<int, int> indexOrigToNew = new Dictionary<int, int>();
                    int kk = 0;
                    List<int> KeySave = new List<int>();
                    // indexOrigToNew gives each column the rank of its vector. KeySave starts as
                    // the output columns fed by rank-0 columns and loses any that a later rank
                    // also feeds. For example, with columns Id, Sales and Sales-2, both Id and
                    // Sales are rank 0, Sales-2 removes Sales, and KeySave keeps only Id.
                    foreach (string str in records.Keys)
                    {
                        foreach (int j in records[str])
                        {
                            indexOrigToNew[j] = kk;
                            if (kk == 0) KeySave.Add(headOrder[j]);
                            else if (KeySave.Contains(headOrder[j])) KeySave.Remove(headOrder[j]);
                        }
                        kk++;
                    }

                    aeTable newtable = new aeTable(this);
                    int rows0 = current.RowCount;
                    int cols0 = records.Count;
                    // Each source row expands into cols0 rows, one per vector rank, so source row
                    // j at rank r lands at row j*cols0 + r. For example, with 2 ranks, row 1 at
                    // rank 1 goes to row 3.
                    int rowsFinal = rows0 * cols0;
                    int colsFinal = headNames.Count;

                    // Types 1, 2 and 3 become string, nullable double and nullable DateTime arrays
                    // of rowsFinal length; any other type gets a header only.
                    for (int k = 0; k < colsFinal; k++)
                    {
                        int dt = headDataType[k];   // 0=char, 1=bool, 2=numeric, 3=datetime
                        if (dt == 1)
                        {
                            string[] arr = new string[rowsFinal];
                            newtable.addColumn(arr, headNames[k]);
                        }
                        else if (dt == 2)
                        {
                            double?[] arr = new double?[rowsFinal];
                            newtable.addColumn(arr, headNames[k]);
                        }
                        else if (dt == 3)
                        {
                            DateTime?[] arr = new DateTime?[rowsFinal];
                            newtable.addColumn(arr, headNames[k]);
                        }
                        else
                        {
                            newtable.addHeaderColumn(headNames[k]);
                        }
                    }

                    // This records the original values in corresponding places into the new table
                    for (int j = 0; j < npar; j++)
                    {
                        // A source column whose type differs from its merged group type is
                        // converted in place in the current table with ReplaceColumn. This makes
                        // the typed arrays read below match the arrays of the group.
                        int dt = headOrder[j];
                        int dt0 = headDataType[dt];
                        if (dt0 != ColumnDataTypes[j])
                        {
                            if (dt0 == 1) current.ReplaceColumn(j, current.GetColumnAsStrings(j));
                            else if (dt0 == 2) current.ReplaceColumn(j, current.GetColumnAsNumbers(j));
                            else if (dt0 == 3) current.ReplaceColumn(j, current.GetColumnAsDates(j));
                        }
                    }

                    // Non-empty values are copied into their group column at their rank row.
                    // VectorCopyHa records which ranks received at least one value from this
                    // source row.
                    for (int j = 0; j < rows0; j++)
                    {
                        List<int> VectorCopyHa = new List<int>();

                        for (int i = 0; i < npar; i++)
                        {
                            int dt = headOrder[i];
                            int dt0 = headDataType[dt];

                            if (dt0 == 1)
                            {
                                string[] origArr = current.StringColumns[i];
                                if (origArr[j] != null)
                                {
                                    string[] groupArr = newtable.StringColumns[dt];
                                    int wasMain = indexOrigToNew[i];
                                    if (!VectorCopyHa.Contains(wasMain)) VectorCopyHa.Add(wasMain);
                                    groupArr[j * cols0 + wasMain] = origArr[j];
                                }
                            }
                            else if (dt0 == 2)
                            {
                                double?[] origArr = current.NumberColumns[i];
                                if (origArr[j].HasValue)
                                {
                                    double?[] groupArr = newtable.NumberColumns[dt];
                                    int wasMain = indexOrigToNew[i];
                                    if (!VectorCopyHa.Contains(wasMain)) VectorCopyHa.Add(wasMain);
                                    groupArr[j * cols0 + wasMain] = origArr[j];
                                }
                            }
                            else if (dt0 == 3)
                            {
                                DateTime?[] origArr = current.DateColumns[i];
                                if (origArr[j].HasValue)
                                {
                                    DateTime?[] groupArr = newtable.DateColumns[dt];
                                    int wasMain = indexOrigToNew[i];
                                    if (!VectorCopyHa.Contains(wasMain)) VectorCopyHa.Add(wasMain);
                                    groupArr[j * cols0 + wasMain] = origArr[j];
                                }
                            }
                        }

                        // now some may need default values (null or 0.0 or false etc) possibly copying missed values.
                        if (VectorCopyHa.Count > 1)
                        {
                            // When a source row filled more than one rank, each KeySave column's
                            // value is copied into every filled rank row, so an unsuffixed key
                            // such as Id repeats beside each Sales value. The value is taken from
                            // the first source column mapped to that output column. Ranks that
                            // received nothing are left untouched.
                            foreach (int ii in KeySave)
                            {
                                int mainind = 0;
                                for (int qq = 0; qq < headOrder.Length; qq++)
                                {
                                    if (headOrder[qq] == ii)
                                    {
                                        mainind = qq;
                                        break;
                                    }
                                }
                                int dt = headDataType[ii];
                                if (dt == 1)
                                {
                                    string[] newArr = current.StringColumns[mainind];
                                    string[] groupArr = newtable.StringColumns[ii];
                                    foreach (int jj in VectorCopyHa)
                                    {
                                        groupArr[j * cols0 + jj] = newArr[j];
                                    }
                                }
                                else if (dt == 2)
                                {
                                    double?[] newArr = current.NumberColumns[mainind];
                                    double?[] groupArr = newtable.NumberColumns[ii];
                                    foreach (int jj in VectorCopyHa)
                                    {
                                        groupArr[j * cols0 + jj] = newArr[j];
                                    }
                                }
                                else if (dt == 3)
                                {
                                    DateTime?[] newArr = current.DateColumns[mainind];
                                    DateTime?[] groupArr = newtable.DateColumns[ii];
                                    foreach (int jj in VectorCopyHa)
                                    {
                                        groupArr[j * cols0 + jj] = newArr[j];
                                    }
                                }
                            }
                        }
                    }

                    // The expanded table is passed through CopyWithoutBlanks(true, false), and the
                    // returned table becomes the current table.
                    Tables[aeCore.AeCurrentTable] = newtable.CopyWithoutBlanks(true, false);
                }
            }

            // This line is reached by every mode that completes and also when no mode key is
            // present; null means success.
            return null;
        }
    }
}
