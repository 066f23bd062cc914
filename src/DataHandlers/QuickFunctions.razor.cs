using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.DropDowns;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms;
using Syncfusion.Blazor.Buttons;
using static System.Environment;
using System.Xml.XPath;
using static System.Net.Mime.MediaTypeNames;

namespace PririTia;

public partial class QuickFunctions: ComponentBase
{
    private Task OnPivotColumnSelected(SelectEventArgs<string> args) => DropDownList_ValueChange(args);
    private async Task DropDownList_ValueChange(SelectEventArgs<string> args)
    {
        if (IsBusy || args == null)
            return;

        AeY3vW = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);

        try
        {
            try
            {
                AeKx = args?.ItemData;
                using var scope = new OperationScope(AeqYBz.CancellationSource);
                await AeqGK(scope.LinkedSource);
                await Ae1x5qJ();
                await AeJKX(scope.LinkedSource);
                await AeqYBz.Engine.PrepareViewAsync(scope.LinkedSource);
            }
            catch (Exception ex)
            {
                if (AeY3vW != null)
                    AeY3vW = "!Exception " + ex?.Message;
            }
        }
        finally
        {
            if (aeCore.AirEnabled is false)
            {
                await aeCore.AeSyncContext;
            }

            IsBusy = false;
            StateHasChanged();
        }
    }
    private Task OnPivotValueColumnSelected(SelectEventArgs<string> args) => InvestigationDropDownList_ValueChange(args);
    private async Task InvestigationDropDownList_ValueChange(SelectEventArgs<string> args)
    {
        if (IsBusy || args == null)
            return;

        AeY3vW = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);

        try
        {
            try
            {
                Ae9qzv = args?.ItemData;
                using var scope = new OperationScope(AeqYBz.CancellationSource);
                var investigations = Aegg0z.ColumnNames;
                var ids = Aegg0z.ColumnTypes;
                for (var i = 0; i < ids.Count; i++)
                {
                    var investigationLabel = $"{aeCore.IndexToLetters(i)} ({investigations[i]})";
                    if (Ae3qXK == investigations[i] || Ae3qXK == investigationLabel)
                    {
                        AeQk6j(i);
                        break;
                    }
                }

                await Ae1x5qJ();
                await AeJKX(scope.LinkedSource);
                await AeqYBz.Engine.PrepareViewAsync(scope.LinkedSource);
            }
            catch (Exception ex)
            {
                if (AeY3vW != null)
                    AeY3vW = "!Exception " + ex?.Message;
            }
        }
        finally
        {
            if (aeCore.AirEnabled is false)
            {
                await aeCore.AeSyncContext;
            }

            IsBusy = false;
            StateHasChanged();
        }
    }
    private Task OnPivotByNameChanged(ChangeEventArgs args) => InterventionRadioButton_ValueChange(args);
    private async Task InterventionRadioButton_ValueChange(ChangeEventArgs args)
    {
        if (IsBusy || args == null)
            return;

        AeY3vW = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);

        try
        {
            try
            {
                AeQBg = (bool)args.Value;
                using var scope = new OperationScope(AeqYBz.CancellationSource);
                List<string> mergeInvestigations = new();
                List<string> possibleInvestigations = new();

                List<string> usersInvestigationList = new();
                var investigation = Ae3qXK;
                var administration = AeBg;

                var investigations = Aegg0z.ColumnNames;

                if (AeJ7zy)
                {
                    possibleInvestigations.Add(Aeq9qw1j);
                    for (var i = 0; i < investigations.Count; i++)
                    {
                        possibleInvestigations.Add($"{investigations[i]}");
                        if (administration.StartsWith( aeCore.IndexToLetters(i) + " "))
                            administration = $"{investigations[i]}";
                        mergeInvestigations.Add($"{investigations[i]}");
                        if (investigation != null && investigation.StartsWith( aeCore.IndexToLetters(i) + " "))
                            investigation = $"{investigations[i]}";
                    }

                    var list = await AeXQ();
                    foreach (var user in list)
                    {
                        for (var i = 0; i < investigations.Count; i++)
                        {
                            if (user.StartsWith(aeCore.IndexToLetters(i) + " "))
                            {
                                usersInvestigationList.Add($"{investigations[i]}");
                                break;
                            }
                        }
                    }
                }
                else
                {
                    possibleInvestigations.Add(Aeq9qw1j);
                    for (var i = 0; i < investigations.Count; i++)
                    {
                        string item = $"{aeCore.IndexToLetters(i)} ({investigations[i]})";
                        possibleInvestigations.Add(item);
                        if (administration == investigations[i])
                            administration = item;
                        mergeInvestigations.Add(item);
                        if (investigation != null && investigation == investigations[i])
                            investigation = item;
                    }
                    var list = await AeXQ();
                    foreach (var user in list)
                    {
                        for (var i = 0; i < investigations.Count; i++)
                        {
                            if (user == investigations[i])
                            {
                                string item = $"{aeCore.IndexToLetters(i)} ({investigations[i]})";
                                usersInvestigationList.Add(item);
                                break;
                            }
                        }
                    }
                }

                Aejx8b.Clear();
                foreach (var possibleinvestigation in possibleInvestigations)
                { 
                    Aejx8b.Add(possibleinvestigation); 
                }

                AeBg = administration;

                Ae9x8b3v.Clear();
                foreach (var mergeInvestigation in mergeInvestigations)
                {
                    Ae9x8b3v.Add(mergeInvestigation);
                }

                Ae3qXK = investigation;
                Ae8jQ0w.Clear();
                foreach(var usersInvestigation in usersInvestigationList)
                {
                    Ae8jQ0w.Add(usersInvestigation);
                }
            }
            catch (Exception ex)
            {
                if (AeY3vW != null)
                    AeY3vW = "!Exception " + ex?.Message;
            }
        }
        finally
        {
            if (aeCore.AirEnabled is false)
            {
                await aeCore.AeSyncContext;
            }

            IsBusy = false;
            StateHasChanged();
        }
    }


    private async Task DestinationRadioButton_ValueChange(ChangeEventArgs args)
    {
        if (IsBusy || args == null)
            return;

        AeY3vW = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);

        try
        {
            try
            {
                AeQBg = (bool)args.Value;
                using var scope = new OperationScope(AeqYBz.CancellationSource);
                List<string> mergeInvestigations = new();
                List<string> possibleInvestigations = new();

                List<string> usersInvestigationList = new();
                var investigation = Ae3qXK;
                var destination = AeBg;

                var investigations = Aegg0z.ColumnNames;

                if (AeJ7zy)
                {
                    possibleInvestigations.Add(Aeq9qw1j);
                    for (var i = 0; i < investigations.Count; i++)
                    {
                        possibleInvestigations.Add($"{investigations[i]}");
                        if (destination.StartsWith(aeCore.IndexToLetters(i) + " "))
                            destination = $"{investigations[i]}";
                        mergeInvestigations.Add($"{investigations[i]}");
                        if (investigation != null && investigation.StartsWith(aeCore.IndexToLetters(i) + " "))
                            investigation = $"{investigations[i]}";
                    }

                    var list = await AeXQ();
                    foreach (var user in list)
                    {
                        for (var i = 0; i < investigations.Count; i++)
                        {
                            if (user.StartsWith(aeCore.IndexToLetters(i) + " "))
                            {
                                usersInvestigationList.Add($"{investigations[i]}");
                                break;
                            }
                        }
                    }
                }
                else
                {
                    possibleInvestigations.Add(Aeq9qw1j);
                    for (var i = 0; i < investigations.Count; i++)
                    {
                        string item = $"{aeCore.IndexToLetters(i)} ({investigations[i]})";
                        possibleInvestigations.Add(item);
                        if (destination == investigations[i])
                            destination = item;
                        mergeInvestigations.Add(item);
                        if (investigation != null && investigation == investigations[i])
                            investigation = item;
                    }
                    var list = await AeXQ();
                    foreach (var user in list)
                    {
                        for (var i = 0; i < investigations.Count; i++)
                        {
                            if (user == investigations[i])
                            {
                                string item = $"{aeCore.IndexToLetters(i)} ({investigations[i]})";
                                usersInvestigationList.Add(item);
                                break;
                            }
                        }
                    }
                }

                Aejx8b.Clear();
                foreach (var possibleinvestigation in possibleInvestigations)
                {
                    Aejx8b.Add(possibleinvestigation);
                }

                AeBg = destination;

                Ae9x8b3v.Clear();
                foreach (var mergeInvestigation in mergeInvestigations)
                {
                    Ae9x8b3v.Add(mergeInvestigation);
                }

                Ae3qXK = investigation;
                Ae8jQ0w.Clear();
                foreach (var usersInvestigation in usersInvestigationList)
                {
                    Ae8jQ0w.Add(usersInvestigation);
                }
            }
            catch (Exception ex)
            {
                if (AeY3vW != null)
                    AeY3vW = "!Exception " + ex?.Message;
            }
        }
        finally
        {
            if (aeCore.AirEnabled is false)
            {
                await aeCore.AeSyncContext;
            }

            IsBusy = false;
            StateHasChanged();
        }
    }

    Task<List<string>> AeXQ() => GetFunctionNameListAsync();
    async Task<List<string>> Ae9qWW()
    {
        if (aeCore.AirEnabled is  false)
        {
            await aeCore.AeSyncContext;
        }

        var result = Ae4vXx.ToList();
        if (Ae3k3kk != null)
        {
            var usersInvestigations = Ae3k3kk.GetDataList();
            if (usersInvestigations == null)
                result = new();
            else
                result = usersInvestigations.ToList();
        }

        return result;
    }
}
