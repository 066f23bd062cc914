/*
 * A Blazor page that walks the user through a browser sign-in and lets them give the account a
 * reference name. OnInitialized finds the popup window queued under this page's path, and the
 * first render then runs Initialize. Initialize calls RequestLoginAsync, which calls
 * WaitForLoginAsync: it builds an authorization request, opens the browser, awaits completion,
 * fetches the account email, enables step 2 and waits on loginSignal until the OK handler releases
 * it. The shared results dictionary carries the outcome back to Initialize, which saves tokens or
 * records an error in popupWindow.Answers and then closes the window. OnInitialized must set
 * popupWindow before the first render, because every later step dereferences it.
 */
using PririTia;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Inputs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using static PririTia.aeCore;

namespace PririTia.alleLix
{

    [Route("/webmastertools/login")]
    public class WebmasterToolsLogin : ComponentBase
    {
        /// <summary>
        /// Injected navigation manager; OnInitialized uses its Uri and BaseUri to build pagePath,
        /// the key into the window queue.
        /// </summary>
        [Inject] NavigationManager? nm { get; set; } = null;

        /// <summary>
        /// Builds a header whose status text is coloured by StatusStyle, then two fieldsets whose
        /// background colours and enabled flags WaitForLoginAsync switches as the login advances, a
        /// cancel button and a footer. The sequence numbers are fixed literals that identify each
        /// position for render diffing, so they must stay stable and unique.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "aewiz-container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "aewiz-header");
            builder.AddMarkupContent(4, "<div style=\"align-self:center;\"><b>Google Search Account</b></div>");
            builder.OpenElement(5, "div");
            // StatusStyle is recomputed on every render, so its colour follows whatever Status
            // currently holds.
            builder.AddAttribute(6, "style", "align-self:center; " + StatusStyle);
            builder.AddContent(7, Status);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "aewiz-content");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "ae-grid0");
            builder.AddAttribute(13, "style", "grid-template-rows:auto auto auto auto 1fr;");
            builder.AddMarkupContent(14, "<div style=\"grid-row:1;\">A browser window should open automatically for you to log in. After login, you can change the reference name.</div>");

            builder.OpenElement(15, "fieldset");
            builder.AddAttribute(16, "style", "grid-row:2;grid-column:1;background-color:" + browserStepColor);
            builder.AddMarkupContent(17, "<legend>1. Opening a Browser Window</legend>");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "ae-grid");
            builder.AddAttribute(20, "style", "grid-template-rows:auto auto;grid-template-columns:1fr auto;");
            builder.AddMarkupContent(21, "<div style=\"grid-row:1;\">WAITING for you to login. If a browser window does not appear, open one to this URL:</div>");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "style", "grid-row:2;");
            builder.OpenComponent<SfTextBox>(24);
            builder.AddComponentParameter(25, "Enabled", loginUrlEnabled);
            builder.AddComponentParameter(26, "Value", loginUrl);
            // Two-way binding: edits in the text box write back into loginUrl, and ValueExpression
            // tells the component which field it is bound to.
            builder.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => loginUrl = value)));
            builder.AddComponentParameter(28, "ValueExpression", (Expression<Func<string>>)(() => loginUrl));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(30, "button");
            builder.AddAttribute(31, "class", "btn btn-secondary ae-green");
            builder.AddAttribute(32, "style", "grid-column:2;grid-row:2;");
            // Each button passes a literal tag; OnLoginButton decides what to do by comparing the
            // tag with entries of AeStrings.
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => OnLoginButton("AccountLogin_CopyUrl"))));
            builder.AddMarkupContent(34, "Copy");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(36, "fieldset");
            builder.AddAttribute(37, "style", "grid-row:3;grid-column:1;background-color:" + referenceStepColor);
            builder.AddMarkupContent(38, "<legend>2. Assigning a Reference Name</legend>");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "ae-grid");
            builder.AddAttribute(41, "style", "grid-template-columns:auto 1fr; grid-template-rows:auto auto;");
            builder.AddMarkupContent(42, "<div style=\"grid-row:1;grid-column:1 / span 2;\">For privacy reasons, you can change the way you refer to this account by assigning a 'reference name'. The reference name will be visible in query wizards and saved queries in the workbook. You can use a descriptive name such as 'Acme Company'.</div>");
            builder.AddMarkupContent(43, "<div style=\"grid-row:2;grid-column:1;\">Reference name:</div>");
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "style", "grid-row:2;grid-column:2;");
            builder.OpenComponent<SfTextBox>(46);
            builder.AddComponentParameter(47, "Enabled", referenceNameEnabled);
            builder.AddComponentParameter(48, "Value", referenceName);
            // Text typed here becomes referenceName, which the OK handler reads before it releases
            // loginSignal.
            builder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => referenceName = value)));
            builder.AddComponentParameter(50, "ValueExpression", (Expression<Func<string>>)(() => referenceName));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(52, "button");
            builder.AddAttribute(53, "class", "btn btn-secondary ae-green");
            builder.AddAttribute(54, "style", "grid-column:3; grid-row:2;");
            builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => OnLoginButton("AccountLogin_LoginOK"))));
            builder.AddMarkupContent(56, "OK");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(58, "button");
            builder.AddAttribute(59, "class", "btn btn-secondary ae-red");
            builder.AddAttribute(60, "style", "grid-row:4;grid-column:1;justify-self:start;");
            builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => OnLoginButton("AccountLogin_LoginCancel"))));
            builder.AddMarkupContent(62, "Cancel Login");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "aewiz-footer");
            builder.OpenElement(66, "button");
            builder.AddAttribute(67, "class", "btn btn-secondary");
            builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => OnFooterButton("Help"))));
            builder.AddContent(69, "Help");
            builder.CloseElement();
            builder.AddMarkupContent(70, "<div></div>");
            builder.CloseElement();

            builder.CloseElement();
        }

        #region PageCode


        /// <summary>
        /// Stays null when the window queue holds no entry for this page's path.
        /// </summary>
        private PopupWindow? popupWindow;

        /// <summary>
        /// The token source of the running login, stored by RequestLoginAsync so the button handler
        /// can cancel the login from outside.
        /// </summary>
        CancellationTokenSource? loginCancellation = null;

        /// <summary>
        /// Shared by RequestLoginAsync, WaitForLoginAsync and OnLoginButton; WaitForLoginAsync
        /// replaces it with the dictionary returned by CompleteAuthorization, so later writes go to
        /// that new instance.
        /// </summary>
        internal Dictionary<string, string> results { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// True while Initialize runs, except during the wait for the reference name; the OK
        /// handler does nothing while it is set.
        /// </summary>
        private bool IsBusy { get; set; } = false;

        private string pagePath = null;


        private List<string>? popup_cs_login = new List<string>();
        private List<string> windowArguments = new List<string>();

        /// <summary>
        /// Backing field for index, whose setter raises PropertyChanged.
        /// </summary>
        private int _index = 0;

        private int index
        {
            get { return _index; }
            set
            {
                _index = value;
                // CallerMemberName supplies "index" as the property name.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts as description; StatusStyle compares against it to pick the initial style.
        /// </summary>
        public string Status { get; set; } = description;
        private string browserStepColor { get; set; } = AeStrings[1502];

        private string loginUrl { get; set; } = null;

        private bool loginUrlEnabled { get; set; } = true;

        private string referenceStepColor { get; set; } = AeStrings[1670];

        private static string description = "Login to the account you use for Google Search Console";

        private string referenceName { get; set; } = null;

        private bool referenceNameEnabled { get; set; } = false;

        /// <summary>
        /// Initial count 0 and maximum 1, so WaitAsync blocks until one Release from the OK button.
        /// </summary>
        private SemaphoreSlim? loginSignal = new SemaphoreSlim(0, 1);

        private string GetHint
        {
            get; set;
        }

        private string getFunctionId
        {
            get
            {
                return aeCore.AeHelp;
            }
        }

        /// <summary>
        /// Strips the base URI and puts a leading slash in its place; for example, with base "B/",
        /// "B/webmastertools/login" becomes "/webmastertools/login", which is the key used to look
        /// up the queued popup window.
        /// </summary>
        protected override void OnInitialized()
        {
            pagePath = nm.Uri.Replace(nm.BaseUri, char.ToString('/'));

            if (aeCore.AeWindowQueue.ContainsKey(pagePath))
            {
                popupWindow = aeCore.AeWindowQueue[pagePath];
                // The window's item list becomes this page's arguments.
                windowArguments = popupWindow.Items;
            }
        }


        /// <summary>
        /// Runs the login only once, after the first render. OperationScope links the login to the
        /// popup window's cancellation source, so cancelling the window also stops the login.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                IsBusy = true;

                try
                {
                    try
                    {
                        using (var cancellation = new OperationScope(popupWindow.CancellationSource))
                            await Initialize(cancellation.LinkedSource);
                    }
                    catch (Exception ex)
                    {
                        // Any failure in Initialize is turned into a status message with the
                        // exception prefix rather than being rethrown.
                        if (Status != null)
                            Status = AeExceptionPrefix + ex?.Message;
                    }
                }
                finally
                {
                    // When AirEnabled is false, awaits the synchronization context before setting
                    // IsBusy and re-rendering, because earlier awaits use ConfigureAwait(false).
                    if (!aeCore.AirEnabled)
                        await aeCore.AeSyncContext;

                    IsBusy = false;
                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// Chooses among three outcomes from the results: an error entry is passed on as the
        /// answer; a missing account id gives a failure status and answer; otherwise the tokens are
        /// saved and the account id becomes the answer. Each branch cancels the popup's source, if
        /// it is not already cancelled, before closing the window.
        /// </summary>
        private async Task Initialize(CancellationTokenSource? cts)
        {
            string accountId = null;

            // Passing a null reference makes WaitForLoginAsync take the path that looks up the
            // email and waits for the user to press OK.
            var result = await RequestLoginAsync(null, null, cts);

            // The reference name stored in WaitForLoginAsync is what serves as the account id
            // here.
            if (result.ContainsKey(AeStrings[413]))
                accountId = result[AeStrings[413]];

            if (result.ContainsKey(AeStrings[391]))
            {
                popupWindow.Answers = new() { result[AeStrings[391]] };

                if (popupWindow.CancellationSource != null && !popupWindow.CancellationSource.IsCancellationRequested)
                    popupWindow.CancellationSource.Cancel();
                await popupWindow.Close();
            }
            else if (string.IsNullOrEmpty(accountId))
            {
                Status = AeStrings[1494];
                popupWindow.Answers = new() { AeStrings[1397] + Status };

                if (popupWindow.CancellationSource != null && !popupWindow.CancellationSource.IsCancellationRequested)
                    popupWindow.CancellationSource.Cancel();
                await popupWindow.Close();
            }
            else
            {
                // Tokens are saved under the chosen reference name before the window closes.
                await GoogleAccounts.SaveTokens(accountId, result);
                popupWindow.Answers = new() { accountId };

                if (popupWindow.CancellationSource != null && !popupWindow.CancellationSource.IsCancellationRequested)
                    popupWindow.CancellationSource.Cancel();
                await popupWindow.Close();
            }
        }

        /// <summary>
        /// For the Help tag, opens the help page built from AeStrings[1491] and the tracking
        /// suffix. Task.Yield keeps the method truly asynchronous for other tags.
        /// </summary>
        public async Task OnFooterButton(object tag)
        {
            if (tag.Equals("Help"))
            {
                string helpFile = aeCore.AeStrings[1491];
                aeCore.AeOpenBrowser("https://help.vendor.example/function/" + helpFile + aeCore.AeHelpTracking);
            }

            await Task.Yield();
        }

        /// <summary>
        /// Three cases: the initial description, the waiting status, and any other text, such as an
        /// exception message.
        /// </summary>
        public string StatusStyle
        {
            get
            {
                if (Status == description) return AeStrings[1181];

                else if (Status == AeStatusWaiting) return AeStrings[1182];

                else return AeStrings[1183];
            }
        }

        /// <summary>
        /// Resets Status, then handles the tag. The first branch records AeStrings[0] under the
        /// error key, cancels both the login and the popup, and closes the window. The second
        /// copies the login URL to the clipboard. The third, allowed only when not busy, stores a
        /// non-empty reference name and releases loginSignal.
        /// </summary>
        private async Task OnLoginButton(object tag)
        {
            Status = description;
            if (tag.Equals(AeStrings[1507]))
            {
                // Writing the error key makes the check in WaitForLoginAsync skip storing a
                // reference name, and makes Initialize take its error branch.
                if (results.ContainsKey(aeCore.AeStrings[391])) results[aeCore.AeStrings[391]] = AeStrings[0]; else results.Add(aeCore.AeStrings[391], AeStrings[0]);

                if (loginCancellation != null && !loginCancellation.IsCancellationRequested)
                    loginCancellation.Cancel();

                if (popupWindow.CancellationSource != null && !popupWindow.CancellationSource.IsCancellationRequested)
                    popupWindow.CancellationSource.Cancel();
                await popupWindow.Close();
                return;
            }
            else if (tag.Equals(AeStrings[1671]))
            {
                using (var cancellation = new OperationScope(popupWindow.CancellationSource))
                    await aeCore.AeClipboardCopy(loginUrl, cancellation.LinkedSource);
            }

            // This check comes after the cancel and copy branches so that those still work while
            // the login is in progress.
            if (IsBusy)
                return;

            if (tag.Equals(AeStrings[1508]))
            {
                if (!string.IsNullOrEmpty(referenceName))
                {
                    if (results.ContainsKey(aeCore.AeStrings[413])) results[aeCore.AeStrings[413]] = referenceName; else results.Add(aeCore.AeStrings[413], referenceName);

                    // Checking that CurrentCount is 0 stops repeated clicks from releasing past
                    // the maximum of 1, which would throw SemaphoreFullException.
                    if (loginSignal != null && loginSignal.CurrentCount == 0)
                        loginSignal.Release();
                }
            }

            if (!aeCore.AirEnabled)
                await aeCore.AeSyncContext;
        }

        /// <summary>
        /// Clears the shared results first. A null or already cancelled token source returns the
        /// empty dictionary, which sends Initialize to its no-account branch.
        /// </summary>
        private async Task<Dictionary<string, string>> RequestLoginAsync(string reference, string hint, CancellationTokenSource? cts)
        {
            results.Clear();

            if (cts == null || cts.IsCancellationRequested) return results;

            loginCancellation = cts;

            var options = GoogleAccounts.CreateAuthorizationRequest();

            // The authorization request must hold both the URL entry and AeStrings[383]; if either
            // is missing, the method returns an error entry without opening a browser.
            if (!options.ContainsKey(aeCore.AeStrings[390]) || !options.ContainsKey(aeCore.AeStrings[383]))
            {
                results.Add(AeStrings[391], AeStrings[1503]);
                return results;
            }

            // Drops one leading asterisk, so "*Acme" becomes "Acme".
            if (reference != null && reference.StartsWith('*')) reference = reference.Substring(1);

            if (!string.IsNullOrEmpty(hint))
            {
                // Appends the hint to the authorization URL, URL-encoded with the Google accounts
                // safe-character set.
                options[aeCore.AeStrings[390]] = options[aeCore.AeStrings[390]] + AeStrings[1504] + aeCore.UrlEncode(hint, GoogleAccounts.UrlSafe);
            }

            try
            {
                // Because of ConfigureAwait(false), later code reaches UI state only through
                // InvokeAsync or by awaiting AeSyncContext.
                await WaitForLoginAsync(options, reference, hint, cts).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // An exception replaces all collected results with a single error entry.
                results.Clear();
                results.Add(AeStrings[391], AeExceptionPrefix + AeStrings[1672] + aeCore.AeContinuation + ex?.Message);
            }

            // Guarantees the caller always gets at least one entry.
            if (results.Count == 0)
            {
                results.Add(AeStrings[391], AeStrings[0]);
            }

            return results;
        }

        /// <summary>
        /// Step 1 shows and enables the URL and opens the browser; after authorization completes,
        /// step 2 is enabled. With a given reference, it stores that reference (and the hint, if
        /// any) and returns at once. Otherwise it looks up the account email, suggests it as the
        /// name and waits for OK or cancellation.
        /// </summary>
        private async Task WaitForLoginAsync(Dictionary<string, string> options, string reference, string hint, CancellationTokenSource? cts)
        {
            if (cts == null || cts.IsCancellationRequested) return;

            string url = options[AeStrings[390]];

            browserStepColor = AeStrings[1502];
            loginUrlEnabled = true;
            loginUrl = url;
            referenceStepColor = AeStrings[1288];
            referenceNameEnabled = false;

            if (!string.IsNullOrEmpty(reference))
                referenceName = reference;
            else
                referenceName = null;

            aeCore.AeOpenBrowser(url);
            // InvokeAsync marshals the re-render onto the renderer's context.
            await InvokeAsync(StateHasChanged);

            results = await GoogleAccounts.CompleteAuthorization(options, cts);

            // An error from authorization stops here, leaving step 1 showing.
            if (results.ContainsKey(AeStrings[391]))
                return;

            browserStepColor = AeStrings[1288];
            loginUrlEnabled = false;
            loginUrl = AeStrings[1506];
            referenceStepColor = AeStrings[1502];
            referenceNameEnabled = true;

            if (!string.IsNullOrEmpty(reference))
            {
                if (results.ContainsKey(AeStrings[413])) results[AeStrings[413]] = reference; else results.Add(AeStrings[413], reference);

                if (!string.IsNullOrEmpty(hint))
                {
                    if (results.ContainsKey(AeStrings[8])) results[AeStrings[8]] = hint; else results.Add(AeStrings[8], hint);
                }
                return;
            }

            // The email serves as both the stored hint and the suggested reference name.
            hint = await GoogleAccounts.GetAccountEmail(results, cts);

            if (!string.IsNullOrEmpty(hint))
            {
                if (results.ContainsKey(AeStrings[8])) results[AeStrings[8]] = hint; else results.Add(AeStrings[8], hint);
                referenceName = hint;
            }

            // Falls back to AeStrings[53] when no email was found.
            if (string.IsNullOrEmpty(referenceName))
                referenceName = AeStrings[53];

            try
            {
                try
                {
                    // Replaces a semaphore left at count 1 by an earlier OK click, so the wait
                    // below does not finish at once.
                    if (loginSignal != null && loginSignal.CurrentCount == 1)
                        loginSignal = new SemaphoreSlim(0, 1);

                    if (!aeCore.AirEnabled)
                        await aeCore.AeSyncContext;

                    IsBusy = false;
                    StateHasChanged();

                    // The wait ends when OK releases the semaphore or when cts is cancelled; the
                    // cancellation exception is absorbed by the empty catch and execution goes on
                    // through the finally block.
                    if (loginSignal != null)
                        await loginSignal.WaitAsync(cts.Token);
                }
                catch
                {
                }
            }
            finally
            {
                // Busy again, so further OK clicks are ignored while Initialize finishes.
                IsBusy = true;
                await InvokeAsync(StateHasChanged);
            }

            // Skipped if the cancel branch already wrote an error entry; otherwise trims the name,
            // so "  Acme  " becomes "Acme", and stores AeStrings[53] instead of a blank name.
            if (!results.ContainsKey(AeStrings[391]))
            {
                reference = referenceName?.Trim();
                if (string.IsNullOrWhiteSpace(reference)) reference = AeStrings[53];

                if (results.ContainsKey(AeStrings[413])) results[AeStrings[413]] = reference; else results.Add(AeStrings[413], reference);
            }
        }

        /// <summary>
        /// Raised only by the index setter.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            // A null name raises nothing.
            if (name != null) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
