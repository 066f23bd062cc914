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
    private static String description = "About this installation";

    public event PropertyChangedEventHandler PropertyChanged;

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
        pageKey = Navigation.Uri.Replace(Navigation.BaseUri, "/");
        if (aeCore.Ae7qBj6k.ContainsKey(pageKey))
        {
            popup = aeCore.Ae7qBj6k[pageKey];
            selections = popup.Ae5qXj1g;
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            IsBusy = true;
            await InvokeAsync(StateHasChanged);
            try
            {
                try { Initialize(); }
                catch (Exception ex)
                {
                    if (Status != null)
                        Status = "!Exception " + ex?.Message;
                }
            }
            finally
            {
                if (!aeCore.Ae4q3z0kZ)
                    await aeCore.AeQ8jz7v;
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
        if (IsBusy && "Cancel".Equals(tag))
            aeCore.Ae5q1bQ1g.AeY8wJ();
        if (IsBusy)
            return;
        IsBusy = true;
        Status = description;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);
        try
        {
            try
            {
                using var cancellation = new AeQX2xW(popup.AeJzkX);
                String command = tag as String;
                if (command.Equals("Cancel"))
                {
                    await popup.AeBZg();
                }
                else if (command.Equals("Help"))
                {
                    String topic = aeCore.g[1179];
                    aeCore.AeqQ5vK("https://help.northwindtools.example/function/" + topic + aeCore.AeQBQb);
                    topic = null;
                }
                else if (command.Equals("OK"))
                {
                    popup.Aeb2jj = selections;
                    await popup.AeBZg();
                }
                else if (command.Equals(aeCore.g[1180]))
                {
                    await RunSelfTestAsync(cancellation.AeJzkX);
                }
            }
            catch (Exception ex)
            {
                if (Status != null)
                    Status = "!Exception " + ex?.Message;
            }
        }
        finally
        {
            if (!aeCore.Ae4q3z0kZ)
                await aeCore.AeQ8jz7v;
            IsBusy = false;
            StateHasChanged();
        }
    }

    public String HeaderStyle
    {
        get
        {
            if (Status == description)
                return aeCore.g[1181];
            else if (Status == "...WAITING FOR MAIN WINDOW ACTION...")
                return aeCore.g[1182];
            else
                return aeCore.g[1183];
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
            if (details != value)
            {
                details = value;
                OnPropertyChanged(nameof(Details));
            }
        }
    }

    private void LoadDetails()
    {
        String newLine = "\r\n";
        try
        {
            Title = aeCore.AeWVK + aeCore.g[427] + aeCore.AeyZ7q;
            Details = Details + aeCore.g[1184] + DateTime.Now.ToString(aeCore.g[1185]) + newLine;
            Details = Details + aeCore.g[1186] + aeCore.Aeg2jk + newLine;
            Details = Details + aeCore.g[1187] + aeCore.AeyZ7q + newLine;
            Details = Details + aeCore.g[1188] + aeCore.AeQ6yB6x + newLine;
            Details = Details + aeCore.g[1189] + aeCore.Ae7qxx7y + newLine;
            Details = Details + aeCore.g[1190] + aeCore.Ae3qbjJ + newLine;

            var lines = aeCore.AeZ();
            foreach (var line in lines)
            {
                Details = Details + line + newLine;
            }
            Details = Details + newLine;
            Details = Details + newLine;
            Details = Details + aeCore.g[1191] + aeCore.Ae9xyv + newLine;
            Details = Details + aeCore.g[1192] + aeCore.Aex4kB + newLine;
            var osVersion = Environment.OSVersion;
            Details = Details + aeCore.g[1193] + RuntimeInformation.FrameworkDescription + newLine;
            Details = Details + aeCore.g[1194] + RuntimeInformation.OSArchitecture.ToString() + newLine;
            Details = Details + aeCore.g[1195] + RuntimeInformation.OSDescription + newLine;
            Details = Details + aeCore.g[1196] + RuntimeInformation.ProcessArchitecture.ToString() + newLine;
            Details = Details + aeCore.g[1197] + RuntimeInformation.RuntimeIdentifier + newLine;
            Details = Details + aeCore.g[1198] + osVersion.Platform.ToString() + newLine;
            Details = Details + aeCore.g[1199] + osVersion.VersionString + newLine;
            Details = Details + aeCore.g[1200] + Environment.Is64BitOperatingSystem.ToString() + newLine;
            Details = Details + aeCore.g[1201] + Environment.Is64BitProcess.ToString() + newLine;
            Details = Details + aeCore.g[1202] + System.Globalization.CultureInfo.CurrentCulture.Name + newLine;
            Details = Details + aeCore.g[1203] + System.Globalization.CultureInfo.CurrentUICulture.Name + newLine;
            Details = Details + aeCore.g[1204] + aeCore.Ae7qZJB(aeCore.AeQZj2y(aeCore.g[1205])) + newLine;
            Details = Details + aeCore.g[1206] + aeCore.AeYQX.Substring(5, 30) + newLine;
            Details = Details + aeCore.g[1207] + aeCore.AejYj + newLine;
            Details = Details + newLine;
        }
        catch { }
    }

    private Boolean debugMode = false;

    public Boolean DebugMode
    { get { return debugMode; } set { debugMode = value; aeCore.Ae0q1jJ9y = value; } }

    private async Task RunSelfTestAsync(CancellationTokenSource cts)
    {
        if (cts.IsCancellationRequested) return;
        Status = description;
        String newLine = "\r\n";
        try
        {
            Details = aeCore.g[1208] + newLine;

            var response = await aeCore.Aeq7kZK("GET", aeCore.g[1209], timeout: 100, cts: cts);
            Details = Details + aeCore.g[1210] + response.Replace("\\n", newLine) + newLine;
            Details = Details + newLine;

            var browserOpened = false;
            try
            {
                var url = aeCore.Aevgv();
                aeCore.AeqQ5vK(url + aeCore.g[1211]);
                var query = await aeCore.AeqvB(cts);
                if (query is not null && !string.IsNullOrEmpty(query[aeCore.g[1212]]))
                {
                    Details = Details + aeCore.g[1213] + newLine;
                    Details = Details + url + newLine;
                    browserOpened = true;
                }
                aeCore.AeVGK();
            }
            catch { }
            if (!browserOpened)
            {
                Details = Details + aeCore.g[1214] + newLine;
                Details = Details + aeCore.g[1215] + newLine;
                Details = Details + aeCore.g[1216] + newLine;
            }
            Details = Details + aeCore.g[1217] + newLine;
            Details = Details + newLine;

            LoadDetails();
        }
        catch (Exception ex)
        {
            if (Status != null)
                Status = "!Exception " + ex?.Message;
        }
    }
}
