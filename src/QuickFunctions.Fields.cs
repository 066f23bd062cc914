/*
 * Holds the state and handlers behind the /quickfunctions page, where pivot, arrange, filter, sort
 * and output-file settings are chosen before results are written. Bound ObservableCollections
 * mirror the contents of list controls, and helpers re-read those controls after each change. Each
 * edit that changes a rule follows the same order: update the control, copy its items back into
 * the bound collection, rebuild the matching script, then reload the page and prepare the view.
 * Property setters raise OnPropertyChanged only when the value actually differs. The
 * filter-by-name toggle switches column labels between plain names and lettered labels while
 * keeping the current selection.
 */
using System.Collections.ObjectModel;
using System.Text;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Popups;

namespace PririTia;

[Route("/quickfunctions")]
public partial class QuickFunctions : ComponentBase
{
    /// <summary>
    /// Default status text; OnFilterByNameChanged restores it at the start of each toggle.
    /// </summary>
    private static string description = "Common functions that can modify the results before writing";

    public bool AeGq9b = true;
    /// <summary>
    /// Starts true, so OnFilterByNameChanged ignores events until something clears it; that handler
    /// clears it in its finally block.
    /// </summary>
    private bool isBusy = true;
    private string pageUrl = null;
    private List<string> windowItems = new List<string>();
    private string queryFilePath = null;
    private List<string> pivot = new List<string>();
    private List<string> arrange = new List<string>();
    private List<string> filter = new List<string>();
    private List<string> sort = new List<string>();
    private List<string> top = new List<string>();
    private List<string> writeToTextFile = new List<string>();
    private string status = aeCore.AeStrings[0];
    private string noPivot = aeCore.AeStrings[1292];
    /// <summary>
    /// Keyed by column index. OnFilterByNameChanged reads filterColumnNames[i] for every i from 0
    /// to Count-1, so these maps must hold contiguous keys from 0, or the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    private SortedDictionary<int, string> arrangeColumnNames = new SortedDictionary<int, string>();
    private SortedDictionary<int, string> filterColumnNames = new SortedDictionary<int, string>();
    private SortedDictionary<int, string> sortColumnNames = new SortedDictionary<int, string>();
    private string statusMessage = description;
    public bool AeqxxB = false;
    public bool AeQZG2g = false;
    public bool AeQkYy = false;
    public bool AeqJz9j = false;
    public bool AeKKV = false;
    protected bool pivotByName = true;

    public ObservableCollection<string> PivotColumnList { get; set; } = new ObservableCollection<string>();
    private string pivotColumn = null;
    public ObservableCollection<string> PivotKeepColumnList { get; set; } = new ObservableCollection<string>();
    private string[] pivotKeepColumnsSelected = null;
    public ObservableCollection<string> PivotValueColumnList { get; set; } = new ObservableCollection<string>();
    private string pivotValueColumn = null;
    public ObservableCollection<string> PivotAggregationList { get; set; } = new ObservableCollection<string>();
    protected string pivotAggregation = null;
    public ObservableCollection<string> ArrangeColumnList { get; set; } = new ObservableCollection<string>();
    private string[] arrangeColumnsSelected = null;
    private string arrangeMode = aeCore.AeStrings[1321];

    public ObservableCollection<string> ArrangeSortFirstList { get; set; } = new ObservableCollection<string>() { aeCore.AeStrings[1329], aeCore.AeStrings[1331], aeCore.AeStrings[529] };
    protected string arrangeSortFirst = aeCore.AeStrings[1329];

    public ObservableCollection<string> ArrangeSortSecondList { get; set; } = new ObservableCollection<string>() { aeCore.AeStrings[312], aeCore.AeStrings[313] };
    protected string arrangeSortSecond = aeCore.AeStrings[312];
    public ObservableCollection<string> FilterColumnList { get; set; } = new ObservableCollection<string>();
    protected string filterColumn = null;
    public ObservableCollection<string> FilterRuleList { get; set; } = new ObservableCollection<string>();
    protected string[] filterRulesSelected = null;
    public ObservableCollection<string> FilterCriteriaList { get; set; } = new ObservableCollection<string>();
    protected string filterCriteria = null;
    protected string filterValue = null;
    protected bool filterByName = true;
    private string filterMode = aeCore.AeStrings[1344];
    protected bool sortByName = true;
    public ObservableCollection<string> SortRuleList { get; set; } = new ObservableCollection<string>();
    protected string[] sortRulesSelected = null;
    public ObservableCollection<string> SortColumnList { get; set; } = new ObservableCollection<string>();
    protected string sortColumn = null;
    protected string maxRows = null;
    private string dateFormat = "yyyy-MM-dd";
    private string outputFolder = aeCore.AeDocumentsFolder;
    private string baseFileName = null;
    public ObservableCollection<string> FileTypeList { get; set; } = new ObservableCollection<string>() { aeCore.AeStrings[73], aeCore.AeStrings[326] };
    private string fileType = aeCore.AeStrings[73];
    private string timestampFormat = null;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null;
    [Inject]
    private SfDialogService DialogService { get; set; } = null;
    [Inject]
    private aeDatabaseService DatabaseService { get; set; } = null;

