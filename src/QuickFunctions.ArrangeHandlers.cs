/*
 * Blazor event handlers that react to changes in the arrange, secondary sort, sort rule and filter
 * controls by storing the new choice, rebuilding the matching script and refreshing the view. The
 * three change handlers share one pattern: ignore the event while IsBusy is set, show the
 * description text and the busy state, do the work inside an OperationScope tied to the window's
 * CancellationSource, write any exception into StatusMessage, and finally clear IsBusy and
 * re-render. Where a page is reloaded, the script is always built first, then LoadPageAsync runs,
 * then the engine's PrepareViewAsync, all sharing the scope's linked token.
 */
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;

namespace PririTia
{
    public partial class QuickFunctions
    {
        async Task OnArrangeChanged(ChangeEventArgs args)
        {
            // While an earlier handler is running, the new event is dropped rather than queued, so
            // its value is never stored.
            if (this.IsBusy || args == null)
            {
                return;
            }

            StatusMessage = description;
            IsBusy = true;
            await this.InvokeAsync(StateHasChanged);
            // Draw the busy indicator for smooth UI
            await Task.Delay(50);

            try
            {
                // The cast assumes the value is a string; anything else throws
                // InvalidCastException, which the catch below turns into a status message.
                arrangeMode = (string)args.Value;

                using var scope = new OperationScope(this.window.CancellationSource);

                //Select Columns UI
                if (this.listArrange != null)
                {
                    // Every current entry is removed before new ones are added, so switching modes
                    // never piles up entries from earlier modes.
                    var values = this.listArrange.GetDataList();
                    if (values != null)
                    {

                        var valuesList = values.ToList();
                        await this.listArrange.RemoveItemAsync(valuesList);
                        this.listArrange.GetDataList();
                    }

                    var items = new List<string>();

                    if (arrangeMode == aeCore.AeStrings[1321])
                    {
                        // In this mode the arrange collection is cleared and items stays empty, so
                        // the list box ends up empty.
                        arrange.Clear();
                    }
                    else
                    if (arrangeMode == aeCore.AeStrings[1324]) //All Column Names
                    {
                        for (int i = 0; i < arrangeColumnNames.Count; i++)
                        {
                            items.Add(arrangeColumnNames[i]);
                        }
                    }
                    else
                    if (arrangeMode == aeCore.AeStrings[1322]) //Column Names with Letters
                    {
                        for (int i = 0; i < arrangeColumnNames.Count; i++)
                        {
                            // For column 0 named "Name", the entry is the text from
                            // IndexToLetters(0) followed by " (Name)".
                            items.Add(aeCore.IndexToLetters(i) + " (" + arrangeColumnNames[i] + ")");
                        }
                    }
                    else
                    if (arrangeMode == aeCore.AeStrings[1327]) //Column Names with Letters Add ZZZ (LastColumn)
                    {
                        for (int i = 0; i < arrangeColumnNames.Count; i++)
                        {
                            items.Add(aeCore.IndexToLetters(i) + " (" + arrangeColumnNames[i] + ")");
                        }
                        // This extra entry is added after all real columns, so it always sits last
                        // in the list.
                        items.Add("ZZZ (LastColumn)");
                    }
                    else
                    if (arrangeMode == aeCore.AeStrings[1336]) //Nothing
                    {
                    }

                    // When arrangeMode matches none of the compared strings, items is empty and no
                    // entries are added.
                    await this.listArrange.AddItemsAsync(items);

                    //Update list
                    var scList = await GetArrangeColumnsAsync();
                    // ArrangeColumnList is replaced only when a list comes back; on null it keeps
                    // its previous contents.
                    if (scList != null)
                    {
                        ArrangeColumnList.Clear();

                        foreach (var val in scList)
                        {
                            ArrangeColumnList.Add(val);
                        }
                    }
                }

                await BuildArrangeScriptAsync();
                await LoadPageAsync(scope.LinkedSource);

                await this.window.Engine.PrepareViewAsync(scope.LinkedSource);
            }
            catch (Exception ex)
            {
                // The error is shown only when StatusMessage is non-null, so this depends on
                // description having been non-null when it was assigned above.
                if (StatusMessage != null)
                {
                    StatusMessage = "!Exception " + ex?.Message;
                }
            }
            finally
            {
                // When AirEnabled is false, the sync context is awaited first, so clearing IsBusy
                // and rendering run after that await.
                if (aeCore.AirEnabled == false)
                {
                    await aeCore.AeSyncContext;
                }

                this.IsBusy = false;
                this.StateHasChanged();
            }

        }
        /// <summary>
        /// Stores the chosen secondary sort item, then rebuilds the arrange script and view with
        /// the same busy pattern as the handler above.
        /// </summary>
        async Task OnArrangeSortSecondSelected(SelectEventArgs<string> args)
        {
            if (this.IsBusy || args == null)
            {
                return;
            }

            StatusMessage = description;
            IsBusy = true;
            await this.InvokeAsync(StateHasChanged);
            // Draw the busy indicator for smooth UI
            await Task.Delay(50);

            try
            {
                arrangeSortSecond = args.ItemData;

                using var scope = new OperationScope(this.window.CancellationSource);
                await BuildArrangeScriptAsync();
                await LoadPageAsync(scope.LinkedSource);
                await this.window.Engine.PrepareViewAsync(scope.LinkedSource);
            }
            catch (Exception ex)
            {
                if (StatusMessage != null)
                {
                    StatusMessage = "!Exception " + ex?.Message;
                }
            }
            finally
            {
                if (aeCore.AirEnabled == false)
                {
                    await aeCore.AeSyncContext;
                }

                this.IsBusy = false;
                this.StateHasChanged();
            }

        }

