using System.Collections;
using System.Text.Json;

namespace PririTia
{
	/// <summary>
	/// A menu entry of a connector (the "New Query" button's entry).
	/// </summary>
	public class CustomMenuItem
	{
		public string Id { get; set; }
		public string ParentId { get; set; }
		public string Text { get; set; }
	}

	/// <summary>
	/// A product that can be updated or licensed.
	/// </summary>
	public class AeUpdatableEntity
	{
		public string Product, Version, Description, LicenseKey, License, Expiry;

		public AeUpdatableEntity(string product, string version, string description, string friendly)
			: this(product, version, description, null, null, null, friendly, null, null, null, null, null) { }

		public AeUpdatableEntity(string product, string version, string description, string licenseKey, string license, string expiry,
			string info1, string info2, string info3, string info4, string info5, string info6)
		{
			Product = product; Version = version; Description = description; LicenseKey = licenseKey; License = license; Expiry = expiry;
		}
	}

	/// <summary>
	/// The outcome of an HTTP request.
	/// </summary>
	public class GResult
	{
		public bool IsSuccessStatusCode { get; set; }
		public int StatusCode { get; set; }
		public string ReasonPhrase { get; set; }
		public string Content { get; set; }
		public string ExceptionMessage { get; set; }
	}

	/// <summary>
	/// Gives each request its own timeout, ending it with a TimeoutException.
	/// </summary>
	public class TimeoutHandler : DelegatingHandler
	{
		public TimeSpan DefaultTimeout { get; set; } = TimeSpan.FromSeconds(100);

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
			cts.CancelAfter(request.Options.TryGetValue(TimeoutKey, out TimeSpan t) ? t : DefaultTimeout);
			try
			{
				return await base.SendAsync(request, cts.Token);
			}
			catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
			{
				throw new TimeoutException();
			}
		}

		internal static readonly HttpRequestOptionsKey<TimeSpan> TimeoutKey = new("Timeout");
	}

	public static class HttpRequestExtensions
	{
		public static void SetTimeout(this HttpRequestMessage request, TimeSpan timeout) => request.Options.Set(TimeoutHandler.TimeoutKey, timeout);
	}

	/// <summary>
	/// Tabulates JSON: the objects of the array under a key (context), or the values of a key, as rows under a row of keys.
	/// </summary>
	public class AeJsonDecoder
	{
		public object[,] JsonDecode(string json, string context) => JsonDecode(json, context, string.Empty);

		public object[,] JsonDecode(string json, string context, string key)
		{
			try
			{
				using JsonDocument doc = JsonDocument.Parse(json);
				var rows = new List<Dictionary<string, object>>();
				var keys = new List<string>();
				if (string.IsNullOrEmpty(context))
				{
					var row = new Dictionary<string, object>();
					Collect(doc.RootElement, key, row, keys);
					rows.Add(row);
				}
				else
				{
					JsonElement? found = Find(doc.RootElement, context);
					if (found == null) return null;
					IEnumerable<JsonElement> items = found.Value.ValueKind == JsonValueKind.Array ? found.Value.EnumerateArray() : new[] { found.Value };
					foreach (JsonElement item in items)
					{
						var row = new Dictionary<string, object>();
						if (item.ValueKind == JsonValueKind.Object) Collect(item, key, row, keys);
						else { row[context] = Scalar(item); if (!keys.Contains(context)) keys.Add(context); }
						rows.Add(row);
					}
				}
				object[,] result = new object[rows.Count + 1, keys.Count];
				for (int c = 0; c < keys.Count; c++)
				{
					result[0, c] = keys[c];
					for (int r = 0; r < rows.Count; r++) result[r + 1, c] = rows[r].TryGetValue(keys[c], out object v) ? v : null;
				}
				return result;
			}
			catch { return null; }
		}

		// The first element named key, depth first.
		private static JsonElement? Find(JsonElement e, string key)
		{
			if (e.ValueKind == JsonValueKind.Object)
			{
				foreach (JsonProperty p in e.EnumerateObject()) if (p.Name == key) return p.Value;
				foreach (JsonProperty p in e.EnumerateObject()) { var f = Find(p.Value, key); if (f != null) return f; }
			}
			else if (e.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement i in e.EnumerateArray()) { var f = Find(i, key); if (f != null) return f; }
			}
			return null;
		}

		// The scalar properties of an object (an array of scalars as its items, one column each), or only those named key.
		private static void Collect(JsonElement e, string key, Dictionary<string, object> row, List<string> keys)
		{
			if (e.ValueKind != JsonValueKind.Object) return;
			foreach (JsonProperty p in e.EnumerateObject())
			{
				if (!string.IsNullOrEmpty(key) && p.Name != key) continue;
				if (p.Value.ValueKind == JsonValueKind.Array)
				{
					int i = 0;
					foreach (JsonElement item in p.Value.EnumerateArray())
					{
						if (item.ValueKind == JsonValueKind.Object || item.ValueKind == JsonValueKind.Array) continue;
						string name = i++ == 0 ? p.Name : p.Name + i;
						row[name] = Scalar(item);
						if (!keys.Contains(name)) keys.Add(name);
					}
				}
				else if (p.Value.ValueKind != JsonValueKind.Object)
				{
					row[p.Name] = Scalar(p.Value);
					if (!keys.Contains(p.Name)) keys.Add(p.Name);
				}
			}
		}

		internal static object Scalar(JsonElement e) => e.ValueKind switch
		{
			JsonValueKind.Number => e.GetDouble(),
			JsonValueKind.True => true,
			JsonValueKind.False => false,
			JsonValueKind.Null => null,
			_ => e.GetString(),
		};
	}

	/// <summary>
	/// Reads the objects under a key of a JSON text into a list table: a row each, a column per value.
	/// </summary>
	internal class JsonTableReader
	{
		internal ColumnTable Read(string json, string context)
		{
			object[,] cells = new AeJsonDecoder().JsonDecode(json, context);
			return cells == null ? new ColumnTable() : new ColumnTable(cells, true);
		}
	}

	/// <summary>
	/// Parses JSON into a Hashtable (object), an ArrayList (array) or a value; text that is not JSON comes back as it is.
	/// </summary>
	internal static class JsonTreeReader
	{
		internal static object Read(string json)
		{
			try
			{
				using JsonDocument doc = JsonDocument.Parse(json);
				return Value(doc.RootElement);
			}
			catch (JsonException) { return json; }
		}

		private static object Value(JsonElement e)
		{
			if (e.ValueKind == JsonValueKind.Object)
			{
				var table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Value(p.Value);
				return table;
			}
			if (e.ValueKind == JsonValueKind.Array)
			{
				var list = new ArrayList();
				foreach (JsonElement i in e.EnumerateArray()) list.Add(Value(i));
				return list;
			}
			return AeJsonDecoder.Scalar(e);
		}
	}
}
