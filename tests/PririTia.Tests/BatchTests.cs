using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace PririTia.Tests;

// Batch export as Index calls it after its trial check: RunExportAsync with the command line <program> <anything> <export path> <timeout>.
public class BatchTests
{
	static string Queue => Path.Combine(TestHost.UserFolder, "LansaRelQueue.csv");

	static async Task<(BunitContext, aeCore, IRenderedComponent<Index>)> Start(params string[] queue)
	{
		var ctx = TestHost.Context();
		var core = await QueryPageTests.EmptyDatabase(ctx);
		File.WriteAllLines(Queue, queue);
		TestHost.Page(ctx);
		var index = ctx.Render<Index>();
		// Unlicensed, Index's first render goes on to /setup: let it, before the run opens its windows.
		await Until(() => ctx.Services.GetRequiredService<NavigationManager>().Uri.EndsWith("/setup"));
		return (ctx, core, index);
	}

	// Index reads the export path and timeout from the command line as the run starts.
	static Task Run(IRenderedComponent<Index> index, aeCore core, string path, CancellationTokenSource cts)
	{
		core.AeCommandLineArgs = ["program", "batch", path, "1"];
		return index.InvokeAsync(() => index.Instance.RunExportAsync(cts));
	}

	// The queue and the windows change between renders: look again until the condition holds (the run may hold the queue file).
	static async Task Until(Func<bool> condition, int seconds = 10)
	{
		bool Holds() { try { return condition(); } catch (IOException) { return false; } }
		for (var end = DateTime.Now.AddSeconds(seconds); !Holds(); await Task.Delay(50))
			Assert.True(DateTime.Now < end, "timed out");
	}

	static string Entry(DateTime time, string path, int minutes) => time.ToString("s") + ",\"" + path + "\"," + minutes;

	[Fact]
	public async Task AnUnknownPathEndsWithFourAndLeavesTheQueue()
	{
		var (ctx, core, index) = await Start();
		using (ctx) await Run(index, core, "/nowhere.csv", new());
		Assert.Equal(4, core.AeExtensionExitStatus);
		Assert.Empty(File.ReadAllLines(Queue));
	}

	// A kept query that would write its export path; run while unlicensed, it waits in the licence window until the test closes it.
	static async Task<Task> RunKept(BunitContext ctx, aeCore core, IRenderedComponent<Index> index, string path)
	{
		var g = aeCore.AeStrings;
		string write = string.Join(Environment.NewLine, "FUNCTION " + g[238], g[230] + g[318] + "=" + TestHost.Home, g[230] + g[319] + "=" + Path.GetFileName(path), g[230] + g[320] + "=" + g[324], g[87] + g[238]);
		await core.DatabaseService.InsertQueryAsync(new aeQueryRecord { FilePath = path, WriteToTextFile = write });
		var run = Run(index, core, path, new());
		await Until(() => aeCore.AeWindowQueue.ContainsKey("/license") && ctx.Services.GetRequiredService<NavigationManager>().Uri.EndsWith("/license"));
		return run;
	}

	[Fact]
	public async Task WhileUnlicensedAKnownPathOpensTheLicenceWindowExportsNothingAndDoesNotEndWithZero()
	{
		var (ctx, core, index) = await Start();
		using var _ = ctx;
		string path = Path.Combine(TestHost.Home, "batch.csv");
		var run = await RunKept(ctx, core, index, path);
		Assert.EndsWith("/license", ctx.Services.GetRequiredService<NavigationManager>().Uri);
		await aeCore.AeWindowQueue["/license"].Close();
		await run;
		Assert.Equal(1, core.AeExtensionExitStatus);
		Assert.False(File.Exists(path));
		Assert.Null((await core.DatabaseService.GetQueriesAsync())[0].Status);
		Assert.Empty(File.ReadAllLines(Queue));
	}

	[Fact]
	public async Task TwoRunsStartedTogetherTakeTurnsThroughTheQueue()
	{
		var (ctx, core, index) = await Start();
		using var _ = ctx;
		var first = await RunKept(ctx, core, index, Path.Combine(TestHost.Home, "first.csv"));

		var second = ctx.Render<Index>();
		var next = Run(second, core, "/second.csv", new());
		await Until(() => second.Markup.Contains("waiting in the queue #1"));
		Assert.Equal(2, File.ReadAllLines(Queue).Length);
		Assert.False(next.IsCompleted);

		await aeCore.AeWindowQueue["/license"].Close();
		await first;
		Assert.Equal(1, core.AeExtensionExitStatus);
		await next.WaitAsync(TimeSpan.FromSeconds(15));
		Assert.Equal(4, core.AeExtensionExitStatus);
		Assert.Empty(File.ReadAllLines(Queue));
	}

	[Fact]
	public async Task ACancelledRunEndsWithThreeAndClearsTheQueue()
	{
		var (ctx, core, index) = await Start(Entry(DateTime.Now, "/other.csv", 5));
		using var _ = ctx;
		using var cts = new CancellationTokenSource();
		var run = Run(index, core, "/nowhere.csv", cts);
		await Until(() => File.ReadAllLines(Queue).Length == 2);
		cts.Cancel();
		await run.WaitAsync(TimeSpan.FromSeconds(15));
		Assert.Equal(3, core.AeExtensionExitStatus);
		Assert.Empty(File.ReadAllText(Queue));
	}

	[Fact]
	public async Task AHeadOlderThanItsTimeoutIsDroppedAndTheRunGoesOn()
	{
		var (ctx, core, index) = await Start(Entry(DateTime.Now.AddHours(-1), "/stale.csv", 1));
		using (ctx) await Run(index, core, "/nowhere.csv", new()).WaitAsync(TimeSpan.FromMinutes(2));
		Assert.Equal(4, core.AeExtensionExitStatus);
		Assert.Empty(File.ReadAllLines(Queue));
	}

	// The next head of the queue waits its own timeout from when it came first, not the run's.
	[Fact]
	public async Task AHeadThatFollowsATimedOutOneHasItsOwnTimeout()
	{
		var (ctx, core, index) = await Start(Entry(DateTime.Now, "/stale.csv", 1), Entry(DateTime.Now, "/next.csv", 1));
		using var _ = ctx;
		using var cts = new CancellationTokenSource();
		var run = Run(index, core, "/nowhere.csv", cts);
		await Until(() => !File.ReadAllText(Queue).Contains("/stale.csv"), 90);
		await Task.Delay(TimeSpan.FromSeconds(20));
		Assert.Contains("/next.csv", File.ReadAllText(Queue));
		Assert.False(run.IsCompleted);
		cts.Cancel();
		await run.WaitAsync(TimeSpan.FromSeconds(15));
		Assert.Equal(3, core.AeExtensionExitStatus);
	}
}
