using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Web;


using Microsoft.Maui.Controls;

namespace PririTia
{
    public partial class QuickFunctions
    {
        private async Task LoadCurrentQueryAsync(bool load)
        {
            if (!load)
                return;
            IsBusy = true;
            try
            {
                Exception exc = null;
                try
                {
                    this.QueryName = AppState.Store.CurrentQuery.Name;
                    this.CurrentTable = new();
                    AppState.Store.LoadTable(AppState.Store.Tables["ᴁ Current Table"], this.CurrentTable);
                    aeQueryRecord qr = AppState.Store.CurrentQuery;
                    FilePath = qr.FilePath;
                    this.Pivot = aeCore.ToText(qr.Pivot);
                    this.Arrange = aeCore.ToText(qr.Arrange);
                    this.Filter = aeCore.ToText(qr.Filter);
                    this.Sort = aeCore.ToText(qr.Sort);
                    this.top = aeCore.ToText(qr.Top);
                    this.WriteToTextFile = aeCore.ToText(qr.WriteToTextFile);
                    this.Status = qr.Status;
                    await this.LoadFieldsAsync(AppState.Settings);
                    await AppState.Store.RefreshAsync(AppState.Settings);
                    IsLoaded = true;
                    qr = null;
                }
                catch (Exception ex)
                {
                    exc = ex;
                    if (Message != null)
                        Message = "!Exception " + exc?.Message;
                }
            }
            finally
            {
                if (!aeCore.IsOnUiThread)
                    await aeCore.UiContext;
                IsBusy = false;
                this.StateHasChanged();
            }
        }
    }
}
