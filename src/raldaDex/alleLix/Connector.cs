using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static PririTia.aeCore;


namespace PririTia.alleLix {
	internal partial class Connector {
		private Task<object> Ae7jGx(string connectorName, CancellationTokenSource cts) => objects(cts);
		internal async Task<object> objects(CancellationTokenSource cts) {
			if (cts.IsCancellationRequested) return null;
			string URL = AeQZGx.GetString(AeStrings[413]);
			if (string.IsNullOrEmpty(URL)) { return AeErrorTable(AeStrings[415]); }
			if (AeQZGx.IsFlagSet(AeStrings[416])) {
				if (URL.Contains(AeStrings[66])) { URL = await AeQZGx.ResolveReferenceAsync(URL, cts); }
			}
			if (string.IsNullOrEmpty(URL) || URL.StartsWith('*')) {
				URL = await AeqJzB.Ae6qBX();
			}
			if (string.IsNullOrEmpty(URL)) return AeErrorTable(AeStrings[415]);
			string ATP = await AeqJzB.Ae7qbJ(URL, false, cts);
			if (string.IsNullOrEmpty(ATP)) return AeErrorTable(AeStrings[417] + aeCore.AeContinuation + URL);
			string URI = AeQZGx.GetString(AeStrings[418]);
			if (URI.Contains(AeStrings[66])) {
				URI = await AeQZGx.ResolveReferenceAsync(URI, cts);
			}
			List<string> dimensions = AeQZGx.GetStringList(AeStrings[419]);
			string dimensionList = string.Empty;
			foreach (string dimension in dimensions) {
				if (!string.IsNullOrEmpty(dimensionList)) dimensionList += AeStrings[420];
				dimensionList += "\"" + dimension + "\"";
			}
			List<string> sortFields = AeQZGx.GetStringList(AeStrings[421]);
			bool freshData = AeQZGx.IsFlagSet(AeStrings[422]);
			bool aggregationOption = AeQZGx.IsFlagSet(AeStrings[423]);
			List<string> listFilters = AeQZGx.GetStringList(AeStrings[424]);
			List<DateTime> startDates = new List<DateTime>();
			List<DateTime> endDates = new List<DateTime>();
			string datePreset = AeQZGx.GetString(AeStrings[425]);
			DateTime lastDate;
			if (freshData) lastDate = DateTime.Today;
			else lastDate = await AeJW6j(ATP, URI, freshData, cts);
			DateTime start_date = lastDate;
			DateTime end_date = lastDate;
			if (string.IsNullOrEmpty(datePreset)) {
				string startValue = await Ae6bvB("yyyy-MM-dd", lastDate, cts);
				string endValue = await Aeyg0y("yyyy-MM-dd", lastDate, cts);
				Ae3w3ky(ref startValue, ref endValue, "yyyy-MM-dd");
				bool startParsed = DateTime.TryParseExact(startValue, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out start_date);
				bool endParsed = DateTime.TryParseExact(endValue, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out end_date);
				if (!startParsed && !endParsed) {
					return AeErrorTable(AeStrings[426] + startValue + AeStrings[427] + endValue);
				} else if (!startParsed) {
					return AeErrorTable(AeStrings[428] + startValue);
				} else if (!endParsed) {
					return AeErrorTable(AeStrings[429] + endValue);
				}
			} else {
				if (datePreset == AeStrings[103]) {
					start_date = lastDate;
					end_date = start_date;
				} else if (datePreset == AeStrings[104]) {
					start_date = lastDate.AddDays(-1);
					end_date = start_date;
				} else if (datePreset == AeStrings[430]) {
					start_date = lastDate.AddDays(-6);
					end_date = lastDate;
				} else if (datePreset == AeStrings[431]) {
					start_date = lastDate.AddDays(-9);
					end_date = lastDate;
				} else if (datePreset == AeStrings[432]) {
					start_date = lastDate.AddDays(-27);
					end_date = lastDate;
				} else if (datePreset == AeStrings[433]) {
					start_date = lastDate.AddDays(-89);
					end_date = lastDate;
				} else if (datePreset == AeStrings[434]) {
					DateTime monthStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
					start_date = monthStart.AddMonths(-1);
					end_date = monthStart.AddDays(-1);
					if (end_date > lastDate) end_date = lastDate;
				} else if (datePreset == AeStrings[435]) {
					start_date = lastDate.AddMonths(-3).AddDays(1);
					end_date = lastDate;
				} else if (datePreset == AeStrings[436]) {
					start_date = lastDate.AddMonths(-6).AddDays(1);
					end_date = lastDate;
				} else if (datePreset == AeStrings[437]) {
					start_date = lastDate.AddMonths(-12).AddDays(1);
					end_date = lastDate;
				} else if (datePreset == AeStrings[438]) {
					start_date = lastDate.AddMonths(-16).AddDays(1);
					end_date = lastDate;
				}
			}
			string layout = AeStrings[439];
			if (AeQZGx.IsFlagSet(AeStrings[440])) {
				layout = AeStrings[440];
			}
			if (AeQZGx.IsFlagSet(AeStrings[441])) {
				layout = AeStrings[441];
			}
			bool reverseOrder = false;
			string splitMode = null;
			bool comparePrevious = AeQZGx.IsFlagSet(AeStrings[442]);
			bool compareWeekAgo = AeQZGx.IsFlagSet(AeStrings[443]);
			bool compareYearAgo = AeQZGx.IsFlagSet(AeStrings[444]);
			bool compareCustom = AeQZGx.IsFlagSet(AeStrings[445]);
			bool showDifference = AeQZGx.IsFlagSet(AeStrings[446]);
			bool showPercentChange = AeQZGx.IsFlagSet(AeStrings[447]);
			if (comparePrevious) {
				layout = AeStrings[448];
				if (end_date > lastDate) end_date = lastDate;
				DateTime compareStart = start_date;
				DateTime compareEnd = end_date;
				if (!string.IsNullOrEmpty(datePreset)) {
					compareEnd = start_date.AddDays(-1);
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
				} else if (!string.IsNullOrEmpty(AeQZGx.GetString(AeStrings[125]))) {
					string compareStartValue = AeStrings[116];
					string compareEndValue = compareStart.AddDays(-1).ToString("yyyy-MM-dd");
					Ae3w3ky(ref compareStartValue, ref compareEndValue, "yyyy-MM-dd");
					bool compareStartParsed = DateTime.TryParseExact(compareStartValue, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out compareStart);
					bool compareEndParsed = DateTime.TryParseExact(compareEndValue, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out compareEnd);
					if (!compareStartParsed || !compareEndParsed) {
						return AeErrorTable(AeStrings[449] + compareStartValue + AeStrings[450] + compareEndValue);
					}
					startDates.Add(compareStart);
					endDates.Add(compareEnd);
				} else {
					var span = (compareEnd - compareStart);
					compareEnd = start_date.AddDays(-1);
					compareStart = compareEnd.AddDays(-span.TotalDays);
					startDates.Add(compareStart);
					endDates.Add(compareEnd);
				}
				startDates.Add(start_date);
				endDates.Add(end_date);
			} else if (compareWeekAgo) {
				layout = AeStrings[448];
				if (end_date > lastDate) end_date = lastDate;
				DateTime compareStart = start_date;
				DateTime compareEnd = end_date;
				compareStart = compareStart.AddDays(-7);
				compareEnd = compareEnd.AddDays(-7);
				startDates.Add(compareStart);
				endDates.Add(compareEnd);
				startDates.Add(start_date);
				endDates.Add(end_date);
			} else if (compareYearAgo) {
				layout = AeStrings[448];
				if (end_date > lastDate) end_date = lastDate;
				DateTime compareStart = start_date;
				DateTime compareEnd = end_date;
				compareStart = compareStart.AddYears(-1);
				compareEnd = compareEnd.AddYears(-1);
				startDates.Add(compareStart);
				endDates.Add(compareEnd);
				startDates.Add(start_date);
				endDates.Add(end_date);
			} else if (compareCustom) {
				layout = AeStrings[448];
				if (end_date > lastDate) end_date = lastDate;
				DateTime compareStart = start_date;
				DateTime compareEnd = end_date;
				string compareStartText = AeQZGx.GetString(AeStrings[451], "yyyy-MM-dd");
				string compareStartResolved = await AeQZGx.ResolveReferenceAsync(AeQZGx.GetString(AeStrings[452]), "yyyy-MM-dd", cts);
				if (!string.IsNullOrEmpty(compareStartText)) {
					DateTime.TryParseExact(compareStartText, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out compareStart);
				} else if (!string.IsNullOrEmpty(compareStartResolved)) {
					DateTime.TryParseExact(compareStartResolved, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out compareStart);
				}
				string compareEndText = AeQZGx.GetString(AeStrings[453], "yyyy-MM-dd");
				string compareEndResolved = await AeQZGx.ResolveReferenceAsync(AeQZGx.GetString(AeStrings[454]), "yyyy-MM-dd", cts);
				if (!string.IsNullOrEmpty(compareEndText)) {
					DateTime.TryParseExact(compareEndText, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out compareEnd);
				} else if (!string.IsNullOrEmpty(compareEndResolved)) {
					DateTime.TryParseExact(compareEndResolved, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out compareEnd);
				}
				startDates.Add(compareStart);
				endDates.Add(compareEnd);
				startDates.Add(start_date);
				endDates.Add(end_date);
			} else if (AeQZGx.IsFlagSet(AeStrings[455])) {
				splitMode = AeStrings[455];
				reverseOrder = AeQZGx.IsFlagSet(AeStrings[456]);
				while (end_date.DayOfWeek != DayOfWeek.Saturday) end_date = end_date.AddDays(-1);
				DateTime firstStart = end_date.AddDays(-6);
				while ((firstStart.AddDays(-7) >= start_date)) firstStart = firstStart.AddDays(-7);
				DateTime period = firstStart;
				while (period.Date < end_date.Date) {
					startDates.Add(period);
					if (period.AddDays(6) > lastDate) endDates.Add(lastDate);
					else endDates.Add(period.AddDays(6));
					period = period.AddDays(7);
				}
			} else if (AeQZGx.IsFlagSet(AeStrings[457])) {
				splitMode = AeStrings[457];
				reverseOrder = AeQZGx.IsFlagSet(AeStrings[456]);
				while (end_date.DayOfWeek != DayOfWeek.Sunday) end_date = end_date.AddDays(-1);
				DateTime firstStart = end_date.AddDays(-6);
				while ((firstStart.AddDays(-7) >= start_date)) firstStart = firstStart.AddDays(-7);
				DateTime period = firstStart;
				while (period.Date < end_date.Date) {
					startDates.Add(period);
					if (period.AddDays(6) > lastDate) endDates.Add(lastDate);
					else endDates.Add(period.AddDays(6));
					period = period.AddDays(7);
				}
			} else if (AeQZGx.IsFlagSet(AeStrings[458])) {
				splitMode = AeStrings[458];
				reverseOrder = AeQZGx.IsFlagSet(AeStrings[456]);
				DateTime firstStart = start_date;
				DateTime period = firstStart;
				while (period.Date <= end_date.Date) {
					startDates.Add(period);
					endDates.Add(period);
					period = period.AddDays(1);
				}
			} else if (AeQZGx.IsFlagSet(AeStrings[459])) {
				splitMode = AeStrings[459];
				reverseOrder = AeQZGx.IsFlagSet(AeStrings[456]);
				DateTime firstStart = end_date.AddDays(-6);
				while ((firstStart.AddDays(-7) >= start_date)) firstStart = firstStart.AddDays(-7);
				DateTime period = firstStart;
				while (period.Date < end_date.Date) {
					startDates.Add(period);
					if (period.AddDays(6) > lastDate) endDates.Add(lastDate);
					else endDates.Add(period.AddDays(6));
					period = period.AddDays(7);
				}
			} else if (AeQZGx.IsFlagSet(AeStrings[460])) {
				splitMode = AeStrings[460];
				reverseOrder = AeQZGx.IsFlagSet(AeStrings[456]);
				DateTime firstStart = end_date.AddDays(-13);
				while ((firstStart.AddDays(-14) >= start_date)) firstStart = firstStart.AddDays(-14);
				DateTime period = firstStart;
				while (period.Date < end_date.Date) {
					startDates.Add(period);
					if (period.AddDays(13) > lastDate) endDates.Add(lastDate);
					else endDates.Add(period.AddDays(13));
					period = period.AddDays(14);
				}
			} else if (AeQZGx.IsFlagSet(AeStrings[461])) {
				splitMode = AeStrings[461];
				reverseOrder = AeQZGx.IsFlagSet(AeStrings[456]);
				DateTime firstStart = end_date.AddDays(-27);
				while ((firstStart.AddDays(-28) >= start_date)) firstStart = firstStart.AddDays(-28);
				DateTime period = firstStart;
				while (period.Date < end_date.Date) {
					startDates.Add(period);
					if (period.AddDays(27) > lastDate) endDates.Add(lastDate);
					else endDates.Add(period.AddDays(27));
					period = period.AddDays(28);
				}
			} else if (AeQZGx.IsFlagSet(AeStrings[462])) {
				splitMode = AeStrings[462];
				reverseOrder = AeQZGx.IsFlagSet(AeStrings[456]);
				DateTime firstStart = end_date.AddDays(1).AddMonths(-1);
				while (firstStart.AddDays(1).AddMonths(-1).AddDays(-1) >= start_date) {
					firstStart = firstStart.AddDays(1).AddMonths(-1).AddDays(-1);
				}
				DateTime period = firstStart;
				while (period.Date < end_date.Date) {
					startDates.Add(period);
					if (period.AddMonths(1).AddDays(-1) > lastDate) endDates.Add(lastDate);
					else endDates.Add(period.AddMonths(1).AddDays(-1));
					period = period.AddMonths(1);
				}
			} else {
				if (end_date > lastDate) end_date = lastDate;
				startDates.Add(start_date);
				endDates.Add(end_date);
			}
			if (reverseOrder) {
				startDates.Reverse();
				endDates.Reverse();
			}
			List<string> searchTypes = new List<string>();
			string searchType = AeQZGx.GetString(AeStrings[463]);
			if (searchType.Contains(AeStrings[66])) {
				searchType = await AeQZGx.ResolveReferenceAsync(searchType, cts);
			}
			if (AeQZGx.IsFlagSet(AeStrings[464])) {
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
			if (searchTypes.Count==0) searchTypes.Add(AeStrings[472]);
			string compareSearchType = AeQZGx.GetString(AeStrings[473]);
			if (compareSearchType.Contains(AeStrings[66])) {
				compareSearchType = await AeQZGx.ResolveReferenceAsync(compareSearchType, cts);
			}
			if (!string.IsNullOrEmpty(compareSearchType)) {
				if (compareSearchType == AeStrings[467] || compareSearchType == AeStrings[468] || compareSearchType == AeStrings[469] || compareSearchType == AeStrings[470] || compareSearchType == AeStrings[471] || compareSearchType == AeStrings[472]) searchTypes.Add(compareSearchType);
				if (searchTypes.Count == 1) searchTypes.Add(AeStrings[472]);
				if (splitMode == null) { splitMode = AeStrings[464]; layout = AeStrings[448]; }
			}
			int valueOption = AeQZGx.GetInt(AeStrings[474]);
			bool nativeDates = AeQZGx.IsFlagSet(AeStrings[475]);
			string dateFormat = AeQZGx.GetString(AeStrings[330]);
			string hourFormat = AeQZGx.GetString(AeStrings[476]);
			bool keepHour = AeQZGx.IsFlagSet(AeStrings[477]);
			if (layout == AeStrings[448]) keepHour = true;
			string hourSourceFormat = AeQZGx.GetString(AeStrings[478]);
			if (layout == AeStrings[448] && string.IsNullOrEmpty(hourSourceFormat)) hourSourceFormat = AeStrings[479];
			if (string.IsNullOrEmpty(dateFormat) && !nativeDates) {
				if (dimensions.Contains(AeStrings[274])) {
					dateFormat = "yyyy-MM-dd";
				} else {
					nativeDates = true;
				}
			}
			if (string.IsNullOrEmpty(dateFormat)) {
				dateFormat = "yyyy-MM-dd";
			}
			if (string.IsNullOrEmpty(hourFormat)) {
				hourFormat = "yyyy-MM-dd";
			}
			bool singleDate = AeQZGx.IsFlagSet(AeStrings[480]);
			bool inlineLabels = AeQZGx.IsFlagSet(AeStrings[481]);
			bool friendlyNames = AeQZGx.IsFlagSet(AeStrings[482]);
			List<StringBuilder> filterGroups = new List<StringBuilder>();
			List<string> filterLabels = new List<string>();
			string filterLabel = AeQZGx.GetString(AeStrings[483]);
			bool filterDifference = AeQZGx.IsFlagSet(AeStrings[484]);
			bool filterPercentChange = AeQZGx.IsFlagSet(AeStrings[485]);
			List<string> filters = new List<string>();
			string rangeStart = start_date.ToString("yyyy-MM-dd");
			string rangeEnd = end_date.ToString("yyyy-MM-dd");
			List<string> queries = new List<string>();
			string queryOperator = AeQZGx.GetString(AeStrings[466]);
			string queryExpression = AeQZGx.GetString(AeStrings[486]);
			if (queryExpression.Contains(AeStrings[66])) {
				queryExpression = await AeQZGx.ResolveReferenceAsync(queryExpression, cts);
			}
			if (AeQZGx.HasParameter(AeStrings[487])) {
				splitMode = AeStrings[487];
			} else if (queryOperator != AeStrings[488] && !string.IsNullOrEmpty(queryExpression)) {
				filters.Add("{\"dimension\":\"query\",\"operator\":\"" + queryOperator + "\",\"expression\":\"" + EncodeJsonValue(queryExpression) + "\"}");
				queries.Add(queryExpression);
				if (string.IsNullOrEmpty(filterLabel)) {
					filterLabel = AeStrings[489] + queryOperator + " " + queryExpression;
				}
			}
			List<string> pages = new List<string>();
			string pageOperator = AeQZGx.GetString(AeStrings[490]);
			string pageExpression = AeQZGx.GetString(AeStrings[491]);
			if (pageExpression.Contains(AeStrings[66])) {
				pageExpression = await AeQZGx.ResolveReferenceAsync(pageExpression, cts);
			}
			if (AeQZGx.HasParameter(AeStrings[492])) {
				splitMode = AeStrings[492];
			} else if (pageOperator != AeStrings[488] && !string.IsNullOrEmpty(pageExpression)) {
				filters.Add("{\"dimension\":\"page\",\"operator\":\"" + pageOperator + "\",\"expression\":\"" + EncodeJsonValue(pageExpression) + "\"}");
				pages.Add(pageExpression);
				if (string.IsNullOrEmpty(filterLabel)) {
					filterLabel = AeStrings[493] + pageOperator + " " + pageExpression;
				}
			}
			List<string> countries = new List<string>();
			string country = AeQZGx.GetString(AeStrings[494]);
			if (country == AeStrings[495] || country == AeStrings[488]) {
				country = string.Empty;
			}
			if (AeQZGx.IsFlagSet(AeStrings[496])) {
				if (country.Contains(AeStrings[66])) {
					country = await AeQZGx.ResolveReferenceAsync(country, cts);
				}
			}
			if (!string.IsNullOrEmpty(country)) {
				foreach (string key in Aeqq4gv.Keys) {
					if (country.Equals(Aeqq4gv[key], StringComparison.OrdinalIgnoreCase) ||
						country.Equals(key, StringComparison.OrdinalIgnoreCase)) {
						country = key;
						break;
					}
				}
			}
			if (AeQZGx.HasParameter(AeStrings[497])) {
				splitMode = AeStrings[497];
			} else if (!string.IsNullOrEmpty(country)) {
				filters.Add("{\"dimension\":\"country\",\"expression\":\"" + EncodeJsonValue(country) + "\"}");
				countries.Add(country);
				if (string.IsNullOrEmpty(filterLabel)) {
					filterLabel = AeStrings[498] + country;
				}
			}
			List<string> devices = new List<string>();
			string device = AeQZGx.GetString(AeStrings[465]);
			if (device.Contains(AeStrings[66])) {
				device = await AeQZGx.ResolveReferenceAsync(device, cts);
			}
			if (AeQZGx.IsFlagSet(AeStrings[499])) {
				splitMode = AeStrings[499];
			} else if (!string.IsNullOrEmpty(device) && device != AeStrings[488]) {
				filters.Add("{\"dimension\":\"device\",\"expression\":\"" + EncodeJsonValue(device) + "\"}");
				devices.Add(device);
				if (string.IsNullOrEmpty(filterLabel)) {
					filterLabel = AeStrings[500] + device;
				}
			}
			List<string> appearances = new List<string>();
			string appearance = AeQZGx.GetString(AeStrings[501]);
			if (appearance == AeStrings[488]) appearance = string.Empty;
			if (appearance.Contains(AeStrings[66])) {
				appearance = await AeQZGx.ResolveReferenceAsync(appearance, cts);
			}
			foreach (string key in AeVBX.Keys) {
				if (appearance.Equals(AeVBX[key], StringComparison.OrdinalIgnoreCase) ||
						appearance.Equals(key, StringComparison.OrdinalIgnoreCase)) {
					appearance = key;
					break;
				}
			}
			if (AeQZGx.IsFlagSet(AeStrings[502])) {
				splitMode = AeStrings[502];
			} else if (!string.IsNullOrEmpty(appearance)) {
				filters.Add("{\"dimension\":\"searchAppearance\",\"expression\":\"" + EncodeJsonValue(appearance) + "\"}");
				appearances.Add(appearance);
				if (string.IsNullOrEmpty(filterLabel)) {
					filterLabel = AeStrings[503] + appearance;
				}
			}
			if (splitMode == AeStrings[487]) {
				int topQueryOption = AeQZGx.GetInt(AeStrings[487]);
				List<string> topQueries = await AevgJ(ATP, URI, rangeStart, rangeEnd, filters, false, listFilters, topQueryOption, cts);
				foreach (string value in topQueries) {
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
					group.Append("{\"dimension\":\"query\",\"operator\":\"equals\",\"expression\":\"" + EncodeJsonValue(value) + "\"}");
					group.Append(AeStrings[504]);
					filterGroups.Add(group);
					queries.Add(value);
				}
			}
			else if (splitMode == AeStrings[492]) {
				int topPageOption = AeQZGx.GetInt(AeStrings[492]);
				List<string> topPages = await AeyJ6k(ATP, URI, rangeStart, rangeEnd, filters, false, listFilters, topPageOption, cts);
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
				int topCountryOption = AeQZGx.GetInt(AeStrings[497]);
				List<string> topCountries = await AeKYb(ATP, URI, rangeStart, rangeEnd, filters, false, listFilters, topCountryOption, cts);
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
				List<string> topAppearances = await Aej5kq(ATP, URI, rangeStart, rangeEnd, filters, false, listFilters, 0, cts);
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
			bool compareFilters = AeQZGx.IsFlagSet(AeStrings[508]);
			string secondLabel = AeQZGx.GetString(AeStrings[509]);
			if (compareFilters) {
				if (string.IsNullOrEmpty(filterLabel)) {
					filterLabel = AeStrings[510];
				}
				filterLabels.Add(filterLabel);
				if (filterGroups.Count==0) filterGroups.Add(new StringBuilder());
				layout = AeStrings[448];
				List<string> secondFilters = new List<string>();
				string secondQueryOperator = AeQZGx.GetString(AeStrings[511]);
				string secondQueryExpression = AeQZGx.GetString(AeStrings[512]);
				if (secondQueryExpression.Contains(AeStrings[66])) {
					secondQueryExpression = await AeQZGx.ResolveReferenceAsync(secondQueryExpression, cts);
				}
				if (secondQueryOperator != AeStrings[488] && !string.IsNullOrEmpty(secondQueryExpression)) {
					secondFilters.Add("{\"dimension\":\"query\",\"operator\":\"" + secondQueryOperator + "\",\"expression\":\"" + EncodeJsonValue(secondQueryExpression) + "\"}");
					if (string.IsNullOrEmpty(secondLabel)) {
						secondLabel = AeStrings[489] + secondQueryOperator + " " + secondQueryExpression;
					}
				}
				string secondPageOperator = AeQZGx.GetString(AeStrings[513]);
				string secondPageExpression = AeQZGx.GetString(AeStrings[514]);
				if (secondPageExpression.Contains(AeStrings[66])) {
					secondPageExpression = await AeQZGx.ResolveReferenceAsync(secondPageExpression, cts);
				}
				if (secondPageOperator != AeStrings[488] && !string.IsNullOrEmpty(secondPageExpression)) {
					secondFilters.Add("{\"dimension\":\"page\",\"operator\":\"" + secondPageOperator + "\",\"expression\":\"" + EncodeJsonValue(secondPageExpression) + "\"}");
					if (string.IsNullOrEmpty(secondLabel)) {
						secondLabel = AeStrings[493] + secondPageOperator + " " + secondPageExpression;
					}
				}
				string secondCountry = AeQZGx.GetString(AeStrings[515]);
				if (secondCountry == AeStrings[495] || secondCountry == AeStrings[488]) {
					secondCountry = string.Empty;
				}
				if (AeQZGx.IsFlagSet(AeStrings[516])) {
					if (secondCountry.Contains(AeStrings[66])) {
						secondCountry = await AeQZGx.ResolveReferenceAsync(secondCountry, cts);
					}
				}
				if (!string.IsNullOrEmpty(secondCountry)) {
					foreach (string key in Aeqq4gv.Keys) {
						if (secondCountry.Equals(Aeqq4gv[key], StringComparison.OrdinalIgnoreCase) ||
							secondCountry.Equals(key, StringComparison.OrdinalIgnoreCase)) {
							secondCountry = key;
							break;
						}
					}
					secondFilters.Add("{\"dimension\":\"country\",\"expression\":\"" + EncodeJsonValue(secondCountry) + "\"}");
					if (string.IsNullOrEmpty(secondLabel)) {
						secondLabel = AeStrings[498] + secondCountry;
					}
				}
				string secondDevice = AeQZGx.GetString(AeStrings[517]);
				if (secondDevice.Contains(AeStrings[66])) {
					secondDevice = await AeQZGx.ResolveReferenceAsync(secondDevice, cts);
				}
				if (!string.IsNullOrEmpty(secondDevice) && secondDevice != AeStrings[488]) {
					secondFilters.Add("{\"dimension\":\"device\",\"expression\":\"" + EncodeJsonValue(secondDevice) + "\"}");
					if (string.IsNullOrEmpty(secondLabel)) {
						secondLabel = AeStrings[500] + secondDevice;
					}
				}
				string secondAppearance = AeQZGx.GetString(AeStrings[518]);
				if (secondAppearance == AeStrings[488]) secondAppearance = string.Empty;
				if (secondAppearance.Contains(AeStrings[66])) {
					secondAppearance = await AeQZGx.ResolveReferenceAsync(secondAppearance, cts);
				}
				if (!string.IsNullOrEmpty(secondAppearance)) {
					foreach (string key in AeVBX.Keys) {
						if (secondAppearance.Equals(AeVBX[key], StringComparison.OrdinalIgnoreCase) ||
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
				if (string.IsNullOrEmpty(secondLabel)) {
					secondLabel = AeStrings[510];
				}
				filterLabels.Add(secondLabel);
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
			List<string> requests = new List<string>();
			if (startDates.Count > 1) {
				for (int i = 0; i < startDates.Count; i++) {
					StringBuilder request = new StringBuilder();
					request.Append("{\"startDate\":\"").Append(startDates[i].ToString("yyyy-MM-dd")).Append("\",\"endDate\":\"").Append(endDates[i].ToString("yyyy-MM-dd")).Append("\"");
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
			} else if (searchTypes.Count > 1) {
				for (int i = 0; i < searchTypes.Count; i++) {
					StringBuilder request = new StringBuilder();
					request.Append("{\"startDate\":\"").Append(startDates[0].ToString("yyyy-MM-dd")).Append("\",\"endDate\":\"").Append(endDates[0].ToString("yyyy-MM-dd")).Append("\"");
					request.Append(",\"searchType\":\"").Append(searchTypes[i]).Append("\"");
					if (!string.IsNullOrEmpty(dimensionList)) {
						request.Append(",\"dimensions\":[");
						request.Append(dimensionList);
						request.Append(AeStrings[50]);
					}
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
					request.Append("{\"startDate\":\"").Append(startDates[0].ToString("yyyy-MM-dd")).Append("\",\"endDate\":\"").Append(endDates[0].ToString("yyyy-MM-dd")).Append("\"");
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
				StringBuilder request = new StringBuilder();
				request.Append("{\"startDate\":\"").Append(startDates[0].ToString("yyyy-MM-dd")).Append("\",\"endDate\":\"").Append(endDates[0].ToString("yyyy-MM-dd")).Append("\"");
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
			SemaphoreSlim throttle = new SemaphoreSlim(16);
			AeQqZz.Clear();
			List<string> labels = new List<string>();
			List<string> columns = new List<string>();
			ColumnTable table = new ColumnTable();
			StringBuilder query_string = new StringBuilder();
			query_string.Append(Ae0vyz + AeStrings[520]);
			query_string.Append(Uri.EscapeDataString(URI));//site_url
			query_string.Append(AeStrings[521]);
			query_string.Append(AeStrings[522]);
			try {
				if (layout == AeStrings[448] && startDates.Count == requests.Count) {
					if (friendlyNames) {
						foreach (string dimension in dimensions) {
							foreach (var item in Ae7wBK) {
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
						DateTime rangeStartDate = startDates[i];//start_date
						DateTime rangeEndDate = endDates[i];//end_date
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
						StringBuilder query_payload = new StringBuilder(query_string.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable rows = new ColumnTable();
						await Task.Run(() => AeJiYr(query_payload, payload, index, rows, ATP, dimensions, sortFields, aggregationOption, listFilters, valueOption, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							Aegvz();
							await Task.Delay(85, cts.Token);
						} while (!AeQqZz.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (AeQqZz.ContainsKey(j)) {
								ColumnTable result = AeQqZz[j];
								string status = result.AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								for (int p = 0; p < result.ColumnNames.Count; p++) {
									try {
										if (result.ColumnNames[p].Equals(AeStrings[274], StringComparison.OrdinalIgnoreCase)) {
											try {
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
								if (layout == AeStrings[439]) {
									table.AppendRows(AeQqZz[j]);
								} else {
									table.MergeByKeys(AeQqZz[j], columns, labels[j]);
								}
								AeQqZz[j] = null;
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
							foreach (var item in Ae7wBK) {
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
						StringBuilder query_payload = new StringBuilder(query_string.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable rows = new ColumnTable();
						if (layout == AeStrings[439])
						{
							DateTime? periodStart = new DateTime?(startDates[i]);
							DateTime? periodEnd = new DateTime?(endDates[i]);
							if (splitMode == AeStrings[531] | singleDate)
							{
								if (friendlyNames)
								{
									rows.addColumn(new List<DateTime?>() { periodStart }, AeStrings[532]);
								}
								else
								{
									rows.addColumn(new List<DateTime?>() { periodStart }, AeStrings[533]);
								}
							}
							else
							{
								if (friendlyNames)
								{
									rows.addColumn(new List<DateTime?>() { periodStart }, AeStrings[532]);
									rows.addColumn(new List<DateTime?>() { periodEnd }, AeStrings[534]);
								}
								else
								{
									rows.addColumn(new List<DateTime?>() { periodStart }, AeStrings[533]);
									rows.addColumn(new List<DateTime?>() { periodEnd }, AeStrings[535]);
								}
							}
						}
						Task.Run(() => AeDZ3P(query_payload, payload, index, rows, ATP, dimensions, sortFields, aggregationOption, listFilters, valueOption, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
						await Task.Delay(50);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							Aegvz();
							await Task.Delay(85, cts.Token);
						} while (!AeQqZz.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (AeQqZz.ContainsKey(j)) {
								string status = AeQqZz[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(AeQqZz[j]);
								} else {
									table.MergeByKeys(AeQqZz[j], columns, labels[j]);
								}
								AeQqZz[j] = null;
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
				} else if (layout == AeStrings[448] && filterGroups.Count == requests.Count) {
					if (friendlyNames) {
						foreach (string dimension in dimensions) {
							foreach (var item in Ae7wBK) {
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
						StringBuilder query_payload = new StringBuilder(query_string.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable rows = new ColumnTable();
						await Task.Run(() => AeDZ3P(query_payload, payload, index, rows, ATP, dimensions, sortFields, aggregationOption, listFilters, valueOption, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							Aegvz();
							await Task.Delay(85, cts.Token);
						} while (!AeQqZz.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (AeQqZz.ContainsKey(j)) {
								string status = AeQqZz[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(AeQqZz[j]);
								} else {
									table.MergeByKeys(AeQqZz[j], columns, labels[j]);
								}
								AeQqZz[j] = null;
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
							foreach (var item in Ae7wBK) {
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
						string deviceName = devices[i];
						if (friendlyNames) {
							foreach (var item in Ae0q8qjk) {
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
						StringBuilder query_payload = new StringBuilder(query_string.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable rows = new ColumnTable();
						if (layout == AeStrings[439]) {
							string deviceValue = devices[i];
							if (friendlyNames) {
								bool found = false;
								foreach (var item in Ae0q8qjk) {
									if (item.Key == deviceValue) {
										found = true;
										rows.addColumn(new List<string>() { item.Value }, deviceColumn);
										break;
									}
								}
								if (!found) {
									rows.addColumn(new List<string>() { deviceValue }, deviceColumn);
								}
							} else {
								rows.addColumn(new List<string>() { deviceValue }, deviceColumn);
							}
						}
						await Task.Run(() => AeDZ3P(query_payload, payload, index, rows, ATP, dimensions, sortFields, aggregationOption, listFilters, valueOption, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							Aegvz();
							await Task.Delay(85, cts.Token);
						} while (!AeQqZz.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (AeQqZz.ContainsKey(j)) {
								string status = AeQqZz[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(AeQqZz[j]);
								} else {
									table.MergeByKeys(AeQqZz[j], columns, labels[j]);
								}
								AeQqZz[j] = null;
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
							foreach (var item in Ae7wBK) {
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
							foreach (var item in Ae9qk9b0x) {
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
						StringBuilder query_payload = new StringBuilder(query_string.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable rows = new ColumnTable();
						if (layout == AeStrings[439]) {
							string searchTypeValue = searchTypes[i];
							if (friendlyNames) {
								bool found = false;
								foreach (var item in Ae9qk9b0x) {
									if (item.Key == searchTypeValue) {
										found = true;
										rows.addColumn(new List<string>() { item.Value }, searchTypeColumn);
										break;
									}
								}
								if (!found) {
									rows.addColumn(new List<string>() { searchTypeValue }, searchTypeColumn);
								}
							} else {
								rows.addColumn(new List<string>() { searchTypeValue }, searchTypeColumn);
							}
						}
						await Task.Run(() => AeDZ3P(query_payload, payload, index, rows, ATP, dimensions, sortFields, aggregationOption, listFilters, valueOption, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							Aegvz();
							await Task.Delay(85, cts.Token);
						} while (!AeQqZz.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (AeQqZz.ContainsKey(j)) {
								string status = AeQqZz[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(AeQqZz[j]);
								} else {
									table.MergeByKeys(AeQqZz[j], columns, labels[j]);
								}
								AeQqZz[j] = null;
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
							foreach (var item in Ae7wBK) {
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
						foreach (string key in AeVBX.Keys) {
							if (appearanceKey.Equals(AeVBX[key], StringComparison.OrdinalIgnoreCase) ||
									appearanceKey.Equals(key, StringComparison.OrdinalIgnoreCase)) {
								appearanceKey = key;
								break;
							}
						}
						string label = string.Empty;
						string appearanceName = appearanceKey;
						if (friendlyNames) {
							if (AeVBX.ContainsKey(appearanceName)) appearanceName = AeVBX[appearanceName];
						}
						if (inlineLabels) {
							label = appearanceName + " ";
						} else {
							label = AeStrings[49] + appearanceName + AeStrings[50] + Environment.NewLine;
						}
						labels.Add(label);
						StringBuilder query_payload = new StringBuilder(query_string.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable rows = new ColumnTable();
						if (layout == AeStrings[439]) {
							if (friendlyNames) {
								rows.addColumn(new List<string>() { appearanceName }, appearanceColumn);
							} else {
								rows.addColumn(new List<string>() { appearanceKey }, appearanceColumn);
							}
						}
						await Task.Run(() => AeDZ3P(query_payload, payload, index, rows, ATP, dimensions, sortFields, aggregationOption, listFilters, valueOption, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							Aegvz();
							await Task.Delay(85, cts.Token);
						} while (!AeQqZz.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (AeQqZz.ContainsKey(j)) {
								string status = AeQqZz[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(AeQqZz[j]);
								} else {
									table.MergeByKeys(AeQqZz[j], columns, labels[j]);
								}
								AeQqZz[j] = null;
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
							foreach (var item in Ae7wBK) {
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
						foreach (string key in Aeqq4gv.Keys) {
							if (countryCode.Equals(Aeqq4gv[key], StringComparison.OrdinalIgnoreCase) ||
									countryCode.Equals(key, StringComparison.OrdinalIgnoreCase)) {
								countryCode = key;
								break;
							}
						}
						string label = string.Empty;
						string countryName = countryCode;
						if (friendlyNames) {
							if (Aeqq4gv.ContainsKey(countryName)) countryName = Aeqq4gv[countryName];
						}
						if (inlineLabels) {
							label = countryName + " ";
						} else {
							label = AeStrings[49] + countryName + AeStrings[50] + Environment.NewLine;
						}
						labels.Add(label);
						StringBuilder query_payload = new StringBuilder(query_string.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable rows = new ColumnTable();
						if (layout == AeStrings[439]) {
							if (friendlyNames) {
								rows.addColumn(new List<string>() { countryName }, countryColumn);
							} else {
								rows.addColumn(new List<string>() { countryCode }, countryColumn);
							}
						}
						await Task.Run(() => AeDZ3P(query_payload, payload, index, rows, ATP, dimensions, sortFields, aggregationOption, listFilters, valueOption, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							Aegvz();
							await Task.Delay(85, cts.Token);
						} while (!AeQqZz.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (AeQqZz.ContainsKey(j)) {
								string status = AeQqZz[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(AeQqZz[j]);
								} else {
									table.MergeByKeys(AeQqZz[j], columns, labels[j]);
								}
								AeQqZz[j] = null;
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
							foreach (var item in Ae7wBK) {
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
						StringBuilder query_payload = new StringBuilder(query_string.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable rows = new ColumnTable();
						if (layout == AeStrings[439]) {
							if (friendlyNames) {
								rows.addColumn(new List<string>() { pages[i] }, AeStrings[549]);
							} else {
								rows.addColumn(new List<string>() { pages[i] }, AeStrings[490]);
							}
						}
						await Task.Run(() => AeDZ3P(query_payload, payload, index, rows, ATP, dimensions, sortFields, aggregationOption, listFilters, valueOption, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							Aegvz();
							await Task.Delay(85, cts.Token);
						} while (!AeQqZz.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (AeQqZz.ContainsKey(j)) {
								string status = AeQqZz[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(AeQqZz[j]);
								} else {
									table.MergeByKeys(AeQqZz[j], columns, labels[j]);
								}
								AeQqZz[j] = null;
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
							foreach (var item in Ae7wBK) {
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
						StringBuilder query_payload = new StringBuilder(query_string.ToString());
						string payload = requests[i];
						int index = i;
						ColumnTable rows = new ColumnTable();
						if (layout == AeStrings[439]) {
							if (friendlyNames) {
								rows.addColumn(new List<string>() { queries[i] }, AeStrings[550]);
							} else {
								rows.addColumn(new List<string>() { queries[i] }, AeStrings[466]);
							}
						}
						await Task.Run(() => AeDZ3P(query_payload, payload, index, rows, ATP, dimensions, sortFields, aggregationOption, listFilters, valueOption, friendlyNames, throttle, loopTo, cts));
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[525] + (i + 1) + AeStrings[526] + loopTo);
					}
					int j = 0;
					while (j < loopTo) {
						if (cts.IsCancellationRequested) break;
						aeCore.AeStaticRef.AeReadyFlag(AeStrings[527] + (j + 1) + AeStrings[526] + loopTo);
						do {
							Aegvz();
							await Task.Delay(85, cts.Token);
						} while (!AeQqZz.ContainsKey(j) && !cts.IsCancellationRequested);
						if (!cts.IsCancellationRequested) {
							if (AeQqZz.ContainsKey(j)) {
								string status = AeQqZz[j].AeErrorText;
								if (!string.IsNullOrEmpty(status)) table.AeErrorText = status;
								if (layout==AeStrings[439]) {
									table.AppendRows(AeQqZz[j]);
								} else {
									table.MergeByKeys(AeQqZz[j], columns, labels[j]);
								}
								AeQqZz[j] = null;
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
					StringBuilder query_payload = new StringBuilder(query_string.ToString());
					string payload = requests[0];
					int index = 0;
					ColumnTable rows = new ColumnTable();
					await Task.Run(() => AeDZ3P(query_payload, payload, index, rows, ATP, dimensions, sortFields, aggregationOption, listFilters, valueOption, friendlyNames, throttle, loopTo, cts));
					do {
						Aegvz();
						await Task.Delay(85, cts.Token);
					} while (!AeQqZz.ContainsKey(0) && !cts.IsCancellationRequested);
					if (!cts.IsCancellationRequested) table = AeQqZz[0];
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
				table.AeErrorText = "!Exception " + ex.Message;
			}
			if (table.AeErrorText == "OK" && !cts.IsCancellationRequested) {
				bool anyCompare = comparePrevious | compareWeekAgo | compareYearAgo | compareCustom;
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
											if ((anyCompare & showDifference) || (compareFilters & filterDifference)) {
												List<double?> differences = new List<double?>();
												for (int r = 0; r < table.NumberColumns[column].Count; r++) {
													differences.Add(table.NumberColumns[otherColumn][r].GetValueOrDefault() - table.NumberColumns[column][r].GetValueOrDefault());
												}
												regrouped.addColumn(differences, AeStrings[551] + " " + metric);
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
				if (dateFormat != "yyyy-MM-dd") {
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
											parsed = DateTime.TryParseExact(dateText, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsedDate);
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
				if (hourFormat != "yyyy-MM-dd") {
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
			GC.WaitForPendingFinalizers();
			GC.Collect();
			object output = table.objects();
			return output;
		}
	}
}
