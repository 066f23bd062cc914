/*
 * After the component's first render, loads the engine's current query record into the component.
 * It sets the table, file path, pivot, arrange, filter, sort, top, output-file lines and status,
 * then awaits page loading and view preparation. A busy flag brackets the work. Exceptions become
 * a status message, and the finally block clears the flag and requests a re-render.
 */
namespace PririTia
{
    public partial class QuickFunctions
    {
        private string QueryName;
        private bool IsLoaded;
        /// <summary>
        /// Setting CurrentTable also assigns OutputTable, so both refer to the same table.
        /// </summary>
        private aeTable CurrentTable { get => currentTable; set => currentTable = OutputTable = value; }

        /// <summary>
        /// Only the first render triggers a load. Later renders return at once.
        /// </summary>
        protected override Task OnAfterRenderAsync(bool firstRender) => LoadCurrentQueryAsync(firstRender);

        private async Task LoadCurrentQueryAsync(bool load)
        {
            if (!load)
                return;
            IsBusy = true;
            try
            {
                try
                {
                    this.QueryName = window.Engine.CurrentRecord.Name;
                    this.CurrentTable = new();
                    window.Engine.CopyTable(window.Engine.Tables[aeCore.AeCurrentTable], this.CurrentTable);
                    aeQueryRecord qr = window.Engine.CurrentRecord;
                    queryFilePath = qr.FilePath;
                    this.pivot = aeCore.AeSplitLines(qr.Pivot);
                    this.arrange = aeCore.AeSplitLines(qr.Arrange);
                    this.filter = aeCore.AeSplitLines(qr.Filter);
                    this.sort = aeCore.AeSplitLines(qr.Sort);
                    this.top = aeCore.AeSplitLines(qr.Top);
                    this.writeToTextFile = aeCore.AeSplitLines(qr.WriteToTextFile);
                    this.status = qr.Status;
                    // The page is loaded before the engine prepares its view. IsLoaded becomes
                    // true only if both finish without throwing.
                    await this.LoadPageAsync(window.CancellationSource);
                    await window.Engine.PrepareViewAsync(window.CancellationSource);
                    IsLoaded = true;
                }
                catch (Exception ex)
                {
                    // The message is written only when StatusMessage is already non-null, prefixed
                    // with "!Exception ".
                    if (StatusMessage != null)
                        StatusMessage = "!Exception " + ex?.Message;
                }
            }
            finally
            {
                if (!aeCore.AirEnabled)
                    await aeCore.AeSyncContext;
                IsBusy = false;
                // This runs even after a failure, so the cleared busy flag is shown.
                this.StateHasChanged();
            }
        }
    }
}
