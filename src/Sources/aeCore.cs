/*
 * Holds the shared state and helpers of the app core. Constructing an instance makes it the static
 * singleton, fills AeStrings by decrypting the metadata file line by line, adds User-Agent entries
 * to the shared HttpClient and then runs Initialize. Initialize picks the user, templates and temp
 * folders, reads license values from the extension config file, derives a machine id and loads
 * connectors into AeMenuItems. License state moves from the config file or from an
 * AeActivateLicense reply through AeConfigUpdate into static fields, and AeIsLicensed checks those
 * fields against the decrypted license. Many members index AeStrings by position, so they depend
 * on the metadata having been read first; file helpers swallow exceptions and report false, null
 * or empty results.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Syncfusion.Licensing;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace PririTia
{
	/// <summary>
	/// The set of common core functions.
	/// </summary>
	public class aeCore : INotifyPropertyChanged
	{
		/// <summary>
		/// True only when the current synchronization context is the one captured by the
		/// constructor; with nothing captured and no current context it is false. AeOpenHtmlWindow
		/// and AeActivateLicense await AeSyncContext whenever this is false before they create a
		/// window or post status.
		/// </summary>
		public static bool AirEnabled => SynchronizationContext.Current != null && SynchronizationContext.Current == AeSyncContext;

		// Name and version of this extension.
		internal static string AeExtensionName = "LansaRel";
		internal static string AeExtensionNameFriendly = "PririTia Exporter GSC";
		internal static string AeExtensionNameEncr = "_7qp71ttepwn7e";
		/// <summary>
		/// Each entry is both a connector name for AeLoadConnectors and the source of an entity
		/// seeded by the constructor; e.g. "aeConnectorWebmasterTools" gives the friendly name
		/// "WebmasterTools" once AeConnectorPrefix is removed.
		/// </summary>
		internal static List<string> AeExtensionList { get; set; } = new List<string> { "aeConnectorWebmasterTools" };

		public static ConcurrentDictionary<string, PopupWindow> AeWindowQueue = new ConcurrentDictionary<string, PopupWindow>();
		public static ConcurrentDictionary<string, Microsoft.Maui.Controls.Window> AeMauiWindowQueue = new ConcurrentDictionary<string, Microsoft.Maui.Controls.Window>();
		/// <summary>
		/// AeOpenHtmlWindow clears this dictionary before adding, so it holds at most the last
		/// opened url and its window.
		/// </summary>
		public static ConcurrentDictionary<string, AeHtmlWindow> AeHtmlWindowQueue = new ConcurrentDictionary<string, AeHtmlWindow>();
		/// <summary>
		/// Four-part assembly version text. AeIsLicensed requires the license's second field to
		/// equal it, so a build with a different assembly version fails that check until a new
		/// license is fetched; it is also sent to the license server and placed in the User-Agent.
		/// </summary>
		internal static string AeCoreVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
		/// <summary>
		/// AeExtensionName plus ".config"; Initialize looks for it first beside the executable and
		/// otherwise in the user folder, and AeConfigUpdate rewrites it there.
		/// </summary>
		internal static string AeExtensionConfigFile = AeExtensionName + ".config"; // stores some key configuration items

		// Resource strings, decrypted from the metadata file.
		internal static List<string> g => AeStrings;
		internal static List<string> aeString => AeStrings;
		/// <summary>
		/// Filled only by the constructor, one entry per metadata line, and read by fixed index
		/// throughout the class. A line that fails to decrypt still adds an empty string, so later
		/// indexes stay aligned; an index beyond the list throws ArgumentOutOfRangeException.
		/// </summary>
		internal static List<string> AeStrings = new List<string>();

		// Used to read and cache Core Functions.
		internal static string AeCoreFunctionsResFile { get; set; } = null;

		internal static string AeResMetafile { get; set; } = null;

		// Entities that can be updated or licensed.
		internal static List<AeUpdatableEntity> AeUpdatableEntities = new List<AeUpdatableEntity>();

		// License info.
		internal static string AeQ6yB6x => AeLicenseeTerms;
		internal static string Ae4q3yvg => AeLicenseeEmail;
		internal static string Ae3qbjJ => AeLicenseExpiry;
		internal static string Ae7qxx7y => AeLicenseTrialKey;
		internal static string XXaeLicenseKey => AeLicenseTrialKey;
		/// <summary>
		/// Initialize loads these from the Terms, Email, TrialKey, License and Expiry keys of the
		/// config file; AeActivateLicense replaces the last three after a good reply, and
		/// AeIsLicensed reads them. null means the key was absent or had a blank value.
		/// </summary>
		internal static string AeLicenseeTerms = null, AeLicenseeEmail = null, AeLicenseTrialKey = null, AeLicenseKey = null, AeLicenseExpiry = null;

		// Used to permit a cancel operation while connecting.
		internal static CancellationTokenSource AeExtensionCanceller = new CancellationTokenSource();

		internal static string AeLastQuery { get; set; } = null;

		/// <summary>
		/// Decoder shared by AeJsonValue and AeJsonList.
		/// </summary>
		internal static AeJsonDecoder AeJson = new AeJsonDecoder();

		/// <summary>
		/// When true, the AeHttpRequest overload taking a debug file and AeHttpRequestResult write
		/// each request and response to a file in AeTempFolder.
		/// </summary>
		internal static bool AeDebugMode = false;

		/// <summary>
		/// Separator placed between an error prefix and its message, as in AeErrorPrefix +
		/// AeContinuation + message in the HTTP helpers.
		/// </summary>
		internal static string AeContinuation = " " + '♦' + " ";

		internal static string AeHelpTracking = "?utm_medium=" + AeExtensionName + "&utm_source=help&utm_campaign=topic";

		/// <summary>
		/// Handler chain behind AeHttpClient. AutomaticDecompression GZip means gzip bodies arrive
		/// already decompressed, and up to 100 connections per server may be open at once. Each
		/// request sets its own timeout through SetTimeout.
		/// </summary>
		private static TimeoutHandler AeTimeoutHandler = new TimeoutHandler
		{
			DefaultTimeout = TimeSpan.FromSeconds(100),
			InnerHandler = new HttpClientHandler
			{
				MaxConnectionsPerServer = 100,
				AutomaticDecompression = DecompressionMethods.GZip
			}
		};

		/// <summary>
		/// Single client shared by all HTTP helpers, so the User-Agent entries added in the
		/// constructor go out with every request. Its ten-minute Timeout caps any request
		/// regardless of the shorter per-request value. After AeShutdown disposes it, any send
		/// throws ObjectDisposedException.
		/// </summary>
		internal static readonly HttpClient AeHttpClient = new HttpClient(AeTimeoutHandler) { Timeout = TimeSpan.FromMinutes(10) };

		public static string AeSharedValue { get; set; } = null;

		private static int AeSharedCount { get; set; } = 0;

		internal aeQuery AeQX8jK => AeHelper;
		/// <summary>
		/// Created in the constructor; AeLicenseExpiryAdvise only posts its warning when this is
		/// set.
		/// </summary>
		internal aeQuery AeHelper;

		internal const string AeConnectorPrefix = "aeConnector";

		// Keys used in the extension config file.
		internal const string AeKeyTerms = "Terms";
		internal const string AeKeyEmail = "Email";
		internal const string AeKeyExpiry = "Expiry";
		internal const string AeKeyLicense = "License";
		internal const string AeKeyTrialKey = "TrialKey";

		/// <summary>
		/// Taken from SynchronizationContext.Current in the constructor's metadata block, and only
		/// while it is still null; it stays null if that construction ran without a context.
		/// </summary>
		internal static SynchronizationContext AeSyncContext;
		internal bool IsBusy;
		/// <summary>
		/// AeCancel cancels this source when it is set and not already cancelled.
		/// </summary>
		internal CancellationTokenSource AeCancelToken;

		internal const char AeCharAsterisk = '*';
		internal const char AeCharAt = '@';
		internal const char AeCharBackslash = '\\';
		internal const char AeCharColon = ':';
		internal const char AeCharComma = ',';
		internal const char AeCharDiamond = '♦';
		internal const char AeCharQuote = '"';
		internal const char AeCharEquals = '=';
		internal const char AeCharBang = '!';
		internal const char AeCharSlash = '/';
		internal const char AeCharDash = '-';
		internal const char AeCharDot = '.';
		internal const char AeCharApostrophe = '\'';
		internal const char AeCharSpace = ' ';
		internal const char AeCharUnderscore = '_';
		internal const char AeCharZero = '0';
		internal const char AeCharOpenParen = '(';
		internal const char AeCharCloseParen = ')';
		internal const char AeCharOpenBracket = '[';
		internal const char AeCharCloseBracket = ']';
		internal const char AeCharOpenBrace = '{';
		internal const char AeCharCloseBrace = '}';

		internal const string AeOk = "ok";
		internal const string AeMarker = "ᴁ";
		internal const string AeOptionsConfigFile = "aeExporterOptions.config";
		internal const string AeFilesConfigFile = "aeExporterFiles.config";
		internal const string AeHelpUrl = "https://help.priritia.com/function/";
		/// <summary>
		/// AeIsExpired accepts only 10-character dates, the length this format produces.
		/// </summary>
		internal const string AeDateFormat = "yyyy-MM-dd";
		/// <summary>
		/// Sentinel expiry. AeIsLicensed treats it as unlicensed, AeActivateLicense stores it when
		/// the server reply carries no license, and AeGetEntityExpiry returns it for an unknown
		/// product.
		/// </summary>
		internal const string AeNoExpiryDate = "1999-12-31";
		internal const string AeVersionKey = "Version";
		internal const string AeTilde = "~";
		internal const string ZZZ = "ZZZ";
		internal const string AeLastColumn = "LastColumn";
		internal const string AeDefaultAccount = "* Default Account";
		internal const string AeKeyUserConfig = "UserConfig";
		internal const string AeKeyUserDocuments = "UserDocuments";
		internal const string AeWorksheetPrefix = "Worksheet ";
		internal const string AeTablePrefix = "Table ";
		internal const string AeExceptionPrefix = "!Exception ";
		/// <summary>
		/// Prefix of the error text the HTTP helpers return; its leading '!' is what AeDownloadFile
		/// checks so an error is not saved as file content.
		/// </summary>
		internal const string AeErrorPrefix = "!Error ";
		internal const string GET = "GET";
		internal const string POST = "POST";
		internal const string DELETE = "DELETE";
		internal const string HEAD = "HEAD";
		internal const string PUT = "PUT";
		internal const string AeContentXml = "text/xml";
		internal const string AeContentCsv = "text/csv";
		internal const string AeContentJson = "application/json";
		internal const string AeContentForm = "application/x-www-form-urlencoded";
		internal const string AeFunctionPrefix = "FUNCTION ";
		internal const string AeBullet = "» ";
		internal const string AeDagger = " †";
		internal const string AeCurrentTable = "ᴁ Current Table";
		internal const string AeTypeText = "Text";
		internal const string AeTypeNumber = "Number";
		internal const string AeTypeDate = "Date";
		internal const string AeTypeSkip = "Skip";
		internal const string AeHelp = "Help";
		internal const string AeStatusWaiting = "...WAITING FOR MAIN WINDOW ACTION...";
		public const string OK = "OK";
		public const string CANCEL = "Cancel";
		public const string YES = "Yes";
		public const string NO = "No";
		public const string NONE = "None";
		public const string YESNO = "YesNo";
		public const string YESNOCANCEL = "YesNoCancel";
		public const string OKCANCEL = "OKCancel";

		/// <summary>
		/// Set by AeStartListener, read by AeListenForCallback, and aborted by AeStopListener and
		/// AeShutdown.
		/// </summary>
		internal static HttpListener AeHttpListener;

		/// <summary>
		/// AeOpenHtmlWindow navigates through this; a null value makes that call throw, and its
		/// catch turns the exception into a status message.
		/// </summary>
		[Inject] internal NavigationManager nm { get; set; }

		// Singleton reference for convenient access.
		internal static aeCore Ae5q1bQ1g => AeStaticRef;
		internal static aeCore aeLicense => AeStaticRef;
		/// <summary>
		/// Assigned in the constructor, so the most recently constructed instance is the one every
		/// static helper uses.
		/// </summary>
		internal static aeCore AeStaticRef { get; set; }

		internal static string aeUserDocumentsFolder { get => AeDocumentsFolder; set => AeDocumentsFolder = value; }
		internal static string aeDatabaseName => AeExtensionName;
		// The address of the last popup window, split at ':'.
		internal static string AeLastPopupPrefix, AeLastPopupAddress;
		internal static string AeExecutableFolder { get; set; }
		internal static string AeResourceFolder { get; set; }
		internal static string AeDocumentsFolder { get; set; }
		internal static string AeTemplatesFolder { get; set; }
		internal static string AeTempFolder { get; set; }
		internal static string AeUserFolder { get; set; }
		internal static string AeYQX => AeUniqueId;
		/// <summary>
		/// Chosen in Initialize from the platform UUID, else the hashed loopback interface id, else
		/// the hashed machine name. It is sent to the license server and must equal the license's
		/// fifth field in AeIsLicensed.
		/// </summary>
		internal static string AeUniqueId { get; set; }
		internal static string OsUniqueId { get; set; }
		internal static string UniqueHardwareId { get; set; }
		internal static string UniqueHardwareId2 { get; set; }

		internal aeDatabaseService DatabaseService { get; set; } = new aeDatabaseService();

		/// <summary>
		/// Starts as the running version; AeCheckLatestVersion overwrites the singleton's copy with
		/// the version found in the downloaded file.
		/// </summary>
		internal string AeLatestVersion = AeCoreVersion;
		internal string Ae0y4bg => AeExtensionUnlicenseReason;
		internal string XLhaeErrorMessage => AeExtensionUnlicenseReason;
		internal static string XXaeLicenseWarning => AeStaticRef?.AeExtensionUnlicenseReason;
		/// <summary>
		/// Holds "!Unlicensed" until AeIsLicensed runs; that method sets it to null on success or
		/// to the resource string for the first check that failed.
		/// </summary>
		internal string AeExtensionUnlicenseReason = "!Unlicensed";
		/// <summary>
		/// A nonzero value makes Closing end the process with it as the exit code.
		/// </summary>
		internal int AeExtensionExitStatus = 0;
		/// <summary>
		/// Linked to the static AeExtensionCanceller, so cancelling that source also cancels this
		/// one; AeOpenHtmlWindow hands it to each window it creates.
		/// </summary>
		internal CancellationTokenSource AeLinkedCanceller = CancellationTokenSource.CreateLinkedTokenSource(AeExtensionCanceller.Token);

		private bool AeUpdatedFlag = false;

		/// <summary>
		/// Element 0 is the executable path, as GetCommandLineArgs returns it, so real arguments
		/// start at index 1.
		/// </summary>
		internal string[] AeCommandLineArgs = Environment.GetCommandLineArgs();
		internal string AeExtensionStatusMsg = AeOk;
		internal ColumnTable AeResultTable = new ColumnTable();

		/// <summary>
		/// Reads the singleton's queue, so it throws NullReferenceException until an instance has
		/// been constructed.
		/// </summary>
		internal static ConcurrentQueue<string> PendingQueue => AeStaticRef.AeStatusQueue;
		public ConcurrentQueue<string> AeStatusQueue { get; set; } = new ConcurrentQueue<string>();
		public string AeStatusMessage { get; set; } = null;
		/// <summary>
		/// Starts with one entry rather than empty.
		/// </summary>
		public ObservableCollection<string> AeStatusLog { get; set; } = new ObservableCollection<string> { "status log" };
		private List<List<string>> AeCachedTables = new List<List<string>>();
		public List<CustomMenuItem> AeMenuItems { get; set; } = new List<CustomMenuItem>();

		public aeCore()
		{
			// Update singleton.
			AeStaticRef = this;
			AeHelper = new aeQuery(this);

			// Get reference to executable path
			try {
				// Removes "MonoBundle" from the base directory so resources are found beside it;
				// e.g. ".../Contents/MonoBundle/" becomes ".../Contents/" and the resource folder
				// ".../Contents/Resources". A failure leaves both folders null.
				AeExecutableFolder = System.AppDomain.CurrentDomain.BaseDirectory.Replace("MonoBundle", "");
				AeResourceFolder = Path.Combine(AeExecutableFolder, "Resources");
			} catch {}

			try
			{

				// Get metadata.
				if (AeStrings.Count < 10)
				{
					if (AeSyncContext == null) AeSyncContext = SynchronizationContext.Current;

					// Each line of this file is one encrypted string; AeDecrypt returns an empty
					// string for a bad line, so AeStrings positions keep matching file lines. A
					// missing file leaves AeStrings empty.
					string fileFuncs = Path.Combine(AeResourceFolder, "aeConnectorWebmasterTools-Metadata.res");
					try
					{
						if (File.Exists(fileFuncs))
						{
							using (StreamReader sr = new StreamReader(fileFuncs))
							{
								string line;
								// Read lines from the file until the end of the file is reached.
								while ((line = sr.ReadLine()) != null)
								{
									AeStrings.Add(AeDecrypt(line));
								}
							}
						}
					}
					catch { }

					// Populate list of extension dependencies.
					AeUpdatableEntities.Clear();
					// Rebuilds the entity list from AeExtensionList after the Clear above, one
					// entity per connector with the core version; AeLoadConnectors later updates
					// entries through AeUpdateEntity, adding a new one when no Product matches.
					foreach (string s in AeExtensionList)
					{
						string friendly = s.Replace(AeConnectorPrefix, string.Empty);
						string link = AeCoreVersion;
						AeUpdatableEntities.Add(new AeUpdatableEntity(s, link, null, friendly));
					}

					try
					{
						// Builds a product token of AeExtensionName plus process and OS bitness,
						// e.g. "64-64" for a 64-bit process on a 64-bit OS, versioned with
						// AeCoreVersion, and a comment token such as "(Macintosh 14.2; en-US)"
						// from the OS version and current culture.
						StringBuilder sbEntity = new StringBuilder();
						sbEntity.Append(AeExtensionName);
						if (Environment.Is64BitProcess) sbEntity.Append("64-"); else sbEntity.Append("32-");
						if (Environment.Is64BitOperatingSystem) sbEntity.Append("64"); else sbEntity.Append("32");
						StringBuilder sbOS = new StringBuilder();
						sbOS.Append("(Macintosh ");
						sbOS.Append(Environment.OSVersion.Version.Major.ToString());
						sbOS.Append('.');
						sbOS.Append(Environment.OSVersion.Version.Minor.ToString());
						sbOS.Append("; ");
						sbOS.Append(System.Globalization.CultureInfo.CurrentCulture.Name);
						sbOS.Append(")");
						ProductInfoHeaderValue phvEntity = new ProductInfoHeaderValue(sbEntity.ToString(), AeCoreVersion);
						ProductInfoHeaderValue phvOs = new ProductInfoHeaderValue(sbOS.ToString());

						// Added to the shared client's default headers, so they accompany every
						// later request; any failure here only skips the headers.
						AeHttpClient.DefaultRequestHeaders.UserAgent.Add(phvEntity);
						AeHttpClient.DefaultRequestHeaders.UserAgent.Add(phvOs);
					}
					catch { }

					AeActivateLicensing();
				}

				// Runs on every construction, also when the metadata block was skipped.
				Initialize();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Registers the component library's license key with SyncfusionLicenseProvider; the
		/// constructor calls it inside the metadata block.
		/// </summary>
		internal static void AeActivateLicensing()
		{
			var syncfusionKey = "YOUR-SYNCFUSION-LICENSE-KEY";
			SyncfusionLicenseProvider.RegisterLicense(syncfusionKey);
			return;
		}

		// Startup tasks for this extension.
		public void Initialize()
		{
			// A config file beside the executable makes the executable folder the user folder;
			// AePath returns null for a missing folder and AeFileExists(null) is false, so a null
			// AeExecutableFolder just falls through.
			try
			{
				// Get path of extension config file.
				if (AeFileExists(AePath(AeExecutableFolder, AeExtensionConfigFile)))
				{
					AeUserFolder = AeExecutableFolder;
				}
			}
			catch { }

			if (string.IsNullOrEmpty(AeUserFolder))
			{
				try
				{
					// Fallback is a folder named AeExtensionName under Documents; it is dropped to
					// null if it cannot be created or a probe file cannot be written there.
					AeUserFolder = AePath(
						System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
						AeExtensionName);

					// Try creating this user folder if it does not exist.
					if (!AeFolderCreate(AeUserFolder)) AeUserFolder = null;

					// Test whether the new user folder is writable.
					if (!AeFolderIsWriteable(AeUserFolder)) AeUserFolder = null;
				}
				catch { AeUserFolder = null; }
			}

			// Service user might not have access to the usually writable document folder!
			if (string.IsNullOrEmpty(AeUserFolder))
			{
				// Last resort: Documents itself, else the executable folder, which may itself be
				// null.
				AeUserFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
				if (!AeFolderIsWriteable(AeUserFolder)) AeUserFolder = AeExecutableFolder;
			}


			// Cleared before parsing so only the current config file decides them; without a
			// UserConfig key the templates folder falls back to the user folder below.
			AeDocumentsFolder = null; AeTemplatesFolder = null;

			// Get content from the extension config file.
			try
			{
				string fileUserConfig = AePath(AeUserFolder, AeExtensionConfigFile);
				List<string> configContent = AeFileReadContent(fileUserConfig);
				// Each line is split at its first '=', so "Terms=a=b" gives key "Terms" and value
				// "a=b". Lines without '=' or with a blank key or value are skipped, unknown keys
				// are ignored, and a repeated key keeps its last value.
				foreach (string line in configContent)
				{
					if (string.IsNullOrWhiteSpace(line)) continue;
					if (line.Contains('='))
					{
						string item = line.Substring(0, line.IndexOf('='));
						string value = line.Substring(line.IndexOf('=') + 1);
						if (string.IsNullOrWhiteSpace(item) || string.IsNullOrWhiteSpace(value)) continue;
						if (item == AeKeyTerms) AeLicenseeTerms = value;
						else if (item == AeKeyEmail) AeLicenseeEmail = value;
						else if (item == AeKeyTrialKey) AeLicenseTrialKey = value;
						else if (item == AeKeyLicense) AeLicenseKey = value;
						else if (item == AeKeyExpiry) AeLicenseExpiry = value;
						else if (item == AeKeyUserConfig) AeTemplatesFolder = value;
						else if (item == AeKeyUserDocuments) AeDocumentsFolder = value;
					}
				}

				// Without a folder in the config, the database is in the user folder.
				if (string.IsNullOrEmpty(AeTemplatesFolder)) AeTemplatesFolder = AeUserFolder;

				// Infer a temp folder from user config folder.
				if (string.IsNullOrEmpty(AeTempFolder))
				{
					// Only set while still empty, and AeTempFolder is static, so a later
					// Initialize keeps the first choice. If "temp" under the templates folder
					// cannot be created, the templates folder is used directly.
					AeTempFolder = Path.Combine(AeTemplatesFolder, "temp");
					if (!AeFolderCreate(AeTempFolder)) AeTempFolder = AeTemplatesFolder;
				}
			}
			catch { }

			// Set up unique id.
			try
			{
				System.Text.StringBuilder buf = new System.Text.StringBuilder();
				// Runs a shell pipeline that prints the IOPlatformUUID line of the
				// IOPlatformExpertDevice entry. If the process cannot start, the exception skips
				// to the end of this try and all ids stay unset.
				ProcessStartInfo startInfo = new ProcessStartInfo
				{
					FileName = "sh",
					Arguments = "-c \"ioreg -rd1 -c IOPlatformExpertDevice | awk '/IOPlatformUUID/'\"",
					UseShellExecute = false,
					CreateNoWindow = true,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					RedirectStandardInput = true,
					UserName = Environment.UserName
				};
				using (Process process = Process.Start(startInfo))
				{
					process.WaitForExit();
					string output = process.StandardOutput.ReadToEnd();
					// Keeps the text between the last two quotes: for "IOPlatformUUID" = "ABC" the
					// first cut drops the final quote and leaves ..."ABC, and the second keeps
					// what follows the new last quote, ABC.
					if (output != null && output.Contains('"'))
					{
						output = output.Substring(0, output.LastIndexOf('"'));
						output = output.Substring(output.LastIndexOf('"') + 1);
						OsUniqueId = output;
					}
				}

				// Fall back to an id from the loopback interface.
				try
				{
					// Hashes the id of the first loopback interface found; buf starts empty, so
					// the hash covers just that id.
					foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
					{
						if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
						{
							buf.Append(nic.Id);
							UniqueHardwareId = AeComputeSHA256Hash(buf.ToString());
							break;
						}
					}
				}
				catch { }

				// Preference order is OS id, loopback hash, machine-name hash; the machine-name
				// hash is computed even when an earlier id was found, because it is also sent on
				// license activation.
				AeUniqueId = OsUniqueId;
				if (string.IsNullOrEmpty(AeUniqueId)) AeUniqueId = UniqueHardwareId;
				UniqueHardwareId2 = AeComputeSHA256Hash(System.Environment.MachineName);
				if (string.IsNullOrEmpty(AeUniqueId)) AeUniqueId = UniqueHardwareId2;

			}
			catch { }

			// Ensure Webview core is located.
			System.Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", AeUserFolder);

			// Both resource caches are reset on each Initialize.
			AeCoreFunctionsResFile = null;
			AeResMetafile = null;
			// AeLicenseExpiryAdvise and AeLoadConnectors share this try, so an exception in the
			// first skips connector loading.
			try
			{
				// Advise on license expiry.
				AeLicenseExpiryAdvise();

				AeLoadConnectors();
			}
			catch { }

			// Posts the ready text, which only appears when AeQueryParent is set.
			AeReadyFlag("-- ready --");
		}

		internal void Closing()
		{
			try
			{
				// Close Database..
				if (DatabaseService != null)
				{
					// Runs CloseAsync on the thread pool and blocks until it ends, so its
					// continuations do not need the calling thread's context while that thread is
					// waiting.
					Task.Run(() => DatabaseService.CloseAsync()).Wait();
				}

				// Clean up cancellation handler.
				aeCore.AeExtensionCanceller.Cancel();
				// The Cancel above reaches every linked canceller first; once disposed,
				// constructing another aeCore throws ObjectDisposedException from its
				// AeLinkedCanceller initializer.
				aeCore.AeExtensionCanceller.Dispose();

				// Clean up GUI windows.
				foreach (Microsoft.Maui.Controls.Window w in AeMauiWindowQueue.Values)
				{
					// Asks the current application, if any, to close each tracked MAUI window
					// before both queues are emptied; AeHtmlWindowQueue is left as is.
					Microsoft.Maui.Controls.Application.Current?.CloseWindow(w);
				}
				AeWindowQueue.Clear(); AeMauiWindowQueue.Clear();
			}
			catch { }

			// Close the HttpListener if it was opened in forms.
			AeShutdown();

			// housekeeping.
			System.GC.Collect();
			// The second collection reclaims objects whose finalizers ran during the first wait.
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();

			// Environment.Exit ends the process at once with this code; with 0, Closing simply
			// returns.
			if (AeExtensionExitStatus != 0)
				Environment.Exit(AeExtensionExitStatus);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string name = null)
		{
			// A null name raises nothing.
			if (name != null) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Raises PropertyChanged on every set, even when the value is unchanged.
		/// </summary>
		public bool AeUpdated
		{
			get { return AeUpdatedFlag; }
			set
			{
				AeUpdatedFlag = value;
				OnPropertyChanged(nameof(AeUpdated));
			}
		}

		// Cancel the current operation.
		internal void AeCancel()
		{
			// Does nothing when no token was set or it is already cancelled.
			if (AeCancelToken != null && !AeCancelToken.IsCancellationRequested) AeCancelToken.Cancel();
		}

		/// <summary>
		/// AeReadyFlag, AeSetQueryState and AeRefreshQueryPage do nothing while this is null.
		/// </summary>
		internal static QueryPage AeQueryParent { get; set; }

		// Open a url in an html window.
		public Task Ae3vBG(string url) => AeOpenHtmlWindow(url);
		/// <summary>
		/// The new window gets the singleton's linked canceller, replaces any queued window and is
		/// keyed by its url; NavigateTo is called with forceLoad and replace both false. On failure
		/// it posts AeStrings[0] if cancelled, otherwise AeStrings[1] followed by the exception
		/// message.
		/// </summary>
		public async Task AeOpenHtmlWindow(string url)
		{
			if (!AirEnabled) await AeSyncContext;

			try
			{
				AeHtmlWindow window = new AeHtmlWindow(this, url, new List<string>(), AeStaticRef.AeLinkedCanceller);
				AeHtmlWindowQueue.Clear();
				AeHtmlWindowQueue.TryAdd(url, window);
				nm.NavigateTo(url, false, false);
			}
			catch (Exception e)
			{
				if (AeStaticRef.AeLinkedCanceller.IsCancellationRequested)
				{
					AeStaticRef.AeReadyFlag(AeStrings[0]);
				}
				else
				{
					AeStaticRef.AeReadyFlag(AeStrings[1] + e?.Message);
				}
			}
		}

		// Writes a key to the extension config file and verifies it.
		internal static bool AeConfigUpdate(string key, string value)
		{
			// Works on the config in AeUserFolder; if that folder is missing AePath gives null,
			// the read returns nothing and the write fails, so the result is false.
			string fileConfig = AePath(AeUserFolder, AeExtensionConfigFile);
			List<string> content = new List<string>();
			List<string> lines = AeFileReadContent(fileConfig);
			bool found = false;
			// Blank lines are dropped. Each line for the key is replaced by key=value, or removed
			// when value is empty; other lines keep their order.
			foreach (string line in lines)
			{
				if (string.IsNullOrWhiteSpace(line)) continue;
				if (line.StartsWith(key + "="))
				{
					if (!string.IsNullOrEmpty(value)) content.Add(key + "=" + value);
					found = true;
				}
				else content.Add(line);
			}
			// A missing key is appended even with an empty value, e.g. "License=", which
			// Initialize later skips as blank.
			if (!found) content.Add(key + "=" + value);

			// After writing, the file is read back and any line for the key with a different value
			// makes the result false; with an empty value nothing is compared, so the write alone
			// decides.
			bool success = AeFileWriteContent(fileConfig, content);
			if (success)
			{
				lines = AeFileReadContent(fileConfig);
				foreach (string line in lines)
				{
					if (string.IsNullOrWhiteSpace(line)) continue;
					if (line.StartsWith(key + "=") && !string.IsNullOrEmpty(value))
					{
						if (value != line.Substring(line.IndexOf('=') + 1)) return false;
					}
				}
			}
			return success;
		}

		// Requests a license from the license server and stores it.
		internal Task<string> Ae5xjJ(string email, string licenseCode, CancellationTokenSource cts) => AeActivateLicense(email, licenseCode, cts);
		internal Task<string> aeInstallPackages(string email, string licenseCode, CancellationTokenSource cts) => AeActivateLicense(email, licenseCode, cts);
		internal async Task<string> AeActivateLicense(string email, string licenseCode, CancellationTokenSource cts)
		{
			// A cancelled source returns null before any request.
			if (cts.IsCancellationRequested) return null;

			try
			{
				// Parameter names come from AeStrings[2] to AeStrings[10]; values are the chosen
				// machine id, the three ids it was chosen from, product name, core version, email,
				// license code and an empty last value. NameValueCollection keeps insertion order,
				// so the query lists them in this order.
				NameValueCollection query = new NameValueCollection();
				query.Add(AeStrings[2], AeUniqueId);
				query.Add(AeStrings[3], OsUniqueId);
				query.Add(AeStrings[4], UniqueHardwareId);
				query.Add(AeStrings[5], UniqueHardwareId2);
				query.Add(AeStrings[6], AeExtensionName);
				query.Add(AeStrings[7], AeCoreVersion);
				query.Add(AeStrings[8], email);
				query.Add(AeStrings[9], licenseCode);
				query.Add(AeStrings[10], string.Empty);

				string url = AeStrings[11] + AeStrings[12];
				StringBuilder sb = new StringBuilder();
				// Values are encoded with UrlEncode, null becoming empty; names are used as they
				// are.
				foreach (string key in query.Keys)
				{
					if (sb.Length > 0) sb.Append(AeStrings[13]);
					sb.Append(key + "=" + UrlEncode(query[key]));
				}
				if (sb.Length > 0)
				{
					// AeStrings[14] starts the query when the base url lacks it; otherwise
					// AeStrings[13] joins it to the existing query.
					if (url.Contains(AeStrings[14])) url = url + AeStrings[13] + sb.ToString();
					else url = url + AeStrings[14] + sb.ToString();
				}

				// A GET with a 100-second request timeout and no debug file; after
				// ConfigureAwait(false) the code below may run off the caller's context until the
				// await on AeSyncContext.
				GResult result = await AeHttpRequestResult(GET, url, null, null, null, null, false, 100, null, cts).ConfigureAwait(false);
				if (cts.IsCancellationRequested) return AeStrings[0];

				// Any status other than 200, including a request that failed before a status was
				// read, returns the exception text if any, else "!" + status + " " + body, e.g.
				// "!503 busy".
				if (result.StatusCode != 200)
				{
					if (!string.IsNullOrEmpty(result.ExceptionMessage)) return result.ExceptionMessage;
					return "!" + result.StatusCode.ToString() + " " + result.Content;
				}

				string content = result.Content;
				// An empty body or one starting with AeStrings[15] yields AeStrings[16].
				if (string.IsNullOrEmpty(content) || content.StartsWith(AeStrings[15])) return AeStrings[16];

				if (content.Contains(AeStrings[17]))
				{
					// The license is everything after the first '='; once decrypted it must split
					// at AeMarker into exactly six fields, of which the third is the trial key and
					// the fourth the expiry.
					string license = content.Substring(content.IndexOf('=') + 1);
					string decrypted = AeDecrypt(license);
					if (!string.IsNullOrEmpty(decrypted))
					{
						string[] parts = decrypted.Split(AeMarker[0]);
						if (parts != null && parts.Length == 6)
						{
							// An expired license is rejected before anything is saved.
							if (AeIsExpired(parts[3])) return AeStrings[18];

							string trialKey = parts[2];
							string expiry = parts[3];
							// The trial key is written first; if that write does not verify,
							// nothing else is stored. The License and Expiry writes that follow
							// are not checked.
							if (!AeConfigUpdate(AeKeyTrialKey, trialKey)) return AeStrings[19];

							AeLicenseTrialKey = trialKey;
							AeLicenseKey = license;
							AeLicenseExpiry = expiry;
							AeConfigUpdate(AeKeyLicense, license);
							AeConfigUpdate(AeKeyExpiry, expiry);

							// Returns to the captured context before AeLicenseExpiryAdvise posts
							// to the query window.
							if (!AirEnabled) await AeSyncContext;

							AeLicenseExpiryAdvise();
							// A license with the sentinel expiry returns AeStrings[20]; otherwise
							// AeStrings[21] followed by the expiry.
							if (expiry == AeNoExpiryDate) return AeStrings[20];
							return AeStrings[21] + expiry;
						}
					}
					// A reply containing AeStrings[17] that does not decrypt to six fields ends
					// here.
					return AeStrings[22];
				}

				// Any other reply is taken as a plain message: the sentinel expiry is stored, the
				// in-memory license is cleared so AeIsLicensed fails, and the reply text is
				// returned. The License line in the file stays as it was.
				if (!AeConfigUpdate(AeKeyExpiry, AeNoExpiryDate)) return AeStrings[19];
				AeLicenseKey = null;
				AeLicenseExpiry = AeNoExpiryDate;
				AeLicenseExpiryAdvise();
				return content;
			}
			catch { }
			// Any exception thrown above ends here.
			return AeStrings[23];
		}

		// Test whether an email address looks valid.
		public static bool AeIsValidEmail(string email)
		{
			if (email == null) return false;
			string[] parts = email.Trim().Split('@');
			if (parts.Length != 2) return false;
			string[] domain = parts[1].Trim().Split('.');
			if (domain.Length < 2) return false;
			if (parts[0].Trim().Length < 2) return false;
			if (domain[domain.Length - 2].Trim().Length < 2) return false;
			if (domain[domain.Length - 1].Trim().Length < 2) return false;
			return true;
		}

		// Warn when the license is about to expire.
		internal void AeLicenseExpiryAdvise()
		{
			// Does nothing without licensee terms or a passing AeIsLicensed. With the expiry
			// parsed in the current culture, fewer than 31 days left, e.g. 20, posts
			// AeStrings[24], the expiry and AeStrings[25].
			if (string.IsNullOrEmpty(AeLicenseeTerms)) return;
			if (AeIsLicensed(AeExtensionName))
			{
				DateTime expiry;
				if (DateTime.TryParse(AeLicenseExpiry, out expiry))
				{
					int days = (expiry - DateTime.Today).Days;
					if (days < 31 && AeHelper != null)
					{
						AeReadyFlag(AeStrings[24] + AeLicenseExpiry + " " + AeStrings[25]);
					}
				}
			}
		}

		// Validate the stored license for a product.
		internal bool AeWW4k(string product) => AeIsLicensed(product);
		/// <summary>
		/// Only the product equal to AeExtensionName is checked; any other name returns false and
		/// leaves the reason unchanged. A missing license or the sentinel expiry fails with
		/// AeStrings[26].
		/// </summary>
		internal bool AeIsLicensed(string product)
		{
			try
			{
				if (string.IsNullOrEmpty(product)) return false;

				if (product == AeExtensionName)
				{
					string license = AeLicenseKey;
					string expiry = AeLicenseExpiry;
					string trialKey = AeLicenseTrialKey;
					if (string.IsNullOrEmpty(license) || expiry == AeNoExpiryDate)
					{
						AeExtensionUnlicenseReason = AeStrings[26];
						return false;
					}

					// Each passed check moves the reason to the next resource string, so a failure
					// leaves the one for the first check that failed. Order: decryption, six
					// fields, first field equals the product, third equals the stored trial key,
					// fourth not expired, fifth equals AeUniqueId, second equals AeCoreVersion;
					// the sixth is not checked.
					string reason = AeStrings[27] + product;
					string decrypted = AeDecrypt(license);
					if (!string.IsNullOrEmpty(decrypted))
					{
						reason = AeStrings[28] + product;
						string[] parts = decrypted.Split(AeMarker[0]);
						if (parts != null && parts.Length == 6)
						{
							reason = AeStrings[29];
							if (parts[0] == product)
							{
								reason = AeStrings[30];
								if (parts[2] == trialKey)
								{
									reason = AeStrings[31];
									if (!AeIsExpired(parts[3]))
									{
										reason = AeStrings[32];
										if (parts[4] == AeUniqueId)
										{
											reason = AeStrings[33];
											if (parts[1] == AeCoreVersion)
											{
												AeExtensionUnlicenseReason = null;
												return true;
											}
										}
									}
								}
							}
						}
					}
					AeExtensionUnlicenseReason = reason;
					return false;
				}
			}
			catch (Exception e)
			{
				AeToast(AeStrings[34], e);
			}
			return false;
		}

		// True if the date is missing, malformed or in the past.
		internal static bool AeIsExpired(string date)
		{
			// Missing text or anything not exactly 10 characters counts as expired, e.g. a date
			// written without leading zeros. Today's date gives 0 days and is still valid;
			// yesterday gives -1 and is expired. Parsing uses the current culture.
			if (string.IsNullOrWhiteSpace(date) || date.Length != 10) return true;

			DateTime expiry = DateTime.MinValue;
			if (DateTime.TryParse(date, out expiry))
			{
				int days = (expiry - DateTime.Today).Days;
				if (days >= 0) return false;
			}
			return true;
		}

		// Load the connectors and build their menu items.
		internal void AeLoadConnectors()
		{
			// The menu is rebuilt from scratch on each call.
			AeMenuItems.Clear();
			foreach (string connector in AeExtensionList)
			{
				try
				{
					// The type name is AeStrings[35] + connector + AeStrings[36]; unless that name
					// is assembly-qualified, Type.GetType only searches the calling assembly and
					// the core library, and an unresolved type is skipped without a message.
					Type type = Type.GetType(AeStrings[35] + connector + AeStrings[36]);
					if (type != null)
					{
						// The instance is used dynamically; its three calls supply the values
						// stored as product, description and menu.
						dynamic instance = Activator.CreateInstance(type);
						string product = instance.AeGX8v();
						string name = product.Replace(AeConnectorPrefix, string.Empty);
						string description = instance.AeKBb();
						NameValueCollection menu = instance.AeVyG();
						// Records the connector's description on its entity, adding one when no
						// entity has that product.
						AeUpdateEntity(product, AeCoreVersion, description, null, null, null, null, null, null, null, null, null);
						if (menu == null) continue;

						// Each menu key becomes the item text and its value the id "name.value",
						// e.g. "WebmasterTools.Run"; for the key AeStrings[37] AeMarker goes
						// between the dot and the value. All items share AeMarker as parent id.
						foreach (string key in menu.Keys)
						{
							CustomMenuItem item = new CustomMenuItem();
							item.ParentId = AeMarker;
							if (key == AeStrings[37]) item.Id = name + ".ᴁ" + menu[key];
							else item.Id = name + "." + menu[key];
							item.Text = key;
							AeMenuItems.Add(item);
						}
					}
				}
				catch (Exception e)
				{
					// A failing connector is reported with its name and the error, and the loop
					// goes on with the next one.
					AeToast(AeStrings[38], connector + e.Message);
				}
			}
		}

		// Update or add an updatable entity.
		internal static void AeUpdateEntity(string product, string version, string description, string licenseKey, string license, string expiry,
			string info1, string info2, string info3, string info4, string info5, string info6)
		{
			// Updates the first entity with this product, copying only non-null version,
			// description, license key, license and expiry; the six info values are used only when
			// a new entity is added.
			bool found = false;
			try
			{
				foreach (AeUpdatableEntity entity in AeUpdatableEntities)
				{
					if (entity.Product == product)
					{
						found = true;
						if (version != null) entity.Version = version;
						if (description != null) entity.Description = description;
						if (licenseKey != null) entity.LicenseKey = licenseKey;
						if (license != null) entity.License = license;
						if (expiry != null) entity.Expiry = expiry;
						break;
					}
				}
			}
			catch { }

			if (!found)
			{
				AeUpdatableEntities.Add(new AeUpdatableEntity(product, version, description, licenseKey, license, expiry, info1, info2, info3, info4, info5, info6));
			}
		}

		internal AeUpdatableEntity AejY5k(string product) => AeGetEntity(product);
		/// <summary>
		/// Linear search returning the first entity with this product, or null.
		/// </summary>
		internal AeUpdatableEntity AeGetEntity(string product)
		{
			try
			{
				foreach (AeUpdatableEntity entity in AeUpdatableEntities)
				{
					if (entity.Product == product) return entity;
				}
			}
			catch { }
			return null;
		}

		// Summary of the licensed entities.
		internal static List<string> AeZ() => AeLicenseSummary();
		/// <summary>
		/// One line per entity with a license key: product, AeStrings[39], key, AeStrings[40],
		/// expiry and a trailing space; entities without a key are left out.
		/// </summary>
		internal static List<string> AeLicenseSummary()
		{
			List<string> result = new List<string>();
			try
			{
				if (AeUpdatableEntities != null && AeUpdatableEntities.Count > 0)
				{
					foreach (AeUpdatableEntity entity in AeUpdatableEntities)
					{
						if (!string.IsNullOrEmpty(entity.LicenseKey))
						{
							string line = entity.Product + AeStrings[39];
							line = line + entity.LicenseKey + AeStrings[40];
							line = line + entity.Expiry + " ";
							result.Add(line);
						}
					}
				}
			}
			catch { }
			return result;
		}

		/// <summary>
		/// Same search as AeGetEntity; an unknown product yields the sentinel expiry, while the two
		/// methods below return null.
		/// </summary>
		internal string AeGetEntityExpiry(string product)
		{
			try
			{
				foreach (AeUpdatableEntity entity in AeUpdatableEntities)
				{
					if (entity.Product == product) return entity.Expiry;
				}
			}
			catch { }
			return AeNoExpiryDate;
		}

		internal string AeGetEntityLicense(string product)
		{
			try
			{
				foreach (AeUpdatableEntity entity in AeUpdatableEntities)
				{
					if (entity.Product == product) return entity.License;
				}
			}
			catch { }
			return null;
		}

		internal string AeGetEntityLicenseKey(string product)
		{
			try
			{
				foreach (AeUpdatableEntity entity in AeUpdatableEntities)
				{
					if (entity.Product == product) return entity.LicenseKey;
				}
			}
			catch { }
			return null;
		}

		/// <summary>
		/// Splits only on Environment.NewLine, so other line endings stay inside the lines. Null or
		/// empty gives an empty list, whereas AeJoinLines gives null for an empty list, so the two
		/// are not exact inverses for empty input.
		/// </summary>
		internal static List<string> AeSplitLines(string s)
		{
			if (string.IsNullOrEmpty(s)) return new List<string>();
			return s.Split(Environment.NewLine, StringSplitOptions.None).ToList();
		}

		internal static string AeJoinLines(List<string> lines)
		{
			if (lines == null || lines.Count == 0) return null;
			return string.Join(Environment.NewLine, lines);
		}

		// Compare version strings; true if candidate is newer than current.
		internal static bool AeIsNewerVersion(string candidate, string current)
		{
			if (string.IsNullOrEmpty(candidate)) return false;
			if (string.IsNullOrEmpty(current)) return true;

			if (candidate.Contains('-'))
			{
				try
				{
					int c1 = 0, c2 = 0, c3 = 0;
					string[] cParts = candidate.Split('-');
					int.TryParse(cParts[1], out c1);
					int.TryParse(cParts[2], out c2);
					int.TryParse(cParts[3], out c3);

					int v1 = 0, v2 = 0, v3 = 0;
					string[] vParts = current.Split('-');
					int.TryParse(vParts[1], out v1);
					int.TryParse(vParts[2], out v2);
					int.TryParse(vParts[3], out v3);

					if (c1 > v1 || (c1 == v1 && c2 > v2) || (c1 == v1 && c2 == v2 && c3 > v3)) return true;
				}
				catch { }
			}
			else if (candidate.Contains('.'))
			{
				try
				{
					int c1 = 0, c2 = 0, c3 = 0, c4 = 0;
					string[] cParts = candidate.Split('.');
					int.TryParse(cParts[0], out c1);
					int.TryParse(cParts[1], out c2);
					int.TryParse(cParts[2], out c3);
					int.TryParse(cParts[3], out c4);

					int v1 = 0, v2 = 0, v3 = 0, v4 = 0;
					string[] vParts = current.Split('.');
					int.TryParse(vParts[0], out v1);
					int.TryParse(vParts[1], out v2);
					int.TryParse(vParts[2], out v3);
					int.TryParse(vParts[3], out v4);

					if (c1 > v1
						|| (c1 == v1 && c2 > v2)
						|| (c1 == v1 && c2 == v2 && c3 > v3)
						|| (c1 == v1 && c2 == v2 && c3 == v3 && c4 > v4)) return true;
				}
				catch { }
			}
			return false;
		}

		// Monday of a given week in a year.
		internal static DateTime AeFirstDateOfWeek(int year, int weekOfYear)
		{
			// Returns the Monday of the given week. If 1 January is a Friday, daysToThursday is 4
			// - 5 = -1, so the first Thursday falls on 31 December of the year before.
			DateTime jan1 = new DateTime(year, 1, 1);
			int daysToThursday = (int)DayOfWeek.Thursday - (int)jan1.DayOfWeek;
			DateTime firstThursday = jan1.AddDays(daysToThursday);

			System.Globalization.Calendar calendar = System.Globalization.CultureInfo.CurrentCulture.Calendar;
			int firstWeek = calendar.GetWeekOfYear(firstThursday, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);

			int weeks = weekOfYear;
			// The first Thursday's week number under the current culture's calendar sets the
			// offset. If 1 January is a Monday, the first Thursday is 4 January in week 1, so
			// weeks drops by one and week 1 gives 4 - 3 = 1 January, the Monday.
			if (firstWeek <= 1) weeks--;

			return firstThursday.AddDays(weeks * 7).AddDays(-3);
		}

		// ISO 8601 week number.
		internal static int AeIso8601WeekOfYear(DateTime value)
		{
			// Moves Monday to Wednesday forward three days before asking the calendar, so
			// late-December days that belong to week 1 get 1 rather than 53, e.g. a Monday 31
			// December whose Thursday is 3 January. Thursday to Sunday are used as they are.
			DayOfWeek day = System.Globalization.CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(value);
			if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
			{
				value = value.AddDays(3);
			}
			return System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(value, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
		}

		// ISO year and week as yyyyww.
		internal static int AeIsoYearWeek(DateTime value)
		{
			// offset counts days since Monday, Sunday giving -1 and then 6, and the week is that
			// of the Thursday in the same Monday-based week. Week 1 takes the Thursday's year and
			// weeks above 51 the Monday's year, so a Sunday 1 January whose Thursday is 29
			// December in week 52 returns the previous year times 100 plus 52.
			int offset = (int)value.DayOfWeek - 1;
			if (offset < 0) offset += 7;
			DateTime monday = value.AddDays(-offset);
			DateTime thursday = monday.AddDays(3);
			int week = System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(thursday, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
			int year = value.Year;
			if (week == 1) year = thursday.Year;
			if (week > 51) year = monday.Year;
			return 100 * year + week;
		}

		// Download the version file and read the latest version.
		internal Task<bool> aeInitialize(bool force, CancellationTokenSource cts) => AeCheckLatestVersion(force, cts);
		internal async Task<bool> AeCheckLatestVersion(bool force, CancellationTokenSource cts)
		{
			// The version file's creation time marks the last check; a missing file reports a time
			// far in the past, so a download is attempted. Without force, a new check runs once
			// that time plus six days is before today.
			string versionFile = AePath(AeUserFolder, AeExtensionName + AeStrings[41]);
			DateTime lastCheck = AeFileCreationTime(versionFile);
			DateTime nextCheck = lastCheck.AddDays(6);
			if (force || nextCheck < DateTime.Today)
			{
				await AeDownloadFile(AeStrings[42] + AeExtensionName + AeStrings[41], versionFile, cts);
				if (AeFileExists(versionFile))
				{
					// A failed download keeps the old time, so the next start tries again.
					if (AeFileCreationTime(versionFile) != lastCheck) AeFileSetCreationTime(versionFile, DateTime.Now);
					List<string> lines = AeFileReadContent(versionFile);
					foreach (string line in lines)
					{
						if (!string.IsNullOrEmpty(line) && line.Trim().StartsWith(AeStrings[43]))
						{
							string version = line.Substring(line.IndexOf("\"") + 1);
							version = version.Substring(0, version.IndexOf("\""));
							AeStaticRef.AeLatestVersion = version;
							return true;
						}
					}
				}
			}
			return false;
		}

		// Download a url into a file.
		internal static async Task AeDownloadFile(string url, string fileName, CancellationTokenSource cts)
		{
			// Downloads with a 100-second timeout into a side file and only then replaces the
			// target, so a failed or cancelled download leaves the old file untouched. Text
			// starting with '!' is the helpers' error form and is not written. The new file's
			// creation time is set to now, which AeCheckLatestVersion reads as the check time.
			if (cts.IsCancellationRequested) return;
			try
			{
				string tempFile = fileName + AeStrings[44];
				string content = await AeHttpRequest(GET, url, null, null, null, null, false, 100, cts).ConfigureAwait(false);
				if (cts.IsCancellationRequested || content.StartsWith('!')) return;

				AeFileWriteContent(tempFile, new List<string> { content });
				if (AeFileExists(fileName)) AeFileDelete(fileName);
				AeFileMove(tempFile, fileName);
				AeFileSetCreationTime(fileName, DateTime.Now);
			}
			catch { }
		}

		internal static bool AeFileMove(string source, string destination)
		{
			if (!string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(destination))
			{
				try
				{
					// Overwrites an existing destination.
					File.Move(source, destination, true);
					return true;
				}
				catch { }
			}
			return false;
		}

		internal static DateTime AeFileCreationTime(string fileName)
		{
			if (!string.IsNullOrEmpty(fileName))
			{
				try
				{
					// For a missing file the framework returns a fixed early date instead of
					// throwing; MinValue comes back only for an empty name or an exception.
					return File.GetCreationTime(fileName);
				}
				catch { }
			}
			return DateTime.MinValue;
		}

		internal static bool AeFileSetCreationTime(string fileName, DateTime time)
		{
			if (!string.IsNullOrEmpty(fileName))
			{
				try
				{
					File.SetCreationTime(fileName, time);
					return true;
				}
				catch { }
			}
			return false;
		}

		internal static async Task AeClipboardCopy(string text, CancellationTokenSource cts)
		{
			if (cts.IsCancellationRequested) return;
			await Clipboard.Default.SetTextAsync(text);
		}

		internal static bool AeFolderIsWriteable(string folder)
		{
			try
			{
				// Creates a randomly named file with DeleteOnClose, so a successful probe leaves
				// nothing behind; a null folder throws in Path.Combine and gives false.
				using (File.Create(Path.Combine(folder, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }
				return true;
			}
			catch
			{
				return false;
			}
		}

		internal static bool AeFolderCreate(string folder)
		{
			if (!string.IsNullOrEmpty(folder))
			{
				try
				{
					// Also returns true when the folder already exists.
					Directory.CreateDirectory(folder);
					return true;
				}
				catch { }
			}
			return false;
		}

		internal static bool AeFolderExists(string folder)
		{
			if (!string.IsNullOrEmpty(folder))
			{
				try
				{
					if (Directory.Exists(folder)) return true;
				}
				catch { }
			}
			return false;
		}

		internal static bool AeFileAppend(string fileName, string line)
		{
			if (!string.IsNullOrEmpty(fileName))
			{
				try
				{
					// Appends the line plus a newline in UTF-8, creating the file if needed.
					File.AppendAllText(fileName, line + Environment.NewLine, Encoding.UTF8);
					return true;
				}
				catch { }
			}
			return false;
		}

		internal static bool AeFileDelete(string fileName)
		{
			if (!string.IsNullOrEmpty(fileName))
			{
				try
				{
					// Returns true also when there was no file to delete.
					if (File.Exists(fileName)) File.Delete(fileName);
					return true;
				}
				catch { }
			}
			return false;
		}

		internal static bool AeFileExists(string fileName)
		{
			if (!string.IsNullOrEmpty(fileName))
			{
				try
				{
					if (File.Exists(fileName)) return true;
				}
				catch { }
			}
			return false;
		}

		internal static List<string> AeFileReadContent(string fileName)
		{
			// A missing file gives an empty list; an error while reading returns the lines read up
			// to that point.
			List<string> content = new List<string>();
			if (!string.IsNullOrEmpty(fileName))
			{
				try
				{
					if (File.Exists(fileName))
					{
						FileInfo info = new FileInfo(fileName);
						using (StreamReader sr = info.OpenText())
						{
							while (!sr.EndOfStream)
							{
								string line = sr.ReadLine();
								content.Add(line ?? string.Empty);
							}
						}
					}
				}
				catch { }
			}
			return content;
		}

		internal static bool AeFileOverwrite(string fileName, string text)
		{
			if (!string.IsNullOrEmpty(fileName))
			{
				try
				{
					// Replaces the file's content with the text exactly, adding no newline.
					using (StreamWriter sw = new StreamWriter(fileName))
					{
						sw.Write(text);
						return true;
					}
				}
				catch { }
			}
			return false;
		}

		internal static bool AeFileWriteContent(string fileName, List<string> lines)
		{
			if (!string.IsNullOrEmpty(fileName))
			{
				try
				{
					// Writes each line followed by a newline, replacing the file; Encoding.UTF8
					// also writes a byte order mark, which the reader in AeFileReadContent detects
					// and skips.
					File.WriteAllLines(fileName, lines, Encoding.UTF8);
					return true;
				}
				catch { }
			}
			return false;
		}

		// Combine a folder and file name, defaulting to the documents folder.
		internal static string AePath(string folder, string fileName)
		{
			// A null or empty folder falls back to AeDocumentsFolder, and a folder that does not
			// exist gives null, which the file helpers here treat as failure or empty content;
			// e.g. AePath(null, "a.txt") is null while AeDocumentsFolder is unset.
			if (string.IsNullOrEmpty(folder)) folder = AeDocumentsFolder;
			try
			{
				if (Directory.Exists(folder)) return Path.Combine(folder, fileName);
			}
			catch { }
			return null;
		}

		internal async Task AeRefreshQueryPage()
		{
			try
			{
				if (AeQueryParent != null)
				{
					await AeQueryParent.RefreshAsync();
					await Task.Delay(45);
				}
			}
			catch { }
		}

		// Post a status message to the query window.
		internal bool Ae2yY6b(string msg) => AeReadyFlag(msg);
		internal bool aeClearLog(string msg) => AeReadyFlag(msg);
		/// <summary>
		/// Empty messages are ignored; others are queued on the query page and also become its
		/// current status text. The result is true in every case.
		/// </summary>
		internal bool AeReadyFlag(string msg)
		{
			if (!string.IsNullOrEmpty(msg))
			{
				if (AeQueryParent != null)
				{
					AeQueryParent.StatusQueue.Enqueue(msg);
					AeQueryParent.StatusMessage = msg;
				}
			}
			return true;
		}

		internal void AeSetQueryState(bool value)
		{
			if (AeQueryParent != null) AeQueryParent.SetBusy(value);
		}

		internal static Dictionary<string, object> AeJsonToDictionary(string json)
		{
			// Values come back as JsonElement instances because the target value type is object;
			// invalid or null JSON throws.
			return (Dictionary<string, object>)JsonSerializer.Deserialize(json, typeof(Dictionary<string, object>), (JsonSerializerOptions)null);
		}

		internal static bool AeOpenBrowser(string url)
		{
			try
			{
				// UseShellExecute hands the url to the system to open with its default handler;
				// any failure to start gives false.
				ProcessStartInfo startInfo = new ProcessStartInfo { FileName = url, UseShellExecute = true };
				Process.Start(startInfo);
			}
			catch
			{
				return false;
			}
			return true;
		}

		private string AeComputeSHA256Hash(string input)
		{
			StringBuilder sb = new StringBuilder();
			try
			{
				using (SHA256 sha256 = SHA256.Create())
				{
					// Returns 64 lowercase hex characters; if hashing fails, the input comes back
					// unchanged.
					byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(input));
					for (int i = 0; i < hash.Length; i++)
					{
						sb.Append(hash[i].ToString("x2"));
					}
					if (sb.Length > 0) return sb.ToString();
				}
			}
			catch { }
			return input;
		}

		// Type-agnostic string conversion, returns null if the object is null.
		internal static string ToString(object o)
		{
			if (o == null) return null;
			return o.ToString();
		}

		// Datetime checkers: returns NULL if c# invariant datetime not detected.
		internal static DateTime? AeToDateTime(object o)
		{
			if (o == null) return null;

			// A boxed DateTime is returned directly; anything else is parsed from its text in the
			// current culture, giving null when that fails.
			if (o.GetType() == typeof(DateTime)) return (DateTime?)o;

			DateTime d1;
			bool success = DateTime.TryParse(o.ToString(), out d1);
			if (success) return d1;
			else return null;
		}

		internal static DateTime? AeToDateTime(string s, string format)
		{
			if (s == null) return null;

			DateTime d1;
			// Accepts only the exact format, parsed with the invariant culture.
			bool success = DateTime.TryParseExact(s, format, System.Globalization.CultureInfo.InvariantCulture,
				System.Globalization.DateTimeStyles.None, out d1);
			if (success) return d1;
			else return null;
		}

		// Number checkers.
		internal static double? AeToDouble(object o)
		{
			if (o == null) return null;

			// double and decimal are converted directly; other types, including float and int, go
			// through their text and a current-culture parse.
			if (o.GetType() == typeof(double)) return (double?)o;
			else if (o.GetType() == typeof(decimal)) return Convert.ToDouble(o);

			double d1;
			bool success = double.TryParse(o.ToString(), out d1);
			if (success) return d1;
			else return null;
		}

		// Number checkers.
		internal static double? AeToDouble(string s)
		{
			if (s == null) return null;

			double d1;
			bool success = double.TryParse(s, out d1);
			if (success) return d1;
			else return null;
		}

		internal static double? AeToDouble(string s, System.Globalization.NumberFormatInfo nfi)
		{
			if (s == null) return null;

			double d1;
			// NumberStyles.Any accepts signs, group separators, currency symbols and exponents as
			// nfi defines them.
			bool success = double.TryParse(s, System.Globalization.NumberStyles.Any, nfi, out d1);
			if (success) return d1;
			else return null;
		}

		// Convert an excel column name into the corresponding 0-based index. 
		internal static int AeColumnToIndex(string s)
		{
			// "A" gives 0 and "AB" gives 27.
			return AeColumnToNumber(s) - 1;
		}

		internal static int AeColumnToNumber(string cell)
		{
			int index = 0;
			// Reads letters as base-26 digits with A=1, rightmost lowest: "AB" is 1×26 + 2 = 28
			// and "ZZZ" is 18278. Names over three characters return 0, other characters give
			// values outside 1 to 26, and a null cell throws.
			string cellu = cell.ToUpper();

			if (cell.Length > 3) return 0;
			for (int i = cellu.Length - 1; i >= 0; i--)
			{
				char ch = cellu[i];
				int value = ch - 64;
				index += value * (int)Math.Pow(26, cellu.Length - (i + 1));
			}
			return index;
		}

		// Convert an index to the corresponding letters.
		internal static string IndexToLetters(int index)
		{
			return AeNumberToLetters(index + 1);
		}

		internal static string AeNumberToLetters(int index)
		{
			string letters = string.Empty;
			decimal m2 = index;

			while (m2 > 0)
			{
				// Bijective base 26: 28 gives (28-1)%26 = 1, so 'B', then (28-2)/26 = 1, which
				// gives 'A', so "AB". Zero or a negative number returns an empty string.
				decimal ratio = (m2 - new decimal(1)) % (new decimal(26));
				char remainder = (char)((int)ratio + 65);
				letters = remainder + letters;
				m2 = (m2 - (ratio + new decimal(1))) / (new decimal(26));
			}
			return letters;
		}

		// Whether a text is a number in the current culture.
		internal static bool AeIsNumber(string s) => double.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out _);

		// Value is numeric and does not commence with a leading zero.
		internal static bool AeIsPlainNumber(string s, System.Globalization.NumberFormatInfo nfi)
		{
			if (string.IsNullOrEmpty(s)) return false;

			double d1;
			bool success = double.TryParse(s, System.Globalization.NumberStyles.Any, nfi, out d1);
			// "007" parses to 7 but starts with '0', so it is rejected; "0" and "0.5" stay valid
			// because they are below 1. A failed parse leaves 0, so only success decides then.
			if (s[0] == '0' && d1 >= 1) return false;
			return success;
		}

		// Clone the merged table.
		internal static List<string> Clone(List<string> table)
		{
			// Strings cannot change, so copying the references gives an independent list.
			List<string> tableClone = new List<string>();
			foreach (string s in table)
			{
				tableClone.Add(s);
			}
			return tableClone;
		}

		/// <summary>
		/// Copies each inner list, so changes to the clone's rows do not reach the source.
		/// </summary>
		internal static List<List<string>> Clone(List<List<string>> wb)
		{
			List<List<string>> wbClone = new List<List<string>>();
			foreach (List<string> table in wb)
			{
				List<string> tableClone = new List<string>();
				foreach (string s in table)
				{
					tableClone.Add(s);
				}
				wbClone.Add(tableClone);
			}
			return wbClone;
		}

		/// <summary>
		/// Part of a reference before the '!'.
		/// </summary>
		/// <param name="src"></param>
		/// <returns></returns>
		internal static string AeRangeSheet(string src)
		{
			// Removes every AeStrings[47] occurrence, then keeps what precedes the first '!', e.g.
			// "Sheet1!A1" gives "Sheet1" when it holds no AeStrings[47]; without '!' the whole
			// trimmed text comes back, and null or blank gives "".
			string trimmed = src?.Trim().Replace(AeStrings[47], string.Empty);
			if (string.IsNullOrEmpty(trimmed)) return string.Empty;
			if (trimmed.Contains('!'))
			{
				trimmed = trimmed.Substring(0, trimmed.IndexOf('!'));
			}
			return trimmed;
		}

		/// <summary>
		/// Part of a reference after the '!', upper case.
		/// </summary>
		/// <param name="src"></param>
		/// <returns></returns>
		internal static string AeRangeAddress(string src)
		{
			// Removes AeStrings[48], uppercases, and keeps what follows the first '!', e.g.
			// "Data!a1:b2" gives "A1:B2"; without '!' the whole uppercased text is returned.
			string trimmed = src?.Trim()?.Replace(AeStrings[48], string.Empty)?.ToUpper();
			if (string.IsNullOrEmpty(trimmed)) return string.Empty;
			if (trimmed.Contains('!'))
			{
				trimmed = trimmed.Substring(trimmed.IndexOf('!') + 1);
			}
			return trimmed;
		}

		// Test if a string looks like an error message.
		internal static bool AeIsErrorMessage(string p)
		{
			// True only when both the AeStrings[49] prefix and the AeStrings[50] suffix are
			// present; null gives false.
			if (p != null && p.StartsWith(AeStrings[49]) && p.EndsWith(AeStrings[50])) {
				return true;
			}
			else return false;
		}

		// Manufacture an error table.
		internal static aeTable AeErrorTable(string err)
		{
			// A null error yields an empty table. Multi-line text is split into one value per line
			// and added as a single column with AeStrings[51], and the first line becomes
			// AeErrorText.
			aeTable aetable = new aeTable();
			if (err == null) return aetable;
			string[] content = new string[1];
			if (err.Contains(Environment.NewLine)) {
				content = err.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
			} else {
				content[0] = err;
			}
			aetable.addColumn(content, AeStrings[51]);
			aetable.AeErrorText = content[0];
			return aetable;
		}

		internal static ColumnTable AeErrorListTable(string err)
		{
			// Same as AeErrorTable, but builds a ColumnTable from a list.
			ColumnTable aetable = new ColumnTable();
			if (err == null) return aetable;
			List<string> content = new List<string>();
			if (err.Contains(Environment.NewLine)) {
				content.AddRange(err.Split(new string[] { Environment.NewLine }, StringSplitOptions.None));
			} else
			{
				content.Add(err);
			}
			aetable.addColumn(content, AeStrings[51]);
			aetable.AeErrorText = content[0];
			return aetable;
		}

		// Perform various shutdown tasks.
		internal static void AeShutdown()
		{
			// Close the HttpListener if it was opened.
			try
			{
				// Aborts the listener and disposes the shared client and its handler; after this
				// the HTTP helpers can no longer send, which is why Closing calls it last.
				if (AeHttpListener != null) AeHttpListener.Abort();
			}
			catch { }

			// Clean up HttpClient objects.
			try
			{
				if (AeHttpClient != null) AeHttpClient.Dispose();
			}
			catch { }

			try
			{
				if (AeTimeoutHandler != null) AeTimeoutHandler.Dispose();
			}
			catch { }
		}


		// Gets user defined information from the user config file.
		internal static Dictionary<string, string> AeUserConfigRead(string fileName)
		{
			// Returns an empty dictionary when no user folder is set or the file is missing. Each
			// line with '=' is split at its first '='.
			Dictionary<string, string> result = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(AeUserFolder)) return result;

			bool rewrite = false;
			if (AeFileExists(AePath(AeUserFolder, fileName)))
			{
				List<string> content = AeFileReadContent(AePath(AeUserFolder, fileName));
				foreach (string s in content)
				{
					if (!string.IsNullOrEmpty(s) && s.IndexOf('=') > -1)
					{
						string key = s.Substring(0, s.IndexOf('='));
						// Empty keys and keys starting with AeStrings[52] get AeStrings[53] in
						// front, and a repeated key gets AeStrings[54] appended until it is
						// unique; such changes, like dropped lines without '=', make the file be
						// rewritten in the adjusted form.
						if (string.IsNullOrEmpty(key) || key.StartsWith(AeStrings[52]))
						{
							key = AeStrings[53] + key;
							rewrite = true;
						}
						string value = s.Substring(s.IndexOf('=') + 1);
						while (result.ContainsKey(key))
						{
							key += AeStrings[54];
							rewrite = true;
						}
						result.Add(key, value);
					}
					else rewrite = true;
				}

				if (rewrite) AeUserConfigWrite(fileName, result);
			}
			return result;
		}

		// Writes user defined information to the user config file.
		internal static bool AeUserConfigWrite(string fileName, Dictionary<string, string> kvp)
		{
			if (string.IsNullOrEmpty(AeUserFolder)) return false;

			List<string> content = new List<string>();
			foreach (string key in kvp.Keys)
			{
				// Writes one key=value line per entry in the dictionary's enumeration order,
				// replacing the file.
				content.Add(key + "=" + kvp[key]);
			}
			return AeFileWriteContent(AePath(AeUserFolder, fileName), content);
		}

		// Decrypts a string.
		internal static string AeDecrypt(string Input)
		{
			if (string.IsNullOrEmpty(Input)) return string.Empty;
			string plaintext = null;

			string keyBase64 = "bB85kpDsr97g+tSTlOMi4tTqRiAqwRwx54LROSwmL+o";
			string ivBase64 = "Kl0Gp1O1j89t9UZRZNMqlg";

			try
			{
				// The key and IV texts lack base64 padding, so '=' and '==' are added before
				// decoding; the first 32 bytes become the AES-256 key and the first 16 the IV.
				byte[] keyBytesWrong = Convert.FromBase64String(keyBase64 + "=");
				byte[] keyBytesRight = new byte[32];
				Array.Copy(keyBytesWrong, 0, keyBytesRight, 0, 32);
				byte[] ivBytesWrong = Convert.FromBase64String(ivBase64 + "==");
				byte[] ivBytesRight = new byte[16];
				Array.Copy(ivBytesWrong, 0, ivBytesRight, 0, 16);
				
				using (var aesObj = Aes.Create())
				{
					// CBC with the default PKCS7 padding; a wrong key, bad padding or invalid
					// base64 lands in the catch and yields an empty string rather than null.
					aesObj.Mode = CipherMode.CBC;
					aesObj.Key = keyBytesRight;
					aesObj.IV = ivBytesRight;

					var decryptor = aesObj.CreateDecryptor();

					using (var memoryStream = new MemoryStream())
					{
						using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Write))
						{
							var encryptedBytes = Convert.FromBase64String(Input);
							cryptoStream.Write(encryptedBytes, 0, encryptedBytes.Length);
							cryptoStream.FlushFinalBlock();

							var result = memoryStream.ToArray();

							plaintext = Encoding.UTF8.GetString(result, 0, result.Length);
						}
					}
				}
			}
			catch { }
			return plaintext ?? string.Empty;
		}

		// Encrypts a string.
		internal static string AeEncrypt(string Input)
		{
			if (string.IsNullOrEmpty(Input)) return string.Empty;
			string base64EncodedCipherText = null;
			
			// Uses the same padding and byte counts as AeDecrypt, but the key is AeStrings[55] +
			// AeStrings[56] and the IV AeStrings[57]; any failure gives an empty string.
			string keyBase64 = AeStrings[55] + AeStrings[56];
			string ivBase64 = AeStrings[57];
			
			try
			{
				byte[] keyBytesWrong = Convert.FromBase64String(keyBase64 + "=");
				byte[] keyBytesRight = new byte[32];
				Array.Copy(keyBytesWrong, 0, keyBytesRight, 0, 32);
				byte[] ivBytesWrong = Convert.FromBase64String(ivBase64 + "==");
				byte[] ivBytesRight = new byte[16];
				Array.Copy(ivBytesWrong, 0, ivBytesRight, 0, 16);
				
				using (var aesObj = Aes.Create())
				{
					aesObj.Mode = CipherMode.CBC;
					aesObj.Key = keyBytesRight;
					aesObj.IV = ivBytesRight;

					var encryptor = aesObj.CreateEncryptor();

					using (var memoryStream = new MemoryStream())
					{
						using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
						{
							var encryptedBytes = Encoding.UTF8.GetBytes(Input);
							cryptoStream.Write(encryptedBytes, 0, encryptedBytes.Length);
							cryptoStream.FlushFinalBlock();

							var cipherTextBytes = memoryStream.ToArray(); // Encrypted bytes

							base64EncodedCipherText = Convert.ToBase64String(cipherTextBytes, 0, cipherTextBytes.Length);
						}
					}
				}
			}
			catch { }
			return base64EncodedCipherText ?? string.Empty;
		}
		// Create a random string.
		internal static string AeRandomString(uint length)
		{
			var csp = RandomNumberGenerator.Create();
			byte[] octets = new byte[length];

			// Fills length bytes with nonzero random values; the text is about 4/3 as long, e.g.
			// 32 bytes give 43 characters once padding is stripped.
			csp.GetNonZeroBytes(octets);
			return AeBase64UrlSafe(octets);
		}

		internal static byte[] AeSha256Bytes(string verifier)
		{
			// ASCII encoding turns characters outside ASCII into '?', so such input hashes
			// differently from its UTF-8 form.
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(verifier);
			SHA256 sha256 = SHA256.Create();
			return sha256.ComputeHash(bytes);
		}


		// base64-urlsafe encoded bytes.  Strip '=' chars, replace '+' with '-' and '/' with '_'. 
		internal static string AeBase64UrlSafe(byte[] input)
		{
			// AeStrings[58] becomes '-', '/' becomes '_' and padding is removed.
			string base64_urlsafe = Convert.ToBase64String(input);
			base64_urlsafe = base64_urlsafe.Replace(AeStrings[58], "-");
			base64_urlsafe = base64_urlsafe.Replace('/', '_');
			base64_urlsafe = base64_urlsafe.Replace("=", string.Empty);
			return base64_urlsafe;
		}

		/// <summary>
		/// Run an HTTP Request and collect a string result.
		/// </summary>
		/// <param name="httpMethod">GET or POST.</param>
		/// <param name="url"></param>
		/// <param name="authorizationHeader"></param>
		/// <param name="headers"></param>
		/// <param name="contentType"></param>
		/// <param name="contentBody"></param>
		/// <param name="decompress"></param>
		/// <returns></returns>
		internal static Task<string> AeHttpRequestWithDefaults(string httpMethod, string url, string authorizationHeader = null, NameValueCollection headers = null,
			string contentType = null, string contentBody = null, bool decompress = false, int timeout = 100, CancellationTokenSource cts = null)
			=> AeHttpRequest(httpMethod, url, authorizationHeader, headers, contentType, contentBody, decompress, timeout, cts);
		/// <summary>
		/// Returns text in every case: null if already cancelled, AeStrings[0] if cancelled during
		/// the call, the body on success, an error string on exceptions, or otherwise a condensed
		/// status line with the body. The optional-parameter overload above only forwards here.
		/// </summary>
		internal static async Task<string> AeHttpRequest(
			string httpMethod, string url,
			string authorizationHeader, NameValueCollection headers,
			string contentType, string contentBody,
			bool decompress, int timeoutSecs, CancellationTokenSource cts)
		{
			if (cts.IsCancellationRequested) return null;

			decompress = false;

			GResult result = new GResult();

			// Path and query canonicalization is disabled, so the url goes out as given, with
			// escapes such as %2F kept.
			var uri = new Uri(url, new UriCreationOptions { DangerousDisablePathAndQueryCanonicalization = true });

			try
			{
				HttpMethod method;
				// Known verbs map to HttpMethod instances, compared without case; any other verb
				// is sent in upper case.
				if (httpMethod.Equals(GET, StringComparison.OrdinalIgnoreCase))
					method = HttpMethod.Get;
				else if (httpMethod.Equals(DELETE, StringComparison.OrdinalIgnoreCase))
					method = HttpMethod.Delete;
				else if (httpMethod.Equals(HEAD, StringComparison.OrdinalIgnoreCase))
					method = HttpMethod.Head;
				else if (httpMethod.Equals(POST, StringComparison.OrdinalIgnoreCase))
					method = HttpMethod.Post;
				else if (httpMethod.Equals(PUT, StringComparison.OrdinalIgnoreCase))
					method = HttpMethod.Put;
				else
					method = new HttpMethod(httpMethod.ToUpper());

				var request = new HttpRequestMessage(method, uri);
				// A TimeoutException caught below reports this value as AeStrings[63] + seconds +
				// AeStrings[64], e.g. with 100.
				request.SetTimeout(TimeSpan.FromSeconds(timeoutSecs));

				if (headers != null && headers.Count > 0)
				{
					for (int i = 0; i < headers.Count; i++)
					{
						// Headers.Add throws for content headers such as Content-Type, which must
						// come through contentType instead.
						request.Headers.Add(headers.GetKey(i), headers.Get(i));
					}
				}

				if (!string.IsNullOrEmpty(authorizationHeader))
				{
					// Callers pass the authorization value encrypted; it is decrypted here and
					// placed after AeStrings[60].
					request.Headers.Add(AeStrings[59], AeStrings[60] + AeDecrypt(authorizationHeader));
				}

				if (decompress)
				{
					request.Headers.Add(AeStrings[61], AeStrings[62]);
				}

				// specify content type if necessary (and encode the content).
				if (!string.IsNullOrEmpty(contentBody))
					request.Content = new StringContent(contentBody, Encoding.UTF8, contentType);

				// ResponseHeadersRead returns once headers arrive, and the body is read inside the
				// using block before the response is disposed.
				using (var response = await AeHttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cts.Token))
				{
					if (cts.IsCancellationRequested)
					{
						result.IsSuccessStatusCode = false;
						result.Content = AeStrings[0];
					}
					else
					{
						result.IsSuccessStatusCode = response.IsSuccessStatusCode;
						result.StatusCode = (int)response.StatusCode;
						result.ReasonPhrase = response.ReasonPhrase;

						if (response.Content != null)
						{
							if (decompress &&
								response.Content.Headers.ContentEncoding.Any(x => x == AeStrings[62]))
							{
								using (var s = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
								using (var ds = new GZipStream(s, CompressionMode.Decompress))
								using (var sr = new StreamReader(ds))
								{
									result.Content = sr.ReadToEnd();
								}
							}
							else
							{
								result.Content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
							}
						}
					}
				}
			}
			catch (System.TimeoutException)
			{
				result.IsSuccessStatusCode = false;
				result.ExceptionMessage = AeStrings[63] + timeoutSecs.ToString() + AeStrings[64];
			}
			catch (HttpRequestException e)
			{
				result.IsSuccessStatusCode = false;
				// Reports the inner exception's message, which is empty when there is none.
				result.ExceptionMessage = AeErrorPrefix + AeContinuation + e.InnerException?.Message;
			}
			catch (System.Exception e)
			{
				result.IsSuccessStatusCode = false;
				result.ExceptionMessage = AeErrorPrefix + AeContinuation + e?.Message;
			}

			// Checked after the catches, so a cancelled call returns AeStrings[0] even when an
			// exception message was recorded.
			if (cts.IsCancellationRequested)
			{
				return AeStrings[0];
			}

			if (result.IsSuccessStatusCode)
			{
				return result.Content;
			}
			else if (!string.IsNullOrEmpty(result.ExceptionMessage))
			{
				return result.ExceptionMessage;
			}
			// else error contains statuscode reasonphrase
			string err = result.Content.Replace('\n', ' ').Replace("\r", string.Empty);
			// remove redundant whitespace.
			for (; err.Contains(new string(' ', 2)); err = err.Replace(new string(' ', 2), " ")) { }
			// take the starting and ending 300 characters.
			if (err.Length > 610) err = err.Substring(0, 300) + AeStrings[65] + err.Substring(err.Length - 300);
			// For a failed status without exception, the body is flattened to one line, runs of
			// spaces are collapsed, and a body over 610 characters keeps its first and last 300
			// around AeStrings[65]; e.g. 1000 characters keep 600. The result is AeStrings[66],
			// status code, reason phrase, AeContinuation and that text.
			string status = AeStrings[66] + result.StatusCode.ToString() + " " + result.ReasonPhrase + AeContinuation;
			return status + err;
		}

		/// <summary>
		/// Run an HTTP Request and collect a string result, logging the exchange in debug mode.
		/// </summary>
		/// <param name="httpMethod">GET or POST.</param>
		/// <param name="url"></param>
		/// <param name="authorizationHeader"></param>
		/// <param name="headers"></param>
		/// <param name="contentType"></param>
		/// <param name="contentBody"></param>
		/// <param name="decompress"></param>
		/// <returns></returns>
		internal static async Task<string> AeHttpRequest(string httpMethod, string url,
			string authorizationHeader, NameValueCollection headers,
			string contentType, string contentBody,
			bool decompress, int timeoutSecs, string debugFile, CancellationTokenSource cts)
		{
			// Same as the overload above, plus logging to debugFile + AeStrings[67] in
			// AeTempFolder when AeDebugMode is set; unlike AeHttpRequestResult it logs even when
			// debugFile is empty.
			if (cts.IsCancellationRequested) return null;

			decompress = false;

			GResult result = new GResult();

			var uri = new Uri(url, new UriCreationOptions { DangerousDisablePathAndQueryCanonicalization = true });

			try
			{
				HttpMethod method;
				if (httpMethod.Equals(GET, StringComparison.OrdinalIgnoreCase))
					method = HttpMethod.Get;
				else if (httpMethod.Equals(DELETE, StringComparison.OrdinalIgnoreCase))
					method = HttpMethod.Delete;
				else if (httpMethod.Equals(HEAD, StringComparison.OrdinalIgnoreCase))
					method = HttpMethod.Head;
				else if (httpMethod.Equals(POST, StringComparison.OrdinalIgnoreCase))
					method = HttpMethod.Post;
				else if (httpMethod.Equals(PUT, StringComparison.OrdinalIgnoreCase))
					method = HttpMethod.Put;
				else
					method = new HttpMethod(httpMethod.ToUpper());

				var request = new HttpRequestMessage(method, uri);
				request.SetTimeout(TimeSpan.FromSeconds(timeoutSecs));

				if (headers != null && headers.Count > 0)
				{
					for (int i = 0; i < headers.Count; i++)
					{
						request.Headers.Add(headers.GetKey(i), headers.Get(i));
					}
				}

				if (!string.IsNullOrEmpty(authorizationHeader))
				{
					request.Headers.Add(AeStrings[59], AeStrings[60] + AeDecrypt(authorizationHeader));
				}

				if (decompress)
				{
					request.Headers.Add(AeStrings[61], AeStrings[62]);
				}

				// specify content type if necessary (and encode the content).
				if (!string.IsNullOrEmpty(contentBody))
					request.Content = new StringContent(contentBody, Encoding.UTF8, contentType);

				// Log the HttpRequest.
				if (AeDebugMode)
				{
					try {
						if (request?.ToString() != null) {
							string[] lines = request.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
							for (int i = 0; i < lines.Length; i++) {
								if (!string.IsNullOrEmpty(lines[i])) {
									if (!string.IsNullOrEmpty(authorizationHeader)) {
										// The decrypted authorization value is replaced by
										// AeStrings[65] in each logged request line and in the
										// logged body.
										lines[i] = lines[i].Replace(AeDecrypt(authorizationHeader), AeStrings[65]);
									}
								}
							}
							// The request log overwrites the file, so each call starts a fresh log
							// that later entries append to.
							AeFileOverwrite(AePath(AeTempFolder, debugFile + AeStrings[67]), string.Join(Environment.NewLine, lines) + Environment.NewLine);
							if (!string.IsNullOrEmpty(contentBody)) {
								string temp = contentBody;
								if (!string.IsNullOrEmpty(authorizationHeader)) {
									temp = temp.Replace(AeDecrypt(authorizationHeader), AeStrings[65]);
								}
								AeFileAppend(AePath(AeTempFolder, debugFile + AeStrings[67]), AeStrings[68] + Environment.NewLine + temp + Environment.NewLine);
							}
						}
						AeFileAppend(AePath(AeTempFolder, debugFile + AeStrings[67]), Environment.NewLine);
					}
					catch { }
				}

				using (var response = await AeHttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cts.Token))
				{
					if (cts.IsCancellationRequested)
					{
						result.IsSuccessStatusCode = false;
						result.Content = AeStrings[0];
					}
					else
					{
						result.IsSuccessStatusCode = response.IsSuccessStatusCode;
						result.StatusCode = (int)response.StatusCode;
						result.ReasonPhrase = response.ReasonPhrase;

						if (response.Content != null)
						{
							if (decompress &&
								response.Content.Headers.ContentEncoding.Any(x => x == AeStrings[62]))
							{
								using (var s = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
								using (var ds = new GZipStream(s, CompressionMode.Decompress))
								using (var sr = new StreamReader(ds))
								{
									result.Content = sr.ReadToEnd();
								}
							}
							else
							{
								result.Content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
							}
						}
					}
				}
			}
			catch (System.TimeoutException)
			{
				result.IsSuccessStatusCode = false;
				result.ExceptionMessage = AeStrings[63] + timeoutSecs.ToString() + AeStrings[64];
			}
			catch (HttpRequestException e)
			{
				result.IsSuccessStatusCode = false;
				result.ExceptionMessage = AeErrorPrefix + AeContinuation + e.InnerException?.Message;
			}
			catch (System.Exception e)
			{
				result.IsSuccessStatusCode = false;
				result.ExceptionMessage = AeErrorPrefix + AeContinuation + e?.Message;
			}

			if (cts.IsCancellationRequested)
			{
				if (AeDebugMode && !string.IsNullOrEmpty(debugFile)) AeFileAppend(AePath(AeTempFolder, debugFile + AeStrings[67]), AeStrings[0]);
				return AeStrings[0];
			}

			// Log the results.
			if (AeDebugMode)
			{
				// Status, reason, exception text and body are appended after the exchange, whether
				// it succeeded or not.
				AeFileAppend(AePath(AeTempFolder, debugFile + AeStrings[67]), AeStrings[69] + result.StatusCode.ToString() + Environment.NewLine);
				AeFileAppend(AePath(AeTempFolder, debugFile + AeStrings[67]), AeStrings[70] + result.ReasonPhrase + Environment.NewLine);
				AeFileAppend(AePath(AeTempFolder, debugFile + AeStrings[67]), AeStrings[71] + result.ExceptionMessage + Environment.NewLine);
				AeFileAppend(AePath(AeTempFolder, debugFile + AeStrings[67]), AeStrings[68] + Environment.NewLine + result.Content);
			}

			if (result.IsSuccessStatusCode)
			{
				return result.Content;
			}
			else if (!string.IsNullOrEmpty(result.ExceptionMessage))
			{
				return result.ExceptionMessage;
			}
			// else error contains statuscode reasonphrase
			string err = result.Content.Replace('\n', ' ').Replace("\r", string.Empty);
			// remove redundant whitespace.
			for (; err.Contains(new string(' ', 2)); err = err.Replace(new string(' ', 2), " ")) { }
			// take the starting and ending 300 characters.
			if (err.Length > 610) err = err.Substring(0, 300) + AeStrings[65] + err.Substring(err.Length - 300);
			string status = AeStrings[66] + result.StatusCode.ToString() + " " + result.ReasonPhrase + AeContinuation;
			return status + err;
		}

		/// <summary>
		/// Run an HTTP Request and collect the full result.
		/// </summary>
		/// <param name="httpMethod">GET or POST.</param>
		/// <param name="url"></param>
		/// <param name="authorizationHeader"></param>
		/// <param name="headers"></param>
		/// <param name="contentType"></param>
		/// <param name="contentBody"></param>
		/// <param name="decompress"></param>
		/// <returns></returns>
		internal static async Task<GResult> AeHttpRequestResult(
			string httpMethod, string url,
			string authorizationHeader, NameValueCollection headers,
			string contentType, string contentBody,
			bool decompress, int timeoutSecs, string debugFile, CancellationTokenSource cts)
		{
			// Returns the whole GResult so callers read StatusCode, Content and ExceptionMessage
			// separately; a source already cancelled returns a fresh, unfilled result.
			GResult result = new GResult();
			if (cts.IsCancellationRequested) return result;

			decompress = false;

			var uri = new Uri(url, new UriCreationOptions { DangerousDisablePathAndQueryCanonicalization = true });

			try
			{
				HttpMethod method;
				if (httpMethod.Equals(GET, StringComparison.OrdinalIgnoreCase))
					method = HttpMethod.Get;
				else if (httpMethod.Equals(DELETE, StringComparison.OrdinalIgnoreCase))
					method = HttpMethod.Delete;
				else if (httpMethod.Equals(HEAD, StringComparison.OrdinalIgnoreCase))
					method = HttpMethod.Head;
				else if (httpMethod.Equals(POST, StringComparison.OrdinalIgnoreCase))
					method = HttpMethod.Post;
				else if (httpMethod.Equals(PUT, StringComparison.OrdinalIgnoreCase))
					method = HttpMethod.Put;
				else
					method = new HttpMethod(httpMethod.ToUpper());

				var request = new HttpRequestMessage(method, uri);
				request.SetTimeout(TimeSpan.FromSeconds(timeoutSecs));

				if (headers != null && headers.Count > 0)
				{
					for (int i = 0; i < headers.Count; i++)
					{
						request.Headers.Add(headers.GetKey(i), headers.Get(i));
					}
				}

				if (!string.IsNullOrEmpty(authorizationHeader))
				{
					request.Headers.Add(AeStrings[59], AeStrings[60] + AeDecrypt(authorizationHeader));
				}

				if (decompress)
				{
					request.Headers.Add(AeStrings[61], AeStrings[62]);
				}

				// specify content type if necessary (and encode the content).
				if (!string.IsNullOrEmpty(contentBody))
					request.Content = new StringContent(contentBody, Encoding.UTF8, contentType);

				// Log the HttpRequest.
				if (AeDebugMode && !string.IsNullOrEmpty(debugFile))
				{
					try {
						if (request?.ToString() != null) {
							string[] lines = request.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
							for (int i = 0; i < lines.Length; i++) {
								if (!string.IsNullOrEmpty(lines[i])) {
									if (!string.IsNullOrEmpty(authorizationHeader)) {
										lines[i] = lines[i].Replace(AeDecrypt(authorizationHeader), AeStrings[65]);
									}
								}
							}
							AeFileOverwrite(AePath(AeTempFolder, debugFile + AeStrings[67]), string.Join(Environment.NewLine, lines) + Environment.NewLine);
							if (!string.IsNullOrEmpty(contentBody)) {
								string temp = contentBody;
								if (!string.IsNullOrEmpty(authorizationHeader)) {
									temp = temp.Replace(AeDecrypt(authorizationHeader), AeStrings[65]);
								}
								AeFileAppend(AePath(AeTempFolder, debugFile + AeStrings[67]), AeStrings[68] + Environment.NewLine + temp + Environment.NewLine);
							}
						}
						AeFileAppend(AePath(AeTempFolder, debugFile + AeStrings[67]), Environment.NewLine);
					}
					catch { }
				}

				// Without a completion option the whole body is buffered before SendAsync
				// completes.
				var response = await AeHttpClient.SendAsync(request, cts.Token);

				if (cts.IsCancellationRequested)
				{
					result.IsSuccessStatusCode = false;
					result.Content = AeStrings[0];
				}
				else
				{
					result.IsSuccessStatusCode = response.IsSuccessStatusCode;
					result.StatusCode = (int)response.StatusCode;
					result.ReasonPhrase = response.ReasonPhrase;

					if (decompress &&
						response.Content.Headers.ContentEncoding.Any(x => x == AeStrings[62]))
					{
						using (var s = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
						using (var ds = new GZipStream(s, CompressionMode.Decompress))
						using (var sr = new StreamReader(ds))
						{
							result.Content = sr.ReadToEnd();
						}
					}
					else
					{
						result.Content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					}
				}
			}
			catch (System.TimeoutException)
			{
				result.IsSuccessStatusCode = false;
				result.ExceptionMessage = AeStrings[63] + timeoutSecs.ToString() + AeStrings[64];
			}
			catch (HttpRequestException e)
			{
				result.IsSuccessStatusCode = false;
				result.ExceptionMessage = AeErrorPrefix + AeContinuation + e.InnerException?.Message;
			}
			catch (System.Exception e)
			{
				result.IsSuccessStatusCode = false;
				result.ExceptionMessage = AeErrorPrefix + AeContinuation + e?.Message;
			}

			// Cancellation overrides any earlier outcome by setting ExceptionMessage to
			// AeStrings[0].
			if (cts.IsCancellationRequested)
			{
				result.IsSuccessStatusCode = false;
				result.ExceptionMessage = AeStrings[0];
			}

			// Log the results.
			if (AeDebugMode && !string.IsNullOrEmpty(debugFile))
			{
				// Logs only when a debug file name is given.
				AeFileAppend(AePath(AeTempFolder, debugFile + AeStrings[67]), AeStrings[69] + result.StatusCode.ToString() + Environment.NewLine);
				AeFileAppend(AePath(AeTempFolder, debugFile + AeStrings[67]), AeStrings[70] + result.ReasonPhrase + Environment.NewLine);
				AeFileAppend(AePath(AeTempFolder, debugFile + AeStrings[67]), AeStrings[71] + result.ExceptionMessage + Environment.NewLine);
				AeFileAppend(AePath(AeTempFolder, debugFile + AeStrings[67]), AeStrings[68] + Environment.NewLine + result.Content);
			}

			return result;
		}

		/// <summary>
		/// Post multipart form data and return the response body.
		/// </summary>
		/// <param name="url"></param>
		/// <param name="headers"></param>
		/// <param name="content"></param>
		/// <param name="cts"></param>
		/// <returns></returns>
		internal static async Task<string> AeHttpPostMultipart(string url, NameValueCollection headers,
			MultipartFormDataContent content, CancellationTokenSource cts)
		{
			// Sends the prepared multipart content as a POST and returns the body whatever the
			// status code; exceptions become AeErrorPrefix strings and cancellation after sending
			// gives AeStrings[0].
			if (cts.IsCancellationRequested) return null;

			var uri = new Uri(url, new UriCreationOptions { DangerousDisablePathAndQueryCanonicalization = true });

			try
			{
				var request = new HttpRequestMessage(HttpMethod.Post, uri);

				request.Content = content;

				if (headers != null && headers.Count > 0)
				{
					for (int i = 0; i < headers.Count; i++)
					{
						request.Headers.Add(headers.GetKey(i), headers.Get(i));
					}
				}

				using var response = await AeHttpClient.SendAsync(request, cts.Token).ConfigureAwait(false);

				if (cts.IsCancellationRequested) return AeStrings[0];

				return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
			}
			catch (HttpRequestException e)
			{
				return AeErrorPrefix + AeContinuation + e.InnerException?.Message;
			}
			catch (System.Exception e)
			{
				return AeErrorPrefix + AeContinuation + e?.Message;
			}
		}

		// Read a csv.zip file from URL.
		internal static async Task<List<string>> AeReadZippedCsv(string url, string filePrefix, CancellationTokenSource cts)
		{
			if (cts.IsCancellationRequested) return new List<string>();

			List<string> result;
			try
			{
				// Leftovers are deleted first because FileMode.CreateNew and ExtractToFile without
				// overwrite both throw when the file already exists.
				if (AeFileExists(filePrefix + AeStrings[72])) AeFileDelete(filePrefix + AeStrings[72]);
				if (AeFileExists(filePrefix + AeStrings[73])) AeFileDelete(filePrefix + AeStrings[73]);

				var uri = new Uri(url);
				// The archive is saved as filePrefix + AeStrings[72], each entry whose name ends
				// with AeStrings[73] is extracted to filePrefix + AeStrings[73], and that file's
				// lines are returned before both files are deleted; any failure returns an empty
				// list.
				using var response = await AeHttpClient.GetAsync(uri);

				using (var fs = new System.IO.FileStream(filePrefix + AeStrings[72], FileMode.CreateNew))
				{
					await response.Content.CopyToAsync(fs);
				}

				// Extract the ZIP.
				using (ZipArchive archive = ZipFile.OpenRead(filePrefix + AeStrings[72]))
				{
					foreach (ZipArchiveEntry entry in archive.Entries)
					{
						if (entry.FullName.EndsWith(AeStrings[73], StringComparison.OrdinalIgnoreCase))
						{
							entry.ExtractToFile(filePrefix + AeStrings[73]);
						}
					}
				}

				// Get a CSV stream.
				result = AeFileReadContent(filePrefix + AeStrings[73]);

				// Clean up.
				if (AeFileExists(filePrefix + AeStrings[72])) AeFileDelete(filePrefix + AeStrings[72]);
				if (AeFileExists(filePrefix + AeStrings[73])) AeFileDelete(filePrefix + AeStrings[73]);
			}
			catch
			{
				result = new List<string>();
			}
			return result;
		}

		internal static string AeStartListener()
		{
			// Returns null where HttpListener is unsupported or when starting fails.
			if (!HttpListener.IsSupported)
			{
				return null;
			}
			try
			{
				// Any earlier listener is aborted first so its prefix is free; the new one listens
				// on AeStrings[74], and AeStrings[75] is returned once it is listening.
				if (AeHttpListener != null)
				{
					AeHttpListener.Abort();
				}
				AeHttpListener = new HttpListener();
				AeHttpListener.Prefixes.Add(AeStrings[74]);
				AeHttpListener.Start();
				if (AeHttpListener.IsListening) return AeStrings[75];
				AeHttpListener.Stop();
			}
			catch (Exception e)
			{
				AeToast(AeStrings[76], e);
			}
			return null;
		}

		// Find a port that is currently unused.
		private static int AeFreePort()
		{
			// Port 0 lets the system choose a free loopback port; the listener is stopped before
			// returning, so the port is only known to have been free at that moment.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Wait for the browser callback and return its query string.
		/// </summary>
		/// <param name="cts"></param>
		/// <returns></returns>
		internal static async Task<NameValueCollection> AeListenForCallback(CancellationTokenSource cts)
		{
			if (cts.IsCancellationRequested) return null;

			NameValueCollection result;
			try
			{
				// Races the next request against a delay that ends only when cts is cancelled; if
				// the delay finishes first the result is an empty collection, not null.
				Task<HttpListenerContext> t = AeHttpListener.GetContextAsync();
				if (await Task.WhenAny(t, Task.Delay(-1, cts.Token)) != t)
				{
					// cancelled.
					return new NameValueCollection();
				}

				// t has completed at this point, so Result does not block.
				HttpListenerContext context = t.Result;
				var query = context.Request.QueryString;

				// We have everything we need so close down this window.
				HttpListenerResponse response = context.Response;
				// string.Format with no arguments still treats braces as format items, so the
				// combined response text must not contain unescaped '{' or '}'.
				string responseString = string.Format(AeStrings[77] + AeStrings[78] + AeStrings[79] + AeStrings[80]);
				byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
				response.ContentLength64 = buffer.Length;
				Stream output = response.OutputStream;
				// The response is written asynchronously and the listener is stopped and closed
				// after the write, so each AeStartListener serves one callback. The query is
				// returned without waiting for the write.
				Task writeResponseTask = output.WriteAsync(buffer, 0, buffer.Length).ContinueWith((task) =>
				{
					try
					{
						output.Close();

						Task.Delay(250);

						AeHttpListener.Stop();
						AeHttpListener.Close();
					}
					catch { }
				});

				result = query;
			}
			catch
			{
				// Exceptions, including a null AeHttpListener when AeStartListener was not called,
				// return null.
				result = null;
			}
			return result;
		}

		internal static void AeStopListener()
		{
			if (AeHttpListener != null)
			{
				AeHttpListener.Abort();
			}
		}

		// Check that the datetime is not in the future.
		internal static bool AeIsValidTimestamp(string value)
		{
			// Only a value that parses with format AeStrings[81] and lies at or after now is
			// invalid; empty or unparsable values count as valid.
			if (!string.IsNullOrEmpty(value))
			{
				try
				{
					DateTime result = DateTime.ParseExact(value, AeStrings[81], System.Globalization.CultureInfo.InvariantCulture);
					if (result >= DateTime.Now)
					{
						return false;
					}
				}
				catch { }
			}
			return true;
		}

		// Capture a value with a regex built from the key.
		internal static string AeRegexCapture(string key, string text)
		{
			// The key is inserted into the AeStrings[82] pattern unescaped, so regex
			// metacharacters in it change the pattern. Returns the AeStrings[83] group, or an
			// empty string without a match.
			Match m = Regex.Match(text, string.Format(AeStrings[82], key));
			return m.Success ? m.Groups[AeStrings[83]].Value : string.Empty;
		}

		// Returns a single JSON value for a key.
		internal static string AeJsonValue(string key, string text)
		{
			// Requires a two-row result with names in row 0 and values in row 1, and returns the
			// value under the first name equal to key; any other shape or no match gives null.
			object[,] result = AeJson.JsonDecode(text, string.Empty, key);
			if (result != null && result.GetLength(0) == 2)
			{
				for (int i = 0; i < result.GetLength(1); i++)
				{
					if (result[0, i].ToString() == key) return result[1, i].ToString();
				}
			}
			return null;
		}

		// Returns the first column of a decoded JSON from a parent key.
		internal static List<string> AeJsonList(string context, string text)
		{
			// Collects column 0 of every row, including row 0, when there are at least two rows;
			// otherwise null rather than an empty list.
			object[,] result = AeJson.JsonDecode(text, context);
			List<string> cached = new List<string>();
			if (result != null && result.GetLength(0) > 1)
			{
				for (int i = 0; i < result.GetLength(0); i++) cached.Add(result[i, 0]?.ToString());
				return cached;
			}
			else return null;
		}

		internal static string AeBase64UrlEncode(string s)
		{
			var plainTextBytes = Encoding.UTF8.GetBytes(s);
			// UTF-8 bytes as URL-safe base64 without padding, e.g. "a" gives "YQ".
			return Convert.ToBase64String(plainTextBytes).Replace('+', '-').Replace('/', '_').TrimEnd('=');
		}

		////--------------------------- url encoding ----------------------------  

		internal static string UrlEncode(string value)
		{
			// Same as the overload below with isUrlSafe false.
			return UrlEncode(value, false);
		}

		/// <summary>
		/// Returns url-encoded value for parameter.
		/// </summary>
		/// <param name="value">Value to encode.</param>
		/// <param name="isUrlSafe">If true, applies an additional replacement.</param>
		/// <returns>Returns url-encoded value for parameter.</returns>
		internal static string UrlEncode(string value, bool isUrlSafe)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}
			// Escapes every character except letters, digits and - _ . ~, e.g. "a b&c" gives
			// "a%20b%26c"; null or empty gives "".
			value = Uri.EscapeDataString(value);
			if (isUrlSafe)
			{
				// Replaces AeStrings[84] with AeStrings[58] in the escaped text.
				value = value.Replace(AeStrings[84], AeStrings[58]);
			}
			return value;
		}

		// Append a character as byte(s) to the buffer.
		internal static void UrlDecode_AppendCharAsByte(IList buf, char ch, System.Text.Encoding e)
		{
			// ASCII characters become one byte; others are encoded with e, which may give several
			// bytes.
			if (ch <= 0x007F)
				buf.Add((byte)ch);
			else
			{
				var wideBytes = e.GetBytes(new[] { ch });
				foreach (var wideByte in wideBytes)
					buf.Add(wideByte);
			}
		}

		/// <summary>
		/// Decodes a run of hex digits; returns -1 if any is invalid.
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		internal static int UrlDecode_DecodeFromHex(string str, int offset, int size)
		{
			// Reads size hex digits from offset, e.g. "2F" gives 2×16 + 15 = 47; a non-hex or
			// non-ASCII character gives -1. The caller keeps offset + size inside the string.
			int decodedInt = 0;
			for (int i = offset, end = offset + size; i < end; i++)
			{
				char ch = str[i];
				if (ch > 127) return -1;
				int curValue = UrlDecode_OffsetChar((byte)ch);
				if (curValue == -1) return -1;
				decodedInt = (decodedInt << 4) + curValue;
			}
			return decodedInt;
		}

		internal static int UrlDecode_OffsetChar(byte b)
		{
			char ch = (char)b;
			// Maps one hex digit of either case to 0 to 15, anything else to -1.
			if (ch >= '0' && ch <= '9')
				return ch - '0';
			else if (ch >= 'a' && ch <= 'f')
				return ch - 'a' + 10;
			else if (ch >= 'A' && ch <= 'F')
				return ch - 'A' + 10;
			else return -1;
		}

		internal static string UrlDecode(string str)
		{
			return UrlDecode(str, System.Text.Encoding.UTF8);
		}

		internal static string UrlDecode(string s, System.Text.Encoding e)
		{
			if (s == null) return null;
			// Text without '%' or '+' is returned as it is.
			if (!s.Contains('%') && !s.Contains('+')) return s;
			if (e == null) e = System.Text.Encoding.UTF8;

			long len = s.Length;
			var bytes = new System.Collections.ArrayList();
			int xchar;
			char ch;

			for (int i = 0; i < len; ++i)
			{
				ch = s[i];
				// A '%' needs two more characters after it and must not be followed by another
				// '%'; otherwise it is kept literally, so "50%" stays "50%".
				if (ch == '%' && i + 2 < len && s[i + 1] != '%')
				{
					if (s[i + 1] == 'u' && i + 5 < len)
					{
						// "%uXXXX" is read as one UTF-16 code unit, re-encoded with e, and five
						// more characters are skipped; bad digits keep the '%'.
						xchar = UrlDecode_DecodeFromHex(s, i + 2, 4);
						if (xchar != -1)
						{
							UrlDecode_AppendCharAsByte(bytes, (char)xchar, e);
							i += 5;
						}
						else
						{
							UrlDecode_AppendCharAsByte(bytes, '%', e);
						}
					}
					else if ((xchar = UrlDecode_DecodeFromHex(s, i + 1, 2)) != -1)
					{
						// "%2F" adds byte 47 directly and skips two characters, so multi-byte
						// sequences such as "%C3%A9" decode together when e is UTF-8. '+' becomes
						// a space, so "a%20b+c" gives "a b c".
						bytes.Add((byte)xchar);
						i += 2;
					}
					else UrlDecode_AppendCharAsByte(bytes, '%', e);
				}
				else if (ch == '+') UrlDecode_AppendCharAsByte(bytes, ' ', e);
				else UrlDecode_AppendCharAsByte(bytes, ch, e);
			}

			var buf = (byte[])bytes.ToArray(typeof(byte));

			return e.GetString(buf);
		}

		////////////////////////////////////////////////////////////////////////////////////////

		// Popup status message forwarding to the query window.
		internal static async void AeToast(string tag, Exception e)
		{
			await Task.Delay(1);
		}

		internal static async void AeToast(string tag, string err)
		{
			await Task.Delay(1);
		}

		/////////////////////////////////// date handling ////////////////////////////////////

		// Convert e.g. 18:30 to a TimeOnly object. 
		public static TimeOnly AeParseTime(string key)
		{
			// null gives 06:00 and "18:30" gives 18:30. An hour outside 0 to 23 resets to 6, so
			// "25:10" gives 06:10, but a failed parse sets the value to 0, so "x:15" gives 00:15
			// and "" gives 00:00.
			int hh = 6;
			int mm = 0;

			if (key != null)
			{
				string[] tokens = key.Split(':');
				if (tokens.Length != 0)
				{
					int.TryParse(tokens[0], out hh);
					if (tokens.Length > 1) int.TryParse(tokens[1], out mm);
				}
				if (hh < 0 || hh > 23) hh = 6;
				if (mm < 0 || mm > 59) mm = 0;
			}
			return new TimeOnly(hh, mm);
		}

	}
}
