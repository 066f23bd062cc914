using AngleSharp.Dom;
using Microsoft.Extensions.DependencyInjection;
using PririTia.alleLix;

namespace PririTia.Tests;

// New Query and Edit as the program runs them, behind the licence check: the engine's call with the connector's menu entry opens the
// Search Analytics window, the query runs against the stand-in for Google, the Quick Functions window shapes the table.
public class SearchAnalyticsTests : IAsyncLifetime
{
	static List<string> g => aeCore.AeStrings;
	const string Site = "https://www.example.com/";
	GoogleApi.Server google;
	BunitContext ctx;
	aeCore core;
	IRenderedComponent<MainRouter> page;
	string account, folder = Directory.CreateTempSubdirectory("sa").FullName;

	public async Task InitializeAsync()
	{
		google = await GoogleApi.Server.StartAsync();
		Environment.SetEnvironmentVariable("PRIRITIA_GOOGLE_BASE_URL", google.BaseUrl);
		ctx = TestHost.Context();
		core = ctx.Services.GetRequiredService<aeCore>();
		aeCore.AeWindowQueue.Clear();
		aeCore.AeMauiWindowQueue.Clear();
		foreach (string key in (await core.DatabaseService.GetSettingsAsync()).Keys) await core.DatabaseService.DeleteSettingAsync(key);
		account = await StoreAccountAsync("owner@example.com");
		page = TestHost.Page(ctx);
	}

	public async Task DisposeAsync()
	{
		Environment.SetEnvironmentVariable("PRIRITIA_GOOGLE_BASE_URL", null);
		ctx.Dispose();
		await google.DisposeAsync();
		Directory.Delete(folder, true);
	}

	// Signs in at the stand-in as a browser would and keeps the tokens encrypted, as AeqJzB stores them.
	async Task<string> StoreAccountAsync(string email)
	{
		string clientId = aeCore.AeDecrypt(string.Concat(g.Skip(358).Take(5)));
		using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
		var back = (await http.GetAsync(google.BaseUrl + "/o/oauth2/v2/auth?response_type=code&redirect_uri=http://127.0.0.1/&login_hint=" + email
			+ "&client_id=" + Uri.EscapeDataString(clientId) + "&scope=" + Uri.EscapeDataString(g[366]))).Headers.Location;
		var answer = await http.PostAsync(google.BaseUrl + "/token", new FormUrlEncodedContent(new Dictionary<string, string>
			{ ["code"] = Uri.UnescapeDataString(back.Query.Split('&')[0][6..]), ["grant_type"] = "authorization_code", ["client_id"] = clientId, ["redirect_uri"] = "http://127.0.0.1/" }));
		var tokens = aeCore.AeJsonToDictionary(await answer.Content.ReadAsStringAsync());
		string name = email.Split('@')[0] + "-" + Guid.NewGuid().ToString("N")[..8];
		await core.DatabaseService.SaveSettingAsync(name, aeCore.AeEncrypt(tokens["access_token"].ToString()));
		await core.DatabaseService.SaveSettingAsync(name + g[354], aeCore.AeEncrypt(DateTime.Now.AddHours(1).ToString(g[81])));
		await core.DatabaseService.SaveSettingAsync(name + g[355], aeCore.AeEncrypt(tokens["refresh_token"].ToString()));
		GoogleAccounts.Store.Clear();
		return name;
	}

	// Waits for the engine to open the window at the address and shows it; the page loads on its first render.
	void Opened(string url)
	{
		Assert.True(SpinWait.SpinUntil(() => aeCore.AeWindowQueue.ContainsKey(url), 10000), url);
		page.WaitForAssertion(() => Assert.Contains(url == g[88] ? "Quick Functions" : "Google Search Analytics", page.Markup), TimeSpan.FromSeconds(10));
		page.WaitForAssertion(() => Assert.DoesNotContain("spinner-border", page.Markup), TimeSpan.FromSeconds(30));
	}

	// Waits until the handler is done, and the renders queued behind it too.
	void Idle()
	{
		page.WaitForAssertion(() => Assert.DoesNotContain("spinner-border", page.Markup), TimeSpan.FromSeconds(30));
		for (int i = 0; i < 2; i++) ctx.Renderer.Dispatcher.InvokeAsync(() => { }).Wait();
	}
	void Click(string button) { page.FindAll("button").First(b => b.TextContent.Trim() == button).Click(); Idle(); }
	// Picks the option in the first list that offers it.
	void Pick(string option, int skip = 0)
	{
		var select = page.FindAll("select").Where(s => s.QuerySelectorAll("option").Any(o => o.TextContent == option)).ElementAt(skip);
		select.Change(select.QuerySelectorAll("option").First(o => o.TextContent == option).GetAttribute("value"));
		Idle();
	}
	void Check(string label) { page.FindAll("label.e-checkbox-wrapper").First(l => l.TextContent.Trim() == label).QuerySelector("input").Change(true); Idle(); }
	void Input(string selector, int i, object value) { page.FindAll(selector)[i].Change(value); Idle(); }

