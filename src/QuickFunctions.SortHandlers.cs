/*
 * Handles the sort and arrange controls of a Blazor component. It rebuilds the arrange column list
 * box, switches sort-column labels between bare names and letter-prefixed labels, and re-runs the
 * arrange script when the first sort column or the sort rules change. The three event handlers
 * follow one pattern: skip when IsBusy or args is null, show description as the status, render,
 * yield 50 ms, do the work, put any exception message in StatusMessage, then clear IsBusy and
 * render in finally. Rebuilding the view always runs BuildArrangeScriptAsync, LoadPageAsync and
 * window.Engine.PrepareViewAsync in that order, under an OperationScope built from
 * window.CancellationSource.
 */
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
namespace PririTia
{
    public partial class QuickFunctions : ComponentBase
    {
        /// <summary>
        /// Refills listArrange from arrangeColumnNames and copies the result of
        /// GetArrangeColumnsAsync into ArrangeColumnList. When ArrangeMode equals AeStrings[1324],
        /// each label is the bare name; otherwise it is IndexToLetters(i) + " (name)", so index 2
        /// named "Qty" gives IndexToLetters(2) + " (Qty)".
        /// </summary>
        private async Task ResetArrangeColumnsAsync()
        {
            // When AirEnabled is false, the method resumes on aeCore.AeSyncContext before it
            // touches the list box.
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            if (listArrange != null)
            {
                var dataList = listArrange.GetDataList();
                // The whole current data list is removed so that the new labels replace the old
                // ones rather than being added after them.
                if (dataList != null) await listArrange.RemoveItemAsync(dataList);
                List<string> list = new List<string>();
                for (int i = 0; i < arrangeColumnNames.Count; i++)
                {
                    if (ArrangeMode == aeCore.AeStrings[1324]) list.Add((arrangeColumnNames[i]));
                    else list.Add(aeCore.IndexToLetters(i) + " (" + arrangeColumnNames[i] + ")");
                }
                // The extra trailing entry is added only in the AeStrings[1327] mode, after all
                // real columns.
                if (ArrangeMode == aeCore.AeStrings[1327]) list.Add("ZZZ (LastColumn)");
                await listArrange.AddItemsAsync(list);
                var items = await GetArrangeColumnsAsync();
                // A null result leaves ArrangeColumnList with its previous contents.
                if (items != null)
                {
                    ArrangeColumnList.Clear();
                    foreach (var item in items)
                    {
                        ArrangeColumnList.Add(item);
                    }
                }
            }
            // This rebuild runs even when listArrange is null.
            using (OperationScope scope = new(window.CancellationSource))
            {
                await BuildArrangeScriptAsync();
                await LoadPageAsync(scope.LinkedSource);
                await window.Engine.PrepareViewAsync(scope.LinkedSource);
            }
        }