    public string DateFormat
    {
        get => dateFormat;
        set
        {
            if (dateFormat != value)
            {
                dateFormat = value;
                OnPropertyChanged(nameof(DateFormat));
            }
        }
    }

    public string OutputFolder
    {
        get => outputFolder;
        set
        {
            if (outputFolder != value)
            {
                outputFolder = value;
                OnPropertyChanged(nameof(OutputFolder));
            }
        }
    }

    public string BaseFileName
    {
        get => baseFileName;
        set
        {
            if (baseFileName != value)
            {
                // The value is trimmed after it is compared. Setting "a " while "a" is stored
                // still counts as a change and raises the notification, even though the stored
                // value ends up the same.
                baseFileName = value?.Trim();
                OnPropertyChanged(nameof(BaseFileName));
            }
        }
    }

    public string FileType
    {
        get => fileType;
        set
        {
            if (fileType != value)
            {
                fileType = value;
                OnPropertyChanged(nameof(FileType));
            }
        }
    }

    public string TimestampFormat
    {
        get => timestampFormat;
        set
        {
            if (timestampFormat != value)
            {
                timestampFormat = value;
                OnPropertyChanged(nameof(TimestampFormat));
            }
        }
    }

    /// <summary>
    /// Preview of the output name: the base name without its extension, then an optional timestamp,
    /// then the base name's own extension or FileType if it has none. For "report.csv" with no
    /// TimestampFormat, the result is "report.csv". With a null BaseFileName, both Path calls yield
    /// null, which concatenates as empty, so only FileType is returned.
    /// </summary>
    public string ExampleFileName
    {
        get
        {
            string file = Path.GetFileNameWithoutExtension(BaseFileName);
            string extension = Path.GetExtension(BaseFileName);
            if (string.IsNullOrEmpty(extension))
                extension = FileType;
            if (string.IsNullOrEmpty(TimestampFormat))
                return file + extension;
            // DateTime.Now is read on every get, so the preview changes whenever the format
            // includes time parts.
            return file + DateTime.Now.ToString(TimestampFormat) + extension;
        }
    }

    /// <summary>
    /// Prefers the live contents of listArrange over the bound collection. If the control exists
    /// but GetDataList returns null, an empty list is returned instead of the stale collection.
    /// </summary>
    private async Task<List<string>> GetArrangeColumnsAsync()
    {
        if (!aeCore.AirEnabled)
            await aeCore.AeSyncContext;
        var list = ArrangeColumnList.ToList();
        if (listArrange != null)
        {
            var items = listArrange.GetDataList();
            if (items == null)
                list = new List<string>();
            else list = items.ToList();
        }
        return list;
    }

    /// <summary>
    /// Same fallback as GetArrangeColumnsAsync, applied to the filter rule control and
    /// FilterRuleList.
    /// </summary>
    private async Task<List<string>> GetFilterRulesAsync()
    {
        if (!aeCore.AirEnabled)
            await aeCore.AeSyncContext;
        var list = FilterRuleList.ToList();
        if (listFilter != null)
        {
            var items = listFilter.GetDataList();
            if (items == null)
                list = new List<string>();
            else list = items.ToList();
        }
        return list;
    }

