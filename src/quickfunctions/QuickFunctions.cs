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
        private PopupWindow AppState => AeqYBz;
        private string QueryName;
        private bool IsLoaded;
        private aeTable CurrentTable { get => Aegg0z; set => Aegg0z = OutputTable = value; }
        private string FilePath { get => AeQx0gZ; set => AeQx0gZ = value; }
        private List<string> Pivot { get => Ae6qg3gx; set => Ae6qg3gx = value; }
        private List<string> Arrange { get => AeqBXV; set => AeqBXV = value; }
        private List<string> Filter { get => AeqwJz; set => AeqwJz = value; }
        private List<string> Sort { get => AeJqB4j; set => AeJqB4j = value; }
        private List<string> WriteToTextFile { get => Aewx2b; set => Aewx2b = value; }
        private string Status { get => Ae9qg8kG; set => Ae9qg8kG = value; }
        private string Message { get => AeY3vW; set => AeY3vW = value; }
        private Task LoadFieldsAsync(System.Threading.CancellationTokenSource cts) => LoadPageAsync(cts);

        protected override Task OnAfterRenderAsync(bool firstRender) => LoadCurrentQueryAsync(firstRender);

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
                    this.QueryName = AppState.Engine.CurrentRecord.Name;
                    this.CurrentTable = new();
                    AppState.Engine.CopyTable(AppState.Engine.Tables["ᴁ Current Table"], this.CurrentTable);
                    aeQueryRecord qr = AppState.Engine.CurrentRecord;
                    FilePath = qr.FilePath;
                    this.Pivot = aeCore.AeSplitLines(qr.Pivot);
                    this.Arrange = aeCore.AeSplitLines(qr.Arrange);
                    this.Filter = aeCore.AeSplitLines(qr.Filter);
                    this.Sort = aeCore.AeSplitLines(qr.Sort);
                    this.top = aeCore.AeSplitLines(qr.Top);
                    this.WriteToTextFile = aeCore.AeSplitLines(qr.WriteToTextFile);
                    this.Status = qr.Status;
                    await this.LoadFieldsAsync(AppState.CancellationSource);
                    await AppState.Engine.PrepareViewAsync(AppState.CancellationSource);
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
                if (!aeCore.AirEnabled)
                    await aeCore.AeSyncContext;
                IsBusy = false;
                this.StateHasChanged();
            }
        }
    }
}
