/*
 * Handles button actions and a dropdown-closed event for a Blazor component. HandleAction sends
 * "Cancel" to the running login or the popup; any other tag runs one step at a time behind the
 * IsBusy flag. That step can be help, OK, signing in, re-authorising or removing an account, or
 * opening a link. The step runs inside an OperationScope whose linked source is exposed as
 * actionCts until the finally block clears it. OnDimensionClosed makes sure the picked dimension
 * is in the list box and then rebuilds the sort columns.
 */
using Microsoft.AspNetCore.Components;

namespace PririTia.alleLix;

public partial class SearchAnalytics : ComponentBase
{
    private async Task HandleAction(object tag)
    {
        // Cancel is checked before the IsBusy guard, so it still works while another action holds
        // the component busy.
        if (tag.Equals("Cancel"))
        {
            // While a login runs, it writes AeStrings[0] into LoginResult under key
            // AeStrings[391], replacing any existing entry, and cancels the running scope; the
            // popup stays open.
            if (isLoggingIn)
            {
                if (LoginResult.ContainsKey(aeCore.AeStrings[391])) LoginResult[aeCore.AeStrings[391]] = aeCore.AeStrings[0];
                else LoginResult.Add(aeCore.AeStrings[391], aeCore.AeStrings[0]);
                // actionCts is null when no action is running, because the finally block below
                // resets it.
                if (actionCts != null && !actionCts.IsCancellationRequested) actionCts.Cancel();
                return;
            }
            if (popupWindow.CancellationSource != null && !popupWindow.CancellationSource.IsCancellationRequested) popupWindow.CancellationSource.Cancel();
            await popupWindow.Close();
            return;
        }

        // Drops clicks that arrive while an action is still running.
        if (IsBusy) return;
        StatusText = description;
        IsBusy = true;
        // Renders the busy state first, and the 50 ms delay gives the UI time to paint it before
        // the work starts.
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);
        if (!aeCore.AirEnabled) await aeCore.AeSyncContext;

