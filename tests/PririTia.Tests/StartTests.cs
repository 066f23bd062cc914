using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace PririTia.Tests;

public class StartTests
{
	[Fact]
	public void FreshInstallShowsSetupWhichStoresTheAcceptanceAndStaysUnlicensed()
	{
		using var ctx = TestHost.Context();
		var page = ctx.Render<MainRouter>();
		page.WaitForAssertion(() => Assert.Contains("I accept", page.Markup));

		page.Find("input").Input("x");
		page.Find("button.btn-primary").Click();
		Assert.Contains("valid e-mail", page.Find(".ae-text-red").TextContent);

		page.Find("input").Input("someone@example.com");
		page.Find("button.btn-primary").Click();
		page.WaitForAssertion(() => Assert.StartsWith("!", page.Find(".ae-text-red").TextContent), TimeSpan.FromSeconds(30));
		string config = File.ReadAllText(Path.Combine(TestHost.UserFolder, "LansaRel.config"));
		Assert.Contains("Terms=", config);
		Assert.Contains("Email=someone@example.com", config);
		Assert.Null(aeCore.AeLicenseTrialKey);
		Assert.NotEmpty(ctx.Services.GetRequiredService<aeCore>().AeExtensionUnlicenseReason);

		ctx.Services.GetRequiredService<NavigationManager>().NavigateTo("/running");
		page.WaitForAssertion(() => Assert.Contains("running...", page.Markup));
	}

	// The old page has a window open; the reloaded page opens the same window from its query page, and OK brings it back there.
	[Fact]
	public async Task AReloadedPageTakesOverTheUiContextAndTheWindows()
	{
		using var first = TestHost.Context();
		var old = TestHost.Page(first);
		var oldWindow = aeCore.AeStaticRef.AeHelper.OpenPopupAsync("/about", null, 700, 800, new CancellationTokenSource());
		TestHost.Shown(first, old, "/about");
		using var ctx = TestHost.Context(endEarlier: false);
		var page = TestHost.Page(ctx);
		Assert.True(await ctx.Renderer.Dispatcher.InvokeAsync(() => aeCore.AirEnabled));

		await page.InvokeAsync(() => ctx.Services.GetRequiredService<aeCore>().AeOpenHtmlWindow("/query"));
		TestHost.Shown(ctx, page, "/query");
		page.FindAll("button").First(b => b.TextContent == "About").Click();
		TestHost.Shown(ctx, page, "/about");
		Assert.Contains("Extension: LansaRel", page.Markup);
		await oldWindow.WaitAsync(TimeSpan.FromSeconds(10));
		page.FindAll("button").First(b => b.TextContent.Trim() == "OK").Click();
		TestHost.Shown(ctx, page, "/query");
	}
}
