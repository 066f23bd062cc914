// Stand-in for Google: a local HTTP server for the OAuth 2.0 sign-in (authorize, token, tokeninfo, userinfo) and the Search Console API.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http.Features;

namespace GoogleApi;

// Sign-in grants any client: it signs in the account named by login_hint (or the first account of users.csv) and redirects back with a code.
// Tokens live in memory; the Search Console calls are answered from the data files by SearchConsole.
public sealed class Server : IAsyncDisposable
{
	public static void Main(string[] args)
	{
		WebApplication app = Build(args, "http://127.0.0.1:5081", out _);
		app.Run();
	}

	// Starts the stand-in in this process on a free port of 127.0.0.1 (tests).
	public static async Task<Server> StartAsync()
	{
		WebApplication app = Build(Array.Empty<string>(), "http://127.0.0.1:0", out Server server);
		await app.StartAsync();
		server.app = app;
		server.BaseUrl = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
		return server;
	}

	public string BaseUrl { get; private set; }
	public SearchConsole Data { get; } = SearchConsole.Load();
	public const int TokenLifetime = 3599;

	private WebApplication app;
	private readonly ConcurrentDictionary<string, Grant> codes = new(), refreshTokens = new();
	private readonly ConcurrentDictionary<string, (Grant Grant, DateTime Expires)> accessTokens = new();
	private static readonly JsonSerializerOptions Plain = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	private record Grant(string Email, string ClientId, string RedirectUri, string Challenge, string Scope);

	private static WebApplication Build(string[] args, string defaultUrls, out Server server)
	{
		var builder = WebApplication.CreateSlimBuilder(args);
		if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls(defaultUrls);
		builder.Logging.ClearProviders();
		var app = builder.Build();
		var s = server = new Server();
		app.Run(s.Handle);
		return app;
	}

	public ValueTask DisposeAsync() => app?.DisposeAsync() ?? ValueTask.CompletedTask;

	private async Task Handle(HttpContext ctx)
	{
		string path = ctx.Features.Get<IHttpRequestFeature>().RawTarget.Split('?')[0];
		if (path == "/o/oauth2/v2/auth") await Authorize(ctx);
		else if (path == "/token" && HttpMethods.IsPost(ctx.Request.Method)) await Token(ctx);
		else if (path == "/tokeninfo") await TokenInfo(ctx);
		else if (path == "/v1/userinfo")
		{
			Grant grant = await Bearer(ctx, null);
			if (grant == null) return;
			var info = new JsonObject { ["sub"] = Subject(grant.Email) };
			if (grant.Scope.Split(' ').Contains("email")) { info["email"] = grant.Email; info["email_verified"] = true; }
			await Json(ctx, 200, info);
		}
		else if (path.StartsWith("/webmasters/v3/"))
		{
			Grant grant = await Bearer(ctx, "https://www.googleapis.com/auth/webmasters");
			if (grant == null) return;
			string[] parts = path.Substring("/webmasters/v3/".Length).Split('/');
			if (parts.Length == 1 && parts[0] == "sites" && HttpMethods.IsGet(ctx.Request.Method))
				await Json(ctx, 200, Data.Sites(grant.Email));
			else if (parts.Length == 4 && parts[0] == "sites" && parts[2] == "searchAnalytics" && parts[3] == "query" && HttpMethods.IsPost(ctx.Request.Method))
			{
				string site = Uri.UnescapeDataString(parts[1]);
				JsonDocument body;
				try { body = await JsonDocument.ParseAsync(ctx.Request.Body); }
				catch (JsonException e) { await Json(ctx, 400, ApiError(400, "INVALID_ARGUMENT", "parseError", "Invalid JSON payload received. " + e.Message)); return; }
				using (body)
				{
					(int status, JsonObject answer) = Data.Query(grant.Email, site, body.RootElement);
					await Json(ctx, status, answer);
				}
			}
			else await Json(ctx, 404, ApiError(404, "NOT_FOUND", "notFound", "Not Found"));
		}
		else await Json(ctx, 404, ApiError(404, "NOT_FOUND", "notFound", "Not Found"));
	}

	// GET authorize: redirects to redirect_uri with a code and the state given.
	private Task Authorize(HttpContext ctx)
	{
		var q = ctx.Request.Query;
		string redirect = q["redirect_uri"], clientId = q["client_id"], state = q["state"], hint = q["login_hint"];
		if (string.IsNullOrEmpty(redirect) || string.IsNullOrEmpty(clientId))
		{
			ctx.Response.StatusCode = 400;
			return ctx.Response.WriteAsync("Error 400: invalid_request. Missing required parameter: " + (string.IsNullOrEmpty(redirect) ? "redirect_uri" : "client_id"));
		}
		var to = new StringBuilder(redirect).Append(redirect.Contains('?') ? '&' : '?');
		if (q["response_type"] != "code") to.Append("error=unsupported_response_type");
		else
		{
			string email = Data.Users.Any(u => u.Email == hint) ? hint : Data.Users[0].Email;
			string challenge = q["code_challenge"];
			if (!string.IsNullOrEmpty(challenge) && q["code_challenge_method"] != "S256") challenge = "plain:" + challenge;
			string code = NewToken("4/");
			codes[code] = new Grant(email, clientId, redirect, challenge, q["scope"].ToString() ?? "");
			to.Append("code=").Append(Uri.EscapeDataString(code)).Append("&scope=").Append(Uri.EscapeDataString(q["scope"].ToString() ?? ""));
		}
		if (!string.IsNullOrEmpty(state)) to.Append("&state=").Append(Uri.EscapeDataString(state));
		ctx.Response.Redirect(to.ToString());
		return Task.CompletedTask;
	}

