using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PririTia
{
    // The engine's members under the names the Quick Functions window calls them.
    public partial class Aeqkwz
    {
        // The preview: the main window shows the current table as its (green) sheet.
        internal Task<bool> Aex6q4q(CancellationTokenSource cts) => PrepareViewAsync(cts);
        internal Task<bool> RefreshAsync(CancellationTokenSource cts) => PrepareViewAsync(cts);
        internal Task<string> ParseMSCode(List<string> commands, bool stopOnError, CancellationTokenSource cts) => Ae9jyB(commands, stopOnError, cts);
        internal void Clone(aeTable source, aeTable target) => CopyTable(source, target);
        internal void LoadTable(aeTable source, aeTable target) => CopyTable(source, target);
        internal aeQueryRecord CurrentQuery => CurrentRecord;
    }

    // The table's headers and column types under the names the window reads.
    internal static class aeTableNames
    {
        extension(aeTable table)
        {
            internal SortedDictionary<int, string> ColumnNames => table.AeyB4k;
            internal SortedDictionary<int, int> ColumnTypes => table.Ae1gwb;
        }
    }
}
