/*
 * Keeps OAuth-style account credentials in a static settings cache backed by the database service,
 * and runs the browser sign-in and token refresh flows against the token endpoint. Every entry
 * point loads the cache on first use, and each method that writes through the database service
 * reloads it afterwards, so the cache mirrors the stored settings. An account is a settings key
 * holding its access token, and its other data lives under keys formed from the account name plus
 * one of the extension suffixes. A leading '*' on the account key marks the default account.
 * Sign-in runs CreateAuthorizationRequest, then CompleteAuthorization with that request, after
 * which GetAccountEmail and SaveTokens can store the result.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Threading.Tasks;
namespace PririTia.alleLix
{
    /// <summary>
    /// Every member is static, so all callers share one cache and one client configuration.
    /// </summary>
    class GoogleAccounts
    {
        // *** all methods in this class are static this is to allow all connectors to use the same secret key

        internal static Dictionary<string, string> Store = new Dictionary<string, string>();

        /// <summary>
        /// Each entry is a suffix; a key that ends with one of them is treated as per-account data,
        /// not as an account, by GetAccounts and RemoveAccount.
        /// </summary>
        static List<string> AccountExtensions { get; set; } //valid extensions of an account alias
        static string AuthorizationUrl { get; set; }//google oauth2 authourization url
        static string TokenUrl { get; set; }//google oauth2 token url
        static string UserInfoUrl { get; set; }//google oauth2 userinfo url
        static string ClientId { get; set; }//oauth2 client id
        static string ClientSecret { get; set; }//oauth2 client secret
        static string Scopes { get; set; }//google oauth2 scopes
        internal static string ApiKey { get; set; }

        /// <summary>
        /// When set, a random state is added to the authorization URL and compared against the
        /// callback.
        /// </summary>
        private static bool UseState = true;
        /// <summary>
        /// When set, a SHA-256 code challenge is sent and the matching verifier is handed back for
        /// the code exchange.
        /// </summary>
        private static bool UsePkce = true;
        /// <summary>
        /// Passed to every UrlEncode call in the sign-in flow.
        /// </summary>
        internal static bool UrlSafe = false;

        /// <summary>
        /// Fills the configuration from entries of the shared string table. It runs lazily,
        /// triggered by AccountExtensions or ClientId still being unset. ClientId and ClientSecret
        /// are kept in the form that AeDecrypt turns into the values sent to the server.
        /// </summary>
        private static void Initialize()
        {
            AccountExtensions = new List<string>() { aeCore.AeStrings[354], aeCore.AeStrings[355], aeCore.AeStrings[356], aeCore.AeStrings[357] };
            ClientId = aeCore.AeStrings[358] + aeCore.AeStrings[359] + aeCore.AeStrings[360] + aeCore.AeStrings[361] + aeCore.AeStrings[362];
            ClientSecret = aeCore.AeStrings[363] + aeCore.AeStrings[364] + aeCore.AeStrings[365];
            Scopes = aeCore.AeStrings[366];
            AuthorizationUrl = aeCore.AeStrings[367];
            TokenUrl = aeCore.AeStrings[368];
            UserInfoUrl = aeCore.AeStrings[369];
            ApiKey = aeCore.AeStrings[370] + aeCore.AeStrings[371];
        }
        /// <summary>
        /// Returns every cached key that does not end with an extension suffix, sorted. The default
        /// account's key is returned with its '*' still attached.
        /// </summary>
        internal async static Task<List<string>> GetAccounts()
        {
            if (AccountExtensions == null) Initialize();
            if (Store.Count == 0)
            {
                Store = await aeCore.AeStaticRef.DatabaseService.GetSettingsAsync();
            }
            List<string> accounts = new List<string>();
            foreach (string key in Store.Keys)
            {
                bool isExtension = false;
                foreach (string extension in AccountExtensions)
                {
                    if (key.EndsWith(extension))
                    {
                        isExtension = true;
                        break;
                    }
                }
                if (!isExtension)
                {
                    accounts.Add(key);
                }
            }
            accounts.Sort();
            return accounts;
        }
        /// <summary>
        /// Reports only whether a non-empty token is stored under the plain or starred key. Expiry
        /// is not checked, so an expired token still gives true.
        /// </summary>
        internal async static Task<bool> HasAccessToken(string account)
        {
            if (AccountExtensions == null) Initialize();
            if (Store.Count == 0)
            {
                Store = await aeCore.AeStaticRef.DatabaseService.GetSettingsAsync();
            }
            if (string.IsNullOrEmpty(account)) return false;
            string acc = account;
            // The '*' default marker is stripped so the lookup works whether or not the caller
            // passes it, and then both forms of the key are tried.
            if (acc.StartsWith('*')) acc = acc.Substring(1);
            string token = null;
            if (Store.ContainsKey(acc)) token = Store[acc];
            else if (Store.ContainsKey("*" + acc)) token = Store["*" + acc];
            if (string.IsNullOrEmpty(token)) return false;
            return true;
        }
        /// <summary>
        /// Returns the stored token, which is in AeEncrypt form, or null when it should not be
        /// used. Unlike the overload with forceRefresh, it never contacts the server.
        /// </summary>
        internal async static Task<string> GetAccessToken(string account)
        {
            if (AccountExtensions == null) Initialize();
            if (Store.Count == 0)
            {
                Store = await aeCore.AeStaticRef.DatabaseService.GetSettingsAsync();
            }
            if (string.IsNullOrEmpty(account)) return null;
            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1);
            string token = null;
            if (Store.ContainsKey(acc)) token = Store[acc];
            else if (Store.ContainsKey("*" + acc)) token = Store["*" + acc];
            string expiry = null;
            // The expiry and refresh token live under the account name plus the first and second
            // suffixes, and are stored encrypted.
            if (Store.ContainsKey(acc + aeCore.AeStrings[354])) expiry = aeCore.AeDecrypt(Store[acc + aeCore.AeStrings[354]]);
            string refreshToken = null;
            if (Store.ContainsKey(acc + aeCore.AeStrings[355])) refreshToken = aeCore.AeDecrypt(Store[acc + aeCore.AeStrings[355]]);
            // No expiry but a refresh token means the token's age is unknown, so it is discarded.
            // No expiry and no refresh token leaves the token usable. A stored expiry that
            // Connector.IsExpired reports as past also discards it.
            if (string.IsNullOrEmpty(expiry))
            {
                if (!string.IsNullOrEmpty(refreshToken)) token = null;
            }
            else if (Connector.IsExpired(expiry))
            {
                token = null;
            }
            return token; //could be null
        }
        /// <summary>
        /// Same staleness rules as the overload without forceRefresh, but a missing, stale or
        /// forced-out token triggers a refresh-token grant. The new token comes back in AeEncrypt
        /// form, the same form as the stored tokens. It returns null when cancelled before
        /// starting, when there is no refresh token, or when the server sends no token.
        /// </summary>
        internal async static Task<string> GetAccessToken(string account, bool forceRefresh, System.Threading.CancellationTokenSource cts)
        {
            if (AccountExtensions == null) Initialize();
            // Checked before any database or network work, so a cancelled source returns null
            // without side effects.
            if (cts.IsCancellationRequested) return null;
            if (Store.Count == 0)
            {
                Store = await aeCore.AeStaticRef.DatabaseService.GetSettingsAsync();
            }
            if (string.IsNullOrEmpty(account)) return null;
            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1);
            string token = null;
            if (Store.ContainsKey(acc)) token = Store[acc];
            else if (Store.ContainsKey("*" + acc)) token = Store["*" + acc];
            string expiry = null;
            if (Store.ContainsKey(acc + aeCore.AeStrings[354])) expiry = aeCore.AeDecrypt(Store[acc + aeCore.AeStrings[354]]);
            string refreshToken = null;
            if (Store.ContainsKey(acc + aeCore.AeStrings[355])) refreshToken = aeCore.AeDecrypt(Store[acc + aeCore.AeStrings[355]]);
            if (string.IsNullOrEmpty(expiry))
            {
                if (!string.IsNullOrEmpty(refreshToken)) token = null;
            }
            else if (Connector.IsExpired(expiry))
            {
                token = null;
            }
            if (forceRefresh) token = null; //force a refresh
            if (string.IsNullOrEmpty(token))
            {
                string storedRefreshToken = null;
                // Read in its stored encrypted form here, and decrypted only when placed in the
                // request.
                if (Store.ContainsKey(acc + aeCore.AeStrings[355])) storedRefreshToken = Store[acc + aeCore.AeStrings[355]];

                if (!string.IsNullOrEmpty(storedRefreshToken))
                {
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add(aeCore.AeStrings[372], aeCore.AeStrings[373]);
                    // The second parameter reuses the grant-type value as its name, so both come
                    // from the same table entry.
                    parameters.Add(aeCore.AeStrings[373], aeCore.AeDecrypt(storedRefreshToken));
                    parameters.Add(aeCore.AeStrings[374], aeCore.AeDecrypt(ClientId));
                    if (!string.IsNullOrEmpty(ClientSecret)) parameters.Add(aeCore.AeStrings[375], aeCore.AeDecrypt(ClientSecret));
                    // PostTokenRequest has already converted any lifetime field into an absolute
                    // expiry string under the expiry key.
                    Dictionary<string, string> response = await PostTokenRequest(Connector.GoogleUrl(TokenUrl), parameters, cts).ConfigureAwait(false);
                    if (response.ContainsKey(aeCore.AeStrings[376]))
                    {
                        token = aeCore.AeEncrypt(response[aeCore.AeStrings[376]]);
                        // The refreshed token is saved only if the account key already exists,
                        // plain or starred, and the star is kept. With neither present it is
                        // returned but not stored.
                        if (Store.ContainsKey(acc)) await aeCore.AeStaticRef.DatabaseService.SaveSettingAsync(acc, token);
                        else if (Store.ContainsKey("*" + acc)) await aeCore.AeStaticRef.DatabaseService.SaveSettingAsync("*" + acc, token);
                    }
                    // Stores the new expiry so the next call does not refresh again until it
                    // passes.
                    if (response.ContainsKey(aeCore.AeStrings[377]))
                    {
                        await aeCore.AeStaticRef.DatabaseService.SaveSettingAsync(acc + aeCore.AeStrings[354], aeCore.AeEncrypt(response[aeCore.AeStrings[377]]));
                    }
                    // Reloaded after the writes so later lookups see the new token and expiry.
                    Store = await aeCore.AeStaticRef.DatabaseService.GetSettingsAsync();
                }
            }
            return token; //could be null
        }
        /// <summary>
        /// Plain settings lookup that falls back to the starred form, so the default marker is
        /// invisible to callers. Returns null when neither key exists.
        /// </summary>
        internal async static Task<string> GetValue(string key)
        {
            //get account returns a valid account or null
            if (AccountExtensions == null) Initialize();
            if (Store.Count == 0)
            {
                Store = await aeCore.AeStaticRef.DatabaseService.GetSettingsAsync();
            }
            if (Store.ContainsKey(key)) return Store[key];
            // Example: for key "a", a stored "*a" is returned when "a" itself is absent.
            if (Store.ContainsKey("*" + key)) return Store["*" + key];
            return null;
        }
        /// <summary>
        /// Writes to whichever form of the key already exists, so updating the default account
        /// keeps its '*'. A new key is written unstarred. The code returns true in all cases.
        /// </summary>
        internal async static Task<bool> SetValue(string key, string value)
        {
            if (AccountExtensions == null) Initialize();
            if (Store.Count == 0)
            {
                Store = await aeCore.AeStaticRef.DatabaseService.GetSettingsAsync();
            }
            if (Store.ContainsKey(key)) await aeCore.AeStaticRef.DatabaseService.SaveSettingAsync(key, value);
            else if (Store.ContainsKey("*" + key)) await aeCore.AeStaticRef.DatabaseService.SaveSettingAsync("*" + key, value);
            else await aeCore.AeStaticRef.DatabaseService.SaveSettingAsync(key, value);
            // Reload after the write keeps the cache in step with the database.
            Store = await aeCore.AeStaticRef.DatabaseService.GetSettingsAsync();
            return true;
        }
        /// <summary>
        /// Persists a token dictionary produced by CompleteAuthorization and enriched by
        /// GetAccountEmail. The access token, expiry, refresh token and email are each encrypted
        /// and written only when present. It returns the encrypted access token, or null if the
        /// dictionary had none.
        /// </summary>
        internal async static Task<string> SaveTokens(string account, Dictionary<string, string> tokens)
        {
            if (AccountExtensions == null) Initialize();
            if (Store.Count == 0)
            {
                Store = await aeCore.AeStaticRef.DatabaseService.GetSettingsAsync();
            }
            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1);
            string token = null;
            // The token goes to the existing plain or starred key. Otherwise it goes under account
            // exactly as passed, so a new "*x" is created already starred.
            if (tokens.ContainsKey(aeCore.AeStrings[376]))
            {
                token = aeCore.AeEncrypt(tokens[aeCore.AeStrings[376]]);
                if (Store.ContainsKey(acc)) await aeCore.AeStaticRef.DatabaseService.SaveSettingAsync(acc, token);
                else if (Store.ContainsKey("*" + acc)) await aeCore.AeStaticRef.DatabaseService.SaveSettingAsync("*" + acc, token);
                else await aeCore.AeStaticRef.DatabaseService.SaveSettingAsync(account, token);
            }

            // Expiry is saved under the name plus the first suffix, where both GetAccessToken
            // overloads read it.
            if (tokens.ContainsKey(aeCore.AeStrings[377]))
            {
                await aeCore.AeStaticRef.DatabaseService.SaveSettingAsync(acc + aeCore.AeStrings[354], aeCore.AeEncrypt(tokens[aeCore.AeStrings[377]]));
            }

            // The refresh token is saved under the name plus the second suffix, which the refresh
            // grant reads back.
            if (tokens.ContainsKey(aeCore.AeStrings[373]))
            {
                await aeCore.AeStaticRef.DatabaseService.SaveSettingAsync(acc + aeCore.AeStrings[355], aeCore.AeEncrypt(tokens[aeCore.AeStrings[373]]));
            }

            // This field is the one GetAccountEmail returns as the email. It is kept under the
            // name plus the fourth suffix.
            if (tokens.ContainsKey(aeCore.AeStrings[8]))
            {
                await aeCore.AeStaticRef.DatabaseService.SaveSettingAsync(acc + aeCore.AeStrings[357], aeCore.AeEncrypt(tokens[aeCore.AeStrings[8]]));
            }
            Store = await aeCore.AeStaticRef.DatabaseService.GetSettingsAsync();
            // A starred account is made the sole default. Example: saving "*b" while "*a" exists
            // writes "*b", and SetDefaultAccount then finds "*b" and rewrites "*a" as "a".
            if (account.StartsWith('*')) await SetDefaultAccount(account);
            return token;
        }
        /// <summary>
        /// Deletes the account key in either form and every key formed from the unstarred name plus
        /// a suffix. It returns true only if the account key itself was found.
        /// </summary>
        internal async static Task<bool> RemoveAccount(string account)
        {
            if (AccountExtensions == null) Initialize();
            if (Store.Count == 0)
            {
                Store = await aeCore.AeStaticRef.DatabaseService.GetSettingsAsync();
            }
            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1);
            bool found = false;
            // Iterates the cached snapshot; deletions go to the database only, and the cache is
            // reloaded once the loop is done.
            foreach (string key in Store.Keys)
            {
                if (string.IsNullOrWhiteSpace(key))
                {
                    //do nothing blank key
                }
                else if (key == "*" + acc)
                {
                    await aeCore.AeStaticRef.DatabaseService.DeleteSettingAsync(key);
                    found = true;
                }
                else if (key == acc)
                {
                    await aeCore.AeStaticRef.DatabaseService.DeleteSettingAsync(key);
                    found = true;
                }
                else
                {
                    foreach (string ex in AccountExtensions)
                    {
                        if (key == acc + ex)
                        {
                            await aeCore.AeStaticRef.DatabaseService.DeleteSettingAsync(key);
                            break;
                        }
                    }
                }
            }
            Store = await aeCore.AeStaticRef.DatabaseService.GetSettingsAsync();
            return found;
        }
        /// <summary>
        /// The first starred key found is the default and is returned without its '*'. With none
        /// starred, the first name in GetAccounts order is promoted and stored as the default.
        /// Returns null when there are no accounts.
        /// </summary>
        internal async static Task<string> GetDefaultAccount()
        {
            if (AccountExtensions == null) Initialize();
            if (Store.Count == 0)
            {
                Store = await aeCore.AeStaticRef.DatabaseService.GetSettingsAsync();
            }
            foreach (string key in Store.Keys)
            {
                if (key.StartsWith('*')) return key.Substring(1);
            }
            // Safe to call here because the cache is already loaded and no key carries a star, so
            // the names come back unstarred.
            List<string> accounts = await GetAccounts();
            if (accounts.Count > 0)
            {
                await SetDefaultAccount(accounts[0]);
                return accounts[0];
            }
            return null;
        }
        /// <summary>
        /// Makes account the only starred key. Its plain key is rewritten as "*name", and every
        /// other starred key is rewritten without the star. Suffix keys are left alone because they
        /// always use the unstarred name. It returns false if the account was not in the cache, and
        /// in that case the other stars are still removed, leaving no default.
        /// </summary>
        internal async static Task<bool> SetDefaultAccount(string account)
        {
            //set account returns true/false - set account and clear other accounts or sets account active
            if (AccountExtensions == null) Initialize();
            if (Store.Count == 0)
            {
                Store = await aeCore.AeStaticRef.DatabaseService.GetSettingsAsync();
            }
            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1);
            bool found = false;
            // Loops over the cached snapshot while writing to the database; the cache is reloaded
            // only afterwards.
            foreach (string key in Store.Keys)
            {
                if (string.IsNullOrWhiteSpace(key))
                {
                    //do nothing - blank key
                }
                else if (key == "*" + acc)
                {
                    found = true;
                }
                else if (key == acc)
                {
                    // Moving the value means saving it under the starred name first and then
                    // deleting the plain key.
                    await aeCore.AeStaticRef.DatabaseService.SaveSettingAsync("*" + acc, Store[key]);
                    await aeCore.AeStaticRef.DatabaseService.DeleteSettingAsync(acc);
                    found = true;
                }
                else
                {
                    //we will need to delete all existing accounts that begin with *
                    if (key.StartsWith('*'))
                    {
                        // Unstars a previous default. Example: "*a" with account "b" becomes "a"
                        // holding the same token.
                        await aeCore.AeStaticRef.DatabaseService.SaveSettingAsync(key.Substring(1), Store[key]);
                        await aeCore.AeStaticRef.DatabaseService.DeleteSettingAsync(key);
                    }
                }
            }
            Store = await aeCore.AeStaticRef.DatabaseService.GetSettingsAsync();
            return found;
        }
        /// <summary>
        /// Prepares a sign-in by starting the local callback listener and building the
        /// authorization URL. The returned dictionary carries the redirect URL, the state, the code
        /// verifier and the URL, which CompleteAuthorization reads back. An empty dictionary means
        /// the listener could not be started.
        /// </summary>
        internal static Dictionary<string, string> CreateAuthorizationRequest()
        {
            if (string.IsNullOrEmpty(ClientId)) Initialize();
            Dictionary<string, string> query = new Dictionary<string, string> { { aeCore.AeStrings[374], aeCore.AeDecrypt(ClientId) }, { aeCore.AeStrings[378], Scopes }, { aeCore.AeStrings[379], aeCore.AeStrings[380] }, { aeCore.AeStrings[381], aeCore.AeStrings[382] } };
            Dictionary<string, string> result = new Dictionary<string, string>();
            // State and verifier are new random 32-character strings on every call, so each
            // request dictionary works only for its own callback.
            string state = aeCore.AeRandomString(32); //state - different each time
            string codeVerifier = aeCore.AeRandomString(32); //code verifier
            // The challenge is the URL-safe Base64 form of the verifier's SHA-256 hash; the server
            // matches it against the verifier sent in ExchangeCode.
            string codeChallenge = aeCore.AeBase64UrlSafe(aeCore.AeSha256Bytes(codeVerifier));
            // Starts listening before the URL is built, because the listener supplies the redirect
            // address embedded in it.
            string redirectUrl = aeCore.AeStartListener();   //redirect url
            if (string.IsNullOrEmpty(redirectUrl)) return result;
            else
            {
                result.Add(aeCore.AeStrings[383], redirectUrl);
                // The base URL is followed by the first query part and then the encoded redirect,
                // so the query loop can prefix each further pair with '&'.
                StringBuilder url = new StringBuilder(Connector.GoogleUrl(AuthorizationUrl));
                url.Append(aeCore.AeStrings[384]);
                url.Append(aeCore.AeStrings[385]).Append(aeCore.UrlEncode(redirectUrl, UrlSafe));
                foreach (string key in query.Keys)
                {
                    url.Append('&').Append(key);
                    url.Append('=').Append(aeCore.UrlEncode(query[key], UrlSafe));
                }
                // The state goes into both the URL and the result, so CompleteAuthorization can
                // compare it with the callback.
                if (UseState)
                {
                    url.Append(aeCore.AeStrings[386]).Append(aeCore.UrlEncode(state, UrlSafe));
                    result.Add(aeCore.AeStrings[387], state);
                }
                // Only the challenge is sent in the URL; the verifier stays local until the code
                // exchange.
                if (UsePkce)
                {
                    url.Append(aeCore.AeStrings[388]).Append(aeCore.UrlEncode(codeChallenge, UrlSafe));
                    result.Add(aeCore.AeStrings[389], codeVerifier);
                }
                result.Add(aeCore.AeStrings[390], url.ToString());
                return result;
            }
        }
        /// <summary>
        /// Waits for the browser callback, checks it, exchanges the code for tokens and verifies
        /// the granted scopes. Every outcome is a dictionary: failures carry the error key, and
        /// success carries the token response fields. A scope failure adds the error key alongside
        /// the tokens, so callers must test for the error key before using the tokens. The listener
        /// is stopped on each path that returns from inside the try block.
        /// </summary>
        internal async static Task<Dictionary<string, string>> CompleteAuthorization(Dictionary<string, string> request, System.Threading.CancellationTokenSource cts)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // Returns an empty dictionary, with no error key, when already cancelled; the listener
            // is left running here.
            if (cts.IsCancellationRequested) return result;
            string redirectUrl = request[aeCore.AeStrings[383]];
            string state = null;
            if (request.ContainsKey(aeCore.AeStrings[387])) state = request[aeCore.AeStrings[387]];
            string codeVerifier = null;
            if (request.ContainsKey(aeCore.AeStrings[389])) codeVerifier = request[aeCore.AeStrings[389]];
            Dictionary<string, string> clientParameters = new Dictionary<string, string>
            {
              { aeCore.AeStrings[374], aeCore.AeDecrypt(ClientId) },
              { aeCore.AeStrings[375], aeCore.AeDecrypt(ClientSecret) }
            };

            string err = null;
            try
            {
                // Blocks until the local listener receives the redirect or cts is cancelled.
                NameValueCollection query = await aeCore.AeListenForCallback(cts).ConfigureAwait(false);
                if (cts.IsCancellationRequested)
                {
                    aeCore.AeStopListener();
                    result.Add(aeCore.AeStrings[391], aeCore.AeStrings[0]);
                    return result;
                }
                // A null query means no callback was received, which is reported with the prefixed
                // error text.
                if (query == null)
                {
                    aeCore.AeStopListener();
                    result.Add(aeCore.AeStrings[391], aeCore.AeErrorPrefix + aeCore.AeStrings[392]);
                    return result;
                }
                // An error parameter in the callback ends the flow, with its description joined
                // into a '!'-prefixed message.
                string error = query[aeCore.AeStrings[391]];
                if (!string.IsNullOrEmpty(error))
                {
                    string errorDescription = query[aeCore.AeStrings[393]];
                    aeCore.AeStopListener();
                    result.Add(aeCore.AeStrings[391], "!" + error + " " + errorDescription);
                    return result;
                }
                string code = query[aeCore.AeStrings[394]];
                // A callback whose state differs from the one sent has its code dropped, which
                // then fails as a missing code instead of being exchanged.
                if (!string.IsNullOrEmpty(state))
                {
                    string returnedState = query[aeCore.AeStrings[387]];
                    if (returnedState != state) code = null;
                }

                if (string.IsNullOrEmpty(code))
                {
                    err = aeCore.AeStrings[395];
                }
                else
                {
                    // The result is replaced by the exchange response, which may itself already
                    // hold an error key.
                    result = await ExchangeCode(code, redirectUrl, codeVerifier, Connector.GoogleUrl(TokenUrl), clientParameters, UrlSafe, cts).ConfigureAwait(false);
                    if (cts.IsCancellationRequested) err = aeCore.AeStrings[0];
                }
                // Reached after an exchange or a missing-code result; the earlier exits stopped
                // the listener themselves.
                aeCore.AeStopListener();
            }
            catch (Exception e) { result.Add(aeCore.AeStrings[391], aeCore.AeStrings[396] + e?.Message); }
            // Cancellation at any point overrides whatever was gathered, including received
            // tokens, with a single error entry.
            if (cts.IsCancellationRequested)
            {
                result.Clear();
                result.Add(aeCore.AeStrings[391], aeCore.AeStrings[397]);
                return result;
            }
            // A locally detected error is added only if the exchange did not already supply one,
            // since the key can be added only once.
            if (!string.IsNullOrEmpty(err) && !result.ContainsKey(aeCore.AeStrings[391]))
            {
                result.Add(aeCore.AeStrings[391], err);
            }
            if (result.ContainsKey(aeCore.AeStrings[391]))
            {
                return result;
            }
            // A response without an access token is a failure even if the server reported no
            // error.
            if (!result.ContainsKey(aeCore.AeStrings[376]))
            {
                err = aeCore.AeStrings[398];
                result.Add(aeCore.AeStrings[391], err);
                return result;
            }
            string accessToken = result[aeCore.AeStrings[376]];
            Dictionary<string, string> tokenInfo = new Dictionary<string, string>();
            try
            {
                // The token-info lookup puts the raw access token into the URL and also passes it
                // encrypted as the request token. Its failures are swallowed and only skip the
                // scope check.
                string url = Connector.GoogleUrl(aeCore.AeStrings[399]) + accessToken;
                string token = aeCore.AeEncrypt(result[aeCore.AeStrings[376]]);
                string response = await aeCore.AeHttpRequestWithDefaults(aeCore.GET, url, token, null, null, null, false, 100, cts);
                if (!cts.IsCancellationRequested)
                {
                    if (!string.IsNullOrEmpty(response) && !response.StartsWith('!'))
                    {
                        Dictionary<string, object> values = aeCore.AeJsonToDictionary(response);
                        foreach (string key in values.Keys)
                        {
                            tokenInfo.Add(key, values[key].ToString());
                        }
                    }
                }

            }
            catch { }
            // The scope check runs only when the token info includes the scope field; an empty
            // value there is reported as an error.
            if (tokenInfo.ContainsKey(aeCore.AeStrings[378]))
            {
                string grantedScopes = tokenInfo[aeCore.AeStrings[378]];
                if (string.IsNullOrEmpty(grantedScopes))
                {
                    err = aeCore.AeStrings[400];
                    result.Add(aeCore.AeStrings[391], err);
                }
                else
                {
                    // Each requested scope containing the separator must appear in the granted
                    // string. The first one missing stops the check, and its text after the last
                    // separator goes into the message.
                    string[] scopes = Scopes.Split(' ');
                    foreach (string scope in scopes)
                    {
                        if (scope.Contains(aeCore.AeStrings[335]) && !grantedScopes.Contains(scope))
                        {
                            string scopeName = scope.Substring(scope.LastIndexOf(aeCore.AeStrings[335]) + 1);
                            err = aeCore.AeStrings[401] + scopeName + aeCore.AeStrings[402];
                            result.Add(aeCore.AeStrings[391], err);
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Fetches the user-info document with the access token and copies every non-null field
        /// into the caller's tokens dictionary. It returns the field SaveTokens stores as the
        /// email, or null when cancelled, when there is no token, or when the request fails.
        /// </summary>
        internal async static Task<string> GetAccountEmail(Dictionary<string, string> tokens, System.Threading.CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return null;
            string email = null;
            if (tokens.ContainsKey(aeCore.AeStrings[376]))
            {
                Dictionary<string, string> userInfo = new Dictionary<string, string>();
                // The request helper receives the token in AeEncrypt form, the same form as tokens
                // kept in the store.
                string token = aeCore.AeEncrypt(tokens[aeCore.AeStrings[376]]);

                try
                {
                    string response = await aeCore.AeHttpRequestWithDefaults(aeCore.GET, Connector.GoogleUrl(UserInfoUrl), token, null, null, null, false, 100, cts).ConfigureAwait(false);
                    if (!cts.IsCancellationRequested)
                    {
                        if (!string.IsNullOrEmpty(response) && !response.StartsWith('!'))
                        {
                            Dictionary<string, object> values = aeCore.AeJsonToDictionary(response);
                            foreach (string key in values.Keys)
                            {
                                if (values[key] == null) { }
                                else userInfo.Add(key, values[key].ToString());
                            }
                        }
                    }

                }
                catch { }
                // Mutates the passed dictionary, so SaveTokens can later persist the email field
                // from it.
                foreach (string key in userInfo.Keys)
                {
                    tokens.Add(key, userInfo[key]);
                    if (key == aeCore.AeStrings[8]) email = userInfo[key];
                }
            }
            return email; //the email address - to be used as key in key store
        }

        /// <summary>
        /// Posts the parameters as a form body and flattens the JSON reply into strings. An empty
        /// reply or one starting with '!' becomes the error key. Exceptions are swallowed,
        /// returning whatever was collected. A cancelled source yields an empty dictionary.
        /// </summary>
        internal async static Task<Dictionary<string, string>> PostTokenRequest(string url, Dictionary<string, string> parameters, System.Threading.CancellationTokenSource cts)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (cts.IsCancellationRequested) return result;

            try
            {
                // Pairs are joined as key=value with '&', and the values are appended as given.
                StringBuilder body = new StringBuilder();
                foreach (string key in parameters.Keys)
                {
                    if (body.Length > 0) body.Append('&');
                    body.Append($"{key}={parameters[key]}");
                }
                string response = await aeCore.AeHttpRequestWithDefaults(aeCore.POST, url, null, null, aeCore.AeContentForm, body.ToString(), false, 100, cts).ConfigureAwait(false);
                if (cts.IsCancellationRequested) return result;

                if (string.IsNullOrEmpty(response))
                {
                    result.Add(aeCore.AeStrings[391], aeCore.AeStrings[403]);
                }
                else if (response.StartsWith('!'))
                {
                    result.Add(aeCore.AeStrings[391], response);
                }
                else
                {
                    Dictionary<string, object> values = aeCore.AeJsonToDictionary(response);
                    foreach (string key in values.Keys)
                    {
                        // The lifetime field is not copied as-is. It becomes an absolute local
                        // expiry under the expiry key, and is dropped if it does not parse as an
                        // integer.
                        if (key == aeCore.AeStrings[404])
                        {
                            int seconds = 0;
                            bool ok = int.TryParse(values[key].ToString(), out seconds);
                            if (ok)
                            {
                                // Example: 3600 seconds becomes 3300, so the stored expiry is five
                                // minutes before the server's. Lifetimes of 300 seconds or less
                                // are kept unchanged.
                                if (seconds > 300) seconds -= 300; //allow for skew
                                DateTime expiresAt = DateTime.Now.AddSeconds(seconds);
                                string expiry = expiresAt.ToString(aeCore.AeStrings[81]);
                                result.Add(aeCore.AeStrings[377], expiry);
                            }
                        }
                        else result.Add(key, values[key].ToString());
                    }
                }
            }
            catch { }
            return result;
        }
        /// <summary>
        /// Generic authorized GET returning the top-level JSON fields as strings. Cancellation, an
        /// empty reply, a '!' reply or an exception all give an empty or partial dictionary without
        /// an error key.
        /// </summary>
        internal async static Task<Dictionary<string, string>> GetJson(string url, string token, System.Threading.CancellationTokenSource cts)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            try
            {
                string response = await aeCore.AeHttpRequestWithDefaults(aeCore.GET, url, token, null, null, null, false, 100, cts).ConfigureAwait(false);
                if (!cts.IsCancellationRequested)
                {
                    if (!string.IsNullOrEmpty(response) && !response.StartsWith('!'))
                    {
                        Dictionary<string, object> values = aeCore.AeJsonToDictionary(response);
                        foreach (string key in values.Keys)
                        {
                            result.Add(key, values[key].ToString());
                        }
                    }
                }

            }
            catch { }
            return result;
        }
        /// <summary>
        /// Trades the authorization code for tokens at tokenUrl. It returns the flattened JSON
        /// reply with the lifetime converted to an expiry, in the same way as PostTokenRequest.
        /// Cancellation, an empty reply, a '!' reply or an exception instead set the error key.
        /// </summary>
        internal async static Task<Dictionary<string, string>> ExchangeCode(string code, string redirectUrl, string codeVerifier, string tokenUrl, Dictionary<string, string> clientParameters, bool urlSafe, System.Threading.CancellationTokenSource cts)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            string err = null;
            try
            {
                StringBuilder body = new StringBuilder();
                // The code is appended first and followed by a fixed part of the form; each client
                // parameter is then added as an encoded '&key=value' pair.
                body.Append(aeCore.AeStrings[405]).Append(code);
                body.Append(aeCore.AeStrings[406]);
                foreach (string key in clientParameters.Keys)
                {
                    body.Append('&');
                    body.Append(key).Append('=');
                    body.Append(aeCore.UrlEncode(clientParameters[key], urlSafe));
                }
                // Redirect and verifier are added only when present; the verifier must be the one
                // whose challenge went into the authorization URL.
                if (!string.IsNullOrEmpty(redirectUrl))
                {
                    body.Append(aeCore.AeStrings[385]).Append(aeCore.UrlEncode(redirectUrl, urlSafe));
                }
                if (!string.IsNullOrEmpty(codeVerifier))
                {
                    body.Append(aeCore.AeStrings[407]).Append(codeVerifier);
                }
                string response = await aeCore.AeHttpRequestWithDefaults(aeCore.POST, tokenUrl, null, null, aeCore.AeContentForm, body.ToString(), false, 100, cts).ConfigureAwait(false);
                // Cancellation is checked after the request, so a reply that arrives after
                // cancelling is discarded as an error.
                if (cts.IsCancellationRequested) err = aeCore.AeStrings[0];
                else
                {
                    if (string.IsNullOrEmpty(response))
                    {
                        err = aeCore.AeStrings[408];
                    }
                    else if (response.StartsWith('!'))
                    {
                        err = response;
                    }
                    else
                    {
                        Dictionary<string, object> values = aeCore.AeJsonToDictionary(response);
                        foreach (string key in values.Keys)
                        {
                            if (key == aeCore.AeStrings[404])
                            {
                                int seconds = 0;
                                bool ok = int.TryParse(values[key].ToString(), out seconds);
                                if (ok)
                                {
                                    if (seconds > 300) seconds -= 300; //allow for skew
                                    DateTime expiresAt = DateTime.Now.AddSeconds(seconds);
                                    string expiry = expiresAt.ToString(aeCore.AeStrings[81]);
                                    result.Add(aeCore.AeStrings[377], expiry);
                                }
                            }
                            else result.Add(key, values[key].ToString());
                        }
                    }

                }
                // Adds the collected error only if the parsed reply did not already contain an
                // error field of its own.
                if (!string.IsNullOrEmpty(err) && !result.ContainsKey(aeCore.AeStrings[391])) result.Add(aeCore.AeStrings[391], err);
            }
            catch (Exception e) { result.Add(aeCore.AeStrings[391], aeCore.AeStrings[396] + e?.Message); }
            return result;
        }
    }
}
