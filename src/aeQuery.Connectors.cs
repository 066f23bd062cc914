/*
 * Adds to the partial aeQuery class the ways a script reaches connectors and the user. A
 * "connector.method" command is resolved to a connector type by name, created with this query and
 * awaited; a returned table or object array becomes the current table, and a returned string
 * becomes a status or error message. Popup windows are keyed by their address: opening one closes
 * an earlier window for the same address, then waits until the popup signals it is closed and
 * collects its answers. Folder and file pickers are also shown here. When aeCore.AirEnabled is
 * false, the UI methods first await aeCore.AeSyncContext before touching windows or pickers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

#pragma warning disable CS8629

namespace PririTia
{
    public partial class aeQuery
    {
        /// <summary>
        /// Runs a "connector.command" string through the named connector and keeps a returned table as the current table.
        /// </summary>
        /// <returns>Error or status message, or null</returns>
        public async Task<string> RunConnectorMethodAsync(bool stopOnError, string command, CancellationTokenSource cts)
        {
            // A cancelled source yields null, the same value as a run with no message.
            if (cts.IsCancellationRequested) return null;

            string result = null;
            // Null, empty, dot-less or dot-leading commands such as "Sql" or ".Run" are rejected
            // with a message that ends in the command. Null stops at the first test, so StartsWith
            // never sees it.
            if (!(!String.IsNullOrEmpty(command) && command.Contains('.')) || command.StartsWith("."))
            {
                return aeCore.AeStrings[241] + command;
            }

            try
            {
                // Only the first two segments are used. For "Sql.Run.x" the connector is "Sql",
                // the method segment is "Run", and "x" is ignored.
                string[] parts = command.Split('.');
                string connector = parts[0];
                string connectorName = "aeConnector" + connector;

                // The connector must be listed in AeExtensionList under "aeConnector" plus its
                // name, otherwise a message naming the connector is returned.
                if (!aeCore.AeExtensionList.Contains(connectorName))
                {
                    result = aeCore.AeStrings[91] + connector;
                }
                else
                { 
                    // Method segments starting with aeCore.AeMarker are not called, and result
                    // stays null.
                    if (!parts[1].StartsWith(aeCore.AeMarker))
                    {
                        string method = aeCore.AeStrings[242] + parts[1];
                        // If no type matches the assembled name, connectorType is null and
                        // CreateInstance throws, which the catch below turns into a message.
                        Type connectorType = Type.GetType(aeCore.AeStrings[35] + connectorName + aeCore.AeStrings[36]);
                        try
                        {
                            // The connector's constructor takes this query. AejVz is bound through
                            // dynamic, so a missing or mismatched member fails only at run time
                            // and is caught below.
                            object connectorInstance = Activator.CreateInstance(connectorType, this);
                            object answer = await ((dynamic)connectorInstance).AejVz(method, connectorName, cts);
                            if (answer is aeTable)
                            {
                                Tables[aeCore.AeCurrentTable] = (aeTable)answer;
                                aeTable table = Tables[aeCore.AeCurrentTable];
                                // A table with one column of type 1, named by either of two
                                // strings, is checked for a single row whose value starts with
                                // "!". That value is returned as the message, while the table
                                // stays stored as the current table.
                                if (table.ColumnNames.Count == 1 && table.GetColumnType(0) == 1 && (table.GetColumnName(0) == aeCore.AeStrings[243] || table.GetColumnName(0) == aeCore.AeStrings[51]))
                                {
                                    string[] row = table.StringColumns[0];
                                    if (row.Length == 1)
                                    {
                                        if ((row[0] != null) && row[0].StartsWith("!"))
                                        {
                                            result = row[0];
                                        }
                                    }
                                }
                            }
                            else if (answer is object[])
                            {
                                // An object array is wrapped by the aeTable constructor, then gets
                                // the same one-row "!" check as a returned table.
                                Tables[aeCore.AeCurrentTable] = new aeTable(answer);
                                aeTable table = Tables[aeCore.AeCurrentTable];
                                if (table.ColumnNames.Count == 1 && table.GetColumnType(0) == 1 && (table.GetColumnName(0) == aeCore.AeStrings[243] || table.GetColumnName(0) == aeCore.AeStrings[51]))
                                {
                                    string[] row = table.StringColumns[0];
                                    if (row.Length == 1)
                                    {
                                        if ((row[0] != null) && row[0].StartsWith("!"))
                                        {
                                            result = row[0];
                                        }
                                    }
                                }
                            }
                            else if (answer is string)
                            {
                                string text = (string)answer;
                                // Strings already starting with "!" pass through unchanged; any
                                // other text is returned after the error prefix and a fixed
                                // string.
                                if (text.StartsWith("!")) result = text;
                                else result = aeCore.AeErrorPrefix + aeCore.AeStrings[244] + text;
                            }
                            else
                            {
                                // Any other non-null answer type yields a fixed message, and null
                                // yields null.
                                if (answer != null)
                                    result = aeCore.AeStrings[245];
                                else
                                    result = null;
                            }
                        }
                        catch (Exception e)
                        {
                            // Failures while creating or awaiting the connector, including a
                            // faulted task, become an exception-prefixed message, so no exception
                            // leaves the method.
                            result = aeCore.AeExceptionPrefix + aeCore.AeStrings[246] + aeCore.AeContinuation + e?.Message;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Catches failures outside the connector call, such as the extension-list lookup,
                // in the same message form.
                result = aeCore.AeExceptionPrefix + aeCore.AeStrings[246] + aeCore.AeContinuation + e?.Message;
            }

            return result;
        }

        // The answers of the last popup window.
        private List<string> PopupAnswers;
        /// <summary>
        /// Forwards unchanged to OpenPopupAsync.
        /// </summary>
        public Task<List<string>> Ae4kV7v(string url, List<string> items, double width, double height, CancellationTokenSource cts) => OpenPopupAsync(url, items, width, height, cts);
        public async Task<List<string>> OpenPopupAsync(string url, List<string> items, double width, double height, CancellationTokenSource cts)
        {
            // Moves onto the synchronization context before any window work.
            if (!aeCore.AirEnabled) await AsyncHelpers.GetAwaiter(aeCore.AeSyncContext);

            PopupWindow popup = null;
            try
            {
                try
                {
                    // Splits at the first colon. "page:home.html" gives prefix "page" and address
                    // "home.html"; without a colon the prefix is null and the whole url is the
                    // address. These are stored in aeCore for the last popup.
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

                    // Both window queues are keyed by the full url, prefix included.
                    if (aeCore.AeWindowQueue.ContainsKey(url))
                    { // Close an earlier pop-up for the same address
                        if (!aeCore.AeWindowQueue[url].CancellationSource.IsCancellationRequested)
                            aeCore.AeWindowQueue[url].CancellationSource.Cancel();

                        Microsoft.Maui.Controls.Application.Current?.CloseWindow(aeCore.AeMauiWindowQueue[url]);
                        aeCore.AeWindowQueue.TryRemove(url, out _);
                        aeCore.AeMauiWindowQueue.TryRemove(url, out _);
                    }

                    // A null items list is replaced by an empty list, so the popup always receives
                    // a list.
                    if (items == null)
                        popup = new PopupWindow(this, url, new List<string>(), cts);
                    else
                        popup = new PopupWindow(this, url, items, cts);


                    // The popup and its MAUI window are registered under the url, so a later call
                    // or the finally block can find and close them.
                    aeCore.AeWindowQueue.TryAdd(url, popup);
                    var w = new Microsoft.Maui.Controls.Window(popup);
                    w.Destroying += OnPopupWindowDestroying;
                    // Setting minimum equal to maximum forces the requested size when the window
                    // first opens.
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

                    // Cancelling cts makes this wait throw; the empty catch swallows that, and the
                    // answers are then taken in the finally block.
                    await popup.ClosedSignal.WaitAsync(cts.Token);
                    if (!aeCore.AirEnabled) await AsyncHelpers.GetAwaiter(aeCore.AeSyncContext);
                    PopupAnswers = popup.Answers;
                }
                catch { }
            }
            finally
            {
                if (!aeCore.AirEnabled) await AsyncHelpers.GetAwaiter(aeCore.AeSyncContext);
                // A later window of the same address (a reloaded page's) has taken this one's place: its entries stay.
                if (popup != null && (!aeCore.AeWindowQueue.TryGetValue(url, out var own) || own == popup))
                {
                    // Answers are read even after cancellation or an exception, as long as this
                    // popup still owns its url entry.
                    PopupAnswers = popup.Answers;
                    try
                    {
                        if (aeCore.AeMauiWindowQueue.ContainsKey(url))
                            Microsoft.Maui.Controls.Application.Current?.CloseWindow(aeCore.AeMauiWindowQueue[url]);
                        aeCore.AeWindowQueue.TryRemove(url, out _);
                        aeCore.AeMauiWindowQueue.TryRemove(url, out _);
                    }
                    catch { }
                }
            }

            // PopupAnswers is a shared field, so when no popup was created the value left by an
            // earlier call is returned.
            return PopupAnswers;
        }

        public async Task<string> PickFolderAsync(CancellationTokenSource cts)
        {
            // A cancelled source returns null without opening the picker.
            if (cts.IsCancellationRequested) return null;
            if (!aeCore.AirEnabled) await AsyncHelpers.GetAwaiter(aeCore.AeSyncContext);
            CommunityToolkit.Maui.Storage.FolderPickerResult r;
            string s=null;
            // The token is passed to the picker. An unsuccessful result, such as a dismissed
            // dialog, leaves s null.
            r = await CommunityToolkit.Maui.Storage.FolderPicker.Default.PickAsync(cts.Token);
            if (r.IsSuccessful)
            {
                s=r.Folder.Path;
                // Appends a trailing separator, so "C:\Data" becomes "C:\Data\" and callers can
                // add file names directly.
                if (!s.EndsWith(Path.DirectorySeparatorChar)) s += Path.DirectorySeparatorChar;
            }
            return s;
        }

        /// <summary>
        /// The static entry point delegates to the shared instance at aeCore.AeStaticRef.AeHelper.
        /// </summary>
        public static Task<string> PickFileWithHelperAsync(List<string> extensions, CancellationTokenSource cts) => aeCore.AeStaticRef.AeHelper.PickFileAsync(extensions, cts);
        public async Task<string> PickFileAsync(List<string> extensions, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return null;
            if (!aeCore.AirEnabled) await AsyncHelpers.GetAwaiter(aeCore.AeSyncContext);
            List<string> windowsExtensions=new List<string>();
            List<string> macExtensions=new List<string>();
            // Extensions are given without a dot. "csv" becomes ".csv" for WinUI and stays "csv"
            // for Mac Catalyst; only these two platforms get a filter.
            foreach (string i in extensions)
            {
                windowsExtensions.Add("."+i);
                macExtensions.Add(i);
            }
            var customFileType = new FilePickerFileType(
                new Dictionary<DevicePlatform, IEnumerable<string>>
                {
                    { DevicePlatform.WinUI, windowsExtensions.ToArray() },
                    { DevicePlatform.MacCatalyst, macExtensions.ToArray() }
                });

            PickOptions options = new()
            {
                PickerTitle = aeCore.AeStrings[94],
                FileTypes = customFileType,
            };

            string s=null;
            // The token is not passed here, so cancellation is only checked before the picker
            // opens. A dismissed picker returns null, which leaves s null.
            FileResult r = await FilePicker.Default.PickAsync(options);
            if (r is not null)
            {
                s=r.FullPath;
            }
            return s;
        }
    }
}
