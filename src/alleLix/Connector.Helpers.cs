using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace PririTia.alleLix
{
    partial class Connector
    {
        internal static void SetValue(Dictionary<string, object> values, string name, string value)
        {
            if (values.ContainsKey(name)) values[name] = value; else values.Add(name, value);
        }//SetValue
        internal static void SetValue(Dictionary<string, object> values, string name, List<string> value)
        {
            if (values.ContainsKey(name)) values[name] = value; else values.Add(name, value);
        }//SetValue
        internal static string GetString(Dictionary<string, object> values, string name)
        {
            if (values.ContainsKey(name) && values[name] != null)
            {
                object v = values[name];
                if (v.GetType() == typeof(string)) return (string)v;
                if (v.GetType() == typeof(List<string>)) { if (((List<string>)v).Count > 0) return ((List<string>)v)[0]; else return string.Empty; }
                return v.ToString();
            }
            return string.Empty;
        }//GetString
        internal static string GetString(Dictionary<string, object> values, string name, string dateFormat)
        {
            if (values.ContainsKey(name) && values[name] != null)
            {
                object v = values[name];
                if (v.GetType() == typeof(string)) return (string)v;
                if (v.GetType() == typeof(List<string>)) { if (((List<string>)v).Count > 0) return ((List<string>)v)[0]; else return string.Empty; }
                if (v.GetType() == typeof(DateTime)) return ((DateTime)v).ToString(dateFormat);
                return v.ToString();
            }
            return string.Empty;
        }//GetString
        internal static List<string> GetList(Dictionary<string, object> values, string name)
        {
            if (values.ContainsKey(name) && values[name] != null)
            {
                object v = values[name];
                if (v.GetType() == typeof(string)) return new List<string>() { (string)v };
                if (v.GetType() == typeof(List<string>)) return (List<string>)v;
                return new List<string>() { v.ToString() };
            }
            return new List<string>();
        }//GetList

        internal static bool HasValue(Dictionary<string, object> values, string name)
        {
            if (values.ContainsKey(name) && values[name] != null)
            {
                return true;
            }
            return false;
        }//HasValue

        internal static bool IsFlagSet(Dictionary<string, object> values, string name)
        {
            if (values.ContainsKey(name) && values[name] != null)
            {
                if ((values[name] as string)?.Equals(aeCore.AeStrings[98], StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    return true;
                }
            }
            return false;
        }//IsFlagSet
        internal static int GetInt(Dictionary<string, object> values, string name)
        {
            if (values.ContainsKey(name) && values[name] != null)
            {
                object v = values[name];
                if (v.GetType() == typeof(string)) { int number = 0; bool parsed = Int32.TryParse((string)v, out number); if (parsed) return number; return 0; }
                if (v.GetType() == typeof(List<string>)) { foreach (string s in (List<string>)v) { int number = 0; bool parsed = Int32.TryParse(s, out number); if (parsed) return number; } return 0; }
                if (v.GetType() == typeof(int)) { return (int)v; }
            }
            return 0;
        }//GetInt
        internal static bool IsExpired(string expiryText)
        {
            if (!string.IsNullOrEmpty(expiryText))
            {
                try
                {
                    DateTime expiry = DateTime.MinValue;
                    expiry = DateTime.ParseExact(expiryText, aeCore.AeStrings[81], CultureInfo.InvariantCulture);
                    if (expiry >= DateTime.Now)
                    {
                        return false;
                    }
                }
                catch { }

            }
            return true;
        }
        internal static string MatchJsonValue(string key, string json)
        {
            Match match = Regex.Match(json, string.Format(aeCore.AeStrings[82], key));
            return match.Success ? match.Groups[aeCore.AeStrings[83]].Value : string.Empty;
        }
        internal static string DecodeJsonValue(string key, string json)
        {

            AeJsonDecoder decoder = new AeJsonDecoder();
            object[,] res = decoder.JsonDecode(json, string.Empty, key);
            if (res != null && res.GetLength(0) == 2)
            {
                for (int i = 0; i < res.GetLength(1); i++)
                {
                    if (res[0, i].ToString() == key) return res[1, i].ToString();
                }
            }
            return null;
        }
        internal static List<string> DecodeJsonList(string key, string json)
        {

            AeJsonDecoder decoder = new AeJsonDecoder();
            object[,] res = decoder.JsonDecode(json, key);
            List<string> r = new List<string>();
            if (res != null && res.GetLength(0) > 1)
            {
                for (int i = 0; i < res.GetLength(0); i++)
                {
                    r.Add(res[i, 0]?.ToString());
                }
                return r;
            }
            return null;
        }
        internal static string EncodeJsonValue(string value)
        {
            return System.Text.Json.JsonEncodedText.Encode(value ?? string.Empty, System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString();
        }
        internal static string Base64UrlEncode(String text)
        {
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(plainTextBytes)
               .Replace('+', '-')
               .Replace('/', '_')
               .TrimEnd('=');
        }

        /// <summary>
        /// Performs a URL encode
        /// </summary>
        /// <param name="value">Value to encode</param>        /// <returns>A url encoded value</returns>
        internal static string UrlEncode(string value)
        {
            return UrlEncode(value, false);
        }
        /// <summary>
        /// Performs a URL encode
        /// </summary>
        /// <param name="value">Value to encode</param>
        /// <param name="replaceEscapes">Indicates whether to apply the additional replacement</param>
        /// <returns>A url encoded value</returns>
        internal static string UrlEncode(string value, bool replaceEscapes)
        {
            if (string.IsNullOrEmpty(value))
            {
                return String.Empty;
            }

            value = Uri.EscapeDataString(value);

            if (replaceEscapes)
            {
                value = value.Replace(aeCore.AeStrings[84], aeCore.AeStrings[58]);
            }

            return value;
        }
        internal static void AppendChar(IList buf, char ch, Encoding e)
        {
            if (ch > 127)
            {
                foreach (byte b in e.GetBytes(new char[] { ch }))
                    buf.Add(b);
            }
            else
                buf.Add((byte)ch);
        }
        internal static int ParseHex(string str, int offset, int length)
        {
            int result = 0;
            int end = length + offset;
            for (int i = offset; i < end; i++)
            {
                char c = str[i];
                if (c > 127) return -1;
                int digit = HexDigitValue((byte)c);
                if (digit == -1)
                    return -1;
                result = (result << 4) + digit;
            }
            return result;
        }
        internal static int HexDigitValue(byte b)
        {
            char c = (char)b;
            if (c >= '0' && c <= '9')
                return (c - '0');
            if (c >= 'a' && c <= 'f')
                return (c - 'a' + 10);
            if (c >= 'A' && c <= 'F')
                return (c - 'A' + 10);
            return -1;
        }

        internal static string UrlDecode(string str)
        {
            return UrlDecode(str, Encoding.UTF8);
        }
        internal static string UrlDecode(string s, Encoding e)
        {
            if (s == null)
                return null;
            if (s.IndexOf('%') == -1 && s.IndexOf('+') == -1)
                return s;

            if (e == null)
                e = Encoding.UTF8;
            long length = s.Length;
            ArrayList bytes = new ArrayList();
            int code;
            char ch;
            byte[] decoded;
            int pos = 0;
            while (pos < length)
            {
                ch = s[pos];
                if (ch == '%' && pos + 2 < length && (s[pos + 1] != '%'))
                {
                    if (s[pos + 1] == 'u' && pos + 5 < length)
                    {
                        code = ParseHex(s, pos + 2, 4);
                        if ((code != -1))
                        {
                            AppendChar(bytes, (char)code, e);
                            pos += 5;
                        }
                        else
                            AppendChar(bytes, '%', e);
                    }
                    else if ((code = ParseHex(s, pos + 1, 2)) != -1)
                    {
                        bytes.Add((byte)code);
                        pos += 2;
                    }
                    else
                    {
                        AppendChar(bytes, '%', e);
                    }
                }
                else if (ch == '+')
                    AppendChar(bytes, ' ', e);
                else
                    AppendChar(bytes, ch, e);
                pos++;
            }
            decoded = (byte[])bytes.ToArray(typeof(byte));
            return e.GetString(decoded);
        }

        internal static void Prepare()
        {
        }

        internal async Task<List<string>> GetSitesAsync(string credential, bool resolve, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return new List<string>();
            if (resolve)
            {
                if (credential.Contains(aeCore.AeStrings[66]))
                    credential = await Query.ResolveReferenceAsync(credential, cts);
            }

            if (string.IsNullOrEmpty(credential) || credential.StartsWith('*')) credential = await GoogleAccounts.GetDefaultAccount();

            StringBuilder url = new StringBuilder();
            url.Append(ApiBaseUrl).Append(aeCore.AeStrings[554]);
            url.Append(aeCore.AeStrings[522]);

            if (!string.IsNullOrEmpty(Query.ApiKey)) url.Append(aeCore.AeStrings[555]).Append(Uri.EscapeDataString(Query.ApiKey));

            ColumnTable sites = await GetListAsync(aeCore.AeStrings[554], url, credential, cts);

            if (sites.ColumnNames.Count > 0)
            {
                if (sites.ColumnNames[0] == aeCore.AeStrings[556])
                {
                    return sites.StringColumns[0];
                }
                if (sites.ColumnNames[0] == aeCore.AeStrings[51])
                {
                    return sites.StringColumns[0];
                }
            }
            return new List<string>();
        }//GetSitesAsync

        private async Task FetchReportAsync(string accessToken, string method, StringBuilder url, StringBuilder body, int requestIndex, ColumnTable template, List<string> dimensions, List<string> metrics, bool friendlyNames, List<string> sortColumns, int maxRows, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return;

            ColumnTable result = new ColumnTable();
            int page = 0;
            AeJsonDecoder decoder = new AeJsonDecoder();

            while (url.Length > 0)
            {
                ColumnTable pageTable = new ColumnTable();

                if (String.IsNullOrEmpty(accessToken))
                {
                    return;
                }

                await ThrottleAsync();
                string response = await aeCore.AeHttpRequest(method, url.ToString(), accessToken, null, aeCore.AeContentJson, body.ToString(), false, 100, aeCore.AeStrings[557] + requestIndex.ToString() + "-" + page++.ToString(), cts).ConfigureAwait(false);

                if (String.IsNullOrEmpty(response))
                    return;

                if (response.StartsWith('!'))
                {
                    if (cts.IsCancellationRequested) return;
                    throw new Exception(response);
                }
                if (!response.StartsWith('!'))
                {
                    object parsed = JsonTreeReader.Read(response);
                    if (parsed.GetType() == typeof(Hashtable))
                    {
                        try
                        {
                            object[,] rows = decoder.JsonDecode(response, aeCore.AeStrings[474], string.Empty);
                            if (rows != null) pageTable = new ColumnTable(rows, true);
                        }
                        catch { throw; }
                    }
                    else throw new FormatException(response);
                }

                if (result.RowCount == 0)
                    result = pageTable;
                else
                    result.AppendRows(pageTable);

                if (pageTable.RowCount < 24500)
                    url.Clear();
                else
                {
                    string newBody = body.ToString();
                    newBody = newBody.Substring(0, newBody.IndexOf("\"rowLimit\""));
                    newBody += "\"rowLimit\":25000,\"startRow\":" + result.RowCount.ToString() + aeCore.AeStrings[558];
                    body = new StringBuilder(newBody);
                }
            }

            SortedDictionary<int, string> names = result.ColumnNames;
            if (names.Count > dimensions.Count)
            {
                for (int i = 0; i < dimensions.Count; i++)
                {
                    if (names[i].Contains(aeCore.AeStrings[559]))
                    {
                        if (dimensions[i] == aeCore.AeStrings[494] & friendlyNames)
                        {
                            List<string> values = result.StringColumns[i];
                            for (int j = 0; j < result.RowCount; j++)
                            {
                                if (CountryNames.ContainsKey(values[j])) values[j] = CountryNames[values[j]];
                            }
                        }
                        if (dimensions[i] == aeCore.AeStrings[501] & friendlyNames)
                        {
                            List<string> values = result.StringColumns[i];
                            for (int j = 0; j < result.RowCount; j++)
                            {
                                if (SearchAppearanceNames.ContainsKey(values[j])) values[j] = SearchAppearanceNames[values[j]];
                            }
                        }
                        if (dimensions[i] == aeCore.AeStrings[465] & friendlyNames)
                        {
                            List<string> values = result.StringColumns[i];
                            for (int j = 0; j < result.RowCount; j++)
                            {
                                foreach (Item item in DeviceNames)
                                {
                                    if (item.Key == values[j])
                                    {
                                        values[j] = item.Value;
                                        break;
                                    }
                                }
                            }
                        }
                        if (dimensions[i] == aeCore.AeStrings[539] & friendlyNames)
                        {
                            List<string> values = result.StringColumns[i];
                            for (int j = 0; j < result.RowCount; j++)
                            {
                                foreach (Item item in SearchTypeNames)
                                {
                                    if (item.Key == values[j])
                                    {
                                        values[j] = item.Value;
                                        break;
                                    }
                                }
                            }
                        }
                        names[i] = dimensions[i];
                    }
                }
                ColumnTable table = new ColumnTable();

                // Determine the total number of rows for the column length of the new table
                int rowCount = result.RowCount;

                // Repeat the first value of each template column for every row.
                for (int columnCount = template.ColumnNames.Count, i=0; i < columnCount; i++)
                {
                    if (template.ColumnTypes[i] == 1)
                    {
                        string name = template.ColumnNames[i];
                        string temp = template.StringColumns[i][0];
                        List<string> column = new List<string>();
                        for (int j = 0; j < rowCount; j++)
                        {
                            column.Add(temp);
                        }
                        table.addColumn(column, name);
                    }
                    else if (template.ColumnTypes[i] == 2)
                    {
                        string name = template.ColumnNames[i];
                        double? temp = template.NumberColumns[i][0];
                        List<double?> column = new List<double?>();
                        for (int j = 0; j < rowCount; j++)
                        {
                            column.Add(temp);
                        }
                        table.addColumn(column, name);
                    }
                    else if (template.ColumnTypes[i] == 3)
                    {
                        string name = template.ColumnNames[i];
                        DateTime? temp = template.DateColumns[i][0];
                        List<DateTime?> column = new List<DateTime?>();
                        for (int j = 0; j < rowCount; j++)
                        {
                            column.Add(temp);
                        }
                        table.addColumn(column, name);
                    }
                }

                SortedDictionary<int, int> types = result.ColumnTypes;
                int resultColumnCount = result.ColumnNames.Count;
                List<string> wanted = new List<string>();
                wanted.AddRange(dimensions);
                wanted.AddRange(metrics);
                foreach (string name in wanted)
                {
                    bool found = false;
                    for (int c = 0; c < resultColumnCount; c++)
                    {
                        if (names[c] == name)
                        {
                            found = true;
                            if (types[c] == 3)
                                table.addColumn(result.GetDateColumn(c), name);
                            else if (types[c] == 2)
                                table.addColumn(result.GetNumberColumn(c), name);
                            else if (types[c] == 1)
                                table.addColumn(result.GetStringColumn(c), name);
                            else
                                table.addHeaderColumn(name);
                        }
                    }
                    if (!found)
                    {
                        // The column was not returned, so add it empty.
                        table.addHeaderColumn(name);
                    }
                }
                table.NormalizeRowCount();
                result = table;
            }

            List<int> sortIndexes = new List<int>();
            Dictionary<int, bool> descending = new Dictionary<int, bool>();
            if (sortColumns.Count == 0 && maxRows > 0)
            {
                string columnName = aeCore.AeStrings[560];
                for (int f = 0; f < result.ColumnNames.Count; f++)
                {
                    if (result.ColumnNames[f] == columnName)
                    {
                        sortIndexes.Add(f);
                        descending.Add(f, false);
                        break;
                    }
                }
            }
            else
            {
                foreach (string sort in sortColumns)
                {
                    string columnName = sort.Substring(sort.IndexOf(aeCore.AeStrings[427]) + 1);
                    for (int f = 0; f < result.ColumnNames.Count; f++)
                    {
                        if (result.ColumnNames[f] == columnName)
                        {
                            sortIndexes.Add(f);
                            descending.Add(f, sort.StartsWith(aeCore.AeStrings[561]));
                            break;
                        }
                    }
                }
            }

            if (sortIndexes.Count > 0)
            {
                List<int> order = new List<int>();
                string error = BuildSortOrder(null, result, ref order, 0, sortIndexes, descending);
                if (string.IsNullOrEmpty(error))
                {
                    // Rebuild the table in sorted row order
                    ColumnTable sorted = new ColumnTable();
                    int totalRows = result.RowCount;
                    for (int columnCount = result.ColumnNames.Count, col = 0; col < columnCount; col++)
                    {
                        int t = result.GetColumnType(col);
                        int r = maxRows;
                        if (maxRows == 0) r = totalRows;
                        if (t == 1)
                        {
                            List<string> values = result.GetStringColumn(col);
                            List<string> picked = new List<string>();
                            int j = 0;
                            foreach (int i in order)
                            {
                                if (j >= r) break;
                                picked.Add(values[i]);
                                j++;
                            }
                            sorted.addColumn(picked, result.GetColumnName(col));
                        }
                        else if (t == 2)
                        {
                            List<double?> values = result.GetNumberColumn(col);
                            List<double?> picked = new List<double?>();
                            int j = 0;
                            foreach (int i in order)
                            {
                                if (j >= r) break;
                                picked.Add(values[i]);
                                j++;
                            }
                            sorted.addColumn(picked, result.GetColumnName(col));
                        }
                        else if (t == 3)
                        {
                            List<DateTime?> values = result.GetDateColumn(col);
                            List<DateTime?> picked = new List<DateTime?>();
                            int j = 0;
                            foreach (int i in order)
                            {
                                if (j >= r) break;
                                picked.Add(values[i]);
                                j++;
                            }
                            sorted.addColumn(picked, result.GetColumnName(col));
                        }
                        else sorted.addHeaderColumn(result.GetColumnName(col));
                    }
                    sorted.NormalizeRowCount();
                    result = sorted;
                }
            }
            RequestResults.TryAdd(requestIndex, result);

        }

    }
}
