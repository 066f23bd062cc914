using System.Globalization;
using Microsoft.Extensions.DependencyInjection;

namespace PririTia.Tests;

// The query engine: scripts of the quick functions run by Ae9jyB on the current table, and a saved query run whole.
public class EngineTests : IDisposable
{
	private readonly BunitContext ctx = TestHost.Context();
	private readonly aeQuery q;

	public EngineTests()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		q = ctx.Services.GetRequiredService<aeCore>().AeHelper;
		q.ResetTables();
		q.Tables["ᴁ Current Table"] = Sample();
	}

	// Five rows of text, numbers (one blank) and dates.
	private static aeTable Sample()
	{
		var t = new aeTable();
		t.addColumn(new[] { "DE", "FR", "DE", "us", "FR" }, "Country");
		t.addColumn(new double?[] { 10, 5, 3, 7, null }, "Clicks");
		t.addColumn(new DateTime?[] { new(2024, 1, 1), new(2024, 1, 1), new(2024, 1, 2), new(2024, 1, 2), new(2024, 1, 3) }, "Date");
		return t;
	}

	public void Dispose() => ctx.Dispose();

	private Task<string> Run(params string[] lines) => q.RunScriptAsync(lines.Where(l => l != "").ToList(), false, new CancellationTokenSource());

	private aeTable Current => q.Tables["ᴁ Current Table"];

	private static string Headers(aeTable t) => string.Join("|", t.ColumnNames.Values);

	private static string Row(aeTable t, int row) => string.Join("|", t.ColumnNames.Keys.Select(c => t.GetColumnAsStrings(c)[row]));

	private static string Column(aeTable t, int c) => string.Join(",", t.GetColumnAsStrings(c));

	[Fact]
	public async Task PivotTurnsTheDatesIntoColumnsOfSummedClicksPerCountry()
	{
		Assert.Null(await Run("FUNCTION Pivot Date", "SET ByName=TRUE", "SET KeepColumn=Country", "SET PivotColumn=Date",
			"SET ValueColumn=Clicks", "SET Aggregation=Sum", "RUN Pivot"));

		Assert.Equal("Country|2024-01-01|2024-01-02|2024-01-03", Headers(Current));
		Assert.Equal("DE|10|3|", Row(Current, 0));
		Assert.Equal("FR|5||0", Row(Current, 1));
		Assert.Equal("us||7|", Row(Current, 2));
	}

	[Fact]
	public async Task ArrangeSelectsAndOrdersTheColumnsByName()
	{
		Assert.Null(await Run("FUNCTION Arrange", "SET ByName=TRUE", "SET Column=Date", "SET Column=Country", "RUN Arrange"));

		Assert.Equal("Date|Country", Headers(Current));
		Assert.Equal("2024-01-02|DE", Row(Current, 2));
	}

	[Fact]
	public async Task FilterKeepsTheRowsMatchingEitherGroupOfRules()
	{
		Assert.Null(await Run("FUNCTION Filter", "SET Matches=Keep", "SET Rule=Country ♦ equals ♦ de", "SET Rule=OR Clicks ♦ is greater than ♦ 6", "RUN Filter"));

		Assert.Equal("DE,DE,us", Column(Current, 0));
		Assert.Equal("10,3,7", Column(Current, 1));
	}

	[Fact]
	public async Task SortOrdersTheRowsByClicksWithTheBlankLast()
	{
		Assert.Null(await Run("FUNCTION Sort", "SET Rule=Clicks ♦ Normal ♦ Ascending", "RUN Sort"));

		Assert.Equal("DE,FR,us,DE,FR", Column(Current, 0));
		Assert.Equal("3,5,7,10,", Column(Current, 1));
	}

	[Fact]
	public async Task TopKeepsTheFirstRows()
	{
		Assert.Null(await Run("FUNCTION Top 2", "SET KeepRows=TRUE", "SET FromTop=TRUE", "SET Rows=2", "RUN Top"));

		Assert.Equal(2, Current.RowCount);
		Assert.Equal("DE|10|2024-01-01", Row(Current, 0));
		Assert.Equal("FR|5|2024-01-01", Row(Current, 1));
	}

	[Fact]
	public async Task ASavedQueryRunsItsBlocksInOrderAndWritesTheTextFile()
	{
		string folder = Path.Combine(TestHost.Home, "out");
		Directory.CreateDirectory(folder);
		string nl = Environment.NewLine;
		var record = new aeQueryRecord
		{
			Pivot = string.Join(nl, "FUNCTION Pivot Date", "SET ByName=TRUE", "SET KeepColumn=Country", "SET PivotColumn=Date", "SET ValueColumn=Clicks", "SET Aggregation=Sum", "RUN Pivot"),
			Filter = string.Join(nl, "FUNCTION Filter", "SET Matches=Remove", "SET Rule=Country ♦ equals ♦ fr", "RUN Filter"),
			Sort = string.Join(nl, "FUNCTION Sort", "SET Rule=2024-01-02 ♦ Normal ♦ Descending", "RUN Sort"),
			WriteToTextFile = string.Join(nl, "FUNCTION WriteToTextFile clicks", "SET Folder=" + folder, "SET DateFormat=yyyy-MM-dd", "SET File=clicks", "SET Delimiter=Comma", "RUN WriteToTextFile"),
		};

		var result = await q.RunPivotAndWriteAsync(record, new CancellationTokenSource());

		string file = Path.Combine(folder, "clicks.csv");
		Assert.Equal(aeCore.AeOk, result.Status);
		Assert.Equal(file, result.Aeq6vV4q);
		Assert.True(result.LastRun > DateTime.Now.AddMinutes(-1));
		Assert.Equal(new[] { "Country,2024-01-01,2024-01-02,2024-01-03", "us,,7,", "DE,10,3," }, File.ReadAllLines(file));
		Assert.Equal(0, Current.RowCount);

		record.Filter = record.Filter.Replace("Country ♦", "Land ♦");
		File.Delete(file);
		q.Tables["ᴁ Current Table"] = Sample();
		result = await q.RunPivotAndWriteAsync(record, new CancellationTokenSource());
		Assert.Equal(aeCore.AeStrings[350] + "Land", result.Status);
		Assert.Null(result.Aeq6vV4q);
		Assert.False(File.Exists(file));
	}

	[Theory]
	[InlineData("Country ♦ equals ♦ de ♦ CaseSensitive", "")]
	[InlineData("Country ♦ does not contain ♦ E", "FR,us,FR")]
	[InlineData("Country ♦ starts with ♦ U|AND Clicks ♦ is less than ♦ 8", "us")]
	[InlineData("Country ♦ matches ♦ ^[A-Z]+$|AND Clicks ♦ is less than or equal to ♦ 5", "FR,DE")]
	[InlineData("B ♦ is greater than or equal to ♦ 7 ♦ ByLetter|OR Date ♦ is after ♦ 2024-01-02", "DE,us,FR")]
	[InlineData("Date ♦ is on or before ♦ 2024-01-01|OR Clicks ♦ does not equal ♦ 3|AND Country ♦ is not empty", "DE,FR,us")]
	[InlineData("Country ♦ matches ♦ ^US$|OR Country ♦ does not match ♦ ^[du][es]$", "FR,us,FR")]
	public async Task FilterComparatorsSelectTheRightRows(string rules, string countries)
	{
		Assert.Null(await Run(new[] { "SET Matches=Keep" }.Concat(rules.Split('|').Select(r => "SET Rule=" + r)).Append("RUN Filter").ToArray()));

		Assert.Equal(countries, Column(Current, 0));
	}

	[Theory]
	[InlineData("Clicks", "Country", "Average", "6.5|5|7")]
	[InlineData("Clicks", "Country", "Median", "6.5|5|7")]
	[InlineData("Clicks", "Country", "Minimum", "3|5|7")]
	[InlineData("Clicks", "Country", "Maximum", "10|5|7")]
	[InlineData("Clicks", "Country", "First", "10|5|7")]
	[InlineData("Clicks", "Country", "Last", "3|5|7")]
	[InlineData("Clicks", "Country", "Count values", "2|1|1")]
	[InlineData("Clicks", "Country", "Count", "2|2|1")]
	[InlineData("Country", "Date", "Join", "DE,FR|DE,us|FR")]
	[InlineData("Country", "Date", "Last non-blank", "FR|us|FR")]
	[InlineData("Country", "Date", "Count unique", "2|2|1")]
	[InlineData("Date", "Country", "Latest", "2024-01-02|2024-01-03|2024-01-02")]
	public async Task PivotAggregationsCombineTheValuesOfEachCell(string value, string pivot, string aggregation, string cells)
	{
		Assert.Null(await Run("SET ByName=TRUE", "SET PivotColumn=" + pivot, "SET ValueColumn=" + value, "SET Aggregation=" + aggregation, "RUN Pivot"));

		Assert.Equal(1, Current.RowCount);
		Assert.Equal(cells, Row(Current, 0));
	}

	[Theory]
	[InlineData("last week (Sun)", "Week (Sun-Sat)", "Day", 1)]
	[InlineData("last week (Mon)", "Week (Mon-Sun)", "Day", 1)]
	[InlineData("last month", "Month", "Month", 2)]
	public async Task PivotDateRangeCoversTheLastWholePeriodsBackFromItsEnd(string end, string unit, string period, int count)
	{
		Assert.Null(await Run("SET ByName=TRUE", "SET KeepColumn=Country", "SET PivotColumn=Date", "SET ValueColumn=Clicks", "SET Aggregation=Sum",
			"SET DateRange=TRUE", "SET Period=" + period, "SET RangeEndPeriod=" + end, "SET StartFromEnd=TRUE", "SET duration=" + count, "SET RangeUnit=" + unit, "RUN Pivot"));

		DateTime today = DateTime.Today, first = new(today.Year, today.Month, 1);
		int dow = (int)today.DayOfWeek;
		DateTime last = end.Contains("(Sun)") ? today.AddDays(-dow - 1) : today.AddDays(dow == 0 ? -7 : -dow);
		var expected = period == "Month" ? Enumerable.Range(-count, count).Select(m => first.AddMonths(m))
			: Enumerable.Range(-6, 7).Select(d => last.AddDays(d));
		Assert.Equal(expected.Select(d => d.ToString("yyyy-MM-dd")), Current.ColumnNames.Values.Skip(1).Take(expected.Count()));
	}

	[Theory]
	[InlineData("", "DE10,FR5,DE3,us7,FR")]
	[InlineData("SET Rule=", "DE10,FR5,DE3,us7,FR")]
	[InlineData("SET Rule=Clicks ♦ Normal ♦ Descending", "DE10,us7,FR5,DE3,FR")]
	[InlineData("SET Rule=Country ♦ Normal ♦ Ascending|SET Rule=Clicks ♦ Normal ♦ Descending", "DE10,DE3,FR5,FR,us7")]
	[InlineData("SET Rule=C ♦ Normal ♦ Descending ♦ ByLetter|SET Rule=A ♦ Length ♦ Ascending ♦ ByLetter|SET Rule=B ♦ Normal ♦ Ascending ♦ ByLetter", "FR,DE3,us7,FR5,DE10")]
	[InlineData("SET Rule=Country ♦ Reversed ♦ Ascending|SET Rule=Clicks ♦ Normal ♦ Ascending", "DE3,FR5,us7,DE10,FR")]
	[InlineData("SET SortMode=NumberColumns|SET Descending=TRUE", "DE10,us7,FR5,DE3,FR")]
	public async Task SortRulesOrderTheRowsLevelByLevelAndKeepEveryRow(string lines, string order)
	{
		Assert.Null(await Run(lines.Split('|').Prepend("FUNCTION Sort").Append("RUN Sort").ToArray()));

		Assert.Equal(order, string.Join(",", Enumerable.Range(0, Current.RowCount).Select(r => Current.GetColumnAsStrings(0)[r] + Current.GetColumnAsStrings(1)[r])));
	}

	[Theory]
	[InlineData("InsertColumn=Clicks", false, "Country|Note|Clicks|Date")]
	[InlineData("InsertColumn=Clicks", true, "Country|Clicks|Note|Date")]
	[InlineData("InsertLetter=B", false, "Country|Note|Clicks|Date")]
	[InlineData("InsertLetter=B", true, "Country|Clicks|Note|Date")]
	public async Task ArrangeInsertsAnEmptyColumnBeforeOrAfterItsTarget(string target, bool after, string headers)
	{
		Assert.Null(await Run("SET Insert=TRUE", "SET " + target, after ? "SET InsertAfter=TRUE" : "", "SET InsertName=Note", "RUN Arrange"));

		Assert.Equal(headers, Headers(Current));
		Assert.Equal(5, Current.RowCount);
	}

	[Theory]
	[InlineData("FUNCTION Filter|SET Rule=Nope ♦ equals ♦ x|RUN Filter", 350, "Nope")]
	[InlineData("FUNCTION Sort|SET Rule=Nope ♦ Normal ♦ Ascending|RUN Sort", 134, " ♦ Nope")]
	[InlineData("FUNCTION Pivot|SET ByName=TRUE|SET PivotColumn=Nope|SET ValueColumn=Clicks|RUN Pivot", 296, "")]
	[InlineData("FUNCTION Arrange|SET ByName=TRUE|SET ErrorIfMissing=TRUE|SET Column=Country|SET Column=Nope|RUN Arrange", 249, "Nope")]
	[InlineData("RUN Nobody.Export", 91, "Nobody")]
	[InlineData("FUNCTION Top|Keep the first row", 232, "")]
	public async Task AnUnknownColumnOrLineStopsTheScriptWithTheCodesOwnError(string script, int entry, string detail)
	{
		string err = await Run(script.Split('|').Concat(new[] { "FUNCTION Top 1", "SET KeepRows=TRUE", "SET FromTop=TRUE", "SET Rows=1", "RUN Top" }).ToArray());

		Assert.Equal(aeCore.AeStrings[entry] + detail, err);
		Assert.Equal("Country|Clicks|Date", Headers(Current));
		Assert.Equal(5, Current.RowCount);
	}

	[Fact]
	public async Task FilterDoesNotMatchWithABadPatternGivesTheRegularExpressionError()
	{
		string err = await Run("SET Matches=Keep", "SET Rule=Country ♦ does not match ♦ [", "RUN Filter");

		Assert.StartsWith(aeCore.AeStrings[352], err);
		Assert.Equal(5, Current.RowCount);
	}

	[Theory]
	[InlineData("Clicks")]
	[InlineData("Note")]
	[InlineData("Day")]
	public async Task PivotCountCountsEveryRowBlankOrNot(string value)
	{
		var t = new aeTable();
		t.addColumn(new[] { "DE", "DE", "FR" }, "Country");
		t.addColumn(new[] { "x", "x", "x" }, "Device");
		t.addColumn(new double?[] { 1, null, null }, "Clicks");
		t.addColumn(new[] { "a", "", null }, "Note");
		t.addColumn(new DateTime?[] { new(2024, 1, 1), null, null }, "Day");
		q.Tables["ᴁ Current Table"] = t;

		Assert.Null(await Run("SET ByName=TRUE", "SET KeepColumn=Country", "SET PivotColumn=Device", "SET ValueColumn=" + value, "SET Aggregation=Count", "RUN Pivot"));

		Assert.Equal("DE|2", Row(Current, 0));
		Assert.Equal("FR|1", Row(Current, 1));
	}

	[Fact]
	public async Task PivotIgnoringCaseFillsTheColumnsOfItsDateRange()
	{
		Assert.Null(await Run("SET ByName=TRUE", "SET ignorecase=TRUE", "SET KeepColumn=Country", "SET PivotColumn=Date", "SET ValueColumn=Clicks", "SET Aggregation=Sum",
			"SET DateRange=TRUE", "SET Period=Month", "SET DateFormat=MMM yyyy", "SET RangeStart=2024-01-01", "SET RangeEnd=2024-02-29", "RUN Pivot"));

		Assert.Equal("Country|Jan 2024|Feb 2024", Headers(Current));
		Assert.Equal("DE|13|", Row(Current, 0));
	}

	[Fact]
	public async Task PivotKeepsGroupsApartWhoseValuesShareAHash()
	{
		// Two texts with the same 32-bit hash in this run, found as the pivot would hash them, and a blank beside a zero.
		var seen = new Dictionary<int, string>();
		string first = null, second = null;
		for (int i = 0; second == null; i++)
		{
			var hash = new HashCode();
			hash.Add(("q" + i).GetHashCode());
			if (seen.TryGetValue(hash.ToHashCode(), out first)) second = "q" + i;
			else seen.Add(hash.ToHashCode(), "q" + i);
		}
		var t = new aeTable();
		t.addColumn(new[] { first, second, "DE", "FR" }, "Query");
		t.addColumn(new double?[] { 1, 1, 0, null }, "Position");
		t.addColumn(new[] { "x", "x", "x", "x" }, "Device");
		t.addColumn(new double?[] { 1, 2, 3, 4 }, "Clicks");
		q.Tables["ᴁ Current Table"] = t;

		Assert.Null(await Run("SET ByName=TRUE", "SET KeepColumn=Query", "SET PivotColumn=Device", "SET ValueColumn=Clicks", "SET Aggregation=Sum", "RUN Pivot"));
		Assert.Equal(first + "," + second + ",DE,FR", Column(Current, 0));
		Assert.Equal("1,2,3,4", Column(Current, 1));

		q.Tables["ᴁ Current Table"] = t;
		Assert.Null(await Run("SET ByName=TRUE", "SET KeepColumn=Position", "SET PivotColumn=Device", "SET ValueColumn=Clicks", "SET Aggregation=Sum", "RUN Pivot"));
		Assert.Equal("1,0,", Column(Current, 0));
		Assert.Equal("3,3,4", Column(Current, 1));
	}

	[Fact]
	public async Task ARecordWhoseImportFailsKeepsItsQueryText()
	{
		var record = new aeQueryRecord { Function = "RUN Nobody.Export" };

		var result = await q.RunAsync(record, new CancellationTokenSource());

		Assert.Equal(aeCore.AeStrings[91] + "Nobody", result.Status);
		Assert.Equal("RUN Nobody.Export", result.Function);
	}

	[Fact]
	public void TheListTableRemovesAColumnBeforeAHeaderAndLoadsValuesBelowTheScannedRows()
	{
		var t = new ColumnTable();
		t.addColumn(new List<string> { "a", "b" }, "Query");
		t.addColumn(new List<double?> { 1, 2 }, "Clicks");
		t.addHeaderColumn("Gap");
		t.RemoveColumn(1);
		Assert.Equal("Query|Gap", string.Join("|", t.ColumnNames.Values));
		Assert.Equal(new[] { 1, 0 }, t.ColumnTypes.Values);

		var cells = new object[2501, 2];
		cells[0, 0] = "Query";
		cells[0, 1] = "Page";
		for (int r = 1; r <= 2500; r++) cells[r, 0] = "q" + r;
		cells[2400, 1] = "https://example.com/";
		t = new ColumnTable(cells, true);
		Assert.Equal(1, t.GetColumnType(1));
		Assert.Equal(2500, t.GetStringColumn(1).Count);
		Assert.Equal("https://example.com/", t.GetStringColumn(1)[2399]);
	}

	[Fact]
	public void TheTablesMergeRowsSharingAKeyAndReadNumbersWrittenWithSignAndPoint()
	{
		var t = new ColumnTable();
		t.addColumn(new List<string> { "a", "a", "b" }, "Query");
		t.addColumn(new List<double?> { 1, 2, 3 }, "Clicks");
		var other = new ColumnTable();
		other.addColumn(new List<string> { "a", "c" }, "Query");
		other.addColumn(new List<double?> { 5, 6 }, "Clicks");
		Assert.Null(t.MergeByKeys(other, new List<string> { "Query" }, "Before "));
		Assert.Equal("Query|Clicks|Before Clicks", string.Join("|", t.ColumnNames.Values));
		Assert.Equal(new double?[] { 5, null, null, 6 }, t.GetNumberColumn(2));

		var prices = new[] { "$-1.50", "12.5%", "3 kg" };
		var list = new ColumnTable();
		list.addColumn(prices.ToList(), "Price");
		Assert.Equal(new double?[] { -1.5, 12.5, 3 }, list.GetColumnAsNumbers(0));
		Assert.Equal(new double?[] { 12.5 }, list.GetValuesAsNumbers(0, new List<int> { 1 }));
		var table = new aeTable();
		table.addColumn(prices, "Price");
		Assert.Equal(new double?[] { -1.5, 12.5, 3 }, table.GetColumnAsNumbers(0));
		Assert.Equal(new double?[] { 12.5 }, table.GetValuesAsNumbers(0, new List<int> { 1 }));
	}
}
