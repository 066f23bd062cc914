using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
using System.Net.Http.Headers;
using Syncfusion.Blazor.Buttons;
using System.Text.Json;
using static PririTia.aeCore;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PririTia.alleLix
{
    public partial class SearchAnalytics : ComponentBase
    {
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

        protected void OnPropertyChanged([CallerMemberName] string? name = null)
        {
            if (name is not null)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        protected override void OnInitialized()
        {
            Component_Url = NavigationManager!.Uri.Replace(NavigationManager.BaseUri, Char.ToString('/'));
            if (ConnectorsByUrl.ContainsKey(Component_Url))
            {
                aeConnector_Connector = ConnectorsByUrl[Component_Url];
                connectionsParameters = aeConnector_Connector.connectionsParameters;
            }
        }

        private Task AeKwZ(List<string> data, CancellationTokenSource cts) => ApplyParameters(data, cts);
        internal async Task ApplyParameters(List<string> data, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return;

            if (data == null) connectionsParameters = new List<string>();
            else connectionsParameters = data;

            ScheduleCommand = GetDefaultString(StringTable[1510]);
            try
            {
                SelectedAccount = GetDefaultString(StringTable[413]);
                if (!String.IsNullOrEmpty(SelectedAccount))
                {
                    if (SelectedAccount.StartsWith('*'))
                    {
                        _seletedURL = null;
                        GSC_URL = "* Default Account";
                        SelectedAccount = await AccountStore.GetDefaultAccount();
                    }
                    else if (ContainsParameter(StringTable[416]))
                    {
                        _seletedURL = null;
                        WebmasterSiteNameOrUrlPrefix = SelectedAccount;
                    }
                    else if (GSC_URLS.Contains(SelectedAccount))
                    {
                        SeletedUrl = SelectedAccount;
                    }
                    else if (GSC_URLS.Contains("*" + SelectedAccount))
                    {
                        SeletedUrl = "*" + SelectedAccount;
                    }
                    else
                    {
                        _seletedURL = null;
                        WebmasterSiteNameOrUrlPrefix = SelectedAccount;
                    }
                    await LoadWebmasterProperties(cts);
                }

                string p_Property = GetDefaultString(StringTable[418]);
                if (!String.IsNullOrEmpty(p_Property))
                {
                    if (ContainsGalleryItem(StringTable[1511]))
                    {
                        Embedded_Site_URL = p_Property;
                    }
                    SelectedProperty = p_Property;
                }

                if (ContainsGalleryItem(StringTable[455])) TableName = StringTable[1512];
                else if (ContainsGalleryItem(StringTable[457])) TableName = StringTable[1513];
                else if (ContainsGalleryItem(StringTable[458])) TableName = StringTable[1514];
                else if (ContainsGalleryItem(StringTable[459])) TableName = StringTable[1515];
                else if (ContainsGalleryItem(StringTable[460])) TableName = StringTable[1516];
                else if (ContainsGalleryItem(StringTable[461])) TableName = StringTable[1517];
                else if (ContainsGalleryItem(StringTable[462])) TableName = StringTable[189];
                else if (ContainsGalleryItem(StringTable[499])) TableName = StringTable[537];
                else if (ContainsGalleryItem(StringTable[464])) TableName = StringTable[541];
                else if (ContainsGalleryItem(StringTable[502])) TableName = StringTable[1518];
                else if (ContainsGalleryItem(StringTable[492]))
                {
                    DampingFactor = GetDefaultString(StringTable[492]);
                    TableName = StringTable[1519];
                }
                else if (ContainsGalleryItem(StringTable[487]))
                {
                    DampingFactor = GetDefaultString(StringTable[487]);
                    TableName = StringTable[1520];
                }
                else if (ContainsGalleryItem(StringTable[497]))
                {
                    DampingFactor = GetDefaultString(StringTable[497]);
                    TableName = StringTable[1521];
                }
                else
                {
                    TableName = StringTable[1509];
                }

                if (ContainsParameter(StringTable[456])) OutputModeResult = StringTable[1522];

                if (ContainsGalleryItem(StringTable[439])) ConflictResolution = StringTable[1523];
                else if (ContainsGalleryItem(StringTable[440])) ConflictResolution = StringTable[1524];
                else if (ContainsGalleryItem(StringTable[441])) ConflictResolution = StringTable[1525];

                List<string> metricsList = GetDefaultStringList(StringTable[419]);
                MetricsListBoxValue.Clear();
                MetricsSourcesValue.Clear();
                ListBoxDataList.Clear();
                foreach (string metric in metricsList)
                {
                    foreach (Item d in ListBoxData)
                    {
                        if (d.Key == metric)
                        {
                            MetricsListBoxValue.Add(d);
                            ListBoxDataList.Add(d);
                        }
                    }
                }

                List<string> sourcesList = GetDefaultStringList(StringTable[421]);
                foreach (string source in sourcesList)
                {
                    foreach (Item d in ListBoxDataSources)
                    {
                        if (d.Key == source)
                        {
                            MetricsSourcesValue.Add(d);
                            ListBoxDataList.Add(d);
                        }
                    }
                }

                string? p_DayOffset = GetDefaultString(StringTable[466]);
                if (!String.IsNullOrEmpty(p_DayOffset)) DayOffsetValue = p_DayOffset;

                string? p_FriendlyCategory = GetDefaultString(StringTable[486]);
                if (!String.IsNullOrEmpty(p_FriendlyCategory)) FriendlyCategory = p_FriendlyCategory;

                string? p_FromDate = GetDefaultString(StringTable[490]);
                if (!String.IsNullOrEmpty(p_FromDate)) FromDate = p_FromDate;

                string? p_FromDateBQ = GetDefaultString(StringTable[491]);
                if (!String.IsNullOrEmpty(p_FromDateBQ)) FromDateBQ = p_FromDateBQ;

                string? p_link = GetDefaultString(StringTable[494]);
                if (!String.IsNullOrEmpty(p_link))
                {
                    if (ContainsGalleryItem(StringTable[496]))
                    {
                        Link = MakeTableName;
                        ManualLink = p_link;
                    }
                    else
                    {
                        Link = p_link;
                    }
                }
                else if (LinkList.Count > 0)
                {
                    Link = LinkList[0]?.Key;
                }

                string? p_notifyBy = GetDefaultString(StringTable[465]);
                if (!String.IsNullOrEmpty(p_notifyBy))
                {
                    if (ContainsGalleryItem(StringTable[1526]))
                    {
                        NotifyBy = p_notifyBy;
                    }
                    else
                    {
                        NotificationTopics = p_notifyBy;
                    }
                }

                string? p_NotificationContent = GetDefaultString(StringTable[463]);
                if (!String.IsNullOrEmpty(p_NotificationContent))
                {
                    if (ContainsGalleryItem(StringTable[1527]))
                    {
                        NotificationContent = p_NotificationContent;
                    }
                    else
                    {
                        NotificationLine = p_NotificationContent;
                    }
                }

                NotifyBySelection = GetDefaultString(StringTable[501]);
                string? p_NotifyBySelectionCsv = GetDefaultString(StringTable[501]);
                if (!String.IsNullOrEmpty(p_NotifyBySelectionCsv))
                {
                    if (ContainsGalleryItem(StringTable[1528]))
                    {
                        NotifyBySelection = MakeTableName;
                        NotificationTopicsCsv = p_NotifyBySelectionCsv;
                    }
                    else
                    {
                        NotifyBySelection = p_NotifyBySelectionCsv;
                    }
                }
                else if (SelectorList.Count > 0)
                {
                    NotifyBySelection = SelectorList[0]?.Key;
                }

                RowID = GetDefaultString(StringTable[483]);

                EmailFrom = GetDefaultString(StringTable[509]);

                if (ContainsGalleryItem(StringTable[484]))
                {
                    NewRow = true;
                }

                if (ContainsGalleryItem(StringTable[485]))
                {
                    NewTable = true;
                }

                string? p_SQLInsert = GetDefaultString(StringTable[511]);
                if (!String.IsNullOrEmpty(p_SQLInsert))
                {
                    QueryFormat = StringTable[1529];
                    ManualQuery = p_SQLInsert;
                }

                string? p_SQLInsertPSDash = GetDefaultString(StringTable[512]);
                if (!String.IsNullOrEmpty(p_SQLInsertPSDash))
                {
                    QueryFormat = StringTable[1529];
                    Query = p_SQLInsertPSDash;
                }

                string? p_SQLQuery = GetDefaultString(StringTable[513]);
                if (!String.IsNullOrEmpty(p_SQLQuery))
                {
                    QueryFormat = StringTable[1529];
                    GetQuery = p_SQLQuery;
                }

                string? p_SQLQueryPSDash = GetDefaultString(StringTable[514]);
                if (!String.IsNullOrEmpty(p_SQLQueryPSDash))
                {
                    QueryFormat = StringTable[1529];
                    GetMetrics = p_SQLQueryPSDash;
                }

                string? p_sqlQueryGoogleBQ = GetDefaultString(StringTable[515]);
                if (!String.IsNullOrEmpty(p_sqlQueryGoogleBQ))
                {
                    QueryFormat = StringTable[1529];
                    if (ContainsGalleryItem(StringTable[516]))
                    {
                        CloudStorageShare = MakeTableName;
                        CloudStorageShareMode = p_sqlQueryGoogleBQ;
                    }
                    else
                    {
                        CloudStorageShare = p_sqlQueryGoogleBQ;
                    }
                }
                else if (CloudStorageShareList.Count > 0)
                {
                    CloudStorageShare = CloudStorageShareList[0]?.Key;
                }

                string? p_SQL = GetDefaultString(StringTable[517]);
                if (!String.IsNullOrEmpty(p_SQL))
                {
                    QueryFormat = StringTable[1529];
                    if (ContainsGalleryItem(StringTable[1530]))
                    {
                        PreSQLManualCode = p_SQL;
                    }
                    else
                    {
                        PreSQL = p_SQL;
                    }
                }

                string? p_PreSql_Native = GetDefaultString(StringTable[473]);
                if (!String.IsNullOrEmpty(p_PreSql_Native))
                {
                    QueryFormat = StringTable[1529];
                    if (ContainsGalleryItem(StringTable[1531]))
                    {
                        PreSQLFile = p_PreSql_Native;
                    }
                    else
                    {
                        PreSQLDatabase = p_PreSql_Native;
                    }
                }

                PreSQLType = GetDefaultString(StringTable[518]);
                string? p_PreSQLType = GetDefaultString(StringTable[518]);
                if (!String.IsNullOrEmpty(p_PreSQLType))
                {
                    QueryFormat = StringTable[1529];
                    if (ContainsGalleryItem(StringTable[1532]))
                    {
                        PreSQLType = MakeTableName;
                        PreSQLPath = p_PreSQLType;
                    }
                    else
                    {
                        PreSQLType = p_PreSQLType;
                    }
                }
                else if (PreSQLTypeList.Count > 0)
                {
                    PreSQLType = PreSQLTypeList[0]?.Key;
                }

                bool p_AutomaticTablesCreation = ContainsParameter(StringTable[422]);
                AutomaticTablesCreation = p_AutomaticTablesCreation;

                bool p_DeleteOldRows = ContainsParameter(StringTable[423]);
                DeleteOldRows = p_DeleteOldRows;

                string? p_LimitConnectionChar = GetDefaultString(StringTable[474]);
                if (!String.IsNullOrEmpty(p_LimitConnectionChar)) LimitConnectionChar = p_LimitConnectionChar;

                string? p_DateOffset = GetDefaultString(StringTable[425]);
                if (!String.IsNullOrEmpty(p_DateOffset))
                {
                    DateOffsetBehavior = 0;
                    DaysValue = p_DateOffset;

                }
                else
                {
                    DateOffsetBehavior = 1;

                    if (!String.IsNullOrEmpty(GetDefaultString(StringTable[99])))
                    {
                        ChangeDateSelector = true;
                        ChangeType = StringTable[99];

                        DateTime p_p_DateValue1 = ConvertToDateTime(StringTable[99]);
                        FromDateValue = p_p_DateValue1;
                    }

                    if (!String.IsNullOrEmpty(GetDefaultString(StringTable[100])))
                    {
                        ChangeDateSelector = true;
                        ChangeType = StringTable[100];
                        string p_DateMath = GetDefaultString(StringTable[100])!;
                        if (DateMathList.Contains(p_DateMath)) fromDateMath = p_DateMath;
                        else if (DateMathList.Contains(p_DateMath + StringTable[1533])) fromDateMath = p_DateMath + StringTable[1533];
                    }

                    string? p_fromDateMathFilter = GetDefaultString(StringTable[101]);
                    if (String.IsNullOrEmpty(p_fromDateMathFilter)) p_fromDateMathFilter = GetDefaultString(StringTable[102]);
                    if (!String.IsNullOrEmpty(p_fromDateMathFilter))
                    {
                        ChangeDateSelector = true;
                        ChangeType = StringTable[101];
                        fromDateMathFilter = p_fromDateMathFilter;
                    }

                    string? p_ToDateSelector = GetDefaultString(StringTable[125]);
                    if (!String.IsNullOrEmpty(p_ToDateSelector))
                    {
                        ToDateSelector = true;
                        ToDateStaticDynamic = GetDefaultString(StringTable[124])!;
                        ToDateValue = p_ToDateSelector;
                    }

                    if (!String.IsNullOrEmpty(GetDefaultString(StringTable[117])))
                    {
                        ChangeToDateSelector = true;
                        ToDateSelectorType = StringTable[117];

                        DateTime p_DateValue2 = ConvertToDateTime(StringTable[117]);
                        ToDateValueDate = p_DateValue2;
                    }

                    if (!String.IsNullOrEmpty(GetDefaultString(StringTable[118])))
                    {
                        ChangeToDateSelector = true;
                        ToDateSelectorType = StringTable[118];
                        string p_DateMath = GetDefaultString(StringTable[118])!;
                        if (ToDateMathList.Contains(p_DateMath)) ToDateMath = p_DateMath;
                        else if (ToDateMathList.Contains(p_DateMath + StringTable[1533])) ToDateMath = p_DateMath + StringTable[1533];

                    }

                    string? p_ToDateMathFilter = GetDefaultString(StringTable[119]);
                    if (String.IsNullOrEmpty(p_ToDateMathFilter)) p_ToDateMathFilter = GetDefaultString(StringTable[120]);
                    if (!String.IsNullOrEmpty(p_ToDateMathFilter))
                    {
                        ChangeToDateSelector = true;
                        ToDateSelectorType = StringTable[119];
                        ToDateMathFilter = p_ToDateMathFilter;
                    }
                }

                if (TableName == StringTable[1509])
                {
                    if (ContainsGalleryItem(StringTable[442]))
                    {
                        DataSource = StringTable[1534];
                        if (ContainsGalleryItem(StringTable[446]))
                        {
                            SitemapsOnly = true;
                        }
                        if (ContainsGalleryItem(StringTable[447]))
                        {
                            IndexInspect = true;
                        }
                    }
                    else if (ContainsGalleryItem(StringTable[444]))
                    {
                        DataSource = StringTable[1535];
                        if (ContainsGalleryItem(StringTable[446]))
                        {
                            SitemapsOnly = true;
                        }
                        if (ContainsGalleryItem(StringTable[447]))
                        {
                            IndexInspect = true;
                        }
                    }
                    else if (ContainsGalleryItem(StringTable[443]))
                    {
                        DataSource = StringTable[1536];
                        if (ContainsGalleryItem(StringTable[446]))
                        {
                            SitemapsOnly = true;
                        }
                        if (ContainsGalleryItem(StringTable[447]))
                        {
                            IndexInspect = true;
                        }
                    }
                    else if (ContainsGalleryItem(StringTable[445]))
                    {
                        DataSource = StringTable[1537];
                        if (ContainsGalleryItem(StringTable[446]))
                        {
                            SitemapsOnly = true;
                        }
                        if (ContainsGalleryItem(StringTable[447]))
                        {
                            IndexInspect = true;
                        }
                        if (ContainsGalleryItem(StringTable[451]))
                        {
                            SitemapsHistoryMode = StringTable[274];

                            DateTime p_DateValue3 = ConvertToDateTime(StringTable[451]);
                            SitemapsHistoryAbsolute = p_DateValue3;
                        }
                        if (ContainsGalleryItem(StringTable[452]))
                        {
                            SitemapsHistoryMode = StringTable[83];
                            SitemapsHistoryRelative = GetDefaultString(StringTable[452])!;
                        }
                        if (ContainsGalleryItem(StringTable[453]))
                        {
                            InspectHistoryMode = StringTable[274];

                            DateTime p_DateValue4 = ConvertToDateTime(StringTable[453]);
                            InspectHistoryAbsolute = p_DateValue4;
                        }
                        if (ContainsGalleryItem(StringTable[454]))
                        {
                            InspectHistoryMode = StringTable[83];
                            InspectHistoryRelative = GetDefaultString(StringTable[454])!;
                        }
                    }
                }

                if (ContainsGalleryItem(StringTable[1538]))
                {
                    List<string> permissions = GetDefaultStringList(StringTable[1538]);
                    if (metricsList.Count == 1 && metricsList[0] == StringTable[274]) sharedPermissions.Add(StringTable[1539]);
                    foreach (string perm in permissions)
                    {
                        if (perm == StringTable[567]) sharedPermissions.Add(StringTable[1540]);
                        else sharedPermissions.Add(StringTable[1541] + perm);
                    }
                }

                List<string> dsList = GetDefaultStringList(StringTable[424]);
                foreach (string ds in dsList) sharedPermissions.Add(ds);

                DStartDelimiter = StringTable[1542];
                if (ContainsParameter(StringTable[475]))
                {
                    DEndDelimiter = StringTable[1542];
                }
                else
                {
                    DEndDelimiter = StringTable[270];
                }

                if (ContainsGalleryItem(StringTable[330]))
                {
                    DTimeFormat = GetDefaultString(StringTable[330])!;
                }
                else
                {
                    DTimeFormat = "yyyy-MM-dd";
                }

                if (ContainsParameter(StringTable[477]))
                {
                    DStartDelimiter = StringTable[270];
                }
                else
                {
                    DStartDelimiter = StringTable[1542];
                }

                if (ContainsGalleryItem(StringTable[476]))
                {
                    DTimeFormatBQ = GetDefaultString(StringTable[476])!;
                }
                else
                {
                    DTimeFormatBQ = "yyyy-MM-dd";
                }

                if (ContainsGalleryItem(StringTable[478]))
                {
                    TimeFormatMs = GetDefaultString(StringTable[478])!;
                }
                else
                {
                    TimeFormatMs = StringTable[479];
                }

                if (ContainsParameter(StringTable[480]))
                {
                    SStartDelimiter = StringTable[274];
                }
                else
                {
                    SStartDelimiter = StringTable[1543];
                }

                if (ContainsParameter(StringTable[481]))
                {
                    SEndDelimiter = StringTable[1544];
                }
                else
                {
                    SEndDelimiter = StringTable[1545];
                }

                if (ContainsParameter(StringTable[482]))
                {
                    EmailSubjectLine = StringTable[482];
                }
                else
                {
                    EmailSubjectLine = StringTable[1546];
                }
            }
            catch (Exception ex)
            {
                if (_autoTestResult is not null) _autoTestResult = "!Exception " + ex?.Message;
            }
        }

        // The value of the kept query's line "SET name=value", or null.
        private string GetDefaultString(string name)
        {
            List<string> values = GetDefaultStringList(name);
            return values.Count > 0 ? values[0] : null;
        }

        // The values of all the kept query's lines "SET name=value".
        private List<string> GetDefaultStringList(string name)
        {
            List<string> values = new List<string>();
            string head = StringTable[230] + name + StringTable[412];
            foreach (string line in connectionsParameters)
            {
                if (line != null && line.StartsWith(head, StringComparison.OrdinalIgnoreCase)) values.Add(line.Substring(head.Length));
            }
            return values;
        }

        private bool ContainsParameter(string name) => GetDefaultString(name) != null;
        private bool ContainsGalleryItem(string name) => ContainsParameter(name);

        // The kept query's date value "yyyy-MM-dd", or today.
        private DateTime ConvertToDateTime(string name)
        {
            if (DateTime.TryParseExact(GetDefaultString(name), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime date)) return date;
            return DateTime.Today;
        }

        public string AutoTestStatus
        {
            get
            {
                if (_autoTestResult == description) return StringTable[1181];
                else if (_autoTestResult == "...WAITING FOR MAIN WINDOW ACTION...") return StringTable[1182];
                else return StringTable[1183];
            }
        }
        private string StatusStyle => AutoTestStatus;

        private Task<string> AejG7z() => LoadAccounts();
        private async Task<string> LoadAccounts()
        {
            GSC_URLS.Clear();
            List<string> mylist = await AccountStore.GetAccounts();
            foreach (string d in mylist)
            {
                GSC_URLS.Add(d);
            }
            if (mylist.Count > 0)
            {
                if (mylist[0].StartsWith('*'))
                {
                    return mylist[0].Substring(1);
                }
                return mylist[0];
            }
            return null;
        }

        public string? SeletedUrl
        {
            get => _seletedURL;
            set
            {
                if (_seletedURL != value)
                {
                    _seletedURL = value;
                    OnPropertyChanged("SeletedUrl");
                }
            }
        }

        public string? WebmasterSiteNameOrUrlPrefix
        {
            get => GSC_URL;
            set
            {
                if (GSC_URL != value)
                {
                    GSC_URL = value;
                    OnPropertyChanged("WebmasterSiteNameOrUrlPrefix");
                }
            }
        }

        private async Task OnAccountValueChanged(string value)
        {
            WebmasterSiteNameOrUrlPrefix = value;
            await SelectAccount(value, AeqYBz.AeJzkX);
        }
        private async Task SelectAccount(string value, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return;

            try
            {
                if (!String.IsNullOrEmpty(value))
                {
                    _seletedURL = null;
                    if (value.StartsWith('*'))
                    {
                        GSC_URL = "* Default Account";
                        SelectedAccount = await AccountStore.GetDefaultAccount();
                    }
                    else
                    {
                        GSC_URL = value;
                        SelectedAccount = value;
                    }
                    if (!String.IsNullOrEmpty(SelectedAccount))
                    {
                        await LoadWebmasterProperties(cts);
                    }
                }
            }
            catch (Exception ex)
            {
                if (_autoTestResult is not null) _autoTestResult = "!Exception " + ex?.Message;
            }
        }

        public string? SelectedProperty
        {
            get => _selectedProperty;
            set
            {
                _selectedProperty = value;
                OnPropertyChanged("SelectedProperty");
            }
        }
        private string _selectedProperty;
        private string Ae1qqG { get => SelectedProperty; set => SelectedProperty = value; }
        public string SelectedSite { get => SelectedProperty; set => SelectedProperty = value; }

        public string? Embedded_Site_URL
        {
            get => _embedded_Site_URL;
            set
            {
                if (_embedded_Site_URL != value)
                {
                    _embedded_Site_URL = value;
                    OnPropertyChanged("Embedded_Site_URL");
                }
            }
        }
        private string _embedded_Site_URL;
        private string Aev1b9b { get => Embedded_Site_URL; set => Embedded_Site_URL = value; }
        public string SiteValue { get => Embedded_Site_URL; set => Embedded_Site_URL = value; }

        private Task Ae3xWx(CancellationTokenSource cts) => LoadWebmasterProperties(cts);
        private Task doDatabaseFilter(CancellationTokenSource cts) => LoadWebmasterProperties(cts);
        internal async Task LoadWebmasterProperties(CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return;

            WebmasterPropertiesValues.Clear();
            if (String.IsNullOrEmpty(SelectedAccount)) return;

            if (SelectedAccount.StartsWith('*')) SelectedAccount = SelectedAccount.Substring(1);

            List<string> results = await Connector.SearchConsoleApi.GetSites(SelectedAccount, false, cts);

            results.Sort();

            // Entries with the prefix come first, the rest keep their sorted order
            foreach (var item in results)
            {
                if (item.StartsWith(StringTable[1640])) WebmasterPropertiesValues.Add(item);
            }
            foreach (var item in results)
            {
                if (!item.StartsWith(StringTable[1640])) WebmasterPropertiesValues.Add(item);
            }
            SelectProperty(SelectedProperty);

        }

        internal void SelectProperty(string targetGSC_URL)
        {
            // If the previously selected property still exists, select it again
            // Otherwise, select the first property in the list (if not empty)
            bool found = false;
            foreach (var item in WebmasterPropertiesValues)
            {
                if (item == targetGSC_URL)
                {
                    SelectedProperty = targetGSC_URL;
                    found = true;
                }
            }

            if (!found && WebmasterPropertiesValues.Count > 0) SelectedProperty = WebmasterPropertiesValues[0];
        }

        public string TableName
        {
            get => _tableName;
            set
            {
                _tableName = value;
                OnPropertyChanged("TableName");
                if (value == StringTable[1509])
                {
                    OutputModeSettings = false;
                    ConflictResolutionSettings = false;
                    UrlDataSourcesSettings = false;
                }
                else if (value == StringTable[1514] || value == StringTable[1515] || value == StringTable[1516] || value == StringTable[1517] || value == StringTable[1512] || value == StringTable[1513] || value == StringTable[189])
                {
                    OutputModeSettings = true;
                    ConflictResolutionSettings = true;
                    UrlDataSourcesSettings = false;
                }
                else if (value == StringTable[1519] || value == StringTable[1520] || value == StringTable[1521])
                {
                    OutputModeSettings = true;
                    ConflictResolutionSettings = false;
                    UrlDataSourcesSettings = true;
                }
                else
                {
                    OutputModeSettings = true;
                    ConflictResolutionSettings = false;
                    UrlDataSourcesSettings = false;
                }
            }
        }
        private string Ae6gb { get => TableName; set => TableName = value; }
        public string MultiQueryType { get => TableName; set => TableName = value; }

        public bool OutputModeSettings
        {
            get => _outputModeSettings;
            set
            {
                if (_outputModeSettings != value)
                {
                    _outputModeSettings = value;
                    OnPropertyChanged("OutputModeSettings");
                }
            }
        }
        private bool _outputModeSettings;

        public bool ConflictResolutionSettings
        {
            get => _conflictResolutionSettings;
            set
            {
                if (_conflictResolutionSettings != value)
                {
                    _conflictResolutionSettings = value;
                    OnPropertyChanged("ConflictResolutionSettings");
                }
            }
        }
        private bool _conflictResolutionSettings;
        private bool ShowMultiQueryPeriod => ConflictResolutionSettings;

        public bool UrlDataSourcesSettings
        {
            get => _urlDataSourcesSettings;
            set
            {
                if (_urlDataSourcesSettings != value)
                {
                    _urlDataSourcesSettings = value;
                    OnPropertyChanged("UrlDataSourcesSettings");
                }
            }
        }
        private bool _urlDataSourcesSettings;
        private bool ShowMultiQueryCount => UrlDataSourcesSettings;

        public string? DampingFactor
        {
            get => _dampingFactor;
            set
            {
                if (_dampingFactor != value)
                {
                    _dampingFactor = value;
                    OnPropertyChanged("DampingFactor");
                }
            }
        }
        private string _dampingFactor;
        private string Ae3bw6y { get => DampingFactor; set => DampingFactor = value; }
        public string MultiQueryCount { get => DampingFactor; set => DampingFactor = value; }

        public string OutputModeResult
        {
            get => _OutputModeResult;
            set
            {
                _OutputModeResult = value;
                OnPropertyChanged("OutputModeResult");
            }
        }
        private string AeJ6qy { get => OutputModeResult; set => OutputModeResult = value; }
        public string MultiQueryPeriod { get => OutputModeResult; set => OutputModeResult = value; }

        public string? ConflictResolution
        {
            get => _ConflictResolution;
            set
            {
                _ConflictResolution = value;
                OnPropertyChanged("ConflictResolution");
            }
        }
        private string AexyW { get => ConflictResolution; set => ConflictResolution = value; }
        public string MultiQueryField { get => ConflictResolution; set => ConflictResolution = value; }

        private void OnDimensionSelect(SelectEventArgs<Item> args) => onSelectedMetric(args);
        private void onSelectedMetric(SelectEventArgs<Item> args)
        {
            if (args == null) return;
            MetricSelectedOption = args.ItemData;
        }

        public string[] MetricsArray { get; set; } = null!;

        private void OnMetricSelect(SelectEventArgs<Item> args) => TableListSelectedOnDrop(args);
        private void TableListSelectedOnDrop(SelectEventArgs<Item> args)
        {
            if (args == null) return;
            SourceSelectedOption = args.ItemData;
        }

        public string[] Resources { get; set; } = null!;

        private Task AeXW0k() => RebuildListBoxDataList();
        private Task RefreshResults() => RebuildListBoxDataList();
        private async Task RebuildListBoxDataList()
        {
            List<Item> MetricsArray = await GetMetricItems();
            List<Item> ResourcessArray = await GetSourceItems();
            ListBoxDataList.Clear();

            foreach (Item value in MetricsArray)
            {
                ListBoxDataList.Add(value);
            }

            foreach (Item value in ResourcessArray)
            {
                ListBoxDataList.Add(value);
            }
        }

        public bool AutomaticTablesCreation
        {
            get => _automaticTablesCreation;
            set
            {
                _automaticTablesCreation = value;
                OnPropertyChanged("AutomaticTablesCreation");
            }
        }
        private bool _automaticTablesCreation;
        private bool AekBq { get => AutomaticTablesCreation; set => AutomaticTablesCreation = value; }
        public bool IncludeFreshData { get => AutomaticTablesCreation; set => AutomaticTablesCreation = value; }

        public bool DeleteOldRows
        {
            get => _deleteOldRows;
            set
            {
                _deleteOldRows = value;
                OnPropertyChanged("DeleteOldRows");
            }
        }
        private bool _deleteOldRows;
        private bool AeJ6xq { get => DeleteOldRows; set => DeleteOldRows = value; }
        public bool AddIncompleteColumn { get => DeleteOldRows; set => DeleteOldRows = value; }

        public bool ChangeDateSelector
        {
            get => _changeDateSelector;
            set
            {
                _changeDateSelector = value;
                OnPropertyChanged("ChangeDateSelector");
                if (value)
                {
                    if (ToDateSelector && ChangeToDateSelector) ToDateSelector = false;
                }
            }
        }
        private bool _changeDateSelector;
        private bool Aejz4b { get => ChangeDateSelector; set => ChangeDateSelector = value; }
        public bool UseStartDate { get => ChangeDateSelector; set => ChangeDateSelector = value; }
    }

    /// <summary>
    /// The Google accounts kept by AeqJzB, under the names the window's readable layer calls them by.
    /// </summary>
    internal static class AccountStore
    {
        internal static Task<List<string>> GetAccounts() => AeqJzB.AeXGk();
        internal static Task<string> GetDefaultAccount() => AeqJzB.Ae6qBX();
    }
}
