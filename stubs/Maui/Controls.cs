// Stand-in for .NET MAUI's Application, Window and Page: a window is a page of the one browser page, shown by navigating to its address.
using Microsoft.AspNetCore.Components;

namespace Microsoft.Maui.Controls
{
	public class Page
	{
		// The address the window's Blazor view starts at (BlazorWebView.StartPath in MAUI).
		public string StartPath { get; set; }
	}

	public class Window
	{
		public Window(Page page) { Page = page; }
		public Page Page { get; set; }
		public double MinimumWidth { get; set; }
		public double MaximumWidth { get; set; }
		public double MinimumHeight { get; set; }
		public double MaximumHeight { get; set; }
		public event EventHandler Destroying;
		internal void OnDestroying() => Destroying?.Invoke(this, EventArgs.Empty);
	}

	public class Application
	{
		public static Application Current { get; set; }

		// Set by the host: the live page's navigation (a reloaded page's forgets the windows of the page before), its UI context, and what quitting does.
		public NavigationManager Navigator { get => navigator; set { navigator = value; lock (open) open.Clear(); } }
		private NavigationManager navigator;
		public SynchronizationContext Context { get; set; }
		public Action Quitting { get; set; }

		private readonly List<(Window Window, string Back)> open = new();

		public void OpenWindow(Window window)
		{
			string back = Navigator == null ? "/" : "/" + Navigator.ToBaseRelativePath(Navigator.Uri);
			lock (open) open.Add((window, back));
			Navigator?.NavigateTo(window.Page?.StartPath ?? "/");
		}

		public void CloseWindow(Window window)
		{
			string back;
			bool top;
			lock (open)
			{
				int i = open.FindIndex(o => o.Window == window);
				if (i < 0) return;
				back = open[i].Back;
				top = i == open.Count - 1;
				if (!top) open[i + 1] = (open[i + 1].Window, back);
				open.RemoveAt(i);
			}
			window.OnDestroying();
			if (top) Navigator?.NavigateTo(back);
		}

		public void Quit() => Quitting?.Invoke();
	}
}