        Task DeleteSortRulesAsync() => RemoveSelectedSortRulesAsync(null);
        /// <summary>
        /// Removes the selected rules from listSort, reloads SortRuleList from GetSortRulesAsync,
        /// then rebuilds the sort script and view. It neither checks nor sets IsBusy, and
        /// exceptions from these calls reach the caller.
        /// </summary>
        public async Task RemoveSelectedSortRulesAsync(List<aeQueryRecord>? queryRecords)
        {
            if (SortRulesSelected != null)
            {
                // Here the sync context is awaited before the list is changed, not after the work
                // as in the handlers.
                if (aeCore.AirEnabled == false)
                {
                    await aeCore.AeSyncContext;
                }

                // The selection is copied into a new list before it is handed to the removal call.
                var valuesList = SortRulesSelected.ToList();
                await listSort.RemoveItemAsync(valuesList);

                var items = await GetSortRulesAsync();

                if (items != null)
                {
                    this.SortRuleList.Clear();

                    foreach (var val in items)
                    {
                        SortRuleList.Add(val);
                    }
                }

                using var scope = new OperationScope(this.window.CancellationSource);

                await BuildSortScriptAsync();
                await LoadPageAsync(scope.LinkedSource);

                await this.window.Engine.PrepareViewAsync(scope.LinkedSource);

            }
        }

        /// <summary>
        /// Stores the filter mode and rebuilds the filter script. Unlike the other handlers, it
        /// neither reloads the page nor prepares the view.
        /// </summary>
        async Task OnFilterModeChanged(ChangeEventArgs args)
        {
            if (this.IsBusy || args == null)
            {
                return;
            }

            StatusMessage = description;
            IsBusy = true;
            await this.InvokeAsync(StateHasChanged);
            // Draw the busy indicator for smooth UI
            await Task.Delay(50);

            try
            {
                filterMode = (string)args.Value;

                using var scope = new OperationScope(this.window.CancellationSource);
                await BuildFilterScriptAsync();
            }
            catch (Exception ex)
            {
                if (StatusMessage != null)
                {
                    StatusMessage = "!Exception " + ex?.Message;
                }
            }
            finally
            {
                if (aeCore.AirEnabled == false)
                {
                    await aeCore.AeSyncContext;
                }

                this.IsBusy = false;
                this.StateHasChanged();
            }

        }
    }
}
