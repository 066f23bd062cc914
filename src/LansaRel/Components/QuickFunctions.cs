using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;

namespace PririTia
{
    public partial class QuickFunctions : ComponentBase
    {
        private Task OnFilterColumnSelected(SelectEventArgs<string>? args) => ListFilterChanged(args);
        private async Task ListFilterChanged(SelectEventArgs<string>? args)
        {
            if (IsBusy || args == null) return;
            AeY3vW = description;

            IsBusy = true;
            await InvokeAsync(StateHasChanged);
            await Task.Delay(50);

            try
            {
#pragma warning disable UnhandledExceptionError
                Ae8vB = args?.ItemData;
                using var dataScope = new OperationScope(AeqYBz.CancellationSource);
                var status = Ae9bY;
                
                if (AeQY3g)
                {
                    for (var i = 0; i < Aej1y5z.Count; i++)
                    {
                        if (Ae2ww == Aej1y5z[i])
                        {
                            Ae0qGx(i, status);
                        }
                    }
                }
                else
                {
                    string? autoFunctionName = Ae2ww;
                    if (autoFunctionName != null && autoFunctionName.Contains(aeCore.AeStrings[427]))
                    {
                        autoFunctionName = autoFunctionName.Substring(0, autoFunctionName.IndexOf(aeCore.AeStrings[427]));
                        Ae0qGx(aeCore.AeColumnToIndex(autoFunctionName), status);
                    }
                }
#pragma warning restore UnhandledExceptionError
            }
            catch (Exception ex)
            {
                if (AeY3vW != null)
                    AeY3vW = "!Exception " + ex?.Message;
            }
            finally
            {
                if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        private Task AeQ9qq() => ListFilterDeleteChanged(null);
        private async Task ListFilterDeleteChanged(SelectEventArgs<string>? args)
        {
            if (AeJKJ != null)
            {
                var listUpdate = AeJKJ.ToList();
                
                if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
                await Ae5vbz.RemoveItemAsync(listUpdate);
                
                var listFromDatabase = await Ae0jKZ();

                if (listFromDatabase != null)
                {
                    AeB7b5j.Clear();
                    foreach (var item in listFromDatabase)
                    {
                        AeB7b5j.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Delete all quick function table items in list.
        /// </summary>
        private Task AeQJy() => ListFilterAeQxWDeleteChanged(null);
        private async Task ListFilterAeQxWDeleteChanged(SelectEventArgs<string>? args)
        {
            if (AeQxW == null) return;
            
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            var listUpdate = AeQxW.ToList();
            await Ae8xk3g.RemoveItemAsync(listUpdate);
            
            var listFromDatabase = await Ae2qxy(); 

            if (listFromDatabase != null)
            {
                AeKjv.Clear();
                foreach (var item in listFromDatabase)
                {
                    AeKjv.Add(item);
                }
            }

            using var dataScope = new OperationScope(AeqYBz.CancellationSource);

            await AeJB2x();
            await AeJKX(dataScope.LinkedSource);
            await AeqYBz.Engine.PrepareViewAsync(dataScope.LinkedSource);
        }

        private Task OnPivotAggregationSelected(SelectEventArgs<string>? args) => ListFilterFunctionChanged(args);
        private async Task ListFilterFunctionChanged(SelectEventArgs<string>? args)
        {
            if (IsBusy || args == null) return;
            AeY3vW = description;

            IsBusy = true;
            await InvokeAsync(StateHasChanged);
            await Task.Delay(50);

            try
            {
                Ae5q6b = args?.ItemData;
                using var dataScope = new OperationScope(AeqYBz.CancellationSource);
                await Ae1x5qJ();
                await AeJKX(dataScope.LinkedSource);
                await AeqYBz.Engine.PrepareViewAsync(dataScope.LinkedSource);
            }
            catch (Exception ex)
            {
                if (AeY3vW != null)
                    AeY3vW = "!Exception " + ex?.Message;
            }
            finally
            {
                if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
                IsBusy = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Returns the function names, taken from the combo box data when the combo box is available.
        /// </summary>
        private Task<List<string>?> Get_Arguments() => GetFunctionNameListAsync();
        private async Task<List<string>?> GetFunctionNameListAsync()
        {
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            List<string> functionNames = Ae8jQ0w.ToList();

            if (AeQY8x != null)
            {
                var list2 = AeQY8x.GetDataList();
                functionNames = list2 != null ? list2.ToList() : new List<string>();
            }

            return functionNames;
        }

    }
}
