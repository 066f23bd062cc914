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

	[Fact]
	public async Task AReloadedPageTakesOverTheUiContextAndTheWindows()
	{
		using var first = TestHost.Context();
		var old = TestHost.Page(first);
		using var ctx = TestHost.Context();
		var page = TestHost.Page(ctx);
		Assert.True(await ctx.Renderer.Dispatcher.InvokeAsync(() => aeCore.AirEnabled));

		await page.InvokeAsync(() => ctx.Services.GetRequiredService<aeCore>().Ae3vBG("/query"));
		TestHost.Shown(ctx, page, "/query");
		page.FindAll("button").First(b => b.TextContent == "About").Click();
		TestHost.Shown(ctx, page, "/about");
		Assert.Contains("Extension: LansaRel", page.Markup);
		Assert.Contains("I accept", old.Markup);
	}
}
