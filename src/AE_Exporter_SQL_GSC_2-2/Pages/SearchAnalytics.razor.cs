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
                connectionsParameters = aeConnector_Connector.Items;
            }
        }

        private Task AeKwZ(List<string> data, CancellationTokenSource cts) => ApplyParameters(data, cts);
        internal async Task ApplyParameters(List<string> data, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return;

            if (data == null) connectionsParameters = new List<string>();
            else connectionsParameters = data;

            ScheduleCommand = GetDefaultString(AeStrings[1510]);
            try
            {
                SelectedAccount = GetDefaultString(AeStrings[413]);
                if (!String.IsNullOrEmpty(SelectedAccount))
                {
                    if (SelectedAccount.StartsWith('*'))
                    {
                        _seletedURL = null;
                        GSC_URL = "* Default Account";
                        SelectedAccount = await AccountStore.GetDefaultAccount();
                    }
                    else if (ContainsParameter(AeStrings[416]))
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

                string p_Property = GetDefaultString(AeStrings[418]);
                if (!String.IsNullOrEmpty(p_Property))
                {
                    if (ContainsGalleryItem(AeStrings[1511]))
                    {
                        Embedded_Site_URL = p_Property;
                    }
                    SelectedProperty = p_Property;
                }

                if (ContainsGalleryItem(AeStrings[455])) TableName = AeStrings[1512];
                else if (ContainsGalleryItem(AeStrings[457])) TableName = AeStrings[1513];
                else if (ContainsGalleryItem(AeStrings[458])) TableName = AeStrings[1514];
                else if (ContainsGalleryItem(AeStrings[459])) TableName = AeStrings[1515];
                else if (ContainsGalleryItem(AeStrings[460])) TableName = AeStrings[1516];
                else if (ContainsGalleryItem(AeStrings[461])) TableName = AeStrings[1517];
                else if (ContainsGalleryItem(AeStrings[462])) TableName = AeStrings[189];
                else if (ContainsGalleryItem(AeStrings[499])) TableName = AeStrings[537];
                else if (ContainsGalleryItem(AeStrings[464])) TableName = AeStrings[541];
                else if (ContainsGalleryItem(AeStrings[502])) TableName = AeStrings[1518];
                else if (ContainsGalleryItem(AeStrings[492]))
                {
                    DampingFactor = GetDefaultString(AeStrings[492]);
                    TableName = AeStrings[1519];
                }
                else if (ContainsGalleryItem(AeStrings[487]))
                {
                    DampingFactor = GetDefaultString(AeStrings[487]);
                    TableName = AeStrings[1520];
                }
                else if (ContainsGalleryItem(AeStrings[497]))
                {
                    DampingFactor = GetDefaultString(AeStrings[497]);
                    TableName = AeStrings[1521];
                }
                else
                {
                    TableName = AeStrings[1509];
                }

                if (ContainsParameter(AeStrings[456])) OutputModeResult = AeStrings[1522];

                if (ContainsGalleryItem(AeStrings[439])) ConflictResolution = AeStrings[1523];
                else if (ContainsGalleryItem(AeStrings[440])) ConflictResolution = AeStrings[1524];
                else if (ContainsGalleryItem(AeStrings[441])) ConflictResolution = AeStrings[1525];

                List<string> metricsList = GetDefaultStringList(AeStrings[419]);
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

                List<string> sourcesList = GetDefaultStringList(AeStrings[421]);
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

                string? p_DayOffset = GetDefaultString(AeStrings[466]);
                if (!String.IsNullOrEmpty(p_DayOffset)) DayOffsetValue = p_DayOffset;

                string? p_FriendlyCategory = GetDefaultString(AeStrings[486]);
                if (!String.IsNullOrEmpty(p_FriendlyCategory)) FriendlyCategory = p_FriendlyCategory;

                string? p_FromDate = GetDefaultString(AeStrings[490]);
                if (!String.IsNullOrEmpty(p_FromDate)) FromDate = p_FromDate;

                string? p_FromDateBQ = GetDefaultString(AeStrings[491]);
                if (!String.IsNullOrEmpty(p_FromDateBQ)) FromDateBQ = p_FromDateBQ;

                string? p_link = GetDefaultString(AeStrings[494]);
                if (!String.IsNullOrEmpty(p_link))
                {
                    if (ContainsGalleryItem(AeStrings[496]))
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

                string? p_notifyBy = GetDefaultString(AeStrings[465]);
                if (!String.IsNullOrEmpty(p_notifyBy))
                {
                    if (ContainsGalleryItem(AeStrings[1526]))
                    {
                        NotifyBy = p_notifyBy;
                    }
                    else
                    {
                        NotificationTopics = p_notifyBy;
                    }
                }

                string? p_NotificationContent = GetDefaultString(AeStrings[463]);
                if (!String.IsNullOrEmpty(p_NotificationContent))
                {
                    if (ContainsGalleryItem(AeStrings[1527]))
                    {
                        NotificationContent = p_NotificationContent;
                    }
                    else
                    {
                        NotificationLine = p_NotificationContent;
                    }
                }

                NotifyBySelection = GetDefaultString(AeStrings[501]);
                string? p_NotifyBySelectionCsv = GetDefaultString(AeStrings[501]);
                if (!String.IsNullOrEmpty(p_NotifyBySelectionCsv))
                {
                    if (ContainsGalleryItem(AeStrings[1528]))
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

                RowID = GetDefaultString(AeStrings[483]);

                EmailFrom = GetDefaultString(AeStrings[509]);

                if (ContainsGalleryItem(AeStrings[484]))
                {
                    NewRow = true;
                }

                if (ContainsGalleryItem(AeStrings[485]))
                {
                    NewTable = true;
                }

                string? p_SQLInsert = GetDefaultString(AeStrings[511]);
                if (!String.IsNullOrEmpty(p_SQLInsert))
                {
                    QueryFormat = AeStrings[1529];
                    ManualQuery = p_SQLInsert;
                }

                string? p_SQLInsertPSDash = GetDefaultString(AeStrings[512]);
                if (!String.IsNullOrEmpty(p_SQLInsertPSDash))
                {
                    QueryFormat = AeStrings[1529];
                    Query = p_SQLInsertPSDash;
                }

                string? p_SQLQuery = GetDefaultString(AeStrings[513]);
                if (!String.IsNullOrEmpty(p_SQLQuery))
                {
                    QueryFormat = AeStrings[1529];
                    GetQuery = p_SQLQuery;
                }

                string? p_SQLQueryPSDash = GetDefaultString(AeStrings[514]);
                if (!String.IsNullOrEmpty(p_SQLQueryPSDash))
                {
                    QueryFormat = AeStrings[1529];
                    GetMetrics = p_SQLQueryPSDash;
                }

                string? p_sqlQueryGoogleBQ = GetDefaultString(AeStrings[515]);
                if (!String.IsNullOrEmpty(p_sqlQueryGoogleBQ))
                {
                    QueryFormat = AeStrings[1529];
                    if (ContainsGalleryItem(AeStrings[516]))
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

                string? p_SQL = GetDefaultString(AeStrings[517]);
                if (!String.IsNullOrEmpty(p_SQL))
                {
                    QueryFormat = AeStrings[1529];
                    if (ContainsGalleryItem(AeStrings[1530]))
                    {
                        PreSQLManualCode = p_SQL;
                    }
                    else
                    {
                        PreSQL = p_SQL;
                    }
                }

                string? p_PreSql_Native = GetDefaultString(AeStrings[473]);
                if (!String.IsNullOrEmpty(p_PreSql_Native))
                {
                    QueryFormat = AeStrings[1529];
                    if (ContainsGalleryItem(AeStrings[1531]))
                    {
                        PreSQLFile = p_PreSql_Native;
                    }
                    else
                    {
                        PreSQLDatabase = p_PreSql_Native;
                    }
                }

                PreSQLType = GetDefaultString(AeStrings[518]);
                string? p_PreSQLType = GetDefaultString(AeStrings[518]);
                if (!String.IsNullOrEmpty(p_PreSQLType))
                {
                    QueryFormat = AeStrings[1529];
                    if (ContainsGalleryItem(AeStrings[1532]))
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

                bool p_AutomaticTablesCreation = ContainsParameter(AeStrings[422]);
                AutomaticTablesCreation = p_AutomaticTablesCreation;

                bool p_DeleteOldRows = ContainsParameter(AeStrings[423]);
                DeleteOldRows = p_DeleteOldRows;

                string? p_LimitConnectionChar = GetDefaultString(AeStrings[474]);
                if (!String.IsNullOrEmpty(p_LimitConnectionChar)) LimitConnectionChar = p_LimitConnectionChar;

                string? p_DateOffset = GetDefaultString(AeStrings[425]);
                if (!String.IsNullOrEmpty(p_DateOffset))
                {
                    DateOffsetBehavior = 0;
                    DaysValue = p_DateOffset;

                }
                else
                {
                    DateOffsetBehavior = 1;

                    if (!String.IsNullOrEmpty(GetDefaultString(AeStrings[99])))
                    {
                        ChangeDateSelector = true;
                        ChangeType = AeStrings[99];

                        DateTime p_p_DateValue1 = ConvertToDateTime(AeStrings[99]);
                        FromDateValue = p_p_DateValue1;
                    }

                    if (!String.IsNullOrEmpty(GetDefaultString(AeStrings[100])))
                    {
                        ChangeDateSelector = true;
                        ChangeType = AeStrings[100];
                        string p_DateMath = GetDefaultString(AeStrings[100])!;
                        if (DateMathList.Contains(p_DateMath)) fromDateMath = p_DateMath;
                        else if (DateMathList.Contains(p_DateMath + AeStrings[1533])) fromDateMath = p_DateMath + AeStrings[1533];
                    }

                    string? p_fromDateMathFilter = GetDefaultString(AeStrings[101]);
                    if (String.IsNullOrEmpty(p_fromDateMathFilter)) p_fromDateMathFilter = GetDefaultString(AeStrings[102]);
                    if (!String.IsNullOrEmpty(p_fromDateMathFilter))
                    {
                        ChangeDateSelector = true;
                        ChangeType = AeStrings[101];
                        fromDateMathFilter = p_fromDateMathFilter;
                    }

                    string? p_ToDateSelector = GetDefaultString(AeStrings[125]);
                    if (!String.IsNullOrEmpty(p_ToDateSelector))
                    {
                        ToDateSelector = true;
                        ToDateStaticDynamic = GetDefaultString(AeStrings[124])!;
                        ToDateValue = p_ToDateSelector;
                    }

                    if (!String.IsNullOrEmpty(GetDefaultString(AeStrings[117])))
                    {
                        ChangeToDateSelector = true;
                        ToDateSelectorType = AeStrings[117];

                        DateTime p_DateValue2 = ConvertToDateTime(AeStrings[117]);
                        ToDateValueDate = p_DateValue2;
                    }

                    if (!String.IsNullOrEmpty(GetDefaultString(AeStrings[118])))
                    {
                        ChangeToDateSelector = true;
                        ToDateSelectorType = AeStrings[118];
                        string p_DateMath = GetDefaultString(AeStrings[118])!;
                        if (ToDateMathList.Contains(p_DateMath)) ToDateMath = p_DateMath;
                        else if (ToDateMathList.Contains(p_DateMath + AeStrings[1533])) ToDateMath = p_DateMath + AeStrings[1533];

                    }

                    string? p_ToDateMathFilter = GetDefaultString(AeStrings[119]);
                    if (String.IsNullOrEmpty(p_ToDateMathFilter)) p_ToDateMathFilter = GetDefaultString(AeStrings[120]);
                    if (!String.IsNullOrEmpty(p_ToDateMathFilter))
                    {
                        ChangeToDateSelector = true;
                        ToDateSelectorType = AeStrings[119];
                        ToDateMathFilter = p_ToDateMathFilter;
                    }
                }

                if (TableName == AeStrings[1509])
                {
                    if (ContainsGalleryItem(AeStrings[442]))
                    {
                        DataSource = AeStrings[1534];
                        if (ContainsGalleryItem(AeStrings[446]))
                        {
                            SitemapsOnly = true;
                        }
                        if (ContainsGalleryItem(AeStrings[447]))
                        {
                            IndexInspect = true;
                        }
                    }
                    else if (ContainsGalleryItem(AeStrings[444]))
                    {
                        DataSource = AeStrings[1535];
                        if (ContainsGalleryItem(AeStrings[446]))
                        {
                            SitemapsOnly = true;
                        }
                        if (ContainsGalleryItem(AeStrings[447]))
                        {
                            IndexInspect = true;
                        }
                    }
                    else if (ContainsGalleryItem(AeStrings[443]))
                    {
                        DataSource = AeStrings[1536];
                        if (ContainsGalleryItem(AeStrings[446]))
                        {
                            SitemapsOnly = true;
                        }
                        if (ContainsGalleryItem(AeStrings[447]))
                        {
                            IndexInspect = true;
                        }
                    }
                    else if (ContainsGalleryItem(AeStrings[445]))
                    {
                        DataSource = AeStrings[1537];
                        if (ContainsGalleryItem(AeStrings[446]))
                        {
                            SitemapsOnly = true;
                        }
                        if (ContainsGalleryItem(AeStrings[447]))
                        {
                            IndexInspect = true;
                        }
                        if (ContainsGalleryItem(AeStrings[451]))
                        {
                            SitemapsHistoryMode = AeStrings[274];

                            DateTime p_DateValue3 = ConvertToDateTime(AeStrings[451]);
                            SitemapsHistoryAbsolute = p_DateValue3;
                        }
                        if (ContainsGalleryItem(AeStrings[452]))
                        {
                            SitemapsHistoryMode = AeStrings[83];
                            SitemapsHistoryRelative = GetDefaultString(AeStrings[452])!;
                        }
                        if (ContainsGalleryItem(AeStrings[453]))
                        {
                            InspectHistoryMode = AeStrings[274];

                            DateTime p_DateValue4 = ConvertToDateTime(AeStrings[453]);
                            InspectHistoryAbsolute = p_DateValue4;
                        }
                        if (ContainsGalleryItem(AeStrings[454]))
                        {
                            InspectHistoryMode = AeStrings[83];
                            InspectHistoryRelative = GetDefaultString(AeStrings[454])!;
                        }
                    }
                }

                if (ContainsGalleryItem(AeStrings[1538]))
                {
                    List<string> permissions = GetDefaultStringList(AeStrings[1538]);
                    if (metricsList.Count == 1 && metricsList[0] == AeStrings[274]) sharedPermissions.Add(AeStrings[1539]);
                    foreach (string perm in permissions)
                    {
                        if (perm == AeStrings[567]) sharedPermissions.Add(AeStrings[1540]);
                        else sharedPermissions.Add(AeStrings[1541] + perm);
                    }
                }

                List<string> dsList = GetDefaultStringList(AeStrings[424]);
                foreach (string ds in dsList) sharedPermissions.Add(ds);

                DStartDelimiter = AeStrings[1542];
                if (ContainsParameter(AeStrings[475]))
                {
                    DEndDelimiter = AeStrings[1542];
                }
                else
                {
                    DEndDelimiter = AeStrings[270];
                }

                if (ContainsGalleryItem(AeStrings[330]))
                {
                    DTimeFormat = GetDefaultString(AeStrings[330])!;
                }
                else
                {
                    DTimeFormat = "yyyy-MM-dd";
                }

                if (ContainsParameter(AeStrings[477]))
                {
                    DStartDelimiter = AeStrings[270];
                }
                else
                {
                    DStartDelimiter = AeStrings[1542];
                }

                if (ContainsGalleryItem(AeStrings[476]))
                {
                    DTimeFormatBQ = GetDefaultString(AeStrings[476])!;
                }
                else
                {
                    DTimeFormatBQ = "yyyy-MM-dd";
                }

                if (ContainsGalleryItem(AeStrings[478]))
                {
                    TimeFormatMs = GetDefaultString(AeStrings[478])!;
                }
                else
                {
                    TimeFormatMs = AeStrings[479];
                }

                if (ContainsParameter(AeStrings[480]))
                {
                    SStartDelimiter = AeStrings[274];
                }
                else
                {
                    SStartDelimiter = AeStrings[1543];
                }

                if (ContainsParameter(AeStrings[481]))
                {
                    SEndDelimiter = AeStrings[1544];
                }
                else
                {
                    SEndDelimiter = AeStrings[1545];
                }

                if (ContainsParameter(AeStrings[482]))
                {
                    EmailSubjectLine = AeStrings[482];
                }
                else
                {
                    EmailSubjectLine = AeStrings[1546];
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
            string head = AeStrings[230] + name + AeStrings[412];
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
                if (_autoTestResult == description) return AeStrings[1181];
                else if (_autoTestResult == "...WAITING FOR MAIN WINDOW ACTION...") return AeStrings[1182];
                else return AeStrings[1183];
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
            await SelectAccount(value, AeqYBz.CancellationSource);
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

            List<string> results = await Connector.Instance.GetSitesAsync(SelectedAccount, false, cts);

            results.Sort();

            // Entries with the prefix come first, the rest keep their sorted order
            foreach (var item in results)
            {
                if (item.StartsWith(AeStrings[1640])) WebmasterPropertiesValues.Add(item);
            }
            foreach (var item in results)
            {
                if (!item.StartsWith(AeStrings[1640])) WebmasterPropertiesValues.Add(item);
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
                if (value == AeStrings[1509])
                {
                    OutputModeSettings = false;
                    ConflictResolutionSettings = false;
                    UrlDataSourcesSettings = false;
                }
                else if (value == AeStrings[1514] || value == AeStrings[1515] || value == AeStrings[1516] || value == AeStrings[1517] || value == AeStrings[1512] || value == AeStrings[1513] || value == AeStrings[189])
                {
                    OutputModeSettings = true;
                    ConflictResolutionSettings = true;
                    UrlDataSourcesSettings = false;
                }
                else if (value == AeStrings[1519] || value == AeStrings[1520] || value == AeStrings[1521])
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
        internal static Task<List<string>> GetAccounts() => GoogleAccounts.GetAccounts();
        internal static Task<string> GetDefaultAccount() => GoogleAccounts.GetDefaultAccount();
    }
}
