using PririTia;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Popups;

namespace PririTia
{
    internal class AeQX2xW(CancellationTokenSource cts) : OperationScope(cts);

    internal class OperationScope : IDisposable
    {
        private CancellationTokenSource _parentSource;
        internal CancellationTokenSource LinkedSource;

        internal OperationScope(CancellationTokenSource cts)
        {
            _parentSource = cts;

            LinkedSource = CancellationTokenSource.CreateLinkedTokenSource(_parentSource.Token);

            aeCore.Current.CurrentSource = LinkedSource;

            if (_parentSource == aeCore.Current.MainSource)
            {
                aeCore.Current.IsBusy = true;
                aeCore.Current.SetBusy(true);

                StartRefreshLoop(LinkedSource.Token);
            }

            if (_parentSource.IsCancellationRequested) LinkedSource.Cancel();
        }

        internal CancellationTokenSource AeJzkX => LinkedSource;
        internal CancellationTokenSource _aeCancel => LinkedSource;
        internal CancellationTokenSource cts => LinkedSource;
        internal CancellationTokenSource Connection => LinkedSource;

        public void Dispose()
        {
            try
            {
                if (!LinkedSource.IsCancellationRequested)
                {
                    LinkedSource.Cancel();
                }

                LinkedSource.Dispose();
            }
            catch{}

            try
            {
                if (_parentSource == aeCore.Current.MainSource)
                {
                    aeCore.Current.IsBusy = false;

                    if (aeCore.Current.MainSource.IsCancellationRequested)
                    {
                        aeCore.Current.MainSource.Dispose();
                        aeCore.Current.MainSource = CancellationTokenSource.CreateLinkedTokenSource(aeCore.AppLifetimeSource.Token);
                    }

                    aeCore.Current.CurrentSource = null;

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        aeCore.Current.SetBusy(false);
                    });
                }
                else
                {
                    aeCore.Current.CurrentSource = _parentSource;
                }
            }
            catch { }
        }

        private void StartRefreshLoop(CancellationToken token)
        {
            Task.Run(async () =>
            {
                try
                {
                    while (!token.IsCancellationRequested)
                    {
                        if (aeCore.PendingQueue.Count == 0)
                        {
                            await aeCore.Current.RefreshAsync();
                        }

                        if(!token.IsCancellationRequested) await Task.Delay(TimeSpan.FromSeconds(1), token);
                    }
                }
                catch { }

                if (!aeCore.Current.MainSource.IsCancellationRequested)
                {
                    await aeCore.Current.RefreshAsync();

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        if (!aeCore.Current.IsBusy) aeCore.Current.SetBusy(false); // a main operation started since keeps its busy state
                    });
                }

                await Task.Delay(45);
            });
        }
    }
}
