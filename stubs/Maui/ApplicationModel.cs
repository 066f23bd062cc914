// Stand-in for .NET MAUI's MainThread and Clipboard: the main thread is the host's UI context; the clipboard keeps the text in memory.
namespace Microsoft.Maui.ApplicationModel
{
	public static class MainThread
	{
		public static void BeginInvokeOnMainThread(Action action)
		{
			var context = Controls.Application.Current?.Context;
			if (context == null) action(); else context.Post(_ => action(), null);
		}
	}
}

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
	public class Clipboard
	{
		public static Clipboard Default { get; } = new Clipboard();
		public string Text { get; private set; }
		public Task SetTextAsync(string text) { Text = text; return Task.CompletedTask; }
	}
}
