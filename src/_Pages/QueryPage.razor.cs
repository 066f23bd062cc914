/*
 * Shows saved query records from a database service in a Syncfusion grid and lets the user run a
 * new query, re-run, edit, delete, export and import records, preview a record's file, and view
 * the current result table as an HTML worksheet. On first render it loads the list and checks
 * whether a newer version exists. Each action handler returns early when IsBusy is set, otherwise
 * sets it, does its work inside an OperationScope, and in its finally block clears the sheet,
 * drops IsBusy and re-renders. A stored run deletes any listed row with the same FilePath, inserts
 * the new record and reloads Queries. Status text is queued in StatusQueue, moved into StatusLog
 * by RefreshAsync, and StatusBackground picks a style from cancellation, busy state and the last
 * log line.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace PririTia;
public partial class QueryPage
{
    private const string HelpBaseUrl = "https://help.vendor.example/function/";

    /// <summary>
    /// Static, so every instance shares it; AeY3vW starts with this value and HeaderStyle compares
    /// against it to tell whether the header text has been replaced yet.
    /// </summary>
    private static string description = "Open a file to work with";
    private string PageHeading { get; set; }

    private bool IsBusy { get; set; } = false;
    [Inject] private IJSRuntime JSRuntime { get; set; } = null;

    [Inject] private NavigationManager nm { get; set; } = null;

    [Inject] private Syncfusion.Blazor.Popups.SfDialogService DialogService { get; set; } = null;

    [Inject] private aeDatabaseService DatabaseService { get; set; } = null;

    /// <summary>
    /// Relative page path built in OnInitialized and used as the key into aeCore.AeHtmlWindowQueue.
    /// </summary>
    private string pagePath = null;
    private List<string> pageItems = new();
    private List<string> otherItems = new();
    /// <summary>
    /// Assigned only when the window queue holds an entry for pagePath and left null otherwise; its
    /// AeJzkX source is used by first-render loading, header actions, the status background and
    /// CopyStatusLog.
    /// </summary>
    private AeHtmlWindow pageState;

    // A window's return shows a new page: the list that this page reads after storing goes to the page that is shown.
    private List<aeQueryRecord> Queries { get => queries; set { queries = value; if (aeCore.AeQueryParent is QueryPage shown && shown != this) { shown.queries = value; _ = shown.InvokeAsync(shown.StateHasChanged); } } }
    /// <summary>
    /// Backing field for Queries; the grid's list lives here, and the Queries setter also copies
    /// the list to whichever instance is registered as aeCore.AeQueryParent.
    /// </summary>
    private List<aeQueryRecord> queries = new();
    public string NewQueryLabel { get; set; } = null;
    public string FilePreview { get; set; } = null;
    public bool UpdateAvailable { get; set; } = false;
    /// <summary>
    /// Header text; it is replaced at first render when Ae0y4bg is non-empty, and HeaderStyle reads
    /// it.
    /// </summary>
    public string AeY3vW { get; set; } = description;
    public bool HasSelection { get; set; } = false;
    public string ResultMessage { get; set; } = null;

    public int Width { get; set; }
    public double Ae5j4zz4g { get; set; }

    public bool SheetVisible { get; set; } = false;
    /// <summary>
    /// Starts as a 3 x 3 grid that uses the same class in every cell, so WorksheetHtml can render
    /// before BuildSheet has run; SelectedSheetValues below is all null at that size, so every cell
    /// takes the empty-cell branch.
    /// </summary>
    private string[,] SelectedSheetClasses { get; set; } = new string[,] { { aeCore.AeStrings[1266], aeCore.AeStrings[1266], aeCore.AeStrings[1266] }, { aeCore.AeStrings[1266], aeCore.AeStrings[1266], aeCore.AeStrings[1266] }, { aeCore.AeStrings[1266], aeCore.AeStrings[1266], aeCore.AeStrings[1266] } };
    private string[,] SelectedSheetValues { get; set; } = new string[3, 3];
    /// <summary>
    /// Zero when every data row fits in the sheet; otherwise BuildSheet stores the total data row
    /// count here, and WorksheetHtml appends a trailing note with that number.
    /// </summary>
    private int SelectedSheetMore { get; set; } = 0;

    protected override void OnInitialized()
    {
        // Replacing the base URI with "/" leaves the page-relative path with a leading slash, for
        // example "/query" for a page named query directly under the base.
        pagePath = nm.Uri.Replace(nm.BaseUri, "/");
        if (aeCore.AeHtmlWindowQueue.ContainsKey(pagePath))
        {
            pageState = aeCore.AeHtmlWindowQueue[pagePath];
            pageItems = pageState.Items;
        }
        // Registers this instance as the page that the Queries setter on other instances pushes
        // new lists to.
        aeCore.AeQueryParent = this;
        // The button label comes from the first menu item; with no menu items it stays null.
        if (aeCore.AeStaticRef.AeMenuItems.Count > 0) { NewQueryLabel = aeCore.AeStaticRef.AeMenuItems[0].Text; }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Loading happens once; IsBusy is set and rendered first so the busy state is visible
        // while the list and version check load.
        if (firstRender == true)
        {
            IsBusy = true;
            await InvokeAsync(StateHasChanged);
            try
            {
                try
                {
                    // When Ae0y4bg is non-empty, the message from Ae5xjJ is passed to Ae2yY6b and
                    // becomes the header text; an empty message is replaced by a fixed fallback
                    // first.
                    if (string.IsNullOrEmpty(aeCore.Ae5q1bQ1g.Ae0y4bg) == false)
                    {
                        string message = await aeCore.Ae5q1bQ1g.Ae5xjJ(aeCore.Ae4q3yvg, aeCore.Ae7qxx7y, pageState.AeJzkX);
                        if (string.IsNullOrEmpty(message)) message = aeCore.g[1228];
                        aeCore.Ae5q1bQ1g.Ae2yY6b(message);
                        AeY3vW = message;
                    }
                    // Runs whether or not the branch above ran, using the same page cancellation
                    // source.
                    await Initialize(pageState.AeJzkX);
                }
                catch (Exception ex)
                {
                    // Any failure in the message step or in Initialize is reported through
                    // AeReadyFlag with AeExceptionPrefix and is not rethrown, so the finally block
                    // still clears IsBusy.
                    aeCore.AeStaticRef.AeReadyFlag(aeCore.AeExceptionPrefix + ex?.Message);
                }
            }
            finally
            {
                // When AirEnabled is false, aeCore.AeSyncContext is awaited before component state
                // is touched; every handler in this class follows the same step in its finally
                // block.
                if (aeCore.AirEnabled == false) { await aeCore.AeSyncContext; }
                IsBusy = false;
                StateHasChanged();
            }
        }
    }

    /// <summary>
    /// Loads the query list, reports four folders and a fixed string through AeReadyFlag, then runs
    /// the version check and sets UpdateAvailable from its result; the cts argument is used only
    /// for the version check.
    /// </summary>
    private async Task Initialize(CancellationTokenSource cts)
    {
        // The scope is disposed as soon as the list has loaded, before the folder reports and the
        // version check.
        using (new OperationScope(pageState.AeJzkX))
        {
            Queries = await DatabaseService.GetQueriesAsync();
        }

        aeCore.AeStaticRef.AeReadyFlag(aeCore.AeTemplatesFolder);
        aeCore.AeStaticRef.AeReadyFlag(aeCore.AeExecutableFolder);
        aeCore.AeStaticRef.AeReadyFlag(aeCore.AeResourceFolder);
        aeCore.AeStaticRef.AeReadyFlag(aeCore.AeTempFolder);
        aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[1230]);
        await aeCore.AeStaticRef.AeCheckLatestVersion(false, cts);

        // UpdateAvailable is true only when AeIsNewerVersion reports AeLatestVersion as newer than
        // AeCoreVersion; any other result, including after a failed check, sets it false.
        if (aeCore.AeIsNewerVersion(aeCore.AeStaticRef.AeLatestVersion, aeCore.AeCoreVersion) == true)
        { UpdateAvailable = true; }
        else { UpdateAvailable = false; }
    }

    /// <summary>
    /// Runs the query named by the first menu item's Id and, on an OK status, stores the resulting
    /// record as a row of its own.
    /// </summary>
    private async Task RunNewQuery()
    {
        if (IsBusy == true) return;
        string queryName = aeCore.AeStaticRef.AeMenuItems.FirstOrDefault()?.Id;
        // ResultMessage and FilePreview are cleared before the early-return checks, so even a
        // rejected click wipes the previous result.
        ResultMessage = null;
        FilePreview = null;
        // An empty Id, or one starting with AeMarker, has nothing to run.
        if (string.IsNullOrEmpty(queryName) || queryName.StartsWith(aeCore.AeMarker)) return;
        if (aeCore.AeStaticRef.AeLinkedCanceller.IsCancellationRequested == true) return;
        if (aeCore.AirEnabled == false) { await aeCore.AeSyncContext; }
        IsBusy = true;
        StateHasChanged();
        try
        {
            try
            {
                // The scope wraps the shared AeLinkedCanceller; guard.LinkedSource is what the
                // helper receives, so a cancel on the shared source reaches the run.
                using (OperationScope guard = new OperationScope(aeCore.AeStaticRef.AeLinkedCanceller))
                {
                    // When Ae0y4bg is non-empty, a 700 x 800 popup is opened through Ae4kV7v and
                    // the method returns without running; the returned answers are not used, and
                    // the finally block still resets the page.
                    if (string.IsNullOrEmpty(aeCore.Ae5q1bQ1g.Ae0y4bg) == false)
                    {
                        List<string> answers = await aeCore.Ae5q1bQ1g.AeQX8jK.Ae4kV7v(aeCore.g[1234], null, 700, 800, guard.AeJzkX);
                        return;
                    }
                    aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[1240] + queryName);
                    // Category and LastRun are stamped here after the run, and the record's Status
                    // is shown as the result message whether or not it is OK.
                    aeQueryRecord record = await aeCore.AeStaticRef.AeHelper.RunAsync(queryName, guard.LinkedSource);
                    record.Category = aeCore.AeStrings[1241];
                    record.LastRun = DateTime.Now;
                    ResultMessage = record.Status;
                    // Only a record whose Status equals aeCore.AeOk is written to the database.
                    if (record.Status == aeCore.AeOk)
                    {
                        // The list is reloaded so the path check sees current rows; only the first
                        // row with the same FilePath is deleted, so running a query whose output
                        // path is already listed replaces that row instead of adding a second one
                        // next to it.
                        Queries = await DatabaseService.GetQueriesAsync();
                        foreach (var existing in Queries)
                        {
                            if (record.FilePath == existing.FilePath)
                            {
                                await DatabaseService.DeleteQueryAsync(existing);
                                break;
                            }
                        }
                        await DatabaseService.InsertQueryAsync(record);
                        // Reloaded again so the grid shows the inserted record.
                        Queries = await DatabaseService.GetQueriesAsync();
                    }
                }
            }
            catch (Exception ex) { ResultMessage = ex.Message; }
        }
        finally
        {
            if (aeCore.AirEnabled == false) { await aeCore.AeSyncContext; }
            // Clears the helper's parameter data and tables and hides the sheet after every run,
            // successful or not.
            ClearSheet();
            IsBusy = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Picks one of three styles: one while the header still shows the default description text,
    /// one while it equals AeStatusWaiting, and one for any other text.
    /// </summary>
    public string HeaderStyle
    {
        get
        {
            if (AeY3vW == description) return aeCore.AeStrings[1181];
            if (AeY3vW == aeCore.AeStatusWaiting) return aeCore.AeStrings[1182];
            else return aeCore.AeStrings[1183];
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Raises PropertyChanged with the calling member's name; a null name raises nothing.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string name = null)
    {
        if (name != null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }


    #region Grid
    /// <summary>
    /// Grid whose selection drives RunQueryAction; each branch checks GetSelectedRowIndexesAsync
    /// for at least one index before reading SelectedRecords.
    /// </summary>
    private Syncfusion.Blazor.Grids.SfGrid<aeQueryRecord> Grid;

    /// <summary>
    /// Marks a selection and builds a text preview of the file named by the record's Aeq6vV4q,
    /// reading at most 50 lines.
    /// </summary>
    public void OnRowSelected(Syncfusion.Blazor.Grids.RowSelectEventArgs<aeQueryRecord> args)
    {
        HasSelection = true;
        FilePreview = null;

        if (args != null)
        {
            StringBuilder preview = new StringBuilder();
            aeQueryRecord record = args.Data;

            // With a null Aeq6vV4q, or a file that does not exist, the preview stays empty, so
            // FilePreview becomes an empty string rather than null.
            if (record.Aeq6vV4q != null)
            {
                try
                {
                    if (System.IO.File.Exists(record.Aeq6vV4q) == true)
                    {
                        preview.AppendLine(aeCore.AeStrings[1242]);
                        var fileInfo = new System.IO.FileInfo(record.Aeq6vV4q);
                        using (var reader = fileInfo.OpenText())

                        {
                            int lineCount = 0;
                            // Stops after 50 lines; when more remain, a marker line is appended.
                            // For a 120-line file the preview holds a first header line, 50 lines
                            // and the marker; for a 50-line file EndOfStream is already true and
                            // no marker is added.
                            while ((!reader.EndOfStream) && lineCount < 50)
                            {
                                string line = reader.ReadLine();
                                preview.AppendLine(line ?? string.Empty);
                                lineCount++;
                            }
                            if (!reader.EndOfStream) preview.AppendLine(aeCore.AeStrings[65]);
                        }
                    }
                }
                catch { }
            }
            // A read error is swallowed, so whatever was appended before the failure is still
            // shown.
            FilePreview = preview.ToString();
        }
        StateHasChanged();
    }

    public void OnRowDeselected(Syncfusion.Blazor.Grids.RowDeselectEventArgs<aeQueryRecord> args)
    {
        FilePreview = null;
        HasSelection = false;
        StateHasChanged();
    }

    /// <summary>
    /// Entry point for the row buttons and Save/Load Query: it checks the busy flag, the action
    /// value and the shared canceller, then delegates to RunQueryAction inside an OperationScope.
    /// </summary>
    private async Task OnQueryAction(string value)
    {
        if (IsBusy == true) return;
        if (string.IsNullOrEmpty(value) || value.StartsWith(aeCore.AeMarker)) return;
        if (aeCore.AeStaticRef.AeLinkedCanceller.IsCancellationRequested == true) return;
        if (aeCore.AirEnabled == false) { await aeCore.AeSyncContext; }
        IsBusy = true;
        StateHasChanged();
        // Cleared after the busy render, so the old message and preview stay visible during that
        // render; RunNewQuery clears them before its checks instead.
        ResultMessage = null;
        FilePreview = null;
        try
        {
            try
            {
                using (OperationScope guard = new OperationScope(aeCore.AeStaticRef.AeLinkedCanceller))
                {
                    if (string.IsNullOrEmpty(aeCore.Ae5q1bQ1g.Ae0y4bg) == false)
                    {
                        List<string> answers = await aeCore.Ae5q1bQ1g.AeQX8jK.Ae4kV7v(aeCore.g[1234], null, 700, 800, guard.AeJzkX);
                        return;
                    }
                    await RunQueryAction(value, guard);
                }
            }
            catch (Exception ex) { ResultMessage = ex.Message; }
        }
        finally
        {
            if (aeCore.AirEnabled == false) { await aeCore.AeSyncContext; }
            ClearSheet();
            IsBusy = false;
            StateHasChanged();
        }
    }

    // The work of the row buttons and Save/Load Query, once OnQueryAction has checked the licence.
    internal async Task RunQueryAction(string value, OperationScope guard)
    {
        // Re-runs each selected record through RunPivotAndWriteAsync and saves it; the loop stops
        // at the first record whose status is not OK.
        if (value == aeCore.AeStrings[1243])
        {
            List<int> selectedRows = await Grid.GetSelectedRowIndexesAsync();
            if (selectedRows != null && selectedRows.Count > 0)
            {
                foreach (var selected in Grid.SelectedRecords)
                {
                    aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[1244] + selected.Name);
                    aeQueryRecord record = await aeCore.AeStaticRef.AeHelper.RunPivotAndWriteAsync(selected, guard.LinkedSource);

                    // The update happens before the status check, so a failed record is stored
                    // with its failing status before the loop breaks.
                    await DatabaseService.UpdateQueryAsync(record);
                    if (record.Status != aeCore.AeOk) { ResultMessage = record.Name + " " + record.Status; break; }
                }
                Queries = await DatabaseService.GetQueriesAsync();
            }
        }
        else if (value == aeCore.AeStrings[1245])
        {
            List<int> selectedRows = await Grid.GetSelectedRowIndexesAsync();
            if (selectedRows != null && selectedRows.Count > 0)
            {
                List<aeQueryRecord> selectedRecords = Grid.SelectedRecords;
                if (selectedRecords.Count > 0)
                {
                    // The path is kept before the run because the run can return a record with a
                    // different FilePath.
                    string originalPath = selectedRecords[0].FilePath;
                    aeQueryRecord record = await aeCore.AeStaticRef.AeHelper.RunAsync(selectedRecords[0], guard.LinkedSource);
                    aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[1246] + record.Name);
                    if (aeCore.AirEnabled == false) { await aeCore.AeSyncContext; }
                    if (record.Status != aeCore.AeOk) { ResultMessage = record.Status; }
                    else
                    {
                        // Same path: the row is updated in place. New path: any listed row at the
                        // new path is replaced by an insert, and the row at the original path is
                        // left as it is.
                        if (record.FilePath == originalPath)
                        {
                            await DatabaseService.UpdateQueryAsync(record);
                        }
                        else
                        {
                            Queries = await DatabaseService.GetQueriesAsync();
                            foreach (var existing in Queries)
                            {
                                if (record.FilePath == existing.FilePath)
                                {
                                    await DatabaseService.DeleteQueryAsync(existing);
                                    break;
                                }
                            }
                            await DatabaseService.InsertQueryAsync(record);
                        }
                        Queries = await DatabaseService.GetQueriesAsync();
                    }
                }
            }
        }
        else if (value == aeCore.AeStrings[1247])
        {
            // Deletes every selected record, then reloads the list once after the loop.
            List<int> selectedRows = await Grid.GetSelectedRowIndexesAsync();
            if (selectedRows != null && selectedRows.Count > 0)
            {
                foreach (var selected in Grid.SelectedRecords)
                {
                    aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[1248] + selected.Name);
                    await DatabaseService.DeleteQueryAsync(selected);
                }
                Queries = await DatabaseService.GetQueriesAsync();
            }
        }
        else if (value.Equals(aeCore.AeStrings[1249]))
        {
            List<int> selectedRows = await Grid.GetSelectedRowIndexesAsync();
            if (selectedRows != null && selectedRows.Count > 0)
            {
                List<aeQueryRecord> selectedRecords = Grid.SelectedRecords;
                if (selectedRecords.Count > 0)
                {
                    // The record is handed to the helper before the popup, and whatever
                    // CurrentRecord holds once the popup returns is saved, so edits made through
                    // the helper are what get stored.
                    aeCore.AeStaticRef.AeHelper.CurrentRecord = selectedRecords[0];
                    await aeCore.AeStaticRef.AeHelper.OpenPopupAsync(aeCore.AeStrings[1250], null, 700, 800, guard.LinkedSource);
                    await DatabaseService.UpdateQueryAsync(aeCore.AeStaticRef.AeHelper.CurrentRecord);
                    Queries = await DatabaseService.GetQueriesAsync();
                }
            }
        }
        else
        if (value.Equals(aeCore.AeStrings[1251]))
        {
            List<int> selectedRows = await Grid.GetSelectedRowIndexesAsync();
            if (selectedRows != null && selectedRows.Count > 0)
            {
                List<aeQueryRecord> selectedRecords = Grid.SelectedRecords;
                if (selectedRecords.Count > 0)
                {
                    // Export writes only the first selected record, to its FilePath plus a fixed
                    // suffix; an empty FilePath skips the export.
                    aeQueryRecord record = selectedRecords[0];
                    string exportPath = record.FilePath;
                    if (string.IsNullOrEmpty(exportPath) == false)
                    {
                        exportPath = exportPath + aeCore.AeStrings[1252];
                        if (System.IO.File.Exists(exportPath)) System.IO.File.Delete(exportPath);

                        StringBuilder content = new StringBuilder();
                        // Layout read back by the import branch: a header line, the Function text,
                        // then Pivot, Arrange, Filter, Sort, Top and WriteToTextFile in that
                        // order, each on its own line and only when non-empty.
                        content.Append(aeCore.AeStrings[1253]).Append(System.Environment.NewLine);
                        // Function is written even when empty; appending a null string adds
                        // nothing, so the line holds only the newline.
                        content.Append(record.Function).Append(System.Environment.NewLine);
                        if (!string.IsNullOrEmpty(record.Pivot)) content.Append(record.Pivot).Append(System.Environment.NewLine);
                        if (!string.IsNullOrEmpty(record.Arrange)) content.Append(record.Arrange).Append(System.Environment.NewLine);
                        if (!string.IsNullOrEmpty(record.Filter)) content.Append(record.Filter).Append(System.Environment.NewLine);
                        if (!string.IsNullOrEmpty(record.Sort)) content.Append(record.Sort).Append(System.Environment.NewLine);
                        if (!string.IsNullOrEmpty(record.Top)) content.Append(record.Top).Append(System.Environment.NewLine);
                        if (!string.IsNullOrEmpty(record.WriteToTextFile)) content.Append(record.WriteToTextFile).Append(System.Environment.NewLine);
                        System.IO.File.WriteAllText(exportPath, content.ToString());

                        // IsBusy is dropped while the alert waits for the user, then set again so
                        // the caller's finally block is what clears it.
                        IsBusy = false; StateHasChanged();
                        await DialogService.AlertAsync(aeCore.AeStrings[1254] + exportPath);
                        IsBusy = true; StateHasChanged();
                    }
                }
            }
        }
        else
        if (value.Equals(aeCore.AeStrings[1255]))
        {
            // Import reads a file picked through the helper and rebuilds a record from it; the
            // record's FilePath is the picked path with the export suffix replaced.
            string importPath = await aeQuery.PickFileWithHelperAsync(new List<string>() { aeCore.AeStrings[1256] }, guard.LinkedSource);
            if (string.IsNullOrEmpty(importPath) == false)
            {
                aeQueryRecord record = new aeQueryRecord();
                record.FilePath = importPath.Replace(aeCore.AeStrings[1252], aeCore.AeStrings[116]);
                record.Category = aeCore.AeStrings[1241];
                string[] lines = System.IO.File.ReadAllLines(importPath);
                // Nothing is imported unless the file has at least two lines and the first equals
                // the export header; otherwise only the selection is cleared below.
                if (lines.Length > 1 && lines[0] == aeCore.AeStrings[1253])
                {
                    StringBuilder section = new StringBuilder();
                    // A line starting with AeFunctionPrefix begins a new section, other ordinary
                    // lines are appended to it, and a line starting with AeStrings[1257] closes
                    // the section with that line included. For example, a function line A, a plain
                    // line B and a closing line C that matches none of the field prefixes give
                    // Function = A, B and C joined by newlines.
                    for (int lineIndex = 1; lineIndex < lines.Length; lineIndex++)
                    {
                        string line = lines[lineIndex] ?? String.Empty;
                        if (!string.IsNullOrEmpty(line))
                        {
                            // These two prefix checks ignore case, while the field-choosing checks
                            // below are case-sensitive.
                            if (line.StartsWith(aeCore.AeFunctionPrefix, StringComparison.OrdinalIgnoreCase))
                            {
                                section = new StringBuilder();
                                section.Append(line);
                            }
                            else
                            if (line.StartsWith(aeCore.AeStrings[1257], StringComparison.OrdinalIgnoreCase))
                            {
                                section.Append(System.Environment.NewLine).Append(line);
                                if (line.StartsWith(aeCore.AeStrings[1258])) record.Pivot = section.ToString();
                                else
                                if (line.StartsWith(aeCore.AeStrings[1259])) record.Arrange = section.ToString();
                                else
                                if (line.StartsWith(aeCore.AeStrings[1260])) record.Filter = section.ToString();
                                else
                                if (line.StartsWith(aeCore.AeStrings[1261])) record.Sort = section.ToString();
                                else
                                if (line.StartsWith(aeCore.AeStrings[1262])) record.Top = section.ToString();
                                else
                                if (line.StartsWith(aeCore.AeStrings[1263])) record.WriteToTextFile = section.ToString();
                                else { record.Function = section.ToString(); }
                                // A fresh builder after each closing line means lines that come
                                // before the next function line start a new section instead of
                                // joining the last one.
                                section = new StringBuilder();
                            }
                            else
                            {
                                // Lines starting with either of these two prefixes are dropped
                                // rather than added to the section.
                                if (!line.StartsWith(aeCore.AeStrings[1264]) && !line.StartsWith(aeCore.AeStrings[1265]))
                                {
                                    section.Append(System.Environment.NewLine).Append(line);
                                }
                            }
                        }
                    }
                    aeQueryRecord imported = await aeCore.AeStaticRef.AeHelper.RunAsync(record, guard.LinkedSource);
                    if (aeCore.AirEnabled == false) { await aeCore.AeSyncContext; }
                    if (imported.Status != aeCore.AeOk) { ResultMessage = imported.Status; }
                    else
                    {
                        // The run's FilePath is compared with the picked file path; when they are
                        // equal the row is updated, otherwise any listed row with the same
                        // FilePath is replaced by an insert.
                        if (imported.FilePath == importPath)
                        {
                            await DatabaseService.UpdateQueryAsync(imported);
                        }
                        else
                        {
                            Queries = await DatabaseService.GetQueriesAsync();
                            foreach (var existing in Queries)
                            {
                                if (imported.FilePath == existing.FilePath)
                                {
                                    await DatabaseService.DeleteQueryAsync(existing);
                                    break;
                                }
                            }
                            await DatabaseService.InsertQueryAsync(imported);
                        }
                        Queries = await DatabaseService.GetQueriesAsync();
                    }
                }
            }
        }
        // Runs after every branch, including a value that matches none of them, so each action
        // ends with no selection.
        HasSelection = false;
        await Grid.ClearSelectionAsync();
    }
    #endregion


    #region Sheet

    /// <summary>
    /// Shows the sheet and fills its arrays; returns false if building or rendering throws.
    /// </summary>
    internal bool ShowSheet()
    {
        try
        {
            SheetVisible = true;
            BuildSheet();
            StateHasChanged();
            return true;
        }
        catch { }
        return false;
    }

    /// <summary>
    /// Hides the sheet and clears the helper's parameter data and tables; returns false if any of
    /// these throws.
    /// </summary>
    internal bool ClearSheet()
    {
        try
        {
            SheetVisible = false;
            aeCore.AeStaticRef.AeHelper.ParameterData.Clear();
            aeCore.AeStaticRef.AeHelper.ResetTables();
            StateHasChanged();
            return true;
        }
        catch { }
        return false;
    }

    /// <summary>
    /// Fills SelectedSheetValues and SelectedSheetClasses from the current table: row 0 holds
    /// column headers and sheet row r holds data row r - 1. The grid is at least 50 x 20 and is
    /// capped at 20000 cells. A table of 30000 rows and 5 columns gives 30002 x 20, then rows are
    /// cut to 20000 / 20 = 1000 and SelectedSheetMore becomes 30000. A table of 5 rows and 3000
    /// columns gives 50 x 3002, then columns are cut to 1000 and rows to 20000 / 1000 = 20.
    /// </summary>
    private bool BuildSheet()
    {
        // The table lookup sits outside the try, so a missing AeCurrentTable entry throws to the
        // caller, where ShowSheet turns it into false.
        aeTable table = aeCore.AeStaticRef.AeHelper.Tables[aeCore.AeCurrentTable];
        try
        {
            int maxCells = 20000;
            int dataRows = table.RowCount; if (dataRows < 1) dataRows = 1;
            int dataColumns = table.ColumnNames.Count; if (dataColumns < 1) dataColumns = 1;
            int rowCount = dataRows + 2; if (rowCount < 50) rowCount = 50;
            int columnCount = dataColumns + 2; if (columnCount < 20) columnCount = 20;
            if (rowCount * columnCount > maxCells)
            {
                if (columnCount > maxCells / 20)
                {
                    columnCount = maxCells / 20;
                }
                if (rowCount > maxCells / columnCount)
                {
                    rowCount = maxCells / columnCount;
                }
            }
            string header = null;
            if (dataRows > rowCount)
            {
                SelectedSheetMore = dataRows;
            }
            else { SelectedSheetMore = 0; }
            SelectedSheetClasses = new string[rowCount, columnCount];
            SelectedSheetValues = new string[rowCount, columnCount];
            for (int row = 0; row < rowCount; row++)
            {
                for (int column = 0; column < columnCount; column++)
                {
                    string cellClass = aeCore.AeStrings[1266];
                    // Cells outside the table's rows or columns keep the base class and a null
                    // value, which WorksheetHtml renders as empty cells.
                    if (row > table.RowCount || column + 1 > table.ColumnNames.Count)
                    {
                        SelectedSheetClasses[row, column] = cellClass;
                        continue;
                    }
                    if (row == 0)
                    {
                        // A leading apostrophe is stripped and the header is HTML-encoded before
                        // it is stored.
                        header = table.ColumnNames[column]; if (header != null && header.StartsWith('\'')) header = header.Substring(1);
                        SelectedSheetValues[row, column] = HttpUtility.HtmlEncode(header);
                        SelectedSheetClasses[row, column] = cellClass;
                        continue;
                    }
                    // Type code 3 reads DateColumns and formats the value with AeDateFormat; a
                    // missing date stays null.
                    if (table.ColumnTypes[column] == 3)
                    {
                        DateTime? dateValue = table.DateColumns[column][row - 1];
                        SelectedSheetValues[row, column] = dateValue.HasValue ? dateValue.Value.ToString(aeCore.AeDateFormat) : null;
                        SelectedSheetClasses[row, column] = cellClass + aeCore.AeStrings[1267];
                        continue;
                    }
                    if (table.ColumnTypes[column] == 2)
                    {
                        double? numberValue = table.NumberColumns[column][row - 1];
                        if(numberValue == null)
                        {
                            SelectedSheetClasses[row, column] = cellClass;
                        }
                        else if(Math.Abs(numberValue.Value) >= 100000)
                        {
                            SelectedSheetValues[row, column] = Math.Truncate(numberValue.Value).ToString();
                            SelectedSheetClasses[row, column] = cellClass + aeCore.AeStrings[1268];
                        }
                        else
                        {
                            string numberText = numberValue.Value.ToString("G6");
                            SelectedSheetValues[ row, column] = numberText;
                            SelectedSheetClasses[row, column] = cellClass + aeCore.AeStrings[1268];
                        }
                        continue;
                    }
                    if (table.ColumnTypes[column] == 1)
                    {
                        string textValue = table.StringColumns[column][row - 1];
                        // Null or whitespace-only text leaves the value null; other text loses a
                        // leading apostrophe and is HTML-encoded.
                        if (string.IsNullOrWhiteSpace(textValue))
                        {
                            SelectedSheetClasses[row, column] = cellClass;
                        }
                        else
                        {
                            if (textValue != null && textValue.StartsWith('\'')) textValue = textValue.Substring(1);
                            SelectedSheetValues[row, column] = HttpUtility.HtmlEncode(textValue);
                            SelectedSheetClasses[row, column] = cellClass;
                        }
                        continue;
                    }
                    // Type code 10 takes the same per-column Ae0y6bb value for every row of that
                    // column.
                    if (table.ColumnTypes[column] == 10)
                    {
                        SelectedSheetValues[row, column] = table.Ae0y6bb[column];
                        SelectedSheetClasses[row, column] = cellClass + aeCore.AeStrings[1269];
                        continue;
                    }
                    // Any other type code gives an empty cell with the base class.
                    SelectedSheetClasses[row, column] = cellClass;
                }
            }
        }
        catch { }
        // Returns true even when the catch has swallowed an error, in which case the arrays may be
        // only partly filled.
        return true;
    }

    /// <summary>
    /// Builds the sheet markup from the two arrays: a header row of column letters from
    /// aeCore.IndexToLetters, then one row per array row with a 1-based row label and cells named
    /// by letters plus row number, so the arrays' dimensions alone decide the grid size.
    /// </summary>
    private string WorksheetHtml
    {
        get
        {
            StringBuilder html = new StringBuilder();
            int rowCount = SelectedSheetValues.GetLength(0);
            int columnCount = SelectedSheetValues.GetLength(1);
            html.Append(aeCore.AeStrings[1270]);
            html.Append(aeCore.AeStrings[1271]);
            html.Append(aeCore.AeStrings[1272]);
            for (int column = 0; column < columnCount; column++)
            {
                html.Append(aeCore.AeStrings[1273]).Append(aeCore.IndexToLetters(column)).Append(aeCore.AeStrings[1274]);
            }
            html.Append(aeCore.AeStrings[1275]);

            string cellClass = aeCore.AeStrings[1266];
            for (int row = 0; row < rowCount; row++)
            {
                html.Append(aeCore.AeStrings[1271]);
                html.Append(aeCore.AeStrings[1276]).Append((row + 1).ToString()).Append(aeCore.AeStrings[1274]);
                for (int column = 0; column < columnCount; column++)
                {
                    string cellName = aeCore.IndexToLetters(column) + (row + 1).ToString();
                    cellClass = SelectedSheetClasses[row, column];
                    // Empty cells close the opening tag with a different string than filled ones,
                    // which wrap their value between that string and AeStrings[1282].
                    if (SelectedSheetValues[row, column] == null)
                    {
                        html.Append(aeCore.AeStrings[1277]);
                        html.Append(aeCore.AeStrings[1278]).Append(cellName).Append(aeCore.AeStrings[1279]).Append(cellClass).Append(aeCore.AeStrings[1280]);
                        html.Append(aeCore.AeStrings[1274]);
                    }
                    else
                    {
                        html.Append(aeCore.AeStrings[1277]);
                        html.Append(aeCore.AeStrings[1278]).Append(cellName).Append(aeCore.AeStrings[1279]).Append(cellClass).Append(aeCore.AeStrings[1281]);
                        // Values are appended as stored; header and text cells were already
                        // HTML-encoded in BuildSheet.
                        html.Append(SelectedSheetValues[row, column]);
                        html.Append(aeCore.AeStrings[1282]);
                        html.Append(aeCore.AeStrings[1274]);
                    }
                }
                html.Append(aeCore.AeStrings[1275]);
            }
            if (SelectedSheetMore > 0)
            {
                html.Append(aeCore.AeStrings[1283]).Append(SelectedSheetMore).Append(aeCore.AeStrings[1284]);
            }
            return html.ToString();
        }
    }

    #endregion

    /// <summary>
    /// The log starts with one line, so StatusBackground finds a last line before any status has
    /// been queued.
    /// </summary>
    public ObservableCollection<string> StatusLog { get; set; } = new() { aeCore.AeStrings[1230] };

    /// <summary>
    /// Moves every queued status line into StatusLog on the calling thread and re-renders only when
    /// at least one line was moved; errors are swallowed.
    /// </summary>
    public async Task RefreshAsync()
    {
        try
        {
            bool added = false;
            while (StatusQueue.TryDequeue(out var value))
            {
                StatusLog.Add(value);
                added = true;
            }
            if (added == true)
            {
                await InvokeAsync(StateHasChanged);
            }
        }
        catch { }
    }

    /// <summary>
    /// True starts an operation: the log and queue are emptied and a start line is queued. False
    /// only acts if an operation was marked busy: it may queue a timestamped closing line, then
    /// clears OperationBusy and starts a refresh without awaiting it.
    /// </summary>
    public void SetBusy(bool value)
    {
        try
        {
            if (value == true)
            {
                StatusLog.Clear();
                StatusQueue.Clear();
                StatusQueue.Enqueue(aeCore.AeStrings[1285]);
                OperationBusy = value;
            }
            else
            if (OperationBusy == true)
            {
                string lastLine = null;
                if (StatusLog.Count > 0) lastLine = StatusLog[StatusLog.Count - 1];
                // While lines are still queued, the log's last entry is out of date, so
                // StatusMessage is checked instead.
                if (StatusQueue.Count > 0) lastLine = StatusMessage;
                // The closing line is skipped when the last line starts with AeStrings[66], the
                // same prefix StatusBackground uses to pick its separate style.
                if (lastLine != null && lastLine.StartsWith(aeCore.AeStrings[66]) == false) StatusQueue.Enqueue(aeCore.AeStrings[1286] + DateTime.Now.ToString(aeCore.AeStrings[1287]));
                OperationBusy = value; RefreshAsync();
            }
        }
        catch { }
    }

    /// <summary>
    /// Checks in priority order: global cancellation, then page cancellation, then IsBusy, then
    /// whether the last log line starts with AeStrings[66]; an empty log or an error falls through
    /// to the default style.
    /// </summary>
    private string StatusBackground
    {
        get
        {
            if (aeCore.AeStaticRef?.AeCancelToken != null && aeCore.AeStaticRef.AeCancelToken.IsCancellationRequested == true)
            {
                return aeCore.AeStrings[1288];
            }
            else
            if (pageState?.AeJzkX != null && pageState.AeJzkX.IsCancellationRequested == true)
            {
                return aeCore.AeStrings[1288];
            }
            else
            if (IsBusy == true)
            {
                return aeCore.AeStrings[1289];
            }
            else
            {
                try
                {
                    if (StatusLog.Count == 0)
                    {
                        return aeCore.AeStrings[1290];
                    }
                    string lastLine = StatusLog[StatusLog.Count - 1];
                    if (lastLine != null && lastLine.StartsWith(aeCore.AeStrings[66]) == true)
                    {
                        return aeCore.AeStrings[1291];
                    }
                }
                catch { }
                return aeCore.AeStrings[1290];
            }
        }
    }

    /// <summary>
    /// Thread-safe hand-off for status lines written from other threads; RefreshAsync is what
    /// drains it into StatusLog.
    /// </summary>
    public ConcurrentQueue<string> StatusQueue { get; set; } = new ConcurrentQueue<string>();
    public string StatusMessage { get; set; } = null;
    public bool OperationBusy { get; set; } = false;


    #region License/Help
    /// <summary>
    /// Copies the whole log to the clipboard with a newline after each line, only while the page
    /// source exists and is not cancelled; an empty log passes null.
    /// </summary>
    public async Task CopyStatusLog(ChangeEventArgs args)
    {
        if (pageState?.AeJzkX != null && pageState.AeJzkX.IsCancellationRequested == false)
        {
            using (var linkedSource = CancellationTokenSource.CreateLinkedTokenSource(pageState.AeJzkX.Token))
            {
                string consoleText = null;
                foreach (string line in StatusLog)
                {
                    consoleText = consoleText + line + System.Environment.NewLine;
                }
                await aeCore.AeClipboardCopy(consoleText, linkedSource);
                if (aeCore.AirEnabled == false) { await aeCore.AeSyncContext; }
            }
        }
    }

    public string FriendlyName
    {
        get
        {
            return aeCore.AeExtensionNameFriendly;
        }
    }

    /// <summary>
    /// Cancel is handled even while busy: it cancels the shared operation, clears IsBusy and hides
    /// the sheet; other tags are ignored while busy.
    /// </summary>
    public async Task OnFooterClick(object tag)
    {
        if (tag.Equals("Cancel"))
        {
            aeCore.AeStaticRef.AeCancel(); IsBusy = false; ClearSheet();
            StateHasChanged();
            return;
        }
        if (IsBusy == true) return;
        await InvokeAsync(StateHasChanged);
        // The short delay comes after the render request and before the Help action opens the
        // browser.
        await Task.Delay(50);

        try
        {
            try
            {
                if (tag.Equals("Help"))
                {
                    IsBusy = true;
                    string key = aeCore.AeStrings[1231];
                    aeCore.AeOpenBrowser(HelpBaseUrl + key + aeCore.AeHelpTracking);
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                aeCore.AeStaticRef.AeReadyFlag(aeCore.AeExceptionPrefix + ex?.Message);
            }
        }
        finally
        {
            if (aeCore.AirEnabled == false) { await aeCore.AeSyncContext; }
            StateHasChanged();
        }
    }

    /// <summary>
    /// The cancel action is handled even while busy and always clears the sheet and IsBusy; every
    /// other action needs an idle page and an uncancelled page source.
    /// </summary>
    public async Task OnHeaderClick(object tag)
    {
        string action = tag?.ToString();
        if (action == aeCore.AeStrings[1232])
        {
            try
            {
                try
                {
                    aeCore.AeStaticRef.AeCancel();
                }
                catch { }
            }
            finally
            {
                if (aeCore.AirEnabled == false) { await aeCore.AeSyncContext; }
                ClearSheet();
                IsBusy = false;
                StateHasChanged();
            }
            return;
        }
        if (IsBusy == true) return;
        if (pageState.AeJzkX.IsCancellationRequested == true) return;
        if (aeCore.AirEnabled == false) { await aeCore.AeSyncContext; }
        IsBusy = true;
        StateHasChanged();
        try
        {
            try
            {
                // The returns inside this block still run the finally block below, so each action
                // ends with the sheet cleared and IsBusy reset.
                using (OperationScope guard = new OperationScope(pageState.AeJzkX))
                {
                    if (action == aeCore.AeStrings[1233])
                    {
                        List<string> answers = await aeCore.AeStaticRef.AeHelper.OpenPopupAsync(aeCore.AeStrings[1234], null, 700, 800, guard.LinkedSource);
                        return;
                    }
                    if (action == aeCore.AeStrings[1235])
                    {
                        string key = aeCore.AeStrings[1231];
                        aeCore.AeOpenBrowser(HelpBaseUrl + key + aeCore.AeHelpTracking);
                        return;
                    }
                    if (action == aeCore.AeStrings[1236])
                    {
                        await aeCore.AeStaticRef.AeHelper.OpenPopupAsync(aeCore.AeStrings[1237], null, 700, 800, guard.LinkedSource);
                        return;
                    }
                    if (action == aeCore.AeStrings[1238])
                    {
                        // The download link is built from a fixed prefix, the extension name, a
                        // dash, the latest version found by the version check and a fixed suffix.
                        string link = string.Concat(aeCore.AeStrings[42], aeCore.AeExtensionName, "-", aeCore.AeStaticRef.AeLatestVersion, aeCore.AeStrings[1239]);
                        aeCore.AeOpenBrowser(link);
                    }
                }
            }
            catch { }
        }
        finally
        {
            if (aeCore.AirEnabled == false) { await aeCore.AeSyncContext; }
            ClearSheet();
            IsBusy = false;
            StateHasChanged();
        }
    }
    #endregion

}
