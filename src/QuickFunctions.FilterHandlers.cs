/*
 * These handlers respond to dropdown and list box selections in a Blazor component. Picking a
 * filter column loads saved criteria for that column, and picking a pivot aggregation rebuilds the
 * pivot script and reloads the page. Removing arrange columns or filter rules deletes the selected
 * entries from their list box and refills the backing list from the box. The two selection
 * handlers share an IsBusy guard that drops events while a run is active, and their finally blocks
 * clear that flag and re-render even after an exception.
 */
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;

namespace PririTia
{
    public partial class QuickFunctions : ComponentBase
    {
        private async Task OnFilterColumnSelected(SelectEventArgs<string>? args)
        {
            if (IsBusy || args == null) return;
            StatusMessage = description;

            IsBusy = true;
            await InvokeAsync(StateHasChanged);
            // After the busy state is queued for rendering, this short pause gives it a chance to
            // appear before the work starts.
            await Task.Delay(50);

            try
            {
                filterColumn = args?.ItemData;
                using var dataScope = new OperationScope(window.CancellationSource);
                var criteria = FilterCriteria;
                
                // Matching by name loads criteria by position in FilterColumnList. Otherwise the
                // index is derived from the column text.
                if (FilterByName)
                {
                    for (var i = 0; i < FilterColumnList.Count; i++)
                    {
                        // The loop does not stop at the first match, so a name listed twice loads
                        // criteria once for each index.
                        if (FilterColumn == FilterColumnList[i])
                        {
                            LoadFilterCriteria(i, criteria);
                        }
                    }
                }
                else
                {
                    string? letters = FilterColumn;
                    // Only the part before the first occurrence of the separator string is turned
                    // into a column index. Text without the separator loads nothing.
                    if (letters != null && letters.Contains(aeCore.AeStrings[427]))
                    {
                        letters = letters.Substring(0, letters.IndexOf(aeCore.AeStrings[427]));
                        LoadFilterCriteria(aeCore.AeColumnToIndex(letters), criteria);
                    }
                }
            }
            catch (Exception ex)
            {
                // StatusMessage was set from description above, so the error text is dropped only
                // when description was null.
                if (StatusMessage != null)
                    StatusMessage = "!Exception " + ex?.Message;
            }
            finally
            {
                // When AirEnabled is false, this waits on the core sync context before the busy
                // flag is cleared.
                if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Null is passed because the removal reads only the current selection and never uses the
        /// event argument.
        /// </summary>
        private Task DeleteArrangeColumnsAsync() => RemoveSelectedArrangeColumnsAsync(null);
        private async Task RemoveSelectedArrangeColumnsAsync(SelectEventArgs<string>? args)
        {
            if (ArrangeColumnsSelected != null)
            {
                // The selection is copied into a new list before the list box removes those items.
                var listUpdate = ArrangeColumnsSelected.ToList();
                
                if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
                await listArrange.RemoveItemAsync(listUpdate);
                
                var items = await GetArrangeColumnsAsync();

                // A null result leaves ArrangeColumnList with its old contents rather than
                // emptying it.
                if (items != null)
                {
                    ArrangeColumnList.Clear();
                    foreach (var item in items)
                    {
                        ArrangeColumnList.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Delete all quick function table items in list.
        /// </summary>
        private Task DeleteFilterRulesAsync() => RemoveSelectedFilterRulesAsync(null);
        private async Task RemoveSelectedFilterRulesAsync(SelectEventArgs<string>? args)
        {
            // With no selection, nothing is removed and the filter script and page are not
            // rebuilt.
            if (FilterRulesSelected == null) return;
            
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            var listUpdate = FilterRulesSelected.ToList();
            await listFilter.RemoveItemAsync(listUpdate);
            
            var items = await GetFilterRulesAsync(); 

            if (items != null)
            {
                FilterRuleList.Clear();
                foreach (var item in items)
                {
                    FilterRuleList.Add(item);
                }
            }

            // One scope's linked cancellation source is shared by the page load and the view
            // preparation.
            using var dataScope = new OperationScope(window.CancellationSource);

            await BuildFilterScriptAsync();
            await LoadPageAsync(dataScope.LinkedSource);
            await window.Engine.PrepareViewAsync(dataScope.LinkedSource);
        }

        private async Task OnPivotAggregationSelected(SelectEventArgs<string>? args)
        {
            if (IsBusy || args == null) return;
            StatusMessage = description;

            IsBusy = true;
            await InvokeAsync(StateHasChanged);
            await Task.Delay(50);

            try
            {
                pivotAggregation = args?.ItemData;
                using var dataScope = new OperationScope(window.CancellationSource);
                await BuildPivotScriptAsync();
                await LoadPageAsync(dataScope.LinkedSource);
                await window.Engine.PrepareViewAsync(dataScope.LinkedSource);
            }
            catch (Exception ex)
            {
                if (StatusMessage != null)
                    StatusMessage = "!Exception " + ex?.Message;
            }
            finally
            {
                if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Returns the pivot keep columns, taken from the list box data when the list box is available.
        /// </summary>
        private async Task<List<string>?> GetPivotKeepColumnsAsync()
        {
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            List<string> columns = PivotKeepColumnList.ToList();

            // When the list box exists, its data replaces the fallback copy, and null data yields
            // an empty list rather than the fallback.
            if (listPivotKeepColumns != null)
            {
                var items = listPivotKeepColumns.GetDataList();
                columns = items != null ? items.ToList() : new List<string>();
            }

            return columns;
        }

    }
}
