using AeSingletons;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.RichTextEditor;
using System;
using System.Threading.Tasks;
using static PririTia.Enumerations;
using PririTia.Connector;
using PririTia;
using Microsoft.Maui.Graphics;
using System.Net.Http;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.ApplicationModel.Communication;
using Syncfusion.Blazor.Navigations;
using PririTia.alleLix.Models;
using System.Windows.Input;
using Syncfusion.Blazor.Data;
using PririTia.Connector.Models;

namespace PririTia.alleLix
{
    #nullable disable
    public partial class SearchAnalytics : ComponentBase
    {
        private async Task AeVGgStartBusy(bool load)
        {
            if (!load) return;
            using (var busyScope = new AeQX2xW(AeqYBz.AeJzkX))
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
                        if (Connector.AeV2vY.Count > 0)
                            await AeKwZ(Connector.AeV2vY, busyScope.AeJzkX);
                        else if (AeWKv.Count > 0)
                        {
                            Ae1kZV = AeWKv[0];
                            //Remove * at the start if there is one.
                            Ae2qKy5j = Ae1kZV;
                            if (Ae2qKy5j.StartsWith('*')) Ae2qKy5j = Ae2qKy5j.Substring(1);
                            await Ae3xWx(busyScope.AeJzkX);

                            if (AeXJ6y.Count > 0) Ae1qqG = AeXJ6y[0];

                            // Initialize to date
                            AeXjW.Add(new Item(aeCore.g[560], aeCore.g[583]));
                            AeXjW.Add(new Item(aeCore.g[565], aeCore.g[584]));
                            AeQ8wB.Add(new Item(aeCore.g[560], aeCore.g[583]));
                            AeQ8wB.Add(new Item(aeCore.g[565], aeCore.g[584]));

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
                            Ae6gb = aeCore.g[1509];
                        }

                    }
                    catch (Exception ex)
                    {
                        if (AeY3vW != null) AeY3vW = "!Exception " + ex?.Message;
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


    }
}
