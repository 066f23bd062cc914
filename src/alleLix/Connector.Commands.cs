namespace PririTia.alleLix
{
    /// <summary>
    /// Connector for webmastertools.google.com
    /// </summary>
    internal partial class Connector
    {
        #region *** Methods ***
        /// <summary>
        /// Returns the given list once execution is back on the UI context
        /// </summary>
        /// <returns>The list passed in</returns>
        async Task<List<string>> ReturnListAsync(List<string> items, System.Threading.CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return items;
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            return items;
        }        //ReturnListAsync
        public Task<List<string>> Ae6xx6g(string selection, List<string> items, System.Threading.CancellationTokenSource cts) => SelectListAsync(selection, items, cts);
        /// <summary>
        /// Stores the list and, for a known selection, lets the user pick from it
        /// </summary>
        /// <returns>The picked list, or the list passed in</returns>
        async Task<List<string>> SelectListAsync(string selection, List<string> items, System.Threading.CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return items;
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            Connector.EditedQueryArguments = items;
            IsRunning = false;
            if (selection == aeCore.AeStrings[1161])
            {
                string url = aeCore.AeStrings[1162];
                return await Connector.Query.OpenPopupAsync(url, items, 700d, 800d, cts);
            }
            if (selection == aeCore.AeStrings[1163])
            {
                string url = aeCore.AeStrings[1164];
                return await Connector.Query.OpenPopupAsync(url, items, 700d, 800d, cts);
            }
            return items;
        }        //SelectListAsync
        /// <summary>
        /// Makes the query's account the default account
        /// </summary>
        async Task<object> RunAccountsAsync(string connectorName, System.Threading.CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return null;
            string account = Connector.Query.GetString(aeCore.AeStrings[413]);
            if (string.IsNullOrEmpty(account) || account.StartsWith('*')) account = await GoogleAccounts.GetDefaultAccount();
            await GoogleAccounts.SetDefaultAccount(account);
            if (!aeCore.AirEnabled) await aeCore.AeSyncContext;
            return aeCore.AeErrorTable(aeCore.AeStrings[414] + aeCore.AeContinuation + account);
        }        //RunAccountsAsync
        #endregion
    }        //Connector
}
