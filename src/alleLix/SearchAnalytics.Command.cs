/*
 * Builds an ordered list of argument strings in commandLines from the page's filter, date and
 * output settings, and opens a given address in the browser while keeping the page's busy flag and
 * status text in step. RunIt opens the address under an OperationScope built on popupWindow's
 * cancellation source and reports any exception through StatusText. It always ends by waiting for
 * aeCore.AirEnabled, clearing IsBusy and re-rendering. BuildCommandArguments waits for the same
 * flag, then appends lines section by section. It returns false when no account or no site can be
 * resolved, which leaves commandLines partly filled, and true after one last fixed line.
 */
using Microsoft.AspNetCore.Components;
namespace PririTia.alleLix
{ 
    [Route("/webmastertools/searchanalytics")]
    public partial class SearchAnalytics
    {
        // Opens the address asked for in the browser.
        private Task OpenUrlAsync(string url, CancellationTokenSource cts)
        {
            // If cancellation was already requested, nothing is opened. Either way the method
            // finishes synchronously and hands back an already completed task.
            if (!cts.IsCancellationRequested) aeCore.AeOpenBrowser(url);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs the open step, records any failure in StatusText, and always returns the page to a
        /// not-busy state afterwards.
        /// </summary>
        private async Task RunIt(string args)
        {
            try
            {
                // The inner try catches failures from the open step, and the outer finally still
                // runs after them, so IsBusy is reset whether the open succeeded or threw.
                try
                {
                    using OperationScope scope = new OperationScope(popupWindow.CancellationSource);

                    // The using declaration disposes the scope when the inner try block ends,
                    // which comes after the awaited open has finished.
                    await OpenUrlAsync(args, scope.LinkedSource);
                }
                catch (Exception ex)
                {
                    // StatusText is only replaced when it already holds a value, so a null status
                    // stays null even after an error.
                    if (StatusText is not null)
                        StatusText = aeCore.AeExceptionPrefix + ex?.Message;
                }
            }
            finally
            {
                // Awaits aeCore.AeSyncContext again and again until aeCore.AirEnabled is true, so
                // IsBusy and the re-render happen only once that flag holds.
                while (!aeCore.AirEnabled)
                    await aeCore.AeSyncContext;


                IsBusy = false;
                // StateHasChanged asks Blazor to re-render, so the cleared busy flag shows up on
                // the page.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Every line is a fixed AeStrings prefix, sometimes followed by a field's value, and the
        /// order of the Add calls is the order of the arguments. Both false returns leave the
        /// entries appended so far in commandLines.
        /// </summary>
        private async Task<bool> BuildCommandArguments()
        {
            while (!aeCore.AirEnabled)
                await aeCore.AeSyncContext;


            // A fresh list replaces any list from an earlier build, so entries never carry over
            // between calls.
            commandLines = new List<string>();

            // A non-empty Notes value is added twice, each time behind a different prefix. With no
            // notes, a single fixed line is added instead.
            if (!string.IsNullOrEmpty(Notes))
            {
                commandLines.Add(aeCore.AeStrings[1547] + Notes);

                commandLines.Add(aeCore.AeStrings[1548] + Notes);
            }
            else
            {
                commandLines.Add(aeCore.AeStrings[1549]);

            }

            // A typed account in _accountValue wins over selectedAccount and also adds a marker
            // line before it. For example, _accountValue "x" gives AeStrings[1550] and then
            // AeStrings[1551]+"x". With neither set, StatusText gets a message and the build
            // stops.
            if (!string.IsNullOrEmpty(_accountValue))
            {
                commandLines.Add(aeCore.AeStrings[1550]);

                commandLines.Add(aeCore.AeStrings[1551] + _accountValue);
            }
            else if (!string.IsNullOrEmpty(selectedAccount))
            {
                commandLines.Add(aeCore.AeStrings[1551] + selectedAccount);
            }
            else
            {
                StatusText = aeCore.AeStrings[1497];

                return false;
            }

            // SiteValue is trimmed before the test, so a whitespace-only value falls back to
            // SelectedSite. "  a  " is sent as "a". With no site at all, the method returns false
            // and StatusText is left unchanged.
            if (!string.IsNullOrEmpty(SiteValue?.Trim()))
            {
                commandLines.Add(aeCore.AeStrings[1552]);

                commandLines.Add(aeCore.AeStrings[1553] + SiteValue?.Trim());
            }
            else if (SelectedSite is not null)
            {
                commandLines.Add(aeCore.AeStrings[1553] + SelectedSite);
            }
            else
            {
                return false;
            }

            // When MultiQueryType equals AeStrings[1509], this whole block is skipped, and the
            // date-comparison block further down becomes possible instead. The two blocks never
            // both add lines.
            if (MultiQueryType != aeCore.AeStrings[1509])
            {
                // The first seven type branches each add one line and, when MultiQueryPeriod
                // matches AeStrings[1522], the same extra line AeStrings[1555]. The later branches
                // never add that extra line.
                if (MultiQueryType == aeCore.AeStrings[1512])
                {
                    commandLines.Add(aeCore.AeStrings[1554]);

                    if (MultiQueryPeriod == aeCore.AeStrings[1522]) // totals_only
                        commandLines.Add(aeCore.AeStrings[1555]);
                }
                else if (MultiQueryType == aeCore.AeStrings[1513])
                {
                    commandLines.Add(aeCore.AeStrings[1556]);

                    if (MultiQueryPeriod == aeCore.AeStrings[1522]) // totals_only
                        commandLines.Add(aeCore.AeStrings[1555]);
                }
                else if (MultiQueryType == aeCore.AeStrings[1514])
                {
                    commandLines.Add(aeCore.AeStrings[1557]);

                    if (MultiQueryPeriod == aeCore.AeStrings[1522]) // totals_only
                        commandLines.Add(aeCore.AeStrings[1555]);
                }
                else if (MultiQueryType == aeCore.AeStrings[1515])
                {
                    commandLines.Add(aeCore.AeStrings[1558]);

                    if (MultiQueryPeriod == aeCore.AeStrings[1522]) // totals_only
                        commandLines.Add(aeCore.AeStrings[1555]);
                }
                else if (MultiQueryType == aeCore.AeStrings[1516])
                {
                    commandLines.Add(aeCore.AeStrings[1559]);

                    if (MultiQueryPeriod == aeCore.AeStrings[1522]) // totals_only
                        commandLines.Add(aeCore.AeStrings[1555]);
                }
                else if (MultiQueryType == aeCore.AeStrings[1517])
                {
                    commandLines.Add(aeCore.AeStrings[1560]);

                    if (MultiQueryPeriod == aeCore.AeStrings[1522]) // totals_only
                        commandLines.Add(aeCore.AeStrings[1555]);
                }
                else if (MultiQueryType == aeCore.AeStrings[189])
                {
                    commandLines.Add(aeCore.AeStrings[1561]);

                    if (MultiQueryPeriod == aeCore.AeStrings[1522]) // totals_only
                        commandLines.Add(aeCore.AeStrings[1555]);
                }
                else if (MultiQueryType == aeCore.AeStrings[537])
                    commandLines.Add(aeCore.AeStrings[1562]);
                else if (MultiQueryType == aeCore.AeStrings[541])
                    commandLines.Add(aeCore.AeStrings[1563]);
                else if (MultiQueryType == aeCore.AeStrings[1518])
                    commandLines.Add(aeCore.AeStrings[1564]);
                else if (MultiQueryType == aeCore.AeStrings[1519])
                    commandLines.Add(aeCore.AeStrings[1565] + MultiQueryCount);
                else if (MultiQueryType == aeCore.AeStrings[1520])
                    commandLines.Add(aeCore.AeStrings[1566] + MultiQueryCount);
                else if (MultiQueryType == aeCore.AeStrings[1521])
                    commandLines.Add(aeCore.AeStrings[1567] + MultiQueryCount);

                // This applies to any MultiQueryType other than AeStrings[1509], including one
                // that matched none of the branches above.
                if (MultiQueryField == aeCore.AeStrings[1523])
                    commandLines.Add(aeCore.AeStrings[1568]);
                else if (MultiQueryField == aeCore.AeStrings[1524]) // asc
                    commandLines.Add(aeCore.AeStrings[1569]);
                else if (MultiQueryField == aeCore.AeStrings[1525]) // desc
                    commandLines.Add(aeCore.AeStrings[1570]);


            }

            // Each dimension entry adds AeStrings[1571] plus its Key, in the order the items come
            // back.
            var dimensionItems = await GetDimensionItemsAsync();

            foreach (var node in dimensionItems)
            {
                commandLines.Add(aeCore.AeStrings[1571] + node.Key);

                // Picking this dimension switches IncludeFreshData on. Nothing here switches it
                // off again, so the flag stays set on later builds.
                if (node.Key == aeCore.AeStrings[519])
                    IncludeFreshData = true;
            }

            // Each metric entry adds AeStrings[1572] plus its Key.
            var metricItems = await GetMetricItemsAsync();

            foreach (var node in metricItems)
                commandLines.Add(aeCore.AeStrings[1572] + node.Key);

            // A query filter always sends both the chosen operator and queryFilterValue, even when
            // that value is empty.
            if (queryFilter != noFilterChoice)
            {
                commandLines.Add(aeCore.AeStrings[1573] + queryFilter);
                commandLines.Add(aeCore.AeStrings[1574] + queryFilterValue);
            }

            // The page filter is skipped both for noFilterChoice and for valueChoice.
            if (pageFilter != noFilterChoice && pageFilter != valueChoice)
            {
                commandLines.Add(aeCore.AeStrings[1575] + pageFilter);
                commandLines.Add(aeCore.AeStrings[1576] + pageFilterValue);
            }

            // A typed country value takes precedence and is sent behind a marker line. Otherwise a
            // chosen country is sent only if it matches a key in Connector.CountryNames, and the
            // first match ends the loop. A choice found in no key adds nothing.
            if (!string.IsNullOrEmpty(countryFilterValue))
            {
                commandLines.Add(aeCore.AeStrings[1577]);
                commandLines.Add(aeCore.AeStrings[1578] + countryFilterValue);
            }
            else if (countryFilter != noFilterChoice)
            {
                foreach (var key in Connector.CountryNames.Keys)
                {
                    if (key == countryFilter)
                    {
                        commandLines.Add(aeCore.AeStrings[1578] + key);

                        break;
                    }
                }
            }

            // Device and type filters follow the same rule: a typed value first, with its marker
            // line, and otherwise the choice unless it is noFilterChoice or valueChoice.
            if (!string.IsNullOrEmpty(deviceFilterValue))
            {
                commandLines.Add(aeCore.AeStrings[1579]);
                commandLines.Add(aeCore.AeStrings[1580] + deviceFilterValue);
            }

            else if (deviceFilter != noFilterChoice && deviceFilter != valueChoice)
            {
                commandLines.Add(aeCore.AeStrings[1580] + deviceFilter);
            }

            if (!string.IsNullOrEmpty(typeFilterValue))
            {
                commandLines.Add(aeCore.AeStrings[1581]);
                commandLines.Add(aeCore.AeStrings[1582] + typeFilterValue);
            }
            else if (typeFilter != noFilterChoice && typeFilter != valueChoice)
            {
                commandLines.Add(aeCore.AeStrings[1582] + typeFilter);
            }

            // Appearance works like country: a typed value first, otherwise a key from
            // Connector.SearchAppearanceNames that equals the choice.
            if (!string.IsNullOrEmpty(appearanceFilterValue))
            {
                commandLines.Add(aeCore.AeStrings[1583]);
                commandLines.Add(aeCore.AeStrings[1584] + appearanceFilterValue);
            }
            else if (appearanceFilter != noFilterChoice)
            {
                foreach (var key in Connector.SearchAppearanceNames.Keys)
                {
                    if (key == appearanceFilter)
                    {
                        commandLines.Add(aeCore.AeStrings[1584] + key);

                        break;
                    }
                }
            }

            // The comparison filters are used only for this FilterComparison value. In that case
            // the base and current filter names are always sent.
            if (FilterComparison == aeCore.AeStrings[1529])
            {
                if (filterCompareDifference)
                    commandLines.Add(aeCore.AeStrings[1585]);

                if (filterComparePercentChange)
                    commandLines.Add(aeCore.AeStrings[1586]);

                // addTotal becomes true as soon as any comparison filter adds a line, so the total
                // line is added once at most, and only when at least one comparison filter was
                // sent.
                bool addTotal = false;

                commandLines.Add(aeCore.AeStrings[1587] + BaseFilterName);
                commandLines.Add(aeCore.AeStrings[1588] + ThisFilterName);

                if (compareQueryFilter != noFilterChoice)
                {
                    addTotal = true;

                    commandLines.Add(aeCore.AeStrings[1589] + compareQueryFilter);
                    commandLines.Add(aeCore.AeStrings[1590] + compareQueryFilterValue);
                }

                if (comparePageFilter != noFilterChoice && comparePageFilter != valueChoice)
                {
                    addTotal = true;

                    commandLines.Add(aeCore.AeStrings[1591] + comparePageFilter);
                    commandLines.Add(aeCore.AeStrings[1592] + comparePageFilterValue);
                }

                if (!string.IsNullOrEmpty(compareCountryFilterValue))
                {
                    addTotal = true;

                    commandLines.Add(aeCore.AeStrings[1593]);
                    commandLines.Add(aeCore.AeStrings[1594] + compareCountryFilterValue);
                }
                else if (compareCountryFilter != noFilterChoice)
                {
                    foreach (var key in Connector.CountryNames.Keys)
                    {
                        if (key == compareCountryFilter)
                        {
                            addTotal = true;

                            commandLines.Add(aeCore.AeStrings[1594] + key);

                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(compareDeviceFilterValue))
                {
                    addTotal = true;

                    commandLines.Add(aeCore.AeStrings[1595]);
                    commandLines.Add(aeCore.AeStrings[1596] + compareDeviceFilterValue);
                }
                else if (compareDeviceFilter != noFilterChoice && compareDeviceFilter != valueChoice)
                {
                    addTotal = true;

                    commandLines.Add(aeCore.AeStrings[1596] + compareDeviceFilter);
                }

                if (!string.IsNullOrEmpty(compareTypeFilterValue))
                {
                    addTotal = true;

                    commandLines.Add(aeCore.AeStrings[1597]);
                    commandLines.Add(aeCore.AeStrings[1598] + compareTypeFilterValue);
                }
                else if (compareTypeFilter != noFilterChoice && compareTypeFilter != valueChoice)
                {
                    addTotal = true;

                    commandLines.Add(aeCore.AeStrings[1598] + compareTypeFilter);
                }

                if (!string.IsNullOrEmpty(compareAppearanceFilterValue))
                {
                    addTotal = true;

                    commandLines.Add(aeCore.AeStrings[1599]); //searchAppearance filter
                    commandLines.Add(aeCore.AeStrings[1600] + compareAppearanceFilterValue);
                }
                else if (compareAppearanceFilter != noFilterChoice)
                {
                    foreach (var key in Connector.SearchAppearanceNames.Keys)
                    {
                        if (key == compareAppearanceFilter)
                        {
                            addTotal = true;

                            commandLines.Add(aeCore.AeStrings[1600] + key);

                            break;
                        }
                    }
                }

                if (addTotal)
                {
                    commandLines.Add(aeCore.AeStrings[1601]); //TOTAL
                }
            }

            // IncludeFreshData may have been set by the dimension loop above, so this check must
            // come after that loop.
            if (IncludeFreshData)
                commandLines.Add(aeCore.AeStrings[1602]);

            if (AddIncompleteColumn)
                commandLines.Add(aeCore.AeStrings[1603]);

            // Date tab 0 sends only the preset, and every other tab ignores the preset. On other
            // tabs, the start, duration and end parts are each optional and do not depend on one
            // another.
            if (SelectedDateTab == 0)
            {
                commandLines.Add(aeCore.AeStrings[1604] + datePreset);
            }
            else
            {
                if (UseStartDate)
                {
                    // Day mode formats startDate with aeCore.AeDateFormat. Time mode replaces each
                    // AeStrings[1533] in startPeriod with AeStrings[116] before sending it.
                    if (startDateMode == aeCore.AeStrings[99]) // day 
                        commandLines.Add(aeCore.AeStrings[1605] + startDate.ToString(aeCore.AeDateFormat));
                    else if (startDateMode == aeCore.AeStrings[100]) // time 
                        commandLines.Add(aeCore.AeStrings[1606] + startPeriod.Replace(aeCore.AeStrings[1533], aeCore.AeStrings[116]));
                    else if (startDateMode == aeCore.AeStrings[101]) // name 
                        commandLines.Add(aeCore.AeStrings[1607] + startValue);
                }

                // The duration always sends the count and the unit as a pair.
                if (useDuration)
                {
                    commandLines.Add(aeCore.AeStrings[1608] + durationCount);
                    commandLines.Add(aeCore.AeStrings[1609] + durationUnit);
                }

                if (useEndDate)
                {
                    if (endDateMode == aeCore.AeStrings[117]) // day 
                        commandLines.Add(aeCore.AeStrings[1610] + endDate.ToString(aeCore.AeDateFormat));
                    else if (endDateMode == aeCore.AeStrings[118]) // time 
                        commandLines.Add(aeCore.AeStrings[1611] + endPeriod.Replace(aeCore.AeStrings[1533], aeCore.AeStrings[116]));
                    else if (endDateMode == aeCore.AeStrings[119]) // name 
                        commandLines.Add(aeCore.AeStrings[1612] + endValue);
                }
            }

            // A date comparison is possible only for the AeStrings[1509] query type, and only when
            // DateComparison is not AeStrings[1523].
            if (MultiQueryType == aeCore.AeStrings[1509])
            {
                if (DateComparison != aeCore.AeStrings[1523])
                {
                    if (DateComparison == aeCore.AeStrings[1534])
                    {
                        commandLines.Add(aeCore.AeStrings[1613]);
                    }
                    else if (DateComparison == aeCore.AeStrings[1535])
                    {
                        commandLines.Add(aeCore.AeStrings[1614]);
                    }
                    else if (DateComparison == aeCore.AeStrings[1536])
                    {
                        commandLines.Add(aeCore.AeStrings[1615]);
                    }
                    else if (DateComparison == aeCore.AeStrings[1537])
                    {
                        // Only this comparison choice sends explicit bounds. A start mode and an
                        // end mode that match neither day nor name add no bound line.
                        commandLines.Add(aeCore.AeStrings[1616]);

                        if (compareStartMode == aeCore.AeStrings[274]) // day
                            commandLines.Add(aeCore.AeStrings[1617] + compareStartDate.ToString(aeCore.AeDateFormat));
                        else if (compareStartMode == aeCore.AeStrings[83]) // name
                            commandLines.Add(aeCore.AeStrings[1618] + compareStartValue);

                        if (compareEndMode == aeCore.AeStrings[274]) // day 
                            commandLines.Add(aeCore.AeStrings[1619] + compareEndDate.ToString(aeCore.AeDateFormat));
                        else if (compareEndMode == aeCore.AeStrings[83]) // name
                            commandLines.Add(aeCore.AeStrings[1620] + compareEndValue);
                    }

                    // The difference and percent-change flags are sent for any comparison choice
                    // in this branch, even one that matched none of the four cases above.
                    if (dateCompareDifference)
                        commandLines.Add(aeCore.AeStrings[1621]);

                    if (dateComparePercentChange)
                        commandLines.Add(aeCore.AeStrings[1622]);

                }
            }

            // maxRows is sent as the raw text the user entered, with no parsing or range check
            // here.
            if (!string.IsNullOrEmpty(maxRows))
                commandLines.Add(aeCore.AeStrings[1623] + maxRows);

            // Sort rules are appended whole, in the order they are returned, rather than through a
            // Key.
            var sortRuleItems = await GetSortRulesAsync();

            foreach (var node in sortRuleItems)
                commandLines.Add(aeCore.AeStrings[1624] + node);

            // Exactly one date-output line is always added: either the fixed line or
            // AeStrings[1355] followed by dateTextFormat.
            if (DateOutput == aeCore.AeStrings[1542])
            {
                commandLines.Add(aeCore.AeStrings[1625]);
            }
            else
            {
                commandLines.Add(aeCore.AeStrings[1355] + dateTextFormat);
            }


            // This hour output adds three lines at once: a marker line, then hourDateFormat, then
            // hourTextFormat.
            if (HourOutput == aeCore.AeStrings[270])
            {
                commandLines.Add(aeCore.AeStrings[1626]);
                commandLines.Add(aeCore.AeStrings[1627] + hourDateFormat);
                commandLines.Add(aeCore.AeStrings[1628] + hourTextFormat);
            }

            if (DateRangeOutput == aeCore.AeStrings[274])
            {
                commandLines.Add(aeCore.AeStrings[1629]);
            }

            if (MultiQueryHeaders == aeCore.AeStrings[1544])
            {
                commandLines.Add(aeCore.AeStrings[1630]);
            }

            if (FieldNames == aeCore.AeStrings[482])
            {
                commandLines.Add(aeCore.AeStrings[1631]);
            }

            // This fixed line is always the last entry of a successful build, since nothing is
            // appended after it before returning true.
            commandLines.Add(aeCore.AeStrings[1632]);

            return true;
        }
    }
}
