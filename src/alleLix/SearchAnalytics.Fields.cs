/*
 * Holds the state behind a search-analytics query form and two handlers that act on it. The fields
 * are option collections bound to drop-downs and list boxes, each paired with a selected value and
 * an optional typed value, plus login and connection state. SortClick adds a rule to or removes
 * rules from the sort list box, then copies the rules read back into SortRules.
 * GetDimensionItemsAsync returns the chosen dimensions, read from the dimension list box once that
 * box exists. Both handlers await aeCore.AeSyncContext only when aeCore.AirEnabled is false.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.AspNetCore.Components;

using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;

namespace PririTia.alleLix
{
    public partial class SearchAnalytics
    {

        #region .......................................................... QUERY INPUT ELEMENTS   ..........................................................
        /// <summary>
        /// Holds the same seven table entries as the first arguments of the AvailableDimensions
        /// items, but with the first two swapped; metricKeys matches the AvailableMetrics first
        /// arguments in the same order.
        /// </summary>
        string[] dimensionKeys = new string[] { aeCore.AeStrings[519], aeCore.AeStrings[274], aeCore.AeStrings[465], aeCore.AeStrings[494], aeCore.AeStrings[490], aeCore.AeStrings[466], aeCore.AeStrings[501] };
        string[] metricKeys = new string[] { aeCore.AeStrings[560], aeCore.AeStrings[565], aeCore.AeStrings[566], aeCore.AeStrings[567] };

        /// <summary>
        /// Starts as description; SortClick resets it to description at the start of each action
        /// and replaces it with an exception message on failure. description is static, so it is
        /// set before this instance initializer runs even though it is declared further down.
        /// </summary>
        public string StatusText { get; set; } = description;
        private bool AeQ3bjX = true; 
        private string Ae7jz9kB = null;
        private List<string> commandLines = new List<string>();

        /// <summary>
        /// The idle status message that StatusText starts with and returns to before each sort
        /// action.
        /// </summary>
        private static string description = "Get data for selected report";
        #region ...... Notes, account, site and multi-query type
        private string Notes { get; set; } =	null;
        private string selectedAccount =	null;
        private string _selectedAccountEntry = null;
        private string _accountValue = null;
        public ObservableCollection<string> Accounts { get; set; } = new ObservableCollection<string>();
        private string AeXkY =	null;
        private string AewXy =	null;
        public ObservableCollection<string> Sites { get; set; } = new ObservableCollection<string>();
        private string Ae8wj =	null;
        private string Ae8k5gv =	null;
        /// <summary>
        /// Fourteen items, each built from two table strings; in four of them both strings are the
        /// same entry. _multiQueryType defaults to the first argument of the first item.
        /// </summary>
        public ObservableCollection<Item> MultiQueryTypes { get; set; } = new ObservableCollection<Item>(new List<Item>() { new Item(aeCore.AeStrings[1509], aeCore.AeStrings[1509]), new Item(aeCore.AeStrings[1514], aeCore.AeStrings[1641]), new Item(aeCore.AeStrings[1515], aeCore.AeStrings[1642]), new Item(aeCore.AeStrings[1516], aeCore.AeStrings[1643]), new Item(aeCore.AeStrings[1517], aeCore.AeStrings[1644]), new Item(aeCore.AeStrings[1512], aeCore.AeStrings[1645]), new Item(aeCore.AeStrings[1513], aeCore.AeStrings[1646]), new Item(aeCore.AeStrings[189], aeCore.AeStrings[189]), new Item(aeCore.AeStrings[537], aeCore.AeStrings[537]), new Item(aeCore.AeStrings[541], aeCore.AeStrings[541]), new Item(aeCore.AeStrings[1518], aeCore.AeStrings[544]), new Item(aeCore.AeStrings[1519], aeCore.AeStrings[1647]), new Item(aeCore.AeStrings[1520], aeCore.AeStrings[1648]), new Item(aeCore.AeStrings[1521], aeCore.AeStrings[1649]) });
        private string _multiQueryType =	aeCore.AeStrings[1509];
        private bool AeKv7j =	false;
        private bool AeJb9z = false;
        private bool Aexz6y =	false;
        #endregion
        #region ...... Multi-query period and field
        private string AeV7bV =	aeCore.AeStrings[1454];
        /// <summary>
        /// Two periods; _multiQueryPeriod defaults to the first of them.
        /// </summary>
        public ObservableCollection<string> MultiQueryPeriods { get; set; } = new ObservableCollection<string>(new List<string>() { aeCore.AeStrings[1650],aeCore.AeStrings[1522]});
        private string _multiQueryPeriod =	aeCore.AeStrings[1650];
        /// <summary>
        /// Three items; _multiQueryField defaults to the first argument of the first item, the same
        /// entry that DateComparison and FilterComparison start with.
        /// </summary>
        public ObservableCollection<Item> MultiQueryFields { get; set; } = new ObservableCollection<Item>(new List<Item>() { new Item(aeCore.AeStrings[1523], aeCore.AeStrings[1651]), new Item(aeCore.AeStrings[1524], aeCore.AeStrings[1652]), new Item(aeCore.AeStrings[1525], aeCore.AeStrings[1653]) });
        private string _multiQueryField =	aeCore.AeStrings[1523];
        #endregion
        #region ...... Dimensions, metrics and date tab
        public ObservableCollection<Item> AvailableDimensions { get; set; } = new ObservableCollection<Item>(new List<Item>() 
            { new Item(aeCore.AeStrings[274], aeCore.AeStrings[529]),   new Item(aeCore.AeStrings[519], aeCore.AeStrings[1654]),     new Item(aeCore.AeStrings[465], aeCore.AeStrings[537]), 
              new Item(aeCore.AeStrings[494], aeCore.AeStrings[547]),   new Item(aeCore.AeStrings[490], aeCore.AeStrings[549]),     new Item(aeCore.AeStrings[466], aeCore.AeStrings[550]), 
              new Item(aeCore.AeStrings[501], aeCore.AeStrings[544]) });
        public ObservableCollection<Item> AvailableMetrics { get; set; } = new ObservableCollection<Item>(new List<Item>() 
            { new Item(aeCore.AeStrings[560], aeCore.AeStrings[583]),   new Item(aeCore.AeStrings[565], aeCore.AeStrings[584]), 
              new Item(aeCore.AeStrings[566], aeCore.AeStrings[585]),   new Item(aeCore.AeStrings[567], aeCore.AeStrings[586])});
        /// <summary>
        /// Dimensions and Metrics start empty; the user's picks from AvailableDimensions and
        /// AvailableMetrics are collected here.
        /// </summary>
        public ObservableCollection<Item> Dimensions { get; set; } = new ObservableCollection<Item>();
        public ObservableCollection<Item> Metrics { get; set; } = new ObservableCollection<Item>();
        /// <summary>
        /// These component references stay null until something assigns them, which is why
        /// SortClick checks sortRuleListBox and GetDimensionItemsAsync checks dimensionListBox
        /// before using them.
        /// </summary>
        private SfListBox<string[], Item> dimensionListBox, metricListBox;
        private string[] SelectedDimensions, SelectedMetrics;
        private SfDropDownList<string, Item> dimensionDropDown, metricDropDown;
        private Item selectedDimension, selectedMetric;
        /// <summary>
        /// Zero-based index of the active date tab; the first tab is selected at start.
        /// </summary>
        private int SelectedDateTab { get; set; } = 0;
        #endregion
        #endregion

        #region .......................................................... DATE FORMAT, PRESET AND START ..........................................................

        /// <summary>
        /// Read once, when the instance is constructed, from the current culture's short date
        /// pattern, for example M/d/yyyy under en-US. A later change of culture does not change it.
        /// </summary>
        private string DateFormat { get; } = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        private bool Ae4xGY = false;
        private bool AeqgW = false;
        private bool AeQ6b8w = false;
        private bool Ae9q6zj = false; 
        private bool Ae3jJx = false;
        /// <summary>
        /// Eleven presets; datePreset defaults to the eighth of them.
        /// </summary>
        public ObservableCollection<string> DatePresets { get; set; } = new ObservableCollection<string>(new List<string>() { aeCore.AeStrings[103], aeCore.AeStrings[104], aeCore.AeStrings[430], aeCore.AeStrings[431], aeCore.AeStrings[432], aeCore.AeStrings[434], aeCore.AeStrings[433], aeCore.AeStrings[435], aeCore.AeStrings[436], aeCore.AeStrings[437], aeCore.AeStrings[438] });
        private string datePreset =	aeCore.AeStrings[435];
        private string startDateMode =	aeCore.AeStrings[100];
        private DateTime startDate =	DateTime.Today;
        #endregion
        
        #region .......................................................... START PERIOD, DURATION AND END ..........................................................

        /// <summary>
        /// Thirteen periods; startPeriod defaults to the sixth entry, while endPeriod below
        /// defaults to the first.
        /// </summary>
        public ObservableCollection<string> StartPeriods { get; set; } = new ObservableCollection<string>(new List<string>() { aeCore.AeStrings[1657], aeCore.AeStrings[1658], aeCore.AeStrings[1156], aeCore.AeStrings[105], aeCore.AeStrings[106], aeCore.AeStrings[107], aeCore.AeStrings[108], aeCore.AeStrings[109], aeCore.AeStrings[110], aeCore.AeStrings[111], aeCore.AeStrings[112], aeCore.AeStrings[113], aeCore.AeStrings[114] });
        private string startPeriod =	aeCore.AeStrings[107];
        private string startValue =	null;
        /// <summary>
        /// useDuration and useEndDate both start off, so a query begins with neither a duration nor
        /// an explicit end date.
        /// </summary>
        private bool useDuration = false;
        private string durationCount = null;
        private string AeQJV =	aeCore.AeStrings[1474];
        /// <summary>
        /// Three units; durationUnit defaults to the first.
        /// </summary>
        public ObservableCollection<string> DurationUnits { get; set; } = new ObservableCollection<string>(new List<string>() { aeCore.AeStrings[126], aeCore.AeStrings[127], aeCore.AeStrings[128] });
        private string durationUnit =	aeCore.AeStrings[126];
        private bool useEndDate = false;
        private string endDateMode =	aeCore.AeStrings[118];
        private DateTime endDate =	DateTime.Today;
        #endregion
        
        #region .......................................................... END PERIOD AND DATE COMPARISON     ............................................
        /// <summary>
        /// Same thirteen entries in the same order as StartPeriods, but a separate collection, so
        /// changing one list does not change the other.
        /// </summary>
        public ObservableCollection<string> EndPeriods { get; set; } = new ObservableCollection<string>(new List<string>() { aeCore.AeStrings[1657],aeCore.AeStrings[1658],aeCore.AeStrings[1156], aeCore.AeStrings[105], aeCore.AeStrings[106], aeCore.AeStrings[107], aeCore.AeStrings[108], aeCore.AeStrings[109], aeCore.AeStrings[110], aeCore.AeStrings[111], aeCore.AeStrings[112], aeCore.AeStrings[113], aeCore.AeStrings[114] });
        private string endPeriod =	aeCore.AeStrings[1657];
        private string endValue =	null;
        public string DateComparison { get; set; } = aeCore.AeStrings[1523];
        private bool dateCompareDifference =	false;
        private bool dateComparePercentChange =	false;
        /// <summary>
        /// Both compare modes start on the same entry that heads AvailableDimensions and that
        /// DateRangeOutput uses.
        /// </summary>
        private string compareStartMode = aeCore.AeStrings[274];
        private string compareEndMode = aeCore.AeStrings[274];
        private DateTime compareStartDate =	DateTime.Today;
        private string compareStartValue =	null;
        private DateTime compareEndDate =	DateTime.Today;
        private string compareEndValue =	null;
        #endregion
        
        #region ..........................................................   RESULTS FILTERING        ..........................................
        /// <summary>
        /// Seven options headed by noFilterChoice; queryFilter starts on that same string, so the
        /// initial selection matches the first option. noFilterChoice is static and therefore
        /// already set here even though it is declared below.
        /// </summary>
        public ObservableCollection<string> QueryFilterOptions { get; set; } = new ObservableCollection<string>(new List<string>() { noFilterChoice, aeCore.AeStrings[1659], aeCore.AeStrings[1660], aeCore.AeStrings[1661], aeCore.AeStrings[1662], aeCore.AeStrings[1663], aeCore.AeStrings[1664] });
        private string queryFilter = noFilterChoice;
        private string queryFilterValue =	null;
        /// <summary>
        /// Holds the same seven options as QueryFilterOptions, but as its own collection.
        /// </summary>
        public ObservableCollection<string> PageFilterOptions { get; set; } = new ObservableCollection<string>(new List<string>() { noFilterChoice, aeCore.AeStrings[1659], aeCore.AeStrings[1660], aeCore.AeStrings[1661], aeCore.AeStrings[1662], aeCore.AeStrings[1663], aeCore.AeStrings[1664] });
        private string pageFilter = noFilterChoice;
        private string pageFilterValue =	null;

        /// <summary>
        /// Starts empty. Unlike the other filters, countryFilter starts as null rather than
        /// noFilterChoice.
        /// </summary>
        public ObservableCollection<Item> CountryFilterOptions { get; set; } = new ObservableCollection<Item>();
        /// <summary>
        /// The sentinel text for an unselected filter; the text lists, and the defaults of the
        /// filters built on them, start on it.
        /// </summary>
        private static string noFilterChoice = "no filter";
        private static string valueChoice = "value:";
        /// <summary>
        /// Instance accessor for the static valueChoice, so callers can compare a selection against
        /// "value:" without reaching the static field.
        /// </summary>
        private string ValueChoice => valueChoice;
        private string countryFilter =	null;
        private string countryFilterValue =	null;
        /// <summary>
        /// Five options: no filter, "value:", then three table entries.
        /// </summary>
        public ObservableCollection<string> DeviceFilterOptions { get; set; } = new ObservableCollection<string>(new List<string>() { noFilterChoice, valueChoice, aeCore.AeStrings[505], aeCore.AeStrings[506], aeCore.AeStrings[507] });
        private string deviceFilter = noFilterChoice;
        private string deviceFilterValue =	null;


        /// <summary>
        /// This list has no noFilterChoice; it starts with "value:", and typeFilter defaults to the
        /// second entry.
        /// </summary>
        public ObservableCollection<string> TypeFilterOptions { get; set; } = new ObservableCollection<string>(new List<string>() { valueChoice, aeCore.AeStrings[472], aeCore.AeStrings[467], aeCore.AeStrings[468], aeCore.AeStrings[470], aeCore.AeStrings[469], aeCore.AeStrings[471] });
        private string typeFilter =	aeCore.AeStrings[472];
        private string typeFilterValue =	null;

        /// <summary>
        /// Starts empty, yet appearanceFilter starts as noFilterChoice, so the selection matches no
        /// option until options are added.
        /// </summary>
        public ObservableCollection<Item> AppearanceFilterOptions { get; set; } = new ObservableCollection<Item>();
        private string appearanceFilter =	noFilterChoice;
        private string appearanceFilterValue =	null;
        #endregion
        #region .......................................................... RESULTS COMPARE SETTINGS             ............................................
        public string FilterComparison { get; set; } = aeCore.AeStrings[1523];
        public string BaseFilterName { get; set; } = null;
        public string ThisFilterName { get; set; } = null;
        private bool filterCompareDifference =	false;
        private bool filterComparePercentChange =	false;

        /// <summary>
        /// The compare filters mirror the result filters one for one, with the same option lists as
        /// separate collections and the same starting selections.
        /// </summary>
        public ObservableCollection<string> CompareQueryFilterOptions { get; set; } = new ObservableCollection<string>(new List<string>() { noFilterChoice, aeCore.AeStrings[1659], aeCore.AeStrings[1660], aeCore.AeStrings[1661], aeCore.AeStrings[1662], aeCore.AeStrings[1663], aeCore.AeStrings[1664] });
        private string compareQueryFilter = noFilterChoice;
        private string compareQueryFilterValue =	null;
        public ObservableCollection<string> ComparePageFilterOptions { get; set; } = new ObservableCollection<string>(new List<string>() { noFilterChoice, aeCore.AeStrings[1659], aeCore.AeStrings[1660], aeCore.AeStrings[1661], aeCore.AeStrings[1662], aeCore.AeStrings[1663], aeCore.AeStrings[1664] });
        private string comparePageFilter = noFilterChoice;
        private string comparePageFilterValue =	null;
        public ObservableCollection<Item> CompareCountryFilterOptions { get; set; } = new ObservableCollection<Item>();
        private string compareCountryFilter =	null;
        private string compareCountryFilterValue =	null;
        public ObservableCollection<string> CompareDeviceFilterOptions { get; set; } = new ObservableCollection<string>(new List<string>() { noFilterChoice, valueChoice, aeCore.AeStrings[505], aeCore.AeStrings[506], aeCore.AeStrings[507] });
        private string compareDeviceFilter = noFilterChoice;
        private string compareDeviceFilterValue =	null;

        public ObservableCollection<string> CompareTypeFilterOptions { get; set; } = new ObservableCollection<string>(new List<string>() { valueChoice, aeCore.AeStrings[472], aeCore.AeStrings[467], aeCore.AeStrings[468], aeCore.AeStrings[470], aeCore.AeStrings[469], aeCore.AeStrings[471] });
        private string compareTypeFilter = aeCore.AeStrings[472];
        private string compareTypeFilterValue =	null;
            
        public ObservableCollection<Item> CompareAppearanceFilterOptions { get; set; } = new ObservableCollection<Item>();
        private string compareAppearanceFilter = noFilterChoice;
        private string compareAppearanceFilterValue =	null;
        /// <summary>
        /// Starts empty, and sortColumn starts as null. SortClick appends sortColumn to the rule
        /// text, and a null value concatenates as empty, leaving only the prefix and a space.
        /// </summary>
        public ObservableCollection<Item> SortColumns { get; set; } = new ObservableCollection<Item>();
        private string sortColumn = null;

        /// <summary>
        /// Mirrors the sort list box contents after each SortClick action; it is replaced only when
        /// the rules read back are not null.
        /// </summary>
        public ObservableCollection<string> SortRules { get; set; } = new ObservableCollection<string>();
        private SfListBox<string[], string> sortRuleListBox;
        private string[] selectedSortRules;
        /// <summary>
        /// Kept as entered text rather than as a number.
        /// </summary>
        private string maxRows = null;

        /// <summary>
        /// dateTextFormat and hourDateFormat both default to aeCore.AeDateFormat.
        /// </summary>
        private string DateOutput = aeCore.AeStrings[1542];
        private string dateTextFormat = aeCore.AeDateFormat;
        private string HourOutput = aeCore.AeStrings[270];
        private string hourDateFormat = aeCore.AeDateFormat;
        private string hourTextFormat = aeCore.AeStrings[479];
        private string DateRangeOutput = aeCore.AeStrings[274];
        private string MultiQueryHeaders = aeCore.AeStrings[1544];
        private string FieldNames = aeCore.AeStrings[482];



        private bool Aejgw = false;

        /// <summary>
        /// Filled by Blazor dependency injection; the null initializer is replaced by the injected
        /// service.
        /// </summary>
        [Inject]
        private NavigationManager NavigationManager { get; set; } = null;
        private string Component_Url;
        /// <summary>
        /// Keeps no dictionary of its own; each access reads aeCore.AeWindowQueue, whose entries
        /// map a URL string to a PopupWindow.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<string, PopupWindow> ConnectorsByUrl => aeCore.AeWindowQueue;
        /// <summary>
        /// SortClick builds its OperationScope from this window's CancellationSource.
        /// </summary>
        private PopupWindow popupWindow;
        private List<string> connectionsParameters = new List<string>();
        
        [Inject]
        private SfDialogService DialogService { get; set; } = null;

        private string loginUrlBackground = aeCore.AeStrings[1502];

        internal Dictionary<string, string> LoginResult = new Dictionary<string, string>();
        private bool isLoggingIn = false;
        /// <summary>
        /// Stays null until a cancellable action creates a source.
        /// </summary>
        private CancellationTokenSource actionCts = null;

        private string loginUrl = null;

        private bool loginUrlEnabled = true;
        private string referenceName = null;
        private string referenceNameBackground = aeCore.AeStrings[1288];
        private bool referenceNameEnabled = false;
        /// <summary>
        /// Created with no count and a maximum of one, so the first WaitAsync waits until Release
        /// is called. A second Release made before any wait throws SemaphoreFullException.
        /// </summary>
        private SemaphoreSlim loginSignal = new SemaphoreSlim(0, 1);
        #endregion

        /// <summary>
        /// The tag is compared against three table entries. The first two each add one rule, the
        /// table prefix, a space and sortColumn, to the list box. The third removes the selected
        /// rules. After any change, SortRules is rebuilt from GetSortRulesAsync, and any other tag
        /// changes nothing.
        /// </summary>
        private async Task SortClick(object tag)
        {
            // Guards against re-entry: a click during a running action returns at once without
            // touching the status or the busy flag.
            if (IsBusy) return;
            StatusText = description;
            IsBusy = true;
            // The render is requested before the work so that the busy state and status show; the
            // short delay then gives that render a chance to run.
            await InvokeAsync(() => StateHasChanged());
            await Task.Delay(50);
            // aeCore.AeSyncContext is awaited only when aeCore.AirEnabled is false, at the start,
            // in the finally block and in GetDimensionItemsAsync.
            if (aeCore.AirEnabled == false)
            {
                await aeCore.AeSyncContext;
            }


            Exception exception = null;

            try
            {
                try
                {
                    // The scope is disposed when this block ends, including through the early
                    // returns inside it.
                    using (var scope = new OperationScope(popupWindow.CancellationSource))
                    {
                        // Returning here still runs the finally block, so IsBusy is cleared and
                        // the view re-renders.
                        if (sortRuleListBox == null) return;
                        // A tag that is not a string makes the cast throw, and the catch below
                        // turns that into a status message; a null tag casts to null and matches
                        // no branch.
                        if ((string)tag == aeCore.AeStrings[1665])
                        {
                            await sortRuleListBox.AddItemsAsync(new string[] { aeCore.AeStrings[1666] + " " + sortColumn });
                            // SortRules is cleared and refilled only when the read-back succeeds
                            // with a non-null list; otherwise it keeps its previous rules.
                            var rules = await GetSortRulesAsync(); if (rules != null) { SortRules.Clear(); foreach (var r in rules) SortRules.Add(r); }
                        }
                        else if ((string)tag == aeCore.AeStrings[1667])
                        {
                            await sortRuleListBox.AddItemsAsync(new string[] { aeCore.AeStrings[1668] + " " + sortColumn });

                            var rules = await GetSortRulesAsync(); if (rules != null) { SortRules.Clear(); foreach (var r in rules) SortRules.Add(r); }
                        }
                        else if ((string)tag == aeCore.AeStrings[1669])
                        {
                            // With nothing selected, the remove action does nothing and goes
                            // straight to the finally block.
                            if (selectedSortRules == null) return;

                            var selectedRules = selectedSortRules.ToList();

                            await sortRuleListBox.RemoveItemAsync(selectedRules);

                            var rules = await GetSortRulesAsync();

                            if (rules != null) { SortRules.Clear(); foreach (var r in rules) SortRules.Add(r); }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is not rethrown; only its message, behind
                    // aeCore.AeExceptionPrefix, reaches the user, and only when StatusText is not
                    // null.
                    exception = ex;
                    if (StatusText != null) StatusText = aeCore.AeExceptionPrefix + exception?.Message;
                }
            }
            finally
            {
                // Runs on every path, whether the action succeeded, returned early or failed, so
                // the busy flag cannot stay set.
                if (aeCore.AirEnabled == false) await aeCore.AeSyncContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Starts from a snapshot of Dimensions. Once dimensionListBox exists, the list box's data
        /// list replaces that snapshot. Every path returns a newly built list, so a caller can
        /// change it without touching Dimensions.
        /// </summary>
        private async Task<List<Item>> GetDimensionItemsAsync()
        {
            if (aeCore.AirEnabled == false) await aeCore.AeSyncContext;

            var items = Dimensions.ToList();
            // When the list box returns no data list, the result is an empty list rather than the
            // Dimensions snapshot.
            if (dimensionListBox != null) { var dataList = dimensionListBox.GetDataList(); if (dataList == null) items = new List<Item>(); else items = dataList.ToList(); }
            return items ;
        }
    }
}
