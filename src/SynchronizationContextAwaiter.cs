namespace PririTia
{
    /// <summary>
    /// Awaiter that resumes a continuation on the given synchronization context.
    /// </summary>
    public struct SynchronizationContextAwaiter : System.Runtime.CompilerServices.INotifyCompletion
    {
        private readonly System.Threading.SynchronizationContext context;
        public SynchronizationContextAwaiter(System.Threading.SynchronizationContext context)
        {
            this.context = context;
        }
        public bool IsCompleted
        {
            get { return context == null || context == System.Threading.SynchronizationContext.Current; }
        }
        public void OnCompleted(System.Action continuation) => context.Post(postCallback, continuation);
        public SynchronizationContextAwaiter GetAwaiter() => this;
        public void GetResult()
        {
        }
        private static readonly System.Threading.SendOrPostCallback postCallback = new System.Threading.SendOrPostCallback(state => ((System.Action)state).Invoke());
    }

    /// <summary>
    /// Lets code await a synchronization context: it goes on there (at once when there is none).
    /// </summary>
    public static class AsyncHelpers
    {
        public static SynchronizationContextAwaiter GetAwaiter(this System.Threading.SynchronizationContext context) => new SynchronizationContextAwaiter(context);
    }
}
