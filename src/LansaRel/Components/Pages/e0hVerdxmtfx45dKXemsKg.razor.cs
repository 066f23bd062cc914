using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PririTia;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
namespace PririTia
{
    public partial class QuickFunctions : ComponentBase
    {
        private async Task AeXq9x()
        {
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            if (Ae5vbz != null)
            {
                var dataList = Ae5vbz.GetDataList();
                if (dataList != null) await Ae5vbz.RemoveItemAsync(dataList);
                List<string> list = new List<string>();
                for (int i = 0; i < AeXk4w.Count; i++)
                {
                    if (AeQzBX == aeCore.AeStrings[1324]) list.Add((AeXk4w[i]));
                    else list.Add(aeCore.IndexToLetters(i) + " (" + AeXk4w[i] + ")");
                }
                if (AeQzBX == aeCore.AeStrings[1327]) list.Add("ZZZ (LastColumn)");
                await ((SfDropDownBase<string>)Ae5vbz).AddItemsAsync(list);
                var ret1 = await Ae0jKZ();
                if (ret1 != null)
                {
                    AeB7b5j.Clear();
                    foreach (var item in ret1)
                    {
                        AeB7b5j.Add(item);
                    }
                }
            }
            using (OperationScope scope = new(AeqYBz.CancellationSource))
            {
                await Ae6jJ0g();
                await AeJKX(scope.LinkedSource);
                await AeqYBz.Engine.PrepareViewAsync(scope.LinkedSource);
            }
        }

        private Task OnSortByNameChanged(ChangeEventArgs args) => AeqakH(args);
        public async Task AeqakH(ChangeEventArgs args)
        {
            if(!IsBusy && args != null)
            {
                AeY3vW = description;
                IsBusy = true;
                await this.InvokeAsync(StateHasChanged);
                await Task.Delay(50);
                try
                {
                    try
                    {
                        Aeqgg = (bool)args.Value;
                        using (OperationScope scope = new(AeqYBz.CancellationSource))
                        {
                            List<string> menu = new();
                            string oldvalue = AeQXv;
                            if (Ae4j1x5x)
                            {
                                for (int i = 0; i < AeK9g2b.Count; i++)
                                {
                                    menu.Add(AeK9g2b[i]);
                                    if (oldvalue == aeCore.IndexToLetters(i) + " (" + AeK9g2b[i] + ")") oldvalue = AeK9g2b[i];
                                }
                            }
                            else
                            {
                                for (int i = 0; i < AeK9g2b.Count; i++)
                                {
                                    menu.Add(aeCore.IndexToLetters(i) + " (" + AeK9g2b[i] + ")");
                                    if (oldvalue == AeK9g2b[i]) oldvalue = aeCore.IndexToLetters(i) + " (" + AeK9g2b[i] + ")";
                                }
                            }
                            AexBb.Clear();
                            foreach (var item in menu)
                            {
                                AexBb.Add(item);
                            }
                            AeQXv = oldvalue;
                            AeQXv = oldvalue;
                        }
                    }
                    catch (Exception ex)
                    {
                        if(AeY3vW != null) AeY3vW = "!Exception " + ex?.Message;
                    }
                }
                finally
                {
                    if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
                    IsBusy = false;
                    StateHasChanged();
                }
            }
        }
        private Task OnArrangeSortFirstSelected(SelectEventArgs<string> args) => AeOk9D(args);
        public async Task AeOk9D(SelectEventArgs<string> args)
        {
            if(!IsBusy && args != null)
            {
                AeY3vW = description;
                IsBusy = true;
                await this.InvokeAsync(StateHasChanged);
                await Task.Delay(50);
                try
                {
                    try
                    {
                        Aevk = args?.ItemData;
                        using (OperationScope scope = new(AeqYBz.CancellationSource))
                        {
                            await Ae6jJ0g();
                            await AeJKX(scope.LinkedSource);
                            await AeqYBz.Engine.PrepareViewAsync(scope.LinkedSource);
                        }
                    }
                    catch (Exception ex)
                    {
                        if(AeY3vW != null) AeY3vW = "!Exception " + ex?.Message;
                    }
                }
                finally
                {
                    if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
                    IsBusy = false;
                    StateHasChanged();
                }
            }
        }
        private Task OnSortRulesChanged(ListBoxChangeEventArgs<string[], string> args) => AeqdkG(args);
        public async Task AeqdkG(ListBoxChangeEventArgs<string[], string> args)
        {
            if(!IsBusy && args != null)
            {
                AeY3vW = description;
                IsBusy = true;
                await this.InvokeAsync(StateHasChanged);
                await Task.Delay(50);
                try
                {
                    try
                    {
                        IEnumerable<string> menu = args.Value;
                        Aeq7kg = menu.ToArray();
                        if (Aeq7kg.Length != 0) using (OperationScope scope = new(AeqYBz.CancellationSource))
                        {
                            if(AeQg8z[0].EndsWith(aeCore.AeStrings[131])) Ae4j1x5x = false; else Ae4j1x5x = true;

                            string[] parts = AeQg8z[0].Split(new[] { aeCore.AeContinuation }, StringSplitOptions.None);
                            if(parts.Length > 2)
                            {
                                if(Ae4j1x5x) { 
                                    foreach(string i in AexBb)
                                    {
                                        if(parts[0] == i)
                                        {
                                            AeQXv = i;
                                            break;
                                        }
                                    }
                                } else
                                {
                                    foreach(string i in AexBb)
                                    {
                                        string i1 = i;
                                        if(i1 != null && i1.Contains(aeCore.AeStrings[427])) i1 = i1.Substring(0, i1.IndexOf(aeCore.AeStrings[427]));
                                        if(parts[0] == i1)
                                        {
                                            AeQXv = i;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if(AeY3vW != null) AeY3vW = "!Exception " + ex?.Message;
                    }
                }
                finally
                {
                    if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
                    IsBusy = false;
                    StateHasChanged();
                }
            }
        }
    }
}
