using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Threading.Tasks;
using PririTia;
namespace PririTia.alleLix
{
    class AeqJzB
    {
        // *** all methods in this class are static this is to allow all connectors to use the same secret key

        internal static Dictionary<string, string> Ae3bGq = new Dictionary<string, string>();

        static List<string> AccountExtensions { get; set; } //valid extensions of an account alias
        static string AuthorizationUrl { get; set; }//google oauth2 authourization url
        static string TokenUrl { get; set; }//google oauth2 token url
        static string UserInfoUrl { get; set; }//google oauth2 userinfo url
        static string ClientId { get; set; }//oauth2 client id
        static string ClientSecret { get; set; }//oauth2 client secret
        static string Scopes { get; set; }//google oauth2 scopes
        internal static string AeQjZg { get; set; }

        private static bool UseState = true;
        private static bool UsePkce = true;
        internal static bool AeJwy = false;
        internal static bool url_encoding => AeJwy;

        private static void Initialize()
        {
            AccountExtensions = new List<string>() { aeCore.g[354], aeCore.g[355], aeCore.g[356], aeCore.g[357] };
            ClientId = aeCore.g[358] + aeCore.g[359] + aeCore.g[360] + aeCore.g[361] + aeCore.g[362];
            ClientSecret = aeCore.g[363] + aeCore.g[364] + aeCore.g[365];
            Scopes = aeCore.g[366];
            AuthorizationUrl = aeCore.g[367];
            TokenUrl = aeCore.g[368];
            UserInfoUrl = aeCore.g[369];
            AeQjZg = aeCore.g[370] + aeCore.g[371];
        }
        internal async static Task<List<string>> AeXGk()
        {
            if (AccountExtensions == null) Initialize();
            if (Ae3bGq.Count == 0)
            {
                Ae3bGq = await aeCore.Ae5q1bQ1g.DatabaseService.AeYjQ();
            }
            List<string> accounts = new List<string>();
            foreach (string key in Ae3bGq.Keys)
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
        internal async static Task<bool> AeqjJ(string account)
        {
            if (AccountExtensions == null) Initialize();
            if (Ae3bGq.Count == 0)
            {
                Ae3bGq = await aeCore.Ae5q1bQ1g.DatabaseService.AeYjQ();
            }
            if (string.IsNullOrEmpty(account)) return false;
            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1);
            string token = null;
            if (Ae3bGq.ContainsKey(acc)) token = Ae3bGq[acc];
            else if (Ae3bGq.ContainsKey("*" + acc)) token = Ae3bGq["*" + acc];
            if (string.IsNullOrEmpty(token)) return false;
            return true;
        }
        internal async static Task<string> Ae7qbJ(string account)
        {
            if (AccountExtensions == null) Initialize();
            if (Ae3bGq.Count == 0)
            {
                Ae3bGq = await aeCore.Ae5q1bQ1g.DatabaseService.AeYjQ();
            }
            if (string.IsNullOrEmpty(account)) return null;
            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1);
            string token = null;
            if (Ae3bGq.ContainsKey(acc)) token = Ae3bGq[acc];
            else if (Ae3bGq.ContainsKey("*" + acc)) token = Ae3bGq["*" + acc];
            string expiry = null;
            if (Ae3bGq.ContainsKey(acc + aeCore.g[354])) expiry = aeCore.Ae7qZJB(Ae3bGq[acc + aeCore.g[354]]);
            string refreshToken = null;
            if (Ae3bGq.ContainsKey(acc + aeCore.g[355])) refreshToken = aeCore.Ae7qZJB(Ae3bGq[acc + aeCore.g[355]]);
            if (string.IsNullOrEmpty(expiry))
            {
                if (!string.IsNullOrEmpty(refreshToken)) token = null;
            }
            else if (Connector.AeB3vG(expiry))
            {
                token = null;
            }
            return token; //could be null
        }
        internal async static Task<string> Ae7qbJ(string account, bool forceRefresh, System.Threading.CancellationTokenSource cts)
        {
            if (AccountExtensions == null) Initialize();
            if (cts.IsCancellationRequested) return null;
            if (Ae3bGq.Count == 0)
            {
                Ae3bGq = await aeCore.Ae5q1bQ1g.DatabaseService.AeYjQ();
            }
            if (string.IsNullOrEmpty(account)) return null;
            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1);
            string token = null;
            if (Ae3bGq.ContainsKey(acc)) token = Ae3bGq[acc];
            else if (Ae3bGq.ContainsKey("*" + acc)) token = Ae3bGq["*" + acc];
            string expiry = null;
            if (Ae3bGq.ContainsKey(acc + aeCore.g[354])) expiry = aeCore.Ae7qZJB(Ae3bGq[acc + aeCore.g[354]]);
            string refreshToken = null;
            if (Ae3bGq.ContainsKey(acc + aeCore.g[355])) refreshToken = aeCore.Ae7qZJB(Ae3bGq[acc + aeCore.g[355]]);
            if (string.IsNullOrEmpty(expiry))
            {
                if (!string.IsNullOrEmpty(refreshToken)) token = null;
            }
            else if (Connector.AeB3vG(expiry))
            {
                token = null;
            }
            if (forceRefresh) token = null; //force a refresh
            if (string.IsNullOrEmpty(token))
            {
                string storedRefreshToken = null;
                if (Ae3bGq.ContainsKey(acc + aeCore.g[355])) storedRefreshToken = Ae3bGq[acc + aeCore.g[355]];

                if (!string.IsNullOrEmpty(storedRefreshToken))
                {
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add(aeCore.g[372], aeCore.g[373]);
                    parameters.Add(aeCore.g[373], aeCore.Ae7qZJB(storedRefreshToken));
                    parameters.Add(aeCore.g[374], aeCore.Ae7qZJB(ClientId));
                    if (!string.IsNullOrEmpty(ClientSecret)) parameters.Add(aeCore.g[375], aeCore.Ae7qZJB(ClientSecret));
                    Dictionary<string, string> response = await AeQ7vG(Connector.AeGoogle(TokenUrl), parameters, cts).ConfigureAwait(false);
                    if (response.ContainsKey(aeCore.g[376]))
                    {
                        token = aeCore.AeQZj2y(response[aeCore.g[376]]);
                        if (Ae3bGq.ContainsKey(acc)) await aeCore.Ae5q1bQ1g.DatabaseService.Aey2kw(acc, token);
                        else if (Ae3bGq.ContainsKey("*" + acc)) await aeCore.Ae5q1bQ1g.DatabaseService.Aey2kw("*" + acc, token);
                    }
                    if (response.ContainsKey(aeCore.g[377]))
                    {
                        await aeCore.Ae5q1bQ1g.DatabaseService.Aey2kw(acc + aeCore.g[354], aeCore.AeQZj2y(response[aeCore.g[377]]));
                    }
                    Ae3bGq = await aeCore.Ae5q1bQ1g.DatabaseService.AeYjQ();
                }
            }
            return token; //could be null
        }
        internal async static Task<string> Aeqb3k(string key)
        {
            //get account returns a valid account or null
            if (AccountExtensions == null) Initialize();
            if (Ae3bGq.Count == 0)
            {
                Ae3bGq = await aeCore.Ae5q1bQ1g.DatabaseService.AeYjQ();
            }
            if (Ae3bGq.ContainsKey(key)) return Ae3bGq[key];
            if (Ae3bGq.ContainsKey("*" + key)) return Ae3bGq["*" + key];
            return null;
        }
        internal async static Task<bool> Ae7q2bb(string key, string value)
        {
            if (AccountExtensions == null) Initialize();
            if (Ae3bGq.Count == 0)
            {
                Ae3bGq = await aeCore.Ae5q1bQ1g.DatabaseService.AeYjQ();
            }
            if (Ae3bGq.ContainsKey(key)) await aeCore.Ae5q1bQ1g.DatabaseService.Aey2kw(key, value);
            else if (Ae3bGq.ContainsKey("*" + key)) await aeCore.Ae5q1bQ1g.DatabaseService.Aey2kw("*" + key, value);
            else await aeCore.Ae5q1bQ1g.DatabaseService.Aey2kw(key, value);
            Ae3bGq = await aeCore.Ae5q1bQ1g.DatabaseService.AeYjQ();
            return true;
        }
        internal static Task<string> ProcessToken(string account, Dictionary<string, string> tokens) => AeXgV(account, tokens);
        internal async static Task<string> AeXgV(string account, Dictionary<string, string> tokens)
        {
            if (AccountExtensions == null) Initialize();
            if (Ae3bGq.Count == 0)
            {
                Ae3bGq = await aeCore.Ae5q1bQ1g.DatabaseService.AeYjQ();
            }
            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1);
            string token = null;
            if (tokens.ContainsKey(aeCore.g[376]))
            {
                token = aeCore.AeQZj2y(tokens[aeCore.g[376]]);
                if (Ae3bGq.ContainsKey(acc)) await aeCore.Ae5q1bQ1g.DatabaseService.Aey2kw(acc, token);
                else if (Ae3bGq.ContainsKey("*" + acc)) await aeCore.Ae5q1bQ1g.DatabaseService.Aey2kw("*" + acc, token);
                else await aeCore.Ae5q1bQ1g.DatabaseService.Aey2kw(account, token);
            }

            if (tokens.ContainsKey(aeCore.g[377]))
            {
                await aeCore.Ae5q1bQ1g.DatabaseService.Aey2kw(acc + aeCore.g[354], aeCore.AeQZj2y(tokens[aeCore.g[377]]));
            }

            if (tokens.ContainsKey(aeCore.g[373]))
            {
                await aeCore.Ae5q1bQ1g.DatabaseService.Aey2kw(acc + aeCore.g[355], aeCore.AeQZj2y(tokens[aeCore.g[373]]));
            }

            if (tokens.ContainsKey(aeCore.g[8]))
            {
                await aeCore.Ae5q1bQ1g.DatabaseService.Aey2kw(acc + aeCore.g[357], aeCore.AeQZj2y(tokens[aeCore.g[8]]));
            }
            Ae3bGq = await aeCore.Ae5q1bQ1g.DatabaseService.AeYjQ();
            if (account.StartsWith('*')) await AeQB9v(account);
            return token;
        }
        internal async static Task<bool> Aejgy(string account)
        {
            if (AccountExtensions == null) Initialize();
            if (Ae3bGq.Count == 0)
            {
                Ae3bGq = await aeCore.Ae5q1bQ1g.DatabaseService.AeYjQ();
            }
            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1);
            bool found = false;
            foreach (string key in Ae3bGq.Keys)
            {
                if (string.IsNullOrWhiteSpace(key))
                {
                    //do nothing blank key
                }
                else if (key == "*" + acc)
                {
                    await aeCore.Ae5q1bQ1g.DatabaseService.Ae1vWj(key);
                    found = true;
                }
                else if (key == acc)
                {
                    await aeCore.Ae5q1bQ1g.DatabaseService.Ae1vWj(key);
                    found = true;
                }
                else
                {
                    foreach (string ex in AccountExtensions)
                    {
                        if (key == acc + ex)
                        {
                            await aeCore.Ae5q1bQ1g.DatabaseService.Ae1vWj(key);
                            break;
                        }
                    }
                }
            }
            Ae3bGq = await aeCore.Ae5q1bQ1g.DatabaseService.AeYjQ();
            return found;
        }
        internal async static Task<string> Ae6qBX()
        {
            if (AccountExtensions == null) Initialize();
            if (Ae3bGq.Count == 0)
            {
                Ae3bGq = await aeCore.Ae5q1bQ1g.DatabaseService.AeYjQ();
            }
            foreach (string key in Ae3bGq.Keys)
            {
                if (key.StartsWith('*')) return key.Substring(1);
            }
            List<string> accounts = await AeXGk();
            if (accounts.Count > 0)
            {
                await AeQB9v(accounts[0]);
                return accounts[0];
            }
            return null;
        }
        internal async static Task<bool> AeQB9v(string account)
        {
            //set account returns true/false - set account and clear other accounts or sets account active
            if (AccountExtensions == null) Initialize();
            if (Ae3bGq.Count == 0)
            {
                Ae3bGq = await aeCore.Ae5q1bQ1g.DatabaseService.AeYjQ();
            }
            string acc = account;
            if (acc.StartsWith('*')) acc = acc.Substring(1);
            bool found = false;
            foreach (string key in Ae3bGq.Keys)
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
                    await aeCore.Ae5q1bQ1g.DatabaseService.Aey2kw("*" + acc, Ae3bGq[key]);
                    await aeCore.Ae5q1bQ1g.DatabaseService.Ae1vWj(acc);
                    found = true;
                }
                else
                {
                    //we will need to delete all existing accounts that begin with *
                    if (key.StartsWith('*'))
                    {
                        await aeCore.Ae5q1bQ1g.DatabaseService.Aey2kw(key.Substring(1), Ae3bGq[key]);
                        await aeCore.Ae5q1bQ1g.DatabaseService.Ae1vWj(key);
                    }
                }
            }
            Ae3bGq = await aeCore.Ae5q1bQ1g.DatabaseService.AeYjQ();
            return found;
        }
        internal static Dictionary<string, string> authDictionaryIndex() => AeQV5w();
        internal static Dictionary<string, string> AeQV5w()
        {
            if (string.IsNullOrEmpty(ClientId)) Initialize();
            Dictionary<string, string> query = new Dictionary<string, string> { { aeCore.g[374], aeCore.Ae7qZJB(ClientId) }, { aeCore.g[378], Scopes }, { aeCore.g[379], aeCore.g[380] }, { aeCore.g[381], aeCore.g[382] } };
            Dictionary<string, string> result = new Dictionary<string, string>();
            string state = aeCore.Ae4vkz(32); //state - different each time
            string codeVerifier = aeCore.Ae4vkz(32); //code verifier
            string codeChallenge = aeCore.AeJ0bj(aeCore.Ae3qww7j(codeVerifier));
            string redirectUrl = aeCore.Aevgv();   //redirect url
            if (string.IsNullOrEmpty(redirectUrl)) return result;
            else
            {
                result.Add(aeCore.g[383], redirectUrl);
                StringBuilder url = new StringBuilder(Connector.AeGoogle(AuthorizationUrl));
                url.Append(aeCore.g[384]);
                url.Append(aeCore.g[385]).Append(aeCore.UrlEncode(redirectUrl, AeJwy));
                foreach (string key in query.Keys)
                {
                    url.Append('&').Append(key);
                    url.Append('=').Append(aeCore.UrlEncode(query[key], AeJwy));
                }
                if (UseState)
                {
                    url.Append(aeCore.g[386]).Append(aeCore.UrlEncode(state, AeJwy));
                    result.Add(aeCore.g[387], state);
                }
                if (UsePkce)
                {
                    url.Append(aeCore.g[388]).Append(aeCore.UrlEncode(codeChallenge, AeJwy));
                    result.Add(aeCore.g[389], codeVerifier);
                }
                result.Add(aeCore.g[390], url.ToString());
                return result;
            }
        }
        internal static Task<Dictionary<string, string>> Authorize(Dictionary<string, string> request, System.Threading.CancellationTokenSource cts) => Ae7v2q(request, cts);
        internal async static Task<Dictionary<string, string>> Ae7v2q(Dictionary<string, string> request, System.Threading.CancellationTokenSource cts)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (cts.IsCancellationRequested) return result;
            string redirectUrl = request[aeCore.g[383]];
            string state = null;
            if (request.ContainsKey(aeCore.g[387])) state = request[aeCore.g[387]];
            string codeVerifier = null;
            if (request.ContainsKey(aeCore.g[389])) codeVerifier = request[aeCore.g[389]];
            Dictionary<string, string> clientParameters = new Dictionary<string, string>
            {
              { aeCore.g[374], aeCore.Ae7qZJB(ClientId) },
              { aeCore.g[375], aeCore.Ae7qZJB(ClientSecret) }
            };

            string err = null;
            try
            {
                NameValueCollection query = await aeCore.AeqvB(cts).ConfigureAwait(false);
                if (cts.IsCancellationRequested)
                {
                    aeCore.AeVGK();
                    result.Add(aeCore.g[391], aeCore.g[0]);
                    return result;
                }
                if (query == null)
                {
                    aeCore.AeVGK();
                    result.Add(aeCore.g[391], "!Error " + aeCore.g[392]);
                    return result;
                }
                string error = query[aeCore.g[391]];
                if (!string.IsNullOrEmpty(error))
                {
                    string errorDescription = query[aeCore.g[393]];
                    aeCore.AeVGK();
                    result.Add(aeCore.g[391], "!" + error + " " + errorDescription);
                    return result;
                }
                string code = query[aeCore.g[394]];
                if (!string.IsNullOrEmpty(state))
                {
                    string returnedState = query[aeCore.g[387]];
                    if (returnedState != state) code = null;
                }

                if (string.IsNullOrEmpty(code))
                {
                    err = aeCore.g[395];
                }
                else
                {
                    result = await AejWW(code, redirectUrl, codeVerifier, Connector.AeGoogle(TokenUrl), clientParameters, AeJwy, cts).ConfigureAwait(false);
                    if (cts.IsCancellationRequested) err = aeCore.g[0];
                }
                aeCore.AeVGK();
            }
            catch (Exception e) { result.Add(aeCore.g[391], aeCore.g[396] + e?.Message); }
            if (cts.IsCancellationRequested)
            {
                result.Clear();
                result.Add(aeCore.g[391], aeCore.g[397]);
                return result;
            }
            if (!string.IsNullOrEmpty(err) && !result.ContainsKey(aeCore.g[391]))
            {
                result.Add(aeCore.g[391], err);
            }
            if (result.ContainsKey(aeCore.g[391]))
            {
                return result;
            }
            if (!result.ContainsKey(aeCore.g[376]))
            {
                err = aeCore.g[398];
                result.Add(aeCore.g[391], err);
                return result;
            }
            string accessToken = result[aeCore.g[376]];
            Dictionary<string, string> tokenInfo = new Dictionary<string, string>();
            try
            {
                string url = Connector.AeGoogle(aeCore.g[399]) + accessToken;
                string token = aeCore.AeQZj2y(result[aeCore.g[376]]);
                string response = await aeCore.Aeq7kZK("GET", url, token, null, null, null, false, 100, cts);
                if (!cts.IsCancellationRequested)
                {
                    if (!string.IsNullOrEmpty(response) && !response.StartsWith('!'))
                    {
                        Dictionary<string, object> values = aeCore.Aeqqjx(response);
                        foreach (string key in values.Keys)
                        {
                            tokenInfo.Add(key, values[key].ToString());
                        }
                    }
                }

            }
            catch { }
            if (tokenInfo.ContainsKey(aeCore.g[378]))
            {
                string grantedScopes = tokenInfo[aeCore.g[378]];
                if (string.IsNullOrEmpty(grantedScopes))
                {
                    err = aeCore.g[400];
                    result.Add(aeCore.g[391], err);
                }
                else
                {
                    string[] scopes = Scopes.Split(' ');
                    foreach (string scope in scopes)
                    {
                        if (scope.Contains(aeCore.g[335]) && !grantedScopes.Contains(scope))
                        {
                            string scopeName = scope.Substring(scope.LastIndexOf(aeCore.g[335]) + 1);
                            err = aeCore.g[401] + scopeName + aeCore.g[402];
                            result.Add(aeCore.g[391], err);
                            break;
                        }
                    }
                }
            }
            return result;
        }

        internal static Task<string> GetAccountName(Dictionary<string, string> tokens, System.Threading.CancellationTokenSource cts) => Aej1k2v(tokens, cts);
        internal async static Task<string> Aej1k2v(Dictionary<string, string> tokens, System.Threading.CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return null;
            string email = null;
            if (tokens.ContainsKey(aeCore.g[376]))
            {
                Dictionary<string, string> userInfo = new Dictionary<string, string>();
                string token = aeCore.AeQZj2y(tokens[aeCore.g[376]]);

                try
                {
                    string response = await aeCore.Aeq7kZK("GET", Connector.AeGoogle(UserInfoUrl), token, null, null, null, false, 100, cts).ConfigureAwait(false);
                    if (!cts.IsCancellationRequested)
                    {
                        if (!string.IsNullOrEmpty(response) && !response.StartsWith('!'))
                        {
                            Dictionary<string, object> values = aeCore.Aeqqjx(response);
                            foreach (string key in values.Keys)
                            {
                                if (values[key] == null) { }
                                else userInfo.Add(key, values[key].ToString());
                            }
                        }
                    }

                }
                catch { }
                foreach (string key in userInfo.Keys)
                {
                    tokens.Add(key, userInfo[key]);
                    if (key == aeCore.g[8]) email = userInfo[key];
                }
            }
            return email; //the email address - to be used as key in key store
        }

        internal async static Task<Dictionary<string, string>> AeQ7vG(string url, Dictionary<string, string> parameters, System.Threading.CancellationTokenSource cts)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (cts.IsCancellationRequested) return result;

            try
            {
                StringBuilder body = new StringBuilder();
                foreach (string key in parameters.Keys)
                {
                    if (body.Length > 0) body.Append('&');
                    body.Append($"{key}={parameters[key]}");
                }
                string response = await aeCore.Aeq7kZK("POST", url, null, null, "application/x-www-form-urlencoded", body.ToString(), false, 100, cts).ConfigureAwait(false);
                if (cts.IsCancellationRequested) return result;

                if (string.IsNullOrEmpty(response))
                {
                    result.Add(aeCore.g[391], aeCore.g[403]);
                }
                else if (response.StartsWith('!'))
                {
                    result.Add(aeCore.g[391], response);
                }
                else
                {
                    Dictionary<string, object> values = aeCore.Aeqqjx(response);
                    foreach (string key in values.Keys)
                    {
                        if (key == aeCore.g[404])
                        {
                            int seconds = 0;
                            bool ok = int.TryParse(values[key].ToString(), out seconds);
                            if (ok)
                            {
                                if (seconds > 300) seconds -= 300; //allow for skew
                                DateTime expiresAt = DateTime.Now.AddSeconds(seconds);
                                string expiry = expiresAt.ToString(aeCore.g[81]);
                                result.Add(aeCore.g[377], expiry);
                            }
                        }
                        else result.Add(key, values[key].ToString());
                    }
                }
            }
            catch { }
            return result;
        }
        internal async static Task<Dictionary<string, string>> AeK9x4z(string url, string token, System.Threading.CancellationTokenSource cts)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            try
            {
                string response = await aeCore.Aeq7kZK("GET", url, token, null, null, null, false, 100, cts).ConfigureAwait(false);
                if (!cts.IsCancellationRequested)
                {
                    if (!string.IsNullOrEmpty(response) && !response.StartsWith('!'))
                    {
                        Dictionary<string, object> values = aeCore.Aeqqjx(response);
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
        internal async static Task<Dictionary<string, string>> AejWW(string code, string redirectUrl, string codeVerifier, string tokenUrl, Dictionary<string, string> clientParameters, bool encodeOption, System.Threading.CancellationTokenSource cts)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            string err = null;
            try
            {
                StringBuilder body = new StringBuilder();
                body.Append(aeCore.g[405]).Append(code);
                body.Append(aeCore.g[406]);
                foreach (string key in clientParameters.Keys)
                {
                    body.Append('&');
                    body.Append(key).Append('=');
                    body.Append(aeCore.UrlEncode(clientParameters[key], encodeOption));
                }
                if (!string.IsNullOrEmpty(redirectUrl))
                {
                    body.Append(aeCore.g[385]).Append(aeCore.UrlEncode(redirectUrl, encodeOption));
                }
                if (!string.IsNullOrEmpty(codeVerifier))
                {
                    body.Append(aeCore.g[407]).Append(codeVerifier);
                }
                string response = await aeCore.Aeq7kZK("POST", tokenUrl, null, null, "application/x-www-form-urlencoded", body.ToString(), false, 100, cts).ConfigureAwait(false);
                if (cts.IsCancellationRequested) err = aeCore.g[0];
                else
                {
                    if (string.IsNullOrEmpty(response))
                    {
                        err = aeCore.g[408];
                    }
                    else if (response.StartsWith('!'))
                    {
                        err = response;
                    }
                    else
                    {
                        Dictionary<string, object> values = aeCore.Aeqqjx(response);
                        foreach (string key in values.Keys)
                        {
                            if (key == aeCore.g[404])
                            {
                                int seconds = 0;
                                bool ok = int.TryParse(values[key].ToString(), out seconds);
                                if (ok)
                                {
                                    if (seconds > 300) seconds -= 300; //allow for skew
                                    DateTime expiresAt = DateTime.Now.AddSeconds(seconds);
                                    string expiry = expiresAt.ToString(aeCore.g[81]);
                                    result.Add(aeCore.g[377], expiry);
                                }
                            }
                            else result.Add(key, values[key].ToString());
                        }
                    }

                }
                if (!string.IsNullOrEmpty(err) && !result.ContainsKey(aeCore.g[391])) result.Add(aeCore.g[391], err);
            }
            catch (Exception e) { result.Add(aeCore.g[391], aeCore.g[396] + e?.Message); }
            return result;
        }
    }
}
