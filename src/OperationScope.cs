namespace PririTia
{

    internal class OperationScope : IDisposable
    {
        private CancellationTokenSource _parentSource;
        internal CancellationTokenSource LinkedSource;

        internal OperationScope(CancellationTokenSource cts)
        {
            _parentSource = cts;

            LinkedSource = CancellationTokenSource.CreateLinkedTokenSource(_parentSource.Token);

            aeCore.AeStaticRef.AeCancelToken = LinkedSource;

            if (_parentSource == aeCore.AeStaticRef.AeLinkedCanceller)
            {
                aeCore.AeStaticRef.IsBusy = true;
                aeCore.AeStaticRef.AeSetQueryState(true);

                StartRefreshLoop(LinkedSource.Token);
            }

            if (_parentSource.IsCancellationRequested) LinkedSource.Cancel();
        }

        internal CancellationTokenSource AeJzkX => LinkedSource;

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
                if (_parentSource == aeCore.AeStaticRef.AeLinkedCanceller)
                {
                    aeCore.AeStaticRef.IsBusy = false;

                    if (aeCore.AeStaticRef.AeLinkedCanceller.IsCancellationRequested)
                    {
                        aeCore.AeStaticRef.AeLinkedCanceller.Dispose();
                        aeCore.AeStaticRef.AeLinkedCanceller = CancellationTokenSource.CreateLinkedTokenSource(aeCore.AeExtensionCanceller.Token);
                    }

                    aeCore.AeStaticRef.AeCancelToken = null;

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        aeCore.AeStaticRef.AeSetQueryState(false);
                    });
                }
                else
                {
                    aeCore.AeStaticRef.AeCancelToken = _parentSource;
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
                            await aeCore.AeStaticRef.AeRefreshQueryPage();
                        }

                        if(!token.IsCancellationRequested) await Task.Delay(TimeSpan.FromSeconds(1), token);
                    }
                }
                catch { }

                if (!aeCore.AeStaticRef.AeLinkedCanceller.IsCancellationRequested)
                {
                    await aeCore.AeStaticRef.AeRefreshQueryPage();

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        if (!aeCore.AeStaticRef.IsBusy) aeCore.AeStaticRef.AeSetQueryState(false); // a main operation started since keeps its busy state
                    });
                }

                await Task.Delay(45);
            });
        }
    }
}
