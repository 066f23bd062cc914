/*
 * Handles the command buttons and the filter-rule list box of the quick-functions dialog. Both
 * handlers follow one pattern: ignore input while IsBusy is set, show the description as status,
 * set IsBusy and re-render, then do the work inside an OperationScope built on the window's
 * cancellation source. Any exception becomes a status message starting with "!Exception", and a
 * finally block clears IsBusy and re-renders. OnCommandClick dispatches on the command tag; OK
 * runs the write-to-text-file script, stores the rules and results on the engine's current record
 * and closes the window. OnFilterRulesChanged loads the first selected filter rule back into the
 * column, criteria and value editors.
 */
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;

namespace PririTia;

public partial class QuickFunctions : ComponentBase
{
    /// <summary>
    /// Button handlers pass string tags, and the shared handler compares with Equals, so a tag
    /// matches only when it is a string equal to the command text.
    /// </summary>
    private Task OnButtonClick(string tag) => OnCommandClick(tag);
    private async Task OnCommandClick(object tag)
    {
        // Cancel is checked before the busy guard so the window can close even while another
        // command runs; it sets the record's status and returns without touching IsBusy.
        if (tag.Equals("Cancel"))
        {
            window.Engine.CurrentRecord.Status = aeCore.AeStrings[0];
            await window.Close().ConfigureAwait(true);
            return;
        }

        // A second click during a running command is dropped, not queued.
        if (IsBusy) return;

        // Update Status immediately (before await)
        StatusMessage = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        // The render plus the short delay let the busy state and status reach the screen before
        // the work starts.
        await Task.Delay(50).ConfigureAwait(true);

        try
        {
            try
            {
                // Long-running calls below receive scope.LinkedSource, which comes from the scope
                // built on the window's cancellation source.
                using (var scope = new OperationScope(window.CancellationSource))
                {
                    string? command = tag as string;

                    if (command.Equals("Help"))
                    {
                        string topic = aeCore.AeStrings[1293];
                        aeCore.AeOpenBrowser(string.Concat("https://help.vendor.example/function/", topic, aeCore.AeHelpTracking));
                    }
                    else if (command.Equals("OK"))
                    {
                        await BuildScriptsAsync().ConfigureAwait(true);
                        // With nothing to write or no file name, OK stops here and the window
                        // stays open; the finally block still clears IsBusy.
                        if (writeToTextFile.Count == 0 || string.IsNullOrWhiteSpace(BaseFileName)) return;

                        await LoadPageAsync(scope.LinkedSource).ConfigureAwait(true);
                        string filePath = Path.Combine(OutputFolder, BaseFileName);

                        // Saved queries are searched only when the target path differs from
                        // queryFilePath, so rerunning a query onto its own file asks no question.
                        if (filePath != queryFilePath)
                        {
                            List<aeQueryRecord> records = await DatabaseService.GetQueriesAsync().ConfigureAwait(true);
                            foreach (aeQueryRecord record in records)
                            {
                                if (filePath == record.FilePath)
                                {
                                    // IsBusy is cleared while the confirmation dialog is open so
                                    // the page can respond, then set again before work resumes;
                                    // the first matching record ends the search, and declining
                                    // leaves the window open.
                                    IsBusy = false;
                                    StateHasChanged();
                                    bool confirmed = await DialogService.ConfirmAsync(aeCore.AeStrings[1294], aeCore.AeStrings[1295]).ConfigureAwait(true);
                                    IsBusy = true;
                                    StateHasChanged();
                                    if (!confirmed) return;
                                    break;
                                }
                            }
                        }

                        // A null result from the script is stored as aeCore.AeOk.
                        status = await RunWriteToTextFileScriptAsync(scope.LinkedSource).ConfigureAwait(true) ?? aeCore.AeOk;
                        // Each rule list is joined into one string with AeJoinLines and saved on
                        // the current record with the path, run time and status before the window
                        // closes.
                        window.Engine.CurrentRecord.FilePath = filePath;
                        window.Engine.CurrentRecord.Pivot = aeCore.AeJoinLines(pivot);
                        window.Engine.CurrentRecord.Arrange = aeCore.AeJoinLines(arrange);
                        window.Engine.CurrentRecord.Filter = aeCore.AeJoinLines(filter);
                        window.Engine.CurrentRecord.Sort = aeCore.AeJoinLines(sort);
                        window.Engine.CurrentRecord.Top = aeCore.AeJoinLines(top);
                        window.Engine.CurrentRecord.WriteToTextFile = aeCore.AeJoinLines(writeToTextFile);
                        window.Engine.CurrentRecord.LastRun = DateTime.Now;
                        window.Engine.CurrentRecord.Aeq6vV4q = aeCore.AeStaticRef.AeHelper.RunMessage;
                        window.Engine.CurrentRecord.Status = status;
                        await window.Close().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1296]))
                    {
                        // Rebuilds the scripts, reloads the page and asks the engine to prepare
                        // the view, keeping the window open.
                        await BuildScriptsAsync().ConfigureAwait(true);
                        await LoadPageAsync(scope.LinkedSource).ConfigureAwait(true);
                        await window.Engine.PrepareViewAsync(scope.LinkedSource).ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1297]))
                    {
                        await DeletePivotKeepColumnsAsync(scope.LinkedSource).ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1298]))
                    {
                        await ResetArrangeColumnsAsync().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1299]))
                    {
                        await DeleteArrangeColumnsAsync().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1300]))
                    {
                        await AddFilterRuleAsync(scope.LinkedSource).ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1301]))
                    {
                        await ClearFilterRulesAsync().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1302]))
                    {
                        await DeleteFilterRulesAsync().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1303]))
                    {
                        // The same method serves two sort commands; only the boolean argument
                        // differs.
                        await AddSortRuleAsync(true, scope.LinkedSource).ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1304]))
                    {
                        await AddSortRuleAsync(false, scope.LinkedSource).ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1305]))
                    {
                        await ClearSortRulesAsync().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1306]))
                    {
                        await DeleteSortRulesAsync().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1307]))
                    {
                        string folder = await window.aeBrowseFolder(scope.LinkedSource).ConfigureAwait(true);
                        // A cancelled browse or empty result keeps the existing OutputFolder.
                        if (!string.IsNullOrEmpty(folder))
                        {
                            OutputFolder = folder;
                        }
                    }
                    else if (command.Equals(aeCore.AeStrings[1308]))
                    {
                        string topic = aeCore.AeStrings[1309];
                        aeCore.AeOpenBrowser(string.Concat("https://help.vendor.example/function/", topic, aeCore.AeHelpTracking));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown in the status line rather than rethrown, and only when
                // StatusMessage is not null.
                if (StatusMessage is not null) StatusMessage = "!Exception " + ex?.Message;
            }
        }
        finally
        {
            // Always restore UI state, even on exception
            if (!aeCore.AirEnabled)
            {
                await aeCore.AeSyncContext;
            }

            // This reset runs on every path, including the early returns from OK, so the buttons
            // are unlocked after each command.
            IsBusy = false;
            StateHasChanged();
        }
    }

    private async Task OnFilterRulesChanged(ListBoxChangeEventArgs<string[], string> args)
    {
        // Change events that arrive while busy, or with null arguments, are ignored.
        if (IsBusy || args is null) return;

        // Update Status immediately (before await)
        StatusMessage = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        await Task.Delay(50).ConfigureAwait(true);

        try
        {
            try
            {
                // The selection is kept in filterRulesSelected; an empty selection skips parsing
                // but still runs the busy reset.
                filterRulesSelected = args.Value.ToArray();

                if (filterRulesSelected.Length != 0)
                {
                    using (new OperationScope(window.CancellationSource))
                    {
                        // The suffix of the first selected rule decides how its column is matched:
                        // rules ending with aeCore.AeStrings[131] match by base name, others by
                        // exact name.
                        if (FilterRulesSelected[0].EndsWith(aeCore.AeStrings[131])) FilterByName = false; else FilterByName = true;
                        // The rule text splits on aeCore.AeContinuation into column, criteria and
                        // value; for example "A", "B", "C" joined by that separator gives parts A,
                        // B and C, and fewer than three parts leaves the editors unchanged.
                        string[] parts = FilterRulesSelected[0].Split(new[] { aeCore.AeContinuation }, StringSplitOptions.None);

                        if (parts.Length > 2)
                        {
                            if (FilterByName)
                            {
                                foreach (string name in FilterColumnList)
                                {
                                    if (parts[0] == name)
                                    {
                                        FilterColumn = name;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                foreach (string name in FilterColumnList)
                                {
                                    string baseName = name;
                                    // The base name is the text before the first occurrence of
                                    // aeCore.AeStrings[427]; names without it are compared whole.
                                    // If no column matches, FilterColumn keeps its previous value.
                                    if (baseName is not null && baseName.Contains(aeCore.AeStrings[427])) baseName = baseName.Substring(0, baseName.IndexOf(aeCore.AeStrings[427]));
                                    if (parts[0] == baseName)
                                    {
                                        FilterColumn = name;
                                        break;
                                    }
                                }
                            }

                            // Any parts beyond the third are ignored.
                            FilterCriteria = parts[1];
                            FilterValue = parts[2];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (StatusMessage is not null) StatusMessage = "!Exception " + ex?.Message;
            }
        }
        finally
        {
            // Always restore UI state, even on exception
            if (!aeCore.AirEnabled)
            {
                await aeCore.AeSyncContext;
            }

            IsBusy = false;
            StateHasChanged();
        }
    }
}
