using System.Globalization;
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using PririTia.alleLix;

namespace PririTia.Tests;

// The Search Console connector against the stand-in for Google (stubs/GoogleApi), started here on a free port.
public class ConnectorTests : IAsyncLifetime
{
	private GoogleApi.Server google;
	private BunitContext ctx;
	private aeCore core;
	private static readonly string Site = "https://www.example.com/";

	public async Task InitializeAsync()
	{
		google = await GoogleApi.Server.StartAsync();
		Environment.SetEnvironmentVariable("PRIRITIA_GOOGLE_BASE_URL", google.BaseUrl);
		ctx = TestHost.Context();
		core = ctx.Services.GetRequiredService<aeCore>();
	}

	public async Task DisposeAsync()
	{
		Environment.SetEnvironmentVariable("PRIRITIA_GOOGLE_BASE_URL", null);
		ctx.Dispose();
		await google.DisposeAsync();
	}

	[Fact]
	public async Task QueryWithDateRangeAndFilterBecomesTheCurrentTable()
	{
		Assert.Contains(core.AeMenuItems, m => m.Id == "WebmasterTools." + aeCore.AeStrings[1168] && m.Text == aeCore.AeStrings[1167]);
		string account = await SignInAsync("owner@example.com", DateTime.Now.AddHours(1));
		DateTime end = DateTime.Today.AddDays(-3), start = end.AddDays(-6);
		(string err, aeTable table) = await RunAsync(Query(account, Site, start, end, Set(466, "contains"), Set(486, "\" pizza")));

		Assert.Null(err);
		Assert.Equal(new[] { "date", "query", "clicks", "impressions", "ctr", "position" }, table.ColumnNames.Values);
		var expected = Expected(start, end, r => r.Query.Contains("\" pizza"));
		Assert.NotEmpty(expected);
		Assert.Equal(expected.Count, table.RowCount);
		for (int i = 0; i < table.RowCount; i++)
		{
			var e = expected[(table.StringColumns[0][i], table.StringColumns[1][i])];
			Assert.Equal(e.Clicks, table.NumberColumns[2][i]);
			Assert.Equal(e.Impressions, table.NumberColumns[3][i]);
			Assert.Equal(e.Clicks / e.Impressions, table.NumberColumns[4][i].Value, 9);
		}
	}

	[Fact]
	public async Task CompareToThePreviousPeriodAddsDifferenceAndChangeColumns()
	{
		string account = await SignInAsync("owner@example.com", DateTime.Now.AddHours(1));
		DateTime end = DateTime.Today.AddDays(-2), start = end.AddDays(-5);
		(string err, aeTable table) = await RunAsync(Query(account, Site, start, end, Set(442, aeCore.AeStrings[98]), Set(446, aeCore.AeStrings[98]), Set(447, aeCore.AeStrings[98])));

		Assert.Null(err);
		int Column(string header) => table.ColumnNames.Single(h => h.Value == header).Key;
		int previous = Column(Label(start.AddDays(-6), start.AddDays(-1)) + "clicks"), current = Column(Label(start, end) + "clicks");
		int difference = Column(aeCore.AeStrings[551] + Environment.NewLine + "clicks"), change = Column(aeCore.AeStrings[552] + Environment.NewLine + "clicks");
		double?[] p = table.NumberColumns[previous], c = table.NumberColumns[current];
		Assert.Equal(Expected(start.AddDays(-6), start.AddDays(-1), r => true).Values.Sum(v => v.Clicks), p.Sum());
		Assert.Equal(Expected(start, end, r => true).Values.Sum(v => v.Clicks), c.Sum());
		for (int i = 0; i < table.RowCount; i++)
		{
			Assert.Equal((c[i] ?? 0) - (p[i] ?? 0), table.NumberColumns[difference][i]);
			Assert.Equal(p[i] is null or 0 ? null : ((c[i] ?? 0) - p[i]) / p[i], table.NumberColumns[change][i]);
		}
	}

