using AngleSharp.Dom;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;

namespace PririTia.Tests;

// The Quick Functions window, opened as the engine opens it: a popup window registered under its address,
// on the engine's current table and record.
public class QuickFunctionsTests
{
	static readonly string NL = Environment.NewLine, S = aeCore.AeContinuation;
	static List<string> g => aeCore.AeStrings;

	sealed class Window : IDisposable
	{
		public BunitContext Ctx = TestHost.Context();
		public aeQuery Engine;
		public PopupWindow Popup;
		public aeQueryRecord Record;
		public IRenderedComponent<MainRouter> App;
		public IRenderedComponent<QuickFunctions> Page;
		public string Folder = Directory.CreateTempSubdirectory("qf").FullName;

		public Window(aeQueryRecord record = null)
		{
			App = TestHost.Page(Ctx);
			Engine = Ctx.Services.GetRequiredService<aeCore>().AeHelper;
			var t = new aeTable();
			t.addColumn(new[] { "a", "a", "b", "b", "c", "d" }, "Query");
			t.addColumn(new[] { "us", "uk", "us", "uk", "us", "us" }, "Country");
			t.addColumn(new double?[] { 1, 2, 3, 4, 5, 6 }, "Clicks");
			Engine.Tables["ᴁ Current Table"] = t;
			Engine.CurrentRecord = Record = record ?? new aeQueryRecord();
			Popup = new PopupWindow(Engine, "/quickfunctions", new List<string>(), new CancellationTokenSource());
			aeCore.AeWindowQueue["/quickfunctions"] = Popup;
			Ctx.Services.GetRequiredService<NavigationManager>().NavigateTo("/quickfunctions");
			App.WaitForAssertion(() => Page = App.FindComponent<QuickFunctions>());
			Idle();
		}

		// Waits until the handler is done, and the renders queued behind it too.
		public void Idle()
		{
			Page.WaitForAssertion(() => Assert.DoesNotContain("spinner-border", Page.Markup), TimeSpan.FromSeconds(10));
			for (int i = 0; i < 2; i++) Ctx.Renderer.Dispatcher.InvokeAsync(() => { }).Wait();
		}
		public void Click(IElement button, bool wait = true) { button.Click(); if (wait) Idle(); }
		public IElement Button(string text) => Page.FindAll("button").First(b => b.TextContent.Trim() == text);
		public IElement Fieldset(int i) => Page.FindAll("fieldset")[i];
		public IElement Item(string text) => Page.FindAll(".e-list-item").First(e => e.TextContent.Trim() == text);
		public IEnumerable<string> Items(int list) => Page.FindAll(".e-listbox-container")[list].QuerySelectorAll(".e-list-item").Select(e => e.TextContent.Trim());
		public IElement WriteInput(int i) => Page.FindAll(".e-acrdn-panel").Last().QuerySelectorAll("input.e-input")[i];
		public string Status => Page.Find(".aewiz-header").TextContent;
		public bool Closed => Popup.ClosedSignal.CurrentCount == 1;
		public aeTable Table => Engine.Tables["ᴁ Current Table"];
		public string Column(string header)
		{
			var t = Table;
			int c = t.ColumnNames.First(h => h.Value == header).Key;
			return t.ColumnTypes[c] == 1 ? string.Join(",", t.StringColumns[c]) : string.Join(",", t.NumberColumns[c]);
		}

		// Pivot on Country, keep "Query <> b", sort by "us" descending, top 2: the choices the window offers for each function.
		public void SetFunctions()
		{
			Page.Find("select").Change(Page.Find("select").QuerySelectorAll("option").First(o => o.TextContent == "Country").GetAttribute("value"));
			Idle();
			Fieldset(0).QuerySelectorAll("select")[1].Change(Fieldset(0).QuerySelectorAll("option").First(o => o.TextContent == g[151]).GetAttribute("value"));
			Fieldset(0).QuerySelector("input.e-input").Change("b");
			Click(Button("Add"));
			Fieldset(1).QuerySelector("select").Change(Fieldset(1).QuerySelectorAll("option").First(o => o.TextContent == "us").GetAttribute("value"));
			Click(Button("Descending"));
			Fieldset(2).QuerySelector("input").Change("2");
		}

