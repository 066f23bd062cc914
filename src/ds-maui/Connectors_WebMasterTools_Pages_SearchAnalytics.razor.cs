using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Sources;
using Microsoft.AspNetCore.Components;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.DropDowns;
using static System.Net.WebRequestMethods;
using Microsoft.JSInterop;
using Microsoft.VisualBasic;
using ComponentBase = Microsoft.AspNetCore.Components.ComponentBase;

namespace PririTia.alleLix;

public partial class SearchAnalytics : ComponentBase
{
    // Signs in at Google in the browser (for the account given, or a new one) and waits for the reference name: the tokens, or the error under g[391].
    private async Task<Dictionary<string, string>> Ae5x9v7b(string account, string hint, CancellationTokenSource cts)
    {
        AeJbq = new Dictionary<string, string>();
        if (cts is null || cts.IsCancellationRequested) return AeJbq;
        Dictionary<string, string> job = GoogleAccounts.CreateAuthorizationRequest();
        if (account is not null && account.StartsWith('*')) account = account.Substring(1);
        if (!string.IsNullOrEmpty(hint)) job[aeCore.AeStrings[390]] = job[aeCore.AeStrings[390]] + aeCore.AeStrings[1504] + aeCore.UrlEncode(hint, GoogleAccounts.UrlSafe);
        try
        {
            Ae8xv1v = true;
            await PromptForValueAsync(job, account, hint, cts);
        }
        catch (Exception e)
        {
            AeJbq[aeCore.AeStrings[391]] = "!Exception " + e?.Message;
        }
        Ae8xv1v = false;
        return AeJbq;
    }

    public async Task PromptForValueAsync(Dictionary<string, string> job, string value, string suggestion, CancellationTokenSource cts)
    {
        if (cts is null || cts.IsCancellationRequested) return;
        string title = job[aeCore.AeStrings[390]];
        Aeb = aeCore.AeStrings[1502];
        AeBX = true;
        Ae3b1jW = title.ToString();
        AeY = aeCore.AeStrings[1288];
        Aeb2k = false;
        if (!string.IsNullOrEmpty(value)) Aew6k = value; else Aew6k = null;
        aeCore.AeOpenBrowser(title.ToString());
        await InvokeAsync(StateHasChanged);
        AeJbq = await GoogleAccounts.CompleteAuthorization(job, cts);
        if (AeJbq.ContainsKey(aeCore.AeStrings[391])) return;
        Aeb = aeCore.AeStrings[1288];
        AeBX = false;
        Ae3b1jW = aeCore.AeStrings[1506];
        AeY = aeCore.AeStrings[1502];
        Aeb2k = true;
        if (!string.IsNullOrEmpty(value))
        {
            if (AeJbq.ContainsKey(aeCore.AeStrings[413])) AeJbq[aeCore.AeStrings[413]] = value; else AeJbq.Add(aeCore.AeStrings[413], value);
            if (!string.IsNullOrEmpty(suggestion))
            {
                if (AeJbq.ContainsKey(aeCore.AeStrings[8])) AeJbq[aeCore.AeStrings[8]] = suggestion; else AeJbq.Add(aeCore.AeStrings[8], suggestion);
            }
            return;
        }
        if (string.IsNullOrEmpty(suggestion)) suggestion = await GoogleAccounts.GetAccountEmail(AeJbq, cts);
        if (!string.IsNullOrEmpty(suggestion))
        {
            if (AeJbq.ContainsKey(aeCore.AeStrings[8])) AeJbq[aeCore.AeStrings[8]] = suggestion; else AeJbq.Add(aeCore.AeStrings[8], suggestion);
            Aew6k = suggestion;
        }
        if (string.IsNullOrEmpty(Aew6k)) Aew6k = aeCore.AeStrings[53];
        try
        {
            if (AeJzK is not null && AeJzK.CurrentCount == 1) AeJzK = new SemaphoreSlim(0, 1);
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            IsBusy = false;
            StateHasChanged();
            if (AeJzK is not null) await AeJzK.WaitAsync(cts.Token);
        }
        catch { }
        finally
        {
            IsBusy = true;
            await InvokeAsync(StateHasChanged);
        }
        if (cts is null || cts.IsCancellationRequested)
        {
            if (AeJbq.ContainsKey(aeCore.AeStrings[391])) AeJbq[aeCore.AeStrings[391]] = aeCore.AeStrings[0]; else AeJbq.Add(aeCore.AeStrings[391], aeCore.AeStrings[0]);
        }
        else if (!AeJbq.ContainsKey(aeCore.AeStrings[391]))
        {
            value = Aew6k?.Trim();
            if (string.IsNullOrWhiteSpace(value)) value = aeCore.AeStrings[53];
            if (AeJbq.ContainsKey(aeCore.AeStrings[413])) AeJbq[aeCore.AeStrings[413]] = value; else AeJbq.Add(aeCore.AeStrings[413], value);
        }
    }

