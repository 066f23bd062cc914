/*
 * Runs a search analytics query for one site and returns the result as a table. Options are read
 * from Query, an account and access token come from GoogleAccounts, and the requested period is
 * measured from the last date with data. The method expands the query into one or more periods,
 * search types or filter groups, builds a JSON body for each, and hands each body with its index
 * to RunRequestAsync. Results are collected from the shared RequestResults dictionary strictly in
 * index order, then either stacked or merged by key columns under a per-request label. A final
 * pass regroups metric columns, adds differences or percent changes for comparisons, and converts
 * date and hour columns before table.objects() is returned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static PririTia.aeCore;


namespace PririTia.alleLix {
	internal partial class Connector {
		/// <summary>
		/// Entry point with the connector signature. connectorName is not used; the call is
		/// forwarded with only the cancellation source.
		/// </summary>
		private Task<object> RunSearchAnalyticsAsync(string connectorName, CancellationTokenSource cts) => QuerySearchAnalyticsAsync(cts);
		/// <summary>
		/// Runs the whole query in one pass: option parsing, date range derivation, filter and
		/// request JSON assembly, dispatch through RunRequestAsync, collection of results from
		/// RequestResults by index, and post-processing of the combined ColumnTable. Returns
		/// table.objects(), or an AeErrorTable when input is bad, or null when cancellation was
		/// already requested on entry.
		/// </summary>
		internal async Task<object> QuerySearchAnalyticsAsync(CancellationTokenSource cts) {
			// A cancellation requested before any work returns null, not an error table, so
			// callers must handle both kinds of result.
			if (cts.IsCancellationRequested) return null;
			string account = Query.GetString(AeStrings[413]);
			// An account option is required. An empty one stops here with
			// AeErrorTable(AeStrings[415]), which is the same error returned below when no default
			// account exists either.
			if (string.IsNullOrEmpty(account)) { return AeErrorTable(AeStrings[415]); }
			// The account is resolved as a reference only when flag AeStrings[416] is set and the
			// text contains the marker AeStrings[66]. Otherwise the text is used as typed.
			if (Query.IsFlagSet(AeStrings[416])) {
				if (account.Contains(AeStrings[66])) { account = await Query.ResolveReferenceAsync(account, cts); }
			}
			// An account that resolved to empty, or any value starting with '*', falls back to
			// GoogleAccounts.GetDefaultAccount.
			if (string.IsNullOrEmpty(account) || account.StartsWith('*')) {
				account = await GoogleAccounts.GetDefaultAccount();
			}
			if (string.IsNullOrEmpty(account)) return AeErrorTable(AeStrings[415]);
			// Nothing can be requested without a token. The error text therefore carries the
			// account name after AeContinuation, so the user can see which account failed.
			string accessToken = await GoogleAccounts.GetAccessToken(account, false, cts);
			if (string.IsNullOrEmpty(accessToken)) return AeErrorTable(AeStrings[417] + aeCore.AeContinuation + account);
			// Unlike the account, the site URL is resolved whenever it contains AeStrings[66]; no
			// flag gates it.
			string siteUrl = Query.GetString(AeStrings[418]);
			if (siteUrl.Contains(AeStrings[66])) {
				siteUrl = await Query.ResolveReferenceAsync(siteUrl, cts);
			}
			List<string> dimensions = Query.GetStringList(AeStrings[419]);
			// Each dimension is wrapped in double quotes and joined with AeStrings[420] for the
			// JSON dimensions array. For dimensions a and b the text is "a", the separator, then
			// "b". An empty list leaves dimensionList empty, and the request builders then omit
			// the dimensions property.
			string dimensionList = string.Empty;
			foreach (string dimension in dimensions) {
				if (!string.IsNullOrEmpty(dimensionList)) dimensionList += AeStrings[420];
				dimensionList += "\"" + dimension + "\"";
			}
			List<string> metrics = Query.GetStringList(AeStrings[421]);
			// freshData makes today the last date and later selects the dataState value all
			// instead of final.
			bool freshData = Query.IsFlagSet(AeStrings[422]);
			bool markIncomplete = Query.IsFlagSet(AeStrings[423]);
			List<string> sortColumns = Query.GetStringList(AeStrings[424]);
			// Parallel lists: startDates[i] and endDates[i] describe one request period. Every
			// branch below adds to both together, and later code indexes them with the same i, so
			// their counts must stay equal.
			List<DateTime> startDates = new List<DateTime>();
			List<DateTime> endDates = new List<DateTime>();
			string datePreset = Query.GetString(AeStrings[425]);
			DateTime lastDate;
			// With fresh data the range ends today. Otherwise GetLastDateAsync supplies the last
			// date, and every preset, clamp and split below is measured from lastDate.
			if (freshData) lastDate = DateTime.Today;
			else lastDate = await GetLastDateAsync(accessToken, siteUrl, freshData, cts);
			// Both bounds start at lastDate, so a preset value that matches none of the cases
			// below leaves a one-day range on lastDate.
			DateTime startDate = lastDate;
			DateTime endDate = lastDate;
			if (string.IsNullOrEmpty(datePreset)) {
				// Without a preset, the start and end texts come from the date helpers relative to
				// lastDate. ApplyQueryDuration may then rewrite both by reference before they are
				// parsed with AeDateFormat in the invariant culture.
				string startValue = await GetStartDateAsync(AeDateFormat, lastDate, cts);
				string endValue = await GetEndDateAsync(AeDateFormat, lastDate, cts);
				ApplyQueryDuration(ref startValue, ref endValue, AeDateFormat);
				bool startParsed = DateTime.TryParseExact(startValue, AeDateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out startDate);
				bool endParsed = DateTime.TryParseExact(endValue, AeDateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out endDate);
				// The three error cases report which bound failed to parse and quote the raw text,
				// so the user sees exactly what was rejected.
				if (!startParsed && !endParsed) {
					return AeErrorTable(AeStrings[426] + startValue + AeStrings[427] + endValue);
				} else if (!startParsed) {
					return AeErrorTable(AeStrings[428] + startValue);
				} else if (!endParsed) {
					return AeErrorTable(AeStrings[429] + endValue);
				}
			} else {
				// Presets are compared exactly and count back from lastDate. Ranges include both
				// ends, so AddDays(-6) spans 7 days, -9 spans 10, -27 spans 28 and -89 spans 90.
				if (datePreset == AeStrings[103]) {
					startDate = lastDate;
					endDate = startDate;
				} else if (datePreset == AeStrings[104]) {
					// This preset moves both bounds to the single day before lastDate.
					startDate = lastDate.AddDays(-1);
					endDate = startDate;
				} else if (datePreset == AeStrings[430]) {
					startDate = lastDate.AddDays(-6);
					endDate = lastDate;
				} else if (datePreset == AeStrings[431]) {
					startDate = lastDate.AddDays(-9);
					endDate = lastDate;
				} else if (datePreset == AeStrings[432]) {
					startDate = lastDate.AddDays(-27);
					endDate = lastDate;
				} else if (datePreset == AeStrings[433]) {
					startDate = lastDate.AddDays(-89);
					endDate = lastDate;
				} else if (datePreset == AeStrings[434]) {
					// This preset uses DateTime.Today, not lastDate. monthStart is the first of
					// the current month, so the range runs from the first to the last day of the
					// previous month. The end is clamped to lastDate whenever lastDate falls
					// earlier.
					DateTime monthStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
					startDate = monthStart.AddMonths(-1);
					endDate = monthStart.AddDays(-1);
					if (endDate > lastDate) endDate = lastDate;
				} else if (datePreset == AeStrings[435]) {
					// Month presets add one day back so the range covers whole months. With
					// lastDate on the 15th, AddMonths(-3).AddDays(1) starts on the 16th three
					// months earlier. AddMonths clamps to the last day of shorter months.
					startDate = lastDate.AddMonths(-3).AddDays(1);
					endDate = lastDate;
				} else if (datePreset == AeStrings[436]) {
					startDate = lastDate.AddMonths(-6).AddDays(1);
					endDate = lastDate;
				} else if (datePreset == AeStrings[437]) {
					startDate = lastDate.AddMonths(-12).AddDays(1);
					endDate = lastDate;
				} else if (datePreset == AeStrings[438]) {
					startDate = lastDate.AddMonths(-16).AddDays(1);
					endDate = lastDate;
				}
			}
			// Layout starts as AeStrings[439]. Flag AeStrings[440] replaces it, and flag
			// AeStrings[441] is checked last, so it wins when both are set. The comparison
			// branches below force AeStrings[448] regardless.
			string layout = AeStrings[439];
			if (Query.IsFlagSet(AeStrings[440])) {
				layout = AeStrings[440];
			}
			if (Query.IsFlagSet(AeStrings[441])) {
				layout = AeStrings[441];
			}
			// reverseOrder is set only by the split branches. splitMode stays null unless a split,
			// a search type option or a dimension split assigns it, and the result collection
			// below branches on its value.
			bool reverseOrder = false;
			string splitMode = null;
			bool comparePrevious = Query.IsFlagSet(AeStrings[442]);
			bool compareWeekAgo = Query.IsFlagSet(AeStrings[443]);
			bool compareYearAgo = Query.IsFlagSet(AeStrings[444]);
			bool compareCustom = Query.IsFlagSet(AeStrings[445]);
			bool showDifference = Query.IsFlagSet(AeStrings[446]);
			bool showPercentChange = Query.IsFlagSet(AeStrings[447]);
			// Comparison modes are checked in the order previous, week ago, year ago, custom, then
			// the splits; only the first flag set takes effect. Each comparison forces layout
			// AeStrings[448], clamps the current end to lastDate, and adds the comparison period
			// before the current one. Index 0 is therefore the comparison and index 1 the current
			// range.
			if (comparePrevious) {
				layout = AeStrings[448];
				if (endDate > lastDate) endDate = lastDate;
				DateTime compareStart = startDate;
				DateTime compareEnd = endDate;
				// With a preset, the comparison ends the day before startDate and starts the
				// preset's length before startDate. For the 7-day preset with startDate on day 10,
				// compareEnd is day 9 and compareStart is day 3, again 7 days. Month presets step
				// back by whole months, so the previous-month preset compares with the month
				// before it.
				if (!string.IsNullOrEmpty(datePreset)) {
					compareEnd = startDate.AddDays(-1);
					// Single-day presets compare with the single day before startDate.
					if (datePreset == AeStrings[103]) {
						compareStart = compareEnd;
					} else if (datePreset == AeStrings[104]) {
						compareStart = compareEnd;
					} else if (datePreset == AeStrings[430]) {
						compareStart = compareStart.AddDays(-7);
					} else if (datePreset == AeStrings[431]) {
						compareStart = compareStart.AddDays(-10);
					} else if (datePreset == AeStrings[432]) {
						compareStart = compareStart.AddDays(-28);
					} else if (datePreset == AeStrings[433]) {
						compareStart = compareStart.AddDays(-90);
					} else if (datePreset == AeStrings[434]) {
						compareStart = compareStart.AddMonths(-1);
					} else if (datePreset == AeStrings[435]) {
						compareStart = compareStart.AddMonths(-3);
					} else if (datePreset == AeStrings[436]) {
						compareStart = compareStart.AddMonths(-6);
					} else if (datePreset == AeStrings[437]) {
						compareStart = compareStart.AddMonths(-12);
					} else if (datePreset == AeStrings[438]) {
						compareStart = compareStart.AddMonths(-16);
					}
					startDates.Add(compareStart);
					endDates.Add(compareEnd);
				} else if (!string.IsNullOrEmpty(Query.GetString(AeStrings[125]))) {
					string compareStartValue = AeStrings[116];
					string compareEndValue = compareStart.AddDays(-1).ToString(AeDateFormat);
					ApplyQueryDuration(ref compareStartValue, ref compareEndValue, AeDateFormat);
					bool compareStartParsed = DateTime.TryParseExact(compareStartValue, AeDateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out compareStart);
					bool compareEndParsed = DateTime.TryParseExact(compareEndValue, AeDateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out compareEnd);
					if (!compareStartParsed || !compareEndParsed) {
						return AeErrorTable(AeStrings[449] + compareStartValue + AeStrings[450] + compareEndValue);
					}
					startDates.Add(compareStart);
					endDates.Add(compareEnd);
				} else {
					// Without a preset or duration option, the comparison copies the current
					// range's length. span is taken before compareEnd is moved. For a range from
					// day 10 to day 16, span is 6 days, compareEnd becomes day 9 and compareStart
					// day 3: the same 7 inclusive days directly before.
					var span = (compareEnd - compareStart);
					compareEnd = startDate.AddDays(-1);
					compareStart = compareEnd.AddDays(-span.TotalDays);
					startDates.Add(compareStart);
					endDates.Add(compareEnd);
				}
				// The current period is always added after the comparison period, keeping the
				// comparison at index 0.
				startDates.Add(startDate);
				endDates.Add(endDate);
			} else if (compareWeekAgo) {
				layout = AeStrings[448];
				if (endDate > lastDate) endDate = lastDate;
				DateTime compareStart = startDate;
				DateTime compareEnd = endDate;
				// The week-ago comparison shifts both bounds back 7 days, so the compared days
				// fall on the same weekdays as the current range.
				compareStart = compareStart.AddDays(-7);
				compareEnd = compareEnd.AddDays(-7);
				startDates.Add(compareStart);
				endDates.Add(compareEnd);
				startDates.Add(startDate);
				endDates.Add(endDate);
			} else if (compareYearAgo) {
				layout = AeStrings[448];
				if (endDate > lastDate) endDate = lastDate;
				DateTime compareStart = startDate;
				DateTime compareEnd = endDate;
				// AddYears(-1) keeps the month and day. A leap day maps to the 28th of February in
				// the year before.
				compareStart = compareStart.AddYears(-1);
				compareEnd = compareEnd.AddYears(-1);
				startDates.Add(compareStart);
				endDates.Add(compareEnd);
				startDates.Add(startDate);
				endDates.Add(endDate);
			} else if (compareCustom) {
				layout = AeStrings[448];
				if (endDate > lastDate) endDate = lastDate;
				DateTime compareStart = startDate;
				DateTime compareEnd = endDate;
				// Each custom bound comes from the direct option first, then from the resolved
				// reference option. If both are empty, the bound stays equal to the current
				// range's bound. TryParseExact always writes its out argument, so text that does
				// not parse leaves the bound at DateTime.MinValue.
				string compareStartText = Query.GetString(AeStrings[451], AeDateFormat);
				string compareStartResolved = await Query.ResolveReferenceAsync(Query.GetString(AeStrings[452]), AeDateFormat, cts);
				if (!string.IsNullOrEmpty(compareStartText)) {
					DateTime.TryParseExact(compareStartText, AeDateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out compareStart);
				} else if (!string.IsNullOrEmpty(compareStartResolved)) {
					DateTime.TryParseExact(compareStartResolved, AeDateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out compareStart);
				}
				string compareEndText = Query.GetString(AeStrings[453], AeDateFormat);
				string compareEndResolved = await Query.ResolveReferenceAsync(Query.GetString(AeStrings[454]), AeDateFormat, cts);
				if (!string.IsNullOrEmpty(compareEndText)) {
					DateTime.TryParseExact(compareEndText, AeDateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out compareEnd);
				} else if (!string.IsNullOrEmpty(compareEndResolved)) {
					DateTime.TryParseExact(compareEndResolved, AeDateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out compareEnd);
				}
				startDates.Add(compareStart);
				endDates.Add(compareEnd);
				startDates.Add(startDate);
				endDates.Add(endDate);
			} else if (Query.IsFlagSet(AeStrings[455])) {
				splitMode = AeStrings[455];
				// Every split reads the same reverse flag AeStrings[456]; the reversal itself
				// happens once, after all branches.
				reverseOrder = Query.IsFlagSet(AeStrings[456]);
				while (endDate.DayOfWeek != DayOfWeek.Saturday) endDate = endDate.AddDays(-1);
				DateTime firstStart = endDate.AddDays(-6);
				while ((firstStart.AddDays(-7) >= startDate)) firstStart = firstStart.AddDays(-7);
				DateTime period = firstStart;
				// Periods are emitted while their start is before endDate. Each ends six days
				// after its start, clamped to lastDate, and the next begins seven days later.
				while (period.Date < endDate.Date) {
					startDates.Add(period);
					if (period.AddDays(6) > lastDate) endDates.Add(lastDate);
					else endDates.Add(period.AddDays(6));
					period = period.AddDays(7);
				}
			} else if (Query.IsFlagSet(AeStrings[457])) {
				splitMode = AeStrings[457];
				reverseOrder = Query.IsFlagSet(AeStrings[456]);
				while (endDate.DayOfWeek != DayOfWeek.Sunday) endDate = endDate.AddDays(-1);
				DateTime firstStart = endDate.AddDays(-6);
				while ((firstStart.AddDays(-7) >= startDate)) firstStart = firstStart.AddDays(-7);
				DateTime period = firstStart;
				while (period.Date < endDate.Date) {
					startDates.Add(period);
					if (period.AddDays(6) > lastDate) endDates.Add(lastDate);
					else endDates.Add(period.AddDays(6));
					period = period.AddDays(7);
				}
			} else if (Query.IsFlagSet(AeStrings[458])) {
				// Daily split: one single-day period for each day from startDate to endDate, both
				// included. A 7-day range makes 7 requests.
				splitMode = AeStrings[458];
				reverseOrder = Query.IsFlagSet(AeStrings[456]);
				DateTime firstStart = startDate;
				DateTime period = firstStart;
				while (period.Date <= endDate.Date) {
					startDates.Add(period);
					endDates.Add(period);
					period = period.AddDays(1);
				}
			} else if (Query.IsFlagSet(AeStrings[459])) {
				// Rolling 7-day blocks counted back from endDate, with no weekday alignment.
				// Leading days that do not fill a whole block are dropped.
				splitMode = AeStrings[459];
				reverseOrder = Query.IsFlagSet(AeStrings[456]);
				DateTime firstStart = endDate.AddDays(-6);
				while ((firstStart.AddDays(-7) >= startDate)) firstStart = firstStart.AddDays(-7);
				DateTime period = firstStart;
				while (period.Date < endDate.Date) {
					startDates.Add(period);
					if (period.AddDays(6) > lastDate) endDates.Add(lastDate);
					else endDates.Add(period.AddDays(6));
					period = period.AddDays(7);
				}
			} else if (Query.IsFlagSet(AeStrings[460])) {
				// Rolling 14-day blocks ending on endDate. For startDate day 0 and endDate day 29,
				// firstStart is 16; stepping back gives 2 and stops, since -12 is before 0. The
				// periods are days 2 to 15 and 16 to 29, and days 0 and 1 are dropped.
				splitMode = AeStrings[460];
				reverseOrder = Query.IsFlagSet(AeStrings[456]);
				DateTime firstStart = endDate.AddDays(-13);
				while ((firstStart.AddDays(-14) >= startDate)) firstStart = firstStart.AddDays(-14);
				DateTime period = firstStart;
				while (period.Date < endDate.Date) {
					startDates.Add(period);
					if (period.AddDays(13) > lastDate) endDates.Add(lastDate);
					else endDates.Add(period.AddDays(13));
					period = period.AddDays(14);
				}
			} else if (Query.IsFlagSet(AeStrings[461])) {
				// Rolling 28-day blocks, built the same way as the 14-day split.
				splitMode = AeStrings[461];
				reverseOrder = Query.IsFlagSet(AeStrings[456]);
				DateTime firstStart = endDate.AddDays(-27);
				while ((firstStart.AddDays(-28) >= startDate)) firstStart = firstStart.AddDays(-28);
				DateTime period = firstStart;
				while (period.Date < endDate.Date) {
					startDates.Add(period);
					if (period.AddDays(27) > lastDate) endDates.Add(lastDate);
					else endDates.Add(period.AddDays(27));
					period = period.AddDays(28);
				}
			} else if (Query.IsFlagSet(AeStrings[462])) {
				// Monthly split. firstStart is one month before the day after endDate, so an
				// endDate on a month's last day gives the first of that month. The back-step
				// AddDays(1).AddMonths(-1).AddDays(-1) moves from the first of one month to the
				// first of the previous month. It repeats while the result stays on or after
				// startDate.
				splitMode = AeStrings[462];
				reverseOrder = Query.IsFlagSet(AeStrings[456]);
				DateTime firstStart = endDate.AddDays(1).AddMonths(-1);
				while (firstStart.AddDays(1).AddMonths(-1).AddDays(-1) >= startDate) {
					firstStart = firstStart.AddDays(1).AddMonths(-1).AddDays(-1);
				}
				DateTime period = firstStart;
				// Each monthly period ends the day before the same day one month later, clamped to
				// lastDate.
				while (period.Date < endDate.Date) {
					startDates.Add(period);
					if (period.AddMonths(1).AddDays(-1) > lastDate) endDates.Add(lastDate);
					else endDates.Add(period.AddMonths(1).AddDays(-1));
					period = period.AddMonths(1);
				}
			} else {
				if (endDate > lastDate) endDate = lastDate;
				startDates.Add(startDate);
				endDates.Add(endDate);
			}
			// Both lists are reversed together, so each start keeps its matching end.
			if (reverseOrder) {
				startDates.Reverse();
				endDates.Reverse();
			}
			List<string> searchTypes = new List<string>();
			string searchType = Query.GetString(AeStrings[463]);
			if (searchType.Contains(AeStrings[66])) {
				searchType = await Query.ResolveReferenceAsync(searchType, cts);
			}
			// Search type split: one entry per search type, with AeStrings[472] always last. The
			// first entry is left out when the dimensions include AeStrings[465] or
			// AeStrings[466]. The second is left out when they include AeStrings[466].
			if (Query.IsFlagSet(AeStrings[464])) {
				splitMode = AeStrings[464];
				if (!(dimensions.Contains(AeStrings[465]) || dimensions.Contains(AeStrings[466]))) searchTypes.Add(AeStrings[467]);
				if (!dimensions.Contains(AeStrings[466])) searchTypes.Add(AeStrings[468]);
				searchTypes.Add(AeStrings[469]);
				searchTypes.Add(AeStrings[470]);
				searchTypes.Add(AeStrings[471]);
				searchTypes.Add(AeStrings[472]);
			} else if (!string.IsNullOrEmpty(searchType)) {
				if (searchType == AeStrings[467] || searchType == AeStrings[468] || searchType == AeStrings[469] || searchType == AeStrings[470] || searchType == AeStrings[471] || searchType == AeStrings[472]) searchTypes.Add(searchType);
			}
			// An empty list defaults to AeStrings[472]. searchTypes is never empty after this
			// line, and the request builders rely on that when they read searchTypes[0].
			if (searchTypes.Count==0) searchTypes.Add(AeStrings[472]);
			string compareSearchType = Query.GetString(AeStrings[473]);
			if (compareSearchType.Contains(AeStrings[66])) {
				compareSearchType = await Query.ResolveReferenceAsync(compareSearchType, cts);
			}
			// A compare search type turns the query into a search type comparison. A valid value
			// is appended after the main type; if it is not valid, a one-entry list is padded with
			// AeStrings[472] so it still holds two entries. Only when no split has set splitMode
			// does this switch to a search type split with layout AeStrings[448].
			if (!string.IsNullOrEmpty(compareSearchType)) {
				if (compareSearchType == AeStrings[467] || compareSearchType == AeStrings[468] || compareSearchType == AeStrings[469] || compareSearchType == AeStrings[470] || compareSearchType == AeStrings[471] || compareSearchType == AeStrings[472]) searchTypes.Add(compareSearchType);
				if (searchTypes.Count == 1) searchTypes.Add(AeStrings[472]);
				if (splitMode == null) { splitMode = AeStrings[464]; layout = AeStrings[448]; }
			}
			// rowLimit from the option is passed to RunRequestAsync. The request JSON itself
			// always asks for 25000 rows.
			int rowLimit = Query.GetInt(AeStrings[474]);
			bool nativeDates = Query.IsFlagSet(AeStrings[475]);
			string dateFormat = Query.GetString(AeStrings[330]);
			string hourFormat = Query.GetString(AeStrings[476]);
			bool keepHour = Query.IsFlagSet(AeStrings[477]);
			// Layout AeStrings[448] always keeps the hour column. Without an explicit hour source
			// format, it uses AeStrings[479].
			if (layout == AeStrings[448]) keepHour = true;
			string hourSourceFormat = Query.GetString(AeStrings[478]);
			if (layout == AeStrings[448] && string.IsNullOrEmpty(hourSourceFormat)) hourSourceFormat = AeStrings[479];
			// With no date format and no native-date flag, a query that includes the
			// AeStrings[274] dimension keeps text dates in AeDateFormat; any other query switches
			// to native dates. dateFormat and hourFormat then both default to AeDateFormat, so the
			// later ToString calls always receive a format.
			if (string.IsNullOrEmpty(dateFormat) && !nativeDates) {
				if (dimensions.Contains(AeStrings[274])) {
					dateFormat = AeDateFormat;
				} else {
					nativeDates = true;
				}
			}
			if (string.IsNullOrEmpty(dateFormat)) {
				dateFormat = AeDateFormat;
			}
			if (string.IsNullOrEmpty(hourFormat)) {
				hourFormat = AeDateFormat;
			}
			bool singleDate = Query.IsFlagSet(AeStrings[480]);
			bool inlineLabels = Query.IsFlagSet(AeStrings[481]);
			bool friendlyNames = Query.IsFlagSet(AeStrings[482]);
			// filterGroups holds finished JSON fragments, each starting with a comma so it can be
			// appended straight after the previous property of a request body. An empty
			// StringBuilder stands for no filter. filterLabels gets entries only in filter
			// comparison mode.
			List<StringBuilder> filterGroups = new List<StringBuilder>();
			List<string> filterLabels = new List<string>();
			// filterLabel keeps the first non-empty source. That is the option itself, or else the
			// label built for the first filter added below, in the order query, page, country,
			// device, appearance.
			string filterLabel = Query.GetString(AeStrings[483]);
			bool filterDifference = Query.IsFlagSet(AeStrings[484]);
			bool filterPercentChange = Query.IsFlagSet(AeStrings[485]);
			List<string> filters = new List<string>();
			// rangeStart and rangeEnd are captured after the comparison and split branches. They
			// therefore reflect any clamping or weekday alignment of the bounds, and they are the
			// range used for the top-value lookups below.
			string rangeStart = startDate.ToString(AeDateFormat);
			string rangeEnd = endDate.ToString(AeDateFormat);
			List<string> queries = new List<string>();
			string queryOperator = Query.GetString(AeStrings[466]);
			string queryExpression = Query.GetString(AeStrings[486]);
			if (queryExpression.Contains(AeStrings[66])) {
				queryExpression = await Query.ResolveReferenceAsync(queryExpression, cts);
			}
			// Each filter dimension becomes either a split, when its split option is present, or a
			// filter. Later split options overwrite splitMode, so when several are present the
			// last one checked wins: query, page, country, device, then appearance. The operator
			// value AeStrings[488] means no filter.
			if (Query.HasParameter(AeStrings[487])) {
				splitMode = AeStrings[487];
			} else if (queryOperator != AeStrings[488] && !string.IsNullOrEmpty(queryExpression)) {
				// The operator is inserted as given and only the expression goes through
				// EncodeJsonValue. The operator must therefore already be valid inside a JSON
				// string.
				filters.Add("{\"dimension\":\"query\",\"operator\":\"" + queryOperator + "\",\"expression\":\"" + EncodeJsonValue(queryExpression) + "\"}");
				queries.Add(queryExpression);
				if (string.IsNullOrEmpty(filterLabel)) {
					filterLabel = AeStrings[489] + queryOperator + " " + queryExpression;
				}
			}
			List<string> pages = new List<string>();
			string pageOperator = Query.GetString(AeStrings[490]);
			string pageExpression = Query.GetString(AeStrings[491]);
			if (pageExpression.Contains(AeStrings[66])) {
				pageExpression = await Query.ResolveReferenceAsync(pageExpression, cts);
			}
			if (Query.HasParameter(AeStrings[492])) {
				splitMode = AeStrings[492];
			} else if (pageOperator != AeStrings[488] && !string.IsNullOrEmpty(pageExpression)) {
				filters.Add("{\"dimension\":\"page\",\"operator\":\"" + pageOperator + "\",\"expression\":\"" + EncodeJsonValue(pageExpression) + "\"}");
				pages.Add(pageExpression);
				if (string.IsNullOrEmpty(filterLabel)) {
					filterLabel = AeStrings[493] + pageOperator + " " + pageExpression;
				}
			}
			List<string> countries = new List<string>();
			string country = Query.GetString(AeStrings[494]);
			// AeStrings[495] and AeStrings[488] both mean no country filter.
			if (country == AeStrings[495] || country == AeStrings[488]) {
				country = string.Empty;
			}
			if (Query.IsFlagSet(AeStrings[496])) {
				if (country.Contains(AeStrings[66])) {
					country = await Query.ResolveReferenceAsync(country, cts);
				}
			}
			// A country given either as a key or as its display name in CountryNames is normalised
			// to the key, compared ignoring case. An unknown value is kept as typed.
			if (!string.IsNullOrEmpty(country)) {
				foreach (string key in CountryNames.Keys) {
					if (country.Equals(CountryNames[key], StringComparison.OrdinalIgnoreCase) ||
						country.Equals(key, StringComparison.OrdinalIgnoreCase)) {
						country = key;
						break;
					}
				}
			}
			if (Query.HasParameter(AeStrings[497])) {
				splitMode = AeStrings[497];
			} else if (!string.IsNullOrEmpty(country)) {
				// Country and device filters carry no operator property, unlike query and page
				// filters.
				filters.Add("{\"dimension\":\"country\",\"expression\":\"" + EncodeJsonValue(country) + "\"}");
				countries.Add(country);
				if (string.IsNullOrEmpty(filterLabel)) {
					filterLabel = AeStrings[498] + country;
				}
			}
			List<string> devices = new List<string>();
			string device = Query.GetString(AeStrings[465]);
			if (device.Contains(AeStrings[66])) {
				device = await Query.ResolveReferenceAsync(device, cts);
			}
			// The device split is switched on by a flag, while the query, page and country splits
			// only need their option to be present.
			if (Query.IsFlagSet(AeStrings[499])) {
				splitMode = AeStrings[499];
			} else if (!string.IsNullOrEmpty(device) && device != AeStrings[488]) {
				filters.Add("{\"dimension\":\"device\",\"expression\":\"" + EncodeJsonValue(device) + "\"}");
				devices.Add(device);
				if (string.IsNullOrEmpty(filterLabel)) {
					filterLabel = AeStrings[500] + device;
				}
			}
			List<string> appearances = new List<string>();
			string appearance = Query.GetString(AeStrings[501]);
			if (appearance == AeStrings[488]) appearance = string.Empty;
			if (appearance.Contains(AeStrings[66])) {
				appearance = await Query.ResolveReferenceAsync(appearance, cts);
			}
			// Appearance text is normalised to its SearchAppearanceNames key the same way as
			// countries; a match on either key or display name counts.
			foreach (string key in SearchAppearanceNames.Keys) {
				if (appearance.Equals(SearchAppearanceNames[key], StringComparison.OrdinalIgnoreCase) ||
						appearance.Equals(key, StringComparison.OrdinalIgnoreCase)) {
					appearance = key;
					break;
				}
			}
			if (Query.IsFlagSet(AeStrings[502])) {
				splitMode = AeStrings[502];
			} else if (!string.IsNullOrEmpty(appearance)) {
				filters.Add("{\"dimension\":\"searchAppearance\",\"expression\":\"" + EncodeJsonValue(appearance) + "\"}");
				appearances.Add(appearance);
				if (string.IsNullOrEmpty(filterLabel)) {
					filterLabel = AeStrings[503] + appearance;
				}
			}
			// Top query split. The top queries for the main range are fetched under the filters
			// already collected, with the count taken from option AeStrings[487]. Each value gets
			// its own AND group: every shared filter plus query equals that value. queries then
			// lists the values in the same order as filterGroups, and the result branch below
			// checks that count.
			if (splitMode == AeStrings[487]) {
				int topQueryOption = Query.GetInt(AeStrings[487]);
				List<string> topQueries = await GetTopQueriesAsync(accessToken, siteUrl, rangeStart, rangeEnd, filters, false, sortColumns, topQueryOption, cts);
				foreach (string value in topQueries) {
					StringBuilder group = new StringBuilder();
					group.Append(",\"dimensionFilterGroups\":[{\"groupType\":\"and\",\"filters\":[");
					bool first = true;
					foreach (string filter in filters) {
						if (first) first = false;
						else group.Append(AeStrings[420]);
						group.Append(filter);
					}
					// A separator before the split filter is needed only when shared filters
					// precede it.
					if (filters.Count > 0) {
						group.Append(AeStrings[420]);
					}
					group.Append("{\"dimension\":\"query\",\"operator\":\"equals\",\"expression\":\"" + EncodeJsonValue(value) + "\"}");
					// AeStrings[504] ends the fragment that the literal opening the group began.
					group.Append(AeStrings[504]);
					filterGroups.Add(group);
					queries.Add(value);
				}
			}
			else if (splitMode == AeStrings[492]) {
				int topPageOption = Query.GetInt(AeStrings[492]);
				List<string> topPages = await GetTopPagesAsync(accessToken, siteUrl, rangeStart, rangeEnd, filters, false, sortColumns, topPageOption, cts);
				foreach (string value in topPages) {
					StringBuilder group = new StringBuilder();
					group.Append(",\"dimensionFilterGroups\":[{\"groupType\":\"and\",\"filters\":[");
					bool first = true;
					foreach (string filter in filters) {
						if (first) first = false;
						else group.Append(AeStrings[420]);
						group.Append(filter);
					}
					if (filters.Count > 0) {
						group.Append(AeStrings[420]);
					}
					group.Append("{\"dimension\":\"page\",\"operator\":\"equals\",\"expression\":\"" + EncodeJsonValue(value) + "\"}");
					group.Append(AeStrings[504]);
					filterGroups.Add(group);
					pages.Add(value);
				}
			}
			else if (splitMode == AeStrings[497]) {
				int topCountryOption = Query.GetInt(AeStrings[497]);
				List<string> topCountries = await GetTopCountriesAsync(accessToken, siteUrl, rangeStart, rangeEnd, filters, false, sortColumns, topCountryOption, cts);
				foreach (string value in topCountries) {
					StringBuilder group = new StringBuilder();
					group.Append(",\"dimensionFilterGroups\":[{\"groupType\":\"and\",\"filters\":[");
					bool first = true;
					foreach (string filter in filters) {
						if (first) first = false;
						else group.Append(AeStrings[420]);
						group.Append(filter);
					}
					if (filters.Count > 0) {
						group.Append(AeStrings[420]);
					}
					group.Append("{\"dimension\":\"country\",\"operator\":\"equals\",\"expression\":\"" + EncodeJsonValue(value) + "\"}");
					group.Append(AeStrings[504]);
					filterGroups.Add(group);
					countries.Add(value);
				}
			}
			else if (splitMode == AeStrings[499]) {
				List<string> deviceTypes = new List<string>();
				deviceTypes.Add(AeStrings[505]);
				deviceTypes.Add(AeStrings[506]);
				deviceTypes.Add(AeStrings[507]);
				foreach (string value in deviceTypes) {
					StringBuilder group = new StringBuilder();
					group.Append(",\"dimensionFilterGroups\":[{\"groupType\":\"and\",\"filters\":[");
					bool first = true;
					foreach (string filter in filters) {
						if (first) first = false;
						else group.Append(AeStrings[420]);
						group.Append(filter);
					}
					if (filters.Count > 0) {
						group.Append(AeStrings[420]);
					}
					group.Append("{\"dimension\":\"device\",\"operator\":\"equals\",\"expression\":\"" + EncodeJsonValue(value) + "\"}");
					group.Append(AeStrings[504]);
					filterGroups.Add(group);
					devices.Add(value);
				}
			}
			else if (splitMode == AeStrings[502]) {
				// The appearance split passes 0 as the count to GetTopAppearancesAsync.
				List<string> topAppearances = await GetTopAppearancesAsync(accessToken, siteUrl, rangeStart, rangeEnd, filters, false, sortColumns, 0, cts);
				foreach (string value in topAppearances) {
					StringBuilder group = new StringBuilder();
					group.Append(",\"dimensionFilterGroups\":[{\"groupType\":\"and\",\"filters\":[");
					bool first = true;
					foreach (string filter in filters) {
						if (first) first = false;
						else group.Append(AeStrings[420]);
						group.Append(filter);
					}
					if (filters.Count > 0) {
						group.Append(AeStrings[420]);
					}
					group.Append("{\"dimension\":\"searchAppearance\",\"operator\":\"equals\",\"expression\":\"" + EncodeJsonValue(value) + "\"}");
					group.Append(AeStrings[504]);
					filterGroups.Add(group);
					appearances.Add(value);
				}
			}
			else {
				if (filters.Count > 0) {
					StringBuilder group = new StringBuilder();
					group.Append(",\"dimensionFilterGroups\":[{\"groupType\":\"and\",\"filters\":[");
					bool first = true;
					foreach (string filter in filters) {
						if (first) first = false;
						else group.Append(AeStrings[420]);
						group.Append(filter);
					}
					group.Append(AeStrings[504]);
					filterGroups.Add(group);
				}
			}
			// Filter comparison builds a second filter set from its own options and adds it as a
			// second group. filterGroups then holds the main side before the second side, each
			// with a label in filterLabels.
			bool compareFilters = Query.IsFlagSet(AeStrings[508]);
			string secondLabel = Query.GetString(AeStrings[509]);
			if (compareFilters) {
				if (string.IsNullOrEmpty(filterLabel)) {
					filterLabel = AeStrings[510];
				}
				filterLabels.Add(filterLabel);
				// An empty StringBuilder is inserted when the main side has no filters, so the
				// second side's group lands at the next index.
				if (filterGroups.Count==0) filterGroups.Add(new StringBuilder());
				layout = AeStrings[448];
				List<string> secondFilters = new List<string>();
				string secondQueryOperator = Query.GetString(AeStrings[511]);
				string secondQueryExpression = Query.GetString(AeStrings[512]);
				if (secondQueryExpression.Contains(AeStrings[66])) {
					secondQueryExpression = await Query.ResolveReferenceAsync(secondQueryExpression, cts);
				}
				// The second set follows the same rules as the main one, but without splits. The
				// first filter that yields text fills secondLabel unless the option AeStrings[509]
				// already gave one.
				if (secondQueryOperator != AeStrings[488] && !string.IsNullOrEmpty(secondQueryExpression)) {
					secondFilters.Add("{\"dimension\":\"query\",\"operator\":\"" + secondQueryOperator + "\",\"expression\":\"" + EncodeJsonValue(secondQueryExpression) + "\"}");
					if (string.IsNullOrEmpty(secondLabel)) {
						secondLabel = AeStrings[489] + secondQueryOperator + " " + secondQueryExpression;
					}
				}
				string secondPageOperator = Query.GetString(AeStrings[513]);
				string secondPageExpression = Query.GetString(AeStrings[514]);
				if (secondPageExpression.Contains(AeStrings[66])) {
					secondPageExpression = await Query.ResolveReferenceAsync(secondPageExpression, cts);
				}
				if (secondPageOperator != AeStrings[488] && !string.IsNullOrEmpty(secondPageExpression)) {
					secondFilters.Add("{\"dimension\":\"page\",\"operator\":\"" + secondPageOperator + "\",\"expression\":\"" + EncodeJsonValue(secondPageExpression) + "\"}");
					if (string.IsNullOrEmpty(secondLabel)) {
						secondLabel = AeStrings[493] + secondPageOperator + " " + secondPageExpression;
					}
				}
				string secondCountry = Query.GetString(AeStrings[515]);
				if (secondCountry == AeStrings[495] || secondCountry == AeStrings[488]) {
					secondCountry = string.Empty;
				}
				// As on the main side, the second country is resolved as a reference only when its
				// own flag AeStrings[516] is set.
				if (Query.IsFlagSet(AeStrings[516])) {
					if (secondCountry.Contains(AeStrings[66])) {
						secondCountry = await Query.ResolveReferenceAsync(secondCountry, cts);
					}
				}
				if (!string.IsNullOrEmpty(secondCountry)) {
					foreach (string key in CountryNames.Keys) {
						if (secondCountry.Equals(CountryNames[key], StringComparison.OrdinalIgnoreCase) ||
							secondCountry.Equals(key, StringComparison.OrdinalIgnoreCase)) {
							secondCountry = key;
							break;
						}
					}
					// Once normalised to a CountryNames key when one matches, the second country
					// is always added as a filter.
					secondFilters.Add("{\"dimension\":\"country\",\"expression\":\"" + EncodeJsonValue(secondCountry) + "\"}");
					if (string.IsNullOrEmpty(secondLabel)) {
						secondLabel = AeStrings[498] + secondCountry;
					}
				}
				string secondDevice = Query.GetString(AeStrings[517]);
				if (secondDevice.Contains(AeStrings[66])) {
					secondDevice = await Query.ResolveReferenceAsync(secondDevice, cts);
				}
				if (!string.IsNullOrEmpty(secondDevice) && secondDevice != AeStrings[488]) {
					secondFilters.Add("{\"dimension\":\"device\",\"expression\":\"" + EncodeJsonValue(secondDevice) + "\"}");
					if (string.IsNullOrEmpty(secondLabel)) {
						secondLabel = AeStrings[500] + secondDevice;
					}
				}
				string secondAppearance = Query.GetString(AeStrings[518]);
				if (secondAppearance == AeStrings[488]) secondAppearance = string.Empty;
				if (secondAppearance.Contains(AeStrings[66])) {
					secondAppearance = await Query.ResolveReferenceAsync(secondAppearance, cts);
				}
				if (!string.IsNullOrEmpty(secondAppearance)) {
					foreach (string key in SearchAppearanceNames.Keys) {
						if (secondAppearance.Equals(SearchAppearanceNames[key], StringComparison.OrdinalIgnoreCase) ||
								secondAppearance.Equals(key, StringComparison.OrdinalIgnoreCase)) {
							secondAppearance = key;
							break;
						}
					}
					secondFilters.Add("{\"dimension\":\"searchAppearance\",\"expression\":\"" + EncodeJsonValue(secondAppearance) + "\"}");
					if (string.IsNullOrEmpty(secondLabel)) {
						secondLabel = AeStrings[503] + secondAppearance;
					}
				}
				// When no second filter yields a label, the same default AeStrings[510] used for
				// the main side applies.
				if (string.IsNullOrEmpty(secondLabel)) {
					secondLabel = AeStrings[510];
				}
				filterLabels.Add(secondLabel);
				// A second side with no filters still adds an empty group, so each side maps to
				// one group and one label.
				if (secondFilters.Count > 0) {
					StringBuilder group = new StringBuilder();
					group.Append(",\"dimensionFilterGroups\":[{\"groupType\":\"and\",\"filters\":[");
					bool first = true;
					foreach (string filter in secondFilters) {
						if (first) first = false;
						else group.Append(AeStrings[420]);
						group.Append(filter);
					}
					group.Append(AeStrings[504]);
					filterGroups.Add(group);
				}
				else {
					filterGroups.Add(new StringBuilder());
				}
			}
			// Request bodies follow the first matching case. Several periods give one request per
			// period, each with the first search type and first filter group. Otherwise several
			// search types give one per type; otherwise several filter groups give one per group;
			// otherwise there is a single request. The result branches below rely on
			// requests.Count matching the list that produced the requests.
			List<string> requests = new List<string>();
			if (startDates.Count > 1) {
				for (int i = 0; i < startDates.Count; i++) {
					StringBuilder request = new StringBuilder();
					// The body opens with the period bounds formatted in AeDateFormat; later
					// properties are appended with leading commas.
					request.Append("{\"startDate\":\"").Append(startDates[i].ToString(AeDateFormat)).Append("\",\"endDate\":\"").Append(endDates[i].ToString(AeDateFormat)).Append("\"");
					if (searchTypes.Count > 0) {
						request.Append(",\"searchType\":\"").Append(searchTypes[0]).Append("\"");
					}
					if (!string.IsNullOrEmpty(dimensionList)) {
						request.Append(",\"dimensions\":[");
						request.Append(dimensionList);
						request.Append(AeStrings[50]);
					}
					if (filterGroups.Count > 0) {
						request.Append(filterGroups[0]);
					}
					// dataState is hourly_all when the hour dimension AeStrings[519] is requested,
					// else all when freshData is set, else final.
					if (dimensions.Contains(AeStrings[519])) {
						request.Append(",\"dataState\":\"hourly_all\"");
					} else if (freshData) {
						request.Append(",\"dataState\":\"all\"");
					} else {
						request.Append(",\"dataState\":\"final\"");
					}
					request.Append(",\"rowLimit\":25000}");
					requests.Add(request.ToString());
				}
			} else if (searchTypes.Count > 1) {
				for (int i = 0; i < searchTypes.Count; i++) {
					StringBuilder request = new StringBuilder();
					request.Append("{\"startDate\":\"").Append(startDates[0].ToString(AeDateFormat)).Append("\",\"endDate\":\"").Append(endDates[0].ToString(AeDateFormat)).Append("\"");
					request.Append(",\"searchType\":\"").Append(searchTypes[i]).Append("\"");
					if (!string.IsNullOrEmpty(dimensionList)) {
						request.Append(",\"dimensions\":[");
						request.Append(dimensionList);
						request.Append(AeStrings[50]);
					}
					// Search type requests pair with filter groups by index only when both lists
					// have the same length. Otherwise every request uses the first group.
					if (filterGroups.Count == searchTypes.Count) {
						request.Append(filterGroups[i]);
					} else if (filterGroups.Count > 0) {
						request.Append(filterGroups[0]);
					}
					if (dimensions.Contains(AeStrings[519])) {
						request.Append(",\"dataState\":\"hourly_all\"");
					} else if (freshData) {
						request.Append(",\"dataState\":\"all\"");
					} else {
						request.Append(",\"dataState\":\"final\"");
					}
					request.Append(",\"rowLimit\":25000}");
					requests.Add(request.ToString());
				}
			} else if (filterGroups.Count > 1) {
				for (int i = 0; i < filterGroups.Count; i++) {
					StringBuilder request = new StringBuilder();
					request.Append("{\"startDate\":\"").Append(startDates[0].ToString(AeDateFormat)).Append("\",\"endDate\":\"").Append(endDates[0].ToString(AeDateFormat)).Append("\"");
					if (searchTypes.Count > 1) {
						request.Append(",\"searchType\":\"").Append(searchTypes[i]).Append("\"");
					} else if (searchTypes.Count > 0) {
						request.Append(",\"searchType\":\"").Append(searchTypes[0]).Append("\"");
					}
					if (!string.IsNullOrEmpty(dimensionList)) {
						request.Append(",\"dimensions\":[");
						request.Append(dimensionList);
						request.Append(AeStrings[50]);
					}
					request.Append(filterGroups[i]);
					if (dimensions.Contains(AeStrings[519])) {
						request.Append(",\"dataState\":\"hourly_all\"");
					} else if (freshData) {
						request.Append(",\"dataState\":\"all\"");
					} else {
						request.Append(",\"dataState\":\"final\"");
					}
					request.Append(",\"rowLimit\":25000}");
					requests.Add(request.ToString());
				}
			} else {
				// The single request uses the only period, the first search type and the first
				// filter group if any.
				StringBuilder request = new StringBuilder();
				request.Append("{\"startDate\":\"").Append(startDates[0].ToString(AeDateFormat)).Append("\",\"endDate\":\"").Append(endDates[0].ToString(AeDateFormat)).Append("\"");
				if (searchTypes.Count > 0) {
					request.Append(",\"searchType\":\"").Append(searchTypes[0]).Append("\"");
				}
				if (!string.IsNullOrEmpty(dimensionList)) {
					request.Append(",\"dimensions\":[");
					request.Append(dimensionList);
					request.Append(AeStrings[50]);
				}
				if (filterGroups.Count > 0) {
					request.Append(filterGroups[0]);
				}
				if (dimensions.Contains(AeStrings[519])) {
					request.Append(",\"dataState\":\"hourly_all\"");
				} else if (freshData) {
					request.Append(",\"dataState\":\"all\"");
				} else {
					request.Append(",\"dataState\":\"final\"");
				}
				request.Append(",\"rowLimit\":25000}");
				requests.Add(request.ToString());
			}
			// One SemaphoreSlim with 16 slots is shared by every RunRequestAsync call of this
			// query.
			SemaphoreSlim throttle = new SemaphoreSlim(16);
			// RequestResults is shared with RunRequestAsync and read by request index. It is
			// cleared first, so the waiting loops below only see results of this query.
			RequestResults.Clear();
			List<string> labels = new List<string>();
			List<string> columns = new List<string>();
			ColumnTable table = new ColumnTable();
			StringBuilder queryUrl = new StringBuilder();
			// The base URL with the escaped site URL is built once; each request gets its own
			// StringBuilder copy of it.
			queryUrl.Append(ApiBaseUrl + AeStrings[520]);
			queryUrl.Append(Uri.EscapeDataString(siteUrl));//siteUrl
			queryUrl.Append(AeStrings[521]);
			queryUrl.Append(AeStrings[522]);
			try {
				// The result branch is picked by layout and split, and by whether the count of the
				// list that produced the requests equals requests.Count. The cases are period
				// comparison, period split, filter comparison, then device, search type,
				// appearance, country, page and query splits, else a single request. Each branch
				// builds key column names and a label per request, starts the requests, and then
				// collects results in index order.
				if (layout == AeStrings[448] && startDates.Count == requests.Count) {
					// columns lists the key columns passed to MergeByKeys. These are the dimension
					// names, replaced by their DimensionNames display names when friendlyNames is
					// set. In that mode a dimension with no DimensionNames entry is left out of
					// columns.
					if (friendlyNames) {
						foreach (string dimension in dimensions) {
							foreach (var item in DimensionNames) {
								if (dimension == item.Key) {
									columns.Add(item.Value);
									break;
								}
							}
						}
					} else {
						columns.AddRange(dimensions);
					}
					int loopTo = startDates.Count;
					for (int i = 0; i < loopTo; i++) {
						// Labels tell periods apart in merged column names. An inline label is the
						// start, AeStrings[523], the end and a space. Otherwise AeStrings[49] is
						// prefixed to the start's format string, and the label ends with
						// AeStrings[50] and a newline. singleDate drops the end part. The final
						// regrouping splits metric names on the last space or on the newline, so
						// these endings matter.
						string label = string.Empty;
						DateTime rangeStartDate = startDates[i];//startDate
						DateTime rangeEndDate = endDates[i];//endDate
						if (inlineLabels) {
							label = rangeStartDate.ToString(dateFormat);
							if (!singleDate) label += AeStrings[523] + rangeEndDate.ToString(dateFormat);
							label += " ";
						} else {
							label = rangeStartDate.ToString(AeStrings[49] + dateFormat);
							if (!singleDate) label += AeStrings[523] + rangeEndDate.ToString(dateFormat);
							label += AeStrings[50] + Environment.NewLine;
						}
						labels.Add(label);
						StringBuilder requestUrl = new StringBuilder(queryUrl.ToString());
						string payload = requests[i];
						// Loop values are copied to locals, so each lambda captures its own
						// request rather than the shared loop variable.
						int index = i;
						ColumnTable constantColumns = new ColumnTable();
						// Requests here are started one at a time through an awaited Task.Run and
						// reported with AeReadyFlag. The loop below still waits for each index to
						// appear in RequestResults.
						await Task.Run(() => RunRequestAsync(requestUrl, payload, index, constantColumns, accessToken, dimensions, metrics, markIncomplete, sortColumns, rowLimit, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					// Results are collected strictly in index order, so labels[j] and the merge
					// order follow request order whatever the completion order. DoEvents and an 85
					// ms delay repeat until index j is present or cancellation is requested. A
					// cancellation during Task.Delay throws, and the catch at the end of this try
					// handles it.
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							DoEvents();
							await Task.Delay(85, cts.Token);
						} while (!RequestResults.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (RequestResults.ContainsKey(j)) {
								ColumnTable result = RequestResults[j];
								string status = result.AeErrorText;
								// A non-empty error text from any result overwrites the table's
								// status, so the last failing request's text is kept.
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								// For period comparisons, each result's date column is replaced by
								// the position of each distinct date within that result, so rows
								// from different periods line up by day offset when merged: dates
								// a, a, b become 0, 0, 1. The column and its entry in columns are
								// renamed together, so MergeByKeys keys on the index. Only the
								// first date or hour column found is handled, and errors are
								// ignored.
								for (int p = 0; p < result.ColumnNames.Count; p++) {
									try {
										if (result.ColumnNames[p].Equals(AeStrings[274], StringComparison.OrdinalIgnoreCase)) {
											try {
												// Distinct dates are counted on the formatted text,
												// so a dateFormat without the day would give two
												// days the same index.
												List<string> dateValues = result.GetColumnAsDateStrings(p, dateFormat);
												Dictionary<string, int> distinctDates = new Dictionary<string, int>();
												List<string> dateIndexes = new List<string>();
												int next = 0;
												foreach (string dateValue in dateValues) {
													if (!distinctDates.ContainsKey(dateValue)) {
														distinctDates.Add(dateValue, next);
														next++;
													}
													dateIndexes.Add(distinctDates[dateValue].ToString());
												}
												if (friendlyNames) {
													result.ColumnNames[p] = AeStrings[528];
													result.StringColumns[p] = dateIndexes;
													for (int c = 0; c < columns.Count; c++) {
														if (columns[c] == AeStrings[529]) {
															columns[c] = AeStrings[528];
															break;
														}
													}
												} else {
													result.ColumnNames[p] = AeStrings[530];
													result.StringColumns[p] = dateIndexes;
													for (int c = 0; c < columns.Count; c++) {
														if (columns[c] == AeStrings[274]) {
															columns[c] = AeStrings[530];
															break;
														}
													}
												}
											}
											catch {
											}
											break;
										}
										else if (result.ColumnNames[p].Equals(AeStrings[519], StringComparison.OrdinalIgnoreCase)) {
											try {
												List<string> hourValues = result.GetColumnAsDateStrings(p, hourFormat);
												Dictionary<string, int> distinctHours = new Dictionary<string, int>();
												List<string> hourIndexes = new List<string>();
												int next = 0;
												foreach (string hourValue in hourValues) {
													if (!distinctHours.ContainsKey(hourValue)) {
														distinctHours.Add(hourValue, next);
														next++;
													}
													hourIndexes.Add(distinctHours[hourValue].ToString());
												}
												// The hour text is re-rendered only after the index
												// list is built, because both are read from the same
												// column.
												List<string> hourSource = result.GetColumnAsDateStrings(p, hourSourceFormat);
												result.StringColumns[p] = hourSource;
												if (friendlyNames) {
													result.InsertColumn(p, hourIndexes, AeStrings[528]);
													if (!columns.Contains(AeStrings[528])) columns.Insert(p, AeStrings[528]);
												} else {
													result.InsertColumn(p, hourIndexes, AeStrings[530]);
													if (!columns.Contains(AeStrings[530])) columns.Insert(p, AeStrings[530]);
												}
											}
											catch {
											}
											break;
										}
									}
									catch {
									}
								}
								// Layout AeStrings[439] stacks rows. Other layouts merge on the
								// key columns, with the request's label applied. The slot is then
								// set to null to release the result.
								if (layout == AeStrings[439]) {
									table.AppendRows(RequestResults[j]);
								} else {
									table.MergeByKeys(RequestResults[j], columns, labels[j]);
								}
								RequestResults[j] = null;
							}
						}
						j++;
					}
				} else if (startDates.Count > 1 && startDates.Count == requests.Count) {
					if (layout == AeStrings[439]) {
						if (splitMode == AeStrings[531] | singleDate) {
							if (friendlyNames) columns.Add(AeStrings[532]);
							else columns.Add(AeStrings[533]);
						} else {
							if (friendlyNames) {
								columns.Add(AeStrings[532]);
								columns.Add(AeStrings[534]);
							} else {
								columns.Add(AeStrings[533]);
								columns.Add(AeStrings[535]);
							}
						}
					}
					if (friendlyNames) {
						foreach (string dimension in dimensions) {
							foreach (var item in DimensionNames) {
								if (dimension == item.Key) {
									columns.Add(item.Value);
									break;
								}
							}
						}
					} else {
						columns.AddRange(dimensions);
					}
					int loopTo = startDates.Count;
					for (int i = 0; i < loopTo; i++) {
						string label = string.Empty;
						string startLabel = startDates[i].ToString(dateFormat);
						string endLabel = endDates[i].ToString(dateFormat);
						if (inlineLabels) {
							label = startLabel;
							if (splitMode != AeStrings[531] && !singleDate) label += AeStrings[523] + endLabel;
							label += " ";
						} else {
							label = AeStrings[49] + startLabel;
							if (splitMode != AeStrings[531] && !singleDate) label += AeStrings[523] + endLabel;
							label += AeStrings[50] + Environment.NewLine;
						}
						labels.Add(label);
						StringBuilder requestUrl = new StringBuilder(queryUrl.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable constantColumns = new ColumnTable();
						// For stacked rows, constantColumns carries the period bounds as one-value
						// date columns, passed to RunRequestAsync with the request.
						if (layout == AeStrings[439])
						{
							DateTime? periodStart = new DateTime?(startDates[i]);
							DateTime? periodEnd = new DateTime?(endDates[i]);
							if (splitMode == AeStrings[531] | singleDate)
							{
								if (friendlyNames)
								{
									constantColumns.addColumn(new List<DateTime?>() { periodStart }, AeStrings[532]);
								}
								else
								{
									constantColumns.addColumn(new List<DateTime?>() { periodStart }, AeStrings[533]);
								}
							}
							else
							{
								if (friendlyNames)
								{
									constantColumns.addColumn(new List<DateTime?>() { periodStart }, AeStrings[532]);
									constantColumns.addColumn(new List<DateTime?>() { periodEnd }, AeStrings[534]);
								}
								else
								{
									constantColumns.addColumn(new List<DateTime?>() { periodStart }, AeStrings[533]);
									constantColumns.addColumn(new List<DateTime?>() { periodEnd }, AeStrings[535]);
								}
							}
						}
						// Here the Task.Run wrapper is not awaited. Requests start 50 ms apart, so
						// several can be in flight at once, all sharing the semaphore passed in.
						Task.Run(() => RunRequestAsync(requestUrl, payload, index, constantColumns, accessToken, dimensions, metrics, markIncomplete, sortColumns, rowLimit, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
						await Task.Delay(50);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							DoEvents();
							await Task.Delay(85, cts.Token);
						} while (!RequestResults.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (RequestResults.ContainsKey(j)) {
								string status = RequestResults[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(RequestResults[j]);
								} else {
									table.MergeByKeys(RequestResults[j], columns, labels[j]);
								}
								RequestResults[j] = null;
							}
						}
						j++;
					}
					// After merging, the first text hour column (type 1) is re-rendered in
					// hourSourceFormat. A copy in hourFormat is inserted before it under the date
					// column name AeStrings[529] or AeStrings[274]. Errors are ignored.
					if (keepHour) {
						int hourColumn = -1;
						for (int c = 0; c < table.ColumnNames.Count; c++) {
							if (table.ColumnNames[c].Equals(AeStrings[519], StringComparison.OrdinalIgnoreCase)) {
								if (table.ColumnTypes[c] == 1) {
									hourColumn = c;
									break;
								}
							}
						}
						if (hourColumn > -1) {
							try {
								List<string> hourSource = table.GetColumnAsDateStrings(hourColumn, hourSourceFormat);
								List<string> hourValues = table.GetColumnAsDateStrings(hourColumn, hourFormat);
								table.StringColumns[hourColumn] = hourSource;
								if (friendlyNames) table.InsertColumn(hourColumn, hourValues, AeStrings[529]);
								else table.InsertColumn(hourColumn, hourValues, AeStrings[274]);
							} catch {
							}
						}
					}
				} else if (layout == AeStrings[448] && filterGroups.Count == requests.Count) {
					if (friendlyNames) {
						foreach (string dimension in dimensions) {
							foreach (var item in DimensionNames) {
								if (dimension == item.Key) {
									columns.Add(item.Value);
									break;
								}
							}
						}
					} else {
						columns.AddRange(dimensions);
					}
					int loopTo = filterGroups.Count;
					for (int i = 0; i < loopTo; i++) {
						string label = string.Empty;
						if (inlineLabels) {
							label = filterLabels[i] + " ";
						} else {
							label = filterLabels[i] + Environment.NewLine;
						}
						labels.Add(label);
						StringBuilder requestUrl = new StringBuilder(queryUrl.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable constantColumns = new ColumnTable();
						await Task.Run(() => RunRequestAsync(requestUrl, payload, index, constantColumns, accessToken, dimensions, metrics, markIncomplete, sortColumns, rowLimit, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							DoEvents();
							await Task.Delay(85, cts.Token);
						} while (!RequestResults.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (RequestResults.ContainsKey(j)) {
								string status = RequestResults[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(RequestResults[j]);
								} else {
									table.MergeByKeys(RequestResults[j], columns, labels[j]);
								}
								RequestResults[j] = null;
							}
						}
						j++;
					}
					if (keepHour) {
						int hourColumn = -1;
						for (int c = 0; c < table.ColumnNames.Count; c++) {
							if (table.ColumnNames[c].Equals(AeStrings[519], StringComparison.OrdinalIgnoreCase)) {
								if (table.ColumnTypes[c] == 1) {
									hourColumn = c;
									break;
								}
							}
						}
						if (hourColumn > -1) {
							try {
								List<string> hourSource = table.GetColumnAsDateStrings(hourColumn, hourSourceFormat);
								List<string> hourValues = table.GetColumnAsDateStrings(hourColumn, hourFormat);
								table.StringColumns[hourColumn] = hourSource;
								if (friendlyNames) table.InsertColumn(hourColumn, hourValues, AeStrings[529]);
								else table.InsertColumn(hourColumn, hourValues, AeStrings[274]);
							} catch {
							}
						}
					}
				} else if (splitMode == AeStrings[499] && devices.Count == requests.Count) {
					string deviceColumn = AeStrings[465];
					if (layout == AeStrings[439]) {
						if (friendlyNames) {
							if (dimensions.Contains(AeStrings[465])) deviceColumn = AeStrings[536];
							else deviceColumn = AeStrings[537];
						} else {
							if (dimensions.Contains(AeStrings[465])) deviceColumn = AeStrings[538];
							else deviceColumn = AeStrings[465];
						}
						columns.Add(deviceColumn);
					}
					if (friendlyNames) {
						foreach (string dimension in dimensions) {
							foreach (var item in DimensionNames) {
								if (dimension == item.Key) {
									columns.Add(item.Value);
									break;
								}
							}
						}
					} else {
						columns.AddRange(dimensions);
					}
					int loopTo = devices.Count;
					for (int i = 0; i < loopTo; i++) {
						string label = string.Empty;
						// The label shows the DeviceNames display name only in friendly mode;
						// otherwise it shows the raw device value.
						string deviceName = devices[i];
						if (friendlyNames) {
							foreach (var item in DeviceNames) {
								if (item.Key == deviceName) {
									deviceName = item.Value;
									break;
								}
							}
						}
						if (inlineLabels) {
							label = deviceName + " ";
						} else {
							label = AeStrings[49] + deviceName + AeStrings[50] + Environment.NewLine;
						}
						labels.Add(label);
						StringBuilder requestUrl = new StringBuilder(queryUrl.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable constantColumns = new ColumnTable();
						if (layout == AeStrings[439]) {
							string deviceValue = devices[i];
							if (friendlyNames) {
								bool found = false;
								foreach (var item in DeviceNames) {
									if (item.Key == deviceValue) {
										found = true;
										constantColumns.addColumn(new List<string>() { item.Value }, deviceColumn);
										break;
									}
								}
								if (!found) {
									constantColumns.addColumn(new List<string>() { deviceValue }, deviceColumn);
								}
							} else {
								constantColumns.addColumn(new List<string>() { deviceValue }, deviceColumn);
							}
						}
						await Task.Run(() => RunRequestAsync(requestUrl, payload, index, constantColumns, accessToken, dimensions, metrics, markIncomplete, sortColumns, rowLimit, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							DoEvents();
							await Task.Delay(85, cts.Token);
						} while (!RequestResults.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (RequestResults.ContainsKey(j)) {
								string status = RequestResults[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(RequestResults[j]);
								} else {
									table.MergeByKeys(RequestResults[j], columns, labels[j]);
								}
								RequestResults[j] = null;
							}
						}
						j++;
					}
					if (keepHour) {
						int hourColumn = -1;
						for (int c = 0; c < table.ColumnNames.Count; c++) {
							if (table.ColumnNames[c].Equals(AeStrings[519], StringComparison.OrdinalIgnoreCase)) {
								if (table.ColumnTypes[c] == 1) {
									hourColumn = c;
									break;
								}
							}
						}
						if (hourColumn > -1) {
							try {
								List<string> hourSource = table.GetColumnAsDateStrings(hourColumn, hourSourceFormat);
								List<string> hourValues = table.GetColumnAsDateStrings(hourColumn, hourFormat);
								table.StringColumns[hourColumn] = hourSource;
								if (friendlyNames) table.InsertColumn(hourColumn, hourValues, AeStrings[529]);
								else table.InsertColumn(hourColumn, hourValues, AeStrings[274]);
							} catch {
							}
						}
					}
				} else if (splitMode == AeStrings[464] && searchTypes.Count == requests.Count) {
					string searchTypeColumn = AeStrings[539];
					if (layout == AeStrings[439]) {
						if (friendlyNames) {
							if (dimensions.Contains(AeStrings[539])) searchTypeColumn = AeStrings[540];
							else searchTypeColumn = AeStrings[541];
						} else {
							if (dimensions.Contains(AeStrings[539])) searchTypeColumn = AeStrings[542];
							else searchTypeColumn = AeStrings[539];
						}
						columns.Add(searchTypeColumn);
					}
					if (friendlyNames) {
						foreach (string dimension in dimensions) {
							foreach (var item in DimensionNames) {
								if (dimension == item.Key) {
									columns.Add(item.Value);
									break;
								}
							}
						}
					} else {
						columns.AddRange(dimensions);
					}
					int loopTo = searchTypes.Count;
					for (int i = 0; i < loopTo; i++) {
						string label = string.Empty;
						string searchTypeName = searchTypes[i];
						if (friendlyNames) {
							foreach (var item in SearchTypeNames) {
								if (item.Key == searchTypeName) {
									searchTypeName = item.Value;
									break;
								}
							}
						}
						if (inlineLabels) {
							label = searchTypeName + " ";
						} else {
							label = AeStrings[49] + searchTypeName + AeStrings[50] + Environment.NewLine;
						}
						labels.Add(label);
						StringBuilder requestUrl = new StringBuilder(queryUrl.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable constantColumns = new ColumnTable();
						if (layout == AeStrings[439]) {
							string searchTypeValue = searchTypes[i];
							if (friendlyNames) {
								bool found = false;
								foreach (var item in SearchTypeNames) {
									if (item.Key == searchTypeValue) {
										found = true;
										constantColumns.addColumn(new List<string>() { item.Value }, searchTypeColumn);
										break;
									}
								}
								if (!found) {
									constantColumns.addColumn(new List<string>() { searchTypeValue }, searchTypeColumn);
								}
							} else {
								constantColumns.addColumn(new List<string>() { searchTypeValue }, searchTypeColumn);
							}
						}
						await Task.Run(() => RunRequestAsync(requestUrl, payload, index, constantColumns, accessToken, dimensions, metrics, markIncomplete, sortColumns, rowLimit, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							DoEvents();
							await Task.Delay(85, cts.Token);
						} while (!RequestResults.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (RequestResults.ContainsKey(j)) {
								string status = RequestResults[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(RequestResults[j]);
								} else {
									table.MergeByKeys(RequestResults[j], columns, labels[j]);
								}
								RequestResults[j] = null;
							}
						}
						j++;
					}
					if (keepHour) {
						int hourColumn = -1;
						for (int c = 0; c < table.ColumnNames.Count; c++) {
							if (table.ColumnNames[c].Equals(AeStrings[519], StringComparison.OrdinalIgnoreCase)) {
								if (table.ColumnTypes[c] == 1) {
									hourColumn = c;
									break;
								}
							}
						}
						if (hourColumn > -1) {
							try {
								List<string> hourSource = table.GetColumnAsDateStrings(hourColumn, hourSourceFormat);
								List<string> hourValues = table.GetColumnAsDateStrings(hourColumn, hourFormat);
								table.StringColumns[hourColumn] = hourSource;
								if (friendlyNames) table.InsertColumn(hourColumn, hourValues, AeStrings[529]);
								else table.InsertColumn(hourColumn, hourValues, AeStrings[274]);
							} catch {
							}
						}
					}
				} else if (splitMode == AeStrings[502] && appearances.Count == requests.Count) {
					string appearanceColumn = AeStrings[501];
					if (layout == AeStrings[439]) {
						if (friendlyNames) {
							if (dimensions.Contains(AeStrings[501])) appearanceColumn = AeStrings[543];
							else appearanceColumn = AeStrings[544];
						} else {
							if (dimensions.Contains(AeStrings[501])) appearanceColumn = AeStrings[545];
							else appearanceColumn = AeStrings[501];
						}
						columns.Add(appearanceColumn);
					}
					if (friendlyNames) {
						foreach (string dimension in dimensions) {
							foreach (var item in DimensionNames) {
								if (dimension == item.Key) {
									columns.Add(item.Value);
									break;
								}
							}
						}
					} else {
						columns.AddRange(dimensions);
					}
					int loopTo = requests.Count;
					for (int i = 0; i < loopTo; i++) {
						string appearanceKey = appearances[i];
						foreach (string key in SearchAppearanceNames.Keys) {
							if (appearanceKey.Equals(SearchAppearanceNames[key], StringComparison.OrdinalIgnoreCase) ||
									appearanceKey.Equals(key, StringComparison.OrdinalIgnoreCase)) {
								appearanceKey = key;
								break;
							}
						}
						string label = string.Empty;
						string appearanceName = appearanceKey;
						if (friendlyNames) {
							if (SearchAppearanceNames.ContainsKey(appearanceName)) appearanceName = SearchAppearanceNames[appearanceName];
						}
						if (inlineLabels) {
							label = appearanceName + " ";
						} else {
							label = AeStrings[49] + appearanceName + AeStrings[50] + Environment.NewLine;
						}
						labels.Add(label);
						StringBuilder requestUrl = new StringBuilder(queryUrl.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable constantColumns = new ColumnTable();
						if (layout == AeStrings[439]) {
							if (friendlyNames) {
								constantColumns.addColumn(new List<string>() { appearanceName }, appearanceColumn);
							} else {
								constantColumns.addColumn(new List<string>() { appearanceKey }, appearanceColumn);
							}
						}
						await Task.Run(() => RunRequestAsync(requestUrl, payload, index, constantColumns, accessToken, dimensions, metrics, markIncomplete, sortColumns, rowLimit, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							DoEvents();
							await Task.Delay(85, cts.Token);
						} while (!RequestResults.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (RequestResults.ContainsKey(j)) {
								string status = RequestResults[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(RequestResults[j]);
								} else {
									table.MergeByKeys(RequestResults[j], columns, labels[j]);
								}
								RequestResults[j] = null;
							}
						}
						j++;
					}
					if (keepHour) {
						int hourColumn = -1;
						for (int c = 0; c < table.ColumnNames.Count; c++) {
							if (table.ColumnNames[c].Equals(AeStrings[519], StringComparison.OrdinalIgnoreCase)) {
								if (table.ColumnTypes[c] == 1) {
									hourColumn = c;
									break;
								}
							}
						}
						if (hourColumn > -1) {
							try {
								List<string> hourSource = table.GetColumnAsDateStrings(hourColumn, hourSourceFormat);
								List<string> hourValues = table.GetColumnAsDateStrings(hourColumn, hourFormat);
								table.StringColumns[hourColumn] = hourSource;
								if (friendlyNames) table.InsertColumn(hourColumn, hourValues, AeStrings[529]);
								else table.InsertColumn(hourColumn, hourValues, AeStrings[274]);
							} catch {
							}
						}
					}
				} else if (splitMode == AeStrings[497] && countries.Count == requests.Count) {
					string countryColumn = AeStrings[494];
					if (layout == AeStrings[439]) {
						if (friendlyNames) {
							if (dimensions.Contains(AeStrings[494])) countryColumn = AeStrings[546];
							else countryColumn = AeStrings[547];
						} else {
							if (dimensions.Contains(AeStrings[494])) countryColumn = AeStrings[548];
							else countryColumn = AeStrings[494];
						}
						columns.Add(countryColumn);
					}
					if (friendlyNames) {
						foreach (string dimension in dimensions) {
							foreach (var item in DimensionNames) {
								if (dimension == item.Key) {
									columns.Add(item.Value);
									break;
								}
							}
						}
					} else {
						columns.AddRange(dimensions);
					}
					int loopTo = countries.Count;
					for (int i = 0; i < loopTo; i++) {
						string countryCode = countries[i];
						foreach (string key in CountryNames.Keys) {
							if (countryCode.Equals(CountryNames[key], StringComparison.OrdinalIgnoreCase) ||
									countryCode.Equals(key, StringComparison.OrdinalIgnoreCase)) {
								countryCode = key;
								break;
							}
						}
						string label = string.Empty;
						string countryName = countryCode;
						if (friendlyNames) {
							if (CountryNames.ContainsKey(countryName)) countryName = CountryNames[countryName];
						}
						if (inlineLabels) {
							label = countryName + " ";
						} else {
							label = AeStrings[49] + countryName + AeStrings[50] + Environment.NewLine;
						}
						labels.Add(label);
						StringBuilder requestUrl = new StringBuilder(queryUrl.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable constantColumns = new ColumnTable();
						if (layout == AeStrings[439]) {
							if (friendlyNames) {
								constantColumns.addColumn(new List<string>() { countryName }, countryColumn);
							} else {
								constantColumns.addColumn(new List<string>() { countryCode }, countryColumn);
							}
						}
						await Task.Run(() => RunRequestAsync(requestUrl, payload, index, constantColumns, accessToken, dimensions, metrics, markIncomplete, sortColumns, rowLimit, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							DoEvents();
							await Task.Delay(85, cts.Token);
						} while (!RequestResults.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (RequestResults.ContainsKey(j)) {
								string status = RequestResults[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(RequestResults[j]);
								} else {
									table.MergeByKeys(RequestResults[j], columns, labels[j]);
								}
								RequestResults[j] = null;
							}
						}
						j++;
					}
					if (keepHour) {
						int hourColumn = -1;
						for (int c = 0; c < table.ColumnNames.Count; c++) {
							if (table.ColumnNames[c].Equals(AeStrings[519], StringComparison.OrdinalIgnoreCase)) {
								if (table.ColumnTypes[c] == 1) {
									hourColumn = c;
									break;
								}
							}
						}
						if (hourColumn > -1) {
							try {
								List<string> hourSource = table.GetColumnAsDateStrings(hourColumn, hourSourceFormat);
								List<string> hourValues = table.GetColumnAsDateStrings(hourColumn, hourFormat);
								table.StringColumns[hourColumn] = hourSource;
								if (friendlyNames) table.InsertColumn(hourColumn, hourValues, AeStrings[529]);
								else table.InsertColumn(hourColumn, hourValues, AeStrings[274]);
							} catch {
							}
						}
					}
				} else if (splitMode == AeStrings[492] && pages.Count == requests.Count) {
					if (layout == AeStrings[439]) {
						if (friendlyNames) {
							columns.Add(AeStrings[549]);
						} else {
							columns.Add(AeStrings[490]);
						}
					}
					if (friendlyNames) {
						foreach (string dimension in dimensions) {
							foreach (var item in DimensionNames) {
								if (dimension == item.Key) {
									columns.Add(item.Value);
									break;
								}
							}
						}
					} else {
						columns.AddRange(dimensions);
					}
					int loopTo = pages.Count;
					for (int i = 0; i < loopTo; i++) {
						string label = string.Empty;
						if (inlineLabels) {
							label = pages[i] + " ";
						} else {
							label = AeStrings[49] + pages[i] + AeStrings[50] + Environment.NewLine;
						}
						labels.Add(label);
						StringBuilder requestUrl = new StringBuilder(queryUrl.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable constantColumns = new ColumnTable();
						if (layout == AeStrings[439]) {
							if (friendlyNames) {
								constantColumns.addColumn(new List<string>() { pages[i] }, AeStrings[549]);
							} else {
								constantColumns.addColumn(new List<string>() { pages[i] }, AeStrings[490]);
							}
						}
						await Task.Run(() => RunRequestAsync(requestUrl, payload, index, constantColumns, accessToken, dimensions, metrics, markIncomplete, sortColumns, rowLimit, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							DoEvents();
							await Task.Delay(85, cts.Token);
						} while (!RequestResults.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (RequestResults.ContainsKey(j)) {
								string status = RequestResults[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(RequestResults[j]);
								} else {
									table.MergeByKeys(RequestResults[j], columns, labels[j]);
								}
								RequestResults[j] = null;
							}
						}
						j++;
					}
					if (keepHour) {
						int hourColumn = -1;
						for (int c = 0; c < table.ColumnNames.Count; c++) {
							if (table.ColumnNames[c].Equals(AeStrings[519], StringComparison.OrdinalIgnoreCase)) {
								if (table.ColumnTypes[c] == 1) {
									hourColumn = c;
									break;
								}
							}
						}
						if (hourColumn > -1) {
							try {
								List<string> hourSource = table.GetColumnAsDateStrings(hourColumn, hourSourceFormat);
								List<string> hourValues = table.GetColumnAsDateStrings(hourColumn, hourFormat);
								table.StringColumns[hourColumn] = hourSource;
								if (friendlyNames) table.InsertColumn(hourColumn, hourValues, AeStrings[529]);
								else table.InsertColumn(hourColumn, hourValues, AeStrings[274]);
							} catch {
							}
						}
					}
				} else if (splitMode == AeStrings[487] && queries.Count == requests.Count) {
					if (layout == AeStrings[439]) {
						if (friendlyNames) {
							columns.Add(AeStrings[550]);
						} else {
							columns.Add(AeStrings[466]);
						}
					}
					if (friendlyNames) {
						foreach (string dimension in dimensions) {
							foreach (var item in DimensionNames) {
								if (dimension == item.Key) {
									columns.Add(item.Value);
									break;
								}
							}
						}
					} else {
						columns.AddRange(dimensions);
					}
					int loopTo = queries.Count;
					for (int i = 0; i < loopTo; i++) {
						string label = string.Empty;
						if (inlineLabels) {
							label = queries[i] + " ";
						} else {
							label = AeStrings[49] + queries[i] + AeStrings[50] + Environment.NewLine;
						}
						labels.Add(label);
						StringBuilder requestUrl = new StringBuilder(queryUrl.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable constantColumns = new ColumnTable();
						if (layout == AeStrings[439]) {
							if (friendlyNames) {
								constantColumns.addColumn(new List<string>() { queries[i] }, AeStrings[550]);
							} else {
								constantColumns.addColumn(new List<string>() { queries[i] }, AeStrings[466]);
							}
						}
						await Task.Run(() => RunRequestAsync(requestUrl, payload, index, constantColumns, accessToken, dimensions, metrics, markIncomplete, sortColumns, rowLimit, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							DoEvents();
							await Task.Delay(85, cts.Token);
						} while (!RequestResults.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (RequestResults.ContainsKey(j)) {
								string status = RequestResults[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(RequestResults[j]);
								} else {
									table.MergeByKeys(RequestResults[j], columns, labels[j]);
								}
								RequestResults[j] = null;
							}
						}
						j++;
					}
					if (keepHour) {
						int hourColumn = -1;
						for (int c = 0; c < table.ColumnNames.Count; c++) {
							if (table.ColumnNames[c].Equals(AeStrings[519], StringComparison.OrdinalIgnoreCase)) {
								if (table.ColumnTypes[c] == 1) {
									hourColumn = c;
									break;
								}
							}
						}
						if (hourColumn > -1) {
							try {
								List<string> hourSource = table.GetColumnAsDateStrings(hourColumn, hourSourceFormat);
								List<string> hourValues = table.GetColumnAsDateStrings(hourColumn, hourFormat);
								table.StringColumns[hourColumn] = hourSource;
								if (friendlyNames) table.InsertColumn(hourColumn, hourValues, AeStrings[529]);
								else table.InsertColumn(hourColumn, hourValues, AeStrings[274]);
							} catch {
							}
						}
					}
				} else {
					int loopTo = 1;
					labels.Add(string.Empty);
					StringBuilder requestUrl = new StringBuilder(queryUrl.ToString());
					string payload = requests[0];
					int index = 0;
					ColumnTable constantColumns = new ColumnTable();
					await Task.Run(() => RunRequestAsync(requestUrl, payload, index, constantColumns, accessToken, dimensions, metrics, markIncomplete, sortColumns, rowLimit, friendlyNames, throttle, loopTo, cts));
					do {
						DoEvents();
						await Task.Delay(85, cts.Token);
					} while (!RequestResults.ContainsKey(0) && !cts.IsCancellationRequested);
					if (!cts.IsCancellationRequested) table = RequestResults[0];
					if (keepHour) {
						int hourColumn = -1;
						for (int c = 0; c < table.ColumnNames.Count; c++) {
							if (table.ColumnNames[c].Equals(AeStrings[519], StringComparison.OrdinalIgnoreCase)) {
								if (table.ColumnTypes[c] == 1) {
									hourColumn = c;
									break;
								}
							}
						}
						if (hourColumn > -1) {
							try {
								List<string> hourSource = table.GetColumnAsDateStrings(hourColumn, hourSourceFormat);
								List<string> hourValues = table.GetColumnAsDateStrings(hourColumn, hourFormat);
								table.StringColumns[hourColumn] = hourSource;
								if (friendlyNames) table.InsertColumn(hourColumn, hourValues, AeStrings[529]);
								else table.InsertColumn(hourColumn, hourValues, AeStrings[274]);
							} catch {
							}
						}
					}
				}
			} catch (Exception ex) {
				table.AeErrorText = AeExceptionPrefix + ex.Message;
			}
			// Post-processing runs only when the status text is exactly OK and no cancellation was
			// requested.
			if (table.AeErrorText == "OK" && !cts.IsCancellationRequested) {
				bool anyCompare = comparePrevious | compareWeekAgo | compareYearAgo | compareCustom;
				// With differences or percent changes requested for a comparison, columns are
				// regrouped. Key columns keep their order (type 1 text, type 3 dates, type 0
				// header only). The number columns (type 2) are grouped by metric, and each group
				// is followed by its derived columns.
				if ((anyCompare && (showDifference | showPercentChange)) || (compareFilters && (filterDifference | filterPercentChange))) {
					ColumnTable regrouped = new ColumnTable();
					regrouped.AeErrorText = table.AeErrorText;
					List<int> metricColumns = new List<int>();
					for (int i = 0; i < table.ColumnNames.Count; i++) {
						if (table.ColumnTypes[i] == 1) {
							regrouped.addColumn(table.StringColumns[i], table.ColumnNames[i]);
						} else if (table.ColumnTypes[i] == 2) {
							metricColumns.Add(i);
						} else if (table.ColumnTypes[i] == 3) {
							regrouped.addColumn(table.DateColumns[i], table.ColumnNames[i]);
						} else if (table.ColumnTypes[i] == 0) {
							regrouped.addHeaderColumn(table.ColumnNames[i]);
						}
					}
					List<string> handled = new List<string>();
					for (int i = 0; i < (metricColumns.Count); i++) {
						int column = metricColumns[i];
						string name = table.ColumnNames[column];
						// Inline labels end in a space, so the metric is the text after the last
						// space. The first column with a metric anchors its group, and each later
						// column with the same metric is placed after it.
						if (inlineLabels && name.Contains(' ')) {
							string metric = name.Substring(name.LastIndexOf(' ') + 1);
							if (!handled.Contains(metric)) {
								regrouped.addColumn(table.NumberColumns[column], table.ColumnNames[column]);
								for (int k = i + 1; k < metricColumns.Count; k++) {
									int otherColumn = metricColumns[k];
									string otherName = table.ColumnNames[otherColumn];
									if (otherName.Contains(' ')) {
										string otherMetric = otherName.Substring(otherName.LastIndexOf(' ') + 1);
										if (otherMetric == metric) {
											regrouped.addColumn(table.NumberColumns[otherColumn], table.ColumnNames[otherColumn]);
											// The difference is the later column minus the anchor,
											// with missing values counted as 0. An anchor of 200
											// and a later value of 250 give 50; an empty anchor
											// and a later 5 give 5.
											if ((anyCompare & showDifference) || (compareFilters & filterDifference)) {
												List<double?> differences = new List<double?>();
												for (int r = 0; r < table.NumberColumns[column].Count; r++) {
													differences.Add(table.NumberColumns[otherColumn][r].GetValueOrDefault() - table.NumberColumns[column][r].GetValueOrDefault());
												}
												regrouped.addColumn(differences, AeStrings[551] + " " + metric);
											}
											// The percent change is (later minus anchor) divided
											// by anchor, as a fraction: 200 to 250 gives 0.25. An
											// anchor of 0 or null gives null, so no division by
											// zero happens. A null later value counts as 0, so 200
											// to null gives -1.
											if ((anyCompare & showPercentChange) || (compareFilters & filterPercentChange)) {
												List<double?> changes = new List<double?>();
												for (int r = 0; r < table.RowCount; r++) {
													double? previous = table.NumberColumns[column][r];
													double? current = table.NumberColumns[otherColumn][r];
													if ((previous == 0d) || (previous == null)) {
														changes.Add(null);
													} else {
														changes.Add((current.GetValueOrDefault() - previous) / previous);
													}
												}
												regrouped.addColumn(changes, AeStrings[552] + " " + metric);
											}
										}
									}
								}
								handled.Add(metric);
							}
						} else if (name.Contains(Environment.NewLine)) {
							string metric = name.Substring(name.IndexOf(Environment.NewLine) + Environment.NewLine.Length);
							if (!handled.Contains(metric)) {
								regrouped.addColumn(table.NumberColumns[column], table.ColumnNames[column]);
								for (int k = i + 1; k < metricColumns.Count; k++) {
									int otherColumn = metricColumns[k];
									string otherName = table.ColumnNames[otherColumn];
									if (otherName.Contains(Environment.NewLine)) {
										string otherMetric = otherName.Substring(otherName.IndexOf(Environment.NewLine) + Environment.NewLine.Length);
										if (otherMetric == metric) {
											regrouped.addColumn(table.NumberColumns[otherColumn], table.ColumnNames[otherColumn]);
											if ((anyCompare & showDifference) || (compareFilters & filterDifference)) {
												List<double?> differences = new List<double?>();
												for (int r = 0; r < table.NumberColumns[column].Count; r++) {
													differences.Add(table.NumberColumns[otherColumn][r].GetValueOrDefault() - table.NumberColumns[column][r].GetValueOrDefault());
												}
												regrouped.addColumn(differences, AeStrings[551] + Environment.NewLine + metric);
											}
											if ((anyCompare & showPercentChange) || (compareFilters & filterPercentChange)) {
												List<double?> changes = new List<double?>();
												for (int r = 0; r < table.RowCount; r++) {
													double? previous = table.NumberColumns[column][r];
													double? current = table.NumberColumns[otherColumn][r];
													if ((previous == 0d) || (previous == null)) {
														changes.Add(null);
													} else {
														changes.Add((current.GetValueOrDefault() - previous) / previous);
													}
												}
												regrouped.addColumn(changes, AeStrings[552] + Environment.NewLine + metric);
											}
										}
									}
								}
								handled.Add(metric);
							}
						}
					}
					// NormalizeRowCount is called on the regrouped table before it replaces the
					// original.
					regrouped.NormalizeRowCount();
					table = regrouped;
				} else if (layout == AeStrings[441] || layout == AeStrings[448]) {
					ColumnTable regrouped = new ColumnTable();
					regrouped.AeErrorText = table.AeErrorText;
					List<int> metricColumns = new List<int>();
					for (int i = 0; i < table.ColumnNames.Count; i++) {
						if (table.ColumnTypes[i] == 1) {
							regrouped.addColumn(table.StringColumns[i], table.ColumnNames[i]);
						} else if (table.ColumnTypes[i] == 2) {
							metricColumns.Add(i);
						} else if (table.ColumnTypes[i] == 3) {
							regrouped.addColumn(table.DateColumns[i], table.ColumnNames[i]);
						} else if (table.ColumnTypes[i] == 0) {
							regrouped.addHeaderColumn(table.ColumnNames[i]);
						}
					}
					List<string> handled = new List<string>();
					for (int i = 0; i < (metricColumns.Count); i++) {
						int column = metricColumns[i];
						string name = table.ColumnNames[column];
						if (inlineLabels && name.Contains(' ')) {
							string metric = name.Substring(name.LastIndexOf(' ') + 1);
							if (!handled.Contains(metric)) {
								regrouped.addColumn(table.NumberColumns[column], table.ColumnNames[column]);
								for (int k = i + 1; k < metricColumns.Count; k++) {
									int otherColumn = metricColumns[k];
									string otherName = table.ColumnNames[otherColumn];
									if (otherName.Contains(' ')) {
										string otherMetric = otherName.Substring(otherName.LastIndexOf(' ') + 1);
										if (otherMetric == metric) {
											regrouped.addColumn(table.NumberColumns[otherColumn], otherName);
										}
									}
								}
								handled.Add(metric);
							}
						} else if (name.Contains(Environment.NewLine)) {
							string metric = name.Substring(name.LastIndexOf(Environment.NewLine) + Environment.NewLine.Length);
							if (!handled.Contains(metric)) {
								regrouped.addColumn(table.NumberColumns[column], table.ColumnNames[column]);
								for (int k = i + 1; k < metricColumns.Count; k++) {
									int otherColumn = metricColumns[k];
									string otherName = table.ColumnNames[otherColumn];
									if (otherName.Contains(Environment.NewLine)) {
										string otherMetric = otherName.Substring(otherName.LastIndexOf(Environment.NewLine) + Environment.NewLine.Length);
										if (otherMetric == metric) {
											regrouped.addColumn(table.NumberColumns[otherColumn], otherName);
										}
									}
								}
								handled.Add(metric);
							}
						}
					}
					regrouped.NormalizeRowCount();
					table = regrouped;
				}
			}
			// nativeDates turns the first column named AeStrings[274] or AeStrings[533] from text
			// into dates. The loop stops at that column even when it is not text.
			if (nativeDates) {
				for (int i = 0; i < table.ColumnNames.Count; i++) {
					if (table.ColumnNames[i].Equals(AeStrings[274], StringComparison.OrdinalIgnoreCase) ||
						table.ColumnNames[i].Equals(AeStrings[533], StringComparison.OrdinalIgnoreCase)) {
						if (table.ColumnTypes[i] == 1) {
							try {
								table.DateColumns.Add(i, table.GetColumnAsDates(i));
								table.ColumnTypes[i] = 3;
								table.StringColumns.Remove(i);
							} catch {
							}
						}
						break;
					}
				}
			} else {
				// singleDate turns a date-typed AeStrings[533] column back into text in
				// dateFormat.
				if (singleDate) {
					for (int i = 0; i < table.ColumnNames.Count; i++) {
						if (table.ColumnNames[i].Equals(AeStrings[533], StringComparison.OrdinalIgnoreCase)) {
							if (table.ColumnTypes[i] == 3) {
								try {
									table.StringColumns.Add(i, table.GetColumnAsStrings(i, dateFormat));
									table.ColumnTypes[i] = 1;
									table.DateColumns.Remove(i);
								} catch {
								}
							}
							break;
						}
					}
				}
				// A dateFormat other than AeDateFormat rewrites, in place, each text value of
				// every AeStrings[274] column that parses with AeDateFormat. Null or unparsable
				// values stay as they are.
				if (dateFormat != AeDateFormat) {
					for (int i = 0; i < table.ColumnNames.Count; i++) {
						if (table.ColumnNames[i].Equals(AeStrings[274], StringComparison.OrdinalIgnoreCase)) {
							if (table.ColumnTypes[i] == 1) {
								List<string> dateValues = table.StringColumns[i];
								int valueCount = dateValues.Count;
								for (int k = 0; k < valueCount; k++) {
									try {
										bool parsed = false;
										string dateText = dateValues[k];
										DateTime parsedDate = DateTime.Today;
										if (dateText!=null) {
											parsed = DateTime.TryParseExact(dateText, AeDateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsedDate);
											if (parsed) {
												dateValues[k] = parsedDate.ToString(dateFormat);
											}
										}
									} catch {
									}
								}
							}
						}
					}
				}
			}
			// Without keepHour, the first hour column becomes a date column, except in layout
			// AeStrings[448]. With keepHour and any layout other than AeStrings[439], the
			// singleDate and hourFormat rewrites apply to the text columns instead.
			if (!keepHour) {
				for (int i = 0; i < table.ColumnNames.Count; i++) {
					if (layout != AeStrings[448] && table.ColumnNames[i].Equals(AeStrings[519], StringComparison.OrdinalIgnoreCase)) {
						if (table.ColumnTypes[i] == 1) {
							try {
								table.DateColumns.Add(i, table.GetColumnAsDates(i));
								table.ColumnTypes[i] = 3;
								table.StringColumns.Remove(i);
							} catch {
							}
						}
						break;
					}
				}
			} else if (layout != AeStrings[439]) {
				if (singleDate) {
					for (int i = 0; i < table.ColumnNames.Count; i++) {
						if (table.ColumnNames[i].Equals(AeStrings[533], StringComparison.OrdinalIgnoreCase)) {
							if (table.ColumnTypes[i] == 3) {
								try {
									table.StringColumns.Add(i, table.GetColumnAsStrings(i, dateFormat));
									table.ColumnTypes[i] = 1;
									table.DateColumns.Remove(i);
								} catch {
								}
							}
							break;
						}
					}
				}
				if (hourFormat != AeDateFormat) {
					for (int i = 0; i < table.ColumnNames.Count; i++) {
						if (table.ColumnNames[i].Equals(AeStrings[519], StringComparison.OrdinalIgnoreCase)) {
							if (table.ColumnTypes[i] == 1) {
								List<string> hourValues = table.StringColumns[i];
								int valueCount = hourValues.Count;
								for (int k = 0; k < valueCount; k++) {
									try {
										bool parsed = false;
										string hourText = hourValues[k];
										DateTime parsedHour = DateTime.Today;
										if (hourText!=null) {
											// Hour text is parsed with AeStrings[553], not
											// AeDateFormat, before being re-rendered in
											// hourFormat. Only the first hour column is processed.
											parsed = DateTime.TryParseExact(hourText, AeStrings[553], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsedHour);
											if (parsed) {
												hourValues[k] = parsedHour.ToString(hourFormat);
											}
										}
									} catch {
									}
								}
							}
							break;
						}
					}
				}
			}
			// A full garbage collection is forced after pending finalizers, before the table is
			// converted with objects() and returned.
			GC.WaitForPendingFinalizers();
			GC.Collect();
			object output = table.objects();
			return output;
		}
	}
}
