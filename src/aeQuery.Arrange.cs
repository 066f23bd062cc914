/*
 * Rearranges the columns of the table stored under aeCore.AeCurrentTable in Tables. Which
 * rearrangement runs depends on the first parameter key found in ParameterData; the branches are
 * checked in a fixed order and only one runs. The branches are: pick columns by name, reorder a
 * letter-selected range by sorting its headers as text, numbers or dates, reshape counted headers
 * such as "Val-1" into extra rows, remove columns, insert a filled column, or rename and pick
 * columns by letter. Most branches build a fresh aeTable and swap it into Tables. Column type
 * codes 1, 2 and 3 pick the string, number and date column accessors, and any other code yields a
 * header-only column.
 */
namespace PririTia
{
public partial class aeQuery
{
/// <summary>
/// Returns null when it finishes, AeStrings[0] when cancelled at any checkpoint, and AeStrings[249]
/// followed by the column name when a named column is missing and the error flag applies. The
/// execute argument turns on the remove and insert branches and the missing-name error; the other
/// branches run either way.
/// </summary>
private async System.Threading.Tasks.Task<string> RunArrangeAsync(string command,
                                                        bool execute,
                                                        System.Threading.CancellationTokenSource cts)
{
	// Checked before anything is read or created, so a cancelled call leaves Tables untouched.
	if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
	// An absent current table is created empty, so the indexing on the next line cannot fail.
	// Every branch below then works on an empty table instead of returning an error.
	if (!Tables.ContainsKey(aeCore.AeCurrentTable)) Tables.Add(aeCore.AeCurrentTable, new aeTable(this));
	aeTable current = Tables[aeCore.AeCurrentTable];
	// Name-selection branch: the result holds only the requested names, in the order given in the
	// list.
	if (ParameterData.ContainsKey(aeCore.AeStrings[247]))
	{
		aeTable result = new aeTable(this);
		// ColumnNames and ColumnTypes are read by the keys 0 to Count-1 throughout this method, so
		// the columns are assumed to be numbered contiguously from zero.
		System.Collections.Generic.SortedDictionary<int, string> headers = current.ColumnNames;
		System.Collections.Generic.SortedDictionary<int, int> types = current.ColumnTypes;
		int columnCount = current.ColumnNames.Count;
		// The missing-name error is only honoured when execute is true; otherwise an unknown name
		// always becomes an empty header column.
		System.Collections.Generic.List<string> names = GetStringList(aeCore.AeStrings[248]); bool errorIfMissing = false;
		if (execute) errorIfMissing = IsFlagSet(aeCore.AeStrings[260]);
		
		foreach (string name in names)
		{
			if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
			bool found = false;
			
			// The scan does not stop at the first match. If the source has headers A, B, A and the
			// list asks for A, both A columns are copied, one after the other.
			for (int index = 0; index < columnCount; index++)
			{
				if (headers[index] == name)
				{
					found = true;
					
					// Each type code picks its own accessor, and the copied column keeps the
					// requested name.
					if (types[index] == 3) result.addColumn(current.GetDateColumn(index), name);
					else if (types[index] == 2) result.addColumn(current.GetNumberColumn(index), name);
					else if (types[index] == 1) result.addColumn(current.GetStringColumn(index), name);
					else result.addHeaderColumn(name);
					
				}
				
			}
			// With the error flag off, a name with no match still takes its place in the output
			// order as a header-only column.
			if (!found)
			{
				if (errorIfMissing) return aeCore.AeStrings[249] + name;
				else result.addHeaderColumn(name);
			}
		}
		
		// Columns that are not named are dropped, because the new table replaces the old one
		// entirely.
		Tables[aeCore.AeCurrentTable] = result;
	}
	else if (ParameterData.ContainsKey(aeCore.AeStrings[252]))
	{
		// Letter-selection branch: the selected positions are refilled in sorted header order,
		// while unselected columns stay at their original positions.
		int columnCount = current.ColumnNames.Count;
		System.Collections.Generic.SortedDictionary<int, string> headers = current.ColumnNames;
		System.Collections.Generic.SortedDictionary<int, int> types = current.ColumnTypes;
		System.Collections.Generic.List<int> selected = new System.Collections.Generic.List<int>();
		
		// Each entry is a column letter, except the aeCore.ZZZ marker, which is handled after the
		// loop.
		System.Collections.Generic.List<string> letters = GetStringList(aeCore.AeStrings[253]);
		foreach (string letter in letters)
		{
			if (letter != aeCore.ZZZ)
			{
				int index = aeCore.AeColumnToIndex(letter);
				
				// Letters that resolve past the last column are dropped silently.
				if (index < columnCount) selected.Add(index);
			}
		}
		// The ZZZ marker widens the selection from the lowest selected column through the last
		// one. For example, letters C and ZZZ on a six-column table give indexes 2, 3, 4 and 5. If
		// ZZZ appears alone, nothing is selected.
		if (letters.Contains(aeCore.ZZZ) && selected.Count > 0)
		{
			selected.Sort();
			int first = selected[0];
			if (first < columnCount)
			{
				selected.Clear();
				for (int i = first; i < columnCount; i++)
				{
					selected.Add(i);
				}
			}
		}
		
		// Text sort: columns are grouped by identical header, and each group keeps its columns in
		// their original left-to-right order.
		if (ParameterData.ContainsKey(aeCore.AeStrings[254]))
		{
			bool descending = IsFlagSet(aeCore.AeStrings[255]);
			// groups maps each distinct header to its column indexes; sortKeys holds each distinct
			// header once, so it can be sorted and then walked.
			System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>> groups = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>>();
			
			System.Collections.Generic.List<string> sortKeys = new System.Collections.Generic.List<string>();
			
			System.Collections.Generic.List<int> group = new System.Collections.Generic.List<int>();
			
			foreach (int index in selected)
			{
				System.Collections.Generic.List<int> x;
				
				if (groups.TryGetValue(headers[index], out x))
				{
					x.Add(index);
					groups[headers[index]] = x;
				}
				else
				{
					sortKeys.Add(headers[index]);
					groups.Add(headers[index], new System.Collections.Generic.List<int>() { index });
				}
			}
			
			// The list is sorted with the default string comparer, and descending order is
			// produced by reversing the ascending result.
			sortKeys.Sort();
			if (descending) sortKeys.Reverse();
			aeTable result = new aeTable(this);
			// Two enumerators work together. enu walks the sorted keys, and groupEnumerator walks
			// the column indexes of the current key. Each selected position takes the next index
			// from this combined sequence.
			System.Collections.IEnumerator enu = sortKeys.GetEnumerator();
			// Starts as an empty enumerator, so MoveNext simply returns false when there are no
			// keys at all.
			System.Collections.IEnumerator groupEnumerator = new System.Collections.Generic.List<int>().GetEnumerator();
			if (enu.MoveNext())
			{
				string key = (string)(enu.Current);
				group = groups[key];
				groupEnumerator = group.GetEnumerator();
			}
			// Worked example: columns 0 to 2 are all selected, with headers Zed, Amy and Bob. The
			// sorted keys are Amy, Bob, Zed, so output positions 0, 1 and 2 take source columns 1,
			// 2 and 0.
			for (int col  = 0; col < columnCount; col ++)
			{
				if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
				if (!selected.Contains(col))
				{
					if (types[col] == 1) result.addColumn(current.GetStringColumn(col), headers[col]);
					else if (types[col] == 2) result.addColumn(current.GetNumberColumn(col), headers[col]);
					else if (types[col] == 3) result.addColumn(current.GetDateColumn(col), headers[col]);
					else result.addHeaderColumn(headers[col]);
				}
				else
				{
					// If both enumerators are already exhausted, the position falls back to its
					// own column.
					int source = col;
					if (groupEnumerator.MoveNext())
					{
						source = (int)(groupEnumerator.Current);
					}
					else
					{
						// When one header group runs out, the walk moves to the next key and takes
						// that key's first column.
						if (enu.MoveNext())
						{
							string key = (string)(enu.Current);
							group = groups[key];
							groupEnumerator = group.GetEnumerator();
							if (groupEnumerator.MoveNext()) {
								source = (int)(groupEnumerator.Current);
							}
						}
					}
					
					if (types[source] == 1) result.addColumn(current.GetStringColumn(source), headers[source]);
					else if (types[source] == 2) result.addColumn(current.GetNumberColumn(source), headers[source]);
					else if (types[source] == 3) result.addColumn(current.GetDateColumn(source), headers[source]);
					else result.addHeaderColumn(headers[source]);
				}
				
			}
			
			// The new table replaces the current one; it has the same column count, with the
			// selected columns permuted.
			Tables[aeCore.AeCurrentTable] = result;
		}
		else if (ParameterData.ContainsKey(aeCore.AeStrings[256]))
		{
			// Numeric sort: each header is parsed as a double, and columns whose headers give the
			// same number share one group.
			bool descending = IsFlagSet(aeCore.AeStrings[255]);
			System.Collections.Generic.Dictionary<double, System.Collections.Generic.List<int>> groups = new System.Collections.Generic.Dictionary<double, System.Collections.Generic.List<int>>();
			
			System.Collections.Generic.List<double> sortKeys = new System.Collections.Generic.List<double>();
			
			System.Collections.Generic.List<int> group = new System.Collections.Generic.List<int>();
			
			foreach (int index in selected)
			{
				string header = headers[index];
				double val = double.MinValue;
				// double.TryParse leaves 0 on failure, so the value is reset. This makes every
				// unparsable header share the double.MinValue group, which sorts first when
				// ascending.
				if (!double.TryParse(header, out val)) val = double.MinValue;
				
				System.Collections.Generic.List<int> x;
				
				if (groups.TryGetValue(val, out x))
				{
					x.Add(index);
					groups[val] = x;
				}
				else
				{
					sortKeys.Add(val);
					groups.Add(val, new System.Collections.Generic.List<int>() { index });
				}
			}
			
			// Keys are sorted numerically, so "10" comes after "9"; a text sort would put it
			// before.
			sortKeys.Sort();
			if (descending) sortKeys.Reverse();
			aeTable result = new aeTable(this);
			System.Collections.IEnumerator enu = sortKeys.GetEnumerator();
			System.Collections.IEnumerator groupEnumerator = new System.Collections.Generic.List<int>().GetEnumerator();
			if (enu.MoveNext())
			{
				double key = (double)(enu.Current);
				group = groups[key];
				groupEnumerator = group.GetEnumerator();
			}
			for (int col  = 0; col < columnCount; col ++)
			{
				if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
				if (!selected.Contains(col))
				{
					if (types[col] == 1) result.addColumn(current.GetStringColumn(col), headers[col]);
					else if (types[col] == 2) result.addColumn(current.GetNumberColumn(col), headers[col]);
					else if (types[col] == 3) result.addColumn(current.GetDateColumn(col), headers[col]);
					else result.addHeaderColumn(headers[col]);
				}
				else
				{
					int source = col;
					if (groupEnumerator.MoveNext())
					{
						source = (int)(groupEnumerator.Current);
					}
					else
					{
						if (enu.MoveNext())
						{
							double key = (double)(enu.Current);
							group = groups[key];
							groupEnumerator = group.GetEnumerator();
							if (groupEnumerator.MoveNext()) {
								source = (int)(groupEnumerator.Current);
							}
						}
					}
					
					if (types[source] == 1) result.addColumn(current.GetStringColumn(source), headers[source]);
					else if (types[source] == 2) result.addColumn(current.GetNumberColumn(source), headers[source]);
					else if (types[source] == 3) result.addColumn(current.GetDateColumn(source), headers[source]);
					else result.addHeaderColumn(headers[source]);
				}
				
			}
			
			// The rebuilt table replaces the current one, exactly as in the text-sort branch.
			Tables[aeCore.AeCurrentTable] = result;
		}
		else if (ParameterData.ContainsKey(aeCore.AeStrings[257]))
		{
			// Date sort: the same placement walk as above, with the headers parsed as DateTime
			// values.
			bool descending = IsFlagSet(aeCore.AeStrings[255]);
			System.Collections.Generic.Dictionary<System.DateTime, System.Collections.Generic.List<int>> groups = new System.Collections.Generic.Dictionary<System.DateTime, System.Collections.Generic.List<int>>();
			
			System.Collections.Generic.List<System.DateTime> sortKeys = new System.Collections.Generic.List<System.DateTime>();
			
			System.Collections.Generic.List<int> group = new System.Collections.Generic.List<int>();
			
			foreach (int index in selected)
			{
				string header = headers[index];
				System.DateTime val = System.DateTime.MinValue;
				// On failure, DateTime.TryParse sets val to DateTime.MinValue. Unparsable headers
				// therefore fall into one group that sorts earliest.
				System.DateTime.TryParse(header, out val);
				
				System.Collections.Generic.List<int> x;
				
				if (groups.TryGetValue(val, out x))
				{
					x.Add(index);
					groups[val] = x;
				}
				else
				{
					sortKeys.Add(val);
					groups.Add(val, new System.Collections.Generic.List<int>() { index });
				}
			}
			
			// Dates are compared chronologically; descending again reverses the ascending list.
			sortKeys.Sort();
			if (descending) sortKeys.Reverse();
			aeTable result = new aeTable(this);
			System.Collections.IEnumerator enu = sortKeys.GetEnumerator();
			System.Collections.IEnumerator groupEnumerator = new System.Collections.Generic.List<int>().GetEnumerator();
			if (enu.MoveNext())
			{
				System.DateTime key = (System.DateTime)(enu.Current);
				group = groups[key];
				groupEnumerator = group.GetEnumerator();
			}
			for (int col  = 0; col < columnCount; col ++)
			{
				if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
				if (!selected.Contains(col))
				{
					if (types[col] == 1) result.addColumn(current.GetStringColumn(col), headers[col]);
					else if (types[col] == 2) result.addColumn(current.GetNumberColumn(col), headers[col]);
					else if (types[col] == 3) result.addColumn(current.GetDateColumn(col), headers[col]);
					else result.addHeaderColumn(headers[col]);
				}
				else
				{
					int source = col;
					if (groupEnumerator.MoveNext())
					{
						source = (int)(groupEnumerator.Current);
					}
					else
					{
						if (enu.MoveNext())
						{
							System.DateTime key = (System.DateTime)(enu.Current);
							group = groups[key];
							groupEnumerator = group.GetEnumerator();
							if (groupEnumerator.MoveNext()) {
								source = (int)(groupEnumerator.Current);
							}
						}
					}
					
					if (types[source] == 1) result.addColumn(current.GetStringColumn(source), headers[source]);
					else if (types[source] == 2) result.addColumn(current.GetNumberColumn(source), headers[source]);
					else if (types[source] == 3) result.addColumn(current.GetDateColumn(source), headers[source]);
					else result.addHeaderColumn(headers[source]);
				}
				
			}
			
			// The reordered table replaces the current one.
			Tables[aeCore.AeCurrentTable] = result;
		}
	}
	else if (ParameterData.ContainsKey(aeCore.AeStrings[258]))
	{
		// Reshape branch: a header is split on '/' into levels. A segment ending in "-n" is read
		// as counter n of the base name before the dash. Columns that differ only by counters
		// merge into one output column, and each source row is spread over one output row per
		// distinct counter combination.
		System.Collections.Generic.SortedDictionary<int, string> headers = current.ColumnNames;
		System.Collections.Generic.SortedDictionary<int, int> types = current.ColumnTypes;
		int columnCount = current.ColumnNames.Count;
		int integration = 0;
		// integration is the largest number of '/' segments in any header; a null header counts as
		// one empty segment.
		for (int c = 0; c < columnCount; c ++)
		{
			string name = headers[c] ?? string.Empty;
			int parts = 1;
			if (name.Contains('/')) parts = name.Split('/').Length;
			if (parts > integration) integration = parts;
		}
		
		// counters[c, level] holds the counter parsed from segment level of column c, or 0 when
		// that segment has none. maxCounter keeps the largest counter at each level.
		int[,] counters = new int[columnCount, integration];
		int[] maxCounter = new int[integration];
		// baseNames[level] collects the segment texts seen without a counter. A suffix only counts
		// when its prefix is already listed there.
		System.Collections.Generic.List<string>[] baseNames = new System.Collections.Generic.List<string>[integration];
		for (int c = 0; c < integration; c ++)
		{
			baseNames[c] = new System.Collections.Generic.List<string>();
		}
		for (int c = 0; c < columnCount; c ++)
		{
			string name = headers[c] ?? string.Empty;
			string[] segments;
			if (name.Contains('/')) segments = name.Split('/'); else segments = new[] {name};
			
			// Order matters here. With headers "Val", "Val-2", column 1 gets counter 2. With
			// "Val-2" before "Val", the earlier column's whole text "Val-2" becomes a base name
			// and its counter stays 0.
			for (int s1 = 0; s1 < segments.Length; s1 ++)
			{
				if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
				string part = segments[s1];
				if (part.Contains("-"))
				{
					// Only the text after the last dash is tested, so "a-b-3" has prefix "a-b" and
					// suffix 3.
					string suffix = part.Substring(part.LastIndexOf('-') + 1);
					int ctr = 0;
					bool isNumber = int.TryParse(suffix, out ctr);
					if (isNumber)
					{
						string prefix = part.Substring(0, part.LastIndexOf('-'));
						if (baseNames[s1].Contains(prefix))
						{
							counters[c, s1] = ctr;
							if (ctr > maxCounter[s1]) maxCounter[s1] = ctr;
						}
						else
						{
							counters[c, s1] = 0;
							if (!baseNames[s1].Contains(part)) baseNames[s1].Add(part);
						}
					}
					else
					{
						counters[c, s1] = 0;
						if (!baseNames[s1].Contains(part)) baseNames[s1].Add(part);
					}
				}
				else
				{
					counters[c, s1] = 0;
					if (!baseNames[s1].Contains(part)) baseNames[s1].Add(part);
				}
			}
		}
		
		// The largest counter over all levels sets the digit width of each level in the slot key.
		// For example, a highest counter of 12 gives width 2, and counter 3 is then padded on the
		// left to two characters.
		int highest = 1;
		foreach (int max in maxCounter)
		{
			if (highest < max) highest = max;
		}
		int width = 6;
		if (highest > 9999) width = 5;
		else if (highest > 999) width = 4;
		else if (highest > 99) width = 3;
		else if (highest > 9) width = 2;
		else width = 1;
		
		// groupNames lists the distinct headers with their counters stripped, in order of first
		// appearance. groupTypes holds the merged type of each group, and groupOf maps each source
		// column to its group.
		System.Collections.Generic.List<string> groupNames = new System.Collections.Generic.List<string>();
		System.Collections.Generic.List<int> groupTypes = new System.Collections.Generic.List<int>();
		int[] groupOf = new int[columnCount];
		
		// counterKeys maps each distinct counter combination, written as fixed-width text per
		// level, to the columns that share it. Its sorted key order later becomes the slot order.
		System.Collections.Generic.SortedList<string, System.Collections.Generic.List<int>> counterKeys = new System.Collections.Generic.SortedList<string, System.Collections.Generic.List<int>>();
		for (int c = 0; c < columnCount; c ++)
		{
			string name = headers[c] ?? string.Empty;
			string[] segments;
			if (name.Contains('/')) segments = name.Split('/'); else segments = new[] {name};
			
			System.Text.StringBuilder nameBuilder = new System.Text.StringBuilder();
			
			System.Text.StringBuilder keyBuilder = new System.Text.StringBuilder();
			
			// Levels past the end of this header are written as full-width padding, so every key
			// has the same length.
			for (int level = 0; level < integration; level ++)
			{
				if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
				if (segments.Length > level)
				{
					// A segment with no counter is appended whole; otherwise its "-n" suffix is
					// cut off so that counted columns take the base name.
					if (counters[c, level] == 0)
					{
						if (nameBuilder.Length > 0) nameBuilder.Append('/');
						nameBuilder.Append(segments[level]);
					}
					else
					{
						string segment = segments[level];
						segment = segment.Substring(0, segment.LastIndexOf('-'));
						if (nameBuilder.Length > 0) nameBuilder.Append('/');
						nameBuilder.Append(segment);
					}
					char[] digits = counters[c, level].ToString().ToCharArray();
					
					int padding = width - digits.Length;
					
					if (padding > 0)
					{
						for (int pad = 0; pad < padding; pad ++)
						{
							keyBuilder.Append(aeCore.AeStrings[259]);
						}
					}
					keyBuilder.Append(digits);
				}
				else
				{
					// Padding for a missing level uses the same pad text as short counters.
					for (int j = 0; j < width; j ++)
					{
						keyBuilder.Append(aeCore.AeStrings[259]);
					}
				}
			}
			
			// Type merge: an untyped group takes the type of the first typed column. Two different
			// non-zero types turn the group into strings (1), so a number column and a date column
			// in one group give a string group.
			if (groupNames.Contains(nameBuilder.ToString()))
			{
				// The loop has no break, but groupNames has no duplicates, so exactly one entry
				// matches.
				for (int count = groupNames.Count, j = 0; j < count; j ++)
				{
					if (groupNames[j] == nameBuilder.ToString())
					{
						groupOf[c] = j;
						if (types[c] != groupTypes[j])
						{
							if (groupTypes[j] == 0) groupTypes[j] = types[c];
							else if (types[c] > 0) groupTypes[j] = 1;
						}
						
					}
				}
			}
			else
			{
				groupNames.Add(nameBuilder.ToString());
				groupOf[c] = groupNames.Count - 1;
				groupTypes.Add(types[c]);
			}
			// Columns with the same counter combination are gathered under one key and will share
			// a row slot.
			if (counterKeys.ContainsKey(keyBuilder.ToString())) counterKeys[keyBuilder.ToString()].Add(c);
			else counterKeys.Add(keyBuilder.ToString(), new System.Collections.Generic.List<int>() { c });
		}
		
		// slotOf gives each column the position of its key in sorted order. sharedGroups starts as
		// the groups seen in slot 0 and loses any group that also appears in a later slot.
		System.Collections.Generic.Dictionary<int, int> slotOf = new System.Collections.Generic.Dictionary<int, int>();
		int slot = 0;
		
		System.Collections.Generic.List<int> sharedGroups = new System.Collections.Generic.List<int>();
		// Worked example: headers Id, Val, Val-1, Val-2 give width 1 and keys "0", "0", "1", "2".
		// The slots are 0 for Id and Val, 1 for Val-1 and 2 for Val-2. Only Id remains shared, so
		// each source row becomes three rows: Val fills one slot each, and Id is repeated.
		foreach (string key in counterKeys.Keys)
		{
			foreach (int c in counterKeys[key])
			{
				slotOf[c] = slot;
				if (slot == 0) sharedGroups.Add(groupOf[c]);
				else if (sharedGroups.Contains(groupOf[c])) sharedGroups.Remove(groupOf[c]);
			}
			slot ++;
		}
		
		// There is one output column per group, each with rowCount × slotCount rows. Source row r
		// in slot s lands at index r × slotCount + s.
		aeTable result = new aeTable(this);
		int rowCount = current.RowCount;
		int slotCount = counterKeys.Count;
		int newRowCount = rowCount * slotCount;
		for (int groupCount = groupNames.Count, i = 0; i < groupCount; i ++)
		{
			if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
			int type = groupTypes[i];
			if (type == 1)
			{
				string[] values = new string[newRowCount];
				result.addColumn(values, groupNames[i]);
			}
			else if (type == 2)
			{
				System.Nullable<double>[] values = new System.Nullable<double>[newRowCount];
				result.addColumn(values, groupNames[i]);
			}
			else if (type == 3)
			{
				System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[newRowCount];
				result.addColumn(values, groupNames[i]);
			}
			else
			{
				result.addHeaderColumn(groupNames[i]);
			}
		}
		// Source columns whose type differs from their group's merged type are converted in place
		// on the current table. This has to happen before the copy loop, which reads the typed
		// arrays of the group type.
		for (int c = 0; c < columnCount; c ++)
		{
			if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
			int groupIndex = groupOf[c];
			int targetType = groupTypes[groupIndex];
			if (targetType != types[c])
			{
				if (targetType == 1) current.ReplaceColumn(c, current.GetColumnAsStrings(c));
				else if (targetType == 2) current.ReplaceColumn(c, current.GetColumnAsNumbers(c));
				else if (targetType == 3) current.ReplaceColumn(c, current.GetColumnAsDates(c));
			}
		}
		// Non-empty values are scattered into their slot. usedSlots records which slots in this
		// row received at least one value.
		for (int r = 0; r < rowCount; r ++)
		{
			if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
			System.Collections.Generic.List<int> usedSlots = new System.Collections.Generic.List<int>();
			for (int c = 0; c < columnCount; c ++)
			{
				int groupIndex = groupOf[c];
				int type = groupTypes[groupIndex];
				if (type == 1)
				{
					string[] values = current.StringColumns[c];
					if (values[r] != null)
					{
						string[] target = result.StringColumns[groupIndex];
						int slotIndex = slotOf[c];
						if (!usedSlots.Contains(slotIndex)) usedSlots.Add(slotIndex);
						target[r * slotCount + slotIndex] = values[r];
					}
				}
				else if (type == 2)
				{
					System.Nullable<double>[] values = current.NumberColumns[c];
					if (values[r].HasValue)
					{
						System.Nullable<double>[] target = result.NumberColumns[groupIndex];
						int slotIndex = slotOf[c];
						if (!usedSlots.Contains(slotIndex)) usedSlots.Add(slotIndex);
						target[r * slotCount + slotIndex] = values[r];
					}
				}
				else if (type == 3)
				{
					System.Nullable<System.DateTime>[] values = current.DateColumns[c];
					if (values[r].HasValue)
					{
						System.Nullable<System.DateTime>[] target = result.DateColumns[groupIndex];
						int slotIndex = slotOf[c];
						if (!usedSlots.Contains(slotIndex)) usedSlots.Add(slotIndex);
						target[r * slotCount + slotIndex] = values[r];
					}
				}
			}
			
			// Shared-group values are repeated into every slot the row used, but only when more
			// than one slot was filled; with a single slot nothing extra is copied.
			if (usedSlots.Count > 1)
			{
				foreach (int groupIndex in sharedGroups)
				{
					// The shared value is taken from the lowest-index column in the group; later
					// columns in the same group are ignored here.
					int sourceColumn = 0;
					for (int x = 0; x < groupOf.Length; x ++)
					{
						if (groupOf[x] == groupIndex)
						{
							sourceColumn = x;
							break;
						}
					}
					
					int type = groupTypes[groupIndex];
					if (type == 1)
					{
						string[] values = current.StringColumns[sourceColumn];
						string[] target = result.StringColumns[groupIndex];
						foreach (int slotIndex in usedSlots)
						{
							target[r * slotCount + slotIndex] = values[r];
						}
					}
					else if (type == 2)
					{
						System.Nullable<double>[] values = current.NumberColumns[sourceColumn];
						System.Nullable<double>[] target = result.NumberColumns[groupIndex];
						foreach (int slotIndex in usedSlots)
						{
							target[r * slotCount + slotIndex] = values[r];
						}
					}
					else if (type == 3)
					{
						System.Nullable<System.DateTime>[] values = current.DateColumns[sourceColumn];
						System.Nullable<System.DateTime>[] target = result.DateColumns[groupIndex];
						foreach (int slotIndex in usedSlots)
						{
							target[r * slotCount + slotIndex] = values[r];
						}
					}
				}
			}
		}

		// A final cancellation check comes before the result is stored.
		if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
		// The stored table is the one returned by CopyWithoutBlanks(true, false), not result
		// itself. Slots that no column filled are still null in result at this point.
		Tables[aeCore.AeCurrentTable] = result.CopyWithoutBlanks(true, false);
	}
	else if (ParameterData.ContainsKey(aeCore.AeStrings[261]))
	{
		// Remove branch: nothing changes unless execute is true.
		if (execute)
		{
			aeTable result = new aeTable(this);
			System.Collections.Generic.SortedDictionary<int, string> headers = current.ColumnNames;
			System.Collections.Generic.SortedDictionary<int, int> types = current.ColumnTypes;
			System.Collections.Generic.List<string> removeNames = GetStringList(aeCore.AeStrings[262]);
			System.Collections.Generic.List<string> removeLetters = GetStringList(aeCore.AeStrings[263]);
			// A name list takes priority over a letter list. If both lists are empty, the empty
			// result still replaces the current table.
			if (removeNames.Count > 0)
			{
				for (int count = headers.Count, index = 0; index < count; index ++)
				{
					if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
					// Matching is exact string equality, and every column with a listed header is
					// removed, duplicates included.
					if (!removeNames.Contains(headers[index]))
					{
						if (types[index] == 3) result.addColumn(current.GetDateColumn(index), headers[index]);
						else if (types[index] == 2) result.addColumn(current.GetNumberColumn(index), headers[index]);
						else if (types[index] == 1) result.addColumn(current.GetStringColumn(index), headers[index]);
						else result.addHeaderColumn(headers[index]);
					}
				}
			}
			else if (removeLetters.Count > 0)
			{
				for (int count = headers.Count, index = 0; index < count; index ++)
				{
					if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
					// Letters come from the original column index, so each entry refers to a
					// source position.
					string columnLetters = aeCore.IndexToLetters(index);
					if (!removeLetters.Contains(columnLetters))
					{
						if (types[index] == 3) result.addColumn(current.GetDateColumn(index), headers[index]);
						else if (types[index] == 2) result.addColumn(current.GetNumberColumn(index), headers[index]);
						else if (types[index] == 1) result.addColumn(current.GetStringColumn(index), headers[index]);
						else result.addHeaderColumn(headers[index]);
					}
				}
			}
			
			// The kept columns, in their original order, replace the current table.
			Tables[aeCore.AeCurrentTable] = result;
		}
	}
	else if (ParameterData.ContainsKey(aeCore.AeStrings[264]))
	{
		// Insert branch: like removal, it only acts when execute is true.
		if (execute)
		{
			aeTable result = new aeTable(this);
			System.Collections.Generic.SortedDictionary<int, string> headers = current.ColumnNames;
			System.Collections.Generic.SortedDictionary<int, int> types = current.ColumnTypes;
			System.Collections.Generic.List<string> targetNames = GetStringList(aeCore.AeStrings[265]);
			System.Collections.Generic.List<string> targetLetters = GetStringList(aeCore.AeStrings[266]);
			// A name or fill value containing '!' is resolved through ResolveReferenceAsync before
			// use, so that lookup finishes before any column is built.
			string newName = GetString(aeCore.AeStrings[267]);
			if (newName.Contains("!")) newName = await ResolveReferenceAsync(newName, cts);
			string fillValue = GetString(aeCore.AeStrings[268]);
			if (fillValue.Contains("!")) fillValue = await ResolveReferenceAsync(fillValue, cts);
			string fillType = GetString(aeCore.AeStrings[269]);
			// With no fill type given, the AeStrings[270] type applies, which fills the column
			// with the text value.
			if (string.IsNullOrEmpty(fillType)) fillType = aeCore.AeStrings[270];
			bool insertAfter = IsFlagSet(aeCore.AeStrings[271]);
			// As with removal, names take priority over letters, and if both are empty the current
			// table is replaced by an empty one.
			if (targetNames.Count > 0)
			{
				for (int count = headers.Count, index = 0; index < count; index ++)
				{
					if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
					// Each matching column gets its own new column, so several targets insert
					// several columns that all carry newName.
					if (!insertAfter)
					{
						if (targetNames.Contains(headers[index]))
						{
							// The AeStrings[272] fill type ignores fillValue and numbers the rows
							// from 1; three rows give 1, 2, 3.
							if (fillType == aeCore.AeStrings[272])
							{
								System.Nullable<double>[] values = new System.Nullable<double>[current.RowCount];
								for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<double>(r + 1);
								result.addColumn(values, newName);
							}
							else if (!string.IsNullOrEmpty(fillValue))
							{
								// Only a non-empty fill value reaches the typed fills; an empty
								// one gives a header-only column.
								if (fillType == aeCore.AeStrings[270])
								{
									string[] values = new string[current.RowCount];
									for (int r = 0; r < current.RowCount; r ++) values[r] = fillValue;
									result.addColumn(values, newName);
								}
								else if (fillType == aeCore.AeStrings[273])
								{
									System.Nullable<double>[] values = new System.Nullable<double>[current.RowCount];
									for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<double>(System.Convert.ToDouble(fillValue, System.Globalization.CultureInfo.CurrentCulture));
									result.addColumn(values, newName);
								}
								else if (fillType == aeCore.AeStrings[274])
								{
									// The three keyword comparisons ignore case. They give today's
									// date at midnight, the current date and time, or the previous
									// day at midnight; any other value is parsed with
									// Convert.ToDateTime.
									if (fillValue.Equals(aeCore.AeStrings[275], System.StringComparison.OrdinalIgnoreCase))
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.DateTime.Today);
										result.addColumn(values, newName);
									}
									else if (fillValue.Equals(aeCore.AeStrings[276], System.StringComparison.OrdinalIgnoreCase))
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.DateTime.Now);
										result.addColumn(values, newName);
									}
									else if (fillValue.Equals(aeCore.AeStrings[277], System.StringComparison.OrdinalIgnoreCase))
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.DateTime.Today.AddDays(-1));
										result.addColumn(values, newName);
									}
									else
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.Convert.ToDateTime(fillValue, System.Globalization.CultureInfo.CurrentCulture));
										result.addColumn(values, newName);
									}
								}
							}
							else result.addHeaderColumn(newName);
						}
					}
					// Every original column is copied whether or not it is a target, so this
					// branch only ever adds columns.
					if (types[index] == 3) result.addColumn(current.GetDateColumn(index), headers[index]);
					else if (types[index] == 2) result.addColumn(current.GetNumberColumn(index), headers[index]);
					else if (types[index] == 1) result.addColumn(current.GetStringColumn(index), headers[index]);
					else result.addHeaderColumn(headers[index]);
					// With the after flag set, the new column follows its target instead of
					// preceding it.
					if (insertAfter)
					{
						if (targetNames.Contains(headers[index]))
						{
							if (fillType == aeCore.AeStrings[272])
							{
								System.Nullable<double>[] values = new System.Nullable<double>[current.RowCount];
								for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<double>(r + 1);
								result.addColumn(values, newName);
							}
							else if (!string.IsNullOrEmpty(fillValue))
							{
								// When the fill type matches none of the string, number or date
								// cases, no column is inserted for this target.
								if (fillType == aeCore.AeStrings[270])
								{
									string[] values = new string[current.RowCount];
									for (int r = 0; r < current.RowCount; r ++) values[r] = fillValue;
									result.addColumn(values, newName);
								}
								else if (fillType == aeCore.AeStrings[273])
								{
									System.Nullable<double>[] values = new System.Nullable<double>[current.RowCount];
									for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<double>(System.Convert.ToDouble(fillValue, System.Globalization.CultureInfo.CurrentCulture));
									result.addColumn(values, newName);
								}
								else if (fillType == aeCore.AeStrings[274])
								{
									if (fillValue.Equals(aeCore.AeStrings[275], System.StringComparison.OrdinalIgnoreCase))
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.DateTime.Today);
										result.addColumn(values, newName);
									}
									else if (fillValue.Equals(aeCore.AeStrings[276], System.StringComparison.OrdinalIgnoreCase))
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.DateTime.Now);
										result.addColumn(values, newName);
									}
									else if (fillValue.Equals(aeCore.AeStrings[277], System.StringComparison.OrdinalIgnoreCase))
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.DateTime.Today.AddDays(-1));
										result.addColumn(values, newName);
									}
									else
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.Convert.ToDateTime(fillValue, System.Globalization.CultureInfo.CurrentCulture));
										result.addColumn(values, newName);
									}
								}
							}
							else result.addHeaderColumn(newName);
						}
					}
				}
			}
			else if (targetLetters.Count > 0)
			{
				for (int count = headers.Count, index = 0; index < count; index ++)
				{
					if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
					// The letters are computed from the source index, so inserted columns do not
					// shift which columns count as targets.
					string columnLetters = aeCore.IndexToLetters(index);
					if (!insertAfter)
					{
						if (targetLetters.Contains(columnLetters))
						{
							if (fillType == aeCore.AeStrings[272])
							{
								System.Nullable<double>[] values = new System.Nullable<double>[current.RowCount];
								for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<double>(r + 1);
								result.addColumn(values, newName);
							}
							else if (!string.IsNullOrEmpty(fillValue))
							{
								if (fillType == aeCore.AeStrings[270])
								{
									string[] values = new string[current.RowCount];
									for (int r = 0; r < current.RowCount; r ++) values[r] = fillValue;
									result.addColumn(values, newName);
								}
								else if (fillType == aeCore.AeStrings[273])
								{
									System.Nullable<double>[] values = new System.Nullable<double>[current.RowCount];
									for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<double>(System.Convert.ToDouble(fillValue, System.Globalization.CultureInfo.CurrentCulture));
									result.addColumn(values, newName);
								}
								else if (fillType == aeCore.AeStrings[274])
								{
									if (fillValue.Equals(aeCore.AeStrings[275], System.StringComparison.OrdinalIgnoreCase))
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.DateTime.Today);
										result.addColumn(values, newName);
									}
									else if (fillValue.Equals(aeCore.AeStrings[276], System.StringComparison.OrdinalIgnoreCase))
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.DateTime.Now);
										result.addColumn(values, newName);
									}
									else if (fillValue.Equals(aeCore.AeStrings[277], System.StringComparison.OrdinalIgnoreCase))
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.DateTime.Today.AddDays(-1));
										result.addColumn(values, newName);
									}
									else
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.Convert.ToDateTime(fillValue, System.Globalization.CultureInfo.CurrentCulture));
										result.addColumn(values, newName);
									}
								}
							}
							else result.addHeaderColumn(newName);
						}
					}
					// The original column is copied between the before-insert and after-insert
					// steps.
					if (types[index] == 3) result.addColumn(current.GetDateColumn(index), headers[index]);
					else if (types[index] == 2) result.addColumn(current.GetNumberColumn(index), headers[index]);
					else if (types[index] == 1) result.addColumn(current.GetStringColumn(index), headers[index]);
					else result.addHeaderColumn(headers[index]);
					if (insertAfter)
					{
						if (targetLetters.Contains(columnLetters))
						{
							if (fillType == aeCore.AeStrings[272])
							{
								System.Nullable<double>[] values = new System.Nullable<double>[current.RowCount];
								for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<double>(r + 1);
								result.addColumn(values, newName);
							}
							else if (!string.IsNullOrEmpty(fillValue))
							{
								if (fillType == aeCore.AeStrings[270])
								{
									string[] values = new string[current.RowCount];
									for (int r = 0; r < current.RowCount; r ++) values[r] = fillValue;
									result.addColumn(values, newName);
								}
								else if (fillType == aeCore.AeStrings[273])
								{
									System.Nullable<double>[] values = new System.Nullable<double>[current.RowCount];
									for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<double>(System.Convert.ToDouble(fillValue, System.Globalization.CultureInfo.CurrentCulture));
									result.addColumn(values, newName);
								}
								else if (fillType == aeCore.AeStrings[274])
								{
									if (fillValue.Equals(aeCore.AeStrings[275], System.StringComparison.OrdinalIgnoreCase))
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.DateTime.Today);
										result.addColumn(values, newName);
									}
									else if (fillValue.Equals(aeCore.AeStrings[276], System.StringComparison.OrdinalIgnoreCase))
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.DateTime.Now);
										result.addColumn(values, newName);
									}
									else if (fillValue.Equals(aeCore.AeStrings[277], System.StringComparison.OrdinalIgnoreCase))
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.DateTime.Today.AddDays(-1));
										result.addColumn(values, newName);
									}
									else
									{
										System.Nullable<System.DateTime>[] values = new System.Nullable<System.DateTime>[current.RowCount];
										for (int r = 0; r < current.RowCount; r ++) values[r] = new System.Nullable<System.DateTime>(System.Convert.ToDateTime(fillValue, System.Globalization.CultureInfo.CurrentCulture));
										result.addColumn(values, newName);
									}
								}
							}
							else result.addHeaderColumn(newName);
						}
					}
				}
			}
			// The widened table replaces the current one.
			Tables[aeCore.AeCurrentTable] = result;
		}
	}
	else if (ParameterData.ContainsKey(aeCore.AeStrings[250]))
	{
		// Rename-and-select branch: renames are applied to the current table in place, before any
		// selection.
		if (ParameterData.ContainsKey(aeCore.AeStrings[278]))
		{
			System.Collections.Generic.List<string> renames = GetStringList(aeCore.AeStrings[278]);
			foreach (string cmd in renames)
			{
				// Each entry is split at its first space into a column letter and a new name; the
				// name may itself contain spaces. Entries with no space, or with the space at the
				// end, are skipped.
				int spc = (cmd ?? string.Empty).IndexOf(' ');
				
				if (spc > -1 && spc < cmd.Length - 1)
				{
					string letter = cmd.Substring(0, spc);
					string text = cmd.Substring(spc + 1);
					
					// If the letter points past the last column, empty header columns are appended
					// until it exists. With three columns, a rename at index 5 first adds columns
					// 3, 4 and 5.
					int target = aeCore.AeColumnToIndex(letter);
					
					while (target > current.ColumnNames.Count - 1) current.addHeaderColumn(string.Empty);
					
					// Unlike the other branches, this renames the existing table object rather
					// than a copy.
					current.SetColumnName(target, text);
				}
			}
		}
		
		if (ParameterData.ContainsKey(aeCore.AeStrings[251]))
		{
			aeTable result = new aeTable(this);
			System.Collections.Generic.SortedDictionary<int, string> headers = current.ColumnNames;
			System.Collections.Generic.SortedDictionary<int, int> types = current.ColumnTypes;
			
			// The letter list comes from GetCsv and is split on commas. The output follows that
			// order, and a repeated letter copies its column again.
			string cmd = GetCsv(aeCore.AeStrings[251]);
			
			string[] letterList = (cmd ?? string.Empty).Split(',');
			
			foreach (string letter in letterList)
			{
				if (cts.IsCancellationRequested) return aeCore.AeStrings[0];
				int index = aeCore.AeColumnToIndex(letter);
				
				// Letters past the last column are skipped without an error.
				if (index < current.ColumnNames.Count)
				{
					if (types[index] == 1) result.addColumn(current.GetStringColumn(index), headers[index]);
					else if (types[index] == 2) result.addColumn(current.GetNumberColumn(index), headers[index]);
					else if (types[index] == 3) result.addColumn(current.GetDateColumn(index), headers[index]);
					else result.addHeaderColumn(headers[index]);
				}
				
			}
			// When no selection key is present, the renamed table stays in Tables as the same
			// object.
			Tables[aeCore.AeCurrentTable] = result;
		}
	}
	// Null means success, including when no branch key matched and nothing changed.
	return null;
}
}
}