    private Task<List<Item>> Ae6gJ() => GetDataSourceItemsAsync();
    private Task<List<Item>> GetSourceItems() => GetDataSourceItemsAsync();
    private Task<List<Item>> getDbContextSaved() => GetDataSourceItemsAsync();
    public async Task<List<Item>> GetDataSourceItemsAsync()
    {
        if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
        List<Item> items = AeXjW.ToList();
        if (Ae7j6vv is not null)
        {
            var dataList = Ae7j6vv.GetDataList();
            if (dataList is null) items = [];
            else items = dataList.ToList();
        }
        return items;
    }

    private Task<List<string>> Ae9qWW() => GetValueItemsAsync();
    public async Task<List<string>> GetValueItemsAsync()
    {
        if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
        List<string> items = Ae4vXx.ToList();
        if (Ae3k3kk is not null)
        {
            var dataList = Ae3k3kk.GetDataList();
            if (dataList is null) items = [];
            else items = dataList.ToList();
        }
        return items;
    }

    private Task AccountLoginClick(object tag) => OnDialogButtonClick(tag);
    public async Task OnDialogButtonClick(object tag)
    {
        AeY3vW = description;
        if (tag.Equals(aeCore.AeStrings[1507]))
        {
            if (AeJbq.ContainsKey(aeCore.AeStrings[391])) AeJbq[aeCore.AeStrings[391]] = aeCore.AeStrings[0]; else AeJbq.Add(aeCore.AeStrings[391], aeCore.AeStrings[0]);
            if (AeQ8qGJ is not null && !AeQ8qGJ.IsCancellationRequested) AeQ8qGJ.Cancel();
        }
        if (IsBusy) return;
        if (tag.Equals(aeCore.AeStrings[1508])) if (!string.IsNullOrEmpty(Aew6k))
            {
                if (AeJbq.ContainsKey(aeCore.AeStrings[413])) AeJbq[aeCore.AeStrings[413]] = Aew6k; else AeJbq.Add(aeCore.AeStrings[413], Aew6k);
                if (AeJzK is not null && AeJzK.CurrentCount == 0) AeJzK.Release();
                Ae8xv1v = false;
            }
        if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
        IsBusy = false;
        StateHasChanged();
    }

    private Task OnMetricClosed(Syncfusion.Blazor.DropDowns.ClosedEventArgs args) => OnDataSourceClosed(args);
    public async Task OnDataSourceClosed(Syncfusion.Blazor.DropDowns.ClosedEventArgs? args)
    {
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);
        if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
        try
        {
            var dataSourceItem = Ae9q5q;
            if (dataSourceItem is not null)
            {
                var items = await GetDataSourceItemsAsync();
                var run = false;
                foreach (var item in items)
                {
                    if (item.Key == dataSourceItem.Key)
                    {
                        run = true;
                        break;
                    }
                }
                if (!run)
                {
                    await Ae7j6vv.AddItemsAsync(new[] { dataSourceItem });
                    var array = await GetDataSourceItemsAsync();
                    if (array is not null)
                    {
                        AeXjW.Clear();
                        foreach (var item in array)
                        {
                            AeXjW.Add(item);
                        }
                    }
                }
                await AeXW0k();
                if (Ae0qkW is not null) await Ae0qkW.ClearAsync();
            }
        }
        catch (Exception e)
        {
            if (AeY3vW is not null) AeY3vW = $"!Exception {e?.Message}";
        }
        finally
        {
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            IsBusy = false;
            StateHasChanged();
        }
    }
}
