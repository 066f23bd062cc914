using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;

namespace PririTia
{
    public partial class QuickFunctions
    {
        Task OnArrangeChanged(ChangeEventArgs args) => valueChange(args);
        async Task valueChange(ChangeEventArgs args)
        {
            if (this.IsBusy || args == null)
            {
                return;
            }

            AeY3vW = description;
            IsBusy = true;
            await this.InvokeAsync(StateHasChanged);
            // Draw the busy indicator for smooth UI
            await Task.Delay(50);

            try
            {
                AegQk = (string)args.Value;

                using var aegz0 = new OperationScope(this.AeqYBz.CancellationSource);

                //Select Columns UI
                if (this.Ae5vbz != null)
                {
                    var values = this.Ae5vbz.GetDataList();
                    if (values != null)
                    {

                        var valuesList = values.ToList();
                        await this.Ae5vbz.RemoveItemAsync(valuesList);
                        this.Ae5vbz.GetDataList();
                    }

                    var items = new List<string>();

                    if (AegQk == aeCore.AeStrings[1321])
                    {
                        AeqBXV.Clear();
                    }
                    else
                    if (AegQk == aeCore.AeStrings[1324]) //All Column Names
                    {
                        for (int i = 0; i < AeXk4w.Count; i++)
                        {
                            items.Add(AeXk4w[i]);
                        }
                    }
                    else
                    if (AegQk == aeCore.AeStrings[1322]) //Column Names with Letters
                    {
                        for (int i = 0; i < AeXk4w.Count; i++)
                        {
                            items.Add(aeCore.IndexToLetters(i) + " (" + AeXk4w[i] + ")");
                        }
                    }
                    else
                    if (AegQk == aeCore.AeStrings[1327]) //Column Names with Letters Add ZZZ (LastColumn)
                    {
                        for (int i = 0; i < AeXk4w.Count; i++)
                        {
                            items.Add(aeCore.IndexToLetters(i) + " (" + AeXk4w[i] + ")");
                        }
                        items.Add("ZZZ (LastColumn)");
                    }
                    else
                    if (AegQk == aeCore.AeStrings[1336]) //Nothing
                    {
                    }

                    await this.Ae5vbz.AddItemsAsync(items);

                    //Update list
                    var scList = await Ae0jKZ();
                    if (scList != null)
                    {
                        AeB7b5j.Clear();

                        foreach (var val in scList)
                        {
                            AeB7b5j.Add(val);
                        }
                    }
                }

                await Ae6jJ0g();
                await AeJKX(aegz0.LinkedSource);

                await this.AeqYBz.Engine.PrepareViewAsync(aegz0.LinkedSource);
            }
            catch (Exception ex)
            {
                if (AeY3vW != null)
                {
                    AeY3vW = "!Exception " + ex?.Message;
                }
            }
            finally
            {
                if (aeCore.AirEnabled == false)
                {
                    await aeCore.AeSyncContext;
                }

                this.IsBusy = false;
                this.StateHasChanged();
            }

        }
        Task OnArrangeSortSecondSelected(SelectEventArgs<string> args) => valueChangeQuickTable(args);
        async Task valueChangeQuickTable(SelectEventArgs<string> args)
        {
            if (this.IsBusy || args == null)
            {
                return;
            }

            AeY3vW = description;
            IsBusy = true;
            await this.InvokeAsync(StateHasChanged);
            // Draw the busy indicator for smooth UI
            await Task.Delay(50);

            try
            {
                Ae7q7x = args.ItemData;

                using var aegz0 = new OperationScope(this.AeqYBz.CancellationSource);
                await Ae6jJ0g();
                await AeJKX(aegz0.LinkedSource);
                await this.AeqYBz.Engine.PrepareViewAsync(aegz0.LinkedSource);
            }
            catch (Exception ex)
            {
                if (AeY3vW != null)
                {
                    AeY3vW = "!Exception " + ex?.Message;
                }
            }
            finally
            {
                if (aeCore.AirEnabled == false)
                {
                    await aeCore.AeSyncContext;
                }

                this.IsBusy = false;
                this.StateHasChanged();
            }

        }

        Task AeqYW() => AtR(null);
        public async Task AtR(List<aeQueryRecord>? queryRecords)
        {
            if (AeQg8z != null)
            {
                if (aeCore.AirEnabled == false)
                {
                    await aeCore.AeSyncContext;
                }

                var valuesList = AeQg8z.ToList();
                await Ae3k3kk.RemoveItemAsync(valuesList);

                var items = await Ae9qWW();

                if (items != null)
                {
                    this.Ae4vXx.Clear();

                    foreach (var val in items)
                    {
                        Ae4vXx.Add(val);
                    }
                }

                using var aegz0 = new OperationScope(this.AeqYBz.CancellationSource);

                await Aex8bZ();
                await AeJKX(aegz0.LinkedSource);

                await this.AeqYBz.Engine.PrepareViewAsync(aegz0.LinkedSource);

            }
        }

        Task OnFilterModeChanged(ChangeEventArgs args) => valueChangeSelection(args);
        async Task valueChangeSelection(ChangeEventArgs args)
        {
            if (this.IsBusy || args == null)
            {
                return;
            }

            AeY3vW = description;
            IsBusy = true;
            await this.InvokeAsync(StateHasChanged);
            // Draw the busy indicator for smooth UI
            await Task.Delay(50);

            try
            {
                AegG5j = (string)args.Value;

                using var aegz0 = new OperationScope(this.AeqYBz.CancellationSource);
                await AeJB2x();
            }
            catch (Exception ex)
            {
                if (AeY3vW != null)
                {
                    AeY3vW = "!Exception " + ex?.Message;
                }
            }
            finally
            {
                if (aeCore.AirEnabled == false)
                {
                    await aeCore.AeSyncContext;
                }

                this.IsBusy = false;
                this.StateHasChanged();
            }

        }
    }
}