	// POST token: exchanges a code (with its PKCE verifier) or a refresh token for an access token.
	private async Task Token(HttpContext ctx)
	{
		var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : new FormCollection(null);
		string grantType = form["grant_type"], clientId = form["client_id"];
		var answer = new JsonObject();
		Grant grant;
		if (grantType == "authorization_code")
		{
			if (!codes.TryRemove(form["code"].ToString() ?? "", out grant) || grant.ClientId != clientId || grant.RedirectUri != form["redirect_uri"] || !Verified(grant.Challenge, form["code_verifier"]))
			{
				await Json(ctx, 400, new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "Bad Request" });
				return;
			}
			string refresh = NewToken("1//");
			refreshTokens[refresh] = grant;
			answer["refresh_token"] = refresh;
		}
		else if (grantType == "refresh_token")
		{
			if (!refreshTokens.TryGetValue(form["refresh_token"].ToString() ?? "", out grant) || grant.ClientId != clientId)
			{
				await Json(ctx, 400, new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "Token has been expired or revoked." });
				return;
			}
		}
		else
		{
			await Json(ctx, 400, new JsonObject { ["error"] = "unsupported_grant_type", ["error_description"] = "Invalid grant_type: " + grantType });
			return;
		}
		string access = NewToken("ya29.");
		accessTokens[access] = (grant, DateTime.UtcNow.AddSeconds(TokenLifetime));
		answer["access_token"] = access;
		answer["expires_in"] = TokenLifetime;
		answer["scope"] = grant.Scope;
		answer["token_type"] = "Bearer";
		await Json(ctx, 200, answer);
	}

	// GET tokeninfo: the granted scope and account of an access token.
	private async Task TokenInfo(HttpContext ctx)
	{
		if (!accessTokens.TryGetValue(ctx.Request.Query["access_token"].ToString() ?? "", out var t) || t.Expires < DateTime.UtcNow)
		{
			await Json(ctx, 400, new JsonObject { ["error"] = "invalid_token", ["error_description"] = "Invalid Value" });
			return;
		}
		int left = (int)(t.Expires - DateTime.UtcNow).TotalSeconds;
		await Json(ctx, 200, new JsonObject
		{
			["azp"] = t.Grant.ClientId, ["aud"] = t.Grant.ClientId, ["sub"] = Subject(t.Grant.Email), ["scope"] = t.Grant.Scope,
			["exp"] = new DateTimeOffset(t.Expires).ToUnixTimeSeconds().ToString(), ["expires_in"] = left.ToString(),
			["email"] = t.Grant.Email, ["email_verified"] = "true", ["access_type"] = "offline"
		});
	}

	// The grant of the request's bearer token, or null after answering 401/403.
	private async Task<Grant> Bearer(HttpContext ctx, string scope)
	{
		string header = ctx.Request.Headers.Authorization.ToString();
		if (!header.StartsWith("Bearer ") || !accessTokens.TryGetValue(header.Substring(7), out var t) || t.Expires < DateTime.UtcNow)
		{
			await Json(ctx, 401, ApiError(401, "UNAUTHENTICATED", "unauthorized", "Request had invalid authentication credentials. Expected OAuth 2 access token, login cookie or other valid authentication credential."));
			return null;
		}
		if (scope != null && !t.Grant.Scope.Split(' ').Any(s => s.StartsWith(scope)))
		{
			await Json(ctx, 403, ApiError(403, "PERMISSION_DENIED", "insufficientPermissions", "Request had insufficient authentication scopes."));
			return null;
		}
		return t.Grant;
	}

	private static bool Verified(string challenge, string verifier)
	{
		if (string.IsNullOrEmpty(challenge)) return true;
		if (string.IsNullOrEmpty(verifier)) return false;
		if (challenge.StartsWith("plain:")) return challenge.Substring(6) == verifier;
		return Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) == challenge;
	}

	private static string NewToken(string prefix) => prefix + Base64Url(RandomNumberGenerator.GetBytes(24));
	private static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_').TrimEnd('=');
	private static string Subject(string email) => ((uint)email.GetHashCode()).ToString() + "1000";

	internal static JsonObject ApiError(int code, string status, string reason, string message) => new JsonObject
	{
		["error"] = new JsonObject
		{
			["code"] = code, ["message"] = message,
			["errors"] = new JsonArray(new JsonObject { ["message"] = message, ["domain"] = "global", ["reason"] = reason }),
			["status"] = status
		}
	};

	private static Task Json(HttpContext ctx, int status, JsonObject body)
	{
		ctx.Response.StatusCode = status;
		ctx.Response.ContentType = "application/json; charset=UTF-8";
		return ctx.Response.WriteAsync(body.ToJsonString(Plain));
	}
}
