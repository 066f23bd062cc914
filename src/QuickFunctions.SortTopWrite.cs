/*
 * Turns the user's filter, sort, top-rows and write-to-text-file choices into small line-based
 * scripts held in lists, reads those lists back into bound properties, and runs them through the
 * window's engine. Sort, top and write-to-text-file each have a Read method, a Build method and a
 * Run method. Read parses script lines by prefix and keeps the text after the first '='. Build
 * clears the list and refills it from the properties. Run passes the list to Engine.RunScriptAsync
 * and puts a feature-specific label in front of any error text. After filter or sort rules change,
 * the code rebuilds the script, reloads the page and, in most paths, prepares the view.
 */
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
using System.Collections.ObjectModel;
using System.Text;

namespace PririTia
{
	public partial class QuickFunctions : ComponentBase
	{
		/// <summary>
		/// Supplies the Engine that runs scripts, holds tables and prepares the view, and the
		/// CancellationSource that the clear methods wrap in an OperationScope.
		/// </summary>
		private PopupWindow window;
		/// <summary>
		/// Column names and types come from here in LoadPivotKeepColumnsAsync, so it must be set
		/// before that method runs.
		/// </summary>
		private aeTable currentTable;
		protected bool showPivotOptions = false;
		/// <summary>
		/// List box whose items are the filter rules; AddFilterRuleAsync appends to it and then
		/// reads it back through GetFilterRulesAsync.
		/// </summary>
		private SfListBox<string[], string> listFilter;
		private SfListBox<string[], string> listPivotKeepColumns, listArrange, listSort;

		/// <summary>
		/// Builds one rule string from column, criteria and value, joined by AeContinuation, and
		/// appends it to listFilter. It then rebuilds the filter script, reloads the page and
		/// prepares the view, in that order. The method returns at once, with no effect, if
		/// cancellation was already requested.
		/// </summary>
		private async Task AddFilterRuleAsync(CancellationTokenSource cts)
		{
			if (cts.IsCancellationRequested)
				return;

			// Criteria and value are read once, before any await, so the rule uses the values
			// current when the call started.
			string criteria = FilterCriteria;
			string value = FilterValue;

			try
			{
				StringBuilder sb = new StringBuilder(); // start creating function here
				// With a null FilterColumn no rule is added, but the script is still rebuilt and
				// the page reloaded.
				if (FilterColumn != null)
				{
					if (FilterByName)
					{
						sb.Append(FilterColumn);
						sb.Append(aeCore.AeContinuation).Append(criteria);
						sb.Append(aeCore.AeContinuation).Append(value);
					}
					else
					{
						// In column-letter mode the column text is cut at the first occurrence of
						// AeStrings[427], so only the part before it is stored, and a fourth part,
						// AeStrings[131], is appended.
						string column = FilterColumn;
						if (column != null && column.Contains(aeCore.AeStrings[427]))
							column = column.Substring(0, column.IndexOf(aeCore.AeStrings[427]));
						sb.Append(column);
						sb.Append(aeCore.AeContinuation).Append(criteria);
						sb.Append(aeCore.AeContinuation).Append(value);
						sb.Append(aeCore.AeContinuation).Append(aeCore.AeStrings[131]);
					}

					// Only the first rule goes in bare; every later rule gets AeStrings[348] in
					// front of it.
					List<string> existing = await GetFilterRulesAsync();
					if (existing.Count > 0)
					{
						await listFilter.AddItemsAsync(
							new string[] { aeCore.AeStrings[348] + sb.ToString() });
						IEnumerable<string> rules = await GetFilterRulesAsync();
						if (rules != null)
						{
							// FilterRuleList is refilled from the list box after the add, so it
							// mirrors the list box contents and order.
							FilterRuleList.Clear();
							foreach (string s in rules)
							{
								FilterRuleList.Add(s);
							}
						}
					}
					else
					{
						await listFilter.AddItemsAsync(
							new string[] { sb.ToString() });
						IEnumerable<string> rules = await GetFilterRulesAsync();
						if (rules != null)
						{
							FilterRuleList.Clear();
							foreach (string s in rules)
							{
								FilterRuleList.Add(s);
							}
						}
					}
				}

				// The script must be rebuilt before LoadPageAsync so the reload uses the new
				// rules.
				await BuildFilterScriptAsync();
				await LoadPageAsync(cts);
				await window.Engine.PrepareViewAsync(cts);
			}
			catch (Exception ex)
			{
				// The exception text is recorded only when StatusMessage already holds a value;
				// when it is null the exception is swallowed without a message.
				if (StatusMessage != null)
					StatusMessage = "!Exception " + ex?.Message;
			}
		}

