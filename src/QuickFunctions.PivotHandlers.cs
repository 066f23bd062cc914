/*
 * Handles the pivot controls of the QuickFunctions component: picking the pivot column, picking
 * the value column, switching column labels between bare names and lettered labels, and reading
 * the sort rules. The four event handlers share one pattern. Each ignores the event while IsBusy
 * is set or args is null, shows description as the status and marks itself busy, then does its
 * work in a try block. Its catch turns any exception into a "!Exception" status. Its finally waits
 * on aeCore.AeSyncContext when AirEnabled is false, clears IsBusy and re-renders. Column choices
 * rebuild the pivot script and reload the page and view, while the naming toggle rebuilds the
 * three dropdown lists and converts the current selections to the new label form.
 */
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;

namespace PririTia;

public partial class QuickFunctions: ComponentBase
{
    /// <summary>
    /// Stores the chosen pivot column, then reloads the keep columns, rebuilds the pivot script,
    /// loads the page and prepares the view, in that order. Every async step gets the same
    /// LinkedSource, taken from an OperationScope built on window.CancellationSource.
    /// </summary>
    private async Task OnPivotColumnSelected(SelectEventArgs<string> args)
    {
        // Returning while IsBusy is set keeps a second selection from starting while an earlier
        // operation is still running; the new choice is then dropped, not queued.
        if (IsBusy || args == null)
            return;

        StatusMessage = description;
        IsBusy = true;
        // Rendering through InvokeAsync and then yielding for 50 ms lets the busy status show
        // before the longer work begins.
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);