	[Theory]
	[InlineData(437, 12)]
	[InlineData(438, 16)]
	public async Task PreviousPeriodOfTheTwelveAndSixteenMonthPresetsEndsBeforeItStarts(int preset, int months)
	{
		string account = await SignInAsync("owner@example.com", DateTime.Now.AddHours(1));
		(string err, aeTable table) = await RunAsync([Set(413, account), Set(418, Site), Set(419, "query"), Set(421, "clicks"), Set(425, aeCore.AeStrings[preset]), Set(442, aeCore.AeStrings[98]), Command]);

		Assert.Null(err);
		DateTime last = DateTime.Today.AddDays(-2), start = last.AddMonths(-months).AddDays(1);
		// The stand-in has no rows that old, so the previous period adds no column; a start after the end would add its error.
		Assert.Equal(new[] { "query", Label(start, last) + "clicks" }, table.ColumnNames.Values);
		Assert.Equal(google.Data.Rows.Where(r => r.Site == Site && r.SearchType == "web").Sum(r => r.Clicks), table.NumberColumns[1].Sum());
	}

	[Fact]
	public async Task ASecondSearchTypeIsFetchedBesideTheFirst()
	{
		string account = await SignInAsync("owner@example.com", DateTime.Now.AddHours(1));
		DateTime end = DateTime.Today.AddDays(-2), start = end.AddDays(-13);
		(string err, aeTable table) = await RunAsync([Set(413, account), Set(418, Site), Set(419, "query"), Set(421, "clicks"),
			Set(99, start.ToString("yyyy-MM-dd")), Set(117, end.ToString("yyyy-MM-dd")), Set(473, "image"), Command]);

		Assert.Null(err);
		Assert.Equal(new[] { "query", aeCore.AeStrings[49] + "web" + aeCore.AeStrings[50] + Environment.NewLine + "clicks", aeCore.AeStrings[49] + "image" + aeCore.AeStrings[50] + Environment.NewLine + "clicks" }, table.ColumnNames.Values);
		Assert.Equal(google.Data.Rows.Where(r => r.Site == Site && r.SearchType == "image").Sum(r => r.Clicks), table.NumberColumns[2].Sum());
	}

	[Fact]
	public async Task AnExpiredTokenIsRefreshedBeforeTheSitesAreListed()
	{
		string account = await SignInAsync("owner@example.com", DateTime.Now.AddMinutes(-1));
		await core.DatabaseService.SaveSettingAsync(account, aeCore.AeEncrypt("ya29.expired"));
		GoogleAccounts.Store.Clear();

		List<string> sites = await new Connector(core.AeHelper).GetSitesAsync(account, false, new CancellationTokenSource());

		Assert.Equal(new[] { Site, "sc-domain:example.org" }, sites);
		var stored = await core.DatabaseService.GetSettingsAsync();
		Assert.StartsWith("ya29.", aeCore.AeDecrypt(stored[account]));
		Assert.NotEqual("ya29.expired", aeCore.AeDecrypt(stored[account]));
		Assert.True(DateTime.ParseExact(aeCore.AeDecrypt(stored[account + aeCore.AeStrings[354]]), aeCore.AeStrings[81], CultureInfo.InvariantCulture) > DateTime.Now);
	}

	[Fact]
	public async Task TheSitesListHasOnlyTheAccountsSites()
	{
		string account = await SignInAsync("analyst@example.com", DateTime.Now.AddHours(1));
		Assert.Equal(new[] { "sc-domain:example.org" }, await new Connector(core.AeHelper).GetSitesAsync(account, false, new CancellationTokenSource()));
	}

	[Fact]
	public async Task TheAccountsCommandMakesTheAccountTheDefault()
	{
		string account = await SignInAsync("analyst@example.com", DateTime.Now.AddHours(1));
		(string err, aeTable table) = await RunAsync([Set(413, account), aeCore.AeStrings[87] + "WebmasterTools.Accounts"]);

		Assert.Null(err);
		Assert.Equal(aeCore.AeStrings[414] + aeCore.AeContinuation + account, table.StringColumns[0].Single());
		var stored = await core.DatabaseService.GetSettingsAsync();
		Assert.Contains("*" + account, stored.Keys);
		Assert.DoesNotContain(account, stored.Keys);
		Assert.Equal(account, await GoogleAccounts.GetDefaultAccount());
	}

