/*
 * Runs a query in stages and keeps the named parameters those stages read. A run starts from an
 * import command: the connector returns script lines, which run against a cleared parameter store
 * and a reset table set. If that run leaves a current table, the record is passed through the
 * sheet and a popup, and RunPivotAndWriteAsync later runs the record's function, pivot, arrange,
 * filter, sort, top and text-file sections in turn. Tables, ParameterData, CurrentRecord and the
 * run flags are instance state shared by these calls. The typed getters read a parameter stored as
 * a string or a list of strings and return a string, int, list, CSV text or date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static PririTia.aeCore;

namespace PririTia
{
    /// <summary>
    /// Provides methods for running queries, applying their pivot and output steps, and managing query parameters.
    /// </summary>
    public partial class aeQuery
    {

        #region Entry Point
        internal aeQueryRecord QueryRecord;
        /// <summary>
        /// Set by runTargetQueryAsync before the popup opens and returned after it, so whatever
        /// record the popup leaves here becomes the result of the run.
        /// </summary>
        internal aeQueryRecord CurrentRecord { get; set; }
        internal string QueryText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the aeQuery instance is currently busy executing
        /// a query.
        /// </summary>
        internal bool IsBusy { get; set; } = false;

        /// <summary>
        /// Gets the core engine instance used by this query.
        /// </summary>
        internal aeCore Ae5q1bQ1g => Core;
        /// <summary>
        /// Assigned once by the constructor; Ae5q1bQ1g returns this same instance.
        /// </summary>
        internal aeCore Core = null;

        /// <summary>
        /// Gets or sets the dictionary of named tables used for query execution.
        /// </summary>
        internal Dictionary<string, aeTable> Tables { get; set; } = new Dictionary<string, aeTable>();

        /// <summary>
        /// Starts at -1; it is not read or written by the methods in this class.
        /// </summary>
        internal int TableIndex = -1;
        /// <summary>
        /// Gets or sets a list of all non fatal warnings.
        /// </summary>
        internal List<string> Warnings = new List<string>();
        /// <summary>
        /// Names of the record's optional sections; the run order itself is fixed by the list built
        /// in RunPivotAndWriteAsync.
        /// </summary>
        private List<string> SectionNames = new List<string>() { "Arrange", "Pivot", "Filter", "Sort", "Top", "WriteToTextFile" };

        /// <summary>
        /// Gets or sets a list of all vairbale names that used in the query function.
        /// </summary>
        public List<string> Parameters = new List<string>();

        /// <summary>
        /// Gets or sets a list of updated parameters.
        /// </summary>
        public List<string> UpdatedParameters = new List<string>();

        /// <summary>
        /// Gets or sets the parameter values by name.
        /// </summary>
        public Dictionary<string, object> ParameterData { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Set true when either RunAsync overload starts an import and set back to false when
        /// RunPivotAndWriteAsync begins.
        /// </summary>
        internal bool RunRequested = false;
        /// <summary>
        /// Cleared at the start of RunPivotAndWriteAsync and copied into the record's Aeq6vV4q when
        /// it finishes, so a message left by an earlier run is not carried over.
        /// </summary>
        internal string RunMessage = null;

        internal aeQuery(aeCore ae)
        {
            Core = ae;
        }
        /// <summary>
        /// Runs an import command given as plain text and builds a new record from it. Cancellation
        /// is checked after each await, and each cancellation exit returns the record with
        /// AeStrings[0] as its status.
        /// </summary>
        internal async Task<aeQueryRecord> RunAsync(string ImportCmd, CancellationTokenSource cts)
        {
            var target = new aeQueryRecord();

            if (cts.IsCancellationRequested)
            {
                target.Status = AeStrings[0];
                return target;
            }

            // Without an import command nothing is run and the record carries AeStrings[86] as its
            // status.
            if (string.IsNullOrEmpty(ImportCmd))
            {
                target.Status = AeStrings[86];
                return target;
            }

            RunRequested = true;

            var cmds = new List<string>();
            // The connector returns the script lines for the query; cmds is passed empty because
            // this overload has no earlier function text.
            var lines = await RunConnectorCommandAsync(ImportCmd, cmds, cts);
            if (cts.IsCancellationRequested)
            {
                target.Status = AeStrings[0];
                return target;
            }

            string err;
            // A reply made of exactly one line starting with "!" is an error message, not a
            // script: it becomes the status, and the lines are cleared so no script text is stored
            // in Function.
            if (lines != null && lines.Count == 1 && lines[0] != null && lines[0].StartsWith("!"))
            {
                err = lines[0];
                lines.Clear();
            }
            else
            {
                // Parameters and tables are reset before the script runs, so it starts from an
                // empty store with one empty current table.
                ParameterData.Clear();
                ResetTables();
                err = await RunScriptAsync(lines, false, cts);
                if (cts.IsCancellationRequested)
                {
                    // The sheet is cleared even on cancellation, so a half-built view is not left
                    // on screen.
                    await RefreshViewAsync(cts);
                    target.Status = AeStrings[0];
                    return target;
                }
            }

            // The record keeps the script text as returned by the connector, not the import
            // command.
            target.Function = aeCore.AeJoinLines(lines);
            // A run counts as failed both when an error text came back and when the script removed
            // the current table, since the popup step needs that table.
            if (!string.IsNullOrEmpty(err) || !Tables.ContainsKey(aeCore.AeCurrentTable))
            {
                ResetTables();
                target.Status = err;
                await RefreshViewAsync(cts);
                return target;
            }

            // Only a successful script reaches the popup; runTargetQueryAsync may hand back a
            // different record than the one passed in.
            target = await runTargetQueryAsync(target, cts);
            if (cts.IsCancellationRequested)
            {
                target.Status = AeStrings[0];
                return target;
            }
            await RefreshViewAsync(cts);

            return target;
        }

        /// <summary>
        /// Asynchronously executes the specified query and returns the result.
        /// </summary>
        /// <param name="target">The query record to execute. Must contain the import command in its Function property.</param>
        /// <param name="cts">A cancellation token source used to cancel the query execution.  If the token is canceled, the operation
        /// will be terminated early.</param>
        /// <returns>A <see cref="aeQueryRecord"/> containing the results of the query. If the query is canceled, the
        /// returned record will have its <see cref="aeQueryRecord.Status"/> property set to a cancellation status.</returns>
        internal async Task<aeQueryRecord> RunAsync(aeQueryRecord target, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested)
            {
                target.Status = AeStrings[0];
                return target;
            }

            RunRequested = true;

            // The import command is taken from the record's function text: every line is checked
            // for the AeStrings[87] prefix (ignoring case), the prefix is cut off, and if several
            // lines match the last one wins.
            var ImportCmd = string.Empty;
            var cmds = new List<string>();
            if (!string.IsNullOrEmpty(target.Function))
            {
                cmds = target.Function.Split(Environment.NewLine, StringSplitOptions.None).ToList();
                foreach (var cmd in cmds)
                {
                    if (cmd.StartsWith(AeStrings[87], StringComparison.OrdinalIgnoreCase))
                        ImportCmd = cmd.Substring(AeStrings[87].Length);
                }
            }

            if (string.IsNullOrEmpty(ImportCmd))
            {
                target.Status = AeStrings[86];
                return target;
            }

            // Unlike the text overload, all lines of the existing function are passed to the
            // connector along with the command.
            var lines = await RunConnectorCommandAsync(ImportCmd, cmds, cts);
            if (cts.IsCancellationRequested)
            {
                target.Status = AeStrings[0];
                return target;
            }

            string err;
            if (lines != null && lines.Count == 1 && lines[0] != null && lines[0].StartsWith("!"))
            {
                err = lines[0];
                lines.Clear();
            }
            else
            {
                ParameterData.Clear();
                ResetTables();
                err = await RunScriptAsync(lines, false, cts);
                if (cts.IsCancellationRequested)
                {
                    await RefreshViewAsync(cts);
                    target.Status = AeStrings[0];
                    return target;
                }
            }

            // If joining the returned lines yields null, the previous function text is kept
            // instead of being lost.
            target.Function = aeCore.AeJoinLines(lines) ?? target.Function;
            if (!string.IsNullOrEmpty(err) || !Tables.ContainsKey(aeCore.AeCurrentTable))
            {
                ResetTables();
                target.Status = err;
                await RefreshViewAsync(cts);
                return target;
            }

            target = await runTargetQueryAsync(target, cts);
            if (cts.IsCancellationRequested)
            {
                target.Status = AeStrings[0];
                return target;
            }
            await RefreshViewAsync(cts);

            return target;
        }

        /// <summary>
        /// Shows the sheet, then opens a popup of 700 by 800 for CurrentRecord and returns whatever
        /// record is in CurrentRecord once the popup call completes.
        /// </summary>
        internal async Task<aeQueryRecord> runTargetQueryAsync(aeQueryRecord target, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return target;
            CurrentRecord = target;

            await PrepareViewAsync(cts);

            await OpenPopupAsync(AeStrings[88], null, 700d, 800d, cts);
            if (cts.IsCancellationRequested) return target;

            return CurrentRecord;
        }

        /// <summary>
        /// Runs the record's stored sections as scripts in a fixed order and stamps the result on
        /// the record. Whatever happens, the finally block keeps only system parameters, resets the
        /// tables, copies RunMessage, sets LastRun and writes the final status, so the record
        /// always leaves with a status.
        /// </summary>
        internal async Task<aeQueryRecord> RunPivotAndWriteAsync(aeQueryRecord target, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) { target.Status = AeStrings[0]; return target; }
            RunRequested = false;
            RunMessage = null;

            string err = null;
            try
            {
                // Order of execution: Function, Pivot, Arrange, Filter, Sort, Top,
                // WriteToTextFile; each non-empty section is split into lines and empty ones are
                // skipped.
                var cmdList = new List<List<string>>();
                if (!string.IsNullOrEmpty(target.Function)) cmdList.Add(aeCore.AeSplitLines(target.Function));
                if (!string.IsNullOrEmpty(target.Pivot)) cmdList.Add(aeCore.AeSplitLines(target.Pivot));
                if (!string.IsNullOrEmpty(target.Arrange)) cmdList.Add(aeCore.AeSplitLines(target.Arrange));
                if (!string.IsNullOrEmpty(target.Filter)) cmdList.Add(aeCore.AeSplitLines(target.Filter));
                if (!string.IsNullOrEmpty(target.Sort)) cmdList.Add(aeCore.AeSplitLines(target.Sort));
                if (!string.IsNullOrEmpty(target.Top)) cmdList.Add(aeCore.AeSplitLines(target.Top));
                if (!string.IsNullOrEmpty(target.WriteToTextFile)) cmdList.Add(aeCore.AeSplitLines(target.WriteToTextFile));
                // Each section runs against the tables and parameters left by the one before, and
                // the first section to return an error stops the rest.
                foreach (var cmd in cmdList)
                {
                    err = await RunScriptAsync(cmd, false, cts);
                    // A cancel that produced no error text is still turned into the cancellation
                    // status, so the loop stops and the record does not report success.
                    if (cts.IsCancellationRequested && string.IsNullOrEmpty(err)) err = AeStrings[0];
                    if (!string.IsNullOrEmpty(err))
                    {
                        target.Status = err;
                        break;
                    }
                }
                // Returning from inside try still runs the finally block, which sets the final
                // status from err.
                return target;
            }
            catch (Exception ex)
            {
                // An exception is shown as a toast and turned into an error text with the
                // exception prefix; the finally block then writes it as the status.
                aeCore.AeToast(AeStrings[89], ex);
                err = aeCore.AeExceptionPrefix + ex.Message;
            }
            finally
            {
                // Parameters whose keys start with AeMarker survive the run; all others are
                // dropped.
                KeepSystemParameters();
                ResetTables();
                target.Aeq6vV4q = RunMessage;
                target.LastRun = DateTime.Now;
                // Any empty error text, including no error at all, is reported as AeOk.
                target.Status = string.IsNullOrEmpty(err) ? aeCore.AeOk : err;
            }
            return target;
        }

        /// <summary>
        /// Returns whatever ShowSheet returns when a query parent exists, and false otherwise.
        /// </summary>
        internal async Task<bool> PrepareViewAsync(CancellationTokenSource cts)
        {
            if (aeCore.AeQueryParent != null)
            {
                var res = aeCore.AeQueryParent.ShowSheet();
                // The 50 ms pause lets the sheet finish showing before the popup is opened.
                await Task.Delay(50); // Give extra time after navigation
                return res;
            }
            await Task.Yield(); // Free thread time
            return false;
        }

        /// <summary>
        /// Returns the result of ClearSheet when a query parent exists, and false otherwise; the
        /// token is not checked here.
        /// </summary>
        internal async Task<bool> RefreshViewAsync(CancellationTokenSource cts)
        {
            if (aeCore.AeQueryParent != null)
            {
                return aeCore.AeQueryParent.ClearSheet();
            }
            await Task.Yield(); // Free thread time
            return false;
        }

        /// <summary>
        /// Leaves exactly one empty table, under AeCurrentTable; RunAsync checks for that key and
        /// brace parameters read columns from it.
        /// </summary>
        internal void ResetTables()
        {
            Tables.Clear();
            Tables.Add(aeCore.AeCurrentTable, new aeTable(this));
        }
        #endregion Entry Point
        #region Support

        /// <summary>
        /// Replaces the target's columns with copies of the source's columns in the same order and
        /// with the same names. Column type 1 is strings, 2 nullable numbers, 3 nullable dates; any
        /// other type becomes a header-only column with no data.
        /// </summary>
        internal void CopyTable(aeTable source, aeTable target)
        {
            target.Clear();
            for (int c = 0, count = source.ColumnNames.Count; c < count; c++)
            {
                if (source.GetColumnType(c) == 1)
                {
                    // The array is cloned so the target gets its own array and later changes to
                    // one table's column do not show in the other.
                    var strings = (string[])source.GetStringColumn(c).Clone();
                    target.addColumn(strings, source.GetColumnName(c));
                }
                else if (source.GetColumnType(c) == 2)
                {
                    var values = (double?[])source.GetNumberColumn(c).Clone();
                    target.addColumn(values, source.GetColumnName(c));
                }
                else if (source.GetColumnType(c) == 3)
                {
                    var values = (DateTime?[])source.GetDateColumn(c).Clone();
                    target.addColumn(values, source.GetColumnName(c));
                }
                else
                    target.addHeaderColumn(source.GetColumnName(c));
            }
        }
        #endregion
        #region Parameters
        /// <summary>
        /// Stores the caller's list itself, not a copy, and always returns true.
        /// </summary>
        public bool SetUpdatedParameters(List<string> parameters)
        {
            UpdatedParameters = parameters;
            return true;
        }

        /// <summary>
        /// Closes the popup whose window is being destroyed. The handler is async void, so every
        /// exception, including a failed cast of the sender or its page, is caught here.
        /// </summary>
        private async void OnPopupWindowDestroying(object sender, EventArgs e)
        {
            try
            {
                var popup = (PopupWindow)((Microsoft.Maui.Controls.Window)sender).Page;
                await popup.Close();
            }
            catch
            {
            }
        }

        public string CoreInfo
        {
            get { return aeCore.Ae7qxx7y; }
        }

        /// <summary>
        /// Builds a new dictionary holding only keys that start with AeMarker (ordinal match) and
        /// replaces ParameterData with it; null keys are skipped.
        /// </summary>
        private void KeepSystemParameters()
        {
            if (ParameterData != null)
            {
                var kept = new Dictionary<string, object>();
                foreach (string key in ParameterData.Keys)
                {
                    if (key != null && key.StartsWith(aeCore.AeMarker, StringComparison.Ordinal)) kept.Add(key, ParameterData[key]);
                }
                ParameterData = kept;
            }
        }

        /// <summary>
        /// Reads a "key=value" declaration into 'ParameterData'.
        /// A value in braces takes the value of a system parameter or the column of the current table it names.
        /// A key declared again collects its values into a list.
        /// </summary>
        /// <param name="s">The declaration.</param>
        /// <returns>Always null.</returns>
        private string ParseParameterDeclaration(string s)
        {
            // No '=' (index -1) or '=' as the first character (index 0) means there is no key, so
            // the declaration is ignored.
            int i = s.IndexOf('=');
            if (i < 1)
            {
                return null;
            }
            else
            {
                string k = s.Substring(0, i);
                // Everything after the first '=' is the value, which may be empty or contain more
                // '=' signs; for "a=b=c" the key is "a" and the value "b=c".
                string v = s.Substring(i + 1, s.Length - i - 1);
                if (string.IsNullOrWhiteSpace(k))
                {
                    return null;
                }
                else
                {
                    // These three keys always take the new value as one string, replacing the old
                    // one rather than collecting values.
                    if (k == AeStrings[95] || k == AeStrings[96] || k == AeStrings[97])
                    {
                        ParameterData.Remove(k);
                        ParameterData.Add(k, v);
                    }
                    else if (v.StartsWith('{') && v.EndsWith('}'))
                    {
                        // A braced value is first matched against system parameters: for each key
                        // starting with AeMarker, the key without its first character is wrapped
                        // in braces and looked for inside the value.
                        bool gotResult = false;
                        foreach (var key in ParameterData.Keys)
                        {
                            if (!string.IsNullOrEmpty(key) && key.StartsWith(aeCore.AeMarker, StringComparison.Ordinal))
                            {
                                var txt = "{" + key.Substring(1) + "}";
                                if (v.Contains(txt))
                                {
                                    gotResult = true;
                                    // A list is stored as the same list instance and a string is
                                    // wrapped in a one-item list. When the match holds any other
                                    // type, gotResult is still set but nothing is stored, so the
                                    // declared key keeps its earlier value.
                                    var value = ParameterData[key];
                                    if (value.GetType() == typeof(List<string>))
                                    {
                                        ParameterData.Remove(k);
                                        ParameterData.Add(k, value);
                                        break;
                                    }
                                    else if (value.GetType() == typeof(string))
                                    {
                                        ParameterData.Remove(k);
                                        var buf = new List<string>();
                                        buf.Add(value as string);
                                        ParameterData.Add(k, buf);
                                        break;
                                    }
                                }
                            }
                        }
                        // With no system parameter matched, the value is matched as "{ColumnName}"
                        // against the current table's columns, and the first matching column is
                        // stored as a list of its values converted to text.
                        if (!gotResult)
                        {
                            List<string> buf = new List<string>();
                            var table = Tables[aeCore.AeCurrentTable];
                            for (int col = 0, m = table.ColumnNames.Count; col < m; col++)
                            {
                                var txt = "{" + table.GetColumnName(col) + "}";
                                if (v.Contains(txt))
                                {
                                    gotResult = true;
                                    var strings = table.GetColumnAsStrings(col);
                                    buf = strings.ToList();
                                    ParameterData.Remove(k);
                                    ParameterData.Add(k, buf);
                                    break;
                                }
                            }
                        }
                        // A braced value that names neither a system parameter nor a column is
                        // stored as literal text, braces included.
                        if (!gotResult)
                        {
                            ParameterData.Remove(k);
                            ParameterData.Add(k, v);
                        }
                    }
                    else
                    {
                        // A repeated plain key collects values in order: "x=5" then "x=6" leaves
                        // ["5","6"], and a third "x=7" gives ["5","6","7"].
                        if (ParameterData.TryGetValue(k, out object vA))
                        {
                            if (vA.GetType() == typeof(string))
                            {
                                var buf = new List<string>();
                                buf.Add((string)vA);
                                buf.Add(v);
                                ParameterData.Remove(k);
                                ParameterData.Add(k, buf);
                            }
                            else if (vA.GetType() == typeof(List<string>))
                            {
                                // A new list is built, so a list shared with another parameter is
                                // not changed by the added value.
                                var buf = new List<string>((List<string>)vA);
                                buf.Add(v);
                                ParameterData.Remove(k);
                                ParameterData.Add(k, buf);
                            }
                        }
                        else
                            ParameterData.Add(k, v);
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Get string from ParameterData.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        internal string GetString(string name)
        {
            // A missing key or a null value reads as an empty string; a list gives its first item
            // (or empty if the list is empty), and any other type gives its ToString text.
            if (ParameterData.TryGetValue(name, out object vA))
            {
                if (vA == null)
                    return string.Empty;
                else if (vA.GetType() == typeof(string))
                    return (string)vA;
                else if (vA.GetType() == typeof(List<string>))
                {
                    if (((List<string>)vA).Count() > 0)
                        return ((List<string>)vA)[0];
                    else
                        return string.Empty;
                }
                else
                    return vA.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Same as GetString(name), except that a DateTime value is formatted with the given format
        /// instead of its default text.
        /// </summary>
        internal string GetString(string name, string format)
        {
            if (ParameterData.TryGetValue(name, out object vA))
            {
                if (vA == null)
                    return string.Empty;
                else if (vA.GetType() == typeof(string))
                    return (string)vA;
                else if (vA.GetType() == typeof(List<string>))
                {
                    if (((List<string>)vA).Count() > 0)
                        return ((List<string>)vA)[0];
                    else
                        return string.Empty;
                }
                else if (vA.GetType() == typeof(DateTime))
                    return ((DateTime)vA).ToString(format);
                else
                    return vA.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// True only for a string value equal to AeStrings[98], ignoring case; a list is never read
        /// as a flag, even if its first item matches.
        /// </summary>
        internal bool IsFlagSet(string name)
        {
            if (ParameterData.TryGetValue(name, out object vA))
            {
                if ((vA as string)?.Equals(AeStrings[98], StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    return true;
                }
            }
            return false;
        }

        internal bool HasParameter(string name)
        {
            return ParameterData.ContainsKey(name);
        }

        /// <summary>
        /// A string is parsed as an int; a list gives the first item that parses, so ["a","7","9"]
        /// gives 7; an int is returned as is. Anything missing or unparsable gives 0.
        /// </summary>
        internal int GetInt(string name)
        {
            if (ParameterData.TryGetValue(name, out object vA))
            {
                if (vA.GetType() == typeof(string))
                {
                    var vResult = int.TryParse((string)vA, out int vValue);
                    if (vResult)
                        return vValue;
                    else
                        return 0;
                }
                else if (vA.GetType() == typeof(List<string>))
                {
                    foreach (string txt in (List<string>)vA)
                    {
                        var vResult = int.TryParse(txt, out int vValue);
                        if (vResult)
                            return vValue;
                    }
                    return 0;
                }
                else if (vA.GetType() == typeof(int))
                {
                    return (int)vA;
                }
            }
            return 0;
        }

        /// <summary>
        /// Every value that parses as an int is kept in order and the rest are dropped, so
        /// ["1","x","3"] gives [1,3]; a stored List&lt;int&gt; is returned as the same instance.
        /// </summary>
        internal List<int> GetIntList(string name)
        {
            if (ParameterData.TryGetValue(name, out object vA))
            {
                if (vA.GetType() == typeof(string))
                {
                    var vResult3 = new List<int>();
                    var vResult = int.TryParse((string)vA, out int vValue);
                    if (vResult) vResult3.Add(vValue);
                    return vResult3;
                }
                else if (vA.GetType() == typeof(List<string>))
                {
                    var vResult3 = new List<int>();
                    foreach (string txt in (List<string>)vA)
                    {
                        var vResult = int.TryParse(txt, out int vValue);
                        if (vResult) vResult3.Add(vValue);
                    }
                    return vResult3;
                }
                else if (vA.GetType() == typeof(int))
                {
                    var vResult3 = new List<int>();
                    vResult3.Add((int)vA);
                    return vResult3;
                }
                else if (vA.GetType() == typeof(List<int>))
                {
                    return (List<int>)vA;
                }
                else
                    return new List<int>();
            }
            else
            {
                return new List<int>();
            }
        }

        /// <summary>
        /// A single string is wrapped in a new one-item list, but a stored list is returned as the
        /// same instance, so changing the result changes the parameter.
        /// </summary>
        internal List<string> GetStringList(string name)
        {
            if (ParameterData.TryGetValue(name, out object vA))
            {
                if (vA.GetType() == typeof(string))
                {
                    var vResult = new List<string>();
                    vResult.Add((string)vA);
                    return vResult;
                }
                else if (vA.GetType() == typeof(List<string>))
                {
                    return (List<string>)vA;
                }
                else
                    return new List<string>();
            }
            else
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// A list is joined with commas, each item quoted by QuoteCsv, so ["a","b,c"] gives
        /// a,"b,c". An empty list leaves vAb null and gives an empty string.
        /// </summary>
        internal string GetCsv(string name)
        {
            if (ParameterData.TryGetValue(name, out object vA))
            {
                if (vA.GetType() == typeof(string))
                {
                    return (string)vA;
                }
                else if (vA.GetType() == typeof(List<string>))
                {
                    List<string> vAa = (List<string>)vA;
                    string vAb = null;
                    foreach (var v in vAa)
                    {
                        if (vAb != null)
                            vAb += ",";
                        vAb += QuoteCsv(v);
                    }
                    return vAb ?? string.Empty;
                }
                else
                    return string.Empty;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Items containing a comma or quote are wrapped in quotes and each inner quote is doubled,
        /// so say "hi" becomes "say ""hi""". Other text is returned unchanged.
        /// </summary>
        internal string QuoteCsv(string v)
        {
            if (v.Contains('"') || v.Contains(','))
                return "\"" + v.Replace("\"", "\"\"") + "\"";
            else
                return v;
        }


        /// <summary>
        /// Picks the date text for a query in order of priority: the fixed text parameter, then the
        /// relative date parameter, then the date parameter (AeStrings[101], falling back to
        /// AeStrings[102]), and finally the default AeStrings[116]. Returns null if cancellation
        /// was already requested.
        /// </summary>
        internal async Task<string> GetDateTextAsync(string format, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested)
            {
                return null;
            }

            string fixedText = GetString(AeStrings[99]);
            string relativeDate = GetString(AeStrings[100]);
            string dateText = GetString(AeStrings[101], format);
            if (string.IsNullOrEmpty(dateText)) dateText = GetString(AeStrings[102], format);

            // A non-empty fixed text wins over any date setting, even when a relative date is also
            // given.
            if (!string.IsNullOrEmpty(fixedText))
            {
                return fixedText;
            }
            else if (!string.IsNullOrEmpty(relativeDate))
            {
                DateTime today = DateTime.Today;
                if (relativeDate.Equals(AeStrings[103], StringComparison.Ordinal))
                {
                    return today.ToString(format);
                }
                else if (relativeDate.Equals(AeStrings[104], StringComparison.Ordinal))
                {
                    return today.AddDays(-1).ToString(format);
                }
                else if (relativeDate.Equals(AeStrings[105], StringComparison.Ordinal))
                {
                    // DayOfWeek counts Sunday as 0, so this goes back to the Sunday of the current
                    // week: on a Wednesday (3) the offset is -3.
                    int offset = 0 - (int)today.DayOfWeek;
                    return today.AddDays(offset).ToString(format);
                }
                else if (relativeDate.Equals(AeStrings[106], StringComparison.Ordinal))
                {
                    // Goes back to the Monday of the current week: Wednesday gives 1-3 = -2. On
                    // Sunday the offset is 1, so 7 is taken off to reach the Monday six days back
                    // instead of the next day.
                    int offset = 1 - (int)today.DayOfWeek;
                    if (offset > 0) offset -= 7;
                    return today.AddDays(offset).ToString(format);
                }
                else if (relativeDate.StartsWith(AeStrings[107], StringComparison.Ordinal))
                {
                    // Goes back to the first of the current month: on the 15th the offset is -14.
                    int offset = 1 - today.Day;
                    return today.AddDays(offset).ToString(format);
                }
                else if (relativeDate.StartsWith(AeStrings[108], StringComparison.Ordinal))
                {
                    // Months 1-3, 4-6, 7-9 and 10-12 start their quarters on the first of January,
                    // April, July and October; for example May gives 1 April of this year.
                    int vMonth = today.Month;
                    if (vMonth < 4)
                    {
                        return new DateTime(today.Year, 1, 1).ToString(format);
                    }
                    else if (vMonth < 7)
                    {
                        return new DateTime(today.Year, 4, 1).ToString(format);
                    }
                    else if (vMonth < 10)
                    {
                        return new DateTime(today.Year, 7, 1).ToString(format);
                    }
                    else
                    {
                        return new DateTime(today.Year, 10, 1).ToString(format);
                    }
                }
                else if (relativeDate.StartsWith(AeStrings[109], StringComparison.Ordinal))
                {
                    return new DateTime(today.Year, 1, 1).ToString(format);
                }
                else if (relativeDate.Equals(AeStrings[110], StringComparison.Ordinal))
                {
                    // The same Sunday as the current-week case, moved back seven more days.
                    int offset = 0 - (int)today.DayOfWeek;
                    return today.AddDays(offset - 7).ToString(format);
                }
                else if (relativeDate.Equals(AeStrings[111], StringComparison.Ordinal))
                {
                    // The same Monday as the current-week case, moved back seven days; on a
                    // Wednesday that is -2 - 7 = -9 days.
                    int offset = 1 - (int)today.DayOfWeek;
                    if (offset > 0) offset -= 7;
                    return today.AddDays(offset - 7).ToString(format);
                }
                else if (relativeDate.Equals(AeStrings[112], StringComparison.Ordinal))
                {
                    // Goes to the first of this month before taking off a month, so from 31 March
                    // the result is 1 February, and the day can never fall outside the shorter
                    // month.
                    int offset = 1 - today.Day;
                    return today.AddDays(offset).AddMonths(-1).ToString(format);
                }
                else if (relativeDate.StartsWith(AeStrings[113], StringComparison.Ordinal))
                {
                    // Start of the previous quarter; in months 1 to 3 that is 1 October of the
                    // year before.
                    int vMonth = today.Month;
                    if (vMonth < 4)
                    {
                        return new DateTime(today.Year - 1, 10, 1).ToString(format);
                    }
                    else if (vMonth < 7)
                    {
                        return new DateTime(today.Year, 1, 1).ToString(format);
                    }
                    else if (vMonth < 10)
                    {
                        return new DateTime(today.Year, 4, 1).ToString(format);
                    }
                    else
                    {
                        return new DateTime(today.Year, 7, 1).ToString(format);
                    }
                }
                else if (relativeDate.StartsWith(AeStrings[114], StringComparison.Ordinal))
                {
                    return new DateTime(today.Year - 1, 1, 1).ToString(format);
                }
            }
            else if (!string.IsNullOrEmpty(dateText))
            {
                // A date text containing '!' is a reference and is resolved asynchronously; any
                // other text is returned unchanged, without applying format.
                if (dateText.Contains('!'))
                {
                    return await ResolveReferenceAsync(dateText, AeStrings[115], cts);
                }
                return dateText;
            }
            return AeStrings[116];
        }
        #endregion
    }
}