        try
        {
            try
            {
                using OperationScope scope = new OperationScope(popupWindow.CancellationSource);
                // Publishes the linked source so the Cancel branch can cancel this action; the
                // using declaration disposes the scope when this try block ends.
                actionCts = scope.LinkedSource;
                if (tag.Equals("Help"))
                {
                    string helpPage = aeCore.AeStrings[1633];
                    aeCore.AeOpenBrowser(aeCore.AeHelpUrl + helpPage + aeCore.AeHelpTracking);
                }
                else if (tag.Equals("OK"))
                {
                    // The popup closes with commandLines as its answers only when
                    // BuildCommandArguments returns true; otherwise it stays open.
                    if (await BuildCommandArguments())
                    {
                        popupWindow.Answers = commandLines;
                        await popupWindow.Close();
                    }
                }
                else if ((string)tag == aeCore.AeStrings[1634])
                {
                    aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[1493]);
                    selectedAccount = null;
                    // Signs in with no account or email. The result's AeStrings[413] entry names
                    // the account, and an AeStrings[391] entry makes its value the status text
                    // instead of saving tokens.
                    Dictionary<string, string> result = await LoginAsync(null, null, scope.LinkedSource);
                    if (result.ContainsKey(aeCore.AeStrings[413])) selectedAccount = result[aeCore.AeStrings[413]];
                    if (result.ContainsKey(aeCore.AeStrings[391])) StatusText = result[aeCore.AeStrings[391]];
                    else
                    {
                        if (string.IsNullOrEmpty(selectedAccount)) StatusText = aeCore.AeStrings[1494];
                        else
                        {
                            // Saves the tokens, reloads the account list, selects the account
                            // again, then reloads properties under the same linked token.
                            await GoogleAccounts.SaveTokens(selectedAccount, result);
                            await LoadAccounts();
                            _selectedAccountEntry = selectedAccount;
                            await LoadWebmasterProperties(scope.LinkedSource);
                        }
                    }
                }
                else if ((string)tag == aeCore.AeStrings[1635])
                {
                    aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[1496]);
                    // This return, like the one in the remove branch, still passes through the
                    // finally block, which clears the busy flag.
                    if (_selectedAccountEntry == null)
                    {
                        StatusText = aeCore.AeStrings[1497];
                        return;
                    }
                    string account = _selectedAccountEntry;
                    // The stored email is read under the account name plus the suffix
                    // AeStrings[357], then decrypted before the login.
                    string email = aeCore.AeDecrypt(await GoogleAccounts.GetValue(account + aeCore.AeStrings[357]));

                    Dictionary<string, string> result = await LoginAsync(account, email, scope.LinkedSource);
                    if (result.ContainsKey(aeCore.AeStrings[391])) StatusText = result[aeCore.AeStrings[391]];
                    else
                    {
                        if (string.IsNullOrEmpty(account)) StatusText = aeCore.AeStrings[1494];
                        else
                        {
                            await GoogleAccounts.SaveTokens(account, result);
                            await LoadAccounts();
                            _selectedAccountEntry = account;
                            await LoadWebmasterProperties(scope.LinkedSource);
                        }
                    }
                }
                else if ((string)tag == aeCore.AeStrings[1636])
                {
                    aeCore.AeStaticRef.AeReadyFlag(aeCore.AeStrings[1499]);
                    if (_selectedAccountEntry == null)
                    {
                        StatusText = aeCore.AeStrings[1497];
                        return;
                    }
                    await GoogleAccounts.RemoveAccount(_selectedAccountEntry);
                    // The value returned by LoadAccounts becomes the new selection after the
                    // removal.
                    selectedAccount = await LoadAccounts();
                    _selectedAccountEntry = selectedAccount;
                    await LoadWebmasterProperties(scope.LinkedSource);
                }
                // Help
                else if ((string)tag == aeCore.AeStrings[1637])
                {
                    string helpPage = aeCore.AeStrings[1309];
                    aeCore.AeOpenBrowser(aeCore.AeHelpUrl + helpPage + aeCore.AeHelpTracking);
                }
                else if (tag.Equals(aeCore.AeStrings[1638]))
                {
                    aeCore.AeOpenBrowser(aeCore.AeStrings[1639]);
                }
            }
            catch (Exception ex)
            {
                // Any failure, cancellation included, becomes the status text, but only when
                // StatusText is not null.
                if (StatusText != null) StatusText = aeCore.AeExceptionPrefix + ex?.Message;
            }
        }
        finally
        {
            // Clearing actionCts here stops a later Cancel from reaching the scope that has
            // already been disposed.
            actionCts = null;
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            IsBusy = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Runs when the dimension dropdown closes. With a dimension selected, it adds that item to the
    /// list box if no item shares its Key, and copies the list box items back into Dimensions.
    /// </summary>
    private async Task OnDimensionClosed(Syncfusion.Blazor.DropDowns.ClosedEventArgs args)
    {
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);
        if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
        try
        {
            Item current = selectedDimension;
            if (current != null)
            {
                List<Item> items = await GetDimensionItemsAsync();
                bool found = false;
                // Looks for a match by Key alone, so an item with the same Key but other fields
                // counts as already present.
                foreach (Item it in items)
                {
                    if (it.Key == current.Key)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    await dimensionListBox.AddItemsAsync([current]);
                    IEnumerable<Item> refreshed = await GetDimensionItemsAsync();
                    if (refreshed != null)
                    {
                        // Dimensions is rebuilt in the list box's order, not just appended to, so
                        // both lists keep the same order.
                        Dimensions.Clear();
                        foreach (Item ki in refreshed) Dimensions.Add(ki);
                    }
                }
                // The sort columns are rebuilt even when the item was already present.
                await RebuildSortColumns();
                if (dimensionDropDown != null) await dimensionDropDown.ClearAsync();
            }
        }
        catch (Exception e)
        {
            if (StatusText != null) StatusText = aeCore.AeExceptionPrefix + e?.Message;
        }
        finally
        {
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            IsBusy = false;
            StateHasChanged();
        }
    }
}