	// Account, site, the dimensions query and device, a date range and the query filter "contains pizza".
	void ChooseQuery(DateTime start, DateTime end)
	{
		Pick(Site);
		Pick("Query");
		Pick("Device", 1);
		Click("Date Range");
		Check("Start");
		Input("input[type=radio][value='" + g[99] + "']", 0, g[99]);
		Input("input.e-datetimepicker", 0, start.ToString("yyyy-MM-ddTHH:mm"));
		Check("End");
		Input("input[type=radio][value='" + g[117] + "']", 0, g[117]);
		Input("input.e-datetimepicker", 1, end.ToString("yyyy-MM-ddTHH:mm"));
		Pick(g[1659]);
		var filter = page.FindAll("select").First(s => s.QuerySelectorAll("option").Any(o => o.TextContent == g[1659]));
		filter.ParentElement.NextElementSibling.QuerySelector("input").Change("pizza");
		Idle();
	}

	// New Query up to the Quick Functions window: the window opens, the query is chosen and OK runs it.
	Task<aeQueryRecord> ChosenQuery(DateTime start, DateTime end)
	{
		var run = core.AeHelper.RunAsync(core.AeMenuItems[0].Id, new CancellationTokenSource());
		Opened(g[1162]);
		ChooseQuery(start, end);
		Click("OK");
		Opened(g[88]);
		return run;
	}

	// Sorts by Clicks descending and writes to folder/out in the Quick Functions window, and presses OK.
	async Task<aeQueryRecord> ShapeAsync(Task<aeQueryRecord> run)
	{
		var sort = page.FindAll("fieldset")[1].QuerySelector("select");
		sort.Change(sort.QuerySelectorAll("option").First(o => o.TextContent == "Clicks").GetAttribute("value"));
		Idle();
		Click("Descending");
		Output("out");
		Click("OK");
		return await run.WaitAsync(TimeSpan.FromSeconds(20));
	}

	// The Quick Functions window's output: the test's folder and the file.
	void Output(string file)
	{
		page.FindAll(".e-acrdn-panel").Last().QuerySelectorAll("input.e-input")[0].Change(folder);
		page.FindAll(".e-acrdn-panel").Last().QuerySelectorAll("input.e-input")[2].Change(file);
	}

	static string Csv(string s) => s.Contains('"') ? "\"" + s.Replace("\"", "\"\"") + "\"" : s;

	[Fact]
	public async Task NewQueryRunsTheWindowsQueryAndQuickFunctionsWriteItsRowsToTheKeptQuerysFile()
	{
		DateTime end = DateTime.Today.AddDays(-3), start = end.AddDays(-6);
		var run = core.AeHelper.RunAsync(core.AeMenuItems[0].Id, new CancellationTokenSource());
		Opened(g[1162]);

		var selects = page.FindAll("select");
		Assert.Equal(account, selects[0].QuerySelector("option[selected]").TextContent);
		Assert.Equal(new[] { "sc-domain:example.org", Site }, selects[1].QuerySelectorAll("option").Select(o => o.TextContent));
		Assert.Equal(new[] { "Clicks", "Impressions" }, page.FindAll(".e-listbox-container")[1].QuerySelectorAll(".e-list-item").Select(e => e.TextContent));
		ChooseQuery(start, end);
		Click("OK");
		Opened(g[88]);
		Assert.Equal(new[] { "Query", "Device", "Clicks", "Impressions" }, core.AeHelper.Tables["ᴁ Current Table"].ColumnNames.Values);
		var record = await ShapeAsync(run);

		Assert.Equal(aeCore.AeOk, record.Status);
		Assert.Equal(Path.Combine(folder, "out"), record.FilePath);
		Assert.Contains(g[1573] + g[1659] + "\n" + g[1574] + "pizza", record.Function.Replace("\r", ""));
		var lines = File.ReadAllLines(record.Aeq6vV4q);
		Assert.Equal("Query,Device,Clicks,Impressions", lines[0]);
		var expected = google.Data.Rows.Where(r => r.Site == Site && r.SearchType == "web" && r.Date >= start && r.Date <= end && r.Query.Contains("pizza"))
			.GroupBy(r => (r.Query, r.Device)).Select(x => Csv(x.Key.Query) + "," + x.Key.Device[0] + x.Key.Device[1..].ToLower() + "," + x.Sum(r => r.Clicks) + "," + x.Sum(r => r.Impressions));
		Assert.Equal(expected.Order(), lines.Skip(1).Order());
		var clicks = lines.Skip(1).Select(l => double.Parse(l.Split(',')[^2])).ToList();
		Assert.Equal(clicks.OrderByDescending(c => c), clicks);

		await core.DatabaseService.InsertQueryAsync(record);
		Assert.Contains(await core.DatabaseService.GetQueriesAsync(), q => q.FilePath == record.FilePath && q.Function == record.Function);
	}

