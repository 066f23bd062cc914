using Microsoft.Extensions.DependencyInjection;

namespace PririTia.Tests;

public class LicenseAboutTests
{
	private static string ConfigFile => Path.Combine(TestHost.UserFolder, "LansaRel.config");

	// A fresh folder under the test home.
	private static string NewFolder(string name)
	{
		string folder = Path.Combine(TestHost.Home, name + "-" + Guid.NewGuid().ToString("N")[..6]);
		Directory.CreateDirectory(folder);
		return folder;
	}

	// The program as it starts with these folders in LansaRel.config (none: a fresh install), its page open.
	private static (BunitContext, IRenderedComponent<MainRouter>) Start(string databaseFolder, string exportFolder)
	{
		Directory.CreateDirectory(TestHost.UserFolder);
		File.WriteAllLines(ConfigFile, new[] { "UserConfig=" + databaseFolder, "UserDocuments=" + exportFolder }.Where(line => !line.EndsWith('=')));
		var ctx = TestHost.Context();
		return (ctx, TestHost.Page(ctx));
	}

	// Opens the window through the engine's window call, which the page shows; the task ends when the window closes.
	private static Task<List<string>> Open(BunitContext ctx, IRenderedComponent<MainRouter> page, string url)
	{
		var answers = aeCore.AeStaticRef.AeHelper.OpenPopupAsync(url, null, 700, 800, new CancellationTokenSource());
		Assert.True(SpinWait.SpinUntil(() => aeCore.AeWindowQueue.ContainsKey(url), 5000));
		TestHost.Shown(ctx, page, url);
		return answers;
	}

	private static void Click(IRenderedComponent<MainRouter> page, string text) => page.FindAll("button").First(b => b.TextContent.Trim() == text).Click();

	// Presses a button that closes the window; the engine's call ends with the window's answers.
	private static Task<List<string>> Close(IRenderedComponent<MainRouter> page, Task<List<string>> answers, string button)
	{
		Click(page, button);
		return answers.WaitAsync(TimeSpan.FromSeconds(10));
	}

	private static void Browse(IRenderedComponent<MainRouter> page, int row, string folder)
	{
		page.FindAll("button").Where(b => b.TextContent == "Browse...").ElementAt(row).Click();
		page.WaitForElement(".ae-picker input").Input(folder);
		page.Find(".ae-picker button.btn-primary").Click();
	}

	private static void CloseAlert(IRenderedComponent<MainRouter> page, string expected)
	{
		page.WaitForAssertion(() => Assert.Contains(expected, page.Find(".e-dlg-content").TextContent), TimeSpan.FromSeconds(10));
		page.Find(".e-dialog button").Click();
	}

	[Fact]
	public async Task LicenseShowsItsSectionsWithTheConfiguredFoldersAndOkStoresANewExportFolder()
	{
		string database = NewFolder("db"), export = NewFolder("export"), newExport = NewFolder("export2");
		var (ctx, page) = Start(database, export);
		using var _ = ctx;
		var answers = Open(ctx, page, "/license");

		Assert.Contains("Setup / License Agreement", page.Markup);
		Assert.Contains("License Key", page.Markup);
		Assert.DoesNotContain("Update Available", page.Markup);
		var inputs = page.FindAll("input.e-input");
		Assert.Equal(database, inputs[0].GetAttribute("value"));
		Assert.Equal(export, inputs[1].GetAttribute("value"));

		Browse(page, 1, newExport);
		page.WaitForAssertion(() => Assert.Equal(newExport + "/", page.FindAll("input.e-input")[1].GetAttribute("value")));
		Assert.NotNull(await Close(page, answers, "OK"));
		Assert.Contains("UserDocuments=" + newExport + "/", File.ReadAllLines(ConfigFile));
		Assert.Equal(newExport + "/", aeCore.AeDocumentsFolder);
		Assert.Contains("UserConfig=" + database, File.ReadAllLines(ConfigFile));
	}

	[Fact]
	public async Task OnAFreshInstallANewDatabaseFolderMovesTheDatabaseWithItsQueriesAndAFailedMoveKeepsTheOldFolder()
	{
		string database = TestHost.UserFolder, taken = NewFolder("taken"), target = NewFolder("moved");
		var (ctx, page) = Start(null, null);
		using var _ = ctx;
		var db = (await QueryPageTests.EmptyDatabase(ctx)).DatabaseService;
		await db.InsertQueryAsync(new aeQueryRecord { FilePath = "/x/one.csv" });
		await db.InsertQueryAsync(new aeQueryRecord { FilePath = "/x/two.csv" });
		File.WriteAllText(Path.Combine(taken, "LansaRel.db3"), "");

		// The copy fails where a database already is: the message, and the old folder stays in use.
		var answers = Open(ctx, page, "/license");
		Assert.Equal(database, page.FindAll("input.e-input")[0].GetAttribute("value"));
		Browse(page, 0, taken);
		page.WaitForAssertion(() => Assert.Equal(taken + "/", page.FindAll("input.e-input")[0].GetAttribute("value")));
		Click(page, "OK");
		CloseAlert(page, "!The database could not be moved; the previous folder is kept. New folder: " + taken + "/");
		await answers.WaitAsync(TimeSpan.FromSeconds(10));
		Assert.Equal(database, aeCore.AeTemplatesFolder);
		Assert.Contains("UserConfig=" + database, File.ReadAllLines(ConfigFile));
		Assert.Equal(2, (await db.GetQueriesAsync()).Count);

		answers = Open(ctx, page, "/license");
		Browse(page, 0, target);
		page.WaitForAssertion(() => Assert.Equal(target + "/", page.FindAll("input.e-input")[0].GetAttribute("value")));
		Click(page, "OK");
		CloseAlert(page, "The database has been moved to the new folder.");
		await answers.WaitAsync(TimeSpan.FromSeconds(10));
		Assert.Equal(target + "/", aeCore.AeTemplatesFolder);
		Assert.Contains("UserConfig=" + target + "/", File.ReadAllLines(ConfigFile));
		Assert.True(File.Exists(Path.Combine(target, "LansaRel.db3")));
		Assert.Equal(["one.csv", "two.csv"], (await db.GetQueriesAsync()).Select(r => r.Name).OrderBy(n => n));
	}

