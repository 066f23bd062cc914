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
        [Inject] NavigationManager? nm { get; set; } = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "aewiz-container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "aewiz-header");
            builder.AddMarkupContent(4, "<div style=\"align-self:center;\"><b>Google Search Account</b></div>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "style", "align-self:center; " + prompt_style);
            builder.AddContent(7, prompt);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "aewiz-content");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "ae-grid0");
            builder.AddAttribute(13, "style", "grid-template-rows:auto auto auto auto 1fr;");
            builder.AddMarkupContent(14, "<div style=\"grid-row:1;\">A browser window should open automatically for you to log in. After login, you can change the reference name.</div>");

            builder.OpenElement(15, "fieldset");
            builder.AddAttribute(16, "style", "grid-row:2;grid-column:1;background-color:" + prompt_color);
            builder.AddMarkupContent(17, "<legend>1. Opening a Browser Window</legend>");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "ae-grid");
            builder.AddAttribute(20, "style", "grid-template-rows:auto auto;grid-template-columns:1fr auto;");
            builder.AddMarkupContent(21, "<div style=\"grid-row:1;\">WAITING for you to login. If a browser window does not appear, open one to this URL:</div>");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "style", "grid-row:2;");
            builder.OpenComponent<SfTextBox>(24);
            builder.AddComponentParameter(25, "Enabled", reference_enabled);
            builder.AddComponentParameter(26, "Value", login_url);
            builder.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => login_url = value)));
            builder.AddComponentParameter(28, "ValueExpression", (Expression<Func<string>>)(() => login_url));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(30, "button");
            builder.AddAttribute(31, "class", "btn btn-secondary ae-green");
            builder.AddAttribute(32, "style", "grid-column:2;grid-row:2;");
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => ButtonClick("AccountLogin_CopyUrl"))));
            builder.AddMarkupContent(34, "Copy");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(36, "fieldset");
            builder.AddAttribute(37, "style", "grid-row:3;grid-column:1;background-color:" + login_button_background_color);
            builder.AddMarkupContent(38, "<legend>2. Assigning a Reference Name</legend>");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "ae-grid");
            builder.AddAttribute(41, "style", "grid-template-columns:auto 1fr; grid-template-rows:auto auto;");
            builder.AddMarkupContent(42, "<div style=\"grid-row:1;grid-column:1 / span 2;\">For privacy reasons, you can change the way you refer to this account by assigning a 'reference name'. The reference name will be visible in query wizards and saved queries in the workbook. You can use a descriptive name such as 'Acme Company'.</div>");
            builder.AddMarkupContent(43, "<div style=\"grid-row:2;grid-column:1;\">Reference name:</div>");
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "style", "grid-row:2;grid-column:2;");
            builder.OpenComponent<SfTextBox>(46);
            builder.AddComponentParameter(47, "Enabled", reference_visible);
            builder.AddComponentParameter(48, "Value", reference_name);
            builder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => reference_name = value)));
            builder.AddComponentParameter(50, "ValueExpression", (Expression<Func<string>>)(() => reference_name));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(52, "button");
            builder.AddAttribute(53, "class", "btn btn-secondary ae-green");
            builder.AddAttribute(54, "style", "grid-column:3; grid-row:2;");
            builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => ButtonClick("AccountLogin_LoginOK"))));
            builder.AddMarkupContent(56, "OK");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(58, "button");
            builder.AddAttribute(59, "class", "btn btn-secondary ae-red");
            builder.AddAttribute(60, "style", "grid-row:4;grid-column:1;justify-self:start;");
            builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => ButtonClick("AccountLogin_LoginCancel"))));
            builder.AddMarkupContent(62, "Cancel Login");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "aewiz-footer");
            builder.OpenElement(66, "button");
            builder.AddAttribute(67, "class", "btn btn-secondary");
            builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => Button_click("Help"))));
            builder.AddContent(69, "Help");
            builder.CloseElement();
            builder.AddMarkupContent(70, "<div></div>");
            builder.CloseElement();

            builder.CloseElement();
        }

        #region PageCode


        private PopupWindow? popup_window;

        CancellationTokenSource? cts_initialize = null;

        internal Dictionary<string, string> results { get; set; } = new Dictionary<string, string>();

        private bool IsBusy { get; set; } = false;

        private string initial_call_cs = null;


        private List<string>? popup_cs_login = new List<string>();
        private List<string> popup_cs = new List<string>();

        private int _index = 0;

        private int index
        {
            get { return _index; }
            set
            {
                _index = value;
                OnPropertyChanged();
            }
        }

        public string prompt { get; set; } = description;
        private string prompt_color { get; set; } = AeStrings[1502];

        private string login_url { get; set; } = null;

        private bool reference_enabled { get; set; } = true;

        private string login_button_background_color { get; set; } = AeStrings[1670];

        private static string description = "Login to the account you use for Google Search Console";

        private string reference_name { get; set; } = null;

        private bool reference_visible { get; set; } = false;

        private SemaphoreSlim? popup_complete_signal = new SemaphoreSlim(0, 1);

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

        protected override void OnInitialized()
        {
            initial_call_cs = nm.Uri.Replace(nm.BaseUri, char.ToString('/'));

            if (aeCore.AeWindowQueue.ContainsKey(initial_call_cs))
            {
                popup_window = aeCore.AeWindowQueue[initial_call_cs];
                popup_cs = popup_window.Items;
            };
        }


        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                IsBusy = true;

                try
                {
                    try
                    {
                        using (var cts_ui_block = new OperationScope(popup_window.CancellationSource))
                            await Initialize(cts_ui_block.LinkedSource);
                    }
                    catch (Exception ex)
                    {
                        if (prompt != null)
                            prompt = "!Exception " + ex?.Message;
                    }
                }
                finally
                {
                    if (!aeCore.AirEnabled)
                        await aeCore.AeSyncContext;

                    IsBusy = false;
                    StateHasChanged();
                }
            }
        }

        private async Task Initialize(CancellationTokenSource? cts)
        {
            string code = null;

            var resultsSetIndex = await Login(null, null, cts);

            if (resultsSetIndex.ContainsKey(AeStrings[413]))
                code = resultsSetIndex[AeStrings[413]];

            if (resultsSetIndex.ContainsKey(AeStrings[391]))
            {
                popup_window.Answers = new() { resultsSetIndex[AeStrings[391]] };

                if (popup_window.CancellationSource != null && !popup_window.CancellationSource.IsCancellationRequested)
                    popup_window.CancellationSource.Cancel();
                await popup_window.Close();
            }
            else if (string.IsNullOrEmpty(code))
            {
                prompt = AeStrings[1494];
                popup_window.Answers = new() { AeStrings[1397] + prompt };

                if (popup_window.CancellationSource != null && !popup_window.CancellationSource.IsCancellationRequested)
                    popup_window.CancellationSource.Cancel();
                await popup_window.Close();
            }
            else
            {
                await AeqJzB.ProcessToken(code, resultsSetIndex);
                popup_window.Answers = new() { code };

                if (popup_window.CancellationSource != null && !popup_window.CancellationSource.IsCancellationRequested)
                    popup_window.CancellationSource.Cancel();
                await popup_window.Close();
            }
        }

        public async Task Button_click(object tag)
        {
            if (tag.Equals("Help"))
            {
                string helpFile = aeCore.AeStrings[1491];
                aeCore.AeOpenBrowser("https://help.vendor.example/function/" + helpFile + aeCore.AeHelpTracking);
            }

            await Task.Yield();
        }

        public string prompt_style
        {
            get
            {
                if (prompt == description) return AeStrings[1181];

                else if (prompt == "...WAITING FOR MAIN WINDOW ACTION...") return AeStrings[1182];

                else return AeStrings[1183];
            }
        }

        private async Task ButtonClick(object tag)
        {
            prompt = description;
            if (tag.Equals(AeStrings[1507]))
            {
                if (results.ContainsKey(aeCore.AeStrings[391])) results[aeCore.AeStrings[391]] = AeStrings[0]; else results.Add(aeCore.AeStrings[391], AeStrings[0]);

                if (cts_initialize != null && !cts_initialize.IsCancellationRequested)
                    cts_initialize.Cancel();

                if (popup_window.CancellationSource != null && !popup_window.CancellationSource.IsCancellationRequested)
                    popup_window.CancellationSource.Cancel();
                await popup_window.Close();
                return;
            }
            else if (tag.Equals(AeStrings[1671]))
            {
                using (var cts_ui_block = new OperationScope(popup_window.CancellationSource))
                    await aeCore.AeClipboardCopy(login_url, cts_ui_block.LinkedSource);
            }

            if (IsBusy)
                return;

            if (tag.Equals(AeStrings[1508]))
            {
                if (!string.IsNullOrEmpty(reference_name))
                {
                    if (results.ContainsKey(aeCore.AeStrings[413])) results[aeCore.AeStrings[413]] = reference_name; else results.Add(aeCore.AeStrings[413], reference_name);

                    if (popup_complete_signal != null && popup_complete_signal.CurrentCount == 0)
                        popup_complete_signal.Release();
                }
            }

            if (!aeCore.AirEnabled)
                await aeCore.AeSyncContext;
        }

        private async Task<Dictionary<string, string>> Login(string reference, string hint, CancellationTokenSource? cts)
        {
            results.Clear();

            if (cts == null || cts.IsCancellationRequested) return results;

            cts_initialize = cts;

            var dictionaryindex = AeqJzB.authDictionaryIndex();

            if (!dictionaryindex.ContainsKey(aeCore.AeStrings[390]) || !dictionaryindex.ContainsKey(aeCore.AeStrings[383]))
            {
                results.Add(AeStrings[391], AeStrings[1503]);
                return results;
            }

            if (reference != null && reference.StartsWith('*')) reference = reference.Substring(1);

            if (!string.IsNullOrEmpty(hint))
            {
                dictionaryindex[aeCore.AeStrings[390]] = dictionaryindex[aeCore.AeStrings[390]] + AeStrings[1504] + aeCore.UrlEncode(hint, AeqJzB.url_encoding);
            }

            try
            {
                await RunLogin(dictionaryindex, reference, hint, cts).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                results.Clear();
                results.Add(AeStrings[391], "!Exception " + AeStrings[1672] + aeCore.AeContinuation + ex?.Message);
            }

            if (results.Count == 0)
            {
                results.Add(AeStrings[391], AeStrings[0]);
            }

            return results;
        }

        private async Task RunLogin(Dictionary<string, string> auth, string reference, string hint, CancellationTokenSource? cts)
        {
            if (cts == null || cts.IsCancellationRequested) return;

            string url = auth[AeStrings[390]];

            prompt_color = AeStrings[1502];
            reference_enabled = true;
            login_url = url;
            login_button_background_color = AeStrings[1288];
            reference_visible = false;

            if (!string.IsNullOrEmpty(reference))
                reference_name = reference;
            else
                reference_name = null;

            aeCore.AeOpenBrowser(url);
            await InvokeAsync(StateHasChanged);

            results = await AeqJzB.Authorize(auth, cts);

            if (results.ContainsKey(AeStrings[391]))
                return;

            prompt_color = AeStrings[1288];
            reference_enabled = false;
            login_url = AeStrings[1506];
            login_button_background_color = AeStrings[1502];
            reference_visible = true;

            if (!string.IsNullOrEmpty(reference))
            {
                if (results.ContainsKey(AeStrings[413])) results[AeStrings[413]] = reference; else results.Add(AeStrings[413], reference);

                if (!string.IsNullOrEmpty(hint))
                {
                    if (results.ContainsKey(AeStrings[8])) results[AeStrings[8]] = hint; else results.Add(AeStrings[8], hint);
                }
                return;
            }

            hint = await AeqJzB.GetAccountName(results, cts);

            if (!string.IsNullOrEmpty(hint))
            {
                if (results.ContainsKey(AeStrings[8])) results[AeStrings[8]] = hint; else results.Add(AeStrings[8], hint);
                reference_name = hint;
            }

            if (string.IsNullOrEmpty(reference_name))
                reference_name = AeStrings[53];

            try
            {
                try
                {
                    if (popup_complete_signal != null && popup_complete_signal.CurrentCount == 1)
                        popup_complete_signal = new SemaphoreSlim(0, 1);

                    if (!aeCore.AirEnabled)
                        await aeCore.AeSyncContext;

                    IsBusy = false;
                    StateHasChanged();

                    if (popup_complete_signal != null)
                        await popup_complete_signal.WaitAsync(cts.Token);
                }
                catch
                {
                }
            }
            finally
            {
                IsBusy = true;
                await InvokeAsync(StateHasChanged);
            }

            if (!results.ContainsKey(AeStrings[391]))
            {
                reference = reference_name?.Trim();
                if (string.IsNullOrWhiteSpace(reference)) reference = AeStrings[53];

                if (results.ContainsKey(AeStrings[413])) results[AeStrings[413]] = reference; else results.Add(AeStrings[413], reference);
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            if (name != null) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