		public void Dispose()
		{
			aeCore.AeWindowQueue.TryRemove("/quickfunctions", out _);
			Ctx.Dispose();
			Directory.Delete(Folder, true);
		}
	}

	[Fact]
	public void OpensOnTheQueryTableWithTheRecordsScriptsInItsSections()
	{
		var record = new aeQueryRecord
		{
			Sort = "FUNCTION " + g[236] + NL + g[1347] + "Clicks" + S + g[135] + S + g[313] + NL + g[1261],
			Top = g[1350] + "3" + NL + g[1351] + NL + g[1352] + NL + g[1349] + "3" + NL + g[1262],
			WriteToTextFile = "FUNCTION " + g[1358] + "data.csv" + NL + g[1264] + "/x" + NL + g[1355] + "dd.MM.yyyy" + NL + g[1265] + "data.csv" + NL + g[1359] + NL + g[1263]
		};
		using var w = new Window(record);

		Assert.Equal(new[] { g[1292], "Query", "Country", "Clicks" }, w.Page.Find("select").QuerySelectorAll("option").Select(o => o.TextContent));
		Assert.Equal(new[] { "Query", "Country", "Clicks" }, w.Fieldset(0).QuerySelector("select").QuerySelectorAll("option").Select(o => o.TextContent));
		Assert.Equal(new[] { "Clicks" + S + g[135] + S + g[313] }, w.Items(1));
		Assert.Equal("3", w.Fieldset(2).QuerySelector("input").GetAttribute("value"));
		Assert.Equal(new[] { "/x", "dd.MM.yyyy", "data.csv" }, Enumerable.Range(0, 3).Select(i => w.WriteInput(i).GetAttribute("value")));
		Assert.Equal(g[326], w.Page.FindAll("select").Last().QuerySelector("option[selected]").TextContent);
		Assert.Contains("Example file name: data.csv", w.Page.Markup.Replace("\r\n", ""));
		// the record's functions already shape the preview
		Assert.Equal("d,c,b", w.Column("Query"));
		Assert.Equal("6,5,4", w.Column("Clicks"));
	}

	[Fact]
	public void PivotFilterSortAndTopSetInTheWindowGiveThePreviewOnRefresh()
	{
		using var w = new Window();
		w.SetFunctions();
		Assert.Equal("2", w.Fieldset(2).QuerySelector("input").GetAttribute("value"));
		Assert.Equal("d,c,a", w.Column("Query"));

		w.Click(w.Page.Find("button.ae-button-refresh"));

		Assert.Equal(new[] { "Query", "us", "uk" }, w.Table.ColumnNames.Values);
		Assert.Equal("d,c", w.Column("Query"));
		Assert.Equal("6,5", w.Column("us"));
		Assert.Equal(",", w.Column("uk"));
		Assert.DoesNotContain("!", w.Status);
	}

	[Fact]
	public void OkWritesTheFileAndFillsTheRecord()
	{
		using var w = new Window();
		w.SetFunctions();
		w.WriteInput(0).Change(w.Folder);
		w.WriteInput(2).Change("out");

		w.Click(w.Button("OK"));

		string file = Path.Combine(w.Folder, "out.csv");
		Assert.Equal(new[] { "Query,us,uk", "d,6,", "c,5," }, File.ReadAllLines(file));
		Assert.True(w.Closed);
		var r = w.Record;
		Assert.Equal(Path.Combine(w.Folder, "out"), r.FilePath);
		Assert.Equal(file, r.Aeq6vV4q);
		Assert.Equal(aeCore.AeOk, r.Status);
		Assert.True(DateTime.Now - r.LastRun < TimeSpan.FromMinutes(1));
		Assert.Contains(g[1315] + "Country", r.Pivot);
		Assert.Null(r.Arrange);
		Assert.Contains(g[1341] + "Query" + S + g[151] + S + "b", r.Filter);
		Assert.Contains(g[1347] + "us" + S + g[135] + S + g[313], r.Sort);
		Assert.EndsWith(g[1349] + "2" + NL + g[1262], r.Top);
		Assert.Contains(g[1264] + w.Folder, r.WriteToTextFile);
	}