	[Fact]
	public async Task AKeyOfThirteenCharactersIsRefusedAndActivationIsRefusedByTheUnreachableLicenceServer()
	{
		var (ctx, page) = Start(NewFolder("db"), NewFolder("export"));
		using var _ = ctx;
		var core = ctx.Services.GetRequiredService<aeCore>();
		var answers = Open(ctx, page, "/license");

		page.FindAll("input.e-input")[2].Change(" abcd-efgh-ijk ");
		Click(page, "activate");
		page.WaitForAssertion(() => Assert.Contains("!The licence key must have 14 characters.", page.Markup));
		Assert.Equal("ABCD-EFGH-IJK", page.FindAll("input.e-input")[2].GetAttribute("value"));

		page.FindAll("input.e-input")[2].Change(" abcd-efgh-ijkl ");
		Click(page, "activate");
		page.WaitForAssertion(() => Assert.StartsWith("!", page.Find(".aewiz-header div:nth-child(2)").TextContent), TimeSpan.FromSeconds(30));
		Assert.Equal("ABCD-EFGH-IJKL", page.FindAll("input.e-input")[2].GetAttribute("value"));
		Assert.False(core.AeIsLicensed(aeCore.AeExtensionName));
		Assert.NotEmpty(core.AeExtensionUnlicenseReason);
		Assert.DoesNotContain(File.ReadAllLines(ConfigFile), l => l.StartsWith("License="));

		Assert.Null(await Close(page, answers, "Cancel"));
	}

	[Fact]
	public async Task AboutShowsItsDetailsDebugModeSetsTheCoreFlagAndOkReturns()
	{
		var (ctx, page) = Start(NewFolder("db"), NewFolder("export"));
		using var _ = ctx;
		var answers = Open(ctx, page, "/about");

		Assert.Contains("PririTia Exporter GSC " + aeCore.AeCoreVersion, page.Markup);
		Assert.Contains("Extension: LansaRel", page.Markup);
		Assert.Contains("Database folder: " + aeCore.AeTemplatesFolder, page.Markup);
		Assert.Contains("Framework: .NET", page.Markup);
		Assert.Contains("Encryption round trip: passed", page.Markup);
		Assert.Contains("Machine id: " + aeCore.AeUniqueId.Substring(5, 30), page.Markup);

		aeCore.AeDebugMode = false;
		page.Find("input[type=checkbox]").Change(true);
		Assert.True(aeCore.AeDebugMode);
		page.Find("input[type=checkbox]").Change(false);
		Assert.False(aeCore.AeDebugMode);

		Assert.Empty(await Close(page, answers, "OK"));
	}

	[Fact]
	public async Task TheSelfTestReportsTheUnreachableTestAddressAndEndsOnCancel()
	{
		var (ctx, page) = Start(NewFolder("db"), NewFolder("export"));
		using var _ = ctx;
		var answers = Open(ctx, page, "/about");

		Click(page, "Self Test");
		Assert.True(SpinWait.SpinUntil(() => aeCore.AeHttpListener?.IsListening == true, 30000));
		Click(page, "Cancel");
		page.WaitForAssertion(() => Assert.Contains("Self test finished.", page.Markup), TimeSpan.FromSeconds(10));
		Assert.Matches("Test address answer: ![^\r\n]+", page.Markup);
		Assert.Contains("No browser callback came.", page.Markup);
		Assert.False(answers.IsCompleted);

		Assert.Null(await Close(page, answers, "Cancel"));
	}

	// Cancel pressed as the window opens: the size limits are released after the window has gone, and nothing fails.
	[Fact]
	public async Task TheAboutWindowCancelledAsItOpensLeavesNoFailureBehind()
	{
		var (ctx, page) = Start(NewFolder("db"), NewFolder("export"));
		using var _ = ctx;
		var failures = new List<Exception>();
		EventHandler<System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs> seen = (s, e) => { if (e.Exception is KeyNotFoundException) lock (failures) failures.Add(e.Exception); };
		AppDomain.CurrentDomain.FirstChanceException += seen;
		try
		{
			var answers = aeCore.AeStaticRef.AeHelper.OpenPopupAsync("/about", null, 700, 800, new CancellationTokenSource());
			Assert.True(SpinWait.SpinUntil(() => aeCore.AeWindowQueue.ContainsKey("/about"), 5000));
			await aeCore.AeWindowQueue["/about"].Close();
			Assert.Null(await answers.WaitAsync(TimeSpan.FromSeconds(10)));
			await Task.Delay(1000);
		}
		finally { AppDomain.CurrentDomain.FirstChanceException -= seen; }
		Assert.Empty(failures);
	}
}
