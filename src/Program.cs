// The start: stands for the missing MauiProgram/App. The program's Razor components run in a Blazor Server page on 127.0.0.1.
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor;

namespace PririTia;

public static class Program
{
	public static void Main(string[] args)
	{
		var builder = WebApplication.CreateBuilder(args);
		if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5080");
		builder.WebHost.UseStaticWebAssets();
		AddServices(builder.Services, args);
		builder.Services.AddServerSideBlazor(o => o.RootComponents.RegisterForJavaScript<MainRouter>("main-router"));

		var app = builder.Build();
		Microsoft.Maui.Controls.Application.Current.Quitting = () =>
		{
			var core = app.Services.GetRequiredService<aeCore>();
			Environment.ExitCode = core.AeExtensionExitStatus;
			core.Closing();
			app.Lifetime.StopApplication();
		};
		app.MapStaticAssets();
		app.MapBlazorHub();
		app.MapFallbackToFile("index.html");
		app.Run();
	}

	// The services the components inject, registered once for the program and its tests.
	public static void AddServices(IServiceCollection services, string[] args)
	{
		Microsoft.Maui.Controls.Application.Current ??= new Microsoft.Maui.Controls.Application();
		services.AddSingleton(sp => new aeCore { AeCommandLineArgs = CommandLine(args) });
		services.AddSingleton(sp => sp.GetRequiredService<aeCore>().DatabaseService);
		services.AddSyncfusionBlazor();
	}

	// The program's path and its own arguments, without the host's "--key value" options.
	private static string[] CommandLine(string[] args)
	{
		var own = new List<string> { Environment.GetCommandLineArgs()[0] };
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i].StartsWith("--")) { if (!args[i].Contains('=')) i++; }
			else own.Add(args[i]);
		}
		return own.ToArray();
	}
}
