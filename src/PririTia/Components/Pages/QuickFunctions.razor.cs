using System.ComponentModel;
using System.Runtime.CompilerServices;

using Microsoft.AspNetCore.Components;

namespace PririTia
{
    public partial class QuickFunctions : ComponentBase
    {
        internal bool IsBusy
        {
            get { return AeQ3bjX; }
            set { AeQ3bjX = value; OnPropertyChanged("IsBusy"); }
        }
        private   PopupWindow?                     PW;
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
            if ( name != null )
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Startup initialization
        /// </summary>
        protected override void OnInitialized()
        {
            Ae7jz9kB = nm.Uri.Replace(nm.BaseUri, @"/");
            if ( aeCore.AeWindowQueue.ContainsKey(Ae7jz9kB) )
            {
                PW = aeCore.AeWindowQueue[Ae7jz9kB];
                AeqYBz = PW;
                Ae5qXj1g = PW.Items;
            }
        }

        private Task AeJKX(System.Threading.CancellationTokenSource cts) => LoadPageAsync(cts);
        private async Task LoadPageAsync(System.Threading.CancellationTokenSource cts)
        {
            AeY3vW = description;

            string? Error = null;
            try
            {
                // Copy the table assigned to the output window as the current table
                var T = new aeTable();
                PW!.Engine.CopyTable(OutputTable, T);
                PW.Engine.Tables["ᴁ Current Table"] = T;

                if ( await Get_Functions_Info() )
                {
                    Error = await Make_Function_Template(cts);
                    if ( String.IsNullOrEmpty(Error) )
                    {
                        if ( await Get_Range_Info() )
                        {
                            Error = await Remake_Function(cts);
                            if ( String.IsNullOrEmpty(Error) )
                            {
                                if ( ProcessGUI() )
                                {
                                    Error = await Recompile_Function(cts);
                                    if ( String.IsNullOrEmpty(Error) )
                                    {
                                        if ( ProcessGUI2() )
                                        {
                                            Error = await Recompile2_Function(cts);
                                            if ( String.IsNullOrEmpty(Error) )
                                            {
                                                if ( ProcessGUI3() )
                                                {
                                                    Error = await Recompile3_Function(cts);
                                                    if ( String.IsNullOrEmpty(Error) )
                                                    {
                                                        ProcessGUI4();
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
                Error = e?.Message;
            }
            if ( !String.IsNullOrEmpty(Error) )
                AeY3vW = Error;

            Ae9qg8kG = Error;
        }

        private Task AeVYj() => Update_GUI();
        private async Task Update_GUI()
        {
            await Clean_GUI();
            await Make_Range_Section();
            await ProcessList();
            await Load_Selected4Column();
            Load_Selected1Joiner();
            Load_Selected2Joiner();
            Ae9qg8kG = null;
        }

        private async Task<bool> Get_Functions_Info()
        {
            var argumentList = new List<string>();
            var columnList = new List<string>();
            var columnNameList = new List<string>();
            string selectedColumn = Aeq9qw1j;
            string? defaultColumn = null;

            // Is there an existing compiled version?
            if ( Ae6qg3gx.Count > 0 )
            {
                // Existing compiled function
                if ( Ae6qg3gx.Contains(aeCore.AeStrings[1310]) )
                {
                    AeJ7zy = false;
                }
                else if ( Ae6qg3gx.Contains(aeCore.AeStrings[1311]) )
                {
                    AeJ7zy = true;
                }
                else if ( Ae6qg3gx.Contains(aeCore.AeStrings[1312]) )
                {
                    AeJ7zy = true;
                }
                else
                {
                    AeJ7zy = false;
                }
            }
            else
            {
                // New suggested function
                AeJ7zy = true;
            }

            columnList.Add(Aeq9qw1j);

            var tableColumns = PW!.Engine.Tables["ᴁ Current Table"].ColumnNames;
            foreach ( int i in tableColumns.Keys )
            {
                tableColumns.TryGetValue(i, out var columnName);
                if ( String.IsNullOrEmpty(columnName) )
                    columnName = "~";
                string label = aeCore.IndexToLetters(i) + " (" + columnName + ")";
                if ( AeJ7zy )
                {
                    columnList.Add(columnName);
                    columnNameList.Add(columnName);
                }
                else
                {
                    columnList.Add(label);
                    columnNameList.Add(label);
                }
                columnName = null;
            }


            if ( Ae6qg3gx.Count > 0 )
            {
                try
                {
                    foreach ( string tempStr in Ae6qg3gx )
                    {
                        // Get the column selected as function argument
                        if ( tempStr.StartsWith(aeCore.AeStrings[1313], StringComparison.OrdinalIgnoreCase) )
                        {
                            string value    = tempStr.Substring(tempStr.IndexOf('=') + 1);
                            bool wasFound = false;
                            if ( AeJ7zy )
                            {
                                // With zero-based input, the column names should exactly match
                                for ( int i = 0; i < tableColumns.Count; i++ )
                                {
                                    if ( tableColumns[i] == value )
                                    {
                                        wasFound = true;
                                        argumentList.Add(tableColumns[i]);
                                        break;
                                    }
                                }
                                if ( !wasFound )
                                {
                                    argumentList.Add(value);
                                    AeY3vW = aeCore.AeStrings[1314] + value;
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
                                    string label = value + " (~)";
                                    argumentList.Add(label);
                                    AeY3vW = aeCore.AeStrings[1314] + value;
                                }
                            }
                        }
                        // Get the column the function works on
                        else if (tempStr.StartsWith(aeCore.AeStrings[1315], StringComparison.OrdinalIgnoreCase) )
                        {
                            string value    = tempStr.Substring(tempStr.IndexOf('=') + 1);
                            bool wasFound = false;
                            if ( AeJ7zy )
                            {
                                for ( int i = 0; i < tableColumns.Count; i++ )
                                {
                                    if ( tableColumns[i] == value )
                                    {
                                        wasFound = true;
                                        selectedColumn = columnList[i + 1];
                                        break;
                                    }
                                }
                                if ( !wasFound )
                                {
                                    columnList.Add(value);
                                    selectedColumn = value;
                                    AeY3vW = aeCore.AeStrings[1314] + value;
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
                                    AeY3vW = aeCore.AeStrings[1314] + value;
                                }
                            }
                        }
                        // Save this field as the default value of the argument
                        else if (tempStr.StartsWith(aeCore.AeStrings[1316], StringComparison.OrdinalIgnoreCase) )
                        {
                            string value    = tempStr.Substring(tempStr.IndexOf('=') + 1);
                            bool wasFound = false;
                            int foundCol = -1;
                            if ( AeJ7zy ){
                                // With zero-based input, the column names should exactly match
                                for ( int i = 0; i < tableColumns.Count; i++ )
                                {
                                    if ( tableColumns[i] == value )
                                    {
                                        wasFound = true;
                                        defaultColumn = columnNameList[i];
                                        foundCol = i;
                                        break;
                                    }
                                }
                                if ( !wasFound )
                                {
                                    columnNameList.Add(value);
                                    defaultColumn = value;
                                    AeY3vW = aeCore.AeStrings[1314] + value;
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
                                    AeY3vW = aeCore.AeStrings[1314] + value;
                                }
                            }
                            Suggest_Type(foundCol);
                        }
                        else if (tempStr.StartsWith(aeCore.AeStrings[1317], StringComparison.OrdinalIgnoreCase) )
                        {
                            string value    = tempStr.Substring(tempStr.IndexOf('=') + 1);
                            AeJw    = value;
                            Ae2vx4q = true;
                        }
                    }
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                // Guess a good default column: the left-most one of type 2
                var columnTypes = PW!.Engine.Tables["ᴁ Current Table"].ColumnTypes;
                for ( int i = 0; i < tableColumns.Count; i++ )
                {
                    if ( columnTypes[i] == 2 )
                    {
                        defaultColumn = tableColumns[i];
                        Suggest_Type(i);
                        break;
                    }
                }

                for ( int i = 0; i < tableColumns.Count; i++ )
                {
                    argumentList.Add(tableColumns[i]);
                }
                if ( defaultColumn == null && argumentList.Count > 0 )
                {
                    defaultColumn = argumentList[0];
                }
            }


            bool ok = true;
            if ( Columns.Count != columnList.Count )
            {
                ok = false;
            }
            else
            {
                for ( int i = 0; i < columnList.Count; i++ ){
                    if ( Columns[i] != columnList[i] )
                    {
                        ok = false;
                        break;
                    }
                }
            }
            if ( !ok )
            {
                Columns.Clear();
                foreach ( string item in columnList )
                {
                    Columns.Add(item);
                }
            }
            if ( AeBg != selectedColumn )
                AeKx = selectedColumn;

            ok = true;
            if ( ColumnNames.Count != columnNameList.Count )
            {
                ok = false;
            }
            else
            {
                for ( int i = 0; i < columnNameList.Count; i++ ){
                    if ( ColumnNames[i] != columnNameList[i] )
                    {
                        ok = false;
                        break;
                    }
                }
            }
            if ( !ok )
            {
                ColumnNames.Clear();
                foreach ( string item in columnNameList ) {
                    ColumnNames.Add(item);
                }
            }

            Ae3qXK         = defaultColumn;
            ok = true;
            List<string> arguments = await Get_Arguments();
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
                ArgumentColumnNames.Clear();
                foreach ( string item in argumentList )
                    ArgumentColumnNames.Add(item);
            }
            return true;
        }

        private Task Ae1x5qJ() => Clean_GUI();
        private async Task Clean_GUI()
        {
            try
            {
                Ae6qg3gx.Clear();
                // have to write the fx section every time
                if ( !String.IsNullOrEmpty(AeBg) && AeBg != Aeq9qw1j )
                {
                    List<string> arguments = await Get_Arguments();
                    if ( AeJ7zy )
                    {
                        Ae6qg3gx.Add("FUNCTION " + aeCore.AeStrings[1318] + AeBg);
                        Ae6qg3gx.Add(aeCore.AeStrings[1312]);
                        foreach (string item in arguments) {
                            Ae6qg3gx.Add(aeCore.AeStrings[1313] + item);
                        }
                        if ( AeBg != null )
                            Ae6qg3gx.Add(aeCore.AeStrings[1315] + AeBg);
                        if ( Ae3qXK != null )
                            Ae6qg3gx.Add(aeCore.AeStrings[1316] + Ae3qXK);
                    }
                    else
                    {
                        string column = AeBg;
                        if ( column.Contains(aeCore.AeStrings[427]) )
                            column = column.Substring(0, column.IndexOf(aeCore.AeStrings[427]));
                        string? selected    = Ae3qXK;
                        if ( selected != null && selected.Contains(aeCore.AeStrings[427]) )
                            selected = selected.Substring(0, selected.IndexOf(aeCore.AeStrings[427]));
                        Ae6qg3gx.Add("FUNCTION " + aeCore.AeStrings[1318] + column);
                        for ( int i = 0; i < arguments.Count; i++ ) {
                            string argument = arguments[i];
                            if ( argument.Contains(aeCore.AeStrings[427]) )
                                argument = argument.Substring(0, argument.IndexOf(aeCore.AeStrings[427]));
                            
                            Ae6qg3gx.Add(aeCore.AeStrings[1313] + argument);
                        }
                        if ( !String.IsNullOrEmpty( column ) )
                            Ae6qg3gx.Add(aeCore.AeStrings[1315] + column);
                        if ( !String.IsNullOrEmpty( selected ) )
                            Ae6qg3gx.Add(aeCore.AeStrings[1316] + selected);
                    }
                    Ae6qg3gx.Add(aeCore.AeStrings[1317] + AeJw);
                    Ae6qg3gx.Add(aeCore.AeStrings[1258]);
                }
            }
            catch (Exception ex)
            {
                if ( AeY3vW != null)
                    AeY3vW = "!Exception " + ex?.Message;
            }
        }

        private async Task<string?> Make_Function_Template(System.Threading.CancellationTokenSource cts)
        {
            string? Error = null;
            if ( AeBg != Aeq9qw1j )
            {
                Error = await PW!.Engine.RunScriptAsync(Ae6qg3gx, false, cts);
                if ( !String.IsNullOrEmpty(Error) )
                {
                    return aeCore.AeStrings[1319] + Error;
                }
            }
            return Error;
        }

        private void AeQk6j(int columnIndex) => Suggest_Type(columnIndex);
        private void Suggest_Type(int columnIndex)
        {
            // Make a suggestion as to what function we should create
            var ColTypes = PW!.Engine.Tables["ᴁ Current Table"].ColumnTypes;
            Selected3ColumnNamesS.Clear();
            if ( ColTypes.ContainsKey(columnIndex) )
            {
                if ( ColTypes[columnIndex] == 1 )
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
                        Selected3ColumnNamesS.Add(option);
                    AeJw = aeCore.AeStrings[193];
                }
                else if ( ColTypes[columnIndex] == 2 )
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
                        Selected3ColumnNamesS.Add(option);
                    AeJw = aeCore.AeStrings[201];
                }
                else if ( ColTypes[columnIndex] == 3 )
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
                        Selected3ColumnNamesS.Add(option);
                    AeJw = aeCore.AeStrings[193];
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
                        Selected3ColumnNamesS.Add(option);
                    AeJw = aeCore.AeStrings[193];
                }
            }
        }

        private async Task<bool> Get_Range_Info()
        {
            try
            {
                AeXk4w = PW!.Engine.Tables["ᴁ Current Table"].ColumnNames;
                RangeColumnNames.Clear();
                if ( AeqBXV.Count == 0 )
                {
                    AeQzBX = aeCore.AeStrings[1321];
                    for ( int i = 0; i < AeXk4w.Count; i++ )
                    {
                        RangeColumnNames.Add(AeXk4w[i]);
                    }
                }
                var excluded = new List<string>();
                foreach ( string tempStr in AeqBXV )
                {
                    if ( tempStr.StartsWith(aeCore.AeStrings[1310], StringComparison.OrdinalIgnoreCase) )
                    {
                        AeQzBX = aeCore.AeStrings[1322];
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1323], StringComparison.OrdinalIgnoreCase) )
                    {
                        string value = tempStr.Substring(tempStr.IndexOf('=') + 1) ?? String.Empty;
                        string[] letters = value.Split(',', StringSplitOptions.None);
                        foreach ( string col in letters )
                        {
                            int i = aeCore.AeColumnToIndex(col);
                            if ( i < AeXk4w.Count )
                                RangeColumnNames.Add(col + " (" + AeXk4w[i] + ")");
                            else
                                RangeColumnNames.Add(col + " (~)");
                        }
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1312], StringComparison.OrdinalIgnoreCase) )
                    {
                        AeQzBX = aeCore.AeStrings[1324];
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1325], StringComparison.OrdinalIgnoreCase) )
                    {
                        string value = tempStr.Substring(tempStr.IndexOf('=') + 1);
                        bool wasFound = false;
                        for ( int i = AeXk4w.Count - 1; i >= 0; i-- )
                        {
                            if ( AeXk4w[i] == value )
                            {
                                RangeColumnNames.Add(AeXk4w[i]);
                                wasFound = true;
                                break;
                            }
                        }
                        if ( !wasFound )
                            RangeColumnNames.Add(value);
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1326], StringComparison.OrdinalIgnoreCase) )
                    {
                        AeQzBX = aeCore.AeStrings[1327];
                        for ( int i = 0; i < AeXk4w.Count; i++ )
                        {
                            RangeColumnNames.Add(aeCore.IndexToLetters(i) + " (" + AeXk4w[i] + ")");
                        }
                        RangeColumnNames.Add("ZZZ (LastColumn)");
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1328], StringComparison.OrdinalIgnoreCase) )
                    {
                        Ae5w5v = aeCore.AeStrings[1329];
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1330], StringComparison.OrdinalIgnoreCase) )
                    {
                        Ae5w5v = aeCore.AeStrings[1331];
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1332], StringComparison.OrdinalIgnoreCase) )
                    {
                        Ae5w5v = aeCore.AeStrings[529];
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1333], StringComparison.OrdinalIgnoreCase) )
                    {
                        AeJ5v = aeCore.AeStrings[313];
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1334], StringComparison.OrdinalIgnoreCase) )
                    {
                        string value = tempStr.Substring(tempStr.IndexOf('=') + 1);
                        bool wasFound = false;
                        List<string> rangeColumns = await Get_Range_Columns();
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
                            RangeColumnNames.Add(value);
                        }
                    }
                    else if ( tempStr.StartsWith(aeCore.AeStrings[1335], StringComparison.OrdinalIgnoreCase) )
                    {
                        AeQzBX = aeCore.AeStrings[1336];
                    }
                }
                if ( excluded.Count > 0 )
                    AeJKJ = excluded.ToArray();
                else
                    AeJKJ = null;
            }
            catch (Exception ex)
            {
                if ( AeY3vW != null)
                    AeY3vW = "!Exception " + ex?.Message;
                return false;
            }
            return true;
        }

        private Task Ae6jJ0g() => Make_Range_Section();
        private async Task Make_Range_Section()
        {
            AeqBXV.Clear();
            if ( AeQzBX == aeCore.AeStrings[1324] )
            {
                AeqBXV.Add("FUNCTION " + aeCore.AeStrings[1337]);
                AeqBXV.Add(aeCore.AeStrings[1312]);
                List<string> rangeColumns = await Get_Range_Columns();
                foreach ( string item in rangeColumns )
                {
                    if ( !String.IsNullOrEmpty(item) )
                        AeqBXV.Add(aeCore.AeStrings[1325] + item);
                }
                AeqBXV.Add(aeCore.AeStrings[1259]);
            }
            else if ( AeQzBX == aeCore.AeStrings[1322] )
            {
                AeqBXV.Add("FUNCTION " + aeCore.AeStrings[1338]);
                AeqBXV.Add(aeCore.AeStrings[1310]);
                List<string> rangeColumns = await Get_Range_Columns();
                var sb = new System.Text.StringBuilder();
                foreach ( string item in rangeColumns )
                {
                    string? letters = item;
                    if ( letters != null && letters.Contains(aeCore.AeStrings[427]) )
                    {
                        letters = letters.Substring(0, letters.IndexOf(aeCore.AeStrings[427]));
                        if ( letters != "ZZZ" )
                        {
                            if ( sb.Length > 0 )
                                sb.Append(',');
                            sb.Append(letters);
                        }
                    }
                }
                AeqBXV.Add(aeCore.AeStrings[1323] + sb.ToString());
                AeqBXV.Add(aeCore.AeStrings[1259]);
            }
            else if ( AeQzBX == aeCore.AeStrings[1327] )
            {
                AeqBXV.Add("FUNCTION " + aeCore.AeStrings[1339]);
                AeqBXV.Add(aeCore.AeStrings[1326]);
                if ( Ae5w5v == aeCore.AeStrings[1331] )
                    AeqBXV.Add(aeCore.AeStrings[1330]);
                else if ( Ae5w5v == aeCore.AeStrings[529] )
                    AeqBXV.Add(aeCore.AeStrings[1332]);
                else
                    AeqBXV.Add(aeCore.AeStrings[1328]);
                if ( AeJ5v == aeCore.AeStrings[313] )
                    AeqBXV.Add(aeCore.AeStrings[1333]);
                if ( AeJKJ != null )
                {
                    List<string> rangeColumns = await Get_Range_Columns();
                    foreach ( string item in rangeColumns )
                    {
                        if ( AeJKJ.Contains(item) )
                        {
                            string? letters = item;
                            if ( letters != null && letters.Contains(aeCore.AeStrings[427]) )
                            {
                                letters = letters.Substring(0, letters.IndexOf(aeCore.AeStrings[427]));
                                AeqBXV.Add(aeCore.AeStrings[1334] + letters);
                            }
                        }
                    }
                }
                AeqBXV.Add(aeCore.AeStrings[1259]);
            }
            else if ( AeQzBX == aeCore.AeStrings[1336] )
            {
                AeqBXV.Add(aeCore.AeStrings[1335]);
                AeqBXV.Add(aeCore.AeStrings[1259]);
            }
        }

        private async Task<string?> Remake_Function(System.Threading.CancellationTokenSource cts)
        {
            string? Error = null;
            if ( AeQzBX != aeCore.AeStrings[1321] )
            {
                Error = await PW!.Engine.RunScriptAsync(AeqBXV, false, cts);
                if ( !String.IsNullOrEmpty(Error) )
                {
                    return aeCore.AeStrings[1340] + Error;
                }
            }
            return Error;
        }

        private bool ProcessGUI()
        {
            try
            {
                Ae4xG4w = PW!.Engine.Tables["ᴁ Current Table"].ColumnNames;
                string? previousSelection    = Ae2ww;
                Ae2ww    = null;
                Selected2ColumnNamesS.Clear();
                if ( AeQY3g )
                {
                    for ( int i = 0; i < Ae4xG4w.Count; i++ )
                    {
                        Selected2ColumnNamesS.Add(Ae4xG4w[i]);
                        if ( Ae4xG4w[i] == previousSelection )
                        {
                            Ae2ww    = Ae4xG4w[i];
                            Load_Selected2Column_Only(i, null);
                        }
                    }
                }
                else
                {
                    for ( int i = 0; i < Ae4xG4w.Count; i++ )
                    {
                        string item = aeCore.IndexToLetters(i) + " (" + Ae4xG4w[i] + ")";
                        Selected2ColumnNamesS.Add(item);
                        if ( item == previousSelection || Ae4xG4w[i] == previousSelection )
                        {
                            Ae2ww = item;
                            Load_Selected2Column_Only(i, null);
                        }
                    }
                }
                if ( Ae2ww == null && Selected2ColumnNamesS.Count > 0 )
                {
                    Ae2ww    = Selected2ColumnNamesS[0];
                    Load_Selected2Column_Only(0, null);
                }

                Ae0k7ww    = null;
                bool isMax = true;
                JoinList.Clear();
                foreach ( string option in AeqwJz )
                {
                    if ( option.StartsWith(aeCore.AeStrings[1341], StringComparison.OrdinalIgnoreCase) )
                    {
                        string? join    = option.Substring(option.IndexOf('=') + 1);
                        if (join != null && join.EndsWith(char.ToString(' ') + "♦")) {
                            join += " ";
                        }
                        JoinList.Add(join);
                    }
                    else if (option.StartsWith(aeCore.AeStrings[1342], StringComparison.OrdinalIgnoreCase) )
                    {
                        isMax = true;
                    }
                    else if (option.StartsWith(aeCore.AeStrings[1343], StringComparison.OrdinalIgnoreCase) )
                    {
                        isMax = false;
                    }
                }
                if ( isMax )
                    Ae9qq3b1v    = aeCore.AeStrings[1344];
                else
                    Ae9qq3b1v    = aeCore.AeStrings[1345];
            }
            catch (Exception ex)
            {
                if ( AeY3vW != null)
                    AeY3vW = "!Exception " + ex?.Message;
                return false;
            }
            return true;
        }
        private Task AeJB2x() => ProcessList();
        private async Task ProcessList(){
            AeqwJz.Clear();
            List<string> joins = await Get_Join();
            if ( joins.Count > 0 )
            {
                AeqwJz.Add("FUNCTION " + aeCore.AeStrings[235]);
                if ( Ae9qq3b1v == aeCore.AeStrings[1344])
                    AeqwJz.Add(aeCore.AeStrings[1342]);
                else if ( Ae9qq3b1v == aeCore.AeStrings[1345])
                    AeqwJz.Add(aeCore.AeStrings[1343]);
                foreach (string option in joins)
                {
                    AeqwJz.Add(aeCore.AeStrings[1341] + option);
                }
                AeqwJz.Add(aeCore.AeStrings[1260]);
            }
        }

        private async Task<string?> Recompile_Function(System.Threading.CancellationTokenSource cts)
        {
            string? Error = null;
            // Get join
            List<string> joins = await Get_Join();
            if ( joins.Count > 0 )
            {
                Error = await PW!.Engine.RunScriptAsync(AeqwJz, false, cts);
                if ( !String.IsNullOrEmpty(Error) )
                {
                    return aeCore.AeStrings[1346] + Error;
                }
            }
            return Error;
        }
    }
}
