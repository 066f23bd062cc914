using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using PririTia.alleLix;

namespace PririTia.Tests;

// The Google accounts windows (/webmastertools/accounts, /webmastertools/login) signing in at the stand-in for Google.
public class AccountsTests : IAsyncLifetime
{
	private GoogleApi.Server google;
	private BunitContext ctx;
	private IRenderedComponent<MainRouter> app;
	private aeDatabaseService db;
	private const string Owner = "owner@example.com", Analyst = "analyst@example.com";

	public async Task InitializeAsync()
	{
		google = await GoogleApi.Server.StartAsync();
		Environment.SetEnvironmentVariable("PRIRITIA_GOOGLE_BASE_URL", google.BaseUrl);
		ctx = TestHost.Context();
		app = TestHost.Page(ctx);
		db = ctx.Services.GetRequiredService<aeDatabaseService>();
		foreach (string key in (await db.GetSettingsAsync()).Keys) await db.DeleteSettingAsync(key);
		GoogleAccounts.Store.Clear();
	}

	public async Task DisposeAsync()
	{
		// A window left waiting (a failed test) gives up its sign-in, and with it the listener.
		foreach (var window in aeCore.AeWindowQueue.Values) window.CancellationSource.Cancel();
		SpinWait.SpinUntil(() => aeCore.AeHttpListener?.IsListening != true, 5000);
		Environment.SetEnvironmentVariable("PRIRITIA_GOOGLE_BASE_URL", null);
		ctx.Dispose();
		await google.DisposeAsync();
	}

	private (IRenderedComponent<MainRouter> Page, Task<List<string>> Answers) Open(string url, List<string> items = null)
	{
		var answers = aeCore.AeStaticRef.AeHelper.OpenPopupAsync(url, items, 700, 800, new CancellationTokenSource());
		Assert.True(SpinWait.SpinUntil(() => aeCore.AeWindowQueue.ContainsKey(url), 5000));
		TestHost.Shown(ctx, app, url);
		return (app, answers);
	}

	// A button's click; the task ends when the window has done what the button does.
	private static Task Press(IRenderedComponent<MainRouter> page, string title) => page.Find($"button[title={title}]").ClickAsync(new());
	private static Task Click(IRenderedComponent<MainRouter> page, string text) => page.FindAll("button").First(b => b.TextContent.Trim() == text).ClickAsync(new());
	private static void Select(IRenderedComponent<MainRouter> page, string account) => page.FindAll(".e-list-item").First(i => i.TextContent.Trim() == account).Click();
	private static string[] Listed(IRenderedComponent<MainRouter> page) => page.FindAll(".e-list-item").Select(i => i.TextContent.Trim()).ToArray();

	// The address the window shows for the sign-in, once the program's listener waits for the callback.
	private string Address(IRenderedComponent<MainRouter> page)
	{
		string url = null;
		page.WaitForAssertion(() => Assert.StartsWith(google.BaseUrl + "/o/oauth2/v2/auth?", url = page.FindAll("input.e-input")[0].GetAttribute("value")), TimeSpan.FromSeconds(10));
		Assert.True(SpinWait.SpinUntil(() => aeCore.AeHttpListener?.IsListening == true, 5000));
		return url;
	}

	// The browser's part: the sign-in page redirects to the program's listener, which the browser then opens.
	private static async Task<Uri> Authorize(string url)
	{
		using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
		return (await http.GetAsync(url)).Headers.Location;
	}

	private static async Task Callback(Uri location)
	{
		Assert.StartsWith(aeCore.AeStrings[75], location.ToString());
		using var http = new HttpClient();
		(await http.GetAsync(location)).EnsureSuccessStatusCode();
	}

	// Adds an account through the window: the user signs in as the given account and keeps the e-mail as the reference name.
	private async Task Add(IRenderedComponent<MainRouter> page, string email)
	{
		Task adding = Press(page, "add");
		await Callback(await Authorize(Address(page) + "&login_hint=" + email));
		page.WaitForAssertion(() => Assert.Equal(email, page.FindAll("input.e-input")[1].GetAttribute("value")), TimeSpan.FromSeconds(10));
		await Click(page, "OK");
		await adding.WaitAsync(TimeSpan.FromSeconds(10));
		Assert.Contains(email, Listed(page));
	}

	private async Task<string> Stored(string key) => (await db.GetSettingsAsync()).TryGetValue(key, out string v) ? v : null;

	// The account whose access token the stand-in knows by the token.
	private async Task<string> Holder(string token)
	{
		using var http = new HttpClient();
		return aeCore.AeJsonToDictionary(await http.GetStringAsync(google.BaseUrl + "/tokeninfo?access_token=" + token))["email"].ToString();
	}

	[Fact]
	public async Task SigningInStoresTheAccountWithItsTokensEncryptedAndListsIt()
	{
		var (page, _) = Open(aeCore.AeStrings[1164]);
		Assert.Empty(Listed(page));
		await Add(page, Owner);

		Assert.Equal([Owner], Listed(page));
		string token = await Stored(Owner);
		Assert.DoesNotContain("ya29.", token);
		Assert.Equal(Owner, await Holder(aeCore.AeDecrypt(token)));
		Assert.StartsWith("1//", aeCore.AeDecrypt(await Stored(Owner + aeCore.AeStrings[355])));
		Assert.Equal(Owner, aeCore.AeDecrypt(await Stored(Owner + aeCore.AeStrings[357])));
		Assert.True(DateTime.ParseExact(aeCore.AeDecrypt(await Stored(Owner + aeCore.AeStrings[354])), aeCore.AeStrings[81], CultureInfo.InvariantCulture) > DateTime.Now);
	}