	[Fact]
	public void OkWithABlankFileNameKeepsTheWindowOpenWithTheMessage()
	{
		using var w = new Window();
		w.WriteInput(2).Change("  ");
		w.Click(w.Button("OK"));

		Assert.Contains(g[1357], w.Status);
		Assert.False(w.Closed);
		Assert.Null(w.Record.FilePath);
		Assert.Null(w.Record.Status);
	}

	[Fact]
	public void CancelLeavesTheRecordCancelledAndCloses()
	{
		using var w = new Window();
		w.Click(w.Button("Cancel"), false);
		Assert.Equal(g[0], w.Record.Status);
		Assert.True(w.Closed);
	}

	[Fact]
	public async Task OkAsksBeforeWritingToAnotherSavedQuerysFileButNotToItsOwn()
	{
		using var w = new Window();
		string path = Path.Combine(w.Folder, "out");
		var db = w.Ctx.Services.GetRequiredService<aeDatabaseService>();
		await db.InsertQueryAsync(new aeQueryRecord { FilePath = path });
		var dialog = w.App;
		w.WriteInput(0).Change(w.Folder);
		w.WriteInput(2).Change("out");

		w.Click(w.Button("OK"), false);
		dialog.WaitForAssertion(() => Assert.Contains(g[1294], dialog.Markup));
		dialog.FindAll(".e-dialog button").Last().Click();
		w.Idle();
		Assert.False(w.Closed);
		Assert.False(File.Exists(path + ".csv"));

		// the query's own file: no question
		using var own = new Window(new aeQueryRecord { FilePath = path });
		own.WriteInput(0).Change(w.Folder);
		own.WriteInput(2).Change("out");
		own.Click(own.Button("OK"));
		Assert.True(own.Closed);
		Assert.True(File.Exists(path + ".csv"));
	}

	[Fact]
	public void AFailedWriteIsTheRecordsStatus()
	{
		using var w = new Window();
		w.WriteInput(0).Change(Path.Combine(w.Folder, "missing"));
		w.WriteInput(2).Change("out");
		w.Click(w.Button("OK"));
		Assert.StartsWith(g[1361], w.Record.Status);
	}

	[Fact]
	public void DeletingKeptColumnsPivotsOnTheRemainingOnes()
	{
		using var w = new Window();
		w.Page.Find("select").Change("2");
		w.Idle();
		Assert.Equal(new[] { "Query" }, w.Items(0));
		w.Fieldset(1).QuerySelector("select").Change("1");
		w.Click(w.Button("Ascending"));

		w.Click(w.Item("Query"), false);
		w.Click(w.Page.FindAll("button.ae-button-delete")[0]);

		Assert.Empty(w.Items(0));
		Assert.Equal(new[] { "us" + S + g[135] + S + g[312] }, w.Items(2));
		Assert.Equal(new[] { "us", "uk" }, w.Table.ColumnNames.Values);
		Assert.Equal("15", w.Column("us"));
		Assert.Equal("6", w.Column("uk"));
	}

	[Fact]
	public void SelectingASortRulePicksItsColumnAndAnEmptySelectionIsNoError()
	{
		using var w = new Window();
		w.Fieldset(1).QuerySelector("select").Change("2");
		w.Click(w.Button("Ascending"));
		w.Fieldset(1).QuerySelector("select").Change("0");
		string rule = "Clicks" + S + g[135] + S + g[312];
		Assert.Equal(new[] { rule }, w.Items(1));

		w.Click(w.Item(rule));
		Assert.Equal("Clicks", w.Fieldset(1).QuerySelector("option[selected]").TextContent);
		w.Item(rule).Click(new MouseEventArgs { CtrlKey = true });
		w.Idle();
		Assert.DoesNotContain("!", w.Status);
	}

	[Fact]
	public void ArrangeByNameDropsDeletedColumnsAndSortByNameOrdersTheCheckedOnes()
	{
		using var w = new Window();
		w.Page.Find("input[value=NAME]").Change(true);
		w.Idle();
		w.Click(w.Item("Country"), false);
		w.Click(w.Page.FindAll("button.ae-button-delete")[0]);
		Assert.Equal(new[] { "Query", "Clicks" }, w.Items(0));
		w.Click(w.Page.Find("button.ae-button-refresh"));
		Assert.Equal(new[] { "Query", "Clicks" }, w.Table.ColumnNames.Values);

		w.Page.Find("input[value=SORT]").Change(true);
		w.Idle();
		Assert.Equal(new[] { "A (Query)", "B (Country)", "C (Clicks)", "ZZZ (LastColumn)" }, w.Items(0));
		w.Click(w.Item("A (Query)"), false);
		w.Click(w.Item("C (Clicks)"), false);
		w.Click(w.Page.Find("button.ae-button-refresh"));
		Assert.Equal(new[] { "Clicks", "Country", "Query" }, w.Table.ColumnNames.Values);
	}

