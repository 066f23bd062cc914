using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PririTia.Tests;

// The program keeps its state in statics, as the app did: tests run one at a time in a home folder of their own.
public static class TestHost
{
	public static readonly string Home = Path.Combine(Path.GetTempPath(), "PririTia.Tests-" + Environment.ProcessId);

	[ModuleInitializer]
	internal static void Init()
	{
		Directory.CreateDirectory(Path.Combine(Home, "Documents"));
		Environment.SetEnvironmentVariable("HOME", Home);
	}

	// The services registered the way Program does, in a bunit context.
	// A second one without ending the first's windows is a reloaded page.
	public static BunitContext Context(bool endEarlier = true)
	{
		// What an earlier test left waiting (its windows, its operations) ends before this one starts.
		if (endEarlier)
		{
			foreach (var window in aeCore.AeWindowQueue.Values) window.CancellationSource?.Cancel();
			aeCore.AeStaticRef?.AeLinkedCanceller.Cancel();
		}
		var ctx = new BunitContext();
		ctx.JSInterop.Mode = JSRuntimeMode.Loose;
		Program.AddServices(ctx.Services, []);
		return ctx;
	}

	// The program's page as a browser opens it: MainRouter takes the UI context and the windows; unlicensed, Index goes on to /setup.
	public static IRenderedComponent<MainRouter> Page(BunitContext ctx)
	{
		var page = ctx.Render<MainRouter>();
		page.WaitForAssertion(() => Assert.Contains("I accept", page.Markup), TimeSpan.FromSeconds(10));
		return page;
	}

	// Waits until the page shows the window at the address, its first render's requests done.
	public static void Shown(BunitContext ctx, IRenderedComponent<MainRouter> page, string url)
	{
		var nm = ctx.Services.GetRequiredService<NavigationManager>();
		page.WaitForAssertion(() => Assert.Equal(url, "/" + nm.ToBaseRelativePath(nm.Uri)), TimeSpan.FromSeconds(10));
		page.WaitForAssertion(() => Assert.DoesNotContain("spinner-border", page.Markup), TimeSpan.FromSeconds(30));
	}

	public static string UserFolder => Path.Combine(Home, "Documents", "LansaRel");
}
