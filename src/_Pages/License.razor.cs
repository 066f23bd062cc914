/*
 * Renders a routable Blazor page, built in code, with a header, an accordion of setup, optional
 * update and license panels, and a Help/OK/Cancel footer. On initialization it finds the popup
 * window registered under its relative URL in the shared AeWindowQueue and takes that window's
 * item list. After the first render it shows a spinner while the license subsystem initializes
 * with the window's cancellation source. Every button handler shares the IsBusy guard and writes
 * status text into description_. OK copies the database file into a newly chosen configuration
 * folder and checks table and record counts, restoring the old folder settings when they differ.
 * It then stores the documents folder and closes the window, handing back the item list as its
 * answers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using static PririTia.aeCore;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Inputs;

namespace PririTia
{
    /// <summary>
    /// Page component served at "/license" that runs inside a popup window opened through
    /// AeWindowQueue. It keeps its editable state in properties backed by fields that are seeded
    /// from static configuration values when the instance is created.
    /// </summary>
    [Route("/license")]
    public class License : ComponentBase
    {
        #region [Properties]

        /// <summary>
        /// Default status text. HeaderStyle compares description_ against it by value to choose the
        /// normal header style, so any other text in description_ changes the header's look.
        /// </summary>
        private static string description = "Configuration and license information";

        /// <summary>
        /// Status line shown in the header. Each handler resets it to the default before starting,
        /// and results or exception messages overwrite it afterwards.
        /// </summary>
        public string description_ { get; set; } = description;

        [Inject]
        private NavigationManager nm { get; set; } = null;

        [Inject]
        private IJSRuntime JSRuntime { get; set; } = null;

        [Inject]
        private aeDatabaseService DatabaseService { get; set; } = null;

        [Inject]
        private SfDialogService DialogService { get; set; } = null;

        /// <summary>
        /// Two-way bound to the accordion. A one-element array holds 0, so the first (setup) panel
        /// starts expanded until Initialize or the user changes it.
        /// </summary>
        private int[] ExpandedIndices { get; set; } = new int[1];
        #endregion

        #region [Layout]
        /// <summary>
        /// Sequence numbers are fixed literals rather than counters, so the diff can still match
        /// nodes when the conditional spinner or update panel appears or disappears between
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "aewiz-container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "aewiz-header");
            builder.AddMarkupContent(4, "<div style=\"align-self:center;\"><b>License and Configuration</b></div>");
            builder.OpenElement(5, "div");
            // The appended style comes from HeaderStyle and so follows whatever description_
            // currently holds.
            builder.AddAttribute(6, "style", "align-self:center; " + HeaderStyle);
            builder.AddContent(7, description_);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "aewiz-content");
            builder.AddAttribute(10, "style", "grid-template-columns: 1fr;grid-template-rows:auto 1fr;");
            // The spinner sits before the accordion inside the content grid and is present only
            // while a handler or the first-render initialization is running.
            if (IsBusy)
            {
                builder.AddMarkupContent(11, "<div class=\"spinner-border text-primary\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>");
            }
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "style", "grid-row:1;");
            builder.OpenComponent<SfAccordion>(14);
            // Multiple mode lets several panels stay open. Writing the changed indices back keeps
            // the user's choice when the component re-renders with the same parameter.
            builder.AddComponentParameter(15, "ExpandMode", Syncfusion.Blazor.Navigations.ExpandMode.Multiple);
            builder.AddComponentParameter(16, "ExpandedIndices", ExpandedIndices);
            builder.AddComponentParameter(17, "ExpandedIndicesChanged", EventCallback.Factory.Create<int[]>(this, value => ExpandedIndices = value));
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<AccordionItems>(19);
                items.AddAttribute(20, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<AccordionItem>(21);
                    item.AddAttribute(22, "HeaderTemplate", (RenderFragment)(header => header.AddContent(23, "Setup / License Agreement")));
                    item.AddAttribute(24, "ContentTemplate", (RenderFragment)BuildSetupContent);
                    item.CloseComponent();

                    // The update panel is inserted only when a newer version is known. Its
                    // presence moves the License panel from index 1 to index 2, which changes what
                    // ExpandedIndices {1} opens.
                    if (CheckForUpdates)
                    {
                        item.OpenComponent<AccordionItem>(25);
                        item.AddAttribute(26, "HeaderTemplate", (RenderFragment)(header => header.AddContent(27, "Update Available")));
                        item.AddAttribute(28, "ContentTemplate", (RenderFragment)BuildUpdateContent);
                        item.CloseComponent();
                    }

                    item.OpenComponent<AccordionItem>(29);
                    item.AddAttribute(30, "HeaderTemplate", (RenderFragment)(header => header.AddContent(31, "License")));
                    item.AddAttribute(32, "ContentTemplate", (RenderFragment)BuildLicenseContent);
                    item.CloseComponent();
                }));
                items.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "aewiz-footer");
            builder.OpenElement(35, "button");
            builder.AddAttribute(36, "class", "btn btn-secondary");
            // The literal tags passed here must match the string comparisons inside
            // aeFooterOnClick, or the click only re-renders.
            builder.AddAttribute(37, "onclick", EventCallback.Factory.Create(this, () => aeFooterOnClick("Help")));
            builder.AddContent(38, "Help");
            builder.CloseElement();
            builder.AddMarkupContent(39, "<div></div>");
            builder.OpenElement(40, "button");
            builder.AddAttribute(41, "class", "btn btn-success");
            builder.AddAttribute(42, "onclick", EventCallback.Factory.Create(this, () => aeFooterOnClick("OK")));
            builder.AddContent(43, "OK");
            builder.CloseElement();
            builder.OpenElement(44, "button");
            builder.AddAttribute(45, "class", "btn btn-secondary");
            builder.AddAttribute(46, "onclick", EventCallback.Factory.Create(this, () => aeFooterOnClick("Cancel")));
            builder.AddContent(47, "Cancel");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Builds the setup panel. A row of two link buttons and the license warning comes first,
        /// then two folder rows at grid rows 2 and 3. The link buttons pass full addresses as tags,
        /// and aeButtonOnClick sends tags starting with its AeStrings[1221] prefix to the browser.
        /// </summary>
        private void BuildSetupContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "ae-grid");
            builder.AddAttribute(2, "style", "grid-template-rows:auto;grid-template-columns:1fr");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "ae-grid0");
            builder.AddAttribute(5, "style", "grid-row:1;grid-column:1;align-self:center;grid-template-columns:auto auto auto 1fr;");
            builder.OpenElement(6, "button");
            builder.AddAttribute(7, "class", "btn btn-link");
            builder.AddAttribute(8, "style", "grid-row:1;grid-column:1;align-self:center;");
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create(this, () => aeButtonOnClick("https://www.vendor.example/software-end-user-license-agreement/")));
            builder.AddContent(10, "Software License Agreement");
            builder.CloseElement();
            builder.OpenElement(11, "button");
            builder.AddAttribute(12, "class", "btn btn-link");
            builder.AddAttribute(13, "style", "grid-row:1;grid-column:2;align-self:center;");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create(this, () => aeButtonOnClick("https://www.vendor.example/privacy-policy/")));
            builder.AddContent(15, "Privacy Policy");
            builder.CloseElement();
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "style", "grid-row:1;grid-column:3;align-self:center;");
            builder.AddContent(18, LicenseWarning);
            builder.CloseElement();
            builder.CloseElement();

            // AddFolderRow restarts its sequence numbers at 0 on every call. Wrapping each call in
            // its own region gives the two rows separate sequence spaces, so their identical
            // numbers do not collide during diffing.
            builder.OpenRegion(19);
            AddFolderRow(builder, 2, "Database Folder", UserConfigurationFolder, value => UserConfigurationFolder = value, () => UserConfigurationFolder, "UserConfigurationBrowse");
            builder.CloseRegion();

            builder.OpenRegion(20);
            AddFolderRow(builder, 3, "Default Export Folder", UserDocumentsFolder, value => UserDocumentsFolder = value, () => UserDocumentsFolder, "UserDocumentsBrowse");
            builder.CloseRegion();

            builder.CloseElement();
        }

        /// <summary>
        /// Builds one labelled text box with a Browse button. The row sets the grid row, and
        /// setValue and valueExpression bind the box to a folder property. The tag is handed to
        /// aeButtonOnClick and must equal one of the strings it compares for Browse to fill that
        /// folder.
        /// </summary>
        private void AddFolderRow(RenderTreeBuilder builder, int row, string label, string value, Action<string> setValue, Expression<Func<string>> valueExpression, string tag)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "ae-grid0");
            builder.AddAttribute(2, "style", $"grid-row:{row};grid-template-rows:auto;grid-template-columns:auto 1fr auto auto;");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "style", "grid-column:1;align-self:center;justify-self:start;");
            builder.AddContent(5, label);
            builder.CloseElement();
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "style", "grid-column:2;align-self:center;");
            builder.OpenComponent<SfTextBox>(8);
            builder.AddComponentParameter(9, "Value", value);
            // Edits go through the property setter, so the stored folder is trimmed and a null
            // becomes an empty string.
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(11, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "class", "btn btn-secondary");
            builder.AddAttribute(14, "style", "grid-column:3;");
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create(this, () => aeButtonOnClick(tag)));
            builder.AddContent(16, "Browse...");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the update panel. It shows the latest known version, buttons tagged for the
        /// change log and the installer download, and a full-width row showing DownloadCompleted,
        /// which renders nothing while that property is null.
        /// </summary>
        private void BuildUpdateContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "ae-grid");
            builder.AddAttribute(2, "style", "grid-template-columns: 1fr auto 1fr;");
            builder.AddMarkupContent(3, "<div style=\"grid-row:1;grid-column:2;justify-self:center;\"><b>Update Available</b></div>");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "style", "grid-row:2;grid-column:2;justify-self:center;");
            builder.AddContent(6, "Version: ");
            builder.AddContent(7, AvailableVersion);
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "style", "grid-row:3;grid-column:1;justify-self:center;");
            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "class", "btn btn-secondary");
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create(this, () => aeButtonOnClick("OpenChangeLog")));
            builder.AddContent(13, "Open Change Log");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "style", "grid-row:3;grid-column:2;justify-self:center;");
            builder.OpenElement(16, "button");
            builder.AddAttribute(17, "class", "btn btn-success");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create(this, () => aeButtonOnClick("DownloadInstaller")));
            builder.AddContent(19, "Download Installer");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "style", "grid-row:4;grid-column:1/span 3;justify-self:center;");
            builder.AddContent(22, DownloadCompleted);
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Builds the license panel. The top grid shows the version message and the current
        /// version, with KeyError in red beneath them. The second grid holds the key text box and
        /// the activate button, whose tag leads to ButtonAddinActivateOnClick.
        /// </summary>
        private void BuildLicenseContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "ae-grid");
            builder.AddAttribute(2, "style", "grid-template-columns:1fr;");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "ae-grid0");
            builder.AddAttribute(5, "style", "grid-row:1;grid-column:1;grid-template-columns:1fr auto auto;");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "style", "grid-row:1;grid-column:1;color:forestgreen;align-self:center");
            builder.AddContent(8, VersionMessage);
            builder.CloseElement();
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "style", "grid-row:1;grid-column:2;align-self:center;");
            builder.AddContent(11, LastVersion);
            builder.CloseElement();
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "style", "grid-row:2;grid-column:1;color:darkred;");
            builder.AddContent(14, KeyError);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "ae-grid0");
            builder.AddAttribute(17, "style", "grid-row:2;grid-column:1;grid-template-columns:auto 1fr auto;");
            builder.AddMarkupContent(18, "<div style=\"grid-row:1; grid-column:1; align-self:center;\">License Key</div>");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "style", "grid-row:1; grid-column:2; align-self:center; ");
            builder.OpenComponent<SfTextBox>(21);
            builder.AddComponentParameter(22, "Value", ActivateKey);
            // The raw typed text is stored here. ButtonAddinActivateOnClick later trims and
            // upper-cases it and writes the normalized form back.
            builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ActivateKey = value));
            builder.AddComponentParameter(24, "ValueExpression", (Expression<Func<string>>)(() => ActivateKey));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(25, "button");
            builder.AddAttribute(26, "class", "btn btn-success");
            builder.AddAttribute(27, "title", "activate");
            builder.AddAttribute(28, "style", "grid:; grid-column:3;align-self:center;");
            builder.AddAttribute(29, "onclick", EventCallback.Factory.Create(this, () => aeButtonOnClick("ButtonAddinActivate")));
            builder.AddContent(30, "activate");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
        #endregion

        #region [OnInitialized]

        /// <summary>
        /// Both the spinner flag and the re-entrancy guard: every handler returns at once while it
        /// is true.
        /// </summary>
        private bool IsBusy { get; set; } = false;

        /// <summary>
        /// This page's URL relative to the app base; it serves as the lookup key into
        /// AeWindowQueue.
        /// </summary>
        private string pageKey = null;

        /// <summary>
        /// Window taken from AeWindowQueue. OnAfterRenderAsync and the handlers reach through it
        /// for the cancellation source, so the window must be registered under pageKey before the
        /// page renders. Otherwise those accesses throw and the catch blocks show the message in
        /// description_.
        /// </summary>
        private PopupWindow _popupWindow;

        /// <summary>
        /// Starts empty and is replaced by the window's own Items list, the same reference, which
        /// OK hands back as the window's Answers.
        /// </summary>
        private List<string> _aeLicenses = new List<string>();

        protected override void OnInitialized()
        {
            // The base URL is replaced with a slash; for example, if BaseUri is B and Uri is B +
            // "license", the key becomes "/license".
            pageKey = nm.Uri.Replace(nm.BaseUri, "/");
     
            if (AeWindowQueue.ContainsKey(pageKey))
            {
                _popupWindow = AeWindowQueue[pageKey];
                _aeLicenses = _popupWindow.Items;
            }
        }
        #endregion

        #region [OnAfterRenderAsync]
        /// <summary>
        /// Initialization waits until after the first render so the spinner can be drawn first. The
        /// explicit StateHasChanged call pushes that busy render before the await on Initialize.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                IsBusy = true;
                await InvokeAsync(StateHasChanged);

                try
                {
                    // Any exception from initialization, including a missing window, is caught and
                    // turned into header text instead of failing the component.
                    await Initialize(_popupWindow.CancellationSource);
                }
                catch (Exception ex)
                {
                    if (description_ != null) description_ = $"!Exception {ex.Message}";
                }
                if (!AirEnabled) await AeSyncContext;
                IsBusy = false;
                StateHasChanged();
            }
        }
        #endregion

        #region [Event methods]
        /// <summary>
        /// Runs the license initialization with the window's cancellation source. A non-empty
        /// stored key then replaces the expanded set with index 1, the second panel present at that
        /// moment.
        /// </summary>
        private async Task Initialize(System.Threading.CancellationTokenSource cts)
        {
            await aeLicense.aeInitialize(true, cts);

            if (!string.IsNullOrEmpty(XXaeLicenseKey))
            {
                ExpandedIndices = new int[1] { 1 };
            }
        }

        /// <summary>
        /// Footer handler. It follows the same pattern as aeButtonOnClick: guard on IsBusy, reset
        /// the status, render the busy state, pause for 50 ms, then run the command inside an
        /// OperationScope over the window's cancellation source. Any exception ends up in
        /// description_.
        /// </summary>
        public async Task aeFooterOnClick(object tag)
        {
            if (IsBusy) return;
            IsBusy = true;
            description_ = description;

            await InvokeAsync(StateHasChanged);

            await Task.Delay(50);
            try
            {
                using (var cts = new OperationScope(_popupWindow.CancellationSource))
                {
                    // Comparisons are case-sensitive against the literal tags set in
                    // BuildRenderTree.
                    string command = tag as string;
                    if (command.Equals("Cancel"))
                    {
                        await _popupWindow.Close();
                    }
                    else if (command.Equals("Help"))
                    {
                        string topic = AeStrings[1218];
                        AeOpenBrowser("https://help.vendor.example/function/" + topic + AeHelpTracking);
                    }
                    else if (command.Equals("OK"))
                    {
                        // The database move is attempted only when the configuration folder field
                        // is non-empty and differs from the current templates folder; otherwise OK
                        // goes straight to the documents folder step.
                        if (UserConfigurationFolder != AeTemplatesFolder && !string.IsNullOrEmpty(UserConfigurationFolder))
                        {
                            string previousFolder = AeTemplatesFolder;
                            // Counts taken before the database is closed are compared with counts
                            // taken after the copy. Equal counts plus a switched templates folder
                            // mean success.
                            int tablesBefore = await DatabaseService.aeCountTablesAsync();
                            int recordsBefore = await DatabaseService.aeCountRecordsAsync();
                            try
                            {
                                await DatabaseService.CloseAsync();
                                string source = System.IO.Path.Combine(AeTemplatesFolder, aeDatabaseName + AeStrings[85]);
                                string target = System.IO.Path.Combine(UserConfigurationFolder, aeDatabaseName + AeStrings[85]);
                                // File.Copy is called without overwrite, so an existing target
                                // throws and the empty catch swallows it. AeTemplatesFolder is
                                // then left unchanged, which sends control into the restore branch
                                // below. The same happens when AeConfigUpdate returns false.
                                System.IO.File.Copy(source, target);
                                if (AeConfigUpdate(AeKeyUserConfig, UserConfigurationFolder)) AeTemplatesFolder = UserConfigurationFolder;
                            }
                            catch
                            {
                            }
                            int tablesAfter = await DatabaseService.aeCountTablesAsync();
                            int recordsAfter = await DatabaseService.aeCountRecordsAsync();

                            // Any difference in folder, table count or record count shows the
                            // AeStrings[1219] alert with the chosen folder. The field, the stored
                            // configuration and AeTemplatesFolder are all set back to the previous
                            // folder.
                            if (UserConfigurationFolder != AeTemplatesFolder || tablesAfter != tablesBefore || recordsAfter != recordsBefore)
                            {
                                // Busy is cleared around the modal alert so the spinner is hidden
                                // while the dialog waits, then set again for the rest of the OK
                                // work.
                                IsBusy = false;
                                StateHasChanged();
                                await DialogService.AlertAsync(AeStrings[1219] + UserConfigurationFolder);
                                IsBusy = true;
                                StateHasChanged();
                                UserConfigurationFolder = previousFolder;
                                AeConfigUpdate(AeKeyUserConfig, previousFolder);
                                AeTemplatesFolder = previousFolder;
                            }
                            else
                            {
                                IsBusy = false;
                                StateHasChanged();
                                await DialogService.AlertAsync(AeStrings[1220]);
                                IsBusy = true;
                                StateHasChanged();
                            }
                        }
                        // Because the getter falls back to the Documents folder, an empty field
                        // saves the user's Documents path whenever that path differs from the
                        // current AeDocumentsFolder.
                        if (UserDocumentsFolder != AeDocumentsFolder)
                        {
                            AeDocumentsFolder = UserDocumentsFolder.Trim();
                            AeConfigUpdate(AeKeyUserDocuments, AeDocumentsFolder);
                        }
                        // Hands back the list obtained from the window's Items before closing the
                        // window.
                        _popupWindow.Answers = _aeLicenses;
                        await _popupWindow.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Footer errors use AeExceptionPrefix, while the other handlers build their
                // message with a literal "!Exception " prefix.
                if (description_ != null) description_ = AeExceptionPrefix + ex.Message;
            }
            if (!AirEnabled) await AeSyncContext;

            IsBusy = false;
            StateHasChanged();
        }

        /// <summary>
        /// Handles every non-footer button. Tags starting with the AeStrings[1221] prefix open in
        /// the browser. Other tags are matched against AeStrings[1222] through [1226] to pick
        /// folder browsing, the help page or key activation. A null or empty tag does nothing
        /// beyond the busy re-render.
        /// </summary>
        private async Task aeButtonOnClick(object tag)
        {
            if (IsBusy) return;
            IsBusy = true;
            description_ = description;

            await InvokeAsync(StateHasChanged);

            await Task.Delay(50);
            try
            {
                string tag_ = tag as string;
                if (!string.IsNullOrEmpty(tag_))
                {
                    if (tag_.StartsWith(AeStrings[1221]))
                    {
                        AeOpenBrowser(tag_);
                    }
                    else
                    {
                        await InvokeAsync(StateHasChanged);

                        if (!AirEnabled) await AeSyncContext;

                        if (tag_.Equals(AeStrings[1222]))
                        {
                            using (var cts = new OperationScope(_popupWindow.CancellationSource))
                            {
                                // The dialog result goes through the setter, so it is trimmed. A
                                // null result becomes an empty string, which the getter then shows
                                // as the Documents folder.
                                UserDocumentsFolder = await _popupWindow.aeBrowseFolder(cts.LinkedSource);
                            }
                        }
                        else if (tag_.Equals(AeStrings[1223]))
                        {
                            using (var cts = new OperationScope(_popupWindow.CancellationSource))
                            {
                                UserConfigurationFolder = await _popupWindow.aeBrowseFolder(cts.LinkedSource);
                            }
                        }
                        else if (tag_.Equals(AeStrings[1224]))
                        {
                            AeOpenBrowser(AeStrings[1225] + AeHelpTracking);
                        }
                        else if (tag_.Equals(AeStrings[1226]))
                        {
                            using (var cts = new OperationScope(_popupWindow.CancellationSource))
                            {
                                // Activation receives the scope's linked source, so cancelling the
                                // window's source also stops the activation.
                                await ButtonAddinActivateOnClick(cts.LinkedSource);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (description_ != null) description_ = $"!Exception {ex.Message}";
            }
            if (!AirEnabled) await AeSyncContext;

            IsBusy = false;
            StateHasChanged();
        }
        #endregion

        #region [Computed Properties]

        /// <summary>
        /// Picks one of three styles: one for the default text, one for the waiting status, and one
        /// for anything else, such as errors and activation results.
        /// </summary>
        public string HeaderStyle
        {
            get
            {
                if (description_ == description) return AeStrings[1181];
                else if (description_ == AeStatusWaiting) return AeStrings[1182];
                else return AeStrings[1183];
            }
        }

        /// <summary>
        /// Activation first returns if cancellation is already requested. It then normalizes the
        /// key, for example "abcd-efgh-ijkl" with surrounding spaces becomes "ABCD-EFGH-IJKL" (14
        /// characters), and writes it back to the text box. A non-empty key of any other length
        /// sets KeyError, logs it and stops. An empty or null key passes the check and is sent on.
        /// </summary>
        private async Task ButtonAddinActivateOnClick(System.Threading.CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return;
            description_ = description;
            string licenseKey_ = ActivateKey?.Trim()?.ToUpper();
            ActivateKey = licenseKey_;

            if (!(string.IsNullOrEmpty(licenseKey_) || licenseKey_.Length == 14))
            {
                KeyError = aeString[1227];
                aeLicense.aeClearLog(KeyError);
                return;
            }
            string err = await aeLicense.aeInstallPackages(Ae4q3yvg, licenseKey_, cts);
            // An empty result from the install call is replaced by the aeString[1228] message. The
            // outcome is logged and shown in the header, and HeaderStyle then applies its third
            // style.
            if (string.IsNullOrEmpty(err)) err = aeString[1228];
            aeLicense.aeClearLog(err);
            description_ = err;
        }
        /// <summary>
        /// Raised by the property setters. Re-rendering here comes from StateHasChanged and event
        /// callbacks rather than from this event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            // Calls with a null name raise nothing.
            if (name!=null)
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        }
        /// <summary>
        /// Unlike the other setters, this one raises the change notification on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public bool MultipleSelection
        {
            get
            {
                return _multipleSelection;
            }
            set
            {
                _multipleSelection = value;
                OnPropertyChanged("MultipleSelection");
            }
        }
        public string UserConfigurationFolder
        {
            get
            {
                return _userConfigurationFolder;
            }
            set
            {
                // The check compares against the untrimmed input. With "x" stored, assigning " x"
                // still counts as a change, stores "x" again and raises the notification.
                if (_userConfigurationFolder != value)
                {
                    _userConfigurationFolder = (value ?? string.Empty).Trim();
                    OnPropertyChanged("UserConfigurationFolder");
                }
            }
        }
        public string UserDocumentsFolder
        {
            get
            {
                // An empty backing field reads as the user's Documents folder, so the text box and
                // the OK comparison never see an empty value.
                if (string.IsNullOrEmpty(_userDocumentsFolder))
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                }
                else
                    return _userDocumentsFolder;
            }
            set
            {
                if (_userDocumentsFolder != value)
                {
                    _userDocumentsFolder = (value ?? string.Empty).Trim();
                    OnPropertyChanged("UserDocumentsFolder");
                }
            }
        }
        public string LicenseWarning
        {
            get
            {
                return XXaeLicenseWarning;
            }
        }
        /// <summary>
        /// Re-evaluated on each render by comparing the latest known version with the running
        /// version. It decides whether the update panel exists.
        /// </summary>
        public bool CheckForUpdates
        {
            get
            {
                return AeIsNewerVersion(AeStaticRef.AeLatestVersion, AeCoreVersion);
            }
        }
        public string AvailableVersion
        {
            get
            {
                return AeStaticRef.AeLatestVersion;
            }
        }
        public string LastVersion
        {
            get
            {
                return AeCoreVersion;
            }
        }
        /// <summary>
        /// Starts with the stored license key so an activated installation shows its key in the
        /// text box.
        /// </summary>
        public string ActivateKey
        {
            get
            {
                return _activateKey;
            }
            set
            {
                if (_activateKey != value)
                {
                    _activateKey = value;
                    OnPropertyChanged("ActivateKey");
                }
            }
        }
        /// <summary>
        /// Starts with the license subsystem's last error message. Set by the length check in
        /// ButtonAddinActivateOnClick.
        /// </summary>
        public string KeyError
        {
            get
            {
                return _keyError;
            }
            set
            {
                if (_keyError != value)
                {
                    _keyError = value;
                    OnPropertyChanged("KeyError");
                }
            }
        }
        public string VersionMessage
        {
            get
            {
                return AeStrings[1229] + AeExtensionNameFriendly;
            }
        }
        /// <summary>
        /// Text shown under the update buttons; it renders nothing while null.
        /// </summary>
        public string DownloadCompleted { get; set; } = null;
        #endregion

        #region [Fields]
        private bool _multipleSelection = true;
        /// <summary>
        /// These initializers read the static configuration values once, when each page instance is
        /// created, so later changes to those statics do not show until the page is opened again.
        /// </summary>
        private string _userConfigurationFolder = AeTemplatesFolder;
        private string _userDocumentsFolder = aeUserDocumentsFolder;
        private string _activateKey = XXaeLicenseKey;
        private string _keyError = aeLicense.XLhaeErrorMessage;
        #endregion
    }
}
