/*
 * A Blazor page at /webmastertools/accounts that runs inside a popup window and lets the user add,
 * refresh, delete or set a default account through GoogleAccounts, then hand the chosen account
 * back to the window. OnInitialized finds the popup registered under this page's path and takes
 * its argument list; the first render then loads the saved accounts. Add and refresh go through
 * RequestLoginAsync and WaitForLoginAsync, which open a browser for authorization and then block
 * on a semaphore until the user confirms a reference name with OnLoginButton or cancels. While an
 * account action runs, IsBusy is true and loginCancellation holds the linked token source that the
 * Cancel buttons trigger.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using System.Threading;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PririTia;
using static PririTia.aeCore;

namespace PririTia.alleLix
{
    [Route("/webmastertools/accounts")]

    public partial class Accounts : ComponentBase
    {
        /// <summary>
        /// Doubles as the idle status text and as the marker StatusStyle compares against; each
        /// handler resets Status to it before acting, so a stale error turns back to grey.
        /// </summary>
        private static string description = "Accounts available in this connector";
        public string Status { get; set; } = description; // Initialize the status property
        private string helpTopic = "APIs-Webmaster-Tools/webmaster-tools-connector#webmaster-tools-connector-usage";
        private PopupWindow popupWindow;
        /// <summary>
        /// Starts true so that footer, account and login buttons are ignored until the first load
        /// in OnAfterRenderAsync has finished.
        /// </summary>
        private bool isBusy = true;
        internal bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; OnPropertyChanged("IsBusy"); }
        }

        /// <summary>
        /// The setters pass explicit names, so the null check only matters for callers relying on
        /// CallerMemberName.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            if (name != null) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private string pagePath = null;
        private List<string> windowArguments = new List<string>();
        private string notes = null;
        /// <summary>
        /// Like the other setters below, this raises PropertyChanged only when the value really
        /// changes.
        /// </summary>
        private string Notes
        {
            get { return notes; }
            set { if (value != notes) { notes = value; OnPropertyChanged("Notes"); } }
        }

        private ObservableCollection<string> listItems { get; set; } = new ObservableCollection<string>();
        private string[] profile = null;
        private string[] Profile
        {
            get { return profile; }
            set { if (value != profile) { profile = value; OnPropertyChanged("Profile"); } }
        }

        protected override void OnInitialized()
        {
            pagePath = nm.Uri.Replace(nm.BaseUri, "/");
            // When no window is queued under that path, popupWindow stays null and windowArguments
            // stays an empty list.
            if (aeCore.AeWindowQueue.ContainsKey(pagePath))
            {
                popupWindow = aeCore.AeWindowQueue[pagePath];
                windowArguments = popupWindow.Items;
            }
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Accounts are loaded once, after the first render; the finally block clears IsBusy
            // even if loading throws, and the exception still propagates.
            if (firstRender)
            {
                IsBusy = true;
                try
                {
                    await LoadAccountsAsync();
                }
                finally
                {
                    if (!AirEnabled) await AeSyncContext;
                    IsBusy = false; StateHasChanged();
                }
            }
        }
        private CancellationTokenSource loginCancellation;
        [Inject]
        private NavigationManager nm { get; set; } = null;
        /// <summary>
        /// Cancel is honoured even while busy; every other footer action is ignored until the
        /// current operation ends.
        /// </summary>
        public async Task OnFooterButton(object tag)
        {
            if (tag.Equals("Cancel"))
            {
                // During a login, Cancel marks the result with Status "Ok" and cancels the linked
                // source, so WaitForLoginAsync stops waiting and nothing is saved; otherwise it
                // cancels the whole popup and closes it.
                if (IsLoggingIn)
                {
                    if (loginValues.ContainsKey("Status")) loginValues["Status"] = "Ok"; else loginValues.Add("Status", "Ok");
                    if (loginCancellation != null && !loginCancellation.IsCancellationRequested) loginCancellation.Cancel();
                }
                else
                {
                    if (popupWindow.CancellationSource != null && !popupWindow.CancellationSource.IsCancellationRequested) popupWindow.CancellationSource.Cancel();
                    await popupWindow.Close();
                }
            }
            else if (!IsBusy)
            {
                Status = description;
                if (tag.Equals("Help"))
                {
                    AeOpenBrowser(string.Concat(AeHelpUrl, helpTopic, AeHelpTracking));
                }
                else if (tag.Equals("OK"))
                {
                    // Any existing argument starting with the account prefix is dropped and one
                    // new entry, prefix plus the selected account without its leading '*', is put
                    // first; with nothing selected the answers are left untouched.
                    if (!string.IsNullOrEmpty(SelectedAccount)) popupWindow.Answers = windowArguments.Where(a => !a.StartsWith(AeStrings[230] + AeStrings[413] + AeStrings[412])).Prepend(AeStrings[230] + AeStrings[413] + AeStrings[412] + SelectedAccount.TrimStart('*')).ToList();
                    await popupWindow.Close();
                }
                if (!AirEnabled) await AeSyncContext;
            }
        }

        /// <summary>
        /// Runs one account action at a time: the IsBusy guard drops clicks while another action or
        /// the first load is in progress.
        /// </summary>
        public async Task OnAccountButton(object tag)
        {
            if (IsBusy) return;
            Status = description;
            IsBusy = true; await InvokeAsync(StateHasChanged);
            // Short pause after requesting the render so the busy state can be drawn before the
            // long-running work begins.
            await Task.Delay(50);
            try
            {
                using (var cancellation = new OperationScope(popupWindow.CancellationSource))
                {
                    // Exposes the linked token source to OnFooterButton and OnLoginButton so they
                    // can cancel an ongoing login; it is cleared again in the finally block.
                    loginCancellation = cancellation.LinkedSource;
                    if (tag.Equals("AccountAdd"))
                    {
                        AeStaticRef.AeReadyFlag("Add an account.");
                        string accountId = null;
                        // A null account id asks the login flow for a new account; the id then
                        // comes back in the result under "ID".
                        Dictionary<string, string> result = await RequestLoginAsync(accountId, null, cancellation.LinkedSource);
                        if (result.ContainsKey("ID")) accountId = result["ID"];
                        // A "Status" entry means the login failed or was cancelled, and its text
                        // is shown instead of saving tokens.
                        if (result.ContainsKey("Status")) Status = result["Status"];
                        else if (string.IsNullOrEmpty(accountId)) Status = "...No ID to add to the register...";
                        else
                        {
                            await GoogleAccounts.SaveTokens(accountId, result);
                            await LoadAccountsAsync();
                        }
                    }
                    else if (tag.Equals("AccountRefresh"))
                    {
                        AeStaticRef.AeReadyFlag("Refresh the connection.");
                        if (string.IsNullOrEmpty(SelectedAccount))
                        {
                            Status = "...No ID to add to the register...";
                        }
                        else
                        {
                            string accountId = SelectedAccount;
                            // The stored value under the bare account id plus a suffix key is
                            // decrypted and passed as login state, so the refresh request carries
                            // that state.
                            string loginState = aeCore.AeDecrypt(await GoogleAccounts.GetValue(accountId.TrimStart('*') + aeCore.AeStrings[357]));
                            Dictionary<string, string> result = await RequestLoginAsync(accountId, loginState, cancellation.LinkedSource);
                            if (result.ContainsKey("Status")) Status = result["Status"];
                            else if (string.IsNullOrEmpty(accountId)) Status = "...No ID to add to the register...";
                            else
                            {
                                await GoogleAccounts.SaveTokens(accountId, result);
                                await LoadAccountsAsync();
                            }
                        }
                    }
                    else if (tag.Equals("AccountDelete"))
                    {
                        AeStaticRef.AeReadyFlag("Delete the account.");
                        if (string.IsNullOrEmpty(SelectedAccount))
                        {
                            Status = "...No ID to add to the register...";
                        }
                        else
                        {
                            await GoogleAccounts.RemoveAccount(SelectedAccount);
                            await LoadAccountsAsync();
                            // The selection is cleared only after the reload, since the deleted
                            // account is no longer in the list.
                            SelectedAccount = null;
                        }
                    }
                    else if (tag.Equals("AccountDefault"))
                    {
                        AeStaticRef.AeReadyFlag("Set as default.");
                        if (string.IsNullOrEmpty(SelectedAccount))
                        {
                            Status = "...No ID to add to the register...";
                        }
                        else
                        {
                            await GoogleAccounts.SetDefaultAccount(SelectedAccount);
                            await LoadAccountsAsync();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the actions above becomes a status line with the exception
                // prefix, which StatusStyle then shows in red.
                if (Status != null) Status = AeExceptionPrefix + e?.Message;
            }
            finally
            {
                loginCancellation = null;
                if (!AirEnabled) await AeSyncContext;
                IsBusy = false; StateHasChanged();
            }
        }

        /// <summary>
        /// Three styles: grey for the idle description, yellow for the waiting status, red for
        /// anything else, including "Ok" returned after a cancelled login.
        /// </summary>
        public string StatusStyle
        {
            get
            {
                if (Status == description) return "color:grey; font-weight:100;"; //Gray
                else if (Status == AeStatusWaiting) return "color:black; background-color:#FFFF80; font-weight:400;"; // Yellow
                else return "color:white; background-color:#DE1B1B; font-weight:800;"; //Red
            }
        }

        private string selectedAccount = null;
        private string SelectedAccount
        {
            get { return selectedAccount; }
            set { if (value != selectedAccount) { selectedAccount = value; OnPropertyChanged("SelectedAccount"); } }
        }

        private ObservableCollection<string> savedAccounts { get; set; } = new ObservableCollection<string>();
        /// <summary>
        /// Rebuilds savedAccounts from GoogleAccounts and returns the first account without a
        /// leading '*', or null when none exist; for ["*a", "b"] it returns "a". The list is
        /// cleared before the fetch, so if GetAccounts throws it stays empty.
        /// </summary>
        private async Task<string> LoadAccountsAsync()
        {
            savedAccounts.Clear();
            var accounts = await GoogleAccounts.GetAccounts();
            foreach (string account in accounts)
            {
                savedAccounts.Add(account);
            }
            if (accounts.Count > 0)
            {
                if (accounts[0].StartsWith('*'))
                {
                    return accounts[0].Substring(1); // Remove the first character
                }
                else
                {
                    return accounts[0];
                }
            }
            else return null;
        }

        private bool isLoggingIn = false;
        private bool IsLoggingIn
        {
            get { return isLoggingIn; }
            set { if (value != isLoggingIn) { isLoggingIn = value; OnPropertyChanged("IsLoggingIn"); } }
        }
        /// <summary>
        /// The browser step starts highlighted and the reference step plain; WaitForLoginAsync
        /// swaps the two once authorization completes.
        /// </summary>
        private string browserStepStyle = "background-color:yellow;";
        private string BrowserStepStyle
        {
            get { return browserStepStyle; }
            set { if (value != browserStepStyle) { browserStepStyle = value; OnPropertyChanged("BrowserStepStyle"); } }
        }

        private string loginUrl = null;
        private string LoginUrl
        {
            get { return loginUrl; }
            set { if (value != loginUrl) { loginUrl = value; OnPropertyChanged("LoginUrl"); } }
        }

        private bool loginUrlEnabled = true;
        private bool LoginUrlEnabled
        {
            get { return loginUrlEnabled; }
            set { if (value != loginUrlEnabled) { loginUrlEnabled = value; OnPropertyChanged("LoginUrlEnabled"); } }
        }
        private string referenceName = null;
        private string ReferenceName
        {
            get { return referenceName; }
            set { if (value != referenceName) { referenceName = value; OnPropertyChanged("ReferenceName"); } }
        }
        private string referenceStepStyle = "background-color:white;";

        private string ReferenceStepStyle
        {
            get { return referenceStepStyle; }
            set { if (value != referenceStepStyle) { referenceStepStyle = value; OnPropertyChanged("ReferenceStepStyle"); } }
        }
        private bool referenceNameEnabled = false;
        private bool ReferenceNameEnabled
        {
            get { return referenceNameEnabled; }
            set { if (value != referenceNameEnabled) { referenceNameEnabled = value; OnPropertyChanged("ReferenceNameEnabled"); } }
        }

        /// <summary>
        /// Shared result of a login: RequestLoginAsync clears it, WaitForLoginAsync replaces it
        /// with the authorization result, and the button handlers write "Status" or "ID" into it
        /// while the flow waits.
        /// </summary>
        internal Dictionary<string, string> loginValues = new Dictionary<string, string>();
        /// <summary>
        /// Starts with no permit and allows at most one, so WaitForLoginAsync blocks until
        /// OnLoginButton releases it once.
        /// </summary>
        private SemaphoreSlim loginSignal = new SemaphoreSlim(0, 1);
        /// <summary>
        /// Returns an empty dictionary at once when there is no token source or it is already
        /// cancelled; otherwise the result holds either a "Status" entry or the tokens plus "ID".
        /// </summary>
        private async Task<Dictionary<string, string>> RequestLoginAsync(string accountId, string loginState, CancellationTokenSource cts)
        {
            loginValues.Clear();
            if (cts == null || cts.IsCancellationRequested) return loginValues;
            Dictionary<string, string> options = GoogleAccounts.CreateAuthorizationRequest();
            // The authorization request must provide both the action URL and the secret key;
            // without them the login is not attempted.
            if (!options.ContainsKey("Action") || !options.ContainsKey("SecretKey"))
            {
                loginValues.Add("Status", "Invalid script options.");
                IsLoggingIn = false;
                return loginValues;
            }
            // Saved account names may carry a leading '*' marker, which is not part of the id sent
            // to authorization.
            if (accountId != null && accountId.StartsWith('*')) accountId = accountId.Substring(1); // Remove the first character
            // Add additional state to prevent reusage.
            // https://developers.google.com/identity/protocols/oauth2/native-app#step-5:-process-the-in-app-browser's-response
            if (!string.IsNullOrEmpty(loginState))
            {
                options["Action"] = options["Action"] + aeCore.AeStrings[1504] + aeCore.UrlEncode(loginState, GoogleAccounts.UrlSafe);
            }
            try
            {
                IsLoggingIn = true;
                // WaitForLoginAsync replaces the loginValues field, so the dictionary returned
                // below is the one filled by the authorization step.
                await WaitForLoginAsync(options, accountId, loginState, cts);
            }
            catch (Exception e)
            {
                loginValues.Clear();
                loginValues.Add("Status", "!Exception while getting Google authentication." + AeContinuation + e?.Message);
            }
            // An empty result, for example from a flow that stopped without data, is reported as
            // Status "Ok" so callers save nothing.
            if (loginValues.Count == 0)
            {
                loginValues.Add("Status", "Ok");
            }
            IsLoggingIn = false;
            return loginValues;
        }

        private async Task WaitForLoginAsync(Dictionary<string, string> options, string accountId, string loginState, CancellationTokenSource cts)
        {
            // Returning here also guarantees cts is non-null for the cts.Token use further down.
            if (cts == null || cts.IsCancellationRequested) return;
            string actionUrl = options["Action"];
            BrowserStepStyle = "background-color:yellow;";
            LoginUrlEnabled = true;
            LoginUrl = actionUrl;
            ReferenceStepStyle = "background-color:white;";
            ReferenceNameEnabled = false;
            if (!string.IsNullOrEmpty(accountId))
            {
                ReferenceName = accountId;
            }
            else
            {
                ReferenceName = null;
            }
            AeOpenBrowser(actionUrl);
            await InvokeAsync(StateHasChanged);
            // A "Status" entry in the authorization result ends the flow before the reference
            // step.
            loginValues = await GoogleAccounts.CompleteAuthorization(options, cts);
            if (loginValues.ContainsKey("Status")) return;
            BrowserStepStyle = "background-color:white;";
            LoginUrlEnabled = false;
            // The URL box now shows the expected redirect format instead of the login link.
            LoginUrl = "https://localhost/?code=...&state=... ('https://localhost' component is case sensitive)\r\nExample: https://localhost/?state=20240422234955657ZItL51Cz4Qizc2POH3D&code=4/0AdLIrYdFYqCal52-u3na9fbb56yjLJ8MZskvWcASa0ROez2i14x4Ag_ZXuZXnYeUKzOdMw&scope=https://www.googleapis.com/auth/webmasters.readonly";
            ReferenceStepStyle = "background-color:yellow;";
            ReferenceNameEnabled = true;
            // When refreshing a known account, the id and any login state are stored and the
            // method returns without waiting for the user to confirm a name.
            if (!string.IsNullOrEmpty(accountId))
            {
                if (loginValues.ContainsKey("ID")) loginValues["ID"] = accountId; else loginValues.Add("ID", accountId);
                if (!string.IsNullOrEmpty(loginState))
                {
                    if (loginValues.ContainsKey(aeCore.AeStrings[8])) loginValues[aeCore.AeStrings[8]] = loginState; else loginValues.Add(aeCore.AeStrings[8], loginState);
                }
                return;
            }
            if (!string.IsNullOrEmpty(loginState))
            {
                if (loginValues.ContainsKey(aeCore.AeStrings[8])) loginValues[aeCore.AeStrings[8]] = loginState; else loginValues.Add(aeCore.AeStrings[8], loginState);
                ReferenceName = loginState;
            }
            else
            {
                // For a new account without login state, the account's e-mail address is looked up
                // and offered as the reference name.
                loginState = await GoogleAccounts.GetAccountEmail(loginValues, cts);
                if (!string.IsNullOrEmpty(loginState))
                {
                    if (loginValues.ContainsKey(aeCore.AeStrings[8])) loginValues[aeCore.AeStrings[8]] = loginState; else loginValues.Add(aeCore.AeStrings[8], loginState);
                    ReferenceName = loginState;
                }
            }
            if (string.IsNullOrEmpty(ReferenceName))
            {
                ReferenceName = "default";
            }
            try
            {
                // A permit left over from an earlier OK click would make the wait return at once,
                // so the semaphore is replaced with an empty one first.
                if (loginSignal != null && loginSignal.CurrentCount == 1) loginSignal = new SemaphoreSlim(0, 1);
                if (!AirEnabled) await AeSyncContext;
                // IsBusy must be false here because OnLoginButton accepts OK only when not busy.
                IsBusy = false; StateHasChanged();
                // Cancellation throws here and is swallowed by the empty catch; the check after
                // the finally block then turns it into Status "Ok".
                if (loginSignal != null) await loginSignal.WaitAsync(cts.Token);
            }
            catch { }
            finally
            {
                IsBusy = true; await InvokeAsync(StateHasChanged);
            }
            if (cts == null || cts.IsCancellationRequested)
            {
                if (loginValues.ContainsKey("Status")) loginValues["Status"] = "Ok"; else loginValues.Add("Status", "Ok");
            }
            else if (!loginValues.ContainsKey("Status"))
            {
                // The confirmed name is trimmed and becomes the id, so "  work  " is saved as
                // "work", and a blank name falls back to "default".
                accountId = ReferenceName?.Trim();
                if (string.IsNullOrWhiteSpace(accountId)) accountId = "default";
                if (loginValues.ContainsKey("ID")) loginValues["ID"] = accountId; else loginValues.Add("ID", accountId);
            }
        }

        /// <summary>
        /// Handles the two buttons of the reference step; cancel works even while busy, while OK
        /// needs IsBusy false, which only holds while WaitForLoginAsync is waiting.
        /// </summary>
        private async Task OnLoginButton(object tag)
        {
            Status = description;
            if (tag.Equals("AccountLogin_LoginCancel"))
            {
                if (loginValues.ContainsKey("Status")) loginValues["Status"] = "Ok"; else loginValues.Add("Status", "Ok");
                if (loginCancellation != null && !loginCancellation.IsCancellationRequested) loginCancellation.Cancel();
            }
            else if (!IsBusy)
            {
                if (tag.Equals("AccountLogin_LoginOK"))
                {
                    if (!string.IsNullOrEmpty(ReferenceName))
                    {
                        if (loginValues.ContainsKey("ID")) loginValues["ID"] = ReferenceName; else loginValues.Add("ID", ReferenceName);
                        // Releases the waiting login only when no permit is pending, keeping the
                        // semaphore within its maximum count of one.
                        if (loginSignal != null && loginSignal.CurrentCount == 0) loginSignal.Release();
                        return;
                    }
                }
                if (!AirEnabled) await AeSyncContext;
            }
        }
    }
}
