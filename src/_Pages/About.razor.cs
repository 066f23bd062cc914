/*
 * Code-behind for an About popup that gathers installation, runtime and environment details into a
 * text block and can run a self-test that prepends network and browser-callback results. On
 * initialization it finds its popup window in aeCore.AeWindowQueue by the page's relative path.
 * After the first render it fills Title and Details through LoadDetails. Button clicks go through
 * OnButtonClick, which uses IsBusy as a re-entry guard and routes each command to closing, help,
 * confirming or RunSelfTestAsync. Failures are shown by writing a prefixed message into Status,
 * and HeaderStyle reads Status to pick the header style.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Popups;

namespace PririTia;

public partial class About
{
    /// <summary>
    /// Default Status text; HeaderStyle compares Status against it to choose the default style.
    /// </summary>
    private static String description = "About this installation";

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Null names are ignored, so handlers only receive events that carry a property name.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string name = null)
    {
        if (name != null)
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    [Inject]
    private NavigationManager Navigation { get; set; } = null;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null;

    [Inject]
    private SfDialogService DialogService { get; set; } = null;

    private PopupWindow popup;

    private Boolean IsBusy { get; set; } = false;

    private String? pageKey = null;
    private List<String> selections = new List<String>();
    public String Status { get; set; } = description;

    private int[] counters { get; set; } = new int[1];

    protected override void OnInitialized()
    {
        // Swaps the base URI prefix for "/", so a page at the base URI plus "about" is keyed as
        // "/about".
        pageKey = Navigation.Uri.Replace(Navigation.BaseUri, "/");
        if (aeCore.AeWindowQueue.ContainsKey(pageKey))
        {
            popup = aeCore.AeWindowQueue[pageKey];
            // The same list instance is shared with the popup, and OK hands it back as the popup's
            // answers.
            selections = popup.Items;
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Marks the component busy and re-renders before loading, so clicks during the load
            // are turned away by OnButtonClick.
            IsBusy = true;
            await InvokeAsync(StateHasChanged);
            try
            {
                try { Initialize(); }
                catch (Exception ex)
                {
                    // Errors from loading are shown in Status instead of being thrown out of the
                    // render callback.
                    if (Status != null)
                        Status = aeCore.AeExceptionPrefix + ex?.Message;
                }
            }
            finally
            {
                if (!aeCore.AirEnabled)
                    await aeCore.AeSyncContext;
                // The busy flag is reset in finally, so it clears even when Initialize throws.
                IsBusy = false;
                StateHasChanged();
            }
        }
    }

    private void Initialize()
    {
        LoadDetails();
    }

    public async Task OnButtonClick(object tag)
    {
        // A Cancel click during work calls aeCore.AeStaticRef.AeCancel(); the busy check below
        // then returns, so Cancel starts no new work.
        if (IsBusy && "Cancel".Equals(tag))
            aeCore.AeStaticRef.AeCancel();
        if (IsBusy)
            return;
        IsBusy = true;
        Status = description;
        await InvokeAsync(StateHasChanged);
        // Waits briefly after the re-render request before running the command.
        await Task.Delay(50);
        try
        {
            try
            {
                // The scope is disposed when this try block exits, and its LinkedSource is what
                // the self-test receives. If no popup was found in OnInitialized, this dereference
                // throws and the message ends up in Status.
                using var cancellation = new OperationScope(popup.CancellationSource);
                // A tag that is not a string becomes null here, and the Equals call below then
                // throws into the catch.
                String command = tag as String;
                if (command.Equals("Cancel"))
                {
                    await popup.Close();
                }
                else if (command.Equals("Help"))
                {
                    String topic = aeCore.AeStrings[1179];
                    aeCore.AeOpenBrowser("https://help.northwindtools.example/function/" + topic + aeCore.AeHelpTracking);
                }
                else if (command.Equals("OK"))
                {
                    // Hands back the shared selections list before closing, so the caller sees the
                    // popup's current items.
                    popup.Answers = selections;
                    await popup.Close();
                }
                else if (command.Equals(aeCore.AeStrings[1180]))
                {
                    await RunSelfTestAsync(cancellation.LinkedSource);
                }
            }
            catch (Exception ex)
            {
                if (Status != null)
                    Status = aeCore.AeExceptionPrefix + ex?.Message;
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

    public String HeaderStyle
    {
        get
        {
            // Three cases: Status equal to the default description, equal to
            // aeCore.AeStatusWaiting, or anything else, such as an exception message.
            if (Status == description)
                return aeCore.AeStrings[1181];
            else if (Status == aeCore.AeStatusWaiting)
                return aeCore.AeStrings[1182];
            else
                return aeCore.AeStrings[1183];
        }
    }

    private String? title = null;
    public String? Title
    {
        get
        {
            return title;
        }
        set
        {
            // Raises PropertyChanged only when the value actually changes.
            if (title != value)
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
    }

    private String? details = null;
    public String? Details
    {
        get
        {
            return details;
        }
        set
        {
            // Raises PropertyChanged only on a real change. This matters because LoadDetails sets
            // Details once per appended line.
            if (details != value)
            {
                details = value;
                OnPropertyChanged(nameof(Details));
            }
        }
    }

    /// <summary>
    /// Appends to any existing Details rather than replacing it. A null Details concatenates as
    /// empty text, and RunSelfTestAsync relies on this to keep its results above the standard
    /// block.
    /// </summary>
    private void LoadDetails()
    {
        String newLine = "\r\n";
        try
        {
            Title = aeCore.AeExtensionNameFriendly + aeCore.AeStrings[427] + aeCore.AeCoreVersion;
            Details = Details + aeCore.AeStrings[1184] + DateTime.Now.ToString(aeCore.AeStrings[1185]) + newLine;
            Details = Details + aeCore.AeStrings[1186] + aeCore.AeExtensionName + newLine;
            Details = Details + aeCore.AeStrings[1187] + aeCore.AeCoreVersion + newLine;
            Details = Details + aeCore.AeStrings[1188] + aeCore.AeQ6yB6x + newLine;
            Details = Details + aeCore.AeStrings[1189] + aeCore.Ae7qxx7y + newLine;
            Details = Details + aeCore.AeStrings[1190] + aeCore.Ae3qbjJ + newLine;

            // Each entry from aeCore.AeZ() becomes its own line.
            var lines = aeCore.AeZ();
            foreach (var line in lines)
            {
                Details = Details + line + newLine;
            }
            Details = Details + newLine;
            Details = Details + newLine;
            Details = Details + aeCore.AeStrings[1191] + aeCore.AeTemplatesFolder + newLine;
            Details = Details + aeCore.AeStrings[1192] + aeCore.AeDocumentsFolder + newLine;
            var osVersion = Environment.OSVersion;
            Details = Details + aeCore.AeStrings[1193] + RuntimeInformation.FrameworkDescription + newLine;
            Details = Details + aeCore.AeStrings[1194] + RuntimeInformation.OSArchitecture.ToString() + newLine;
            Details = Details + aeCore.AeStrings[1195] + RuntimeInformation.OSDescription + newLine;
            Details = Details + aeCore.AeStrings[1196] + RuntimeInformation.ProcessArchitecture.ToString() + newLine;
            Details = Details + aeCore.AeStrings[1197] + RuntimeInformation.RuntimeIdentifier + newLine;
            Details = Details + aeCore.AeStrings[1198] + osVersion.Platform.ToString() + newLine;
            Details = Details + aeCore.AeStrings[1199] + osVersion.VersionString + newLine;
            Details = Details + aeCore.AeStrings[1200] + Environment.Is64BitOperatingSystem.ToString() + newLine;
            Details = Details + aeCore.AeStrings[1201] + Environment.Is64BitProcess.ToString() + newLine;
            Details = Details + aeCore.AeStrings[1202] + System.Globalization.CultureInfo.CurrentCulture.Name + newLine;
            Details = Details + aeCore.AeStrings[1203] + System.Globalization.CultureInfo.CurrentUICulture.Name + newLine;
            // Shows the result of encrypting a string and then decrypting it again.
            Details = Details + aeCore.AeStrings[1204] + aeCore.AeDecrypt(aeCore.AeEncrypt(aeCore.AeStrings[1205])) + newLine;
            // Substring needs at least 35 characters. A shorter value throws, and the empty catch
            // then leaves Details cut off at this point.
            Details = Details + aeCore.AeStrings[1206] + aeCore.AeYQX.Substring(5, 30) + newLine;
            Details = Details + aeCore.AeStrings[1207] + aeCore.AeResourceFolder + newLine;
            Details = Details + newLine;
        }
        catch { }
    }

    private Boolean debugMode = false;

    /// <summary>
    /// The setter also copies the value into aeCore.AeDebugMode.
    /// </summary>
    public Boolean DebugMode
    { get { return debugMode; } set { debugMode = value; aeCore.AeDebugMode = value; } }

    private async Task RunSelfTestAsync(CancellationTokenSource cts)
    {
        // Returns before touching Status or Details if cancellation was already requested.
        if (cts.IsCancellationRequested) return;
        Status = description;
        String newLine = "\r\n";
        try
        {
            // Replaces the previous Details, so the self-test output comes first and LoadDetails
            // appends the standard block after it.
            Details = aeCore.AeStrings[1208] + newLine;

            var response = await aeCore.AeHttpRequestWithDefaults(aeCore.GET, aeCore.AeStrings[1209], timeout: 100, cts: cts);
            // Turns literal backslash-n sequences in the response into CRLF line breaks.
            Details = Details + aeCore.AeStrings[1210] + response.Replace("\\n", newLine) + newLine;
            Details = Details + newLine;

            var browserOpened = false;
            try
            {
                var url = aeCore.AeStartListener();
                aeCore.AeOpenBrowser(url + aeCore.AeStrings[1211]);
                var query = await aeCore.AeListenForCallback(cts);
                // The browser check counts as passed only when a callback arrives and its query
                // holds a non-empty value for the key aeCore.AeStrings[1212].
                if (query is not null && !string.IsNullOrEmpty(query[aeCore.AeStrings[1212]]))
                {
                    Details = Details + aeCore.AeStrings[1213] + newLine;
                    Details = Details + url + newLine;
                    browserOpened = true;
                }
                aeCore.AeStopListener();
            }
            catch { }
            // Reached both when no valid callback arrived and when the listener block threw,
            // because its exceptions are swallowed and browserOpened stays false.
            if (!browserOpened)
            {
                Details = Details + aeCore.AeStrings[1214] + newLine;
                Details = Details + aeCore.AeStrings[1215] + newLine;
                Details = Details + aeCore.AeStrings[1216] + newLine;
            }
            Details = Details + aeCore.AeStrings[1217] + newLine;
            Details = Details + newLine;

            LoadDetails();
        }
        catch (Exception ex)
        {
            if (Status != null)
                Status = aeCore.AeExceptionPrefix + ex?.Message;
        }
    }
}