	// Load Query on the query page, behind its licence check: the windows run the saved blocks, and the page shown after them lists the kept query.
	[Fact]
	public async Task LoadQueryKeepsTheQueryWhichTheListShownAfterTheWindowsHasWithItsFileAndFolder()
	{
		DateTime end = DateTime.Today.AddDays(-3), start = end.AddDays(-6);
		var saved = await ShapeAsync(ChosenQuery(start, end));
		string file = Path.Combine(folder, "saved" + g[1252]);
		File.WriteAllLines(file, [g[1253], saved.Function, saved.Sort, saved.WriteToTextFile]);
		await page.InvokeAsync(() => core.AeOpenHtmlWindow("/query"));
		TestHost.Shown(ctx, page, "/query");

		var load = QueryPageTests.Act(page, core, g[1255]);
		page.WaitForElement(".ae-picker");
		Microsoft.Maui.Storage.PickerDialog.Answer(file);
		Opened(g[1162]);
		Click("OK");
		Opened(g[88]);
		// Load leaves the output's folder and file to be chosen again.
		Output("loaded");
		Click("OK");
		await load.WaitAsync(TimeSpan.FromSeconds(20));
		Assert.Contains(await core.DatabaseService.GetQueriesAsync(), q => q.FilePath == Path.Combine(folder, "loaded"));
		page.WaitForAssertion(() => Assert.Contains(page.FindAll(".e-grid tbody tr"), r => r.QuerySelectorAll("td").Take(2).Select(td => td.TextContent.Trim()).SequenceEqual(["loaded", folder])), TimeSpan.FromSeconds(5));
	}

	[Fact]
	public async Task CancelEndsTheNewQueryWithNothingStored()
	{
		int kept = (await core.DatabaseService.GetQueriesAsync()).Count;
		var run = core.AeHelper.RunAsync(core.AeMenuItems[0].Id, new CancellationTokenSource());
		Opened(g[1162]);
		Click("Cancel");

		var record = await run.WaitAsync(TimeSpan.FromSeconds(10));
		Assert.Equal(g[0], record.Status);
		Assert.Null(record.Function);
		Assert.False(aeCore.AeWindowQueue.ContainsKey(g[88]));
		Assert.Equal(kept, (await core.DatabaseService.GetQueriesAsync()).Count);
	}

	[Fact]
	public async Task EditOpensTheWindowWithTheKeptQuerysChoicesAndRunsItAgain()
	{
		DateTime end = DateTime.Today.AddDays(-3), start = end.AddDays(-6);
		var kept = await ShapeAsync(ChosenQuery(start, end));
		File.Delete(kept.Aeq6vV4q);

		var run = core.AeHelper.RunAsync(kept, new CancellationTokenSource());
		Opened(g[1162]);
		string Selected(int i) => page.FindAll("select")[i].QuerySelector("option[selected]")?.TextContent;
		Assert.Equal(account, Selected(0));
		Assert.Equal(Site, Selected(1));
		Assert.Equal(new[] { "Query", "Device" }, page.FindAll(".e-listbox-container")[0].QuerySelectorAll(".e-list-item").Select(e => e.TextContent));
		Assert.Equal("true", page.FindAll("button[role=tab]")[1].GetAttribute("aria-selected"));
		Assert.All(new[] { g[99], g[117] }, v => Assert.True(page.Find("input[type=radio][value='" + v + "']").HasAttribute("checked")));
		Assert.Equal(new[] { start, end }.Select(d => d.ToString("yyyy-MM-ddTHH:mm")), page.FindAll("input.e-datetimepicker").Select(e => e.GetAttribute("value")));
		Assert.Contains(page.FindAll("option[selected]"), o => o.TextContent == g[1659]);
		Assert.Contains(page.FindAll("input.e-input"), e => e.GetAttribute("value") == "pizza");

		Click("OK");
		Opened(g[88]);
		Click("OK");
		var edited = await run.WaitAsync(TimeSpan.FromSeconds(20));
		Assert.Equal(aeCore.AeOk, edited.Status);
		Assert.Equal(kept.Function, edited.Function);
		Assert.True(File.Exists(kept.Aeq6vV4q));
	}

