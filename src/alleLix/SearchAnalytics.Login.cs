using Microsoft.AspNetCore.Components;

namespace PririTia.alleLix;

public partial class SearchAnalytics : ComponentBase
{
    // Signs in at Google in the browser (for the account given, or a new one) and waits for the reference name: the tokens, or the error under AeStrings[391].
    private async Task<Dictionary<string, string>> LoginAsync(string account, string hint, CancellationTokenSource cts)
    {
        // A fresh dictionary is made on every call, so an early return on a missing or already
        // cancelled token yields an empty result, with no error key.
        LoginResult = new Dictionary<string, string>();
        if (cts is null || cts.IsCancellationRequested) return LoginResult;
        Dictionary<string, string> job = GoogleAccounts.CreateAuthorizationRequest();
        // A leading '*' is dropped before the account name is used, so "*work" becomes "work".
        if (account is not null && account.StartsWith('*')) account = account.Substring(1);
        // A non-empty hint is URL-encoded with GoogleAccounts.UrlSafe and appended to the
        // authorization URL, after the separator at AeStrings[1504].
        if (!string.IsNullOrEmpty(hint)) job[aeCore.AeStrings[390]] = job[aeCore.AeStrings[390]] + aeCore.AeStrings[1504] + aeCore.UrlEncode(hint, GoogleAccounts.UrlSafe);
        try
        {
            isLoggingIn = true;
            await WaitForLoginAsync(job, account, hint, cts);
        }
        catch (Exception e)
        {
            // The exception text is stored under the error key rather than rethrown, so callers
            // must check the returned dictionary for that key.
            LoginResult[aeCore.AeStrings[391]] = aeCore.AeExceptionPrefix + e?.Message;
        }
        // This runs after both success and a caught exception, so the flag does not stay set after
        // a failed sign-in.
        isLoggingIn = false;
        return LoginResult;
    }

    public async Task WaitForLoginAsync(Dictionary<string, string> job, string account, string email, CancellationTokenSource cts)
    {
        if (cts is null || cts.IsCancellationRequested) return;
        string url = job[aeCore.AeStrings[390]];
        loginUrlBackground = aeCore.AeStrings[1502];
        loginUrlEnabled = true;
        loginUrl = url;
        referenceNameBackground = aeCore.AeStrings[1288];
        referenceNameEnabled = false;
        if (!string.IsNullOrEmpty(account)) referenceName = account; else referenceName = null;
        aeCore.AeOpenBrowser(url);
        await InvokeAsync(StateHasChanged);
        // This awaits the token exchange, and its dictionary replaces LoginResult, so a returned
        // error key ends the method with the login URL still shown.
        LoginResult = await GoogleAccounts.CompleteAuthorization(job, cts);
        if (LoginResult.ContainsKey(aeCore.AeStrings[391])) return;
        loginUrlBackground = aeCore.AeStrings[1288];
        loginUrlEnabled = false;
        loginUrl = aeCore.AeStrings[1506];
        referenceNameBackground = aeCore.AeStrings[1502];
        referenceNameEnabled = true;
        // When an account name was supplied, it and any email are written into the result, and the
        // method returns without waiting for a confirmation.
        if (!string.IsNullOrEmpty(account))
        {
            if (LoginResult.ContainsKey(aeCore.AeStrings[413])) LoginResult[aeCore.AeStrings[413]] = account; else LoginResult.Add(aeCore.AeStrings[413], account);
            if (!string.IsNullOrEmpty(email))
            {
                if (LoginResult.ContainsKey(aeCore.AeStrings[8])) LoginResult[aeCore.AeStrings[8]] = email; else LoginResult.Add(aeCore.AeStrings[8], email);
            }
            return;
        }
        // The account email is fetched using the new tokens only when the caller passed none.
        if (string.IsNullOrEmpty(email)) email = await GoogleAccounts.GetAccountEmail(LoginResult, cts);
        if (!string.IsNullOrEmpty(email))
        {
            if (LoginResult.ContainsKey(aeCore.AeStrings[8])) LoginResult[aeCore.AeStrings[8]] = email; else LoginResult.Add(aeCore.AeStrings[8], email);
            referenceName = email;
        }
        if (string.IsNullOrEmpty(referenceName)) referenceName = aeCore.AeStrings[53];
        try
        {
            // A semaphore that still holds its single count is replaced by one at zero, so the
            // wait below blocks until OnDialogButtonClick releases it.
            if (loginSignal is not null && loginSignal.CurrentCount == 1) loginSignal = new SemaphoreSlim(0, 1);
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            IsBusy = false;
            StateHasChanged();
            // Cancelling the token ends this wait with an exception, which the empty catch
            // swallows; the finally block then marks the component busy again.
            if (loginSignal is not null) await loginSignal.WaitAsync(cts.Token);
        }
        catch { }
        finally
        {
            IsBusy = true;
            await InvokeAsync(StateHasChanged);
        }
        // After cancellation, the value at AeStrings[0] is written under the error key,
        // overwriting any earlier error.
        if (cts is null || cts.IsCancellationRequested)
        {
            if (LoginResult.ContainsKey(aeCore.AeStrings[391])) LoginResult[aeCore.AeStrings[391]] = aeCore.AeStrings[0]; else LoginResult.Add(aeCore.AeStrings[391], aeCore.AeStrings[0]);
        }
        else if (!LoginResult.ContainsKey(aeCore.AeStrings[391]))
        {
            // The reference name is read again after the wait, because it may have changed in the
            // meantime; a blank name falls back to AeStrings[53].
            account = referenceName?.Trim();
            if (string.IsNullOrWhiteSpace(account)) account = aeCore.AeStrings[53];
            if (LoginResult.ContainsKey(aeCore.AeStrings[413])) LoginResult[aeCore.AeStrings[413]] = account; else LoginResult.Add(aeCore.AeStrings[413], account);
        }
    }