	[Fact]
	public async Task ASiteGoogleRejectsComesBackAsTheErrorText()
	{
		string account = await SignInAsync("analyst@example.com", DateTime.Now.AddHours(1));
		(string err, _) = await RunAsync(Query(account, Site, DateTime.Today.AddDays(-9), DateTime.Today.AddDays(-3)));

		Assert.StartsWith(aeCore.AeStrings[66] + "403 Forbidden" + aeCore.AeContinuation, err);
		Assert.Contains("does not have sufficient permission for site '" + Site + "'", err);
	}

	[Fact]
	public async Task TopQueriesAreTakenUnderTheFiltersAndSearchAppearanceIsAskedForByItsName()
	{
		string account = await SignInAsync("owner@example.com", DateTime.Now.AddHours(1));
		DateTime end = DateTime.Today.AddDays(-2), start = end.AddDays(-13);
		(string err, aeTable table) = await RunAsync([Set(413, account), Set(418, Site), Set(419, "searchAppearance"), Set(421, "clicks"),
			Set(99, start.ToString("yyyy-MM-dd")), Set(117, end.ToString("yyyy-MM-dd")), Set(494, "deu"), Set(487, "2"), Command]);

		Assert.Null(err);
		var top = google.Data.Rows.Where(r => r.Site == Site && r.SearchType == "web" && r.Country == "deu")
			.GroupBy(r => r.Query).OrderByDescending(g => g.Sum(r => r.Clicks)).Take(2).Select(g => g.Key);
		Assert.Equal(top.OrderBy(q => q), table.StringColumns[0].Distinct().OrderBy(q => q));
		Assert.Equal(aeCore.AeStrings[501], table.ColumnNames[1]);
		Assert.All(table.StringColumns[1], a => Assert.NotEmpty(a));
	}

	[Fact]
	public async Task SplitBySearchTypeWithAFilterComparisonFetchesEachTypeUnderTheFirstFilter()
	{
		string account = await SignInAsync("owner@example.com", DateTime.Now.AddHours(1));
		DateTime end = DateTime.Today.AddDays(-2), start = end.AddDays(-13);
		(string err, aeTable table) = await RunAsync([Set(413, account), Set(418, Site), Set(419, "query"), Set(421, "clicks"),
			Set(99, start.ToString("yyyy-MM-dd")), Set(117, end.ToString("yyyy-MM-dd")), Set(466, "contains"), Set(486, "pizza"),
			Set(464, aeCore.AeStrings[98]), Set(508, aeCore.AeStrings[98]), Set(511, "contains"), Set(512, "oven"), Command]);

		Assert.Null(err);
		string[] types = ["image", "video", "news", "web"];
		Assert.Equal(["query", .. types.Select(t => aeCore.AeStrings[49] + t + aeCore.AeStrings[50] + Environment.NewLine + "clicks")], table.ColumnNames.Values);
		for (int i = 0; i < types.Length; i++)
			Assert.Equal(google.Data.Rows.Where(r => r.Site == Site && r.SearchType == types[i] && r.Date >= start && r.Date <= end && r.Query.Contains("pizza")).Sum(r => r.Clicks),
				table.NumberColumns[i + 1].Sum() ?? 0);
	}

	// The date helpers the engine gives connectors: on a Sunday the week from Monday is not over, and last week ended seven days before.
	[Fact]
	public async Task LastWeekFromMondayEndsOnTheSundayBeforeThisWeeksMonday()
	{
		var cts = new CancellationTokenSource();
		Assert.Null(await core.AeHelper.RunScriptAsync([Set(100, aeCore.AeStrings[111]), Set(118, aeCore.AeStrings[111])], false, cts));

		DateTime monday = DateTime.Today.AddDays(-((int)DateTime.Today.DayOfWeek + 6) % 7 - 7);
		Assert.Equal(monday, await core.AeHelper.GetStartDateAsync("yyyy-MM-dd", cts));
		Assert.Equal(monday.AddDays(6), await core.AeHelper.GetEndDateAsync("yyyy-MM-dd", cts));
		Assert.Equal(monday.AddDays(6).ToString("yyyy-MM-dd"), await core.AeHelper.GetEndDateTextAsync("yyyy-MM-dd", cts));
	}

