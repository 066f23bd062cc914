namespace PririTia;

// The names the connector calls the list table's members by (AeQQz0k = ColumnTable).
partial class ColumnTable
{
    internal SortedDictionary<int, string> AeyB4k => ColumnNames;
    internal SortedDictionary<int, int> Ae1gwb => ColumnTypes;
    internal Dictionary<int, List<string>> AeQJzk => StringColumns;
    internal Dictionary<int, List<double?>> Aeg7q8z => NumberColumns;
    internal Dictionary<int, List<DateTime?>> Ae4q3q1gb => DateColumns;
    internal int AeQxxj { get => RowCount; set => RowCount = value; }
    internal string Ae1q7b3j1b { get => AeErrorText; set => AeErrorText = value; }

    internal void AegQ3w(string name) => addHeaderColumn(name);
    internal int Aeqgj() => NormalizeRowCount();
    internal void Aevz9x(ColumnTable other) => AppendRows(other);
    internal string AeqzZk(ColumnTable other, List<string> keyColumns, string prefix) => MergeByKeys(other, keyColumns, prefix);
    internal void Aeqz3xw(int columnIndex, List<string> values, string name) => InsertColumn(columnIndex, values, name);
    internal string Aeq7jvB(int columnIndex) => GetColumnName(columnIndex);
    internal int Aeg7v3q(int columnIndex) => GetColumnType(columnIndex);
    internal List<string> AeG0v8v(int columnIndex) => GetStringColumn(columnIndex);
    internal List<double?> Ae7yjx(int columnIndex) => GetNumberColumn(columnIndex);
    internal List<DateTime?> AeGVj(int columnIndex) => GetDateColumn(columnIndex);
    internal List<string> AeKqV(int columnIndex, string format) => GetColumnAsDateStrings(columnIndex, format);
    internal List<string> AeYgb(int columnIndex, string format) => GetColumnAsStrings(columnIndex, format);
    internal List<DateTime?> Aeygv(int columnIndex) => GetColumnAsDates(columnIndex);
    internal List<double?> AeVgQ(int columnIndex) => GetColumnAsNumbers(columnIndex);
    internal string[] AekJq(int columnIndex, List<int> rows) => GetStringValues(columnIndex, rows);
    internal double?[] Ae8jwQ(int columnIndex, List<int> rows) => GetNumberValues(columnIndex, rows);
    internal double?[] Aejq2x(int columnIndex, List<int> rows) => GetValuesAsNumbers(columnIndex, rows);
}
