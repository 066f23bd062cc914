using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace PririTia.Tests;

// The query list page as Index opens it; the row buttons' work is called as OnQueryAction calls it once the licence check has passed.
public class QueryPageTests
{
	static readonly string NL = Environment.NewLine;
	static List<string> g => aeCore.AeStrings;
	static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	internal static async Task<aeCore> EmptyDatabase(BunitContext ctx)
	{
		var core = ctx.Services.GetRequiredService<aeCore>();
		foreach (var r in await core.DatabaseService.GetQueriesAsync()) await core.DatabaseService.DeleteQueryAsync(r);
		return core;
	}

	static async Task<IRenderedComponent<MainRouter>> Open(BunitContext ctx, aeCore core)
	{
		var app = TestHost.Page(ctx);
		await app.InvokeAsync(() => core.AeOpenHtmlWindow("/query"));
		// The page is busy until its first render's licence and version requests have failed.
		app.WaitForAssertion(() => Assert.Empty(app.FindAll(".spinner-border")), Wait);
		return app;
	}

	static QueryPage Page(IRenderedComponent<MainRouter> app) => app.FindComponent<QueryPage>().Instance;

	// What OnQueryAction does once the licence check has passed: the button's work, then (its finally) the sheet closed and the page drawn.
	internal static Task Act(IRenderedComponent<MainRouter> app, aeCore core, string button) => app.InvokeAsync(async () =>
	{
		using var guard = new OperationScope(core.AeLinkedCanceller);
		await Page(app).RunQueryAction(button, guard);
		Page(app).ClearSheet();
	});

	static Task Select(IRenderedComponent<MainRouter> app, string name) =>
		app.InvokeAsync(() => app.FindAll(".e-grid tbody tr").First(r => r.TextContent.Contains(name)).Click());

	[Fact]
	public async Task TheListShowsStoredQueriesSelectPreviewsTheOutputAndRemoveDeletes()
	{
		using var ctx = TestHost.Context();
		var core = await EmptyDatabase(ctx);
		string output = Path.Combine(TestHost.Home, "out.csv");
		File.WriteAllLines(output, Enumerable.Range(1, 60).Select(i => "line " + i));
		await core.DatabaseService.InsertQueryAsync(new aeQueryRecord { FilePath = "/k/kept.csv", Aeq6vV4q = output });
		await core.DatabaseService.InsertQueryAsync(new aeQueryRecord { FilePath = "/k/gone.csv" });
		var app = await Open(ctx, core);
		Assert.Equal(2, app.FindAll(".e-grid tbody tr").Count);

		await Select(app, "kept.csv");
		string preview = app.Find("pre").TextContent;
		Assert.StartsWith(g[1242], preview);
		Assert.Contains("line 50" + NL, preview);
		Assert.DoesNotContain("line 51", preview);
		Assert.EndsWith(g[65] + NL, preview);
		await Select(app, "kept.csv");
		Assert.Empty(app.Find("pre").TextContent);

		await Select(app, "gone.csv");
		await Act(app, core, "Remove");
		Assert.Equal(["kept.csv"], (await core.DatabaseService.GetQueriesAsync()).Select(r => r.Name));
		app.WaitForAssertion(() => Assert.DoesNotContain("gone.csv", app.Find(".e-grid").TextContent), Wait);
	}

	[Fact]
	public async Task EveryButtonButTheListOpensTheLicenceWindowWhileUnlicensedAndChangesNothing()
	{
		using var ctx = TestHost.Context();
		var core = await EmptyDatabase(ctx);
		await core.DatabaseService.InsertQueryAsync(new aeQueryRecord { FilePath = "/k/kept.csv" });
		var app = await Open(ctx, core);
		await Select(app, "kept.csv");
		var nm = ctx.Services.GetRequiredService<NavigationManager>();
		var click = app.FindAll("button").First(b => b.TextContent == "Remove").ClickAsync(new());
		app.WaitForAssertion(() => Assert.EndsWith(g[1234], nm.Uri), Wait);
		await aeCore.AeWindowQueue[g[1234]].Close();
		await click;
		Assert.EndsWith("/query", nm.Uri);
		Assert.Single(await core.DatabaseService.GetQueriesAsync());
	}

	[Fact]
	public async Task RefreshRunsTheQueryScriptsOverTheCurrentTableAndStoresStatusLastRunAndOutput()
	{
		using var ctx = TestHost.Context();
		var core = await EmptyDatabase(ctx);
		string folder = Directory.CreateDirectory(Path.Combine(TestHost.Home, "refresh")).FullName;
		string Param(int name, string value) => g[230] + g[name] + "=" + value;
		await core.DatabaseService.InsertQueryAsync(new aeQueryRecord
		{
			FilePath = Path.Combine(folder, "top.csv"),
			Function = string.Join(NL, "FUNCTION " + g[237], Param(315, g[98]), Param(316, g[98]), Param(317, "2"), g[87] + g[237]),
			WriteToTextFile = string.Join(NL, "FUNCTION " + g[238], Param(318, folder), Param(319, "top"), Param(320, g[324]), g[87] + g[238]),
		});
		var app = await Open(ctx, core);
		var table = new aeTable();
		table.addColumn(["a", "b", "c"], "Page");
		table.addColumn([3, 2, 1], "Clicks");
		core.AeHelper.Tables["ᴁ Current Table"] = table;
		DateTime before = DateTime.Now;

		await Select(app, "top.csv");
		await Act(app, core, "Refresh");

		var stored = Assert.Single(await core.DatabaseService.GetQueriesAsync());
		Assert.InRange(stored.LastRun, before, DateTime.Now);
		Assert.Equal(Path.Combine(folder, "top.csv"), stored.Aeq6vV4q);
		Assert.Equal(["Page,Clicks", "a,3", "b,2"], File.ReadAllLines(stored.Aeq6vV4q));
		Assert.Empty(app.Find(".ae-text-red").TextContent);
		Assert.Equal(aeCore.AeOk, stored.Status);
	}

