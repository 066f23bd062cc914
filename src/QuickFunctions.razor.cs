using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Text;

namespace PririTia
{
	public partial class QuickFunctions : ComponentBase
	{
		private PopupWindow AeqYBz;
		private aeTable Aegg0z;
		protected bool AeK5kx = false;
		private SfListBox<string[], string> Ae8xk3g;
		private SfListBox<string[], string> AeQY8x, Ae5vbz, Ae3k3kk;
		private SfListBox<string[], string> ListFilter { get => Ae8xk3g; set => Ae8xk3g = value; }
		private SfListBox<string[], string> ListPivotKeepColumns { get => AeQY8x; set => AeQY8x = value; }
		private SfListBox<string[], string> ListArrange { get => Ae5vbz; set => Ae5vbz = value; }
		private SfListBox<string[], string> ListSort { get => Ae3k3kk; set => Ae3k3kk = value; }

		private async Task AejZV(CancellationTokenSource cts)
		{
			if (cts.IsCancellationRequested)
				return;

			string functionName = Ae9bY;
			string argument = Ae0k7ww;

			try
			{
				StringBuilder sb = new StringBuilder(); // start creating function here
				if (Ae2ww != null)
				{
					if (AeQY3g)
					{
						sb.Append(Ae2ww);
						sb.Append(aeCore.AeContinuation).Append(functionName);
						sb.Append(aeCore.AeContinuation).Append(argument);
					}
					else
					{
						string prefix = Ae2ww;
						if (prefix != null && prefix.Contains(aeCore.AeStrings[427]))
							prefix = prefix.Substring(0, prefix.IndexOf(aeCore.AeStrings[427]));
						sb.Append(prefix);
						sb.Append(aeCore.AeContinuation).Append(functionName);
						sb.Append(aeCore.AeContinuation).Append(argument);
						sb.Append(aeCore.AeContinuation).Append(aeCore.AeStrings[131]);
					}

					List<string> existing = await Ae2qxy();
					if (existing.Count > 0)
					{
						await Ae8xk3g.AddItemsAsync(
							new string[] { aeCore.AeStrings[348] + sb.ToString() });
						IEnumerable<string> mod = await Ae2qxy();
						if (mod != null)
						{
							AeKjv.Clear();
							foreach (string s in mod)
							{
								AeKjv.Add(s);
							}
						}
					}
					else
					{
						await Ae8xk3g.AddItemsAsync(
							new string[] { sb.ToString() });
						IEnumerable<string> mod = await Ae2qxy();
						if (mod != null)
						{
							AeKjv.Clear();
							foreach (string s in mod)
							{
								AeKjv.Add(s);
							}
						}
					}
				}

				await AeJB2x();
				await AeJKX(cts);
				await AeqYBz.Engine.PrepareViewAsync(cts);
			}
			catch (Exception ex)
			{
				if (AeY3vW != null)
					AeY3vW = "!Exception " + ex?.Message;
			}
		}

		private async Task Ae0qYY()
		{
			AeqwJz.Clear();
			using (OperationScope guard = new OperationScope(AeqYBz.CancellationSource))
			{
				await AeJB2x();
				await AeJKX(guard.LinkedSource);
			}
		}

		private void Load_Selected2Column_Only(int columnIndex, string current) => Ae0qGx(columnIndex, current);
		private void Ae0qGx(int columnIndex, string current)
		{
			SortedDictionary<int, int> columnTypes = AeqYBz.Engine.Tables["ᴁ Current Table"].ColumnTypes;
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

				if (functions.Count > 0 && selected == null)
					selected = functions[0]; // select first function
			}

			if (functions != AeJxv)
			{
				AeJxv.Clear();
				foreach (string value in functions)
					AeJxv.Add(value);
				Ae9bY = selected;
			}
		}

