using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PririTia;

public partial class QuickFunctions : ComponentBase
{
    private Task OnButtonClick(string tag) => OnCommandClick(tag);
    private async Task OnCommandClick(object tag)
    {
        if (tag.Equals("Cancel"))
        {
            AeqYBz.Ae7gWG.Ae7yBw.Status = aeCore.g[0];
            await AeqYBz.AeBZg().ConfigureAwait(true);
            return;
        }

        if (IsBusy) return;

        // Update Status immediately (before await)
        AeY3vW = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        await Task.Delay(50).ConfigureAwait(true);

        try
        {
            try
            {
                using (var scope = new AeQX2xW(AeqYBz.AeJzkX))
                {
                    string? command = tag as string;

                    if (command.Equals("Help"))
                    {
                        string topic = aeCore.g[1293];
                        aeCore.AeqQ5vK(string.Concat("https://help.vendor.example/function/", topic, aeCore.AeQBQb));
                    }
                    else if (command.Equals("OK"))
                    {
                        await AeVYj().ConfigureAwait(true);
                        if (Aewx2b.Count == 0 || string.IsNullOrWhiteSpace(Ae1bW5b)) return;

                        await AeJKX(scope.AeJzkX).ConfigureAwait(true);
                        string filePath = Path.Combine(Aevvq, Ae1bW5b);

                        if (filePath != AeQx0gZ)
                        {
                            List<aeQueryRecord> records = await DatabaseService.AewZ2x().ConfigureAwait(true);
                            foreach (aeQueryRecord record in records)
                            {
                                if (filePath == record.FilePath)
                                {
                                    IsBusy = false;
                                    StateHasChanged();
                                    bool confirmed = await DialogService.ConfirmAsync(aeCore.g[1294], aeCore.g[1295]).ConfigureAwait(true);
                                    IsBusy = true;
                                    StateHasChanged();
                                    if (!confirmed) return;
                                    break;
                                }
                            }
                        }

                        Ae9qg8kG = await AeQzq(scope.AeJzkX).ConfigureAwait(true) ?? aeCore.AeOk;
                        AeqYBz.Ae7gWG.Ae7yBw.FilePath = filePath;
                        AeqYBz.Ae7gWG.Ae7yBw.Pivot = aeCore.Ae8w1zY(Ae6qg3gx);
                        AeqYBz.Ae7gWG.Ae7yBw.Arrange = aeCore.Ae8w1zY(AeqBXV);
                        AeqYBz.Ae7gWG.Ae7yBw.Filter = aeCore.Ae8w1zY(AeqwJz);
                        AeqYBz.Ae7gWG.Ae7yBw.Sort = aeCore.Ae8w1zY(AeJqB4j);
                        AeqYBz.Ae7gWG.Ae7yBw.Top = aeCore.Ae8w1zY(top);
                        AeqYBz.Ae7gWG.Ae7yBw.WriteToTextFile = aeCore.Ae8w1zY(Aewx2b);
                        AeqYBz.Ae7gWG.Ae7yBw.LastRun = DateTime.Now;
                        AeqYBz.Ae7gWG.Ae7yBw.Aeq6vV4q = aeCore.Ae5q1bQ1g.AeQX8jK.Ae3qXx0z;
                        AeqYBz.Ae7gWG.Ae7yBw.Status = Ae9qg8kG;
                        await AeqYBz.AeBZg().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.g[1296]))
                    {
                        await AeVYj().ConfigureAwait(true);
                        await AeJKX(scope.AeJzkX).ConfigureAwait(true);
                        await AeqYBz.Ae7gWG.Aex6q4q(scope.AeJzkX).ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.g[1297]))
                    {
                        await Ae3qg(scope.AeJzkX).ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.g[1298]))
                    {
                        await AeXq9x().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.g[1299]))
                    {
                        await AeQ9qq().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.g[1300]))
                    {
                        await AejZV(scope.AeJzkX).ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.g[1301]))
                    {
                        await Ae0qYY().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.g[1302]))
                    {
                        await AeQJy().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.g[1303]))
                    {
                        await Ae1jb8v(true, scope.AeJzkX).ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.g[1304]))
                    {
                        await Ae1jb8v(false, scope.AeJzkX).ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.g[1305]))
                    {
                        await AeJX2z().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.g[1306]))
                    {
                        await AeqYW().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.g[1307]))
                    {
                        string folder = await AeqYBz.Ae1yXB(scope.AeJzkX).ConfigureAwait(true);
                        if (!string.IsNullOrEmpty(folder))
                        {
                            Aevvq = folder;
                        }
                    }
                    else if (command.Equals(aeCore.g[1308]))
                    {
                        string topic = aeCore.g[1309];
                        aeCore.AeqQ5vK(string.Concat("https://help.vendor.example/function/", topic, aeCore.AeQBQb));
                    }
                }
            }
            catch (Exception ex)
            {
                if (AeY3vW is not null) AeY3vW = "!Exception " + ex?.Message;
            }
        }
        finally
        {
            // Always restore UI state, even on exception
            if (!aeCore.Ae4q3z0kZ)
            {
                await aeCore.AeQ8jz7v;
            }

            IsBusy = false;
            StateHasChanged();
        }
    }

    private Task OnFilterRulesChanged(ListBoxChangeEventArgs<string[], string> args) => OnFunctionChange(args);
    private async Task OnFunctionChange(ListBoxChangeEventArgs<string[], string> args)
    {
        if (IsBusy || args is null) return;

        // Update Status immediately (before await)
        AeY3vW = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        await Task.Delay(50).ConfigureAwait(true);

        try
        {
            try
            {
                IEnumerable<string> selectedValues = args.Value;
                Ae0qzY = selectedValues.ToArray();

                if (Ae0qzY.Length != 0)
                {
                    using (new AeQX2xW(AeqYBz.AeJzkX))
                    {
                        if (AeQxW[0].EndsWith(aeCore.g[131])) AeQY3g = false; else AeQY3g = true;
                        string[] parts = AeQxW[0].Split(new[] { aeCore.Ae5qkX3k }, StringSplitOptions.None);

                        if (parts.Length > 2)
                        {
                            if (AeQY3g)
                            {
                                foreach (string name in Aej1y5z)
                                {
                                    if (parts[0] == name)
                                    {
                                        Ae2ww = name;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                foreach (string name in Aej1y5z)
                                {
                                    string baseName = name;
                                    if (baseName is not null && baseName.Contains(aeCore.g[427])) baseName = baseName.Substring(0, baseName.IndexOf(aeCore.g[427]));
                                    if (parts[0] == baseName)
                                    {
                                        Ae2ww = name;
                                        break;
                                    }
                                }
                            }

                            Ae9bY = parts[1];
                            Ae0k7ww = parts[2];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (AeY3vW is not null) AeY3vW = "!Exception " + ex?.Message;
            }
        }
        finally
        {
            // Always restore UI state, even on exception
            if (!aeCore.Ae4q3z0kZ)
            {
                await aeCore.AeQ8jz7v;
            }

            IsBusy = false;
            StateHasChanged();
        }
    }
}