	[Fact]
	public async Task ScheduleStoresWhatTheScheduleWindowWasGivenAndCancelKeepsTheRecord()
	{
		using var ctx = TestHost.Context();
		var core = await EmptyDatabase(ctx);
		await core.DatabaseService.InsertQueryAsync(new aeQueryRecord { FilePath = "/k/daily.csv", ScheduleType = "Weekly", ScheduleTime = "Mon 06:00" });
		var app = await Open(ctx, core);

		async Task Schedule(string type, string time, string button)
		{
			await Select(app, "daily.csv");
			var act = Act(app, core, "Schedule");
			app.WaitForAssertion(() => Assert.Contains("Schedule type", app.Markup), Wait);
			Assert.Equal("Weekly", app.FindAll("input")[0].GetAttribute("value"));
			await app.InvokeAsync(() => app.FindAll("input")[0].Input(type));
			await app.InvokeAsync(() => app.FindAll("input")[1].Input(time));
			await app.InvokeAsync(() => app.FindAll("button").First(b => b.TextContent == button).Click());
			await act;
			app.WaitForAssertion(() => Assert.NotNull(app.FindComponent<QueryPage>()), Wait);
		}
		await Schedule("Daily", "07:30", "Cancel");
		var stored = Assert.Single(await core.DatabaseService.GetQueriesAsync());
		Assert.Equal(("Weekly", "Mon 06:00"), (stored.ScheduleType, stored.ScheduleTime));

		await Schedule("Daily", "07:30", "OK");
		stored = Assert.Single(await core.DatabaseService.GetQueriesAsync());
		Assert.Equal(("Daily", "07:30"), (stored.ScheduleType, stored.ScheduleTime));
		app.WaitForAssertion(() => Assert.Contains("07:30", app.Find(".e-grid").TextContent), Wait);
	}

	[Fact]
	public async Task SaveQueryWritesTheBlocksBesideTheOutputAndLoadQueryReadsThemBackIntoTheEditor()
	{
		using var ctx = TestHost.Context();
		var core = await EmptyDatabase(ctx);
		string path = Path.Combine(TestHost.Home, "saved.csv");
		string function = string.Join(NL, "FUNCTION Import", g[230] + "site=example", g[87] + "Nowhere.Rows");
		string pivot = string.Join(NL, "FUNCTION " + g[233], g[230] + "x=1", g[1258]);
		string write = string.Join(NL, "FUNCTION " + g[238], g[1264] + "out", g[1263]);
		await core.DatabaseService.InsertQueryAsync(new aeQueryRecord { FilePath = path, Function = function, Pivot = pivot, WriteToTextFile = write });
		var app = await Open(ctx, core);

		await Select(app, "saved.csv");
		var save = Act(app, core, "Save");
		app.WaitForAssertion(() => Assert.Contains(g[1254] + path + g[1252], app.Find(".e-dialog").TextContent), Wait);
		app.Find(".e-dialog button").Click();
		await save;
		Assert.Equal(string.Join(NL, g[1253], function, pivot, write, ""), File.ReadAllText(path + g[1252]));

		// Load: the picker gets the file; its blocks go to the editor, which here has no connector "Nowhere": nothing is stored.
		var load = Act(app, core, "Load");
		app.WaitForAssertion(() => Assert.NotNull(app.Find(".ae-picker")), Wait);
		Microsoft.Maui.Storage.PickerDialog.Answer(path + g[1252]);
		await load;
		app.WaitForAssertion(() => Assert.Contains("Nowhere", app.Find(".ae-text-red").TextContent), Wait);
		Assert.Single(await core.DatabaseService.GetQueriesAsync());
	}

	[Fact]
	public async Task TheSheetShowsTheCurrentTableWithWholeNumbersAndTheStatusLogColoursAndCopiesThePagesLog()
	{
		using var ctx = TestHost.Context();
		var core = await EmptyDatabase(ctx);
		var app = await Open(ctx, core);
		var table = new aeTable();
		table.addColumn(["x<y", "b", "c", "d"], "Name");
		table.addColumn([-1234567, 0.00001234, 3e9, 1234.5678], "Value");
		table.addColumn([new DateTime(2024, 5, 6), null, null, null], "Day");
		core.AeHelper.Tables["ᴁ Current Table"] = table;

		await app.InvokeAsync(() => Page(app).ShowSheet());
		Assert.Equal("Value", app.Find("#sheetgrid #B1").TextContent);
		Assert.Equal(["-1234567", "1.234E-05", "3000000000", "1234.57"], app.FindAll("#sheetgrid div.ae-cell-number").Select(c => c.TextContent));
		Assert.Equal("x<y", app.Find("#sheetgrid #A2").TextContent);
		Assert.Equal("2024-05-06", app.Find("#sheetgrid #C2.ae-cell-date").TextContent);
		Assert.Equal(51, app.FindAll("#sheetgrid tr").Count);
		await app.InvokeAsync(() => Page(app).ClearSheet());
		Assert.Empty(app.FindAll("#sheetgrid"));
		Assert.Equal(0, core.AeHelper.Tables["ᴁ Current Table"].RowCount);

		await app.InvokeAsync(() => { core.AeReadyFlag(g[66] + "boom"); return core.AeRefreshQueryPage(); });
		Assert.Contains("background-color:" + g[1291], app.Find("select").GetAttribute("style"));
		await app.Find("select").ChangeAsync(new());
		string copied = Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard.Default.Text;
		Assert.EndsWith(g[66] + "boom" + NL, copied);
	}
}
