using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

using System.Threading;


using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;
using PririTia;

namespace PririTia.alleLix
{
    public partial class SearchAnalytics
    {

        #region .......................................................... QUERY INPUT ELEMENTS   ..........................................................
        string[] Aeqjjw = new string[] { aeCore.AeStrings[519], aeCore.AeStrings[274], aeCore.AeStrings[465], aeCore.AeStrings[494], aeCore.AeStrings[490], aeCore.AeStrings[466], aeCore.AeStrings[501] };
        string[] AeqbGW = new string[] { aeCore.AeStrings[560], aeCore.AeStrings[565], aeCore.AeStrings[566], aeCore.AeStrings[567] };

        public string AeY3vW { get; set; } = description;
        public string StatusText => AeY3vW;
        private string _autoTestResult { get => AeY3vW; set => AeY3vW = value; }
        private string statusMessage { get => AeY3vW; set => AeY3vW = value; }
        private bool AeQ3bjX = true; 
        private string Ae7jz9kB = null;
        private List<string> Ae5qXj1g = new List<string>();

        private static string description = "Get data for selected report";
        #region ...... Site and period (site dropdown, start/end date controls, group-by, periods list)
        private string AeGwJ { get; set; } =	null;
        private string Notes { get => AeGwJ; set => AeGwJ = value; }
        private string ScheduleCommand { get => AeGwJ; set => AeGwJ = value; }
        private string Ae2qKy5j =	null;
        public string SelectedAccount { get => Ae2qKy5j; set => Ae2qKy5j = value; }
        private string selectedFilterName { get => Ae2qKy5j; set => Ae2qKy5j = value; }
        private string Ae1kZV = null;
        private string _seletedURL { get => Ae1kZV; set => Ae1kZV = value; }
        private string soGroupBy { get => Ae1kZV; set => Ae1kZV = value; }
        private string AeG3qY = null;
        private string GSC_URL { get => AeG3qY; set => AeG3qY = value; }
        private string selectedFilterResult { get => AeG3qY; set => AeG3qY = value; }
        public string AccountValue => AeG3qY;
        public ObservableCollection<string> AeWKv { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> Accounts => AeWKv;
        public ObservableCollection<string> GSC_URLS => AeWKv;
        private string AeXkY =	null;
        private string AewXy =	null;
        public ObservableCollection<string> AeXJ6y { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> Sites => AeXJ6y;
        public ObservableCollection<string> WebmasterPropertiesValues => AeXJ6y;
        private string Ae8wj =	null;
        private string Ae8k5gv =	null;
        public ObservableCollection<Item> Aej6w6v { get; set; } = new ObservableCollection<Item>(new List<Item>() { new Item(aeCore.AeStrings[1509], aeCore.AeStrings[1509]), new Item(aeCore.AeStrings[1514], aeCore.AeStrings[1641]), new Item(aeCore.AeStrings[1515], aeCore.AeStrings[1642]), new Item(aeCore.AeStrings[1516], aeCore.AeStrings[1643]), new Item(aeCore.AeStrings[1517], aeCore.AeStrings[1644]), new Item(aeCore.AeStrings[1512], aeCore.AeStrings[1645]), new Item(aeCore.AeStrings[1513], aeCore.AeStrings[1646]), new Item(aeCore.AeStrings[189], aeCore.AeStrings[189]), new Item(aeCore.AeStrings[537], aeCore.AeStrings[537]), new Item(aeCore.AeStrings[541], aeCore.AeStrings[541]), new Item(aeCore.AeStrings[1518], aeCore.AeStrings[544]), new Item(aeCore.AeStrings[1519], aeCore.AeStrings[1647]), new Item(aeCore.AeStrings[1520], aeCore.AeStrings[1648]), new Item(aeCore.AeStrings[1521], aeCore.AeStrings[1649]) });
        public ObservableCollection<Item> MultiQueryTypes => Aej6w6v;
        private string Aeb5z =	aeCore.AeStrings[1509];
        private string _tableName { get => Aeb5z; set => Aeb5z = value; }
        private bool AeKv7j =	false;
        private bool AeJb9z = false;
        private bool Aexz6y =	false;
        #endregion
        #region ...... Agregate data by (1st level, 2nd level...)
        private string AeV7bV =	aeCore.AeStrings[1454];
        public ObservableCollection<string> AeVXj { get; set; } = new ObservableCollection<string>(new List<string>() { aeCore.AeStrings[1650],aeCore.AeStrings[1522]});
        public ObservableCollection<string> MultiQueryPeriods => AeVXj;
        private string AeqYj =	aeCore.AeStrings[1650];
        private string _OutputModeResult { get => AeqYj; set => AeqYj = value; }
        public ObservableCollection<Item> Ae8w8qK { get; set; } = new ObservableCollection<Item>(new List<Item>() { new Item(aeCore.AeStrings[1523], aeCore.AeStrings[1651]), new Item(aeCore.AeStrings[1524], aeCore.AeStrings[1652]), new Item(aeCore.AeStrings[1525], aeCore.AeStrings[1653]) });
        public ObservableCollection<Item> MultiQueryFields => Ae8w8qK;
        private string AexzQ =	aeCore.AeStrings[1523];
        private string _ConflictResolution { get => AexzQ; set => AexzQ = value; }
        #endregion
        #region ...... Filter 1st layer query elements
        public ObservableCollection<Item> AeQQX { get; set; } = new ObservableCollection<Item>(new List<Item>() 
            { new Item(aeCore.AeStrings[274], aeCore.AeStrings[529]),   new Item(aeCore.AeStrings[519], aeCore.AeStrings[1654]),     new Item(aeCore.AeStrings[465], aeCore.AeStrings[537]), 
              new Item(aeCore.AeStrings[494], aeCore.AeStrings[547]),   new Item(aeCore.AeStrings[490], aeCore.AeStrings[549]),     new Item(aeCore.AeStrings[466], aeCore.AeStrings[550]), 
              new Item(aeCore.AeStrings[501], aeCore.AeStrings[544]) });
        public ObservableCollection<Item> AvailableDimensions => AeQQX;
        public ObservableCollection<Item> ListBoxData => AeQQX;
        public ObservableCollection<Item> AeqWj { get; set; } = new ObservableCollection<Item>(new List<Item>() 
            { new Item(aeCore.AeStrings[560], aeCore.AeStrings[583]),   new Item(aeCore.AeStrings[565], aeCore.AeStrings[584]), 
              new Item(aeCore.AeStrings[566], aeCore.AeStrings[585]),   new Item(aeCore.AeStrings[567], aeCore.AeStrings[586])});
        public ObservableCollection<Item> AvailableMetrics => AeqWj;
        public ObservableCollection<Item> ListBoxDataSources => AeqWj;
        public ObservableCollection<Item> AejqB { get; set; } = new ObservableCollection<Item>();
        public ObservableCollection<Item> Dimensions => AejqB;
        public ObservableCollection<Item> MetricsListBoxValue => AejqB;
        public ObservableCollection<Item> resultsFilters => AejqB;
        public ObservableCollection<Item> AeXjW { get; set; } = new ObservableCollection<Item>();
        public ObservableCollection<Item> Metrics => AeXjW;
        public ObservableCollection<Item> MetricsSourcesValue => AeXjW;
        public ObservableCollection<Item> resultsSaved => AeXjW;
        private SfListBox<string[], Item> Ae9qYQ, Ae7j6vv;
        private SfListBox<string[], Item> DimensionListBox { get => Ae9qYQ; set => Ae9qYQ = value; }
        private SfListBox<string[], Item> MetricListBox { get => Ae7j6vv; set => Ae7j6vv = value; }
        private SfListBox<string[], Item> resultsSelectable => Ae9qYQ;
        private SfListBox<string[], Item> resultsSelectableSaved => Ae7j6vv;
        private string[] SelectedDimensions, SelectedMetrics;
        private string[] unselectedFilters => SelectedDimensions;
        private string[] unselectedSaved => SelectedMetrics;
        private SfDropDownList<string, Item> AeYG, Ae0qkW;
        private SfDropDownList<string, Item> DimensionDropDown { get => AeYG; set => AeYG = value; }
        private SfDropDownList<string, Item> MetricDropDown { get => Ae0qkW; set => Ae0qkW = value; }
        private Item Ae5k, Ae9q5q;
        private Item MetricSelectedOption { get => Ae5k; set => Ae5k = value; }
        private Item SourceSelectedOption { get => Ae9q5q; set => Ae9q5q = value; }
        private int AeK5xY { get; set; } = 0;
        private int SelectedDateTab { get => AeK5xY; set => AeK5xY = value; }
        private int DateOffsetBehavior { get => AeK5xY; set => AeK5xY = value; }
        #endregion
        #endregion

        #region .......................................................... RESPONSE SETTINGS      ..........................................................

        private string AeVqZ { get; } = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        private string DateFormat => AeVqZ;
        private bool Ae4xGY = false;
        private bool AeqgW = false;
        private bool AeQ6b8w = false;
        private bool Ae9q6zj = false; 
        private bool Ae3jJx = false;
        public ObservableCollection<string> AexqV { get; set; } = new ObservableCollection<string>(new List<string>() { aeCore.AeStrings[103], aeCore.AeStrings[104], aeCore.AeStrings[430], aeCore.AeStrings[431], aeCore.AeStrings[432], aeCore.AeStrings[434], aeCore.AeStrings[433], aeCore.AeStrings[435], aeCore.AeStrings[436], aeCore.AeStrings[437], aeCore.AeStrings[438] });
        public ObservableCollection<string> DatePresets => AexqV;
        private string AeY9w =	aeCore.AeStrings[435];
        private string Ae0qQJ { get => AeY9w; set => AeY9w = value; }
        private string DatePreset { get => AeY9w; set => AeY9w = value; }
        private string DaysValue { get => AeY9w; set => AeY9w = value; }
        private string AeBjX =	aeCore.AeStrings[100];
        private string AeyKk { get => AeBjX; set => AeBjX = value; }
        private string StartDateMode { get => AeBjX; set => AeBjX = value; }
        private string ChangeType { get => AeBjX; set => AeBjX = value; }
        private DateTime AeQYK =	DateTime.Today;
        private DateTime Aej6jz { get => AeQYK; set => AeQYK = value; }
        private DateTime StartDate { get => AeQYK; set => AeQYK = value; }
        private DateTime FromDateValue { get => AeQYK; set => AeQYK = value; }
        #endregion
        
        #region .......................................................... RECEIVING RESULT SETTINGS ..........................................................

        public ObservableCollection<string> Ae1j6bG { get; set; } = new ObservableCollection<string>(new List<string>() { aeCore.AeStrings[1657], aeCore.AeStrings[1658], aeCore.AeStrings[1156], aeCore.AeStrings[105], aeCore.AeStrings[106], aeCore.AeStrings[107], aeCore.AeStrings[108], aeCore.AeStrings[109], aeCore.AeStrings[110], aeCore.AeStrings[111], aeCore.AeStrings[112], aeCore.AeStrings[113], aeCore.AeStrings[114] });
        public ObservableCollection<string> StartPeriods => Ae1j6bG;
        public ObservableCollection<string> DateMathList => Ae1j6bG;
        private string AeV1v =	aeCore.AeStrings[107];
        private string Ae1w7b { get => AeV1v; set => AeV1v = value; }
        private string StartPeriod { get => AeV1v; set => AeV1v = value; }
        private string fromDateMath { get => AeV1v; set => AeV1v = value; }
        private string Aejzq =	null;
        private string AejV2q { get => Aejzq; set => Aejzq = value; }
        private string StartValue { get => Aejzq; set => Aejzq = value; }
        private string fromDateMathFilter { get => Aejzq; set => Aejzq = value; }
        private bool Ae1qj2w = false;
        private bool UseDuration { get => Ae1qj2w; set => Ae1qj2w = value; }
        private bool ToDateSelector { get => Ae1qj2w; set => Ae1qj2w = value; }
        private string AeQ3b2z = null;
        private string DurationCount { get => AeQ3b2z; set => AeQ3b2z = value; }
        private string ToDateStaticDynamic { get => AeQ3b2z; set => AeQ3b2z = value; }
        private string AeQJV =	aeCore.AeStrings[1474];
        public ObservableCollection<string> Ae8j5x9k { get; set; } = new ObservableCollection<string>(new List<string>() { aeCore.AeStrings[126], aeCore.AeStrings[127], aeCore.AeStrings[128] });
        public ObservableCollection<string> DurationUnits => Ae8j5x9k;
        private string Aek8z =	aeCore.AeStrings[126];
        private string AeBb { get => Aek8z; set => Aek8z = value; }
        private string DurationUnit { get => Aek8z; set => Aek8z = value; }
        private string ToDateValue { get => Aek8z; set => Aek8z = value; }
        private bool Ae1j3bb = false;
        private bool UseEndDate { get => Ae1j3bb; set => Ae1j3bb = value; }
        private bool ChangeToDateSelector { get => Ae1j3bb; set => Ae1j3bb = value; }
        private string Aey1yJ =	aeCore.AeStrings[118];
        private string Ae1wg9x { get => Aey1yJ; set => Aey1yJ = value; }
        private string EndDateMode { get => Aey1yJ; set => Aey1yJ = value; }
        private string ToDateSelectorType { get => Aey1yJ; set => Aey1yJ = value; }
        private DateTime AeJJK =	DateTime.Today;
        private DateTime Ae4jWG { get => AeJJK; set => AeJJK = value; }
        private DateTime EndDate { get => AeJJK; set => AeJJK = value; }
        private DateTime ToDateValueDate { get => AeJJK; set => AeJJK = value; }
        #endregion
        
        #region .......................................................... RESULTS SCOPE SETTINGS             ............................................
        public ObservableCollection<string> AexbK { get; set; } = new ObservableCollection<string>(new List<string>() { aeCore.AeStrings[1657],aeCore.AeStrings[1658],aeCore.AeStrings[1156], aeCore.AeStrings[105], aeCore.AeStrings[106], aeCore.AeStrings[107], aeCore.AeStrings[108], aeCore.AeStrings[109], aeCore.AeStrings[110], aeCore.AeStrings[111], aeCore.AeStrings[112], aeCore.AeStrings[113], aeCore.AeStrings[114] });
        public ObservableCollection<string> EndPeriods => AexbK;
        public ObservableCollection<string> ToDateMathList => AexbK;
        private string AeQ5zK =	aeCore.AeStrings[1657];
        private string Aeq5xq { get => AeQ5zK; set => AeQ5zK = value; }
        private string EndPeriod { get => AeQ5zK; set => AeQ5zK = value; }
        private string ToDateMath { get => AeQ5zK; set => AeQ5zK = value; }
        private string AeJ8vy =	null;
        private string Ae8xK0q { get => AeJ8vy; set => AeJ8vy = value; }
        private string EndValue { get => AeJ8vy; set => AeJ8vy = value; }
        private string ToDateMathFilter { get => AeJ8vy; set => AeJ8vy = value; }
        public string Ae1b1yX { get; set; } = aeCore.AeStrings[1523];
        public string DateComparison { get => Ae1b1yX; set => Ae1b1yX = value; }
        public string DataSource { get => Ae1b1yX; set => Ae1b1yX = value; }
        private bool Ae8q6j0x =	false;
        private bool AeQV8x { get => Ae8q6j0x; set => Ae8q6j0x = value; }
        private bool DateCompareDifference { get => Ae8q6j0x; set => Ae8q6j0x = value; }
        private bool SitemapsOnly { get => Ae8q6j0x; set => Ae8q6j0x = value; }
        private bool Aex7g =	false;
        private bool Ae6bV { get => Aex7g; set => Aex7g = value; }
        private bool DateComparePercentChange { get => Aex7g; set => Aex7g = value; }
        private bool IndexInspect { get => Aex7g; set => Aex7g = value; }
        private string AeJv3b = aeCore.AeStrings[274];
        private string AeX9x2w { get => AeJv3b; set => AeJv3b = value; }
        private string CompareStartMode { get => AeJv3b; set => AeJv3b = value; }
        private string SitemapsHistoryMode { get => AeJv3b; set => AeJv3b = value; }
        private string Ae0xVz = aeCore.AeStrings[274];
        private string Ae5k4xx { get => Ae0xVz; set => Ae0xVz = value; }
        private string CompareEndMode { get => Ae0xVz; set => Ae0xVz = value; }
        private string InspectHistoryMode { get => Ae0xVz; set => Ae0xVz = value; }
        private DateTime AeJk =	DateTime.Today;
        private DateTime Ae3v2j { get => AeJk; set => AeJk = value; }
        private DateTime CompareStartDate { get => AeJk; set => AeJk = value; }
        private DateTime SitemapsHistoryAbsolute { get => AeJk; set => AeJk = value; }
        private string AekV =	null;
        private string AeYv { get => AekV; set => AekV = value; }
        private string CompareStartValue { get => AekV; set => AekV = value; }
        private string SitemapsHistoryRelative { get => AekV; set => AekV = value; }
        private DateTime Ae2b7j =	DateTime.Today;
        private DateTime AeGG { get => Ae2b7j; set => Ae2b7j = value; }
        private DateTime CompareEndDate { get => Ae2b7j; set => Ae2b7j = value; }
        private DateTime InspectHistoryAbsolute { get => Ae2b7j; set => Ae2b7j = value; }
        private string Aew3x =	null;
        private string Aeq6jQ { get => Aew3x; set => Aew3x = value; }
        private string CompareEndValue { get => Aew3x; set => Aew3x = value; }
        private string InspectHistoryRelative { get => Aew3x; set => Aew3x = value; }
        #endregion
        
        #region ..........................................................   RESULTS FILTERING        ..........................................
        public ObservableCollection<string> AeV2yv { get; set; } = new ObservableCollection<string>(new List<string>() { AeQVBb, aeCore.AeStrings[1659], aeCore.AeStrings[1660], aeCore.AeStrings[1661], aeCore.AeStrings[1662], aeCore.AeStrings[1663], aeCore.AeStrings[1664] });
        public ObservableCollection<string> QueryFilterOptions => AeV2yv;
        private string Aevy = AeQVBb;
        private string AeW2g { get => Aevy; set => Aevy = value; }
        private string QueryFilter { get => Aevy; set => Aevy = value; }
        private string DayOffsetValue { get => Aevy; set => Aevy = value; }
        private string Aexzk =	null;
        private string AexGZ { get => Aexzk; set => Aexzk = value; }
        private string QueryFilterValue { get => Aexzk; set => Aexzk = value; }
        private string FriendlyCategory { get => Aexzk; set => Aexzk = value; }
        public ObservableCollection<string> AebXV { get; set; } = new ObservableCollection<string>(new List<string>() { AeQVBb, aeCore.AeStrings[1659], aeCore.AeStrings[1660], aeCore.AeStrings[1661], aeCore.AeStrings[1662], aeCore.AeStrings[1663], aeCore.AeStrings[1664] });
        public ObservableCollection<string> PageFilterOptions => AebXV;
        private string Aew6z = AeQVBb;
        private string AeQqK { get => Aew6z; set => Aew6z = value; }
        private string PageFilter { get => Aew6z; set => Aew6z = value; }
        private string FromDate { get => Aew6z; set => Aew6z = value; }
        private string Aex4vj =	null;
        private string Ae9k1xG { get => Aex4vj; set => Aex4vj = value; }
        private string PageFilterValue { get => Aex4vj; set => Aex4vj = value; }
        private string FromDateBQ { get => Aex4vj; set => Aex4vj = value; }

        public ObservableCollection<Item> AeJq8z { get; set; } = new ObservableCollection<Item>();
        public ObservableCollection<Item> CountryFilterOptions => AeJq8z;
        public ObservableCollection<Item> LinkList => AeJq8z;
        private static string AeQVBb = "no filter";
        private static string Ae0q2xJZ = "value:";
        private string MakeTableName => Ae0q2xJZ;
        private string Aejj =	null;
        private string AeKy { get => Aejj; set => Aejj = value; }
        private string CountryFilter { get => Aejj; set => Aejj = value; }
        private string Link { get => Aejj; set => Aejj = value; }
        private string Ae6j0j3v =	null;
        private string Aej7gv { get => Ae6j0j3v; set => Ae6j0j3v = value; }
        private string CountryFilterValue { get => Ae6j0j3v; set => Ae6j0j3v = value; }
        private string ManualLink { get => Ae6j0j3v; set => Ae6j0j3v = value; }
        public ObservableCollection<string> Aek0b7x { get; set; } = new ObservableCollection<string>(new List<string>() { AeQVBb, Ae0q2xJZ, aeCore.AeStrings[505], aeCore.AeStrings[506], aeCore.AeStrings[507] });
        public ObservableCollection<string> DeviceFilterOptions => Aek0b7x;
        private string Ae3jx = AeQVBb;
        private string Ae4kW { get => Ae3jx; set => Ae3jx = value; }
        private string DeviceFilter { get => Ae3jx; set => Ae3jx = value; }
        private string NotificationTopics { get => Ae3jx; set => Ae3jx = value; }
        private string Aejjb =	null;
        private string Aejgb { get => Aejjb; set => Aejjb = value; }
        private string DeviceFilterValue { get => Aejjb; set => Aejjb = value; }
        private string NotifyBy { get => Aejjb; set => Aejjb = value; }


        public ObservableCollection<string> Aeb1xb { get; set; } = new ObservableCollection<string>(new List<string>() { Ae0q2xJZ, aeCore.AeStrings[472], aeCore.AeStrings[467], aeCore.AeStrings[468], aeCore.AeStrings[470], aeCore.AeStrings[469], aeCore.AeStrings[471] });
        public ObservableCollection<string> TypeFilterOptions => Aeb1xb;
        private string Ae1wQ =	aeCore.AeStrings[472];
        private string AeQqv { get => Ae1wQ; set => Ae1wQ = value; }
        private string TypeFilter { get => Ae1wQ; set => Ae1wQ = value; }
        private string NotificationLine { get => Ae1wQ; set => Ae1wQ = value; }
        private string Ae4xvX =	null;
        private string AeKKz { get => Ae4xvX; set => Ae4xvX = value; }
        private string TypeFilterValue { get => Ae4xvX; set => Ae4xvX = value; }
        private string NotificationContent { get => Ae4xvX; set => Ae4xvX = value; }

        public ObservableCollection<Item> AeQXj { get; set; } = new ObservableCollection<Item>();
        public ObservableCollection<Item> AppearanceFilterOptions => AeQXj;
        public ObservableCollection<Item> SelectorList => AeQXj;
        private string AeG =	AeQVBb;
        private string Ae8q9j { get => AeG; set => AeG = value; }
        private string AppearanceFilter { get => AeG; set => AeG = value; }
        private string NotifyBySelection { get => AeG; set => AeG = value; }
        private string AeQvQ =	null;
        private string AeQG9y { get => AeQvQ; set => AeQvQ = value; }
        private string AppearanceFilterValue { get => AeQvQ; set => AeQvQ = value; }
        private string NotificationTopicsCsv { get => AeQvQ; set => AeQvQ = value; }
        #endregion
        #region .......................................................... RESULTS COMPARE SETTINGS             ............................................
        public string Aebzb { get; set; } = aeCore.AeStrings[1523];
        public string FilterComparison { get => Aebzb; set => Aebzb = value; }
        public string QueryFormat { get => Aebzb; set => Aebzb = value; }
        public string AeYB { get; set; } = null;
        public string BaseFilterName { get => AeYB; set => AeYB = value; }
        public string RowID { get => AeYB; set => AeYB = value; }
        public string Ae3yy { get; set; } = null;
        public string ThisFilterName { get => Ae3yy; set => Ae3yy = value; }
        public string EmailFrom { get => Ae3yy; set => Ae3yy = value; }
        private bool AeqZx =	false;
        private bool Ae7qjg { get => AeqZx; set => AeqZx = value; }
        private bool FilterCompareDifference { get => AeqZx; set => AeqZx = value; }
        private bool NewRow { get => AeqZx; set => AeqZx = value; }
        private bool AeJ8q =	false;
        private bool Ae9kb { get => AeJ8q; set => AeJ8q = value; }
        private bool FilterComparePercentChange { get => AeJ8q; set => AeJ8q = value; }
        private bool NewTable { get => AeJ8q; set => AeJ8q = value; }

        public ObservableCollection<string> Ae0vZ6b { get; set; } = new ObservableCollection<string>(new List<string>() { AeQVBb, aeCore.AeStrings[1659], aeCore.AeStrings[1660], aeCore.AeStrings[1661], aeCore.AeStrings[1662], aeCore.AeStrings[1663], aeCore.AeStrings[1664] });
        public ObservableCollection<string> CompareQueryFilterOptions => Ae0vZ6b;
        private string Ae3kj = AeQVBb;
        private string Aeb5w { get => Ae3kj; set => Ae3kj = value; }
        private string CompareQueryFilter { get => Ae3kj; set => Ae3kj = value; }
        private string ManualQuery { get => Ae3kj; set => Ae3kj = value; }
        private string Aej7vW =	null;
        private string AeX2kJ { get => Aej7vW; set => Aej7vW = value; }
        private string CompareQueryFilterValue { get => Aej7vW; set => Aej7vW = value; }
        private string Query { get => Aej7vW; set => Aej7vW = value; }
        public ObservableCollection<string> Ae4vyb { get; set; } = new ObservableCollection<string>(new List<string>() { AeQVBb, aeCore.AeStrings[1659], aeCore.AeStrings[1660], aeCore.AeStrings[1661], aeCore.AeStrings[1662], aeCore.AeStrings[1663], aeCore.AeStrings[1664] });
        public ObservableCollection<string> ComparePageFilterOptions => Ae4vyb;
        private string AevW = AeQVBb;
        private string Aegz { get => AevW; set => AevW = value; }
        private string ComparePageFilter { get => AevW; set => AevW = value; }
        private string GetQuery { get => AevW; set => AevW = value; }
        private string AeX0zv =	null;
        private string AexGQ { get => AeX0zv; set => AeX0zv = value; }
        private string ComparePageFilterValue { get => AeX0zv; set => AeX0zv = value; }
        private string GetMetrics { get => AeX0zv; set => AeX0zv = value; }
        public ObservableCollection<Item> Ae6qWx { get; set; } = new ObservableCollection<Item>();
        public ObservableCollection<Item> CompareCountryFilterOptions => Ae6qWx;
        public ObservableCollection<Item> CloudStorageShareList => Ae6qWx;
        private string AeqK =	null;
        private string AeJ1b { get => AeqK; set => AeqK = value; }
        private string CompareCountryFilter { get => AeqK; set => AeqK = value; }
        private string CloudStorageShare { get => AeqK; set => AeqK = value; }
        private string Ae6jzj =	null;
        private string Ae7jvj { get => Ae6jzj; set => Ae6jzj = value; }
        private string CompareCountryFilterValue { get => Ae6jzj; set => Ae6jzj = value; }
        private string CloudStorageShareMode { get => Ae6jzj; set => Ae6jzj = value; }
        public ObservableCollection<string> Aek4z3g { get; set; } = new ObservableCollection<string>(new List<string>() { AeQVBb, Ae0q2xJZ, aeCore.AeStrings[505], aeCore.AeStrings[506], aeCore.AeStrings[507] });
        public ObservableCollection<string> CompareDeviceFilterOptions => Aek4z3g;
        private string AeQ7v = AeQVBb;
        private string Ae4jy { get => AeQ7v; set => AeQ7v = value; }
        private string CompareDeviceFilter { get => AeQ7v; set => AeQ7v = value; }
        private string PreSQL { get => AeQ7v; set => AeQ7v = value; }
        private string AeJ1z6x =	null;
        private string AeJVX { get => AeJ1z6x; set => AeJ1z6x = value; }
        private string CompareDeviceFilterValue { get => AeJ1z6x; set => AeJ1z6x = value; }
        private string PreSQLManualCode { get => AeJ1z6x; set => AeJ1z6x = value; }

        public ObservableCollection<string> Ae2v7yy { get; set; } = new ObservableCollection<string>(new List<string>() { Ae0q2xJZ, aeCore.AeStrings[472], aeCore.AeStrings[467], aeCore.AeStrings[468], aeCore.AeStrings[470], aeCore.AeStrings[469], aeCore.AeStrings[471] });
        public ObservableCollection<string> CompareTypeFilterOptions => Ae2v7yy;
        private string Aev9g = aeCore.AeStrings[472];
        private string Ae9gQ { get => Aev9g; set => Aev9g = value; }
        private string CompareTypeFilter { get => Aev9g; set => Aev9g = value; }
        private string PreSQLDatabase { get => Aev9g; set => Aev9g = value; }
        private string AeXZb =	null;
        private string Ae7xGj { get => AeXZb; set => AeXZb = value; }
        private string CompareTypeFilterValue { get => AeXZb; set => AeXZb = value; }
        private string PreSQLFile { get => AeXZb; set => AeXZb = value; }
            
        public ObservableCollection<Item> Aeq2qb { get; set; } = new ObservableCollection<Item>();
        public ObservableCollection<Item> CompareAppearanceFilterOptions => Aeq2qb;
        public ObservableCollection<Item> PreSQLTypeList => Aeq2qb;
        private string Ae2v = AeQVBb;
        private string AeQZ { get => Ae2v; set => Ae2v = value; }
        private string CompareAppearanceFilter { get => Ae2v; set => Ae2v = value; }
        private string PreSQLType { get => Ae2v; set => Ae2v = value; }
        private string Ae4q1jb =	null;
        private string Ae3q2bQ { get => Ae4q1jb; set => Ae4q1jb = value; }
        private string CompareAppearanceFilterValue { get => Ae4q1jb; set => Ae4q1jb = value; }
        private string PreSQLPath { get => Ae4q1jb; set => Ae4q1jb = value; }
        public ObservableCollection<Item> AeQ8wB { get; set; } = new ObservableCollection<Item>();
        public ObservableCollection<Item> SortColumns => AeQ8wB;
        public ObservableCollection<Item> ListBoxDataList => AeQ8wB;
        private string Ae8qY = null;
        private string Ae1jg { get => Ae8qY; set => Ae8qY = value; }
        private string SortColumn { get => Ae8qY; set => Ae8qY = value; }

        public ObservableCollection<string> Ae4vXx { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> SortRules => Ae4vXx;
        public ObservableCollection<string> sharedPermissions => Ae4vXx;
        private SfListBox<string[], string> Ae3k3kk;
        private SfListBox<string[], string> SortRuleListBox { get => Ae3k3kk; set => Ae3k3kk = value; }
        private string[] AeQg8z;
        private string[] SelectedSortRules { get => AeQg8z; set => AeQg8z = value; }
        private string AekkQ = null;
        private string MaxRows { get => AekkQ; set => AekkQ = value; }
        private string LimitConnectionChar { get => AekkQ; set => AekkQ = value; }

        private string AeVbj = aeCore.AeStrings[1542];
        private string Aebyk { get => AeVbj; set => AeVbj = value; }
        private string DateOutput { get => AeVbj; set => AeVbj = value; }
        private string DEndDelimiter { get => AeVbj; set => AeVbj = value; }
        private string AeK6kW = "yyyy-MM-dd";
        private string AevVZ { get => AeK6kW; set => AeK6kW = value; }
        private string DateTextFormat { get => AeK6kW; set => AeK6kW = value; }
        private string DTimeFormat { get => AeK6kW; set => AeK6kW = value; }
        private string Ae6b6jk = aeCore.AeStrings[270];
        private string Ae2yK3v { get => Ae6b6jk; set => Ae6b6jk = value; }
        private string HourOutput { get => Ae6b6jk; set => Ae6b6jk = value; }
        private string DStartDelimiter { get => Ae6b6jk; set => Ae6b6jk = value; }
        private string Ae0jvG = "yyyy-MM-dd";
        private string AeXkX { get => Ae0jvG; set => Ae0jvG = value; }
        private string HourDateFormat { get => Ae0jvG; set => Ae0jvG = value; }
        private string DTimeFormatBQ { get => Ae0jvG; set => Ae0jvG = value; }
        private string Ae4k2vZ = aeCore.AeStrings[479];
        private string AevvJ { get => Ae4k2vZ; set => Ae4k2vZ = value; }
        private string HourTextFormat { get => Ae4k2vZ; set => Ae4k2vZ = value; }
        private string TimeFormatMs { get => Ae4k2vZ; set => Ae4k2vZ = value; }
        private string Aex6zJ = aeCore.AeStrings[274];
        private string Ae9x3wV { get => Aex6zJ; set => Aex6zJ = value; }
        private string DateRangeOutput { get => Aex6zJ; set => Aex6zJ = value; }
        private string SStartDelimiter { get => Aex6zJ; set => Aex6zJ = value; }
        private string AeK3gW = aeCore.AeStrings[1544];
        private string Ae3bzY { get => AeK3gW; set => AeK3gW = value; }
        private string MultiQueryHeaders { get => AeK3gW; set => AeK3gW = value; }
        private string SEndDelimiter { get => AeK3gW; set => AeK3gW = value; }
        private string AexZ9x = aeCore.AeStrings[482];
        private string Ae9xWb { get => AexZ9x; set => AexZ9x = value; }
        private string FieldNames { get => AexZ9x; set => AexZ9x = value; }
        private string EmailSubjectLine { get => AexZ9x; set => AexZ9x = value; }



        private bool Aejgw = false;

        [Inject]
        private NavigationManager nm { get; set; } = null;
        private NavigationManager NavigationManager => nm;
        private string Component_Url;
        private System.Collections.Concurrent.ConcurrentDictionary<string, PopupWindow> ConnectorsByUrl => aeCore.AeWindowQueue;
        private PopupWindow AeqYBz;
        private PopupWindow aeConnector_Connector { get => AeqYBz; set => AeqYBz = value; }
        private PopupWindow aeConnWebmasterTools => AeqYBz;
        private List<string> connectionsParameters = new List<string>();
        
        [Inject]
        private SfDialogService DialogService { get; set; } = null;

        private string AeJ = aeCore.AeStrings[1502];
        private string Aeb { get => AeJ; set => AeJ = value; }
        private string LoginUrlBackground => AeJ;

        internal Dictionary<string, string> AeJbq = new Dictionary<string, string>();
        private bool Ae8xv1v = false;
        private bool IsLoggingIn => Ae8xv1v;
        private CancellationTokenSource AeQ8qGJ = null;

        private string AeV3v3b = null;
        private string Ae3b1jW { get => AeV3v3b; set => AeV3v3b = value; }
        private string LoginUrl { get => AeV3v3b; set => AeV3v3b = value; }

        private bool AeXy = true;
        private bool AeBX { get => AeXy; set => AeXy = value; }
        private bool LoginUrlEnabled => AeXy;
        private string Ae7vX = null;
        private string Aew6k { get => Ae7vX; set => Ae7vX = value; }
        private string ReferenceName { get => Ae7vX; set => Ae7vX = value; }
        private string Ae2x = aeCore.AeStrings[1288];
        private string AeY { get => Ae2x; set => Ae2x = value; }
        private string ReferenceNameBackground => Ae2x;
        private bool AexW = false;
        private bool Aeb2k { get => AexW; set => AexW = value; }
        private bool ReferenceNameEnabled => AexW;
        private SemaphoreSlim AeJzK = new SemaphoreSlim(0, 1);
        #endregion

        private Task SortClick(object tag) => AeQZ8w(tag);
        private async Task AeQZ8w(object tag)
        {
            if (IsBusy) return;
            AeY3vW = description;
            IsBusy = true;
            await InvokeAsync(() => StateHasChanged());
            await Task.Delay(50);
            if (aeCore.AirEnabled == false)
            {
                await aeCore.AeSyncContext;
            };


            Exception ffb = null;

            try
            {
                try
                {
                    using (var AeQX = new OperationScope(AeqYBz.CancellationSource))
                    {
                        if (Ae3k3kk == null) return;
                        if ((string)tag == aeCore.AeStrings[1665])
                        {
                            await Ae3k3kk.AddItemsAsync(new string[] { aeCore.AeStrings[1666] + " " + Ae1jg });
                            var Aeq9 = await Ae9qWW(); if (Aeq9 != null) { Ae4vXx.Clear(); foreach (var r in Aeq9) Ae4vXx.Add(r); }
                        }
                        else if ((string)tag == aeCore.AeStrings[1667])
                        {
                            await Ae3k3kk.AddItemsAsync(new string[] { aeCore.AeStrings[1668] + " " + Ae1jg });

                            var Ae9y = await Ae9qWW(); if (Ae9y != null) { Ae4vXx.Clear(); foreach (var r in Ae9y) Ae4vXx.Add(r); }
                        }
                        else if ((string)tag == aeCore.AeStrings[1669])
                        {
                            if (AeQg8z == null) return;

                            var AeQY8x = AeQg8z.ToList();

                            await Ae3k3kk.RemoveItemAsync(AeQY8x);

                            var r9 = await Ae9qWW();

                            if (r9 != null) { Ae4vXx.Clear(); foreach (var r in r9) Ae4vXx.Add(r); }
                        }
                    }
                }
                catch (Exception ae9x)
                {
                    ffb = ae9x;
                    if (AeY3vW != null) AeY3vW = "!Exception " + ffb?.Message;
                }
            }
            finally
            {
                if (aeCore.AirEnabled == false) await aeCore.AeSyncContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        private Task<List<Item>> Ae1x0z() => Ae3z7ja();
        private Task<List<Item>> GetMetricItems() => Ae3z7ja();
        private Task<List<Item>> getDbContextFilters() => Ae3z7ja();
        private async Task<List<Item>> Ae3z7ja()
        {
            if (aeCore.AirEnabled == false) await aeCore.AeSyncContext;

            var r1 = AejqB.ToList();
            if (Ae9qYQ != null) { var r = Ae9qYQ.GetDataList(); if (r == null) r1 = new List<Item>(); else r1 = r.ToList(); }
            return r1 ;
        }
    }
}
