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
            AeqYBz.Engine.CurrentRecord.Status = aeCore.AeStrings[0];
            await AeqYBz.Close().ConfigureAwait(true);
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
                using (var scope = new OperationScope(AeqYBz.CancellationSource))
                {
                    string? command = tag as string;

                    if (command.Equals("Help"))
                    {
                        string topic = aeCore.AeStrings[1293];
                        aeCore.AeOpenBrowser(string.Concat("https://help.vendor.example/function/", topic, aeCore.AeHelpTracking));
                    }
                    else if (command.Equals("OK"))
                    {
                        await AeVYj().ConfigureAwait(true);
                        if (Aewx2b.Count == 0 || string.IsNullOrWhiteSpace(Ae1bW5b)) return;

                        await AeJKX(scope.LinkedSource).ConfigureAwait(true);
                        string filePath = Path.Combine(Aevvq, Ae1bW5b);

                        if (filePath != AeQx0gZ)
                        {
                            List<aeQueryRecord> records = await DatabaseService.GetQueriesAsync().ConfigureAwait(true);
                            foreach (aeQueryRecord record in records)
                            {
                                if (filePath == record.FilePath)
                                {
                                    IsBusy = false;
                                    StateHasChanged();
                                    bool confirmed = await DialogService.ConfirmAsync(aeCore.AeStrings[1294], aeCore.AeStrings[1295]).ConfigureAwait(true);
                                    IsBusy = true;
                                    StateHasChanged();
                                    if (!confirmed) return;
                                    break;
                                }
                            }
                        }

                        Ae9qg8kG = await AeQzq(scope.LinkedSource).ConfigureAwait(true) ?? aeCore.AeOk;
                        AeqYBz.Engine.CurrentRecord.FilePath = filePath;
                        AeqYBz.Engine.CurrentRecord.Pivot = aeCore.AeJoinLines(Ae6qg3gx);
                        AeqYBz.Engine.CurrentRecord.Arrange = aeCore.AeJoinLines(AeqBXV);
                        AeqYBz.Engine.CurrentRecord.Filter = aeCore.AeJoinLines(AeqwJz);
                        AeqYBz.Engine.CurrentRecord.Sort = aeCore.AeJoinLines(AeJqB4j);
                        AeqYBz.Engine.CurrentRecord.Top = aeCore.AeJoinLines(top);
                        AeqYBz.Engine.CurrentRecord.WriteToTextFile = aeCore.AeJoinLines(Aewx2b);
                        AeqYBz.Engine.CurrentRecord.LastRun = DateTime.Now;
                        AeqYBz.Engine.CurrentRecord.Aeq6vV4q = aeCore.AeStaticRef.AeHelper.RunMessage;
                        AeqYBz.Engine.CurrentRecord.Status = Ae9qg8kG;
                        await AeqYBz.Close().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1296]))
                    {
                        await AeVYj().ConfigureAwait(true);
                        await AeJKX(scope.LinkedSource).ConfigureAwait(true);
                        await AeqYBz.Engine.PrepareViewAsync(scope.LinkedSource).ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1297]))
                    {
                        await Ae3qg(scope.LinkedSource).ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1298]))
                    {
                        await AeXq9x().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1299]))
                    {
                        await AeQ9qq().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1300]))
                    {
                        await AejZV(scope.LinkedSource).ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1301]))
                    {
                        await Ae0qYY().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1302]))
                    {
                        await AeQJy().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1303]))
                    {
                        await Ae1jb8v(true, scope.LinkedSource).ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1304]))
                    {
                        await Ae1jb8v(false, scope.LinkedSource).ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1305]))
                    {
                        await AeJX2z().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1306]))
                    {
                        await AeqYW().ConfigureAwait(true);
                    }
                    else if (command.Equals(aeCore.AeStrings[1307]))
                    {
                        string folder = await AeqYBz.aeBrowseFolder(scope.LinkedSource).ConfigureAwait(true);
                        if (!string.IsNullOrEmpty(folder))
                        {
                            Aevvq = folder;
                        }
                    }
                    else if (command.Equals(aeCore.AeStrings[1308]))
                    {
                        string topic = aeCore.AeStrings[1309];
                        aeCore.AeOpenBrowser(string.Concat("https://help.vendor.example/function/", topic, aeCore.AeHelpTracking));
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
            if (!aeCore.AirEnabled)
            {
                await aeCore.AeSyncContext;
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
                    using (new OperationScope(AeqYBz.CancellationSource))
                    {
                        if (AeQxW[0].EndsWith(aeCore.AeStrings[131])) AeQY3g = false; else AeQY3g = true;
                        string[] parts = AeQxW[0].Split(new[] { aeCore.AeContinuation }, StringSplitOptions.None);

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
                                    if (baseName is not null && baseName.Contains(aeCore.AeStrings[427])) baseName = baseName.Substring(0, baseName.IndexOf(aeCore.AeStrings[427]));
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
            if (!aeCore.AirEnabled)
            {
                await aeCore.AeSyncContext;
            }

            IsBusy = false;
            StateHasChanged();
        }
    }
}
