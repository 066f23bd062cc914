using System.Runtime.CompilerServices;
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
	public static BunitContext Context()
	{
		// What an earlier test left waiting (its windows, its operations) ends before this one starts.
		foreach (var window in aeCore.AeWindowQueue.Values) window.AeJzkX?.Cancel();
		aeCore.AeStaticRef?.AeLinkedCanceller.Cancel();
		var ctx = new BunitContext();
		ctx.JSInterop.Mode = JSRuntimeMode.Loose;
		Program.AddServices(ctx.Services, []);
		return ctx;
	}

	public static string UserFolder => Path.Combine(Home, "Documents", "LansaRel");
}
