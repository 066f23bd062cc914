/*
 * Runs a chain of table-changing scripts for a popup window, one stage after another: pivot,
 * arrange and filter, then sort, top and write-to-file. Each stage keeps its script as a list of
 * text lines. A Read method parses those lines into the selection properties, a Build method
 * writes the selections back as lines, and a Run method passes the lines to the window's engine.
 * LoadPageAsync copies OutputTable into the engine's current table and then runs Read and Run for
 * each stage in turn, stopping at the first failure, so each Read takes column names from the
 * current table as the previous run left it. BuildScriptsAsync rebuilds every stage's lines in the
 * same order. OnInitialized finds the window in a shared queue keyed by the page's relative path,
 * and the other methods use PW without checking it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Microsoft.AspNetCore.Components;

namespace PririTia
{
    public partial class QuickFunctions : ComponentBase
    {
        /// <summary>
        /// Every assignment raises PropertyChanged, even when the new value equals the old one.
        /// </summary>
        internal bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; OnPropertyChanged("IsBusy"); }
        }
        /// <summary>
        /// The window that OnInitialized takes from the queue for this page; every engine and table
        /// access below goes through it.
        /// </summary>
        private   PopupWindow?                     PW;
        /// <summary>
        /// The source table for the chain; LoadPageAsync copies it through the engine into a new
        /// table, and that new table becomes the current one.
        /// </summary>
        private   aeTable?                         OutputTable;

        /// <summary>
        /// Event for notification of property changes
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Notification of property changes
        /// </summary>
        /// <param name="name"></param>
        protected void OnPropertyChanged([CallerMemberName] string? name = null)
        {
            // A null name raises no event; callers that omit the argument get their own member
            // name through CallerMemberName.
            if ( name != null )
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Startup initialization
        /// </summary>
        protected override void OnInitialized()
        {
            // The base URI prefix is replaced by "/", leaving only the page's relative path, which
            // is the key into the shared window queue.
            pageUrl = NavigationManager.Uri.Replace(NavigationManager.BaseUri, @"/");
            // When no window is queued under this path, PW, window and windowItems are not
            // assigned here.
            if ( aeCore.AeWindowQueue.ContainsKey(pageUrl) )
            {
                PW = aeCore.AeWindowQueue[pageUrl];
                window = PW;
                windowItems = PW.Items;
            }
        }

        /// <summary>
        /// Resets the status text, installs a fresh copy of the output table and replays every
        /// stage's saved script against it; the final error, or null, ends up in both StatusMessage
        /// and status.
        /// </summary>
        private async Task LoadPageAsync(System.Threading.CancellationTokenSource cts)
        {
            // The description stays as the status text unless an error comes back.
            StatusMessage = description;

            string? error = null;
            try
            {
                // Copy the table assigned to the output window as the current table
                var table = new aeTable();
                // The engine copies OutputTable into the new table, so every script that follows
                // works on the copy.
                PW!.Engine.CopyTable(OutputTable, table);
                // Putting the copy in the current-table slot is what each later Read and Run reads
                // from.
                PW.Engine.Tables[aeCore.AeCurrentTable] = table;

                // Each stage continues only when its Read returned true and its Run returned an
                // empty error; a Read that returns false ends the chain with error still null, so
                // no message is shown.
                if ( await ReadPivotScriptAsync() )
                {
                    error = await RunPivotScriptAsync(cts);
                    if ( String.IsNullOrEmpty(error) )
                    {
                        if ( await ReadArrangeScriptAsync() )
                        {
                            error = await RunArrangeScriptAsync(cts);
                            if ( String.IsNullOrEmpty(error) )
                            {
                                if ( ReadFilterScript() )
                                {
                                    error = await RunFilterScriptAsync(cts);
                                    if ( String.IsNullOrEmpty(error) )
                                    {
                                        if ( ReadSortScript() )
                                        {
                                            error = await RunSortScriptAsync(cts);
                                            if ( String.IsNullOrEmpty(error) )
                                            {
                                                if ( ReadTopScript() )
                                                {
                                                    error = await RunTopScriptAsync(cts);
                                                    if ( String.IsNullOrEmpty(error) )
                                                    {
                                                        // The write stage is only parsed here; nothing in
                                                        // this chain runs it.
                                                        ReadWriteToTextFileScript();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch ( Exception e )
            {
                // Any exception from a stage becomes the error text, which ends the remaining
                // stages.
                error = e?.Message;
            }
            // StatusMessage changes only for a real error, but status is always overwritten, so a
            // clean run sets it back to null.
            if ( !String.IsNullOrEmpty(error) )
                StatusMessage = error;

            status = error;
        }

        /// <summary>
        /// Rebuilds the lines of every stage from the current selections, in the same order in
        /// which LoadPageAsync runs them, then clears status.
        /// </summary>
        private async Task BuildScriptsAsync()
        {
            await BuildPivotScriptAsync();
            await BuildArrangeScriptAsync();
            await BuildFilterScriptAsync();
            await BuildSortScriptAsync();
            BuildTopScript();
            BuildWriteToTextFileScript();
            status = null;
        }

        /// <summary>
        /// Parses the saved pivot lines into PivotByName, the pivot column, the value column, the
        /// keep-columns and the aggregation, and fills the lists offered for them. It returns false
        /// only when parsing throws.
        /// </summary>
        private async Task<bool> ReadPivotScriptAsync()
        {
            var argumentList = new List<string>();
            var columnList = new List<string>();
            var columnNameList = new List<string>();
            // Stays noPivot unless a saved line names the column to pivot on.
            string selectedColumn = noPivot;
            string? defaultColumn = null;

            // Is there an existing compiled version?
            if ( pivot.Count > 0 )
            {
                // Existing compiled function
                if ( pivot.Contains(aeCore.AeStrings[1310]) )
                {
                    // The naming mode depends on which marker line the saved script contains.
                    // BuildPivotScriptAsync writes AeStrings[1312] only in by-name mode, so a
                    // letter-mode script has no marker and reaches the final else, which gives
                    // false.
                    PivotByName = false;
                }
                else if ( pivot.Contains(aeCore.AeStrings[1311]) )
                {
                    PivotByName = true;
                }
                else if ( pivot.Contains(aeCore.AeStrings[1312]) )
                {
                    PivotByName = true;
                }
                else
                {
                    PivotByName = false;
                }
            }
            else
            {
                // New suggested function
                PivotByName = true;
            }

            // Entry 0 is the no-pivot choice, which is why a matched column index i maps to
            // columnList[i + 1] below.
            columnList.Add(noPivot);

            // Column names are keyed by index; this loop walks the keys, while the matching loops
            // below look up the keys 0 through Count - 1.
            var tableColumns = PW!.Engine.Tables[aeCore.AeCurrentTable].ColumnNames;
            foreach ( int i in tableColumns.Keys )
            {
                tableColumns.TryGetValue(i, out var columnName);
                // A blank column name is listed as "~".
                if ( String.IsNullOrEmpty(columnName) )
                    columnName = "~";
                // For column 0 named Price, the label is IndexToLetters(0) followed by " (Price)";
                // letter mode lists these labels instead of bare names.
                string label = aeCore.IndexToLetters(i) + " (" + columnName + ")";
                if ( PivotByName )
                {
                    columnList.Add(columnName);
                    columnNameList.Add(columnName);
                }
                else
                {
                    columnList.Add(label);
                    columnNameList.Add(label);
                }
            }


            if ( pivot.Count > 0 )
            {
                try
                {
                    // Lines are handled in script order. BuildPivotScriptAsync writes the
                    // value-column line before the aggregation line, so the saved aggregation
                    // replaces the default that SuggestAggregations picks.
                    foreach ( string tempStr in pivot )
                    {
                        // Get the column selected as function argument
                        if ( tempStr.StartsWith(aeCore.AeStrings[1313], StringComparison.OrdinalIgnoreCase) )
                        {
                            // The value is everything after the first '='; a line without '='
                            // gives the whole line, because IndexOf returns -1.
                            string value    = tempStr.Substring(tempStr.IndexOf('=') + 1);
                            bool wasFound = false;
                            if ( PivotByName )
                            {
                                // With zero-based input, the column names should exactly match
                                for ( int i = 0; i < tableColumns.Count; i++ )
                                {
                                    // A missing key throws here, and the catch below turns that
                                    // into a false return.
                                    if ( tableColumns[i] == value )
                                    {
                                        wasFound = true;
                                        argumentList.Add(tableColumns[i]);
                                        break;
                                    }
                                }
                                // An argument that matches no column is still kept as written and
                                // is reported through StatusMessage.
                                if ( !wasFound )
                                {
                                    argumentList.Add(value);
                                    StatusMessage = aeCore.AeStrings[1314] + value;
                                }
                            }
                            else
                            {
                                // With letter-based input, the column letter should exactly match
                                for ( int i = 0; i < tableColumns.Count; i++ )
                                {
                                    if ( aeCore.IndexToLetters(i) == value )
                                    {
                                        wasFound = true;
                                        string label = value + " (" + tableColumns[i] + ")";
                                        argumentList.Add(label);
                                        break;
                                    }
                                }
                                if ( !wasFound )
                                {
                                    // An unmatched letter gets the "~" name, the same as a blank
                                    // column.
                                    string label = value + " (~)";
                                    argumentList.Add(label);
                                    StatusMessage = aeCore.AeStrings[1314] + value;
                                }
                            }
                        }
                        // Get the column the function works on
                        else if (tempStr.StartsWith(aeCore.AeStrings[1315], StringComparison.OrdinalIgnoreCase) )
                        {
                            string value    = tempStr.Substring(tempStr.IndexOf('=') + 1);
                            bool wasFound = false;
                            if ( PivotByName )
                            {
                                for ( int i = 0; i < tableColumns.Count; i++ )
                                {
                                    if ( tableColumns[i] == value )
                                    {
                                        wasFound = true;
                                        // The + 1 skips the no-pivot entry at index 0.
                                        selectedColumn = columnList[i + 1];
                                        break;
                                    }
                                }
                                if ( !wasFound )
                                {
                                    // A pivot column that matches nothing is appended, so the
                                    // selection still has an entry in the list.
                                    columnList.Add(value);
                                    selectedColumn = value;
                                    StatusMessage = aeCore.AeStrings[1314] + value;
                                }
                            }
                            else
                            {
                                for ( int i = 0; i < tableColumns.Count; i++ )
                                {
                                    if ( aeCore.IndexToLetters(i) == value )
                                    {
                                        wasFound = true;
                                        selectedColumn = columnList[i + 1];
                                        break;
                                    }
                                }
                                if ( !wasFound )
                                {
                                    string label = value + " (~)";
                                    columnList.Add(label);
                                    selectedColumn = label;
                                    StatusMessage = aeCore.AeStrings[1314] + value;
                                }
                            }
                        }
                        // Save this field as the default value of the argument
                        else if (tempStr.StartsWith(aeCore.AeStrings[1316], StringComparison.OrdinalIgnoreCase) )
                        {
                            string value    = tempStr.Substring(tempStr.IndexOf('=') + 1);
                            bool wasFound = false;
                            // foundCol stays -1 when nothing matches, and SuggestAggregations then
                            // leaves the aggregation list empty unless the type map has that key.
                            int foundCol = -1;
                            if ( PivotByName ){
                                // With zero-based input, the column names should exactly match
                                for ( int i = 0; i < tableColumns.Count; i++ )
                                {
                                    if ( tableColumns[i] == value )
                                    {
                                        wasFound = true;
                                        // In by-name mode columnNameList[i] is the column name
                                        // itself.
                                        defaultColumn = columnNameList[i];
                                        foundCol = i;
                                        break;
                                    }
                                }
                                if ( !wasFound )
                                {
                                    columnNameList.Add(value);
                                    defaultColumn = value;
                                    StatusMessage = aeCore.AeStrings[1314] + value;
                                }
                            }
                            else
                            {
                                // With letter-based input, the column letter should exactly match
                                for ( int i = 0; i < tableColumns.Count; i++ )
                                {
                                    if ( aeCore.IndexToLetters(i) == value )
                                    {
                                        string label = value + " (" + tableColumns[i] + ")";
                                        wasFound = true;
                                        defaultColumn = label;
                                        foundCol = i;
                                        break;
                                    }
                                }
                                if ( !wasFound )
                                {
                                    string label = value + " (~)";
                                    columnNameList.Add(label);
                                    defaultColumn = label;
                                    StatusMessage = aeCore.AeStrings[1314] + value;
                                }
                            }
                            // Rebuilds the aggregation choices from the type of the matched value
                            // column.
                            SuggestAggregations(foundCol);
                        }
                        else if (tempStr.StartsWith(aeCore.AeStrings[1317], StringComparison.OrdinalIgnoreCase) )
                        {
                            string value    = tempStr.Substring(tempStr.IndexOf('=') + 1);
                            // A saved aggregation also switches the pivot options on.
                            PivotAggregation    = value;
                            ShowPivotOptions = true;
                        }
                    }
                }
                catch
                {
                    // Any exception while parsing makes the method return false, which ends
                    // LoadPageAsync without a message.
                    return false;
                }
            }
            else
            {
                // Guess a good default column: the left-most one of type 2
                var columnTypes = PW!.Engine.Tables[aeCore.AeCurrentTable].ColumnTypes;
                // With no saved script, the suggested value column is the left-most one whose type
                // is 2, and the aggregation choices follow that column.
                for ( int i = 0; i < tableColumns.Count; i++ )
                {
                    if ( columnTypes[i] == 2 )
                    {
                        defaultColumn = tableColumns[i];
                        SuggestAggregations(i);
                        break;
                    }
                }

                // Every column becomes a keep-column by name, which suits the by-name mode set for
                // a new script.
                for ( int i = 0; i < tableColumns.Count; i++ )
                {
                    argumentList.Add(tableColumns[i]);
                }
                // When no column has type 2, the first column is used, and SuggestAggregations is
                // not called; an empty table leaves defaultColumn null.
                if ( defaultColumn == null && argumentList.Count > 0 )
                {
                    defaultColumn = argumentList[0];
                }
            }


            bool ok = true;
            // PivotColumnList is replaced only when its count or any entry differs from the newly
            // built list; an identical list is left as it is.
            if ( PivotColumnList.Count != columnList.Count )
            {
                ok = false;
            }
            else
            {
                for ( int i = 0; i < columnList.Count; i++ ){
                    if ( PivotColumnList[i] != columnList[i] )
                    {
                        ok = false;
                        break;
                    }
                }
            }
            if ( !ok )
            {
                PivotColumnList.Clear();
                foreach ( string item in columnList )
                {
                    PivotColumnList.Add(item);
                }
            }
            // This assigns the backing field, not the property, so any code in the PivotColumn
            // setter does not run for this change.
            if ( PivotColumn != selectedColumn )
                pivotColumn = selectedColumn;

            ok = true;
            // The value-column choices are synchronized the same way: they are replaced only if
            // they differ.
            if ( PivotValueColumnList.Count != columnNameList.Count )
            {
                ok = false;
            }
            else
            {
                for ( int i = 0; i < columnNameList.Count; i++ ){
                    if ( PivotValueColumnList[i] != columnNameList[i] )
                    {
                        ok = false;
                        break;
                    }
                }
            }
            if ( !ok )
            {
                PivotValueColumnList.Clear();
                foreach ( string item in columnNameList ) {
                    PivotValueColumnList.Add(item);
                }
            }

            // Unlike the pivot column, the value column is set through its property, even when it
            // is null.
            PivotValueColumn         = defaultColumn;
            ok = true;
            // The keep-columns are compared with what GetPivotKeepColumnsAsync returns now, and
            // PivotKeepColumnList is refilled only on a difference.
            List<string> arguments = await GetPivotKeepColumnsAsync();
            if ( arguments.Count != argumentList.Count )
            {
                ok = false;
            }
            else
            {
                for ( int i = 0; i < argumentList.Count; i++ ){
                    if ( argumentList[i] != arguments[i] )
                    {
                        ok = false;
                        break;
                    }
                }
            }
            if ( !ok )
            {
                PivotKeepColumnList.Clear();
                foreach ( string item in argumentList )
                    PivotKeepColumnList.Add(item);
            }
            return true;
        }

        /// <summary>
        /// Rewrites pivot from the current selections. With no pivot column, or noPivot, the list
        /// stays empty, and the next ReadPivotScriptAsync then falls back to suggested defaults.
        /// </summary>
        private async Task BuildPivotScriptAsync()
        {
            try
            {
                pivot.Clear();
                // have to write the fx section every time
                if ( !String.IsNullOrEmpty(PivotColumn) && PivotColumn != noPivot )
                {
                    List<string> arguments = await GetPivotKeepColumnsAsync();
                    if ( PivotByName )
                    {
                        // The by-name layout is: a FUNCTION line named after the pivot column, the
                        // AeStrings[1312] marker, one line per keep-column, then the pivot-column
                        // line and the value-column line.
                        pivot.Add("FUNCTION " + aeCore.AeStrings[1318] + PivotColumn);
                        pivot.Add(aeCore.AeStrings[1312]);
                        foreach (string item in arguments) {
                            pivot.Add(aeCore.AeStrings[1313] + item);
                        }
                        if ( PivotColumn != null )
                            pivot.Add(aeCore.AeStrings[1315] + PivotColumn);
                        if ( PivotValueColumn != null )
                            pivot.Add(aeCore.AeStrings[1316] + PivotValueColumn);
                    }
                    else
                    {
                        // In letter mode each label is cut at the first AeStrings[427] and the
                        // text before it is kept; text without that string is used whole.
                        string column = PivotColumn;
                        if ( column.Contains(aeCore.AeStrings[427]) )
                            column = column.Substring(0, column.IndexOf(aeCore.AeStrings[427]));
                        string? selected    = PivotValueColumn;
                        if ( selected != null && selected.Contains(aeCore.AeStrings[427]) )
                            selected = selected.Substring(0, selected.IndexOf(aeCore.AeStrings[427]));
                        // No mode marker is written here, and ReadPivotScriptAsync reads that as
                        // PivotByName false.
                        pivot.Add("FUNCTION " + aeCore.AeStrings[1318] + column);
                        for ( int i = 0; i < arguments.Count; i++ ) {
                            string argument = arguments[i];
                            if ( argument.Contains(aeCore.AeStrings[427]) )
                                argument = argument.Substring(0, argument.IndexOf(aeCore.AeStrings[427]));
                            
                            pivot.Add(aeCore.AeStrings[1313] + argument);
                        }
                        // Column lines are written only for non-empty values, so a value column
                        // that is null or cut down to empty is left out.
                        if ( !String.IsNullOrEmpty( column ) )
                            pivot.Add(aeCore.AeStrings[1315] + column);
                        if ( !String.IsNullOrEmpty( selected ) )
                            pivot.Add(aeCore.AeStrings[1316] + selected);
                    }
                    // The aggregation line and the closing AeStrings[1258] line are written in
                    // both modes.
                    pivot.Add(aeCore.AeStrings[1317] + PivotAggregation);
                    pivot.Add(aeCore.AeStrings[1258]);
                }
            }
            catch (Exception ex)
            {
                // The exception text replaces StatusMessage only when a message is already set.
                if ( StatusMessage != null)
                    StatusMessage = "!Exception " + ex?.Message;
            }
        }

        /// <summary>
        /// Skips the engine when noPivot is selected and returns null; an engine error comes back
        /// with AeStrings[1319] in front of it.
        /// </summary>
        private async Task<string?> RunPivotScriptAsync(System.Threading.CancellationTokenSource cts)
        {
            string? error = null;
            if ( PivotColumn != noPivot )
            {
                error = await PW!.Engine.RunScriptAsync(pivot, false, cts);
                if ( !String.IsNullOrEmpty(error) )
                {
                    return aeCore.AeStrings[1319] + error;
                }
            }
            return error;
        }

        /// <summary>
        /// Replaces the aggregation choices with a set chosen by column type and sets a default:
        /// type 1 gives 7 options with default AeStrings[193], type 2 gives 13 with AeStrings[201],
        /// type 3 gives 6 with AeStrings[193], and any other type gives all 18 with AeStrings[193].
        /// </summary>
        private void SuggestAggregations(int columnIndex)
        {
            // Make a suggestion as to what function we should create
            var columnTypes = PW!.Engine.Tables[aeCore.AeCurrentTable].ColumnTypes;
            PivotAggregationList.Clear();
            // An index that is not in the type map, such as -1 from an unmatched column, leaves
            // the list empty and PivotAggregation unchanged.
            if ( columnTypes.ContainsKey(columnIndex) )
            {
                if ( columnTypes[columnIndex] == 1 )
                {
                    string[] options =
                    {
                        aeCore.AeStrings[1320],
                        aeCore.AeStrings[193],
                        aeCore.AeStrings[196],
                        aeCore.AeStrings[200],
                        aeCore.AeStrings[199],
                        aeCore.AeStrings[204],
                        aeCore.AeStrings[205]
                    };
                    foreach ( string option in options)   
                        PivotAggregationList.Add(option);
                    PivotAggregation = aeCore.AeStrings[193];
                }
                else if ( columnTypes[columnIndex] == 2 )
                {
                    string[] options =
                    {
                        aeCore.AeStrings[194],
                        aeCore.AeStrings[197],
                        aeCore.AeStrings[192],
                        aeCore.AeStrings[195],
                        aeCore.AeStrings[201],
                        aeCore.AeStrings[202],
                        aeCore.AeStrings[207],
                        aeCore.AeStrings[206],
                        aeCore.AeStrings[208],
                        aeCore.AeStrings[209],
                        aeCore.AeStrings[210],
                        aeCore.AeStrings[204],
                        aeCore.AeStrings[205]
                    };
                    foreach ( string option in options)   
                        PivotAggregationList.Add(option);
                    PivotAggregation = aeCore.AeStrings[201];
                }
                else if ( columnTypes[columnIndex] == 3 )
                {
                    string[] options =
                    {
                        aeCore.AeStrings[193],
                        aeCore.AeStrings[196],
                        aeCore.AeStrings[211],
                        aeCore.AeStrings[212],
                        aeCore.AeStrings[204],
                        aeCore.AeStrings[205]
                    };
                    foreach ( string option in options)   
                        PivotAggregationList.Add(option);
                    PivotAggregation = aeCore.AeStrings[193];
                }
                else
                {
                    // For any other column type, suggest them all
                    string[] options =
                    {
                        aeCore.AeStrings[1320],
                        aeCore.AeStrings[193],
                        aeCore.AeStrings[196],
                        aeCore.AeStrings[200],
                        aeCore.AeStrings[199],
                        aeCore.AeStrings[204],
                        aeCore.AeStrings[205],
                        aeCore.AeStrings[192],
                        aeCore.AeStrings[195],
                        aeCore.AeStrings[201],
                        aeCore.AeStrings[202],
                        aeCore.AeStrings[207],
                        aeCore.AeStrings[206],
                        aeCore.AeStrings[208],
                        aeCore.AeStrings[209],
                        aeCore.AeStrings[210],
                        aeCore.AeStrings[211],
                        aeCore.AeStrings[212]
                    };
                    foreach ( string option in options)   
                        PivotAggregationList.Add(option);
                    PivotAggregation = aeCore.AeStrings[193];
                }
            }
        }

        /// <summary>
        /// Parses the saved arrange lines into ArrangeMode, ArrangeColumnList, the two sort choices
        /// and the excluded columns. It returns false, after putting the exception text in
        /// StatusMessage if a message is already set, when anything throws.
        /// </summary>
        private async Task<bool> ReadArrangeScriptAsync()
        {
            try
            {
                arrangeColumnNames = PW!.Engine.Tables[aeCore.AeCurrentTable].ColumnNames;
                ArrangeColumnList.Clear();
                // With no saved script the mode is AeStrings[1321], which RunArrangeScriptAsync
                // skips, and every column name is offered.
                if ( arrange.Count == 0 )
                {
                    ArrangeMode = aeCore.AeStrings[1321];
                    for ( int i = 0; i < arrangeColumnNames.Count; i++ )
                    {
                        ArrangeColumnList.Add(arrangeColumnNames[i]);
                    }
                }
                // Collects the items to select for exclusion lines; these are matched against
                // GetArrangeColumnsAsync rather than added to ArrangeColumnList.
                var excluded = new List<string>();
                foreach ( string tempStr in arrange )
                {
                    // Marker lines pair with modes in the same way BuildArrangeScriptAsync writes
                    // them: AeStrings[1310] with AeStrings[1322], AeStrings[1312] with
                    // AeStrings[1324], AeStrings[1326] with AeStrings[1327], and AeStrings[1335]
                    // with AeStrings[1336]. The first two markers are the same strings the pivot
                    // script uses.
                    if ( tempStr.StartsWith(aeCore.AeStrings[1310], StringComparison.OrdinalIgnoreCase) )
                    {
                        ArrangeMode = aeCore.AeStrings[1322];
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1323], StringComparison.OrdinalIgnoreCase) )
                    {
                        // The value is a comma-separated list of letters, so "A,C" adds two
                        // entries, each with the name found through AeColumnToIndex, or "(~)" when
                        // the index is past the last column.
                        string value = tempStr.Substring(tempStr.IndexOf('=') + 1) ?? String.Empty;
                        string[] letters = value.Split(',', StringSplitOptions.None);
                        foreach ( string col in letters )
                        {
                            int i = aeCore.AeColumnToIndex(col);
                            if ( i < arrangeColumnNames.Count )
                                ArrangeColumnList.Add(col + " (" + arrangeColumnNames[i] + ")");
                            else
                                ArrangeColumnList.Add(col + " (~)");
                        }
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1312], StringComparison.OrdinalIgnoreCase) )
                    {
                        ArrangeMode = aeCore.AeStrings[1324];
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1325], StringComparison.OrdinalIgnoreCase) )
                    {
                        string value = tempStr.Substring(tempStr.IndexOf('=') + 1);
                        bool wasFound = false;
                        // The search runs from the right, so among duplicate names the right-most
                        // one matches; the added text equals the value in either case.
                        for ( int i = arrangeColumnNames.Count - 1; i >= 0; i-- )
                        {
                            if ( arrangeColumnNames[i] == value )
                            {
                                ArrangeColumnList.Add(arrangeColumnNames[i]);
                                wasFound = true;
                                break;
                            }
                        }
                        if ( !wasFound )
                            ArrangeColumnList.Add(value);
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1326], StringComparison.OrdinalIgnoreCase) )
                    {
                        // Lists every column as a letter label and then a final "ZZZ (LastColumn)"
                        // entry.
                        ArrangeMode = aeCore.AeStrings[1327];
                        for ( int i = 0; i < arrangeColumnNames.Count; i++ )
                        {
                            ArrangeColumnList.Add(aeCore.IndexToLetters(i) + " (" + arrangeColumnNames[i] + ")");
                        }
                        ArrangeColumnList.Add("ZZZ (LastColumn)");
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1328], StringComparison.OrdinalIgnoreCase) )
                    {
                        ArrangeSortFirst = aeCore.AeStrings[1329];
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1330], StringComparison.OrdinalIgnoreCase) )
                    {
                        ArrangeSortFirst = aeCore.AeStrings[1331];
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1332], StringComparison.OrdinalIgnoreCase) )
                    {
                        ArrangeSortFirst = aeCore.AeStrings[529];
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1333], StringComparison.OrdinalIgnoreCase) )
                    {
                        ArrangeSortSecond = aeCore.AeStrings[313];
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1334], StringComparison.OrdinalIgnoreCase) )
                    {
                        // An exclusion matches an item of GetArrangeColumnsAsync whose text before
                        // AeStrings[427] equals the letters; a match is recorded as excluded, and
                        // an unmatched value is appended to ArrangeColumnList.
                        string value = tempStr.Substring(tempStr.IndexOf('=') + 1);
                        bool wasFound = false;
                        List<string> rangeColumns = await GetArrangeColumnsAsync();
                        foreach ( string item in rangeColumns )
                        {
                            string? letters = item;
                            if ( letters != null && letters.Contains(aeCore.AeStrings[427]) )
                            {
                                letters = letters.Substring(0, letters.IndexOf(aeCore.AeStrings[427]));
                                if ( value == letters )
                                {
                                    wasFound = true;
                                    excluded.Add(item);
                                    break;
                                }
                            }
                        }
                        if ( !wasFound )
                        {
                            ArrangeColumnList.Add(value);
                        }
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1335], StringComparison.OrdinalIgnoreCase) )
                    {
                        ArrangeMode = aeCore.AeStrings[1336];
                    }
                }
                // An empty exclusion set is stored as null, and BuildArrangeScriptAsync then
                // writes no exclusion lines.
                if ( excluded.Count > 0 )
                    ArrangeColumnsSelected = excluded.ToArray();
                else
                    ArrangeColumnsSelected = null;
            }
            catch (Exception ex)
            {
                if ( StatusMessage != null)
                    StatusMessage = "!Exception " + ex?.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rewrites arrange for the current mode; AeStrings[1321], or any other mode without a
        /// branch, leaves the list empty.
        /// </summary>
        private async Task BuildArrangeScriptAsync()
        {
            arrange.Clear();
            if ( ArrangeMode == aeCore.AeStrings[1324] )
            {
                arrange.Add("FUNCTION " + aeCore.AeStrings[1337]);
                arrange.Add(aeCore.AeStrings[1312]);
                List<string> rangeColumns = await GetArrangeColumnsAsync();
                foreach ( string item in rangeColumns )
                {
                    // Blank entries are skipped, so they produce no column line.
                    if ( !String.IsNullOrEmpty(item) )
                        arrange.Add(aeCore.AeStrings[1325] + item);
                }
                arrange.Add(aeCore.AeStrings[1259]);
            }
            else if ( ArrangeMode == aeCore.AeStrings[1322] )
            {
                arrange.Add("FUNCTION " + aeCore.AeStrings[1338]);
                arrange.Add(aeCore.AeStrings[1310]);
                List<string> rangeColumns = await GetArrangeColumnsAsync();
                // The letters of each item are joined with commas, so items whose text before
                // AeStrings[427] is A and C produce AeStrings[1323] + "A,C".
                var sb = new System.Text.StringBuilder();
                foreach ( string item in rangeColumns )
                {
                    string? letters = item;
                    if ( letters != null && letters.Contains(aeCore.AeStrings[427]) )
                    {
                        letters = letters.Substring(0, letters.IndexOf(aeCore.AeStrings[427]));
                        // Items without AeStrings[427], and items whose letters equal aeCore.ZZZ,
                        // are left out of the list.
                        if ( letters != aeCore.ZZZ )
                        {
                            if ( sb.Length > 0 )
                                sb.Append(',');
                            sb.Append(letters);
                        }
                    }
                }
                arrange.Add(aeCore.AeStrings[1323] + sb.ToString());
                arrange.Add(aeCore.AeStrings[1259]);
            }
            else if ( ArrangeMode == aeCore.AeStrings[1327] )
            {
                arrange.Add("FUNCTION " + aeCore.AeStrings[1339]);
                arrange.Add(aeCore.AeStrings[1326]);
                // Any sort-first value other than the two checked writes AeStrings[1328].
                if ( ArrangeSortFirst == aeCore.AeStrings[1331] )
                    arrange.Add(aeCore.AeStrings[1330]);
                else if ( ArrangeSortFirst == aeCore.AeStrings[529] )
                    arrange.Add(aeCore.AeStrings[1332]);
                else
                    arrange.Add(aeCore.AeStrings[1328]);
                if ( ArrangeSortSecond == aeCore.AeStrings[313] )
                    arrange.Add(aeCore.AeStrings[1333]);
                // Exclusion lines follow GetArrangeColumnsAsync order and include only items that
                // are also in ArrangeColumnsSelected.
                if ( ArrangeColumnsSelected != null )
                {
                    List<string> rangeColumns = await GetArrangeColumnsAsync();
                    foreach ( string item in rangeColumns )
                    {
                        if ( ArrangeColumnsSelected.Contains(item) )
                        {
                            string? letters = item;
                            if ( letters != null && letters.Contains(aeCore.AeStrings[427]) )
                            {
                                letters = letters.Substring(0, letters.IndexOf(aeCore.AeStrings[427]));
                                arrange.Add(aeCore.AeStrings[1334] + letters);
                            }
                        }
                    }
                }
                arrange.Add(aeCore.AeStrings[1259]);
            }
            else if ( ArrangeMode == aeCore.AeStrings[1336] )
            {
                // This mode writes no FUNCTION line, only its marker and the closing line.
                arrange.Add(aeCore.AeStrings[1335]);
                arrange.Add(aeCore.AeStrings[1259]);
            }
        }

        /// <summary>
        /// Skips the engine in the AeStrings[1321] mode and returns null; an engine error is
        /// returned with AeStrings[1340] in front of it.
        /// </summary>
        private async Task<string?> RunArrangeScriptAsync(System.Threading.CancellationTokenSource cts)
        {
            string? error = null;
            if ( ArrangeMode != aeCore.AeStrings[1321] )
            {
                error = await PW!.Engine.RunScriptAsync(arrange, false, cts);
                if ( !String.IsNullOrEmpty(error) )
                {
                    return aeCore.AeStrings[1340] + error;
                }
            }
            return error;
        }

        /// <summary>
        /// Rebuilds the filter column choices, keeps the previous column where it still exists, and
        /// parses the saved rules and the keep or drop mode. It returns false, after putting the
        /// exception text in StatusMessage if a message is already set, when anything throws.
        /// </summary>
        private bool ReadFilterScript()
        {
            try
            {
                filterColumnNames = PW!.Engine.Tables[aeCore.AeCurrentTable].ColumnNames;
                // The old selection is saved before the reset, so it can be found again in the
                // rebuilt list.
                string? previousSelection    = FilterColumn;
                FilterColumn    = null;
                FilterColumnList.Clear();
                if ( FilterByName )
                {
                    for ( int i = 0; i < filterColumnNames.Count; i++ )
                    {
                        FilterColumnList.Add(filterColumnNames[i]);
                        // If several columns match, the last match wins, and LoadFilterCriteria
                        // runs for each match.
                        if ( filterColumnNames[i] == previousSelection )
                        {
                            FilterColumn    = filterColumnNames[i];
                            LoadFilterCriteria(i, null);
                        }
                    }
                }
                else
                {
                    for ( int i = 0; i < filterColumnNames.Count; i++ )
                    {
                        string item = aeCore.IndexToLetters(i) + " (" + filterColumnNames[i] + ")";
                        FilterColumnList.Add(item);
                        // Accepting either the previous label or the bare name keeps the selection
                        // when the previous one was held by name.
                        if ( item == previousSelection || filterColumnNames[i] == previousSelection )
                        {
                            FilterColumn = item;
                            LoadFilterCriteria(i, null);
                        }
                    }
                }
                // When nothing matched, the first column is selected and its criteria are loaded;
                // an empty table leaves FilterColumn null.
                if ( FilterColumn == null && FilterColumnList.Count > 0 )
                {
                    FilterColumn    = FilterColumnList[0];
                    LoadFilterCriteria(0, null);
                }

                FilterValue    = null;
                // Keeping matches is the default when the script has no mode line.
                bool keepMatches = true;
                FilterRuleList.Clear();
                foreach ( string option in filter )
                {
                    if ( option.StartsWith(aeCore.AeStrings[1341], StringComparison.OrdinalIgnoreCase) )
                    {
                        string? rule    = option.Substring(option.IndexOf('=') + 1);
                        // A rule ending in " ♦" gets one extra trailing space, so "x ♦" becomes "x
                        // ♦ ".
                        if (rule != null && rule.EndsWith(" ♦")) {
                            rule += " ";
                        }
                        FilterRuleList.Add(rule);
                    }
                    else if (option.StartsWith(aeCore.AeStrings[1342], StringComparison.OrdinalIgnoreCase) )
                    {
                        keepMatches = true;
                    }
                    else if (option.StartsWith(aeCore.AeStrings[1343], StringComparison.OrdinalIgnoreCase) )
                    {
                        keepMatches = false;
                    }
                }
                // The last mode line wins, because each one overwrites keepMatches.
                if ( keepMatches )
                    FilterMode    = aeCore.AeStrings[1344];
                else
                    FilterMode    = aeCore.AeStrings[1345];
            }
            catch (Exception ex)
            {
                if ( StatusMessage != null)
                    StatusMessage = "!Exception " + ex?.Message;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes the filter lines only when GetFilterRulesAsync returns rules; otherwise filter
        /// stays empty.
        /// </summary>
        private async Task BuildFilterScriptAsync(){
            filter.Clear();
            List<string> rules = await GetFilterRulesAsync();
            if ( rules.Count > 0 )
            {
                filter.Add("FUNCTION " + aeCore.AeStrings[235]);
                // When FilterMode matches neither value, no mode line is written, and
                // ReadFilterScript then defaults to keeping matches.
                if ( FilterMode == aeCore.AeStrings[1344])
                    filter.Add(aeCore.AeStrings[1342]);
                else if ( FilterMode == aeCore.AeStrings[1345])
                    filter.Add(aeCore.AeStrings[1343]);
                foreach (string option in rules)
                {
                    filter.Add(aeCore.AeStrings[1341] + option);
                }
                filter.Add(aeCore.AeStrings[1260]);
            }
        }

        /// <summary>
        /// Runs only when GetFilterRulesAsync returns rules, the same test BuildFilterScriptAsync
        /// uses before writing lines; an engine error is returned with AeStrings[1346] in front of
        /// it.
        /// </summary>
        private async Task<string?> RunFilterScriptAsync(System.Threading.CancellationTokenSource cts)
        {
            string? error = null;
            // Get the filter rules
            List<string> rules = await GetFilterRulesAsync();
            if ( rules.Count > 0 )
            {
                error = await PW!.Engine.RunScriptAsync(filter, false, cts);
                if ( !String.IsNullOrEmpty(error) )
                {
                    return aeCore.AeStrings[1346] + error;
                }
            }
            return error;
        }
    }
}
