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
                if (AeJbq.ContainsKey(aeCore.g[391])) AeJbq[aeCore.g[391]] = aeCore.g[0];
                else AeJbq.Add(aeCore.g[391], aeCore.g[0]);
                if (AeQ8qGJ != null && !AeQ8qGJ.IsCancellationRequested) AeQ8qGJ.Cancel();
                return;
            }
            if (AeqYBz.AeJzkX != null && !AeqYBz.AeJzkX.IsCancellationRequested) AeqYBz.AeJzkX.Cancel();
            await AeqYBz.AeBZg();
            return;
        }

        if (IsBusy) return;
        AeY3vW = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);
        if (!aeCore.Ae4q3z0kZ) await aeCore.AeQ8jz7v;

        try
        {
            try
            {
                using AeQX2xW CTS = new AeQX2xW(AeqYBz.AeJzkX);
                AeQ8qGJ = CTS.AeJzkX;
                if (tag.Equals("Help"))
                {
                    string strFN = aeCore.g[1633];
                    aeCore.AeqQ5vK("https://help.priritia.com/function/" + strFN + aeCore.AeQBQb);
                }
                else if (tag.Equals("OK"))
                {
                    if (await AeVYj())
                    {
                        AeqYBz.Aeb2jj = Ae5qXj1g;
                        await AeqYBz.AeBZg();
                    }
                }
                else if ((string)tag == aeCore.g[1634])
                {
                    aeCore.Ae5q1bQ1g.Ae2yY6b(aeCore.g[1493]);
                    Ae2qKy5j = null;
                    Dictionary<string, string> lmDic = await Ae5x9v7b(null, null, CTS.AeJzkX);
                    if (lmDic.ContainsKey(aeCore.g[413])) Ae2qKy5j = lmDic[aeCore.g[413]];
                    if (lmDic.ContainsKey(aeCore.g[391])) AeY3vW = lmDic[aeCore.g[391]];
                    else
                    {
                        if (string.IsNullOrEmpty(Ae2qKy5j)) AeY3vW = aeCore.g[1494];
                        else
                        {
                            await AeqJzB.AeXgV(Ae2qKy5j, lmDic);
                            await AejG7z();
                            Ae1kZV = Ae2qKy5j;
                            await Ae3xWx(CTS.AeJzkX);
                        }
                    }
                }
                else if ((string)tag == aeCore.g[1635])
                {
                    aeCore.Ae5q1bQ1g.Ae2yY6b(aeCore.g[1496]);
                    if (Ae1kZV == null)
                    {
                        AeY3vW = aeCore.g[1497];
                        return;
                    }
                    string strFilename = Ae1kZV;
                    string stID = aeCore.Ae7qZJB(await AeqJzB.Aeqb3k(strFilename + aeCore.g[357]));

                    Dictionary<string, string> loadDic = await Ae5x9v7b(strFilename, stID, CTS.AeJzkX);
                    if (loadDic.ContainsKey(aeCore.g[391])) AeY3vW = loadDic[aeCore.g[391]];
                    else
                    {
                        if (string.IsNullOrEmpty(strFilename)) AeY3vW = aeCore.g[1494];
                        else
                        {
                            await AeqJzB.AeXgV(strFilename, loadDic);
                            await AejG7z();
                            Ae1kZV = strFilename;
                            await Ae3xWx(CTS.AeJzkX);
                        }
                    }
                }
                else if ((string)tag == aeCore.g[1636])
                {
                    aeCore.Ae5q1bQ1g.Ae2yY6b(aeCore.g[1499]);
                    if (Ae1kZV == null)
                    {
                        AeY3vW = aeCore.g[1497];
                        return;
                    }
                    await AeqJzB.Aejgy(Ae1kZV);
                    Ae2qKy5j = await AejG7z();
                    Ae1kZV = Ae2qKy5j;
                    await Ae3xWx(CTS.AeJzkX);
                }
                // Help
                else if ((string)tag == aeCore.g[1637])
                {
                    string sFunctionName = aeCore.g[1309];
                    aeCore.AeqQ5vK("https://help.priritia.com/function/" + sFunctionName + aeCore.AeQBQb);
                }
                else if (tag.Equals(aeCore.g[1638]))
                {
                    string sLink = aeCore.g[1639];
                    aeCore.AeqQ5vK(sLink);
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
            if (!aeCore.Ae4q3z0kZ) await aeCore.AeQ8jz7v;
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
        if (!aeCore.Ae4q3z0kZ) await aeCore.AeQ8jz7v;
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
            if (!aeCore.Ae4q3z0kZ) await aeCore.AeQ8jz7v;
            IsBusy = false;
            StateHasChanged();
        }
    }
}
