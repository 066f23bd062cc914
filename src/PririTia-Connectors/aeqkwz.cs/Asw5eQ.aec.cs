using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

#pragma warning disable CS8629

namespace PririTia
{
    public partial class Aeqkwz
    {
        /// <summary>
        /// Runs a "connector.command" string through the named connector and keeps a returned table as the current table.
        /// </summary>
        /// <returns>Error or status message, or null</returns>
        private Task<string> Ae7jKg(bool flag, string command, CancellationTokenSource cts) => AeVqpa(flag, command, cts);
        public async Task<string> AeVqpa(bool flag, string command, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return null;

            string result = null;
            if (!(!String.IsNullOrEmpty(command) && command.Contains('.')) || command.StartsWith("."))
            {
                result = aeCore.AeStrings[241] + command;
                return result;
            }

            try
            {
                string[] x = command.Split('.');
                string connector = x[0];
                string connectorName = "aeConnector" + connector;

                if (!aeCore.AeExtensionList.Contains(connectorName))
                {
                    result = aeCore.AeStrings[91] + connector;
                }
                else
                { 
                    if (!x[1].StartsWith("ᴁ"))
                    {
                        string method = aeCore.AeStrings[242] + x[1];
                        Type t = Type.GetType(aeCore.AeStrings[35] + connectorName + aeCore.AeStrings[36]);
                        try
                        {
                            object o = Activator.CreateInstance(t, this);
                            object r = await ((dynamic)o).AejVz(method, connectorName, cts);
                            if (r is aeTable)
                            {
                                Ae6qXJV["ᴁ Current Table"] = (aeTable)r;
                                aeTable table = Ae6qXJV["ᴁ Current Table"];
                                if (table.AeyB4k.Count == 1 && table.Aeg7v3q(0) == 1 && (table.Aeq7jvB(0) == aeCore.AeStrings[243] || table.Aeq7jvB(0) == aeCore.AeStrings[51]))
                                {
                                    string[] row = table.Ae8qQz8q[0];
                                    if (row.Length == 1)
                                    {
                                        if ((row[0] != null) && row[0].StartsWith("!"))
                                        {
                                            result = row[0];
                                        }
                                    }
                                }
                            }
                            else if (r is object[])
                            {
                                Ae6qXJV["ᴁ Current Table"] = new aeTable(r);
                                aeTable table = Ae6qXJV["ᴁ Current Table"];
                                if (table.AeyB4k.Count == 1 && table.Aeg7v3q(0) == 1 && (table.Aeq7jvB(0) == aeCore.AeStrings[243] || table.Aeq7jvB(0) == aeCore.AeStrings[51]))
                                {
                                    string[] row = table.Ae8qQz8q[0];
                                    if (row.Length == 1)
                                    {
                                        if ((row[0] != null) && row[0].StartsWith("!"))
                                        {
                                            result = row[0];
                                        }
                                    }
                                }
                            }
                            else if (r is string)
                            {
                                string text = (string)r;
                                if (text.StartsWith("!")) result = text;
                                else result = "!Error " + aeCore.AeStrings[244] + text;
                            }
                            else
                            {
                                if (r != null)
                                    result = aeCore.AeStrings[245];
                                else
                                    result = null;
                            }
                        }
                        catch (Exception e)
                        {
                            result = "!Exception " + aeCore.AeStrings[246] + aeCore.AeContinuation + e?.Message;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result = "!Exception " + aeCore.AeStrings[246] + aeCore.AeContinuation + e?.Message;
            }

            return result;
        }

        // The answers of the last popup window.
        private List<string> Ae2yyx;
        public Task<List<string>> Ae4kV7v(string url, List<string> items, double width, double height, CancellationTokenSource cts) => AejR9n(url, items, width, height, cts);
        public async Task<List<string>> AejR9n(string url, List<string> items, double width, double height, CancellationTokenSource cts)
        {
            if (!aeCore.AirEnabled) await AsyncHelpers.GetAwaiter(aeCore.AeSyncContext);

            PopupWindow b = null;
            try
            {
                try
                {
                    if (url.Contains(':'))
                    {
                        aeCore.AeLastPopupPrefix = url.Substring(0, url.IndexOf(':'));
                        aeCore.AeLastPopupAddress = url.Substring(url.IndexOf(':') + 1);
                    }
                    else
                    {
                        aeCore.AeLastPopupPrefix = null;
                        aeCore.AeLastPopupAddress = url;
                    }

                    if (aeCore.AeWindowQueue.ContainsKey(url))
                    { // Close an earlier pop-up for the same address
                        if (!aeCore.AeWindowQueue[url].CancellationSource.IsCancellationRequested)
                            aeCore.AeWindowQueue[url].CancellationSource.Cancel();

                        Microsoft.Maui.Controls.Application.Current?.CloseWindow(aeCore.AeMauiWindowQueue[url]);
                        aeCore.AeWindowQueue.TryRemove(url, out var t);
                        aeCore.AeMauiWindowQueue.TryRemove(url, out _);
                        t = null;
                    }

                    if (items == null)
                        b = new PopupWindow(this, url, new List<string>(), cts);
                    else
                        b = new PopupWindow(this, url, items, cts);


                    aeCore.AeWindowQueue.TryAdd(url, b);
                    var w = new Microsoft.Maui.Controls.Window(b);
                    w.Destroying += AeBG1z;
                    w.MinimumWidth = width;
                    w.MaximumWidth = width;
                    w.MinimumHeight = height;
                    w.MaximumHeight = height;
                    aeCore.AeMauiWindowQueue.TryAdd(url, w);
                    Microsoft.Maui.Controls.Application.Current?.OpenWindow(w);

                    // Release the fixed size once the window has been shown
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Task.Delay(250);
                        w.MinimumWidth = 0;
                        w.MinimumHeight = 0;
                        w.MaximumWidth = double.PositiveInfinity;
                        w.MaximumHeight = double.PositiveInfinity;
                    });

                    await b.ClosedSignal.WaitAsync(cts.Token);
                    if (!aeCore.AirEnabled) await AsyncHelpers.GetAwaiter(aeCore.AeSyncContext);
                    Ae2yyx = b.Answers;
                }
                catch { }
            }
            finally
            {
                if (!aeCore.AirEnabled) await AsyncHelpers.GetAwaiter(aeCore.AeSyncContext);
                // A later window of the same address (a reloaded page's) has taken this one's place: its entries stay.
                if (b != null && (!aeCore.AeWindowQueue.TryGetValue(url, out var own) || own == b))
                {
                    Ae2yyx = b.Answers;
                    try
                    {
                        if (aeCore.AeMauiWindowQueue.ContainsKey(url))
                            Microsoft.Maui.Controls.Application.Current?.CloseWindow(aeCore.AeMauiWindowQueue[url]);
                        aeCore.AeWindowQueue.TryRemove(url, out var w0);
                        aeCore.AeMauiWindowQueue.TryRemove(url, out var w1);
                        w0 = null;
                        w1 = null;
                    }
                    catch { }
                }
            }

            return Ae2yyx;
        }

        public async Task<string> Ae0Q8q(CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return null;
            if (!aeCore.AirEnabled) await AsyncHelpers.GetAwaiter(aeCore.AeSyncContext);
            CommunityToolkit.Maui.Storage.FolderPickerResult r;
            string s=null;
            r = await CommunityToolkit.Maui.Storage.FolderPicker.Default.PickAsync(cts.Token);
            if (r.IsSuccessful)
            {
                s=r.Folder.Path;
                if (!s.EndsWith(Path.DirectorySeparatorChar)) s += Path.DirectorySeparatorChar;
            }
            return s;
        }

        public static Task<string> Ae1w1g6q(List<string> filelist, CancellationTokenSource cts) => aeCore.AeStaticRef.AeHelper.AetY2g(filelist, cts);
        public async Task<string> AetY2g(List<string> filelist, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return null;
            if (!aeCore.AirEnabled) await AsyncHelpers.GetAwaiter(aeCore.AeSyncContext);
            List<string> extP=new List<string>();
            List<string> extM=new List<string>();
            foreach (string i in filelist)
            {
                extP.Add("."+i);
                extM.Add(i);
            }
            var customFileType = new FilePickerFileType(
                new Dictionary<DevicePlatform, IEnumerable<string>>
                {
                    { DevicePlatform.WinUI, extP.ToArray() },
                    { DevicePlatform.MacCatalyst, extM.ToArray() }
                });

            PickOptions options = new()
            {
                PickerTitle = aeCore.AeStrings[94],
                FileTypes = customFileType,
            };

            string s=null;
            FileResult r = await FilePicker.Default.PickAsync(options);
            if (r is not null)
            {
                s=r.FullPath;
            }
            return s;
        }
    }
}