	[Fact]
	public void AFlagKeptAsAListIsReadLikeOneKeptAsText()
	{
		var values = new Dictionary<string, object>();
		Connector.SetValue(values, aeCore.AeStrings[422], new List<string> { "false" });
		Connector.SetValue(values, aeCore.AeStrings[423], aeCore.AeStrings[98]);

		Assert.False(Connector.IsFlagSet(values, aeCore.AeStrings[422]));
		Assert.True(Connector.IsFlagSet(values, aeCore.AeStrings[423]));
	}

	// The label the connector puts before a period's metric headers.
	private static string Label(DateTime from, DateTime to) => aeCore.AeStrings[49] + from.ToString("yyyy-MM-dd") + aeCore.AeStrings[523] + to.ToString("yyyy-MM-dd") + aeCore.AeStrings[50] + Environment.NewLine;
	private static string Set(int name, string value) => aeCore.AeStrings[230] + aeCore.AeStrings[name] + aeCore.AeStrings[412] + value;
	private static readonly string Command = aeCore.AeStrings[87] + "WebmasterTools.SearchAnalytics";

	// The lines the Search Analytics window writes for an account, a site, dimensions date and query, the four metrics and a date range.
	private static List<string> Query(string account, string site, DateTime start, DateTime end, params string[] more) =>
		[Set(413, account), Set(418, site), Set(419, "date"), Set(419, "query"), Set(421, "clicks"), Set(421, "impressions"), Set(421, "ctr"), Set(421, "position"),
		 Set(99, start.ToString("yyyy-MM-dd")), Set(117, end.ToString("yyyy-MM-dd")), .. more, Command];

	private async Task<(string, aeTable)> RunAsync(List<string> lines)
	{
		string err = await core.AeHelper.RunScriptAsync(lines, false, new CancellationTokenSource());
		return (err, core.AeHelper.Tables["ᴁ Current Table"]);
	}

	// The stand-in's web rows of the site and range that pass the filter, summed by date and query.
	private Dictionary<(string, string), (double Clicks, double Impressions)> Expected(DateTime start, DateTime end, Func<GoogleApi.Row, bool> filter) =>
		google.Data.Rows.Where(r => r.Site == Site && r.SearchType == "web" && r.Date >= start && r.Date <= end && filter(r))
			.GroupBy(r => (r.Date.ToString("yyyy-MM-dd"), r.Query)).ToDictionary(g => g.Key, g => (g.Sum(r => r.Clicks), g.Sum(r => r.Impressions)));

	// Signs in at the stand-in as the browser would (authorisation code, then tokens) and stores the tokens encrypted as AeqJzB keeps them.
	private async Task<string> SignInAsync(string email, DateTime expiry)
	{
		string clientId = aeCore.AeDecrypt(string.Concat(aeCore.AeStrings.Skip(358).Take(5)));
		using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
		var redirect = (await http.GetAsync(google.BaseUrl + "/o/oauth2/v2/auth?response_type=code&redirect_uri=http://127.0.0.1/&login_hint=" + email
			+ "&client_id=" + Uri.EscapeDataString(clientId) + "&scope=" + Uri.EscapeDataString(aeCore.AeStrings[366]))).Headers.Location;
		string code = Uri.UnescapeDataString(redirect.Query.Split('&')[0].Substring("?code=".Length));
		var answer = await http.PostAsync(google.BaseUrl + "/token", new FormUrlEncodedContent(new Dictionary<string, string>
			{ ["code"] = code, ["grant_type"] = "authorization_code", ["client_id"] = clientId, ["redirect_uri"] = "http://127.0.0.1/" }));
		var tokens = aeCore.AeJsonToDictionary(await answer.Content.ReadAsStringAsync());
		string account = "gsc-" + Guid.NewGuid().ToString("N")[..8] + "@example.com";
		await core.DatabaseService.SaveSettingAsync(account, aeCore.AeEncrypt(tokens["access_token"].ToString()));
		await core.DatabaseService.SaveSettingAsync(account + aeCore.AeStrings[354], aeCore.AeEncrypt(expiry.ToString(aeCore.AeStrings[81])));
		await core.DatabaseService.SaveSettingAsync(account + aeCore.AeStrings[355], aeCore.AeEncrypt(tokens["refresh_token"].ToString()));
		GoogleAccounts.Store.Clear();
		return account;
	}
}