        try
        {
            try
            {
                pivotColumn = args?.ItemData;
                // The using declaration disposes the scope when the inner try block ends, whether
                // the steps finish or throw.
                using var scope = new OperationScope(window.CancellationSource);
                await LoadPivotKeepColumnsAsync(scope.LinkedSource);
                await BuildPivotScriptAsync();
                await LoadPageAsync(scope.LinkedSource);
                await window.Engine.PrepareViewAsync(scope.LinkedSource);
            }
            catch (Exception ex)
            {
                // The status is only replaced when it is non-null, so if description was null an
                // exception leaves no message.
                if (StatusMessage != null)
                    StatusMessage = "!Exception " + ex?.Message;
            }
        }
        finally
        {
            // The finally block runs after success and after a caught exception. The wait on
            // AeSyncContext comes before IsBusy is cleared, so a new event cannot start until that
            // wait ends.
            if (aeCore.AirEnabled is false)
            {
                await aeCore.AeSyncContext;
            }

            IsBusy = false;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Stores the chosen value column, suggests aggregations for the matching column, then rebuilds
    /// the pivot script, loads the page and prepares the view. Unlike the pivot column handler, it
    /// does not reload the keep columns.
    /// </summary>
    private async Task OnPivotValueColumnSelected(SelectEventArgs<string> args)
    {
        if (IsBusy || args == null)
            return;

        StatusMessage = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);

        try
        {
            try
            {
                pivotValueColumn = args?.ItemData;
                using var scope = new OperationScope(window.CancellationSource);
                var columnNames = currentTable.ColumnNames;
                var columnTypes = currentTable.ColumnTypes;
                // The loop bound comes from columnTypes while columnNames is indexed, so both
                // lists must have the same length.
                for (var i = 0; i < columnTypes.Count; i++)
                {
                    // A column named Price at index i gets the label made of IndexToLetters(i), a
                    // space and "(Price)". Comparing against both the bare name and this label
                    // lets the match work in either naming mode.
                    var label = $"{aeCore.IndexToLetters(i)} ({columnNames[i]})";
                    if (PivotValueColumn == columnNames[i] || PivotValueColumn == label)
                    {
                        // Only the first matching column is used; break stops the search there.
                        SuggestAggregations(i);
                        break;
                    }
                }

                await BuildPivotScriptAsync();
                await LoadPageAsync(scope.LinkedSource);
                await window.Engine.PrepareViewAsync(scope.LinkedSource);
            }
            catch (Exception ex)
            {
                if (StatusMessage != null)
                    StatusMessage = "!Exception " + ex?.Message;
            }
        }
        finally
        {
            if (aeCore.AirEnabled is false)
            {
                await aeCore.AeSyncContext;
            }

            IsBusy = false;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Switches between showing columns by bare name and by lettered label, then rebuilds the
    /// pivot, value and keep lists in the new form. Any current selections are carried across. If
    /// args.Value is not a bool, the cast throws and the catch reports it.
    /// </summary>
    private async Task OnPivotByNameChanged(ChangeEventArgs args)
    {
        if (IsBusy || args == null)
            return;

        StatusMessage = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);

        try
        {
            try
            {
                pivotByName = (bool)args.Value;
                using var scope = new OperationScope(window.CancellationSource);
                List<string> valueColumns = new();
                List<string> pivotColumns = new();

                List<string> keepColumns = new();
                // The current selections are copied before the lists are cleared, so they can be
                // translated to the new label form.
                var selectedValueColumn = PivotValueColumn;
                var selectedPivotColumn = PivotColumn;

                var columnNames = currentTable.ColumnNames;

                // In name mode, a lettered label becomes the bare name when it starts with that
                // column's letters followed by a space. For example, the label for Price at index
                // i turns back into "Price".
                if (PivotByName)
                {
                    // The noPivot entry always comes first in the pivot list. The value list has
                    // no such entry.
                    pivotColumns.Add(noPivot);
                    for (var i = 0; i < columnNames.Count; i++)
                    {
                        pivotColumns.Add($"{columnNames[i]}");
                        if (selectedPivotColumn.StartsWith( aeCore.IndexToLetters(i) + " "))
                            selectedPivotColumn = $"{columnNames[i]}";
                        valueColumns.Add($"{columnNames[i]}");
                        if (selectedValueColumn != null && selectedValueColumn.StartsWith( aeCore.IndexToLetters(i) + " "))
                            selectedValueColumn = $"{columnNames[i]}";
                    }

                    // Each keep column is matched to the first column whose letters and space it
                    // starts with. Entries with no match are left out of the new list.
                    var list = await GetPivotKeepColumnsAsync();
                    foreach (var keepColumn in list)
                    {
                        for (var i = 0; i < columnNames.Count; i++)
                        {
                            if (keepColumn.StartsWith(aeCore.IndexToLetters(i) + " "))
                            {
                                keepColumns.Add($"{columnNames[i]}");
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // In label mode, a selection that equals a bare column name becomes that
                    // column's lettered label; any other selection stays unchanged.
                    pivotColumns.Add(noPivot);
                    for (var i = 0; i < columnNames.Count; i++)
                    {
                        string item = $"{aeCore.IndexToLetters(i)} ({columnNames[i]})";
                        pivotColumns.Add(item);
                        if (selectedPivotColumn == columnNames[i])
                            selectedPivotColumn = item;
                        valueColumns.Add(item);
                        if (selectedValueColumn != null && selectedValueColumn == columnNames[i])
                            selectedValueColumn = item;
                    }
                    var list = await GetPivotKeepColumnsAsync();
                    foreach (var keepColumn in list)
                    {
                        for (var i = 0; i < columnNames.Count; i++)
                        {
                            if (keepColumn == columnNames[i])
                            {
                                string item = $"{aeCore.IndexToLetters(i)} ({columnNames[i]})";
                                keepColumns.Add(item);
                                break;
                            }
                        }
                    }
                }

                // Each list is cleared and refilled in place. Its selection is assigned only after
                // the refill, so the chosen value is already one of the new entries.
                PivotColumnList.Clear();
                foreach (var column in pivotColumns)
                { 
                    PivotColumnList.Add(column); 
                }

                PivotColumn = selectedPivotColumn;

                PivotValueColumnList.Clear();
                foreach (var column in valueColumns)
                {
                    PivotValueColumnList.Add(column);
                }

                PivotValueColumn = selectedValueColumn;
                PivotKeepColumnList.Clear();
                foreach(var column in keepColumns)
                {
                    PivotKeepColumnList.Add(column);
                }
            }
            catch (Exception ex)
            {
                if (StatusMessage != null)
                    StatusMessage = "!Exception " + ex?.Message;
            }
        }
        finally
        {
            if (aeCore.AirEnabled is false)
            {
                await aeCore.AeSyncContext;
            }

            IsBusy = false;
            StateHasChanged();
        }
    }


    /// <summary>
    /// Performs the same steps as OnPivotByNameChanged. It reads a bool from args.Value into
    /// pivotByName, rebuilds the pivot, value and keep lists in the matching label form, and
    /// translates the current selections.
    /// </summary>
    private async Task DestinationRadioButton_ValueChange(ChangeEventArgs args)
    {
        if (IsBusy || args == null)
            return;

        StatusMessage = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);

        try
        {
            try
            {
                pivotByName = (bool)args.Value;
                using var scope = new OperationScope(window.CancellationSource);
                List<string> valueColumns = new();
                List<string> pivotColumns = new();

                List<string> keepColumns = new();
                var selectedValueColumn = PivotValueColumn;
                var selectedPivotColumn = PivotColumn;

                var columnNames = currentTable.ColumnNames;

                if (PivotByName)
                {
                    pivotColumns.Add(noPivot);
                    for (var i = 0; i < columnNames.Count; i++)
                    {
                        pivotColumns.Add($"{columnNames[i]}");
                        if (selectedPivotColumn.StartsWith(aeCore.IndexToLetters(i) + " "))
                            selectedPivotColumn = $"{columnNames[i]}";
                        valueColumns.Add($"{columnNames[i]}");
                        if (selectedValueColumn != null && selectedValueColumn.StartsWith(aeCore.IndexToLetters(i) + " "))
                            selectedValueColumn = $"{columnNames[i]}";
                    }

                    var list = await GetPivotKeepColumnsAsync();
                    foreach (var keepColumn in list)
                    {
                        for (var i = 0; i < columnNames.Count; i++)
                        {
                            if (keepColumn.StartsWith(aeCore.IndexToLetters(i) + " "))
                            {
                                keepColumns.Add($"{columnNames[i]}");
                                break;
                            }
                        }
                    }
                }
                else
                {
                    pivotColumns.Add(noPivot);
                    for (var i = 0; i < columnNames.Count; i++)
                    {
                        string item = $"{aeCore.IndexToLetters(i)} ({columnNames[i]})";
                        pivotColumns.Add(item);
                        if (selectedPivotColumn == columnNames[i])
                            selectedPivotColumn = item;
                        valueColumns.Add(item);
                        if (selectedValueColumn != null && selectedValueColumn == columnNames[i])
                            selectedValueColumn = item;
                    }
                    var list = await GetPivotKeepColumnsAsync();
                    foreach (var keepColumn in list)
                    {
                        for (var i = 0; i < columnNames.Count; i++)
                        {
                            if (keepColumn == columnNames[i])
                            {
                                string item = $"{aeCore.IndexToLetters(i)} ({columnNames[i]})";
                                keepColumns.Add(item);
                                break;
                            }
                        }
                    }
                }

                PivotColumnList.Clear();
                foreach (var column in pivotColumns)
                {
                    PivotColumnList.Add(column);
                }

                PivotColumn = selectedPivotColumn;

                PivotValueColumnList.Clear();
                foreach (var column in valueColumns)
                {
                    PivotValueColumnList.Add(column);
                }

                PivotValueColumn = selectedValueColumn;
                PivotKeepColumnList.Clear();
                foreach (var column in keepColumns)
                {
                    PivotKeepColumnList.Add(column);
                }
            }
            catch (Exception ex)
            {
                if (StatusMessage != null)
                    StatusMessage = "!Exception " + ex?.Message;
            }
        }
        finally
        {
            if (aeCore.AirEnabled is false)
            {
                await aeCore.AeSyncContext;
            }

            IsBusy = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Returns the current sort rules as a new list. It waits on AeSyncContext first when
    /// AirEnabled is false.
    /// </summary>
    async Task<List<string>> GetSortRulesAsync()
    {
        if (aeCore.AirEnabled is  false)
        {
            await aeCore.AeSyncContext;
        }

        // The copy of SortRuleList is used only when listSort is null. Otherwise the list
        // control's data replaces it, and a null data list gives an empty result rather than
        // falling back to SortRuleList.
        var result = SortRuleList.ToList();
        if (listSort != null)
        {
            var items = listSort.GetDataList();
            if (items == null)
                result = new();
            else
                result = items.ToList();
        }

        return result;
    }
}