		/// <summary>
		/// Empties the filter script, rebuilds it and reloads the page. The work runs under an
		/// OperationScope built on the window's cancellation source, and the scope's LinkedSource
		/// is passed to the reload.
		/// </summary>
		private async Task ClearFilterRulesAsync()
		{
			filter.Clear();
			using (OperationScope guard = new OperationScope(window.CancellationSource))
			{
				await BuildFilterScriptAsync();
				await LoadPageAsync(guard.LinkedSource);
			}
		}

		/// <summary>
		/// Fills FilterCriteriaList with the criteria that fit the column's type. Type 1 gets 14
		/// criteria, and types 2 and 3 get six each, sharing their first two. Any other type gets
		/// all 22. A column index missing from ColumnTypes leaves the list empty and the selection
		/// null.
		/// </summary>
		private void LoadFilterCriteria(int columnIndex, string current)
		{
			// The column types come from the table named by aeCore.AeCurrentTable, not from the
			// currentTable field.
			SortedDictionary<int, int> columnTypes = window.Engine.Tables[aeCore.AeCurrentTable].ColumnTypes;
			ObservableCollection<string> functions = new ObservableCollection<string>();
			string? selected = null;
			if (columnTypes.ContainsKey(columnIndex))
			{
				if (columnTypes[columnIndex] == 1)
				{
					foreach (string s in new string[]
						{
									aeCore.AeStrings[142],
									aeCore.AeStrings[163],
									aeCore.AeStrings[139],
									aeCore.AeStrings[151],
									aeCore.AeStrings[140],
									aeCore.AeStrings[141],
									aeCore.AeStrings[143],
									aeCore.AeStrings[144],
									aeCore.AeStrings[154],
									aeCore.AeStrings[164],
									aeCore.AeStrings[152],
									aeCore.AeStrings[153],
									aeCore.AeStrings[155],
									aeCore.AeStrings[161]
						})
					{
						functions.Add(s);
						if (current == s)
						{
							selected = s;
						}
					}
				}
				else if (columnTypes[columnIndex] == 2)
				{
					foreach (string s in new string[]
						{
									aeCore.AeStrings[139],
									aeCore.AeStrings[151],
									aeCore.AeStrings[167],
									aeCore.AeStrings[168],
									aeCore.AeStrings[169],
									aeCore.AeStrings[170]
						})
					{
						functions.Add(s);
						if (current == s)
						{
							selected = s;
						}
					}
				}
				else if (columnTypes[columnIndex] == 3)
				{
					foreach (string s in new string[]
						{
									aeCore.AeStrings[139],
									aeCore.AeStrings[151],
									aeCore.AeStrings[171],
									aeCore.AeStrings[172],
									aeCore.AeStrings[173],
									aeCore.AeStrings[174]
						})
					{
						functions.Add(s);
						if (current == s)
						{
							selected = s;
						}
					}
				}
				else
				{
					foreach (string s in new string[]
						{
									aeCore.AeStrings[142],
									aeCore.AeStrings[163],
									aeCore.AeStrings[139],
									aeCore.AeStrings[151],
									aeCore.AeStrings[140],
									aeCore.AeStrings[141],
									aeCore.AeStrings[143],
									aeCore.AeStrings[144],
									aeCore.AeStrings[154],
									aeCore.AeStrings[164],
									aeCore.AeStrings[152],
									aeCore.AeStrings[153],
									aeCore.AeStrings[155],
									aeCore.AeStrings[161],
									aeCore.AeStrings[167],
									aeCore.AeStrings[168],
									aeCore.AeStrings[169],
									aeCore.AeStrings[170],
									aeCore.AeStrings[171],
									aeCore.AeStrings[172],
									aeCore.AeStrings[173],
									aeCore.AeStrings[174]
						})
					{
						functions.Add(s);
						if (current == s)
						{
							selected = s;
						}
					}
				}

				// If the caller's current criterion is not offered for this type, the first option
				// becomes the selection; for example, switching from a type 1 column to a type 2
				// column can drop it.
				if (functions.Count > 0 && selected == null)
					selected = functions[0]; // select first function
			}

			// FilterCriteriaList is cleared and refilled in place, so bound controls keep the same
			// collection. FilterCriteria is set last, after its option exists.
			if (functions != FilterCriteriaList)
			{
				FilterCriteriaList.Clear();
				foreach (string value in functions)
					FilterCriteriaList.Add(value);
				FilterCriteria = selected;
			}
		}

