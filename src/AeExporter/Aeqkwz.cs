using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PririTia
{
    public partial class Aeqkwz
    {
        string Ae1qxz6z(List<string> sortSpecs, int level, List<int> rows, aeTable table, ref List<int> result)
        {
            if (level >= sortSpecs.Count)
            {
                rows ??= Enumerable.Range(0, table.AeQxxj).ToList();
                if (rows is not null && rows.Count > 0)
                {
                    rows.Sort();
                    result.AddRange(rows);
                }
                return null;
            }
            else
            {
                string spec = sortSpecs[level] ?? string.Empty;
                string text = spec;
                if (string.IsNullOrEmpty(text)) return Ae1qxz6z(sortSpecs, level + 1, rows, table, ref result);

                // Pad a trailing " ♦" marker with one more space
                if (text.EndsWith(Convert.ToChar(32).ToString() + Convert.ToChar(9830).ToString()))
                    text += Convert.ToChar(32);

                bool byColumnIndex = false;
                bool caseSensitive = false;
                string jData = string.Empty;
                string kSelect = string.Empty;
                bool reverseOrder = false;
                string[] parts = text.Split(new string[] { aeCore.AeContinuation }, StringSplitOptions.None);
                if (parts.Length > 4)
                {
                    byColumnIndex = true;
                    caseSensitive = true;
                }
                else if (parts.Length > 3 && parts[3] == aeCore.AeStrings[131])
                {
                    byColumnIndex = true;
                    caseSensitive = false;
                }
                else if (parts.Length > 3 && parts[3] == aeCore.AeStrings[132])
                {
                    byColumnIndex = false;
                    caseSensitive = true;
                }
                else
                {
                    byColumnIndex = false;
                    caseSensitive = false;
                }

                if (parts.Length > 2)
                {
                    jData = parts[0];
                    kSelect = parts[1];
                    reverseOrder = parts[2].StartsWith(aeCore.AeStrings[133], StringComparison.OrdinalIgnoreCase);
                }

                int columnIndex = -1;
                if (byColumnIndex)
                {
                    columnIndex = aeCore.AeColumnToIndex(jData);
                }
                else
                {
                    for (int columnCount = table.AeyB4k.Count, i = 0; i < columnCount; i++)
                    {
                        if (table.Aeq7jvB(i).Equals(jData, StringComparison.OrdinalIgnoreCase))
                        {
                            columnIndex = i;
                            break;
                        }
                    }
                }
                if (columnIndex == -1) return aeCore.AeStrings[134] + aeCore.AeContinuation + jData;

                int kType = table.Aeg7v3q(columnIndex);
                var order = new List<int>();
                string[] data = Array.Empty<string>();
                int[] dataInt = Array.Empty<int>();
                double?[] dataDouble = Array.Empty<double?>();
                int defType = 0; // 1 string, 2 double, 4 int

                if (kType == 1)
                {
                    if (kSelect.Equals(aeCore.AeStrings[135], StringComparison.OrdinalIgnoreCase))
                    {
                        defType = 1; // string
                        if (rows is null) data = (string[])table.AeG0v8v(columnIndex).Clone();
                        else data = table.AekJq(columnIndex, rows);
                        int len = data.Length;
                        if (!caseSensitive)
                        {
                            for (int i = 0; i < len; i++) if (data[i] is not null) data[i] = data[i].ToLowerInvariant();
                        }
                        order = Ae9qVK0v(ref data, reverseOrder);
                    }
                    else if (kSelect.Equals(aeCore.AeStrings[136], StringComparison.OrdinalIgnoreCase))
                    {
                        defType = 4; // int
                        if (rows is null) dataInt = (int[])table.Ae1j8y3g(columnIndex).Clone();
                        else dataInt = table.Ae1yz(columnIndex, rows);
                        order = Ae9qVK0v(ref dataInt, reverseOrder);
                    }
                    else if (kSelect.Equals(aeCore.AeStrings[137], StringComparison.OrdinalIgnoreCase))
                    {
                        defType = 1; // string domain
                        if (rows is null) data = (string[])table.AeG0v8v(columnIndex).Clone();
                        else data = table.AekJq(columnIndex, rows);
                        int len = data.Length;
                        for (int i = 0; i < len; i++)
                        {
                            string item = data[i];
                            if (item is not null)
                            {
                                if (item.Contains('@'))
                                {
                                    // Keep the part from '@' on
                                    if (caseSensitive) data[i] = item.Substring(item.IndexOf('@'), item.Length - item.IndexOf('@'));
                                    else data[i] = item.Substring(item.IndexOf('@'), item.Length - item.IndexOf('@')).ToLowerInvariant();
                                }
                                else
                                {
                                    if (caseSensitive) data[i] = item; else data[i] = item.ToLowerInvariant();
                                }
                            }
                        }
                        order = Ae9qVK0v(ref data, reverseOrder);
                    }
                    else if (kSelect.Equals(aeCore.AeStrings[138], StringComparison.OrdinalIgnoreCase))
                    {
                        defType = 2; // doubles
                        if (rows is null) dataDouble = (double?[])table.AeVgQ(columnIndex).Clone();
                        else dataDouble = table.Aejq2x(columnIndex, rows);
                        order = Ae9qVK0v(ref dataDouble, reverseOrder);
                    }
                }
                else if (kType == 2)
                {
                    defType = 2; // doubles
                    if (rows is null) dataDouble = (double?[])table.Ae7yjx(columnIndex).Clone();
                    else dataDouble = table.Ae8jwQ(columnIndex, rows);
                    order = Ae9qVK0v(ref dataDouble, reverseOrder);
                }
                else if (kType == 3)
                {
                    defType = 2;
                    if (rows is null) dataDouble = (double?[])table.AeVgQ(columnIndex).Clone();
                    else dataDouble = table.Aejq2x(columnIndex, rows);
                    order = Ae9qVK0v(ref dataDouble, reverseOrder);
                }
                else 
                {
                    defType = 1;
                    if (rows is null) data = (string[])table.AeG0v8v(columnIndex).Clone();
                    else data = table.AekJq(columnIndex, rows);
                    order = Ae9qVK0v(ref data, reverseOrder);
                }

                if (defType == 0) return Ae1qxz6z(sortSpecs, level + 1, rows, table, ref result);
                var tied = new List<int>();
                for (int x = 0; x < order.Count; x++)
                {
                    bool sameAsNext = false;
                    if (x < order.Count - 1)
                    {
                        if (defType == 1)
                        {
                            if (data[x] == data[x + 1]) sameAsNext = true;
                        }
                        else if (defType == 2)
                        {
                            double? current = dataDouble[x];
                            double? next = dataDouble[x + 1];
                            if (current == next) sameAsNext = true;
                        }
                        else if (defType == 4)
                        {
                            if (dataInt[x] == dataInt[x + 1]) sameAsNext = true;
                        }
                    }

                    if (sameAsNext)
                    {
                        if (rows is null) tied.Add(order[x]);
                        else tied.Add(rows[order[x]]);
                    }
                    else if (tied.Count > 0)
                    {
                        if (rows is null) tied.Add(order[x]);
                        else tied.Add(rows[order[x]]);
                        string subError = Ae1qxz6z(sortSpecs, level + 1, tied, table, ref result);
                        if (!string.IsNullOrEmpty(subError)) return subError;
                        tied = new List<int>();
                    }
                    else
                    {
                        if (rows is null) result.Add(order[x]);
                        else result.Add(rows[order[x]]);
                    }
                }
                return null;
            }
        }
        List<int> Ae9qVK0v<T>(ref T[] values, bool reverse)
        {
            int n = values.GetLength(0);
            int[] idx = new int[n];
            for (int i = 0; i < n; i++) idx[i] = i;

            for (int i = n / 2 - 1; i >= 0; i--)
            {
                Ae1yj1b(i, n, ref values, ref idx, reverse);
            }
            for (int i = n - 1; i >= 1; i--)
            {
                Aeq7z1x1j(0, i, ref values, ref idx);
                Ae1yj1b(0, i, ref values, ref idx, reverse);
            }
            return Enumerable.ToList(idx);
        }
        void Ae1yj1b<T>(int root, int count, ref T[] values, ref int[] indexes, bool reverse)
        {
            int child;
            int jLeft = root * 2 + 1;
            int jRight = jLeft + 1;
            while (true)
            {
                try
                {
                    if (jLeft >= count) return;
                    if (jRight >= count) child = jLeft;
                    else
                    {
                        if (Ae9qzXQ(values[jRight], values[jLeft], reverse)) child = jRight;
                        else child = jLeft;
                    }
                    if (Ae9qzXQ(values[child], values[root], reverse))
                    {
                        Aeq7z1x1j(root, child, ref values, ref indexes);
                        root = child;
                        jLeft = child * 2 + 1;
                        jRight = jLeft + 1;
                    }
                    else return;
                }
                catch { }
            }
        }
        bool Ae9qzXQ<T>(T left, T right, bool reverse)
        {
            if (left == null) return true;
            if (right == null) return false;
            int cmp = Comparer<T>.Default.Compare(left, right);
            if (reverse) { if (cmp > 0) return true; else return false; }
            if (cmp < 0) return true; else return false;
        }
        void Aeq7z1x1j<T>(int x, int y, ref T[] values, ref int[] indexes)
        {
            T temp = values[x];
            values[x] = values[y];
            values[y] = temp;
            int tempIndex = indexes[x];
            indexes[x] = indexes[y];
            indexes[y] = tempIndex;
        }

        /// <summary>
        /// Returns the given file name asynchronously.
        /// </summary>
        /// <param name="fileName">File name provided</param>
        /// <param name="cts">Cancellation token.</param>
        /// <returns>The file name, or null when cancelled.</returns>
        public async Task<string> Ae2xVW(string fileName, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return null;
            await Task.Yield();
            return fileName;
        }

        /// <summary>
        /// Returns the given file name asynchronously; the extension is not applied.
        /// </summary>
        /// <param name="fileName">File name provided</param>
        /// <param name="extension">New extension</param>
        /// <param name="cts">Cancellation token</param>
        /// <returns>The file name, or null when cancelled.</returns>
        public async Task<string> Ae2xVW(string fileName, string extension, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return null;
            await Task.Yield();
            return fileName;
        }

        /// <summary>
        /// Parses string to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static AeyJ5z AevJx(string value)
        {
            if (string.IsNullOrEmpty(value)) return AeyJ5z.AeqG5ky;
            else if (value.Equals(aeCore.AeStrings[139], StringComparison.Ordinal)) return AeyJ5z.Ae0qbyZ;
            else if (value.Equals(aeCore.AeStrings[140], StringComparison.Ordinal)) return AeyJ5z.AeQZq5x;
            else if (value.Equals(aeCore.AeStrings[141], StringComparison.Ordinal)) return AeyJ5z.Ae3qjxv;
            else if (value.Equals(aeCore.AeStrings[142], StringComparison.Ordinal)) return AeyJ5z.AeqxYz;
            else if (value.Equals(aeCore.AeStrings[143], StringComparison.Ordinal)) return AeyJ5z.AeQxyJ;
            else if (value.Equals(aeCore.AeStrings[144], StringComparison.Ordinal)) return AeyJ5z.AeYwW;
            else if (value.Equals(aeCore.AeStrings[145], StringComparison.Ordinal)) return AeyJ5z.Ae1k8bg;
            else if (value.Equals(aeCore.AeStrings[146], StringComparison.Ordinal)) return AeyJ5z.AeQz7qb;
            else if (value.Equals(aeCore.AeStrings[147], StringComparison.Ordinal)) return AeyJ5z.Ae6bKv;
            else if (value.Equals(aeCore.AeStrings[148], StringComparison.Ordinal)) return AeyJ5z.Ae2ywY;
            else if (value.Equals(aeCore.AeStrings[149], StringComparison.Ordinal)) return AeyJ5z.Ae7w0yz;
            else if (value.Equals(aeCore.AeStrings[150], StringComparison.Ordinal)) return AeyJ5z.Aewy9x;
            else if (value.Equals(aeCore.AeStrings[151], StringComparison.Ordinal)) return AeyJ5z.AeQQ7jW;
            else if (value.Equals(aeCore.AeStrings[152], StringComparison.Ordinal)) return AeyJ5z.AeYQ9v;
            else if (value.Equals(aeCore.AeStrings[153], StringComparison.Ordinal)) return AeyJ5z.Aewy5v;
            else if (value.Equals(aeCore.AeStrings[154], StringComparison.Ordinal)) return AeyJ5z.AeGkb;
            else if (value.Equals(aeCore.AeStrings[155], StringComparison.Ordinal)) return AeyJ5z.AeGKY;
            else if (value.Equals(aeCore.AeStrings[156], StringComparison.Ordinal)) return AeyJ5z.Aey2qB;
            else if (value.Equals(aeCore.AeStrings[157], StringComparison.Ordinal)) return AeyJ5z.AeKq0k;
            else if (value.Equals(aeCore.AeStrings[158], StringComparison.Ordinal)) return AeyJ5z.AeV6qK;
            else if (value.Equals(aeCore.AeStrings[159], StringComparison.Ordinal)) return AeyJ5z.Ae8vwb;
            else if (value.Equals(aeCore.AeStrings[160], StringComparison.Ordinal)) return AeyJ5z.AeVW7y;
            else if (value.Equals(aeCore.AeStrings[161], StringComparison.Ordinal)) return AeyJ5z.Aevqv;
            else if (value.Equals(aeCore.AeStrings[162], StringComparison.Ordinal)) return AeyJ5z.AeJ3yV;
            else if (value.Equals(aeCore.AeStrings[163], StringComparison.Ordinal)) return AeyJ5z.Ae4wyk;
            else if (value.Equals(aeCore.AeStrings[164], StringComparison.Ordinal)) return AeyJ5z.Ae2vWW;
            else if (value.Equals(aeCore.AeStrings[165], StringComparison.Ordinal)) return AeyJ5z.Ae6vQx;
            else if (value.Equals(aeCore.AeStrings[166], StringComparison.Ordinal)) return AeyJ5z.Ae3xQ3g;
            else return AeyJ5z.AeqG5ky;
        }

        /// <summary>
        /// Parses string to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static AeyQ1g AeVJj(string value)
        {
            if (string.IsNullOrEmpty(value)) return AeyQ1g.AeqG5ky;
            else if (value.Equals(aeCore.AeStrings[139], StringComparison.Ordinal)) return AeyQ1g.Ae0qbyZ;
            else if (value.Equals(aeCore.AeStrings[151], StringComparison.Ordinal)) return AeyQ1g.AeQQ7jW;
            else if (value.Equals(aeCore.AeStrings[167], StringComparison.Ordinal)) return AeyQ1g.Ae1g1k9x;
            else if (value.Equals(aeCore.AeStrings[168], StringComparison.Ordinal)) return AeyQ1g.Aexq5w;
            else if (value.Equals(aeCore.AeStrings[169], StringComparison.Ordinal)) return AeyQ1g.Ae6qJXw;
            else if (value.Equals(aeCore.AeStrings[170], StringComparison.Ordinal)) return AeyQ1g.AeKYz;
            else return AeyQ1g.AeqG5ky;
        }

        /// <summary>
        /// Parses string to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static AewYy Ae7bV6j(string value)
        {
            if (string.IsNullOrEmpty(value)) return AewYy.AeqG5ky;
            else if (value.Equals(aeCore.AeStrings[139], StringComparison.Ordinal)) return AewYy.Ae0qbyZ;
            else if (value.Equals(aeCore.AeStrings[151], StringComparison.Ordinal)) return AewYy.AeQQ7jW;
            else if (value.Equals(aeCore.AeStrings[171], StringComparison.Ordinal)) return AewYy.Aeq1bbW;
            else if (value.Equals(aeCore.AeStrings[172], StringComparison.Ordinal)) return AewYy.AeqWzj;
            else if (value.Equals(aeCore.AeStrings[173], StringComparison.Ordinal)) return AewYy.Aebkk;
            else if (value.Equals(aeCore.AeStrings[174], StringComparison.Ordinal)) return AewYy.AeY5qk;
            else if (value.Equals(aeCore.AeStrings[175], StringComparison.Ordinal)) return AewYy.Ae3yW8g;
            else if (value.Equals(aeCore.AeStrings[176], StringComparison.Ordinal)) return AewYy.Ae0q7vJ0q;
            else return AewYy.AeqG5ky;
        }

        /// <summary>
        /// Parses string prefix to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static AeyQQ Ae7vq5g(string value)
        {
            if (string.IsNullOrEmpty(value)) return AeyQQ.AeqG5ky;
            else if (value.StartsWith(aeCore.AeStrings[177], StringComparison.Ordinal)) return AeyQQ.AeqjKQ;
            else if (value.StartsWith(aeCore.AeStrings[178], StringComparison.Ordinal)) return AeyQQ.AeQ2z8jX;
            else if (value.StartsWith(aeCore.AeStrings[179], StringComparison.Ordinal)) return AeyQQ.Aeqj0kZ;
            else if (value.StartsWith(aeCore.AeStrings[180], StringComparison.Ordinal)) return AeyQQ.AeQZJq;
            else if (value.StartsWith(aeCore.AeStrings[181], StringComparison.Ordinal)) return AeyQQ.Aew0yB;
            else if (value.StartsWith(aeCore.AeStrings[182], StringComparison.Ordinal)) return AeyQQ.AeQZJ4z;
            else if (value.StartsWith(aeCore.AeStrings[183], StringComparison.Ordinal)) return AeyQQ.AeQ9j1xx;
            else if (value.StartsWith(aeCore.AeStrings[184], StringComparison.Ordinal)) return AeyQQ.AeQ6zqV;
            else if (value.StartsWith(aeCore.AeStrings[185], StringComparison.Ordinal)) return AeyQQ.AeQJXj;
            else return AeyQQ.AeqG5ky;
        }

        /// <summary>
        /// Parses string prefix to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static Ae1qJ6wZ AeGvX(string value)
        {
            if (string.IsNullOrEmpty(value)) return Ae1qJ6wZ.AeqG5ky;
            else if (value.StartsWith(aeCore.AeStrings[186], StringComparison.Ordinal)) return Ae1qJ6wZ.Ae0j7zW0v;
            else if (value.StartsWith(aeCore.AeStrings[187], StringComparison.Ordinal)) return Ae1qJ6wZ.Ae5qG7vj;
            else if (value.StartsWith(aeCore.AeStrings[188], StringComparison.Ordinal)) return Ae1qJ6wZ.AeQ7v9jz;
            else if (value.StartsWith(aeCore.AeStrings[189], StringComparison.Ordinal)) return Ae1qJ6wZ.AeQwzY;
            else if (value.StartsWith(aeCore.AeStrings[190], StringComparison.Ordinal)) return Ae1qJ6wZ.Ae1q7v0jW;
            else if (value.StartsWith(aeCore.AeStrings[191], StringComparison.Ordinal)) return Ae1qJ6wZ.AeQGvx;
            else return Ae1qJ6wZ.AeqG5ky;
        }

        /// <summary>
        /// Parses string to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static AebQV AekQ5w(string value)
        {
            if (string.IsNullOrEmpty(value)) return AebQV.AeqG5ky;
            else if (value.Equals(aeCore.AeStrings[103], StringComparison.Ordinal)) return AebQV.Aeqw3qq;
            else if (value.Equals(aeCore.AeStrings[104], StringComparison.Ordinal)) return AebQV.AeqjVZ;
            else if (value.Equals(aeCore.AeStrings[105], StringComparison.Ordinal)) return AebQV.Aeqx7wx;
            else if (value.Equals(aeCore.AeStrings[106], StringComparison.Ordinal)) return AebQV.AeQzJK;
            else if (value.StartsWith(aeCore.AeStrings[107], StringComparison.Ordinal)) return AebQV.AeqJkJ;
            else if (value.Equals(aeCore.AeStrings[108], StringComparison.Ordinal)) return AebQV.AeqZJ2v;
            else if (value.Equals(aeCore.AeStrings[109], StringComparison.Ordinal)) return AebQV.Ae2qxWk;
            else if (value.Equals(aeCore.AeStrings[110], StringComparison.Ordinal)) return AebQV.AeqxY2k;
            else if (value.Equals(aeCore.AeStrings[111], StringComparison.Ordinal)) return AebQV.AeQ6zQy;
            else if (value.Equals(aeCore.AeStrings[112], StringComparison.Ordinal)) return AebQV.Ae3q9jxy;
            else if (value.Equals(aeCore.AeStrings[113], StringComparison.Ordinal)) return AebQV.Ae3qz4qG;
            else if (value.Equals(aeCore.AeStrings[114], StringComparison.Ordinal)) return AebQV.AeqXyV;
            else return AebQV.AeqG5ky;
        }

        /// <summary>
        /// Parses string to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static AeY0yw AevgZ(string value)
        {
            if (string.IsNullOrEmpty(value)) return AeY0yw.AeqG5ky;
            else if (value.Equals(aeCore.AeStrings[192], StringComparison.Ordinal)) return AeY0yw.AeQwzV;
            else if (value.Equals(aeCore.AeStrings[193], StringComparison.Ordinal)) return AeY0yw.Aew2yj;
            else if (value.Equals(aeCore.AeStrings[194], StringComparison.Ordinal)) return AeY0yw.Ae0gk2j;
            else if (value.Equals(aeCore.AeStrings[195], StringComparison.Ordinal)) return AeY0yw.Aeq8g2k5j;
            else if (value.Equals(aeCore.AeStrings[196], StringComparison.Ordinal)) return AeY0yw.AegkK;
            else if (value.Equals(aeCore.AeStrings[197], StringComparison.Ordinal)) return AeY0yw.AeQzqW;
            else if (value.StartsWith(aeCore.AeStrings[198], StringComparison.Ordinal)) return AeY0yw.AejzwK;
            else if (value.Equals(aeCore.AeStrings[199], StringComparison.Ordinal)) return AeY0yw.AeqVjj;
            else if (value.Equals(aeCore.AeStrings[200], StringComparison.Ordinal)) return AeY0yw.Ae5qxWq;
            else if (value.Equals(aeCore.AeStrings[201], StringComparison.Ordinal)) return AeY0yw.Ae9jzg2q;
            else if (value.Equals(aeCore.AeStrings[202], StringComparison.Ordinal)) return AeY0yw.Aeq0v3q8g;
            else if (value.Equals(aeCore.AeStrings[203], StringComparison.Ordinal)) return AeY0yw.Ae2q1w9z4x;
            else if (value.Equals(aeCore.AeStrings[204], StringComparison.Ordinal)) return AeY0yw.Aew5yq;
            else if (value.Equals(aeCore.AeStrings[205], StringComparison.Ordinal)) return AeY0yw.Aeq9zQK;
            else if (value.Equals(aeCore.AeStrings[206], StringComparison.Ordinal)) return AeY0yw.Aeq8b0y4x;
            else if (value.Equals(aeCore.AeStrings[207], StringComparison.Ordinal)) return AeY0yw.AeJzwW;
            else if (value.Equals(aeCore.AeStrings[208], StringComparison.Ordinal)) return AeY0yw.AeJzWg;
            else if (value.Equals(aeCore.AeStrings[209], StringComparison.Ordinal)) return AeY0yw.AeqVJK;
            else if (value.Equals(aeCore.AeStrings[210], StringComparison.Ordinal)) return AeY0yw.Ae3qv0j0x;
            else if (value.Equals(aeCore.AeStrings[211], StringComparison.Ordinal)) return AeY0yw.Ae5qX8y2q;
            else if (value.Equals(aeCore.AeStrings[212], StringComparison.Ordinal)) return AeY0yw.Aeq8bYj;
            else return AeY0yw.AeqG5ky;
        }

        /// <summary>
        /// Parses string to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static Ae7qVVv AeQ7q9xv(string value)
        {
            if (string.IsNullOrEmpty(value)) return Ae7qVVv.AeqG5ky;
            else if (value.Equals(aeCore.AeStrings[213], StringComparison.Ordinal)) return Ae7qVVv.Ae1jZwX;
            else if (value.Equals(aeCore.AeStrings[214], StringComparison.Ordinal)) return Ae7qVVv.AeQxwj;
            else if (value.Equals(aeCore.AeStrings[215], StringComparison.Ordinal)) return Ae7qVVv.Aeqz3jJ;
            else if (value.Equals(aeCore.AeStrings[216], StringComparison.Ordinal)) return Ae7qVVv.AeqX3yb;
            else if (value.Equals(aeCore.AeStrings[217], StringComparison.Ordinal)) return Ae7qVVv.AeQ1bB7g;
            else if (value.Equals(aeCore.AeStrings[218], StringComparison.Ordinal)) return Ae7qVVv.AeQJX4k;
            else if (value.StartsWith(aeCore.AeStrings[219], StringComparison.Ordinal)) return Ae7qVVv.Ae3qBYQ;
            else if (value.Equals(aeCore.AeStrings[220], StringComparison.Ordinal)) return Ae7qVVv.AeQ0j0xB;
            else if (value.Equals(aeCore.AeStrings[202], StringComparison.Ordinal)) return Ae7qVVv.Aeq0v3q8g;
            else if (value.Equals(aeCore.AeStrings[203], StringComparison.Ordinal)) return Ae7qVVv.Ae2q1w9z4x;
            else if (value.Equals(aeCore.AeStrings[209], StringComparison.Ordinal)) return Ae7qVVv.AeqVJK;
            else if (value.Equals(aeCore.AeStrings[210], StringComparison.Ordinal)) return Ae7qVVv.Ae3qv0j0x;
            else if (value.Equals(aeCore.AeStrings[201], StringComparison.Ordinal)) return Ae7qVVv.Ae9jzg2q;
            else if (value.Equals(aeCore.AeStrings[221], StringComparison.Ordinal)) return Ae7qVVv.AeQ0xBg;
            else return Ae7qVVv.AeqG5ky;
        }

        /// <summary>
        /// Parses string to corresponding class enum.
        /// </summary>
        /// <param name="value">String value</param>
        /// <returns>Corresponding enum value</returns>
        public static Aej2k7b AeJw1z(string value)
        {
            if (string.IsNullOrEmpty(value)) return Aej2k7b.AeqG5ky;
            else if (value.Equals(aeCore.AeStrings[222], StringComparison.Ordinal)) return Aej2k7b.AeqV6jV;
            else if (value.Equals(aeCore.AeStrings[223], StringComparison.Ordinal)) return Aej2k7b.AeQwZB;
            else if (value.Equals(aeCore.AeStrings[224], StringComparison.Ordinal)) return Aej2k7b.AeQgKQ;
            else if (value.Equals(aeCore.AeStrings[225], StringComparison.Ordinal)) return Aej2k7b.Ae2qWQ4j;
            else if (value.Equals(aeCore.AeStrings[226], StringComparison.Ordinal)) return Aej2k7b.Ae5qXYX;
            else if (value.Equals(aeCore.AeStrings[227], StringComparison.Ordinal)) return Aej2k7b.Aeqby1k;
            else if (value.Equals(aeCore.AeStrings[228], StringComparison.Ordinal)) return Aej2k7b.Aeq0xWZ;
            else if (value.Equals(aeCore.AeStrings[229], StringComparison.Ordinal)) return Aej2k7b.Ae6qwQy;
            else return Aej2k7b.AeqG5ky;
        }
        // The number of scripts run without error.
        internal int Ae5q9y9v;
        internal Task<string> ParseMSCode(List<string> commands, bool stopOnError, CancellationTokenSource cts) => Ae9jyB(commands, stopOnError, cts);
        /// <summary>
        /// Executes a list of script commands in order.
        /// </summary>
        /// <param name="commands">String list of commands to be executed</param>
        /// <param name="stopOnError">Flag passed on to each command's execution</param>
        /// <param name="cts">Cancellation token to stop execution</param>
        /// <returns>Error code. If null or string empty normal execution; otherwise aborted execution</returns>
        internal async Task<string> Ae9jyB(List<string> commands, bool stopOnError, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested) return null;
            
            string err = null;

            if (string.IsNullOrEmpty(err))
            {
                if (commands == null || commands.Count == 0)
                {
                    err = aeCore.AeStrings[0];
                }
                else
                {

                    if (!Ae6qXJV.ContainsKey("ᴁ Current Table")) Ae6qXJV.Add("ᴁ Current Table", new aeTable(this));

                    foreach (string cmd in commands)
                    {
                        if (cts.IsCancellationRequested) 
                        {
                            Aekw7x();
                            err = aeCore.AeStrings[0];
                            break;
                        }

                        if (string.IsNullOrEmpty(cmd)) continue;

                        if (cmd.StartsWith(aeCore.AeStrings[230], StringComparison.OrdinalIgnoreCase))
                        {
                            err = Ae7qGxW(cmd.Substring(aeCore.AeStrings[230].Length));
                        }
                        else if (cmd.StartsWith(aeCore.AeStrings[87], StringComparison.OrdinalIgnoreCase))
                        {

                            string commandText = cmd.Substring(aeCore.AeStrings[87].Length);
                            
                            // Run the command on a background thread
                            try 
                            {
                                err = await Task.Run(async () => 
                                {
                                    return await AeKyj(commandText, stopOnError, cts);
                                }); 
                            }
                            catch(Exception ex)
                            {
                                err = "!" + ex?.Message;
                            }


                            if (cts.IsCancellationRequested && string.IsNullOrEmpty(err))
                            {
                                err = aeCore.AeStrings[0];
                            }

                            Aekw7x();
                            if (!string.IsNullOrEmpty(err)) break;
                        }
                        else if (cmd.StartsWith("FUNCTION ", StringComparison.OrdinalIgnoreCase))
                        {
                            Aekw7x();

                            string commandText = cmd.Substring("FUNCTION ".Length);
                            
                            Ae5q1bQ1g.AeReadyFlag(aeCore.AeStrings[231] + commandText);
                        }
                        else
                        {
                            err = aeCore.AeStrings[232];
                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(err))
                    {
                        Ae5q9y9v++;
                    }
                    else
                    {
                        Aekw7x();
                    }
                }
            }
            return err;
        }
    }
}