    /// <summary>
    /// Builds one rule string of parts joined by aeCore.AeContinuation: column, AeStrings[135],
    /// then direction, with AeStrings[131] appended when columns are shown by label. Cancellation
    /// is checked only on entry. With no SortColumn, nothing is added, but the script is still
    /// rebuilt and the page reloaded.
    /// </summary>
    private async Task AddSortRuleAsync(bool ascending, CancellationTokenSource cts)
    {
        if (cts.IsCancellationRequested)
            return;
        try
        {
            string direction = aeCore.AeStrings[313];
            if (ascending) direction = aeCore.AeStrings[312];
            StringBuilder rule = new StringBuilder();
            if (SortColumn != null)
            {
                if (SortByName)
                {
                    rule.Append(SortColumn);
                    rule.Append(aeCore.AeContinuation).Append(aeCore.AeStrings[135]);
                    rule.Append(aeCore.AeContinuation).Append(direction);
                }
                else
                { 
                    string column = SortColumn;
                    // Keeps only the text before the first AeStrings[427], so a lettered label is
                    // reduced to its leading part before it is stored in the rule.
                    if (column?.Contains(aeCore.AeStrings[427]) == true)
                        column = column.Substring(0, column.IndexOf(aeCore.AeStrings[427]));
                    rule.Append(column);
                    rule.Append(aeCore.AeContinuation).Append(aeCore.AeStrings[135]);
                    rule.Append(aeCore.AeContinuation).Append(direction);
                    rule.Append(aeCore.AeContinuation).Append(aeCore.AeStrings[131]);
                }

                if (!aeCore.AirEnabled)
                    await aeCore.AeSyncContext;
                await listSort.AddItemsAsync(new string[] { rule.ToString() });

                // Copies the control's items back into SortRuleList so the bound collection
                // matches what listSort now holds; a null result leaves the collection unchanged.
                var list = await GetSortRulesAsync();
                if (list != null)
                {
                    SortRuleList.Clear();
                    foreach (string item in list)
                        SortRuleList.Add(item);
                }
            }

            // The script must be rebuilt from the new rules before LoadPageAsync and
            // PrepareViewAsync, or the reload would use the old sort.
            await BuildSortScriptAsync();
            await LoadPageAsync(cts);
            await window.Engine.PrepareViewAsync(cts);
        }
        catch (Exception exc)
        {
            // Errors surface only through StatusMessage; the "!" prefix marks the text as an
            // exception, and nothing is reported while StatusMessage is null.
            if (StatusMessage != null)
                StatusMessage = "!Exception " + exc?.Message;
        }
    }

    /// <summary>
    /// Does nothing when no keep columns are selected. Otherwise it removes every selected item
    /// from the control, resyncs PivotKeepColumnList, rebuilds the pivot script and reloads, in the
    /// same order as AddSortRuleAsync.
    /// </summary>
    private async Task DeletePivotKeepColumnsAsync(CancellationTokenSource cts)
    {
        if (pivotKeepColumnsSelected == null)
            return;
        if (!aeCore.AirEnabled)
            await aeCore.AeSyncContext;
        var items = pivotKeepColumnsSelected.ToList();
        await listPivotKeepColumns.RemoveItemAsync(items);
        var list = await GetPivotKeepColumnsAsync();
        if (list != null)
        {
            PivotKeepColumnList.Clear();
            foreach (string item in list)
                PivotKeepColumnList.Add(item);
        }
        await BuildPivotScriptAsync();
        await LoadPageAsync(cts);
        await window.Engine.PrepareViewAsync(cts);
    }

    /// <summary>
    /// Re-entrant calls are dropped while IsBusy is set. The busy state is rendered and a 50 ms
    /// delay follows, so the busy display can appear before the column list is rebuilt.
    /// </summary>
    private async Task OnFilterByNameChanged(ChangeEventArgs args)
    {
        if (IsBusy == true || args == null) return;

        StatusMessage = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);

        try
        {
            // The unboxing cast throws if Value is not a bool; the catch below turns that into a
            // status message.
            filterByName = (bool)args.Value;
            using (var scope = new OperationScope(window.CancellationSource))
            {
                var list = new List<string>();
                string column = FilterColumn;
                if (FilterByName)
                {
                    // Lettered labels have the form IndexToLetters(i) + " (" + name + ")".
                    // Switching to names maps a matching label back to its bare name, so the
                    // current selection survives the swap.
                    for (int i = 0; i < filterColumnNames.Count; i++)
                    {
                        list.Add(filterColumnNames[i]);
                        if (column == (aeCore.IndexToLetters(i) + " (" + filterColumnNames[i] + ")"))
                            column = filterColumnNames[i];
                    }
                }
                else
                {
                    // The reverse mapping: each bare name becomes its lettered label, and a
                    // selected name is converted to that label.
                    for (int i = 0; i < filterColumnNames.Count; i++)
                    {
                        list.Add(aeCore.IndexToLetters(i) + " (" + filterColumnNames[i] + ")");
                        if (column == filterColumnNames[i])
                            column = aeCore.IndexToLetters(i) + " (" + filterColumnNames[i] + ")";
                    }
                }
                FilterColumnList.Clear();
                foreach (var item in list)
                    FilterColumnList.Add(item);
                // If the previous selection matched no entry, it is kept unchanged and may not
                // appear in the new list.
                FilterColumn = column;
            }
        }
        catch (Exception exc)
        {
            if (StatusMessage != null)
                StatusMessage = "!Exception " + exc?.Message;
        }
        finally
        {
            // Runs after both success and exception, so IsBusy is always cleared and the page
            // re-rendered; otherwise later toggles would be ignored.
            if (!aeCore.AirEnabled)
                await aeCore.AeSyncContext;
            IsBusy = false;
            StateHasChanged();
        }
    }
}