    /// <summary>
    /// When the list box exists, its data replaces the Metrics copy, and a null data list gives an
    /// empty list rather than falling back to Metrics.
    /// </summary>
    public async Task<List<Item>> GetMetricItemsAsync()
    {
        if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
        List<Item> items = Metrics.ToList();
        if (metricListBox is not null)
        {
            var dataList = metricListBox.GetDataList();
            if (dataList is null) items = [];
            else items = dataList.ToList();
        }
        return items;
    }

    public async Task<List<string>> GetSortRulesAsync()
    {
        if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
        List<string> items = SortRules.ToList();
        if (sortRuleListBox is not null)
        {
            var dataList = sortRuleListBox.GetDataList();
            if (dataList is null) items = [];
            else items = dataList.ToList();
        }
        return items;
    }

    public async Task OnDialogButtonClick(object tag)
    {
        StatusText = description;
        // The cancel tag is handled before the busy check, so it can mark an error and cancel
        // actionCts even while work is running.
        if (tag.Equals(aeCore.AeStrings[1507]))
        {
            if (LoginResult.ContainsKey(aeCore.AeStrings[391])) LoginResult[aeCore.AeStrings[391]] = aeCore.AeStrings[0]; else LoginResult.Add(aeCore.AeStrings[391], aeCore.AeStrings[0]);
            if (actionCts is not null && !actionCts.IsCancellationRequested) actionCts.Cancel();
        }
        if (IsBusy) return;
        // The confirm tag takes effect only with a non-empty reference name. The release happens
        // only at count zero, because the semaphore's maximum is one.
        if (tag.Equals(aeCore.AeStrings[1508])) if (!string.IsNullOrEmpty(referenceName))
            {
                if (LoginResult.ContainsKey(aeCore.AeStrings[413])) LoginResult[aeCore.AeStrings[413]] = referenceName; else LoginResult.Add(aeCore.AeStrings[413], referenceName);
                if (loginSignal is not null && loginSignal.CurrentCount == 0) loginSignal.Release();
                isLoggingIn = false;
            }
        if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
        IsBusy = false;
        StateHasChanged();
    }

    public async Task OnMetricClosed(Syncfusion.Blazor.DropDowns.ClosedEventArgs? args)
    {
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        // The short delay lets the busy state render before the list work begins.
        await Task.Delay(50);
        if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
        try
        {
            var metric = selectedMetric;
            if (metric is not null)
            {
                var items = await GetMetricItemsAsync();
                var found = false;
                foreach (var item in items)
                {
                    // Metrics are matched by Key, so a selection whose key is already listed is
                    // not added twice.
                    if (item.Key == metric.Key)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    await metricListBox.AddItemsAsync(new[] { metric });
                    var refreshed = await GetMetricItemsAsync();
                    if (refreshed is not null)
                    {
                        // After an add, Metrics is rebuilt from the list box, so both hold the
                        // same items.
                        Metrics.Clear();
                        foreach (var item in refreshed)
                        {
                            Metrics.Add(item);
                        }
                    }
                }
                await RebuildSortColumns();
                if (metricDropDown is not null) await metricDropDown.ClearAsync();
            }
        }
        catch (Exception e)
        {
            // An error is reported only when StatusText is not null.
            if (StatusText is not null) StatusText = $"{aeCore.AeExceptionPrefix}{e?.Message}";
        }
        finally
        {
            // The busy flag is cleared here whether the update succeeded or failed.
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            IsBusy = false;
            StateHasChanged();
        }
    }
}
