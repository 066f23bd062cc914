// Stand-in for Google: the Search Console API's sites list and searchAnalytics.query, computed from searchanalytics.csv and users.csv.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GoogleApi;

public sealed record Row(string Site, DateTime Date, int Hour, string Query, string Page, string Country, string Device,
	string SearchAppearance, string SearchType, double Clicks, double Impressions, double Position);

public sealed record User(string Email, string SiteUrl, string PermissionLevel);

public sealed class SearchConsole
{
	public IReadOnlyList<Row> Rows { get; private init; }
	public IReadOnlyList<User> Users { get; private init; }

	private static readonly string[] Dimensions = { "date", "hour", "query", "page", "country", "device", "searchAppearance" };
	private static readonly string[] SearchTypes = { "web", "image", "video", "news", "discover", "googleNews" };
	private static readonly string[] Operators = { "equals", "notEquals", "contains", "notContains", "includingRegex", "excludingRegex" };

	// Reads the data files; the dates are moved so that the newest is two days before today, as Search Console's lag.
	public static SearchConsole Load()
	{
		List<string[]> data = Csv("searchanalytics.csv");
		DateTime newest = data.Max(r => Day(r[1]));
		int shift = (int)(DateTime.Today.AddDays(-2) - newest).TotalDays;
		return new SearchConsole
		{
			Rows = data.Select(r => new Row(r[0], Day(r[1]).AddDays(shift), int.Parse(r[2]), r[3], r[4], r[5], r[6], r[7], r[8],
				Number(r[9]), Number(r[10]), Number(r[11]))).ToList(),
			Users = Csv("users.csv").Select(r => new User(r[0], r[1], r[2])).ToList()
		};
	}

	// GET sites: the properties the account may read.
	public JsonObject Sites(string email)
	{
		var entries = new JsonArray();
		foreach (User u in Users.Where(u => u.Email == email)) entries.Add(new JsonObject { ["siteUrl"] = u.SiteUrl, ["permissionLevel"] = u.PermissionLevel });
		return entries.Count == 0 ? new JsonObject() : new JsonObject { ["siteEntry"] = entries };
	}