	[Fact]
	public async Task AnAccountGivenAsValueLoadsItsOwnSitesAndIsTheQuerysAccount()
	{
		await StoreAccountAsync("analyst@example.com");
		var run = core.AeHelper.RunAsync(core.AeMenuItems[0].Id, new CancellationTokenSource());
		Opened(g[1162]);
		Assert.Equal(new[] { "sc-domain:example.org" }, page.FindAll("select")[1].QuerySelectorAll("option").Select(o => o.TextContent));

		Input("input.e-input", 0, account);
		page.WaitForAssertion(() => Assert.Equal(new[] { "sc-domain:example.org", Site }, page.FindAll("select")[1].QuerySelectorAll("option").Select(o => o.TextContent)));
		Pick(Site);
		Click("OK");
		Opened(g[88]);
		Click("Cancel");
		var record = await run.WaitAsync(TimeSpan.FromSeconds(10));
		Assert.Contains(g[1550] + "\n" + g[1551] + account + "\n" + g[1553] + Site, record.Function.Replace("\r", ""));
	}

	[Fact]
	public async Task FieldsAreListedOnceAndRemovedAndASortRuleOrdersTheFetchedRows()
	{
		var run = core.AeHelper.RunAsync(core.AeMenuItems[0].Id, new CancellationTokenSource());
		Opened(g[1162]);
		Pick(Site);
		foreach (string field in new[] { "Query", "Page", "Query" }) Pick(field);
		page.FindAll(".e-listbox-container")[0].QuerySelectorAll(".e-list-item")[1].Click();
		page.FindAll("button[title=delete]")[1].Click();
		Idle();
		Assert.Equal(new[] { "Query" }, page.FindAll(".e-listbox-container")[0].QuerySelectorAll(".e-list-item").Select(e => e.TextContent));
		Pick("Clicks", 1);
		Click("Ascending");
		Assert.Equal(g[1666] + " clicks", page.FindAll(".e-listbox-container")[2].QuerySelector(".e-list-item").TextContent);

		Click("OK");
		Opened(g[88]);
		Assert.Contains(g[1624] + g[1666] + " clicks", core.AeHelper.CurrentRecord.Function);
		var table = core.AeHelper.Tables["ᴁ Current Table"];
		var clicks = table.NumberColumns[table.ColumnNames.Single(h => h.Value == "Clicks").Key];
		Assert.True(clicks.Length > 1);
		Assert.Equal(clicks.Order(), clicks);
		Click("Cancel");
		await run.WaitAsync(TimeSpan.FromSeconds(10));
	}

	[Fact]
	public async Task CancelLoginStopsTheSignInAndKeepsTheAccounts()
	{
		var run = core.AeHelper.RunAsync(core.AeMenuItems[0].Id, new CancellationTokenSource());
		Opened(g[1162]);
		page.Find("button[title=add]").Click();
		page.WaitForAssertion(() => Assert.StartsWith(google.BaseUrl + "/o/oauth2/v2/auth?", page.Find("input.e-input").GetAttribute("value")), TimeSpan.FromSeconds(10));
		Click("Cancel Login");

		Assert.StartsWith("!", page.Find(".aewiz-header").TextContent.Replace("Google Search Analytics", ""));
		Assert.Contains(account, page.FindAll("select")[0].QuerySelectorAll("option").Select(o => o.TextContent));
		Assert.Equal(new[] { account, account + g[354], account + g[355] }, (await core.DatabaseService.GetSettingsAsync()).Keys.Order());
		Click("Cancel");
		Assert.Equal(g[0], (await run.WaitAsync(TimeSpan.FromSeconds(10))).Status);
	}

	// The collection of data sources reports an item's change; once cleared, a former item's change reports nothing.
	[Fact]
	public void AClearedDataSourceCollectionNoLongerReportsItsFormerItems()
	{
		var item = new WebmasterToolsDataSource();
		var list = new PririTia.aeConnector.ObservableItemCollection<WebmasterToolsDataSource> { item };
		int changes = 0;
		list.CollectionChanged += (s, e) => changes++;
		item.Text = "a";
		Assert.Equal(1, changes);

		list.Clear();
		changes = 0;
		item.Text = "b";
		Assert.Equal(0, changes);
	}
}
