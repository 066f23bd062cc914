/*
 * Builds the search analytics form's state from a kept list of parameter lines, and loads the
 * accounts and sites that the form offers. OnInitialized looks up the connector registered for the
 * current page path and takes its Items as connectionsParameters. ApplyParameters replaces that
 * list and reads every setting from it through GetDefaultString, GetDefaultStringList and
 * ContainsParameter, which all scan connectionsParameters, so that list must be set before any
 * lookup. Choosing an account leads to LoadWebmasterProperties, which fetches the account's sites,
 * orders them and picks SelectedSite through SelectProperty. The property setters raise
 * PropertyChanged, and the MultiQueryType setter also drives the three Show flags.
 */
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
using static PririTia.aeCore;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PririTia.alleLix
{
    public partial class SearchAnalytics : ComponentBase
    {
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged, unlike the
        /// setters further down that compare first.
        /// </summary>
        internal bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
        private bool _isBusy;

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no name is passed, but the
        /// setters in this class pass their names explicitly. A null name raises no event.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? name = null)
        {
            if (name is not null)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Replacing BaseUri with "/" turns the absolute Uri into a path key that begins with '/'.
        /// Only a registered key sets popupWindow and the parameter list. Otherwise both keep their
        /// earlier values, and OnAccountValueChanged later reads popupWindow.
        /// </summary>
        protected override void OnInitialized()
        {
            Component_Url = NavigationManager!.Uri.Replace(NavigationManager.BaseUri, Char.ToString('/'));
            if (ConnectorsByUrl.ContainsKey(Component_Url))
            {
                popupWindow = ConnectorsByUrl[Component_Url];
                connectionsParameters = popupWindow.Items;
            }
        }

        /// <summary>
        /// Returns without touching any state if cancellation was already requested. A null list is
        /// replaced by an empty one, so every later lookup finds nothing and the branches below
        /// fall through to their defaults.
        /// </summary>
        internal async Task ApplyParameters(List<string> data, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return;

            if (data == null) connectionsParameters = new List<string>();
            else connectionsParameters = data;

            // Notes becomes null when no matching line is kept.
            Notes = GetDefaultString(AeStrings[1510]);
            try
            {
                // Account resolution takes the first case that applies. A value starting with '*'
                // means the default account: the combo entry is cleared, the shown value becomes
                // AeDefaultAccount and the real name is fetched. When the flag parameter is
                // present, the value is taken as typed text. An exact match in Accounts is
                // selected as an entry, and for "abc", a list holding "*abc" selects "*abc". Any
                // other value becomes typed text. Writing the backing fields directly raises no
                // PropertyChanged for them.
                selectedAccount = GetDefaultString(AeStrings[413]);
                if (!String.IsNullOrEmpty(selectedAccount))
                {
                    if (selectedAccount.StartsWith('*'))
                    {
                        _selectedAccountEntry = null;
                        _accountValue = AeDefaultAccount;
                        selectedAccount = await AccountStore.GetDefaultAccount();
                    }
                    else if (ContainsParameter(AeStrings[416]))
                    {
                        _selectedAccountEntry = null;
                        AccountValue = selectedAccount;
                    }
                    else if (Accounts.Contains(selectedAccount))
                    {
                        SelectedAccountEntry = selectedAccount;
                    }
                    else if (Accounts.Contains("*" + selectedAccount))
                    {
                        SelectedAccountEntry = "*" + selectedAccount;
                    }
                    else
                    {
                        _selectedAccountEntry = null;
                        AccountValue = selectedAccount;
                    }
                    // Loads the sites for the account just resolved. The site choice that
                    // SelectProperty makes inside this call is then overwritten by the kept site
                    // below, when one is kept.
                    await LoadWebmasterProperties(cts);
                }

                // SelectedSite takes the kept value whether or not it is in Sites. SiteValue is
                // set only when its flag parameter is present.
                string site = GetDefaultString(AeStrings[418]);
                if (!String.IsNullOrEmpty(site))
                {
                    if (ContainsParameter(AeStrings[1511]))
                    {
                        SiteValue = site;
                    }
                    SelectedSite = site;
                }

                // The first flag found in this order sets the query type, so when several flags
                // are kept, the earlier ones win. The three count variants also read
                // MultiQueryCount from the same parameter's value. Each assignment runs the
                // MultiQueryType setter, which updates the Show flags.
                if (ContainsParameter(AeStrings[455])) MultiQueryType = AeStrings[1512];
                else if (ContainsParameter(AeStrings[457])) MultiQueryType = AeStrings[1513];
                else if (ContainsParameter(AeStrings[458])) MultiQueryType = AeStrings[1514];
                else if (ContainsParameter(AeStrings[459])) MultiQueryType = AeStrings[1515];
                else if (ContainsParameter(AeStrings[460])) MultiQueryType = AeStrings[1516];
                else if (ContainsParameter(AeStrings[461])) MultiQueryType = AeStrings[1517];
                else if (ContainsParameter(AeStrings[462])) MultiQueryType = AeStrings[189];
                else if (ContainsParameter(AeStrings[499])) MultiQueryType = AeStrings[537];
                else if (ContainsParameter(AeStrings[464])) MultiQueryType = AeStrings[541];
                else if (ContainsParameter(AeStrings[502])) MultiQueryType = AeStrings[1518];
                else if (ContainsParameter(AeStrings[492]))
                {
                    MultiQueryCount = GetDefaultString(AeStrings[492]);
                    MultiQueryType = AeStrings[1519];
                }
                else if (ContainsParameter(AeStrings[487]))
                {
                    MultiQueryCount = GetDefaultString(AeStrings[487]);
                    MultiQueryType = AeStrings[1520];
                }
                else if (ContainsParameter(AeStrings[497]))
                {
                    MultiQueryCount = GetDefaultString(AeStrings[497]);
                    MultiQueryType = AeStrings[1521];
                }
                else
                {
                    // This fallback type hides the field, period and count inputs in the setter.
                    // It is also the only type under which the date comparison block further down
                    // runs.
                    MultiQueryType = AeStrings[1509];
                }

                // The period and the field are assigned only when a flag is present. Otherwise
                // they keep whatever value they held before this call.
                if (ContainsParameter(AeStrings[456])) MultiQueryPeriod = AeStrings[1522];

                if (ContainsParameter(AeStrings[439])) MultiQueryField = AeStrings[1523];
                else if (ContainsParameter(AeStrings[440])) MultiQueryField = AeStrings[1524];
                else if (ContainsParameter(AeStrings[441])) MultiQueryField = AeStrings[1525];

                // Dimensions, Metrics and SortColumns are cleared before the refill. Each kept
                // name is matched against the available items by Key, so unknown names are
                // dropped. A name kept twice is added twice. SortColumns receives the dimensions
                // first and then the metrics, each in kept order.
                List<string> dimensionList = GetDefaultStringList(AeStrings[419]);
                Dimensions.Clear();
                Metrics.Clear();
                SortColumns.Clear();
                foreach (string dimension in dimensionList)
                {
                    foreach (Item d in AvailableDimensions)
                    {
                        if (d.Key == dimension)
                        {
                            Dimensions.Add(d);
                            SortColumns.Add(d);
                        }
                    }
                }

                List<string> metricList = GetDefaultStringList(AeStrings[421]);
                foreach (string metric in metricList)
                {
                    foreach (Item d in AvailableMetrics)
                    {
                        if (d.Key == metric)
                        {
                            Metrics.Add(d);
                            SortColumns.Add(d);
                        }
                    }
                }

                // The query and page filter fields are overwritten only by non-empty kept values.
                // Otherwise they keep their earlier values.
                string? query = GetDefaultString(AeStrings[466]);
                if (!String.IsNullOrEmpty(query)) queryFilter = query;

                string? queryExpression = GetDefaultString(AeStrings[486]);
                if (!String.IsNullOrEmpty(queryExpression)) queryFilterValue = queryExpression;

                string? page = GetDefaultString(AeStrings[490]);
                if (!String.IsNullOrEmpty(page)) pageFilter = page;

                string? pageExpression = GetDefaultString(AeStrings[491]);
                if (!String.IsNullOrEmpty(pageExpression)) pageFilterValue = pageExpression;

                // With the value flag present, the filter becomes ValueChoice and the kept text
                // goes into countryFilterValue. Without the flag, the kept text is the filter
                // itself. With no kept country, the first option's Key is used when there are
                // options. With no options, the filter is left as it was.
                string? country = GetDefaultString(AeStrings[494]);
                if (!String.IsNullOrEmpty(country))
                {
                    if (ContainsParameter(AeStrings[496]))
                    {
                        countryFilter = ValueChoice;
                        countryFilterValue = country;
                    }
                    else
                    {
                        countryFilter = country;
                    }
                }
                else if (CountryFilterOptions.Count > 0)
                {
                    countryFilter = CountryFilterOptions[0]?.Key;
                }

                // Unlike the country filter, the value-flag branch here fills only
                // deviceFilterValue and leaves deviceFilter unchanged. The search type below
                // follows the same pattern.
                string? device = GetDefaultString(AeStrings[465]);
                if (!String.IsNullOrEmpty(device))
                {
                    if (ContainsParameter(AeStrings[1526]))
                    {
                        deviceFilterValue = device;
                    }
                    else
                    {
                        deviceFilter = device;
                    }
                }

                string? searchType = GetDefaultString(AeStrings[463]);
                if (!String.IsNullOrEmpty(searchType))
                {
                    if (ContainsParameter(AeStrings[1527]))
                    {
                        typeFilterValue = searchType;
                    }
                    else
                    {
                        typeFilter = searchType;
                    }
                }

                // The first assignment can leave appearanceFilter null. That null remains only
                // when nothing is kept and AppearanceFilterOptions is empty. Otherwise the
                // branches below replace it in the same way as for the country filter.
                appearanceFilter = GetDefaultString(AeStrings[501]);
                string? searchAppearance = GetDefaultString(AeStrings[501]);
                if (!String.IsNullOrEmpty(searchAppearance))
                {
                    if (ContainsParameter(AeStrings[1528]))
                    {
                        appearanceFilter = ValueChoice;
                        appearanceFilterValue = searchAppearance;
                    }
                    else
                    {
                        appearanceFilter = searchAppearance;
                    }
                }
                else if (AppearanceFilterOptions.Count > 0)
                {
                    appearanceFilter = AppearanceFilterOptions[0]?.Key;
                }

                // Both filter names are null when no line is kept for them.
                BaseFilterName = GetDefaultString(AeStrings[483]);

                ThisFilterName = GetDefaultString(AeStrings[509]);

                // These two flags are only ever set to true here, so a true left over from an
                // earlier state survives a parameter list that lacks them.
                if (ContainsParameter(AeStrings[484]))
                {
                    filterCompareDifference = true;
                }

                if (ContainsParameter(AeStrings[485]))
                {
                    filterComparePercentChange = true;
                }

                // Any non-empty second-filter value switches FilterComparison to the comparison
                // mode. When none is kept, FilterComparison keeps its earlier value.
                string? secondQuery = GetDefaultString(AeStrings[511]);
                if (!String.IsNullOrEmpty(secondQuery))
                {
                    FilterComparison = AeStrings[1529];
                    compareQueryFilter = secondQuery;
                }

                string? secondQueryExpression = GetDefaultString(AeStrings[512]);
                if (!String.IsNullOrEmpty(secondQueryExpression))
                {
                    FilterComparison = AeStrings[1529];
                    compareQueryFilterValue = secondQueryExpression;
                }

                string? secondPage = GetDefaultString(AeStrings[513]);
                if (!String.IsNullOrEmpty(secondPage))
                {
                    FilterComparison = AeStrings[1529];
                    comparePageFilter = secondPage;
                }

                string? secondPageExpression = GetDefaultString(AeStrings[514]);
                if (!String.IsNullOrEmpty(secondPageExpression))
                {
                    FilterComparison = AeStrings[1529];
                    comparePageFilterValue = secondPageExpression;
                }

                // Mirrors the country logic for the second filter. The option fallback in the else
                // branch does not change FilterComparison.
                string? secondCountry = GetDefaultString(AeStrings[515]);
                if (!String.IsNullOrEmpty(secondCountry))
                {
                    FilterComparison = AeStrings[1529];
                    if (ContainsParameter(AeStrings[516]))
                    {
                        compareCountryFilter = ValueChoice;
                        compareCountryFilterValue = secondCountry;
                    }
                    else
                    {
                        compareCountryFilter = secondCountry;
                    }
                }
                else if (CompareCountryFilterOptions.Count > 0)
                {
                    compareCountryFilter = CompareCountryFilterOptions[0]?.Key;
                }

                string? secondDevice = GetDefaultString(AeStrings[517]);
                if (!String.IsNullOrEmpty(secondDevice))
                {
                    FilterComparison = AeStrings[1529];
                    if (ContainsParameter(AeStrings[1530]))
                    {
                        compareDeviceFilterValue = secondDevice;
                    }
                    else
                    {
                        compareDeviceFilter = secondDevice;
                    }
                }

                string? compareSearchType = GetDefaultString(AeStrings[473]);
                if (!String.IsNullOrEmpty(compareSearchType))
                {
                    FilterComparison = AeStrings[1529];
                    if (ContainsParameter(AeStrings[1531]))
                    {
                        compareTypeFilterValue = compareSearchType;
                    }
                    else
                    {
                        compareTypeFilter = compareSearchType;
                    }
                }

                // Mirrors the appearance logic for the comparison filter, including the possibly
                // null first assignment.
                compareAppearanceFilter = GetDefaultString(AeStrings[518]);
                string? secondSearchAppearance = GetDefaultString(AeStrings[518]);
                if (!String.IsNullOrEmpty(secondSearchAppearance))
                {
                    FilterComparison = AeStrings[1529];
                    if (ContainsParameter(AeStrings[1532]))
                    {
                        compareAppearanceFilter = ValueChoice;
                        compareAppearanceFilterValue = secondSearchAppearance;
                    }
                    else
                    {
                        compareAppearanceFilter = secondSearchAppearance;
                    }
                }
                else if (CompareAppearanceFilterOptions.Count > 0)
                {
                    compareAppearanceFilter = CompareAppearanceFilterOptions[0]?.Key;
                }

                // These two are assigned the presence of their flags, so an absent flag resets
                // them to false, unlike the compare flags above.
                IncludeFreshData = ContainsParameter(AeStrings[422]);

                AddIncompleteColumn = ContainsParameter(AeStrings[423]);

                string? rows = GetDefaultString(AeStrings[474]);
                if (!String.IsNullOrEmpty(rows)) maxRows = rows;

                // A kept preset selects the first date tab and skips all start and end settings.
                // Otherwise the second tab is selected and the start, duration and end parts are
                // read.
                string? preset = GetDefaultString(AeStrings[425]);
                if (!String.IsNullOrEmpty(preset))
                {
                    SelectedDateTab = 0;
                    datePreset = preset;

                }
                else
                {
                    SelectedDateTab = 1;

                    // The start blocks run in turn, so a later match overrides startDateMode. With
                    // both a date and an expression kept, for example, the mode ends on the
                    // expression.
                    if (!String.IsNullOrEmpty(GetDefaultString(AeStrings[99])))
                    {
                        UseStartDate = true;
                        startDateMode = AeStrings[99];
                        // Falls back to today when the kept text is missing or does not parse.
                        startDate = ConvertToDateTime(AeStrings[99]);
                    }

                    if (!String.IsNullOrEmpty(GetDefaultString(AeStrings[100])))
                    {
                        UseStartDate = true;
                        startDateMode = AeStrings[100];
                        string period = GetDefaultString(AeStrings[100])!;
                        // The kept period is tried as it is and then with the suffix. If neither
                        // form is in StartPeriods, startPeriod keeps its earlier value even though
                        // the mode has already changed.
                        if (StartPeriods.Contains(period)) startPeriod = period;
                        else if (StartPeriods.Contains(period + AeStrings[1533])) startPeriod = period + AeStrings[1533];
                    }

                    string? startExpression = GetDefaultString(AeStrings[101]);
                    // The expression is read from a second key when the first one is empty.
                    if (String.IsNullOrEmpty(startExpression)) startExpression = GetDefaultString(AeStrings[102]);
                    if (!String.IsNullOrEmpty(startExpression))
                    {
                        UseStartDate = true;
                        startDateMode = AeStrings[101];
                        startValue = startExpression;
                    }

                    // The duration is turned on only by a non-empty unit, and the count is read
                    // from its own key.
                    string? unit = GetDefaultString(AeStrings[125]);
                    if (!String.IsNullOrEmpty(unit))
                    {
                        useDuration = true;
                        durationCount = GetDefaultString(AeStrings[124])!;
                        durationUnit = unit;
                    }

                    // The end blocks work in the same order as the start blocks, so the last
                    // matching block sets endDateMode.
                    if (!String.IsNullOrEmpty(GetDefaultString(AeStrings[117])))
                    {
                        useEndDate = true;
                        endDateMode = AeStrings[117];
                        endDate = ConvertToDateTime(AeStrings[117]);
                    }

                    if (!String.IsNullOrEmpty(GetDefaultString(AeStrings[118])))
                    {
                        useEndDate = true;
                        endDateMode = AeStrings[118];
                        string period = GetDefaultString(AeStrings[118])!;
                        if (EndPeriods.Contains(period)) endPeriod = period;
                        else if (EndPeriods.Contains(period + AeStrings[1533])) endPeriod = period + AeStrings[1533];

                    }

                    string? endExpression = GetDefaultString(AeStrings[119]);
                    if (String.IsNullOrEmpty(endExpression)) endExpression = GetDefaultString(AeStrings[120]);
                    if (!String.IsNullOrEmpty(endExpression))
                    {
                        useEndDate = true;
                        endDateMode = AeStrings[119];
                        endValue = endExpression;
                    }
                }

                // The comparison type is set by the first flag found. Each comparison type also
                // reads the difference and percent-change flags, which are only ever set to true.
                if (MultiQueryType == AeStrings[1509])
                {
                    if (ContainsParameter(AeStrings[442]))
                    {
                        DateComparison = AeStrings[1534];
                        if (ContainsParameter(AeStrings[446]))
                        {
                            dateCompareDifference = true;
                        }
                        if (ContainsParameter(AeStrings[447]))
                        {
                            dateComparePercentChange = true;
                        }
                    }
                    else if (ContainsParameter(AeStrings[444]))
                    {
                        DateComparison = AeStrings[1535];
                        if (ContainsParameter(AeStrings[446]))
                        {
                            dateCompareDifference = true;
                        }
                        if (ContainsParameter(AeStrings[447]))
                        {
                            dateComparePercentChange = true;
                        }
                    }
                    else if (ContainsParameter(AeStrings[443]))
                    {
                        DateComparison = AeStrings[1536];
                        if (ContainsParameter(AeStrings[446]))
                        {
                            dateCompareDifference = true;
                        }
                        if (ContainsParameter(AeStrings[447]))
                        {
                            dateComparePercentChange = true;
                        }
                    }
                    else if (ContainsParameter(AeStrings[445]))
                    {
                        DateComparison = AeStrings[1537];
                        if (ContainsParameter(AeStrings[446]))
                        {
                            dateCompareDifference = true;
                        }
                        if (ContainsParameter(AeStrings[447]))
                        {
                            dateComparePercentChange = true;
                        }
                        // In the custom range, the value blocks run after the date blocks, so when
                        // both are kept the mode ends on the value form.
                        if (ContainsParameter(AeStrings[451]))
                        {
                            compareStartMode = AeStrings[274];
                            compareStartDate = ConvertToDateTime(AeStrings[451]);
                        }
                        if (ContainsParameter(AeStrings[452]))
                        {
                            compareStartMode = AeStrings[83];
                            compareStartValue = GetDefaultString(AeStrings[452])!;
                        }
                        if (ContainsParameter(AeStrings[453]))
                        {
                            compareEndMode = AeStrings[274];
                            compareEndDate = ConvertToDateTime(AeStrings[453]);
                        }
                        if (ContainsParameter(AeStrings[454]))
                        {
                            compareEndMode = AeStrings[83];
                            compareEndValue = GetDefaultString(AeStrings[454])!;
                        }
                    }
                }

                // When the kept dimension list is exactly one entry equal to AeStrings[274], a
                // leading rule is added first. Each listed value then becomes a rule: one special
                // value maps to a fixed rule, and any other gets a prefix. SortRules is not
                // cleared in this method, so these rules are appended after any it already holds.
                if (ContainsParameter(AeStrings[1538]))
                {
                    List<string> permissions = GetDefaultStringList(AeStrings[1538]);
                    if (dimensionList.Count == 1 && dimensionList[0] == AeStrings[274]) SortRules.Add(AeStrings[1539]);
                    foreach (string perm in permissions)
                    {
                        if (perm == AeStrings[567]) SortRules.Add(AeStrings[1540]);
                        else SortRules.Add(AeStrings[1541] + perm);
                    }
                }

                // Rules kept under this key are appended unchanged, after those built above.
                List<string> sortRules = GetDefaultStringList(AeStrings[424]);
                foreach (string rule in sortRules) SortRules.Add(rule);

                HourOutput = AeStrings[1542];
                // The date output mode depends on the flag's presence alone. The text format is
                // taken from the kept value, or from AeDateFormat when the flag is absent.
                if (ContainsParameter(AeStrings[475]))
                {
                    DateOutput = AeStrings[1542];
                }
                else
                {
                    DateOutput = AeStrings[270];
                }

                if (ContainsParameter(AeStrings[330]))
                {
                    dateTextFormat = GetDefaultString(AeStrings[330])!;
                }
                else
                {
                    dateTextFormat = AeDateFormat;
                }

                // HourOutput receives its final value here in both branches, replacing the
                // assignment made above.
                if (ContainsParameter(AeStrings[477]))
                {
                    HourOutput = AeStrings[270];
                }
                else
                {
                    HourOutput = AeStrings[1542];
                }

                if (ContainsParameter(AeStrings[476]))
                {
                    hourDateFormat = GetDefaultString(AeStrings[476])!;
                }
                else
                {
                    hourDateFormat = AeDateFormat;
                }

                // Without a kept hour text format, AeStrings[479] is used.
                if (ContainsParameter(AeStrings[478]))
                {
                    hourTextFormat = GetDefaultString(AeStrings[478])!;
                }
                else
                {
                    hourTextFormat = AeStrings[479];
                }

                // DateRangeOutput, MultiQueryHeaders and FieldNames each take one of two values by
                // flag presence. FieldNames uses the parameter name itself as its value when the
                // flag is present.
                if (ContainsParameter(AeStrings[480]))
                {
                    DateRangeOutput = AeStrings[274];
                }
                else
                {
                    DateRangeOutput = AeStrings[1543];
                }

                if (ContainsParameter(AeStrings[481]))
                {
                    MultiQueryHeaders = AeStrings[1544];
                }
                else
                {
                    MultiQueryHeaders = AeStrings[1545];
                }

                if (ContainsParameter(AeStrings[482]))
                {
                    FieldNames = AeStrings[482];
                }
                else
                {
                    FieldNames = AeStrings[1546];
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining settings, while those already applied stay in
                // place. The message is shown only when StatusText already holds a value.
                if (StatusText is not null) StatusText = AeExceptionPrefix + ex?.Message;
            }
        }

        // The value of the kept query's line "SET name=value", or null.
        private string GetDefaultString(string name)
        {
            // When a name is kept more than once, the first line wins. A line with nothing after
            // the head yields an empty string rather than null.
            List<string> values = GetDefaultStringList(name);
            return values.Count > 0 ? values[0] : null;
        }

        // The values of all the kept query's lines "SET name=value".
        private List<string> GetDefaultStringList(string name)
        {
            // Matching is ordinal and ignores case. Null lines are skipped, and the values keep
            // the list's order.
            List<string> values = new List<string>();
            string head = AeStrings[230] + name + AeStrings[412];
            foreach (string line in connectionsParameters)
            {
                if (line != null && line.StartsWith(head, StringComparison.OrdinalIgnoreCase)) values.Add(line.Substring(head.Length));
            }
            return values;
        }

        /// <summary>
        /// Returns true even for a line with an empty value, because its text is "" rather than
        /// null. The IsNullOrEmpty checks in ApplyParameters treat such a line as absent.
        /// </summary>
        private bool ContainsParameter(string name) => GetDefaultString(name) != null;

        // The kept query's date value "yyyy-MM-dd", or today.
        private DateTime ConvertToDateTime(string name)
        {
            // A null input makes TryParseExact return false, so a missing parameter also gives
            // today. DateTimeStyles.None rejects surrounding whitespace. Both the parsed date and
            // Today have a midnight time part.
            if (DateTime.TryParseExact(GetDefaultString(name), AeDateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime date)) return date;
            return DateTime.Today;
        }

        public string StatusStyle
        {
            get
            {
                // StatusText is compared with the description first, then with the waiting text.
                // Any other text, including null, gets the third style.
                if (StatusText == description) return AeStrings[1181];
                else if (StatusText == AeStatusWaiting) return AeStrings[1182];
                else return AeStrings[1183];
            }
        }

        /// <summary>
        /// Accounts is cleared and refilled in the store's order. The returned name is the first
        /// account without its leading '*', so ["*main", "other"] returns "main". An empty store
        /// returns null.
        /// </summary>
        private async Task<string> LoadAccounts()
        {
            Accounts.Clear();
            List<string> accounts = await AccountStore.GetAccounts();
            foreach (string d in accounts)
            {
                Accounts.Add(d);
            }
            if (accounts.Count > 0)
            {
                if (accounts[0].StartsWith('*'))
                {
                    return accounts[0].Substring(1);
                }
                return accounts[0];
            }
            return null;
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes. Code that writes
        /// _selectedAccountEntry directly bypasses the event.
        /// </summary>
        public string? SelectedAccountEntry
        {
            get => _selectedAccountEntry;
            set
            {
                if (_selectedAccountEntry != value)
                {
                    _selectedAccountEntry = value;
                    OnPropertyChanged("SelectedAccountEntry");
                }
            }
        }

        /// <summary>
        /// Like SelectedAccountEntry, raises the event only on change. Direct writes to
        /// _accountValue elsewhere raise none.
        /// </summary>
        public string? AccountValue
        {
            get => _accountValue;
            set
            {
                if (_accountValue != value)
                {
                    _accountValue = value;
                    OnPropertyChanged("AccountValue");
                }
            }
        }

        /// <summary>
        /// Uses popupWindow's cancellation source, so popupWindow must have been set by
        /// OnInitialized before the user can change the account.
        /// </summary>
        private async Task OnAccountValueChanged(string value)
        {
            AccountValue = value;
            await SelectAccount(value, popupWindow.CancellationSource);
        }
        /// <summary>
        /// An empty value does nothing. Otherwise the combo entry is cleared without an event, and
        /// a value starting with '*' resolves to the default account while showing
        /// AeDefaultAccount. Sites are reloaded only when the resolved name is non-empty.
        /// </summary>
        private async Task SelectAccount(string value, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return;

            try
            {
                if (!String.IsNullOrEmpty(value))
                {
                    _selectedAccountEntry = null;
                    if (value.StartsWith('*'))
                    {
                        _accountValue = AeDefaultAccount;
                        selectedAccount = await AccountStore.GetDefaultAccount();
                    }
                    else
                    {
                        _accountValue = value;
                        selectedAccount = value;
                    }
                    if (!String.IsNullOrEmpty(selectedAccount))
                    {
                        await LoadWebmasterProperties(cts);
                    }
                }
            }
            catch (Exception ex)
            {
                if (StatusText is not null) StatusText = AeExceptionPrefix + ex?.Message;
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, while SiteValue below raises it only on a
        /// change.
        /// </summary>
        public string? SelectedSite
        {
            get => _selectedSite;
            set
            {
                _selectedSite = value;
                OnPropertyChanged("SelectedSite");
            }
        }
        private string _selectedSite;

        public string? SiteValue
        {
            get => _siteValue;
            set
            {
                if (_siteValue != value)
                {
                    _siteValue = value;
                    OnPropertyChanged("SiteValue");
                }
            }
        }
        private string _siteValue;

        /// <summary>
        /// Sites is cleared before the account check, so an empty account leaves the list empty. A
        /// leading '*' is stripped from the selectedAccount field itself, not just from a local
        /// copy.
        /// </summary>
        internal async Task LoadWebmasterProperties(CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return;

            Sites.Clear();
            if (String.IsNullOrEmpty(selectedAccount)) return;

            if (selectedAccount.StartsWith('*')) selectedAccount = selectedAccount.Substring(1);

            List<string> results = await Connector.Instance.GetSitesAsync(selectedAccount, false, cts);

            // Sorts with the default string comparer, which is culture-sensitive. With P as the
            // prefix, sorted [a, Pb, c] becomes [Pb, a, c].
            results.Sort();

            // Entries with the prefix come first, the rest keep their sorted order
            foreach (var item in results)
            {
                if (item.StartsWith(AeStrings[1640])) Sites.Add(item);
            }
            foreach (var item in results)
            {
                if (!item.StartsWith(AeStrings[1640])) Sites.Add(item);
            }
            // Tries to keep the current site after the reload.
            SelectProperty(SelectedSite);

        }

        /// <summary>
        /// Scans the whole list, setting SelectedSite on each match. If nothing matches, the first
        /// site is chosen. An empty list leaves SelectedSite as it was.
        /// </summary>
        internal void SelectProperty(string site)
        {
            // If the previously selected property still exists, select it again
            // Otherwise, select the first property in the list (if not empty)
            bool found = false;
            foreach (var item in Sites)
            {
                if (item == site)
                {
                    SelectedSite = site;
                    found = true;
                }
            }

            if (!found && Sites.Count > 0) SelectedSite = Sites[0];
        }

        /// <summary>
        /// Always raises PropertyChanged, then sets the Show flags by group. The fallback type
        /// hides all three inputs. The first group shows the field and period inputs. The count
        /// group shows the field and count inputs. Any other type shows only the field input.
        /// </summary>
        public string MultiQueryType
        {
            get => _multiQueryType;
            set
            {
                _multiQueryType = value;
                OnPropertyChanged("MultiQueryType");
                if (value == AeStrings[1509])
                {
                    ShowMultiQueryField = false;
                    ShowMultiQueryPeriod = false;
                    ShowMultiQueryCount = false;
                }
                else if (value == AeStrings[1514] || value == AeStrings[1515] || value == AeStrings[1516] || value == AeStrings[1517] || value == AeStrings[1512] || value == AeStrings[1513] || value == AeStrings[189])
                {
                    ShowMultiQueryField = true;
                    ShowMultiQueryPeriod = true;
                    ShowMultiQueryCount = false;
                }
                else if (value == AeStrings[1519] || value == AeStrings[1520] || value == AeStrings[1521])
                {
                    ShowMultiQueryField = true;
                    ShowMultiQueryPeriod = false;
                    ShowMultiQueryCount = true;
                }
                else
                {
                    ShowMultiQueryField = true;
                    ShowMultiQueryPeriod = false;
                    ShowMultiQueryCount = false;
                }
            }
        }

        /// <summary>
        /// The three Show flags raise PropertyChanged only on a change, so repeated MultiQueryType
        /// assignments do not repeat their events.
        /// </summary>
        public bool ShowMultiQueryField
        {
            get => _showMultiQueryField;
            set
            {
                if (_showMultiQueryField != value)
                {
                    _showMultiQueryField = value;
                    OnPropertyChanged("ShowMultiQueryField");
                }
            }
        }
        private bool _showMultiQueryField;

        public bool ShowMultiQueryPeriod
        {
            get => _showMultiQueryPeriod;
            set
            {
                if (_showMultiQueryPeriod != value)
                {
                    _showMultiQueryPeriod = value;
                    OnPropertyChanged("ShowMultiQueryPeriod");
                }
            }
        }
        private bool _showMultiQueryPeriod;

        public bool ShowMultiQueryCount
        {
            get => _showMultiQueryCount;
            set
            {
                if (_showMultiQueryCount != value)
                {
                    _showMultiQueryCount = value;
                    OnPropertyChanged("ShowMultiQueryCount");
                }
            }
        }
        private bool _showMultiQueryCount;

        /// <summary>
        /// Raises PropertyChanged only on a change. In ApplyParameters it is filled only for the
        /// three count types.
        /// </summary>
        public string? MultiQueryCount
        {
            get => _multiQueryCount;
            set
            {
                if (_multiQueryCount != value)
                {
                    _multiQueryCount = value;
                    OnPropertyChanged("MultiQueryCount");
                }
            }
        }
        private string _multiQueryCount;

        public string MultiQueryPeriod
        {
            get => _multiQueryPeriod;
            set
            {
                _multiQueryPeriod = value;
                OnPropertyChanged("MultiQueryPeriod");
            }
        }

        public string? MultiQueryField
        {
            get => _multiQueryField;
            set
            {
                _multiQueryField = value;
                OnPropertyChanged("MultiQueryField");
            }
        }

        /// <summary>
        /// Ignores null arguments. Otherwise it stores the chosen item.
        /// </summary>
        private void OnDimensionSelect(SelectEventArgs<Item> args)
        {
            if (args == null) return;
            selectedDimension = args.ItemData;
        }

        /// <summary>
        /// The null! initializer only silences the nullable warning. The value stays null until
        /// something assigns it.
        /// </summary>
        public string[] MetricsArray { get; set; } = null!;

        /// <summary>
        /// Same pattern as OnDimensionSelect, for the chosen metric.
        /// </summary>
        private void OnMetricSelect(SelectEventArgs<Item> args)
        {
            if (args == null) return;
            selectedMetric = args.ItemData;
        }

        public string[] Resources { get; set; } = null!;

        /// <summary>
        /// Both item lists are awaited before SortColumns is cleared, so the collection is not left
        /// empty during the awaits. Dimensions come first, then metrics, the same order that
        /// ApplyParameters uses.
        /// </summary>
        private async Task RebuildSortColumns()
        {
            List<Item> dimensionItems = await GetDimensionItemsAsync();
            List<Item> metricItems = await GetMetricItemsAsync();
            SortColumns.Clear();

            foreach (Item value in dimensionItems)
            {
                SortColumns.Add(value);
            }

            foreach (Item value in metricItems)
            {
                SortColumns.Add(value);
            }
        }

        /// <summary>
        /// Both of these flags raise PropertyChanged on every assignment.
        /// </summary>
        public bool IncludeFreshData
        {
            get => _includeFreshData;
            set
            {
                _includeFreshData = value;
                OnPropertyChanged("IncludeFreshData");
            }
        }
        private bool _includeFreshData;

        public bool AddIncompleteColumn
        {
            get => _addIncompleteColumn;
            set
            {
                _addIncompleteColumn = value;
                OnPropertyChanged("AddIncompleteColumn");
            }
        }
        private bool _addIncompleteColumn;

        /// <summary>
        /// Turning start on while both duration and end are on switches the duration off, so after
        /// this setter the three are never on together. Turning start off changes nothing else.
        /// </summary>
        public bool UseStartDate
        {
            get => _useStartDate;
            set
            {
                _useStartDate = value;
                OnPropertyChanged("UseStartDate");
                if (value)
                {
                    if (useDuration && useEndDate) useDuration = false;
                }
            }
        }
        private bool _useStartDate;
    }

    /// <summary>
    /// The Google accounts kept by GoogleAccounts: their list and the default one.
    /// </summary>
    internal static class AccountStore
    {
        /// <summary>
        /// Each call forwards straight to GoogleAccounts, with no caching in between.
        /// </summary>
        internal static Task<List<string>> GetAccounts() => GoogleAccounts.GetAccounts();
        internal static Task<string> GetDefaultAccount() => GoogleAccounts.GetDefaultAccount();
    }
}