	[Fact]
	public void BrowseChoosesTheFolderTheFileIsWrittenTo()
	{
		using var w = new Window();
		var picker = w.App;
		w.Click(w.Button("Browse..."), false);
		picker.WaitForElement(".ae-picker");
		Microsoft.Maui.Storage.PickerDialog.Answer(w.Folder);
		w.Idle();
		w.WriteInput(2).Change("out");
		w.Click(w.Button("OK"));
		Assert.True(File.Exists(Path.Combine(w.Folder, "out.csv")), w.Record.Status + " | " + w.Record.FilePath);
	}

	// Shown by letter, the pivot's kept columns stay kept, in the list and in the refreshed preview.
	[Fact]
	public void ThePivotsKeptColumnsStayWhenTheColumnsAreShownByLetter()
	{
		using var w = new Window();
		w.Page.Find("select").Change("2");
		w.Idle();
		Assert.Equal(new[] { "Query" }, w.Items(0));

		w.Page.Find("input[type=checkbox]").Change(false);
		w.Idle();
		Assert.Equal(new[] { "A (Query)" }, w.Items(0));
		w.Click(w.Page.Find("button.ae-button-refresh"));
		Assert.Equal(new[] { "Query", "us", "uk" }, w.Table.ColumnNames.Values);

		w.Page.Find("input[type=checkbox]").Change(true);
		w.Idle();
		Assert.Equal(new[] { "Query" }, w.Items(0));
	}

	// By letter, the sort column stays its entry "C (Clicks)" through a refresh, also when a rule by letter was picked while shown by name.
	[Fact]
	public void ASortColumnByLetterStaysItsEntryThroughARefresh()
	{
		using var w = new Window();
		IElement Sort() => w.Fieldset(1);
		Sort().QuerySelector("input[type=checkbox]").Change(false);
		w.Idle();
		Sort().QuerySelector("select").Change("2");
		w.Click(w.Button("Ascending"));
		string rule = "C" + S + g[135] + S + g[312] + S + g[131];
		Assert.Equal(new[] { rule }, w.Items(1));
		w.Click(w.Page.Find("button.ae-button-refresh"));
		Assert.Equal("C (Clicks)", Sort().QuerySelector("option[selected]").TextContent);

		Sort().QuerySelector("input[type=checkbox]").Change(true);
		w.Idle();
		w.Click(w.Item(rule));
		w.Click(w.Page.Find("button.ae-button-refresh"));
		Assert.Equal(new[] { "A (Query)", "B (Country)", "C (Clicks)" }, Sort().QuerySelector("select").QuerySelectorAll("option").Select(o => o.TextContent).Where(t => t != ""));
		Assert.Equal("C (Clicks)", Sort().QuerySelector("option[selected]").TextContent);
	}

	// By letter, the filter column stays its entry through a refresh; once the pivot has taken it away, the first column is chosen.
	[Fact]
	public void AFilterColumnByLetterStaysItsEntryUntilItIsGone()
	{
		using var w = new Window();
		IElement Filter() => w.Fieldset(0);
		Filter().QuerySelector("input[type=checkbox]").Change(false);
		w.Idle();
		Filter().QuerySelector("select").Change("1");
		w.Idle();
		w.Click(w.Page.Find("button.ae-button-refresh"));
		Assert.Equal("B (Country)", Filter().QuerySelector("option[selected]").TextContent);

		w.Page.Find("select").Change("2");
		w.Idle();
		Assert.Equal(new[] { "A (Query)", "B (us)", "C (uk)" }, Filter().QuerySelector("select").QuerySelectorAll("option").Select(o => o.TextContent).Where(t => t != ""));
		Assert.Equal("A (Query)", Filter().QuerySelector("option[selected]").TextContent);
	}
}