	// POST searchAnalytics.query: the rows of the site and dates, filtered, grouped by the dimensions, summed, sorted and paged.
	public (int Status, JsonObject Body) Query(string email, string site, JsonElement request)
	{
		if (!Users.Any(u => u.Email == email && u.SiteUrl == site))
			return (403, Server.ApiError(403, "PERMISSION_DENIED", "forbidden", $"User does not have sufficient permission for site '{site}'. See also: https://support.google.com/webmasters/answer/2451999."));
		string error = null;
		DateTime start = default, end = default;
		string startText = Text(request, "startDate"), endText = Text(request, "endDate");
		if (startText == null || !DateTime.TryParseExact(startText, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
			error = "Invalid value at 'start_date' (" + startText + ")";
		else if (endText == null || !DateTime.TryParseExact(endText, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out end))
			error = "Invalid value at 'end_date' (" + endText + ")";
		else if (start > end) error = "startDate must be earlier than or equal to endDate.";
		var dimensions = new List<string>();
		if (request.TryGetProperty("dimensions", out JsonElement dims))
			foreach (JsonElement d in dims.EnumerateArray())
			{
				if (!Dimensions.Contains(d.GetString())) error ??= $"Invalid value at 'dimensions[{dimensions.Count}]' (TYPE_ENUM), \"{d.GetString()}\"";
				dimensions.Add(d.GetString());
			}
		string searchType = Text(request, "searchType") ?? Text(request, "type") ?? "web";
		if (!SearchTypes.Contains(searchType)) error ??= $"Invalid value at 'search_type' (TYPE_ENUM), \"{searchType}\"";
		string dataState = (Text(request, "dataState") ?? "final").ToLowerInvariant();
		if (dataState != "final" && dataState != "all" && dataState != "hourly_all") error ??= $"Invalid value at 'data_state' (TYPE_ENUM), \"{dataState}\"";
		int rowLimit = request.TryGetProperty("rowLimit", out JsonElement rl) ? rl.GetInt32() : 1000;
		int startRow = request.TryGetProperty("startRow", out JsonElement sr) ? sr.GetInt32() : 0;
		if (rowLimit < 1 || rowLimit > 25000) error ??= "rowLimit must be between 1 and 25000.";
		if (startRow < 0) error ??= "startRow must not be negative.";
		var filters = new List<Func<Row, bool>>();
		if (request.TryGetProperty("dimensionFilterGroups", out JsonElement groups))
			foreach (JsonElement group in groups.EnumerateArray())
				foreach (JsonElement f in group.GetProperty("filters").EnumerateArray())
				{
					string dimension = Text(f, "dimension"), op = Text(f, "operator") ?? "equals", expression = Text(f, "expression") ?? "";
					if (!Dimensions.Skip(2).Contains(dimension)) error ??= $"Invalid value at 'dimension_filter_groups[0].filters[{filters.Count}].dimension' (TYPE_ENUM), \"{dimension}\"";
					else if (!Operators.Contains(op)) error ??= $"Invalid value at 'dimension_filter_groups[0].filters[{filters.Count}].operator' (TYPE_ENUM), \"{op}\"";
					else
					{
						try { filters.Add(Filter(dimension, op, expression)); }
						catch (ArgumentException) { error ??= $"Invalid regular expression: {expression}"; }
					}
				}
		if (error != null) return (400, Server.ApiError(400, "INVALID_ARGUMENT", "badRequest", error));

		bool byAppearance = dimensions.Contains("searchAppearance");
		IEnumerable<Row> rows = Rows.Where(r => r.Site == site && r.Date >= start && r.Date <= end && r.SearchType == searchType
			&& (!byAppearance || r.SearchAppearance != "") && filters.All(f => f(r)));
		var grouped = rows.GroupBy(r => string.Join("\u0001", dimensions.Select(d => Key(r, d))))
			.Select(g => (Keys: dimensions.Select(d => Key(g.First(), d)).ToList(), Clicks: g.Sum(r => r.Clicks), Impressions: g.Sum(r => r.Impressions),
				Position: g.Sum(r => r.Position * r.Impressions) / g.Sum(r => r.Impressions)));
		int time = dimensions.IndexOf("date") >= 0 ? dimensions.IndexOf("date") : dimensions.IndexOf("hour");
		var ordered = (time >= 0 ? grouped.OrderBy(g => g.Keys[time], StringComparer.Ordinal).ThenByDescending(g => g.Clicks) : grouped.OrderByDescending(g => g.Clicks))
			.ThenBy(g => string.Join("\u0001", g.Keys), StringComparer.Ordinal).Skip(startRow).Take(rowLimit).ToList();

		var answer = new JsonObject();
		if (ordered.Count > 0)
		{
			var list = new JsonArray();
			foreach (var g in ordered)
			{
				var row = new JsonObject();
				if (dimensions.Count > 0) row["keys"] = new JsonArray(g.Keys.Select(k => (JsonNode)k).ToArray());
				row["clicks"] = g.Clicks;
				row["impressions"] = g.Impressions;
				row["ctr"] = g.Clicks / g.Impressions;
				row["position"] = g.Position;
				list.Add(row);
			}
			answer["rows"] = list;
		}
		answer["responseAggregationType"] = dimensions.Contains("page") ? "byPage" : "byProperty";
		if (dataState != "final")
		{
			Row newest = Rows.Where(r => r.Site == site).OrderBy(r => r.Date).ThenBy(r => r.Hour).Last();
			answer["metadata"] = dataState == "all" ? new JsonObject { ["first_incomplete_date"] = Key(newest, "date") } : new JsonObject { ["first_incomplete_hour"] = Key(newest, "hour") };
		}
		return (200, answer);
	}

	private static string Key(Row r, string dimension) => dimension switch
	{
		"date" => r.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
		"hour" => r.Date.AddHours(r.Hour).ToString("yyyy-MM-dd'T'HH':00:00-07:00'", CultureInfo.InvariantCulture),
		"query" => r.Query,
		"page" => r.Page,
		"country" => r.Country,
		"device" => r.Device,
		_ => r.SearchAppearance,
	};

	// One filter: query and page compare case-sensitively for equals, the rest ignore case; the regular expressions match as written.
	private static Func<Row, bool> Filter(string dimension, string op, string expression)
	{
		StringComparison cmp = (dimension == "query" || dimension == "page") && op.EndsWith("quals") ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
		Regex regex = op.EndsWith("Regex") ? new Regex(expression) : null;
		return r =>
		{
			string value = Key(r, dimension);
			if (dimension == "searchAppearance" && value == "") return false;
			return op switch
			{
				"equals" => string.Equals(value, expression, cmp),
				"notEquals" => !string.Equals(value, expression, cmp),
				"contains" => value.Contains(expression, cmp),
				"notContains" => !value.Contains(expression, cmp),
				"includingRegex" => regex.IsMatch(value),
				_ => !regex.IsMatch(value),
			};
		};
	}

	private static string Text(JsonElement e, string name) => e.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
	private static DateTime Day(string s) => DateTime.ParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture);
	private static double Number(string s) => double.Parse(s, CultureInfo.InvariantCulture);

	// The lines of an embedded CSV file after its comment and header lines, split into fields ("" quotes a quote).
	private static List<string[]> Csv(string name)
	{
		using var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
		var lines = new List<string[]>();
		bool header = true;
		for (string line; (line = reader.ReadLine()) != null;)
		{
			if (line.StartsWith('#') || line.Length == 0) continue;
			if (header) { header = false; continue; }
			var fields = new List<string>();
			var field = new System.Text.StringBuilder();
			bool quoted = false;
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i++; }
				else if (c == '"') quoted = !quoted;
				else if (c == ',' && !quoted) { fields.Add(field.ToString()); field.Clear(); }
				else field.Append(c);
			}
			fields.Add(field.ToString());
			lines.Add(fields.ToArray());
		}
		return lines;
	}
}
