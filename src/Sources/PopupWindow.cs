namespace PririTia
{
	/// <summary>
	/// A window the engine opens on a page's address: it holds the engine, the items handed to the page,
	/// the page's answers and cancellation, and releases the engine's waiter when it closes.
	/// </summary>
	public class PopupWindow : Microsoft.Maui.Controls.Page
	{
		public PopupWindow(Aeqkwz engine, string url, List<string> items, CancellationTokenSource cts)
		{
			Ae7gWG = engine;
			StartPath = url;
			Ae5qXj1g = items;
			AeJzkX = cts;
		}

		internal Aeqkwz Ae7gWG;
		internal Aeqkwz Workbook => Ae7gWG;
		internal Aeqkwz Store => Ae7gWG;
		internal List<string> Ae5qXj1g;
		internal List<string> MSC => Ae5qXj1g;
		internal List<string> connectionsParameters => Ae5qXj1g;
		internal CancellationTokenSource AeJzkX;
		internal CancellationTokenSource Settings => AeJzkX;
		internal CancellationTokenSource Connection => AeJzkX;
		internal List<string> Aeb2jj;
		internal SemaphoreSlim AeW6k4x = new SemaphoreSlim(0, 1);
		private int closed;

		// Closes the window: the engine's waiter goes on with the answers.
		internal Task AeBZg()
		{
			if (Interlocked.Exchange(ref closed, 1) == 0) AeW6k4x.Release();
			return Task.CompletedTask;
		}

		internal List<string> _aeLicenses => Ae5qXj1g;
		internal CancellationTokenSource _aeCancel => AeJzkX;
		internal List<string> _aeResultLicenses { get => Aeb2jj; set => Aeb2jj = value; }
		internal Task aeClose() => AeBZg();
		internal List<string> popup_cs => Ae5qXj1g;
		internal CancellationTokenSource cts_popup => AeJzkX;
		internal List<string> prompt_after { get => Aeb2jj; set => Aeb2jj = value; }
		internal Task results_showUp() => AeBZg();
		internal Task<string> aeBrowseFolder(CancellationTokenSource cts) => Ae7gWG.Ae0Q8q(cts);
		internal Task<string> Ae1yXB(CancellationTokenSource cts) => Ae7gWG.Ae0Q8q(cts);
	}

	/// <summary>
	/// A page of the main window opened at an address, with the items handed to it.
	/// </summary>
	public class AeHtmlWindow
	{
		public AeHtmlWindow(aeCore core, string url, List<string> items, CancellationTokenSource cts)
		{
			Ae5qXj1g = items;
			AeJzkX = cts;
		}

		internal List<string> Ae5qXj1g;
		internal CancellationTokenSource AeJzkX;
	}
}