		/// <summary>
		/// Rebuilds the sort column choices from the current table and the rule list from the sort
		/// script. It returns false if any step throws.
		/// </summary>
		private bool ReadSortScript()
		{
			try
			{
				sortColumnNames = window.Engine.Tables[aeCore.AeCurrentTable].ColumnNames;
				// The previous choice is kept when it still names a column; otherwise the first
				// column is chosen.
				string previous = SortColumn;
				SortColumn = null;
				SortColumnList.Clear();
				if (SortByName)
				{
					// Don't show column letters when using column headers
					for (int i = 0; i < sortColumnNames.Count; i++)
					{
						SortColumnList.Add(sortColumnNames[i]);
						if (sortColumnNames[i] == previous)
							SortColumn = sortColumnNames[i];
					}
				}
				else
				{
					// Show column letters when not using column headers
					for (int i = 0; i < sortColumnNames.Count; i++)
					{
						// In letter mode each item is the column letters, then the name in
						// brackets. A selection stored as a bare name still matches here, so
						// switching from name mode to letter mode keeps the chosen column.
						string item = aeCore.IndexToLetters(i) + " (" + sortColumnNames[i] + ")";
						SortColumnList.Add(item);
						if (item == previous || sortColumnNames[i] == previous)
							SortColumn = item;
					}
				}

				if (SortColumn == null && SortColumnList.Count > 0)
					SortColumn = SortColumnList[0]; // select first column

				SortRuleList.Clear();
				foreach (string line in sort)
				{
					// Rule lines carry the AeStrings[1347] prefix that BuildSortScriptAsync
					// writes. The entry is the text after the first '='; if there is no '=',
					// IndexOf gives -1 and the whole line is kept.
					if (line.StartsWith(aeCore.AeStrings[1347], StringComparison.OrdinalIgnoreCase))
					{
						string entry = line.Substring(line.IndexOf('=') + 1);
						// An entry ending in " ♦" gets one more trailing space before it is
						// listed.
						if (entry != null && entry.EndsWith(" ♦"))
							entry += " ";
						SortRuleList.Add(entry);
					}
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Writes a header line, one prefixed line per list box rule, and a closing line. No rules
		/// leaves the sort script empty, and RunSortScriptAsync then skips it.
		/// </summary>
		private async Task BuildSortScriptAsync()
		{
			sort.Clear();
			List<string> items = await GetSortRulesAsync();
			if (items.Count > 0)
			{
				sort.Add("FUNCTION " + aeCore.AeStrings[236]);
				foreach (string item in items)
				{
					sort.Add(aeCore.AeStrings[1347] + item);
				}
				sort.Add(aeCore.AeStrings[1261]);
			}
		}

		/// <summary>
		/// Runs the sort script only when the list box holds rules, so BuildSortScriptAsync must
		/// run first to match. Returns null when nothing ran or no error came back; otherwise
		/// returns the labelled error.
		/// </summary>
		private async Task<string> RunSortScriptAsync(CancellationTokenSource cts)
		{
			string err = null;
			List<string> items = await GetSortRulesAsync();
			if (items.Count > 0)
			{
				err = await window.Engine.RunScriptAsync(sort, false, cts);
				if (!string.IsNullOrEmpty(err))
				{
					return aeCore.AeStrings[1348] + err;
				}
			}
			return err;
		}

		/// <summary>
		/// Empties the script and the visible rule list, then rebuilds, reloads the page and
		/// prepares the view, all under one OperationScope tied to the window's cancellation
		/// source.
		/// </summary>
		private async Task ClearSortRulesAsync()
		{
			sort.Clear();
			SortRuleList.Clear();

			using (OperationScope guard = new OperationScope(window.CancellationSource))
			{
				await BuildSortScriptAsync();
				await LoadPageAsync(guard.LinkedSource);
				await window.Engine.PrepareViewAsync(guard.LinkedSource);
			}
		}

		/// <summary>
		/// Resets MaxRows to null and then takes the value from each AeStrings[1349] line. If
		/// several lines match, the last one wins.
		/// </summary>
		private bool ReadTopScript()
		{
			try
			{
				MaxRows = null;
				foreach (string line in top)
				{
					if (line.StartsWith(aeCore.AeStrings[1349], StringComparison.OrdinalIgnoreCase))
					{
						MaxRows = line.Substring(line.IndexOf('=') + 1);
					}
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Writes the five-line script only when MaxRows is non-empty and differs from
		/// AeStrings[259]. MaxRows appears twice, and the AeStrings[1349] line is the one
		/// ReadTopScript reads back.
		/// </summary>
		private void BuildTopScript()
		{
			top.Clear();
			if (!string.IsNullOrEmpty(MaxRows) && MaxRows != aeCore.AeStrings[259])
			{
				top.Add(aeCore.AeStrings[1350] + MaxRows);
				top.Add(aeCore.AeStrings[1351]);
				top.Add(aeCore.AeStrings[1352]);
				top.Add(aeCore.AeStrings[1349] + MaxRows);
				top.Add(aeCore.AeStrings[1262]);
			}
		}

		/// <summary>
		/// Runs only a non-empty top script; returns null on success or skip, otherwise the error
		/// with the AeStrings[1353] label in front.
		/// </summary>
		private async Task<string> RunTopScriptAsync(CancellationTokenSource cts)
		{
			string err = null;
			if (top.Count > 0)
			{
				err = await window.Engine.RunScriptAsync(top, false, cts);
				if (!string.IsNullOrEmpty(err))
				{
					return aeCore.AeStrings[1353] + err;
				}
			}
			return err;
		}

		/// <summary>
		/// Maps each script line to a property by prefix. The line containing AeStrings[1263] is
		/// tested first and ignored. An empty script changes nothing and returns true. On an
		/// exception, the message goes into a non-null StatusMessage and the method returns false.
		/// </summary>
		private bool ReadWriteToTextFileScript()
		{
			try
			{
				if (writeToTextFile.Count > 0)
				{
					foreach (string line in writeToTextFile)
					{
						if (line.Contains(aeCore.AeStrings[1263]))
						{
						}
						else if (line.StartsWith(aeCore.AeStrings[1264], StringComparison.OrdinalIgnoreCase))
						{
							string value = line.Substring(line.IndexOf('=') + 1);
							OutputFolder = value;
						}
						else if (line.StartsWith(aeCore.AeStrings[1265], StringComparison.OrdinalIgnoreCase))
						{
							string value = line.Substring(line.IndexOf('=') + 1);
							BaseFileName = value;
						}
						else if (line.StartsWith(aeCore.AeStrings[1354], StringComparison.OrdinalIgnoreCase))
						{
							string value = line.Substring(line.IndexOf('=') + 1);
							// The stored file type is normalised: AeStrings[325] becomes
							// AeStrings[326], and any other value becomes AeStrings[73].
							if (value == aeCore.AeStrings[325])
								FileType = aeCore.AeStrings[326];
							else
								FileType = aeCore.AeStrings[73];
						}
						else if (line.StartsWith(aeCore.AeStrings[1355], StringComparison.OrdinalIgnoreCase))
						{
							string value = line.Substring(line.IndexOf('=') + 1);
							DateFormat = value;
						}
						else if (line.StartsWith(aeCore.AeStrings[1356], StringComparison.OrdinalIgnoreCase))
						{
							string value = line.Substring(line.IndexOf('=') + 1);
							TimestampFormat = value;
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (StatusMessage != null)
					StatusMessage = "!Exception " + ex?.Message;

				return false;
			}

			return true;
		}

		/// <summary>
		/// Resets StatusMessage to the description, then rebuilds the script from the properties.
		/// If BaseFileName has no file-name part, only an AeStrings[1357] message is set and the
		/// script stays empty.
		/// </summary>
		private void BuildWriteToTextFileScript()
		{
			StatusMessage = description;
			writeToTextFile.Clear();
			string fileName = Path.GetFileName(BaseFileName);
			string? folder = Path.GetDirectoryName(BaseFileName);
			if (string.IsNullOrEmpty(fileName))
			{
				StatusMessage = aeCore.AeStrings[1357];
			}
			else
			{
				// A path in BaseFileName is split: "reports/out.txt" sets OutputFolder to
				// "reports" and leaves BaseFileName as "out.txt".
				if (!string.IsNullOrEmpty(folder))
				{
					OutputFolder = folder;
					BaseFileName = fileName;
				}

				// With no folder from either source, output goes to aeCore.AeDocumentsFolder.
				if (string.IsNullOrEmpty(OutputFolder))
				{
					OutputFolder = aeCore.AeDocumentsFolder;
				}

				writeToTextFile.Add("FUNCTION " + aeCore.AeStrings[1358] + BaseFileName);
				writeToTextFile.Add(aeCore.AeStrings[1264] + OutputFolder);
				writeToTextFile.Add(aeCore.AeStrings[1355] + DateFormat);
				writeToTextFile.Add(aeCore.AeStrings[1265] + BaseFileName);

				// One of two fixed lines records the file type, chosen by whether FileType equals
				// AeStrings[326].
				if (FileType == aeCore.AeStrings[326])
					writeToTextFile.Add(aeCore.AeStrings[1359]);
				else
					writeToTextFile.Add(aeCore.AeStrings[1360]);

				// The timestamp line is written only when a format is set, so
				// ReadWriteToTextFileScript leaves TimestampFormat unchanged when it is absent.
				if (!string.IsNullOrEmpty(TimestampFormat))
					writeToTextFile.Add(aeCore.AeStrings[1356] + TimestampFormat);

				// The closing line contains AeStrings[1263], which the read method skips.
				writeToTextFile.Add(aeCore.AeStrings[1263]);
			}
		}

		/// <summary>
		/// Runs a non-empty write script; returns null on success or skip, otherwise the error with
		/// the AeStrings[1361] label in front.
		/// </summary>
		private async Task<string> RunWriteToTextFileScriptAsync(CancellationTokenSource cts)
		{
			string err = null;
			if (writeToTextFile.Count > 0)
			{
				err = await window.Engine.RunScriptAsync(writeToTextFile, false, cts);
				if (!string.IsNullOrEmpty(err))
				{
					return aeCore.AeStrings[1361] + err;
				}
			}
			return err;
		}

		#region Fields
		public string StatusMessage
		{
			get
			{
				return statusMessage;
			}
			set
			{
				statusMessage = value;
			}
		}

		/// <summary>
		/// Picks one of three style strings. Status equal to the description gives AeStrings[1181],
		/// the waiting text gives AeStrings[1182], and anything else gives AeStrings[1183].
		/// </summary>
		public string? StatusStyle
		{
			get
			{
				if (statusMessage == description)
					return aeCore.AeStrings[1181];
				else if (StatusMessage == "...WAITING FOR MAIN WINDOW ACTION...")
					return aeCore.AeStrings[1182];
				return aeCore.AeStrings[1183];
			}
		}

		/// <summary>
		/// Each of these six bool properties stores into its backing field and raises
		/// OnPropertyChanged with its own name on every set, even when the value is unchanged.
		/// </summary>
		public bool Ae8q6zwV
		{
			get
			{
				return AeGq9b;
			}
			set
			{
				AeGq9b = value;
				OnPropertyChanged("Ae8q6zwV");
			}
		}

		public bool AeqBz6q
		{
			get
			{
				return AeqxxB;
			}
			set
			{
				AeqxxB = value;
				OnPropertyChanged("AeqBz6q");
			}
		}

		public bool AeqXzb
		{
			get
			{
				return AeQZG2g;
			}
			set
			{
				AeQZG2g = value;
				OnPropertyChanged("AeqXzb");
			}
		}

		public bool AeQYk3z
		{
			get
			{
				return AeQkYy;
			}
			set
			{
				AeQkYy = value;
				OnPropertyChanged("AeQYk3z");
			}
		}

		public bool AeqKkV
		{
			get
			{
				return AeqJz9j;
			}
			set
			{
				AeqJz9j = value;
				OnPropertyChanged("AeqKkV");
			}
		}

		public bool AeVky
		{
			get
			{
				return AeKKV;
			}
			set
			{
				AeKKV = value;
				OnPropertyChanged("AeVky");
			}
		}

		public bool ShowPivotOptions
		{
			get
			{
				return showPivotOptions;
			}
			set
			{
				showPivotOptions = value;
				OnPropertyChanged(nameof(ShowPivotOptions));
			}
		}

		/// <summary>
		/// Unlike the plain setters, this one and the other pivot string setters notify only when
		/// the value actually changes.
		/// </summary>
		public bool PivotByName
		{
			get
			{
				return pivotByName;
			}
			set
			{
				if (pivotByName != value)
				{
					pivotByName = value;
					OnPropertyChanged(nameof(PivotByName));
				}
			}
		}

		public string PivotColumn
		{
			get
			{
				return pivotColumn;
			}
			set
			{
				if (pivotColumn != value)
				{
					pivotColumn = value;
					OnPropertyChanged(nameof(PivotColumn));
				}
			}
		}

		/// <summary>
		/// Lists the columns that can be kept in a pivot. It leaves out the pivot column, the value
		/// column and columns of type 2. Names use the same letter format as the sort list, so the
		/// comparisons with pivotColumn match in either mode.
		/// </summary>
		private async Task LoadPivotKeepColumnsAsync(CancellationTokenSource cts)
		{
			List<string> candidates = new List<string>();
			SortedDictionary<int, string> names = currentTable.ColumnNames;
			SortedDictionary<int, int> types = currentTable.ColumnTypes;

			foreach (int i in names.Keys)
			{
				if (types[i] != 2)
				{
					string name = names[i];
					if (!PivotByName)
						name = aeCore.IndexToLetters(i) + " (" + names[i] + ")";

					if (name != pivotColumn && name != pivotValueColumn)
					{
						candidates.Add(name);
					}
				}
			}

			// The fallback still leaves out the pivot and value columns.
			if (candidates.Count == 0)
			{
				// allow for selecting columns of type error if that is all we have
				foreach (int i in names.Keys)
				{
					string name = names[i];
					if (!PivotByName)
						name = aeCore.IndexToLetters(i) + " (" + names[i] + ")";

					if (name != pivotColumn && name != pivotValueColumn)
					{
						candidates.Add(name);
					}
				}
			}

			// The list is replaced only when it differs in length or in any item at the same
			// position, so a reorder also counts as a change.
			bool same = true;
			List<string> current = await GetPivotKeepColumnsAsync();
			if (current.Count != candidates.Count)
			{
				same = false;
			}
			else
			{
				for (int i = 0; i < candidates.Count; i++)
				{
					if (candidates[i] != current[i])
					{
						same = false;
						break;
					}
				}
			}

			if (!same)
			{
				PivotKeepColumnList.Clear();
				foreach (string item in candidates)
					PivotKeepColumnList.Add(item);
			}

			// Pivot options are shown whenever a real pivot column is chosen, and hidden when it
			// equals noPivot.
			if (pivotColumn == noPivot)
			{
				ShowPivotOptions = false;
			}
			else
			{
				ShowPivotOptions = true;
			}
		}

		public string[] PivotKeepColumnsSelected
		{
			get
			{
				return pivotKeepColumnsSelected;
			}
			set
			{
				pivotKeepColumnsSelected = value;
				OnPropertyChanged(nameof(PivotKeepColumnsSelected));
			}
		}

		public string PivotValueColumn
		{
			get
			{
				return pivotValueColumn;
			}
			set
			{
				if (pivotValueColumn != value)
				{
					pivotValueColumn = value;
					OnPropertyChanged(nameof(PivotValueColumn));
				}
			}
		}

		public string PivotAggregation
		{
			get
			{
				return pivotAggregation;
			}
			set
			{
				if (pivotAggregation != value)
				{
					pivotAggregation = value;
					OnPropertyChanged(nameof(PivotAggregation));
				}
			}
		}

		/// <summary>
		/// The change test compares array references, so a new array with the same contents still
		/// raises a notification.
		/// </summary>
		public string[]? ArrangeColumnsSelected
		{
			get
			{
				return arrangeColumnsSelected;
			}
			set
			{
				if (arrangeColumnsSelected != value)
				{
					arrangeColumnsSelected = value;
					OnPropertyChanged(nameof(ArrangeColumnsSelected));
				}
			}
		}

		public string? ArrangeMode
		{
			get
			{
				return arrangeMode;
			}
			set
			{
				arrangeMode = value;
				OnPropertyChanged(nameof(ArrangeMode));
			}
		}

		public string ArrangeSortFirst
		{
			get
			{
				return arrangeSortFirst;
			}
			set
			{
				arrangeSortFirst = value;
				OnPropertyChanged(nameof(ArrangeSortFirst));
			}
		}

		public string ArrangeSortSecond
		{
			get
			{
				return arrangeSortSecond;
			}
			set
			{
				arrangeSortSecond = value;
				OnPropertyChanged(nameof(ArrangeSortSecond));
			}
		}

		public string FilterColumn
		{
			get
			{
				return filterColumn;
			}
			set
			{
				filterColumn = value;
				OnPropertyChanged(nameof(FilterColumn));
			}
		}

		public string[] FilterRulesSelected
		{
			get
			{
				return filterRulesSelected;
			}
			set
			{
				filterRulesSelected = value;
				OnPropertyChanged(nameof(FilterRulesSelected));
			}
		}

		public string FilterCriteria
		{
			get
			{
				return filterCriteria;
			}
			set
			{
				filterCriteria = value;
				OnPropertyChanged(nameof(FilterCriteria));
			}
		}

		public string FilterValue
		{
			get
			{
				return filterValue;
			}
			set
			{
				filterValue = value;
				OnPropertyChanged(nameof(FilterValue));
			}
		}

		public bool FilterByName
		{
			get
			{
				return filterByName;
			}
			set
			{
				filterByName = value;
				OnPropertyChanged(nameof(FilterByName));
			}
		}

		public string FilterMode
		{
			get
			{
				return filterMode;
			}
			set
			{
				filterMode = value;
				OnPropertyChanged(nameof(FilterMode));
			}
		}

		public bool SortByName
		{
			get
			{
				return sortByName;
			}
			set
			{
				sortByName = value;
				OnPropertyChanged(nameof(SortByName));
			}
		}

		public string[] SortRulesSelected
		{
			get
			{
				return sortRulesSelected;
			}
			set
			{
				sortRulesSelected = value;
				OnPropertyChanged(nameof(SortRulesSelected));
			}
		}

		public string SortColumn
		{
			get
			{
				return sortColumn;
			}
			set
			{
				sortColumn = value;
				OnPropertyChanged(nameof(SortColumn));
			}
		}

		/// <summary>
		/// Read and written by the top script; an empty value, or one equal to AeStrings[259],
		/// produces no top script.
		/// </summary>
		public string MaxRows
		{
			get
			{
				return maxRows;
			}
			set
			{
				maxRows = value;
				OnPropertyChanged(nameof(MaxRows));
			}
		}
		#endregion Fields
	}
}
