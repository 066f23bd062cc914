// Stand-in for .NET MAUI's and the MAUI Community Toolkit's file and folder pickers: a plain dialog in the page (PickerDialog) asks for a path.
namespace Microsoft.Maui.Devices
{
	public readonly record struct DevicePlatform(string Name)
	{
		public static DevicePlatform WinUI { get; } = new("WinUI");
		public static DevicePlatform MacCatalyst { get; } = new("MacCatalyst");
	}
}

namespace Microsoft.Maui.Storage
{
	using Microsoft.Maui.Devices;

	public class FilePickerFileType
	{
		public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes) { FileTypes = fileTypes; }
		internal IDictionary<DevicePlatform, IEnumerable<string>> FileTypes { get; }
	}

	public class PickOptions
	{
		public string PickerTitle { get; set; }
		public FilePickerFileType FileTypes { get; set; }
	}

	public class FileResult
	{
		public FileResult(string fullPath) { FullPath = fullPath; }
		public string FullPath { get; }
	}

	public class FilePicker
	{
		public static FilePicker Default { get; } = new FilePicker();

		public async Task<FileResult> PickAsync(PickOptions options = null)
		{
			var extensions = options?.FileTypes?.FileTypes.TryGetValue(DevicePlatform.WinUI, out var e) == true ? e : null;
			string path = await PickerDialog.AskAsync(options?.PickerTitle ?? "Choose a file", false, extensions, CancellationToken.None);
			return path == null ? null : new FileResult(path);
		}
	}
}

namespace CommunityToolkit.Maui.Storage
{
	public class Folder
	{
		public string Path { get; init; }
	}

	public class FolderPickerResult
	{
		public Folder Folder { get; init; }
		public bool IsSuccessful => Folder != null;
	}

	public class FolderPicker
	{
		public static FolderPicker Default { get; } = new FolderPicker();

		public async Task<FolderPickerResult> PickAsync(CancellationToken cancellationToken)
		{
			string path = await Microsoft.Maui.Storage.PickerDialog.AskAsync("Choose a folder", true, null, cancellationToken);
			return new FolderPickerResult { Folder = path == null ? null : new Folder { Path = path } };
		}
	}
}
