/*
 * On the first render only, loads the accounts, fills the country and appearance filter lists,
 * then either applies the query arguments held by the connector or sets defaults from the first
 * account, site and filter choices. IsBusy is raised and shown before the loading starts, and a
 * failure is written to StatusText. The finally block always clears IsBusy and renders again.
 */
using Microsoft.AspNetCore.Components;

namespace PririTia.alleLix
{
    #nullable disable
    public partial class SearchAnalytics : ComponentBase
    {
        /// <summary>
        /// This runs after every render, but LoadFormAsync returns at once unless firstRender is
        /// true.
        /// </summary>
        protected override Task OnAfterRenderAsync(bool firstRender) => LoadFormAsync(firstRender);
        private async Task LoadFormAsync(bool firstRender)
        {
            if (!firstRender) return;
            // The LinkedSource of the scope is passed to ApplyParameters and
            // LoadWebmasterProperties.
            using (var busyScope = new OperationScope(popupWindow.CancellationSource))
            {
                IsBusy = true;
                // Rendering here shows the busy state before the awaited loads begin.
                await InvokeAsync(StateHasChanged);
                try
                {
                    try
                    {
                        await LoadAccounts();

                        // The filter lists must be filled before the default branch reads their
                        // first entries.
                        FillCountryChoices();

                        FillAppearanceChoices();
                        // Saved arguments take priority, and the defaults are used only when there
                        // are none and at least one account exists.
                        if (Connector.EditedQueryArguments.Count > 0)
                            await ApplyParameters(Connector.EditedQueryArguments, busyScope.LinkedSource);
                        else if (Accounts.Count > 0)
                        {
                            _selectedAccountEntry = Accounts[0];
                            //Remove * at the start if there is one.
                            selectedAccount = _selectedAccountEntry;
                            // For example, "*abc" becomes "abc", while _selectedAccountEntry keeps
                            // the asterisk.
                            if (selectedAccount.StartsWith('*')) selectedAccount = selectedAccount.Substring(1);
                            // This must run after selectedAccount is set, and it must finish
                            // before Sites is read.
                            await LoadWebmasterProperties(busyScope.LinkedSource);

                            if (Sites.Count > 0) SelectedSite = Sites[0];

                            // Initialize to date
                            Metrics.Add(new Item(aeCore.AeStrings[560], aeCore.AeStrings[583]));
                            Metrics.Add(new Item(aeCore.AeStrings[565], aeCore.AeStrings[584]));
                            SortColumns.Add(new Item(aeCore.AeStrings[560], aeCore.AeStrings[583]));
                            SortColumns.Add(new Item(aeCore.AeStrings[565], aeCore.AeStrings[584]));

                            // FillFilterChoices always puts the no-filter item first, so each of
                            // these four filters starts at noFilterChoice.
                            if (CountryFilterOptions.Count > 0)
                            {
                                countryFilter = CountryFilterOptions[0]?.Key;
                            }

                            if (AppearanceFilterOptions.Count > 0)
                            {
                                appearanceFilter = AppearanceFilterOptions[0]?.Key;
                            }

                            if (CompareCountryFilterOptions.Count > 0)
                            {
                                compareCountryFilter = CompareCountryFilterOptions[0]?.Key;
                            }

                            if (CompareAppearanceFilterOptions.Count > 0)
                            {
                                compareAppearanceFilter = CompareAppearanceFilterOptions[0]?.Key;
                            }

                            SelectedDateTab = 0;

                            IncludeFreshData = true;
                            AddIncompleteColumn = false;
                            MultiQueryType = aeCore.AeStrings[1509];
                        }

                    }
                    catch (Exception ex)
                    {
                        // The message is written only when StatusText is already non-null.
                        if (StatusText != null) StatusText = aeCore.AeExceptionPrefix + ex?.Message;
                    }
                }
                finally
                {
                    // When AirEnabled is false, the code awaits AeSyncContext before it changes
                    // state and renders.
                    if (!aeCore.AirEnabled)
                        await aeCore.AeSyncContext;
                    IsBusy = false;
                    StateHasChanged();
                }

            }
        }

        // The country filters' choices, and the search appearance filters' choices, from the connector.
        private void FillCountryChoices() => FillFilterChoices(Connector.CountryNames, CountryFilterOptions, CompareCountryFilterOptions);
        private void FillAppearanceChoices() => FillFilterChoices(Connector.SearchAppearanceNames, AppearanceFilterOptions, CompareAppearanceFilterOptions);

        // A filter's choices: no filter, a value, or one of the keys (shown by their names).
        private static void FillFilterChoices(Dictionary<string, string> choices, params System.Collections.ObjectModel.ObservableCollection<Item>[] lists)
        {
            // Every list gets the same entries, for example two names in the dictionary give four
            // items in each list.
            foreach (System.Collections.ObjectModel.ObservableCollection<Item> list in lists)
            {
                list.Clear();
                list.Add(new Item(noFilterChoice, noFilterChoice));
                list.Add(new Item(valueChoice, valueChoice));
                foreach (KeyValuePair<string, string> choice in choices) list.Add(new Item(choice.Key, choice.Value));
            }
        }
    }
}