	[Fact]
	public async Task ASecondAccountIsMadeTheDefaultRefreshedAsItselfAndTheFirstRemoved()
	{
		var (page, _) = Open(aeCore.AeStrings[1164]);
		await Add(page, Owner);
		await Add(page, Analyst);
		Assert.Equal([Analyst, Owner], Listed(page));

		Select(page, Analyst);
		await Press(page, "favorite");
		Assert.Equal(["*" + Analyst, Owner], Listed(page));
		Assert.Equal(Analyst, await GoogleAccounts.GetDefaultAccount());

		// The refresh signs the account in again with its e-mail as the hint and one state.
		string before = await Stored("*" + Analyst);
		Select(page, "*" + Analyst);
		Task refreshing = Press(page, "refresh");
		string url = Address(page);
		Assert.Single(url.Split('?', '&'), p => p.StartsWith("state="));
		Assert.Contains("&login_hint=" + Uri.EscapeDataString(Analyst), url);
		await Callback(await Authorize(url));
		await refreshing.WaitAsync(TimeSpan.FromSeconds(10));
		Assert.NotEqual(before, await Stored("*" + Analyst));
		Assert.Equal(Analyst, await Holder(aeCore.AeDecrypt(await Stored("*" + Analyst))));
		Assert.Equal(["*" + Analyst, Owner], Listed(page));

		Select(page, Owner);
		await Press(page, "delete");
		Assert.Equal(["*" + Analyst], Listed(page));
		Assert.DoesNotContain((await db.GetSettingsAsync()).Keys, k => k.StartsWith(Owner));
	}

	[Fact]
	public async Task ACallbackWithAnotherStateIsRefused()
	{
		var (page, _) = Open(aeCore.AeStrings[1164]);
		Task adding = Press(page, "add");
		Uri location = await Authorize(Address(page));
		Assert.EndsWith(";background-color:yellow;", page.Find("fieldset").GetAttribute("style"));
		await Callback(new Uri(location.ToString().Replace("&state=", "&state=x")));

		await adding.WaitAsync(TimeSpan.FromSeconds(10));
		Assert.Contains(aeCore.AeStrings[395], page.Find(".aewiz-header").TextContent);
		Assert.Empty(Listed(page));
		Assert.Empty(await db.GetSettingsAsync());
	}

	[Fact]
	public async Task OkReturnsTheQueryWithTheSelectedAccountAndCancelReturnsNothing()
	{
		await db.SaveSettingAsync("*" + Owner, aeCore.AeEncrypt("ya29.a"));
		await db.SaveSettingAsync(Analyst, aeCore.AeEncrypt("ya29.b"));
		string command = aeCore.AeStrings[87] + "WebmasterTools.Accounts", account = aeCore.AeStrings[230] + aeCore.AeStrings[413] + aeCore.AeStrings[412];
		var (page, answers) = Open(aeCore.AeStrings[1164], [account + "*", command]);
		Assert.Equal(["*" + Owner, Analyst], Listed(page));

		Select(page, "*" + Owner);
		await Click(page, "OK");
		Assert.Equal([account + Owner, command], await answers.WaitAsync(TimeSpan.FromSeconds(10)));

		(page, answers) = Open(aeCore.AeStrings[1164], [command]);
		Select(page, Analyst);
		await Click(page, "Cancel");
		Assert.Null(await answers.WaitAsync(TimeSpan.FromSeconds(10)));
	}

	[Fact]
	public async Task SigningInAgainUnderTheStarredNameOfAStoredAccountMakesItTheDefaultWithTheNewToken()
	{
		await db.SaveSettingAsync(Owner, aeCore.AeEncrypt("ya29.old"));
		var (page, answers) = Open("/webmastertools/login");
		await Callback(await Authorize(Address(page) + "&login_hint=" + Owner));
		page.WaitForAssertion(() => Assert.Equal(Owner, page.FindAll("input.e-input")[1].GetAttribute("value")), TimeSpan.FromSeconds(10));
		page.FindAll("input.e-input")[1].Change("*" + Owner);
		await Click(page, "OK");

		Assert.Equal(["*" + Owner], await answers.WaitAsync(TimeSpan.FromSeconds(10)));
		Assert.Null(await Stored(Owner));
		string token = aeCore.AeDecrypt(await Stored("*" + Owner));
		Assert.NotEqual("ya29.old", token);
		Assert.Equal(Owner, await Holder(token));
	}

	[Fact]
	public async Task TheLoginWindowSignsInAtOnceCopiesItsAddressAndReturnsTheAccountStoredUnderItsReferenceName()
	{
		var (page, answers) = Open("/webmastertools/login");
		string address = Address(page);
		await Click(page, "Copy");
		Assert.Equal(address, Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard.Default.Text);
		await Callback(await Authorize(address + "&login_hint=" + Analyst));
		page.WaitForAssertion(() => Assert.Equal(Analyst, page.FindAll("input.e-input")[1].GetAttribute("value")), TimeSpan.FromSeconds(10));
		page.FindAll("input.e-input")[1].Change("Acme");
		await Click(page, "OK");

		Assert.Equal(["Acme"], await answers.WaitAsync(TimeSpan.FromSeconds(10)));
		Assert.Equal(Analyst, await Holder(aeCore.AeDecrypt(await Stored("Acme"))));
		Assert.Equal(Analyst, aeCore.AeDecrypt(await Stored("Acme" + aeCore.AeStrings[357])));
	}
}
