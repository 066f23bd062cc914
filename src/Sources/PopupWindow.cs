namespace PririTia
{
	/// <summary>
	/// A window the engine opens on a page's address: it holds the engine, the items handed to the page,
	/// the page's answers and cancellation, and releases the engine's waiter when it closes.
	/// </summary>
	public class PopupWindow : Microsoft.Maui.Controls.Page
	{
		public PopupWindow(aeQuery engine, string url, List<string> items, CancellationTokenSource cts)
		{
			Engine = engine;
			StartPath = url;
			Items = items;
			CancellationSource = cts;
		}

		internal aeQuery Engine;
		internal List<string> Items;
		internal CancellationTokenSource CancellationSource;
		internal List<string> Answers;
		internal SemaphoreSlim ClosedSignal = new SemaphoreSlim(0, 1);
		private int closed;

		// Closes the window: the engine's waiter goes on with the answers.
		internal Task Close()
		{
			if (Interlocked.Exchange(ref closed, 1) == 0) ClosedSignal.Release();
			return Task.CompletedTask;
		}

		internal Task<string> aeBrowseFolder(CancellationTokenSource cts) => Engine.PickFolderAsync(cts);
	}

	/// <summary>
	/// A page of the main window opened at an address, with the items handed to it.
	/// </summary>
	public class AeHtmlWindow
	{
		public AeHtmlWindow(aeCore core, string url, List<string> items, CancellationTokenSource cts)
		{
			Items = items;
			AeJzkX = cts;
		}

		internal List<string> Items;
		internal CancellationTokenSource AeJzkX;
	}
}
