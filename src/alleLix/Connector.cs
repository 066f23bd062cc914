/*
 * Builds Search Analytics requests for Google's webmasters v3 API and turns the JSON replies into
 * ColumnTable results. Commands arrive through AejVz, which hands them to the search-analytics or
 * accounts routines. Those routines use GetListAsync, PostQueryAsync, GetLastDateAsync and the
 * GetTop* helpers; the GetTop* helpers run FetchReportAsync and read its table back from the
 * shared RequestResults dictionary under a negative key. Each request method shown first awaits
 * ThrottleAsync, which spaces calls at least 50 ms apart using a static tick stamp shared by every
 * instance. ApplyQueryDuration fills in a missing start or end date from a period count and unit
 * read from the static Query.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
namespace PririTia.alleLix
{
    internal partial class Connector
    {
        /// <summary>
        /// Fills whichever of startDate or endDate is empty by counting a period from the other
        /// one. The count and the unit come from the static Query. When any check fails, nothing is
        /// changed. Year, month and day are read by position: the year as 4 characters and the
        /// month and day as 2 each, found where three tokens sit in dateFormat. Each branch assigns
        /// its ref parameter only as its last step. So an exception, which the catch swallows,
        /// leaves both dates as they were.
        /// </summary>
        void ApplyQueryDuration(ref string startDate, ref string endDate, string dateFormat)
        {
            try
            {
                // Passes only when dateFormat contains all three tokens, every non-empty date has
                // exactly dateFormat's length, and at least one of the dates is empty. If both are
                // empty the guard passes, but neither branch below runs.
                if ((dateFormat.Contains(aeCore.AeStrings[121]) == true) && (dateFormat.Contains(aeCore.AeStrings[122]) == true) && (dateFormat.Contains(aeCore.AeStrings[123]) == true) && ((String.IsNullOrEmpty(startDate) == true) || (dateFormat.Length == startDate.Length)) && ((String.IsNullOrEmpty(endDate) == true) || (dateFormat.Length == endDate.Length)) && ((String.IsNullOrEmpty(startDate) == true) || (String.IsNullOrEmpty(endDate) == true)))
                {
                    string periodCountText = Query.GetString(aeCore.AeStrings[124]);
                    string periodUnit = Query.GetString(aeCore.AeStrings[125]);
                    int periodCount = 0, year = 0, month = 0, day = 0;
                    int yearIndex = dateFormat.IndexOf(aeCore.AeStrings[409]), monthIndex = dateFormat.IndexOf(aeCore.AeStrings[410]), dayIndex = dateFormat.IndexOf(aeCore.AeStrings[411]);
                    // A period count that is not an integer ends the method here with both dates
                    // unchanged.
                    bool parsed = Int32.TryParse(periodCountText, out periodCount);
                    if (parsed == false) return;
                    if (!String.IsNullOrEmpty(startDate))
                    {
                        // The return values of these parses are not checked. A failed parse leaves
                        // its part at 0, so new DateTime throws and the outer catch abandons the
                        // update.
                        parsed = Int32.TryParse(startDate.Substring(yearIndex, 4), out year);
                        parsed = Int32.TryParse(startDate.Substring(monthIndex, 2), out month);
                        parsed = Int32.TryParse(startDate.Substring(dayIndex, 2), out day);
                        DateTime start = new DateTime(year, month, day);
                        if (periodUnit == aeCore.AeStrings[126])
                        {
                            // The period is inclusive of the start day: a count of 7 starting on
                            // the 10th adds 6 days and ends on the 16th.
                            endDate = start.AddDays(periodCount - 1).ToString(dateFormat);
                        }
                        else if (periodUnit == aeCore.AeStrings[127])
                        {
                            // Weeks are counted as 7 days each, minus one for the inclusive start:
                            // a count of 2 starting on the 10th adds 13 days and ends on the 23rd.
                            endDate = start.AddDays((periodCount * 7) - 1).ToString(dateFormat);
                        }
                        else if (periodUnit == aeCore.AeStrings[128])
                        {
                            // AddMonths clamps to the end of a shorter month before the day is
                            // subtracted. From the 31st of a month followed by a 30-day month, a
                            // count of 1 lands on the 30th and ends on the 29th.
                            endDate = start.AddMonths(periodCount).AddDays(-1).ToString(dateFormat);
                        }
                        else if (periodUnit == aeCore.AeStrings[129])
                        {
                            // Quarters are calendar quarters, and the day of the start inside its
                            // quarter is ignored. The end is the last day of the quarter reached
                            // after moving count-1 quarters forward.
                            int quarterYear = start.Year, startMonth = start.Month, quarter = 0;
                            if (startMonth < 4) quarter = 1; else if (startMonth < 7) quarter = 2; else if (startMonth < 10) quarter = 3; else quarter = 4;
                            // The loop runs count-1 times, so a count of 1 or less keeps the
                            // start's own quarter. Example: a start in month 11 (quarter 4) with a
                            // count of 2 moves to quarter 1 of the next year and ends on 31 March.
                            for (int i = 2; i <= periodCount; i++)
                            {
                                quarter = quarter + 1;
                                if (quarter > 4)
                                {
                                    quarter = 1;
                                    quarterYear = quarterYear + 1;
                                }
                            }
                            if (quarter == 1)
                            {
                                endDate = new DateTime(quarterYear, 3, 31).ToString(dateFormat);
                            }
                            else if (quarter == 2)
                            {
                                endDate = new DateTime(quarterYear, 6, 30).ToString(dateFormat);
                            }
                            else if (quarter == 3)
                            {
                                endDate = new DateTime(quarterYear, 9, 30).ToString(dateFormat);
                            }
                            else
                            {
                                endDate = new DateTime(quarterYear, 12, 31).ToString(dateFormat);
                            }
                        }
                        else if (periodUnit == aeCore.AeStrings[130])
                        {
                            // Same pattern as months: a count of 1 ends the day before the same
                            // calendar date in the following year.
                            endDate = start.AddYears(periodCount).AddDays(-1).ToString(dateFormat);
                        }
                    }
                    else if (!String.IsNullOrEmpty(endDate))
                    {
                        // Mirrors the start branch: the end date is split by the same token
                        // positions, and the start is computed by counting back.
                        parsed = Int32.TryParse(endDate.Substring(yearIndex, 4), out year);
                        parsed = Int32.TryParse(endDate.Substring(monthIndex, 2), out month);
                        parsed = Int32.TryParse(endDate.Substring(dayIndex, 2), out day);
                        DateTime end = new DateTime(year, month, day);
                        if (periodUnit == aeCore.AeStrings[126])
                        {
                            // Inclusive counting back: a count of 7 ending on the 16th gives a
                            // start on the 10th.
                            startDate = end.AddDays(-(periodCount - 1)).ToString(dateFormat);
                        }
                        else if (periodUnit == aeCore.AeStrings[127])
                        {
                            startDate = end.AddDays(-((periodCount * 7) - 1)).ToString(dateFormat);
                        }
                        else if (periodUnit == aeCore.AeStrings[128])
                        {
                            // Adding a day before going back makes a month-end date map to the
                            // first of a month. An end on the last day of a month with a count of
                            // 1 gives the first of that same month.
                            startDate = end.AddDays(1).AddMonths(-periodCount).ToString(dateFormat);
                        }
                        else if (periodUnit == aeCore.AeStrings[129])
                        {
                            // The start is the first day of the quarter reached after moving
                            // count-1 quarters back from the end's quarter.
                            int quarterYear = end.Year, endMonth = end.Month, quarter = 0;
                            if (endMonth < 4) quarter = 1; else if (endMonth < 7) quarter = 2; else if (endMonth < 10) quarter = 3; else quarter = 4;
                            // Example: an end in month 2 (quarter 1) with a count of 3 steps to
                            // quarter 4 and then quarter 3 of the previous year, so the start is 1
                            // July of that year.
                            for (int i = 2; i <= periodCount; i++)
                            {
                                quarter = quarter - 1;
                                if (quarter < 1)
                                {
                                    quarter = 4;
                                    quarterYear = quarterYear - 1;
                                }
                            }
                            if (quarter == 1)
                            {
                                startDate = new DateTime(quarterYear, 1, 1).ToString(dateFormat);
                            }
                            else if (quarter == 2)
                            {
                                startDate = new DateTime(quarterYear, 4, 1).ToString(dateFormat);
                            }
                            else if (quarter == 3)
                            {
                                startDate = new DateTime(quarterYear, 7, 1).ToString(dateFormat);
                            }
                            else
                            {
                                startDate = new DateTime(quarterYear, 10, 1).ToString(dateFormat);
                            }
                        }
                        else if (periodUnit == aeCore.AeStrings[130])
                        {
                            // One day is added before the years are taken off. An end the day
                            // before an anniversary, with a count of 1, starts on that anniversary
                            // date one year earlier.
                            startDate = end.AddDays(1).AddYears(-periodCount).ToString(dateFormat);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Posts requestBody to url and returns the parsed rows. When the token is already
        /// cancelled or accessToken is empty, it returns an empty table with AeErrorText not set.
        /// On success AeErrorText is "OK". With includeTotals, a second JSON section is parsed from
        /// the same reply and its first column is added to the result.
        /// </summary>
        internal static async Task<ColumnTable> PostQueryAsync(string url, string accessToken, string requestBody, bool includeTotals, CancellationTokenSource cts)
        {
            ColumnTable result = new ColumnTable();
            if (cts.IsCancellationRequested == true) return result;
            try
            {
                if (String.IsNullOrEmpty(accessToken))
                {
                    return result;
                }
                await ThrottleAsync();
                // ConfigureAwait(false) lets the rest of this method run off the caller's
                // synchronization context.
                string response = await aeCore.AeHttpRequest(aeCore.POST, url, accessToken, null, aeCore.AeContentJson, requestBody, false, 100, aeCore.AeStrings[1158], cts).ConfigureAwait(false);
                if (String.IsNullOrEmpty(response))
                {
                    response = aeCore.AeStrings[1159];
                }
                // A reply starting with '!' is handled as an error message, not as JSON. The error
                // list table gets the full reply copied into AeErrorText.
                if (response[0] == '!')
                {
                    result = aeCore.AeErrorListTable(response);
                    result.AeErrorText = response;
                    return result;
                }
                JsonTableReader parser = new JsonTableReader();
                result = parser.Read(response, aeCore.AeStrings[474]);
                result.AeErrorText = "OK";
                if (includeTotals == true)
                {
                    ColumnTable totals = parser.Read(response, aeCore.AeStrings[1160]);
                    // The totals section is used only when it has a column 0. Just that first
                    // string column is appended, under its own name, and the row count is
                    // normalized afterwards.
                    if (totals.StringColumns.ContainsKey(0))
                    {
                        result.addColumn(totals.StringColumns[0], totals.ColumnNames[0]);
                        result.NormalizeRowCount();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is reported with its own fixed text, separate from the exception
                // prefix below. Any rows already parsed stay in the result.
                result.AeErrorText = aeCore.AeStrings[0];
            }
            catch (Exception ex)
            {
                // Any other failure keeps the partly built result and prefixes the exception
                // message.
                result.AeErrorText = aeCore.AeExceptionPrefix + ex.Message;
            }
            return result;
        }
        /// <summary>
        /// Static and shared by all instances. Each call to the Connector(aeQuery) constructor
        /// replaces it with the output of GetCountryNames.
        /// </summary>
        public static Dictionary<string, string> CountryNames { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// Holds one table per fetch, keyed by request index. Each GetTop* helper clears it, runs
        /// one fetch and then expects exactly one entry under its own negative key. No other fetch
        /// may write into it between that Clear and the read.
        /// </summary>
        internal ConcurrentDictionary<int, ColumnTable> RequestResults = new ConcurrentDictionary<int, ColumnTable>();
        public static Dictionary<string, string> SearchAppearanceNames { get; set; } = new Dictionary<string, string>();
        AeJsonDecoder jsonDecoder = new AeJsonDecoder();
        private static DateTime AeQ7qGY { get; set; } = DateTime.Now;
        /// <summary>
        /// Seven label pairs. The first strings at 494, 490, 466 and 501 are the same values the
        /// GetTop* helpers pass as their single dimension.
        /// </summary>
        internal List<PririTia.alleLix.Item> DimensionNames { get; set; } = new List<PririTia.alleLix.Item>() { new Item(aeCore.AeStrings[274], aeCore.AeStrings[529]), new Item(aeCore.AeStrings[519], aeCore.AeStrings[582]), new Item(aeCore.AeStrings[465], aeCore.AeStrings[537]), new Item(aeCore.AeStrings[494], aeCore.AeStrings[547]), new Item(aeCore.AeStrings[490], aeCore.AeStrings[549]), new Item(aeCore.AeStrings[466], aeCore.AeStrings[550]), new Item(aeCore.AeStrings[501], aeCore.AeStrings[544]) };
        internal List<PririTia.alleLix.Item> MetricNames { get; set; } = new List<PririTia.alleLix.Item>() { new Item(aeCore.AeStrings[560], aeCore.AeStrings[583]), new Item(aeCore.AeStrings[565], aeCore.AeStrings[584]), new Item(aeCore.AeStrings[566], aeCore.AeStrings[585]), new Item(aeCore.AeStrings[567], aeCore.AeStrings[586]) };
        internal static List<PririTia.alleLix.Item> SearchTypeNames { get; set; } = new List<PririTia.alleLix.Item>() { new Item(aeCore.AeStrings[467], aeCore.AeStrings[587]), new Item(aeCore.AeStrings[468], aeCore.AeStrings[588]), new Item(aeCore.AeStrings[469], aeCore.AeStrings[589]), new Item(aeCore.AeStrings[470], aeCore.AeStrings[590]), new Item(aeCore.AeStrings[471], aeCore.AeStrings[591]), new Item(aeCore.AeStrings[472], aeCore.AeStrings[592]) };
        internal static List<PririTia.alleLix.Item> DeviceNames { get; set; } = new List<PririTia.alleLix.Item>() { new Item(aeCore.AeStrings[505], aeCore.AeStrings[593]), new Item(aeCore.AeStrings[506], aeCore.AeStrings[594]), new Item(aeCore.AeStrings[507], aeCore.AeStrings[595]) };
        /// <summary>
        /// Null until the Connector(aeQuery) constructor runs. ApplyQueryDuration reads the period
        /// from it, so with a null Query that method throws internally and changes nothing.
        /// </summary>
        public static aeQuery Query { get; set; } = null;
        string Ae8k2vx = String.Empty;
        internal static List<string> EditedQueryArguments { get; set; } = new List<string>();
        bool IsRunning { get; set; } = false;
        internal string AexbJ { get; set; }
        public Connector()
        {
        }
        /// <summary>
        /// Sets the static Instance and Query and reloads both static name maps. The most recently
        /// constructed connector therefore decides what all static code in the class sees.
        /// </summary>
        public Connector(aeQuery query)
        {
            Instance = this;
            Query = query;
            CountryNames = GetCountryNames();
            SearchAppearanceNames = GetSearchAppearanceNames();
        }
        /// <summary>
        /// Built from the namespace of a different Connector type, with the text at AeStrings[35]
        /// removed.
        /// </summary>
        public static string ProductName
        {
            get
            {
                Type type = typeof(PririTia.aeConnectorWebmasterTools.Connector);
                return type.Namespace.Replace(aeCore.AeStrings[35], String.Empty);
            }
        }
        public static string Description { get; } = "Google Search";
        /// <summary>
        /// Methods below that take a parameter named cts hide this property, so they use the token
        /// passed in.
        /// </summary>
        internal static CancellationTokenSource cts { get; set; }
        /// <summary>
        /// These three instance methods just pass on the static ProductName, Description and
        /// MenuItems.
        /// </summary>
        public string AeGX8v()
        {
            return ProductName;
        }
        public string AeKBb()
        {
            return Description;
        }
        public NameValueCollection AeVyG()
        {
            return MenuItems;
        }
        /// <summary>
        /// Returns null when cancelled before starting; in that case IsRunning stays unchanged. An
        /// unrecognized command also returns null, after IsRunning has been set.
        /// </summary>
        public async Task<object> AejVz(string command, string connectorName, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested == true) return null;
            IsRunning = true;
            object result = null;
            if (command == aeCore.AeStrings[1165]) result = await RunSearchAnalyticsAsync(connectorName, cts);
            else if (command == aeCore.AeStrings[1166]) result = await RunAccountsAsync(connectorName, cts);
            return result;
        }
        /// <summary>
        /// Passing the base address through GoogleUrl redirects every URL that GetLastDateAsync and
        /// the GetTop* helpers build from it.
        /// </summary>
        internal static string ApiBaseUrl => GoogleUrl("https://www.googleapis.com/webmasters/v3/");
        // A Google address, or the same path on the local server that PRIRITIA_GOOGLE_BASE_URL names (runs and tests here).
        internal static string GoogleUrl(string url)
        {
            string standIn = Environment.GetEnvironmentVariable("PRIRITIA_GOOGLE_BASE_URL");
            if (String.IsNullOrEmpty(standIn) || String.IsNullOrEmpty(url)) return url;
            // Only the path and query of url are kept, and the scheme and host are replaced. A
            // trailing '/' is trimmed from the variable's value first, so appending
            // '/webmasters/v3/' does not produce a double slash.
            return standIn.TrimEnd('/') + new Uri(url).PathAndQuery;
        }
        /// <summary>
        /// Builds a new collection with a single name/value pair on every read.
        /// </summary>
        public static NameValueCollection MenuItems
        {
            get
            {
                NameValueCollection headers = new NameValueCollection();
                headers.Add(aeCore.AeStrings[1167], aeCore.AeStrings[1168]);
                return headers;
            }
        }
        /// <summary>
        /// Gets an access token for account, sends a GET to url, and decodes the JSON section that
        /// belongs to listType. An unknown listType, a top-level JSON value that is not an object,
        /// or a decode failure each yield an empty table.
        /// </summary>
        internal async Task<ColumnTable> GetListAsync(string listType, StringBuilder url, string account, CancellationTokenSource cts)
        {
            ColumnTable result = new ColumnTable();
            if (cts.IsCancellationRequested == true) return result;
            try
            {
                AeJsonDecoder json = new AeJsonDecoder();
                string accessToken = await GoogleAccounts.GetAccessToken(account, false, cts);
                // A missing token returns an error list table that names the account.
                if (String.IsNullOrEmpty(accessToken)) return aeCore.AeErrorListTable(aeCore.AeStrings[417] + aeCore.AeContinuation + account);
                await ThrottleAsync();
                string response = await aeCore.AeHttpRequest(aeCore.GET, url.ToString(), accessToken, null, aeCore.AeContentJson, null, false, 100, aeCore.AeStrings[1169] + listType, cts).ConfigureAwait(false);
                if (String.IsNullOrEmpty(response))
                {
                    response = aeCore.AeErrorPrefix + aeCore.AeStrings[1170];
                }
                if (response[0] == '!')
                {
                    return aeCore.AeErrorListTable(response);
                }
                object parsed = JsonTreeReader.Read(response);
                // The reply must parse to a JSON object (a Hashtable) before either section is
                // decoded.
                if (parsed.GetType() == typeof(Hashtable))
                {
                    try
                    {
                        if (listType == aeCore.AeStrings[554])
                        {
                            object[,] rows = json.JsonDecode(response, aeCore.AeStrings[1171], String.Empty);
                            result = new ColumnTable(rows, true);
                        }
                        else if (listType == aeCore.AeStrings[1172])
                        {
                            object[,] rows = json.JsonDecode(response, aeCore.AeStrings[1173], String.Empty);
                            result = new ColumnTable(rows, true);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                // A cancelled token turns any failure into the fixed cancellation message.
                // Otherwise the exception message is wrapped in an error list table.
                if (cts.IsCancellationRequested) { return aeCore.AeErrorListTable(aeCore.AeStrings[0]); }
                return aeCore.AeErrorListTable(aeCore.AeErrorPrefix + aeCore.AeContinuation + e?.Message);
            }
            return result;
        }
        /// <summary>
        /// Asks for data by date over the ten days ending today and returns the date in the last
        /// row. When the token is cancelled, the token is empty, the reply is an error, or the rows
        /// are not in the expected shape, it returns yesterday's date instead.
        /// </summary>
        async Task<DateTime> GetLastDateAsync(string accessToken, string siteUrl, bool freshData, CancellationTokenSource cts)
        {
            DateTime lastDate = DateTime.Today.AddDays(-1);
            if (cts.IsCancellationRequested == true) return lastDate;
            if (String.IsNullOrEmpty(accessToken)) return lastDate;
            try
            {
                StringBuilder body = new StringBuilder();
                StringBuilder url = new StringBuilder();
                string method = aeCore.POST;
                url.Append(ApiBaseUrl).Append(aeCore.AeStrings[520]);
                url.Append(Uri.EscapeDataString(siteUrl));
                url.Append(aeCore.AeStrings[521]);
                url.Append(aeCore.AeStrings[522]);
                body.Append("{\"startDate\":\"");
                body.Append(DateTime.Today.AddDays(-10).ToString(aeCore.AeDateFormat));
                body.Append("\",\"endDate\":\"");
                body.Append(DateTime.Today.ToString(aeCore.AeDateFormat));
                body.Append("\",\"dimensions\":[\"date\"]");
                // freshData adds dataState "all" to the body, so the latest date can include data
                // that is not yet final.
                if (freshData) body.Append(",\"dataState\":\"all\"");
                body.Append(aeCore.AeStrings[558]);
                AeJsonDecoder json = new AeJsonDecoder();
                await ThrottleAsync();
                string response = await aeCore.AeHttpRequest(method, url.ToString(), accessToken, null, aeCore.AeContentJson, body.ToString(), false, 100, aeCore.AeStrings[1174], cts).ConfigureAwait(false);
                if (String.IsNullOrEmpty(response) || response[0] == '!')
                {
                    return lastDate;
                }
                object parsed = JsonTreeReader.Read(response);
                if (parsed.GetType() == typeof(Hashtable))
                {
                    try
                    {
                        object[,] rows = json.JsonDecode(response, aeCore.AeStrings[474], String.Empty);
                        // Row 0 is a header, checked against AeStrings[559], so at least one data
                        // row is needed. The last row is taken as the latest date; the rows are
                        // not searched for a maximum.
                        if (rows.GetLength(0) > 1)
                        {
                            if (rows[0, 0].ToString() == aeCore.AeStrings[559])
                            {
                                string lastDateText = rows[rows.GetLength(0) - 1, 0].ToString();
                                // Parsed with the invariant culture. A mismatch with AeDateFormat
                                // throws, the inner catch ignores it, and the default date is
                                // kept.
                                lastDate = DateTime.ParseExact(lastDateText, aeCore.AeDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                                return lastDate;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            return lastDate;
        }
        /// <summary>
        /// Runs a country-only report with the given filters and row limit through FetchReportAsync
        /// under key -1, and returns the first string column of that table. If the fetch leaves
        /// anything other than exactly one table, the list comes back empty.
        /// </summary>
        async Task<List<string>> GetTopCountriesAsync(string accessToken, string siteUrl, string startDate, string endDate, List<string> filters, bool freshData, List<string> sortColumns, int rowLimit, CancellationTokenSource cts)
        {
            List<string> countries = new List<string>();
            if (cts.IsCancellationRequested == true) return countries;
            string method = aeCore.POST;
            StringBuilder url = new StringBuilder();
            url.Append(ApiBaseUrl).Append(aeCore.AeStrings[520]);
            url.Append(Uri.EscapeDataString(siteUrl));
            url.Append(aeCore.AeStrings[521]);
            url.Append(aeCore.AeStrings[522]);
            StringBuilder body = new StringBuilder();
            body.Append("{\"startDate\":\"");
            body.Append(startDate);
            body.Append("\",\"endDate\":\"");
            body.Append(endDate);
            body.Append("\",\"dimensions\":[\"country\"]");
            // The filter strings are joined as ready-made JSON fragments inside a single "and"
            // group. An empty filter list leaves the dimensionFilterGroups member out entirely.
            if (filters.Count > 0) body.Append(",\"dimensionFilterGroups\":[{\"groupType\":\"and\",\"filters\":[").Append(String.Join(aeCore.AeStrings[420], filters)).Append(aeCore.AeStrings[504]);
            body.Append(",\"rowLimit\":" + rowLimit.ToString());
            body.Append(aeCore.AeStrings[558]);
            List<string> dimensions = new List<string>();
            dimensions.Add(aeCore.AeStrings[494]);
            ColumnTable template = new ColumnTable();
            // Clearing first lets the count check below see only this fetch's table.
            RequestResults.Clear();
            await FetchReportAsync(accessToken, method, url, body, -1, template, dimensions, filters, freshData, sortColumns, rowLimit, cts);
            if (RequestResults.Count != 1) return countries;
            ColumnTable table = RequestResults[-1];
            // The table's own list is returned, not a copy.
            return table.StringColumns[0];
        }
        /// <summary>
        /// Same flow as GetTopCountriesAsync but for the searchAppearance dimension under key -2.
        /// Here the body has no rowLimit field, and rowLimit reaches only FetchReportAsync.
        /// </summary>
        async Task<List<string>> GetTopAppearancesAsync(string accessToken, string siteUrl, string startDate, string endDate, List<string> filters, bool freshData, List<string> sortColumns, int rowLimit, CancellationTokenSource cts)
        {
            List<string> appearances = new List<string>();
            if (cts.IsCancellationRequested == true) return appearances;
            string method = aeCore.POST;
            StringBuilder url = new StringBuilder();
            url.Append(ApiBaseUrl).Append(aeCore.AeStrings[520]);
            url.Append(Uri.EscapeDataString(siteUrl));
            url.Append(aeCore.AeStrings[521]);
            url.Append(aeCore.AeStrings[522]);
            StringBuilder body = new StringBuilder();
            body.Append("{\"startDate\":\"");
            body.Append(startDate);
            body.Append("\",\"endDate\":\"");
            body.Append(endDate);
            body.Append("\",\"dimensions\":[\"searchAppearance\"]");
            if (filters.Count > 0) body.Append(",\"dimensionFilterGroups\":[{\"groupType\":\"and\",\"filters\":[").Append(String.Join(aeCore.AeStrings[420], filters)).Append(aeCore.AeStrings[504]);
            body.Append(aeCore.AeStrings[558]);
            List<string> dimensions = new List<string>();
            dimensions.Add(aeCore.AeStrings[501]);
            ColumnTable template = new ColumnTable();
            RequestResults.Clear();
            await FetchReportAsync(accessToken, method, url, body, -2, template, dimensions, filters, freshData, sortColumns, rowLimit, cts);
            if (RequestResults.Count != 1) return appearances;
            ColumnTable table = RequestResults[-2];
            return table.StringColumns[0];
        }
        /// <summary>
        /// Same flow for the page dimension. It shares key -2 with GetTopAppearancesAsync, which
        /// does not clash because RequestResults is cleared at the start of each helper.
        /// </summary>
        async Task<List<string>> GetTopPagesAsync(string accessToken, string siteUrl, string startDate, string endDate, List<string> filters, bool freshData, List<string> sortColumns, int rowLimit, CancellationTokenSource cts)
        {
            List<string> pages = new List<string>();
            if (cts.IsCancellationRequested == true) return pages;
            string method = aeCore.POST;
            StringBuilder url = new StringBuilder();
            url.Append(ApiBaseUrl).Append(aeCore.AeStrings[520]);
            url.Append(Uri.EscapeDataString(siteUrl));
            url.Append(aeCore.AeStrings[521]);
            url.Append(aeCore.AeStrings[522]);
            StringBuilder body = new StringBuilder();
            body.Append("{\"startDate\":\"");
            body.Append(startDate);
            body.Append("\",\"endDate\":\"");
            body.Append(endDate);
            body.Append("\",\"dimensions\":[\"page\"]");
            if (filters.Count > 0) body.Append(",\"dimensionFilterGroups\":[{\"groupType\":\"and\",\"filters\":[").Append(String.Join(aeCore.AeStrings[420], filters)).Append(aeCore.AeStrings[504]);
            body.Append(",\"rowLimit\":" + rowLimit.ToString());
            body.Append(aeCore.AeStrings[558]);
            List<string> dimensions = new List<string>();
            dimensions.Add(aeCore.AeStrings[490]);
            ColumnTable template = new ColumnTable();
            RequestResults.Clear();
            await FetchReportAsync(accessToken, method, url, body, -2, template, dimensions, filters, freshData, sortColumns, rowLimit, cts);
            if (RequestResults.Count != 1) return pages;
            ColumnTable table = RequestResults[-2];
            return table.StringColumns[0];
        }
        /// <summary>
        /// Same flow for the query dimension under key -3.
        /// </summary>
        async Task<List<string>> GetTopQueriesAsync(string accessToken, string siteUrl, string startDate, string endDate, List<string> filters, bool freshData, List<string> sortColumns, int rowLimit, CancellationTokenSource cts)
        {
            List<string> queries = new List<string>();
            if (cts.IsCancellationRequested == true) return queries;
            string method = aeCore.POST;
            StringBuilder url = new StringBuilder();
            url.Append(ApiBaseUrl).Append(aeCore.AeStrings[520]);
            url.Append(Uri.EscapeDataString(siteUrl));
            url.Append(aeCore.AeStrings[521]);
            url.Append(aeCore.AeStrings[522]);
            StringBuilder body = new StringBuilder();
            body.Append("{\"startDate\":\"");
            body.Append(startDate);
            body.Append("\",\"endDate\":\"");
            body.Append(endDate);
            body.Append("\",\"dimensions\":[\"query\"]");
            if (filters.Count > 0) body.Append(",\"dimensionFilterGroups\":[{\"groupType\":\"and\",\"filters\":[").Append(String.Join(aeCore.AeStrings[420], filters)).Append(aeCore.AeStrings[504]);
            body.Append(",\"rowLimit\":" + rowLimit.ToString());
            body.Append(aeCore.AeStrings[558]);
            List<string> dimensions = new List<string>();
            dimensions.Add(aeCore.AeStrings[466]);
            ColumnTable template = new ColumnTable();
            RequestResults.Clear();
            await FetchReportAsync(accessToken, method, url, body, -3, template, dimensions, filters, freshData, sortColumns, rowLimit, cts);
            if (RequestResults.Count != 1) return queries;
            ColumnTable table = RequestResults[-3];
            return table.StringColumns[0];
        }
        /// <summary>
        /// Delays the caller until at least 50 ms have passed since the last stamped request, then
        /// stamps the current time.
        /// </summary>
        private static async Task ThrottleAsync()
        {
            // 50 ms in ticks: 50 × 10,000,000 / 1000 = 500,000.
            const long minimumInterval = 50L * TimeSpan.TicksPerSecond / 1000;
            // Example: if the last stamp is 20 ms old, wait comes to 30 ms of ticks; if it is
            // older than 50 ms, wait is negative and the loop is skipped.
            long wait = Interlocked.Read(ref lastRequestTicks) + minimumInterval - DateTime.UtcNow.Ticks;
            while (wait > 0)
            {
                TimeSpan delay = new TimeSpan(wait);
                await Task.Delay(delay);
                // The wait is worked out again after each delay, because another caller may have
                // stamped a newer time in the meantime.
                wait = Interlocked.Read(ref lastRequestTicks) + minimumInterval - DateTime.UtcNow.Ticks;
            }
            // The stamp is set just before the caller sends its request, so the 50 ms gap is
            // measured between the starts of requests.
            Interlocked.Exchange(ref lastRequestTicks, DateTimeOffset.UtcNow.Ticks);
        }
        /// <summary>
        /// Shared by every instance. It starts at 0, so the first call never waits. Interlocked
        /// keeps 64-bit reads and writes of it atomic.
        /// </summary>
        private static long lastRequestTicks = 0;
    }
}