		private bool ProcessGUI2() => Ae9yXj();
		private bool Ae9yXj()
		{
			try
			{
				AeK9g2b = AeqYBz.Engine.Tables["ᴁ Current Table"].ColumnNames;
				string previous = AeQXv;
				AeQXv = null;
				AexBb.Clear();
				if (Ae4j1x5x)
				{
					// Don't show column letters when using column headers
					for (int i = 0; i < AeK9g2b.Count; i++)
					{
						AexBb.Add(AeK9g2b[i]);
						if (AeK9g2b[i] == previous)
							AeQXv = AeK9g2b[i];
					}
				}
				else
				{
					// Show column letters when not using column headers
					for (int i = 0; i < AeK9g2b.Count; i++)
					{
						string item = aeCore.IndexToLetters(i) + " (" + AeK9g2b[i] + ")";
						AexBb.Add(item);
						if (item == previous || AeK9g2b[i] == previous)
							AeQXv = item;
					}
				}

				if (AeQXv == null && AexBb.Count > 0)
					AeQXv = AexBb[0]; // select first column

				Ae4vXx.Clear();
				foreach (string line in AeJqB4j)
				{
					if (line.StartsWith(aeCore.AeStrings[1347], StringComparison.OrdinalIgnoreCase))
					{
						string entry = line.Substring(line.IndexOf('=') + 1);
						if (entry != null && entry.EndsWith(char.ToString(' ') + "♦"))
							entry += " ";
						string item = entry;
						Ae4vXx.Add(item);
					}
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		private Task Load_Selected4Column() => Aex8bZ();
		private async Task Aex8bZ()
		{
			AeJqB4j.Clear();
			List<string> items = await Ae9qWW();
			if (items.Count > 0)
			{
				AeJqB4j.Add("FUNCTION " + aeCore.AeStrings[236]);
				foreach (string item in items)
				{
					AeJqB4j.Add(aeCore.AeStrings[1347] + item);
				}
				AeJqB4j.Add(aeCore.AeStrings[1261]);
			}
		}

		private Task<string> Recompile2_Function(CancellationTokenSource cts) => AeK5wK(cts);
		private async Task<string> AeK5wK(CancellationTokenSource cts)
		{
			string err = null;
			List<string> items = await Ae9qWW();
			if (items.Count > 0)
			{
				err = await AeqYBz.Engine.RunScriptAsync(AeJqB4j, false, cts);
				if (!string.IsNullOrEmpty(err))
				{
					return aeCore.AeStrings[1348] + err;
				}
			}
			return err;
		}

		private async Task AeJX2z()
		{
			AeJqB4j.Clear();
			Ae4vXx.Clear();

			using (OperationScope guard = new OperationScope(AeqYBz.CancellationSource))
			{
				await Aex8bZ();
				await AeJKX(guard.LinkedSource);
				await AeqYBz.Engine.PrepareViewAsync(guard.LinkedSource);
			}
		}

		private bool ProcessGUI3() => AeWq2v();
		private bool AeWq2v()
		{
			try
			{
				AeV7kg = null;
				foreach (string line in top)
				{
					if (line.StartsWith(aeCore.AeStrings[1349], StringComparison.OrdinalIgnoreCase))
					{
						AeV7kg = line.Substring(line.IndexOf('=') + 1);
					}
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		private void Load_Selected1Joiner() => AeYZK();
		private void AeYZK()
		{
			top.Clear();
			if (!string.IsNullOrEmpty(AeV7kg) && AeV7kg != aeCore.AeStrings[259])
			{
				top.Add(aeCore.AeStrings[1350] + AeV7kg);
				top.Add(aeCore.AeStrings[1351]);
				top.Add(aeCore.AeStrings[1352]);
				top.Add(aeCore.AeStrings[1349] + AeV7kg);
				top.Add(aeCore.AeStrings[1262]);
			}
		}

		private Task<string> Recompile3_Function(CancellationTokenSource cts) => AevkX(cts);
		private async Task<string> AevkX(CancellationTokenSource cts)
		{
			string err = null;
			if (top.Count > 0)
			{
				err = await AeqYBz.Engine.RunScriptAsync(top, false, cts);
				if (!string.IsNullOrEmpty(err))
				{
					return aeCore.AeStrings[1353] + err;
				}
			}
			return err;
		}

		#region 0.............1.............2.............3.............4

		private bool ProcessGUI4() => Ae5qgq();
		private bool Ae5qgq()
		{
			try
			{
				if (Aewx2b.Count > 0)
				{
					foreach (string line in Aewx2b)
					{
						if (line.Contains(aeCore.AeStrings[1263]))
						{
						}
						else if (line.StartsWith(aeCore.AeStrings[1264], StringComparison.OrdinalIgnoreCase))
						{
							string value = line.Substring(line.IndexOf('=') + 1);
							Aevvq = value;
						}
						else if (line.StartsWith(aeCore.AeStrings[1265], StringComparison.OrdinalIgnoreCase))
						{
							string value = line.Substring(line.IndexOf('=') + 1);
							Ae1bW5b = value;
						}
						else if (line.StartsWith(aeCore.AeStrings[1354], StringComparison.OrdinalIgnoreCase))
						{
							string value = line.Substring(line.IndexOf('=') + 1);
							if (value == aeCore.AeStrings[325])
								Ae2q0wQ = aeCore.AeStrings[326];
							else
								Ae2q0wQ = aeCore.AeStrings[73];
						}
						else if (line.StartsWith(aeCore.AeStrings[1355], StringComparison.OrdinalIgnoreCase))
						{
							string value = line.Substring(line.IndexOf('=') + 1);
							AevVZ = value;
						}
						else if (line.StartsWith(aeCore.AeStrings[1356], StringComparison.OrdinalIgnoreCase))
						{
							string value = line.Substring(line.IndexOf('=') + 1);
							Ae4k2gZ = value;
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (AeY3vW != null)
					AeY3vW = "!Exception " + ex?.Message;

				return false;
			}

			return true;
		}

		private void Load_Selected2Joiner() => Aeq0v8j();
		private void Aeq0v8j()
		{
			AeY3vW = description;
			Aewx2b.Clear();
			string fileName = Path.GetFileName(Ae1bW5b);
			string? folder = Path.GetDirectoryName(Ae1bW5b);
			if (string.IsNullOrEmpty(fileName))
			{
				AeY3vW = aeCore.AeStrings[1357];
			}
			else
			{
				if (!string.IsNullOrEmpty(folder))
				{
					Aevvq = folder;
					Ae1bW5b = fileName;
				}

				if (string.IsNullOrEmpty(Aevvq))
				{
					Aevvq = aeCore.AeDocumentsFolder;
				}

				Aewx2b.Add("FUNCTION " + aeCore.AeStrings[1358] + Ae1bW5b);
				Aewx2b.Add(aeCore.AeStrings[1264] + Aevvq);
				Aewx2b.Add(aeCore.AeStrings[1355] + AevVZ);
				Aewx2b.Add(aeCore.AeStrings[1265] + Ae1bW5b);

				if (Ae2q0wQ == aeCore.AeStrings[326])
					Aewx2b.Add(aeCore.AeStrings[1359]);
				else
					Aewx2b.Add(aeCore.AeStrings[1360]);

				if (!string.IsNullOrEmpty(Ae4k2gZ))
					Aewx2b.Add(aeCore.AeStrings[1356] + Ae4k2gZ);

				Aewx2b.Add(aeCore.AeStrings[1263]);
			}
		}

		private async Task<string> AeQzq(CancellationTokenSource cts)
		{
			string err = null;
			if (Aewx2b.Count > 0)
			{
				err = await AeqYBz.Engine.RunScriptAsync(Aewx2b, false, cts);
				if (!string.IsNullOrEmpty(err))
				{
					return aeCore.AeStrings[1361] + err;
				}
			}
			return err;
		}
		#endregion 0.............1.............2.............3.............4

		#region Fields
		private string StatusMessage => AeY3vW;
		public string AeY3vW
		{
			get
			{
				return Aeb7j6b;
			}
			set
			{
				Aeb7j6b = value;
			}
		}

		private string helpButtonStyle => Ae8qX6q7q;
		public string? Ae8qX6q7q
		{
			get
			{
				if (Aeb7j6b == description)
					return aeCore.AeStrings[1181];
				else if (AeY3vW == "...WAITING FOR MAIN WINDOW ACTION...")
					return aeCore.AeStrings[1182];
				return aeCore.AeStrings[1183];
			}
		}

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

		private bool ShowPivotOptions => Ae2vx4q;
		public bool Ae2vx4q
		{
			get
			{
				return AeK5kx;
			}
			set
			{
				AeK5kx = value;
				OnPropertyChanged("Ae2vx4q");
			}
		}

		private bool PivotByName { get => AeJ7zy; set => AeJ7zy = value; }
		public bool AeJ7zy
		{
			get
			{
				return AeQBg;
			}
			set
			{
				if (AeQBg != value)
				{
					AeQBg = value;
					OnPropertyChanged("AeJ7zy");
				}
			}
		}

		private string PivotColumn => AeBg;
		public string AeBg
		{
			get
			{
				return AeKx;
			}
			set
			{
				if (AeKx != value)
				{
					AeKx = value;
					OnPropertyChanged("AeBg");
				}
			}
		}

		private async Task AeqGK(CancellationTokenSource cts)
		{
			List<string> candidates = new List<string>();
			SortedDictionary<int, string> names = Aegg0z.ColumnNames;
			SortedDictionary<int, int> types = Aegg0z.ColumnTypes;

			foreach (int i in names.Keys)
			{
				if (types[i] != 2)
				{
					string name = names[i];
					if (!AeJ7zy)
						name = aeCore.IndexToLetters(i) + " (" + names[i] + ")";

					if (name != AeKx && name != Ae9qzv)
					{
						candidates.Add(name);
					}
				}
			}

			if (candidates.Count == 0)
			{
				// allow for selecting columns of type error if that is all we have
				foreach (int i in names.Keys)
				{
					string name = names[i];
					if (!AeJ7zy)
						name = aeCore.IndexToLetters(i) + " (" + names[i] + ")";

					if (name != AeKx && name != Ae9qzv)
					{
						candidates.Add(name);
					}
				}
			}

			bool same = true;
			List<string> current = await AeXQ();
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
				Ae8jQ0w.Clear();
				foreach (string item in candidates)
					Ae8jQ0w.Add(item);
			}

			if (AeKx == Aeq9qw1j)
			{
				Ae2vx4q = false;
			}
			else
			{
				Ae2vx4q = true;
			}
		}

		private string[] PivotKeepColumnsSelected { get => AeXx; set => AeXx = value; }
		public string[] AeXx
		{
			get
			{
				return Aeqw;
			}
			set
			{
				Aeqw = value;
				OnPropertyChanged("AeXx");
			}
		}

		private string PivotValueColumn => Ae3qXK;
		public string Ae3qXK
		{
			get
			{
				return Ae9qzv;
			}
			set
			{
				if (Ae9qzv != value)
				{
					Ae9qzv = value;
					OnPropertyChanged("Ae3qXK");
				}
			}
		}

		private string PivotAggregation => AeJw;
		public string AeJw
		{
			get
			{
				return Ae5q6b;
			}
			set
			{
				if (Ae5q6b != value)
				{
					Ae5q6b = value;
					OnPropertyChanged("AeJw");
				}
			}
		}

		private string[] ArrangeColumnsSelected { get => AeJKJ; set => AeJKJ = value; }
		public string[]? AeJKJ
		{
			get
			{
				return Ae9j7z3z;
			}
			set
			{
				if (Ae9j7z3z != value)
				{
					Ae9j7z3z = value;
					OnPropertyChanged("AeJKJ");
				}
			}
		}

		private string ArrangeMode { get => AeQzBX; set => AeQzBX = value; }
		public string? AeQzBX
		{
			get
			{
				return AegQk;
			}
			set
			{
				AegQk = value;
				OnPropertyChanged("AeQzBX");
			}
		}

		private string ArrangeSortFirst { get => Ae5w5v; set => Ae5w5v = value; }
		public string Ae5w5v
		{
			get
			{
				return Aevk;
			}
			set
			{
				Aevk = value;
				OnPropertyChanged("Ae5w5v");
			}
		}

		private string ArrangeSortSecond { get => AeJ5v; set => AeJ5v = value; }
		public string AeJ5v
		{
			get
			{
				return Ae7q7x;
			}
			set
			{
				Ae7q7x = value;
				OnPropertyChanged("AeJ5v");
			}
		}

		private string FilterColumn { get => Ae2ww; set => Ae2ww = value; }
		public string Ae2ww
		{
			get
			{
				return Ae8vB;
			}
			set
			{
				Ae8vB = value;
				OnPropertyChanged("Ae2ww");
			}
		}

		private string[] FilterRulesSelected { get => AeQxW; set => AeQxW = value; }
		public string[] AeQxW
		{
			get
			{
				return Ae0qzY;
			}
			set
			{
				Ae0qzY = value;
				OnPropertyChanged("AeQxW");
			}
		}

		private string FilterCriteria { get => Ae9bY; set => Ae9bY = value; }
		public string Ae9bY
		{
			get
			{
				return AeKq;
			}
			set
			{
				AeKq = value;
				OnPropertyChanged("Ae9bY");
			}
		}

		private string FilterValue { get => Ae0k7ww; set => Ae0k7ww = value; }
		public string Ae0k7ww
		{
			get
			{
				return Ae9kzz;
			}
			set
			{
				Ae9kzz = value;
				OnPropertyChanged("Ae0k7ww");
			}
		}

		private bool FilterByName { get => AeQY3g; set => AeQY3g = value; }
		public bool AeQY3g
		{
			get
			{
				return AeQ5k9b;
			}
			set
			{
				AeQ5k9b = value;
				OnPropertyChanged("AeQY3g");
			}
		}

		private string FilterMode { get => Ae9qq3b1v; set => Ae9qq3b1v = value; }
		public string Ae9qq3b1v
		{
			get
			{
				return AegG5j;
			}
			set
			{
				AegG5j = value;
				OnPropertyChanged("Ae9qq3b1v");
			}
		}

		private bool SortByName { get => Ae4j1x5x; set => Ae4j1x5x = value; }
		public bool Ae4j1x5x
		{
			get
			{
				return Aeqgg;
			}
			set
			{
				Aeqgg = value;
				OnPropertyChanged("Ae4j1x5x");
			}
		}

		private string[] SortRulesSelected { get => AeQg8z; set => AeQg8z = value; }
		public string[] AeQg8z
		{
			get
			{
				return Aeq7kg;
			}
			set
			{
				Aeq7kg = value;
				OnPropertyChanged("AeQg8z");
			}
		}

		private string SortColumn { get => AeQXv; set => AeQXv = value; }
		public string AeQXv
		{
			get
			{
				return AeqZ1b;
			}
			set
			{
				AeqZ1b = value;
				OnPropertyChanged("AeQXv");
			}
		}

		private string MaxRows { get => AeV7kg; set => AeV7kg = value; }
		public string AeV7kg
		{
			get
			{
				return AekkY;
			}
			set
			{
				AekkY = value;
				OnPropertyChanged("AeV7kg");
			}
		}
		#endregion Fields
	}
}
