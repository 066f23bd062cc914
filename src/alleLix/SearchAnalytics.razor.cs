using Microsoft.AspNetCore.Components;
using System.Runtime.Versioning;
using System.Reflection.Metadata;
using System.Text.Json;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor;
using Microsoft.Maui.Controls;

namespace PririTia.alleLix;

public partial class SearchAnalytics : ComponentBase
{
    private Task ButtonClick(object tag) => HandleAction(tag);
    private async Task HandleAction(object tag)
    {
        if (tag.Equals("Cancel"))
        {
            if (Ae8xv1v)
            {
                if (AeJbq.ContainsKey(aeCore.AeStrings[391])) AeJbq[aeCore.AeStrings[391]] = aeCore.AeStrings[0];
                else AeJbq.Add(aeCore.AeStrings[391], aeCore.AeStrings[0]);
                if (AeQ8qGJ != null && !AeQ8qGJ.IsCancellationRequested) AeQ8qGJ.Cancel();
                return;
            }
            if (AeqYBz.CancellationSource != null && !AeqYBz.CancellationSource.IsCancellationRequested) AeqYBz.CancellationSource.Cancel();
            await AeqYBz.Close();
            return;
        }

        if (IsBusy) return;
        AeY3vW = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);
        if (!aeCore.AirEnabled) await aeCore.AeSyncContext;

        try
        {
            try
            {
                using OperationScope CTS = new OperationScope(AeqYBz.CancellationSource);
                AeQ8qGJ = CTS.LinkedSource;
                if (tag.Equals("Help"))
                {
                    string strFN = aeCore.AeStrings[1633];
                    aeCore.AeOpenBrowser("https://help.priritia.com/function/" + strFN + aeCore.AeHelpTracking);
                }
                else if (tag.Equals("OK"))
                {
                    if (await AeVYj())
                    {
                        AeqYBz.Answers = Ae5qXj1g;
                        await AeqYBz.Close();
                    }
                }
                else if ((string)tag == aeCore.AeStrings[1634])
                {
                    aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[1493]);
                    Ae2qKy5j = null;
                    Dictionary<string, string> lmDic = await Ae5x9v7b(null, null, CTS.LinkedSource);
                    if (lmDic.ContainsKey(aeCore.AeStrings[413])) Ae2qKy5j = lmDic[aeCore.AeStrings[413]];
                    if (lmDic.ContainsKey(aeCore.AeStrings[391])) AeY3vW = lmDic[aeCore.AeStrings[391]];
                    else
                    {
                        if (string.IsNullOrEmpty(Ae2qKy5j)) AeY3vW = aeCore.AeStrings[1494];
                        else
                        {
                            await GoogleAccounts.SaveTokens(Ae2qKy5j, lmDic);
                            await AejG7z();
                            Ae1kZV = Ae2qKy5j;
                            await Ae3xWx(CTS.LinkedSource);
                        }
                    }
                }
                else if ((string)tag == aeCore.AeStrings[1635])
                {
                    aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[1496]);
                    if (Ae1kZV == null)
                    {
                        AeY3vW = aeCore.AeStrings[1497];
                        return;
                    }
                    string strFilename = Ae1kZV;
                    string stID = aeCore.AeDecrypt(await GoogleAccounts.GetValue(strFilename + aeCore.AeStrings[357]));

                    Dictionary<string, string> loadDic = await Ae5x9v7b(strFilename, stID, CTS.LinkedSource);
                    if (loadDic.ContainsKey(aeCore.AeStrings[391])) AeY3vW = loadDic[aeCore.AeStrings[391]];
                    else
                    {
                        if (string.IsNullOrEmpty(strFilename)) AeY3vW = aeCore.AeStrings[1494];
                        else
                        {
                            await GoogleAccounts.SaveTokens(strFilename, loadDic);
                            await AejG7z();
                            Ae1kZV = strFilename;
                            await Ae3xWx(CTS.LinkedSource);
                        }
                    }
                }
                else if ((string)tag == aeCore.AeStrings[1636])
                {
                    aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[1499]);
                    if (Ae1kZV == null)
                    {
                        AeY3vW = aeCore.AeStrings[1497];
                        return;
                    }
                    await GoogleAccounts.RemoveAccount(Ae1kZV);
                    Ae2qKy5j = await AejG7z();
                    Ae1kZV = Ae2qKy5j;
                    await Ae3xWx(CTS.LinkedSource);
                }
                // Help
                else if ((string)tag == aeCore.AeStrings[1637])
                {
                    string sFunctionName = aeCore.AeStrings[1309];
                    aeCore.AeOpenBrowser("https://help.priritia.com/function/" + sFunctionName + aeCore.AeHelpTracking);
                }
                else if (tag.Equals(aeCore.AeStrings[1638]))
                {
                    string sLink = aeCore.AeStrings[1639];
                    aeCore.AeOpenBrowser(sLink);
                }
            }
            catch (Exception ex)
            {
                if (AeY3vW != null) AeY3vW = "!Exception " + ex?.Message;
            }
        }
        finally
        {
            AeQ8qGJ = null;
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            IsBusy = false;
            StateHasChanged();
        }
    }

    private Task OnDimensionClosed(Syncfusion.Blazor.DropDowns.ClosedEventArgs args) => OnSelectionClosed(args);
    private async Task OnSelectionClosed(Syncfusion.Blazor.DropDowns.ClosedEventArgs args)
    {
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);
        if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
        try
        {
            Item current = Ae5k;
            if (current != null)
            {
                List<Item> items = await Ae1x0z();
                bool found = false;
                foreach (Item it in items)
                {
                    if (it.Key == current.Key)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    await Ae9qYQ.AddItemsAsync([current]);
                    IEnumerable<Item> refreshed = await Ae1x0z();
                    if (refreshed != null)
                    {
                        AejqB.Clear();
                        foreach (Item ki in refreshed) AejqB.Add(ki);
                    }
                }
                await AeXW0k();
                if (AeYG != null) await AeYG.ClearAsync();
            }
        }
        catch (Exception e)
        {
            if (AeY3vW != null) AeY3vW = "!Exception " + e?.Message;
        }
        finally
        {
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            IsBusy = false;
            StateHasChanged();
        }
    }
}