        /// <summary>
        /// Relabels SortColumnList for the new name or letter mode and keeps the current SortColumn
        /// pointing at the same column.
        /// </summary>
        public async Task OnSortByNameChanged(ChangeEventArgs args)
        {
            if(!IsBusy && args != null)
            {
                StatusMessage = description;
                IsBusy = true;
                await this.InvokeAsync(StateHasChanged);
                // Awaiting the delay yields before the work starts, so the busy render queued
                // above can run first.
                await Task.Delay(50);
                try
                {
                    try
                    {
                        sortByName = (bool)args.Value;
                        using (OperationScope scope = new(window.CancellationSource))
                        {
                            List<string> columns = new();
                            // oldvalue is translated into the new label form when it matches a
                            // column. For example, switching to names with SortColumn equal to
                            // IndexToLetters(2) + " (Qty)" gives "Qty". With no match, the old
                            // text is kept as it is.
                            string oldvalue = SortColumn;
                            if (SortByName)
                            {
                                for (int i = 0; i < sortColumnNames.Count; i++)
                                {
                                    columns.Add(sortColumnNames[i]);
                                    if (oldvalue == aeCore.IndexToLetters(i) + " (" + sortColumnNames[i] + ")") oldvalue = sortColumnNames[i];
                                }
                            }
                            else
                            {
                                for (int i = 0; i < sortColumnNames.Count; i++)
                                {
                                    columns.Add(aeCore.IndexToLetters(i) + " (" + sortColumnNames[i] + ")");
                                    if (oldvalue == sortColumnNames[i]) oldvalue = aeCore.IndexToLetters(i) + " (" + sortColumnNames[i] + ")";
                                }
                            }
                            SortColumnList.Clear();
                            foreach (var item in columns)
                            {
                                SortColumnList.Add(item);
                            }
                            SortColumn = oldvalue;
                        }
                    }
                    catch (Exception ex)
                    {
                        // description was written to StatusMessage on entry, so StatusMessage is
                        // null here only if description was null.
                        if(StatusMessage != null) StatusMessage = "!Exception " + ex?.Message;
                    }
                }
                finally
                {
                    // The finally block resets IsBusy even after an exception, so later events are
                    // not ignored.
                    if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
                    IsBusy = false;
                    StateHasChanged();
                }
            }
        }
        /// <summary>
        /// Stores the selected item as arrangeSortFirst, then rebuilds the script and view. A
        /// failure there is shown in StatusMessage.
        /// </summary>
        public async Task OnArrangeSortFirstSelected(SelectEventArgs<string> args)
        {
            if(!IsBusy && args != null)
            {
                StatusMessage = description;
                IsBusy = true;
                await this.InvokeAsync(StateHasChanged);
                await Task.Delay(50);
                try
                {
                    try
                    {
                        arrangeSortFirst = args?.ItemData;
                        using (OperationScope scope = new(window.CancellationSource))
                        {
                            await BuildArrangeScriptAsync();
                            await LoadPageAsync(scope.LinkedSource);
                            await window.Engine.PrepareViewAsync(scope.LinkedSource);
                        }
                    }
                    catch (Exception ex)
                    {
                        if(StatusMessage != null) StatusMessage = "!Exception " + ex?.Message;
                    }
                }
                finally
                {
                    if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
                    IsBusy = false;
                    StateHasChanged();
                }
            }
        }
        /// <summary>
        /// Syncs the sort mode and SortColumn from the first selected rule. An empty selection only
        /// stores the empty array.
        /// </summary>
        public async Task OnSortRulesChanged(ListBoxChangeEventArgs<string[], string> args)
        {
            if(!IsBusy && args != null)
            {
                StatusMessage = description;
                IsBusy = true;
                await this.InvokeAsync(StateHasChanged);
                await Task.Delay(50);
                try
                {
                    try
                    {
                        sortRulesSelected = args.Value.ToArray();
                        if (sortRulesSelected.Length != 0) using (OperationScope scope = new(window.CancellationSource))
                        {
                            // A rule ending with AeStrings[131] selects letter labels; any other
                            // rule selects names.
                            if(SortRulesSelected[0].EndsWith(aeCore.AeStrings[131])) SortByName = false; else SortByName = true;

                            string[] parts = SortRulesSelected[0].Split(new[] { aeCore.AeContinuation }, StringSplitOptions.None);
                            // Only a rule that splits into at least three parts on AeContinuation
                            // is used, and parts[0] holds the column name.
                            if(parts.Length > 2)
                            {
                                if(SortByName) { 
                                    foreach(string column in SortColumnList)
                                    {
                                        if(parts[0] == column)
                                        {
                                            SortColumn = column;
                                            break;
                                        }
                                    }
                                } else
                                {
                                    // In letter mode, each label is cut before its first
                                    // AeStrings[427] before it is compared. If no label matches,
                                    // SortColumn stays unchanged.
                                    foreach(string column in SortColumnList)
                                    {
                                        string baseName = column;
                                        if(baseName != null && baseName.Contains(aeCore.AeStrings[427])) baseName = baseName.Substring(0, baseName.IndexOf(aeCore.AeStrings[427]));
                                        if(parts[0] == baseName)
                                        {
                                            SortColumn = column;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if(StatusMessage != null) StatusMessage = "!Exception " + ex?.Message;
                    }
                }
                finally
                {
                    if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
                    IsBusy = false;
                    StateHasChanged();
                }
            }
        }
    }
}
