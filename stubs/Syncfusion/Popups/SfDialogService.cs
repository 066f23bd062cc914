// Stand-in for Syncfusion's SfDialogService: queues alert/confirm dialogs for SfDialogProvider, written from its callers in src/
namespace Syncfusion.Blazor.Popups;

public class SfDialogService
{
    internal record Pending(string Title, string Content, bool Confirm, TaskCompletionSource<bool> Result);

    internal readonly List<Pending> Queue = new();
    internal event Action Changed;

    public Task AlertAsync(string content) => Show(null, content, false);

    public Task<bool> ConfirmAsync(string content, string title) => Show(title, content, true);

    private Task<bool> Show(string title, string content, bool confirm)
    {
        var p = new Pending(title, content, confirm, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously));
        lock (Queue) Queue.Add(p);
        Changed?.Invoke();
        return p.Result.Task;
    }

    internal void Close(Pending p, bool ok)
    {
        lock (Queue) Queue.Remove(p);
        p.Result.TrySetResult(ok);
        Changed?.Invoke();
    }
}
