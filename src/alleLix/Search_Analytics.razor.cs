using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;
using PririTia;
using System.Net.Http;
using Syncfusion.Blazor.Navigations;
using System.Windows.Input;

namespace PririTia.alleLix
{
    #nullable disable
    public partial class SearchAnalytics : ComponentBase
    {
        protected override Task OnAfterRenderAsync(bool firstRender) => AeVGgStartBusy(firstRender);
        private async Task AeVGgStartBusy(bool load)
        {
            if (!load) return;
            using (var busyScope = new OperationScope(AeqYBz.CancellationSource))
            {
                IsBusy = true;
                await InvokeAsync(StateHasChanged);
                try
                {
                    try
                    {
                        await AejG7z();

                        Ae6xWj();

                        AexXk();
                        if (Connector.EditedQueryArguments.Count > 0)
                            await AeKwZ(Connector.EditedQueryArguments, busyScope.LinkedSource);
                        else if (AeWKv.Count > 0)
                        {
                            Ae1kZV = AeWKv[0];
                            //Remove * at the start if there is one.
                            Ae2qKy5j = Ae1kZV;
                            if (Ae2qKy5j.StartsWith('*')) Ae2qKy5j = Ae2qKy5j.Substring(1);
                            await Ae3xWx(busyScope.LinkedSource);

                            if (AeXJ6y.Count > 0) Ae1qqG = AeXJ6y[0];

                            // Initialize to date
                            AeXjW.Add(new Item(aeCore.AeStrings[560], aeCore.AeStrings[583]));
                            AeXjW.Add(new Item(aeCore.AeStrings[565], aeCore.AeStrings[584]));
                            AeQ8wB.Add(new Item(aeCore.AeStrings[560], aeCore.AeStrings[583]));
                            AeQ8wB.Add(new Item(aeCore.AeStrings[565], aeCore.AeStrings[584]));

                            if (AeJq8z.Count > 0)
                            {
                                AeKy = AeJq8z[0]?.Key;
                            }

                            if (AeQXj.Count > 0)
                            {
                                Ae8q9j = AeQXj[0]?.Key;
                            }

                            if (Ae6qWx.Count > 0)
                            {
                                AeJ1b = Ae6qWx[0]?.Key;
                            }

                            if (Aeq2qb.Count > 0)
                            {
                                AeQZ = Aeq2qb[0]?.Key;
                            }

                            AeK5xY = 0;

                            AekBq = true;
                            AeJ6xq = false;
                            Ae6gb = aeCore.AeStrings[1509];
                        }

                    }
                    catch (Exception ex)
                    {
                        if (AeY3vW != null) AeY3vW = "!Exception " + ex?.Message;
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

        // The country filters' choices, and the search appearance filters' choices, from the connector.
        private void Ae6xWj() => FillFilterChoices(Connector.CountryNames, AeJq8z, Ae6qWx);
        private void AexXk() => FillFilterChoices(Connector.SearchAppearanceNames, AeQXj, Aeq2qb);

        // A filter's choices: no filter, a value, or one of the keys (shown by their names).
        private static void FillFilterChoices(Dictionary<string, string> choices, params System.Collections.ObjectModel.ObservableCollection<Item>[] lists)
        {
            foreach (System.Collections.ObjectModel.ObservableCollection<Item> list in lists)
            {
                list.Clear();
                list.Add(new Item(AeQVBb, AeQVBb));
                list.Add(new Item(Ae0q2xJZ, Ae0q2xJZ));
                foreach (KeyValuePair<string, string> choice in choices) list.Add(new Item(choice.Key, choice.Value));
            }
        }
    }
}
