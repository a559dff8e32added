// Stand-in for Microsoft.Deployment.WindowsInstaller's Database and View: reads a real .msi's tables through msitools' msiinfo.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// Only ReadOnly is defined here; the real DatabaseOpenMode also has Transact, Direct, Create
    /// and CreateDirect.
    /// </summary>
    public enum DatabaseOpenMode { ReadOnly = 0 }

    public class Database : IDisposable
    {
        public Database(string filePath, DatabaseOpenMode openMode)
        {
            if (!System.IO.File.Exists(filePath)) throw new System.IO.FileNotFoundException(filePath);
            FilePath = filePath;
        }

        public string FilePath { get; }

        /// <summary>Takes "SELECT columns FROM table [WHERE column = ?]".</summary>
        public View OpenView(string sql) => new View(this, sql);

        /// <summary>A table's rows, from `msiinfo export`: column names, types and key lines first, then one tab-separated line a row.</summary>
        internal List<Dictionary<string, string>> ReadTable(string table)
        {
            var info = new ProcessStartInfo("msiinfo", $"export \"{FilePath}\" {table}") { UseShellExecute = false, RedirectStandardOutput = true };
            string[] lines;
            using (var process = Process.Start(info))
            {
                lines = process.StandardOutput.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                process.WaitForExit();
                if (process.ExitCode != 0) throw new InvalidOperationException($"msiinfo could not export table {table}");
            }
            var columns = lines[0].Split('\t');
            return lines.Skip(3).Select(line => line.Split('\t'))
                .Select(values => columns.Select((c, i) => (c, v: i < values.Length ? values[i] : "")).ToDictionary(x => x.c, x => x.v))
                .ToList();
        }

        /// <summary>
        /// Does nothing here, whereas the real Database closes its installer database handle.
        /// </summary>
        public void Dispose() { }
    }

    public class View : IDisposable
    {
        private readonly Database _database;
        private readonly string[] _columns;
        private readonly string _table;
        private readonly string _whereColumn;
        private Queue<Record> _rows;

        internal View(Database database, string sql)
        {
            var match = Regex.Match(sql, @"^\s*SELECT\s+(.+?)\s+FROM\s+`?(\w+)`?(?:\s+WHERE\s+`?(\w+)`?\s*=\s*\?)?\s*$", RegexOptions.IgnoreCase);
            if (!match.Success) throw new NotSupportedException(sql);
            _database = database;
            _columns = match.Groups[1].Value.Split(',').Select(c => c.Trim().Trim('`')).ToArray();
            _table = match.Groups[2].Value;
            _whereColumn = match.Groups[3].Success ? match.Groups[3].Value : null;
        }

        public void Execute(Record executeParams = null)
        {
            var rows = _database.ReadTable(_table).Where(r => _whereColumn == null || r[_whereColumn] == executeParams.GetString(1));
            _rows = new Queue<Record>(rows.Select(r => new Record(_columns.Select(c => (object)r[c]).ToArray())));
        }

        public Record Fetch() => _rows != null && _rows.Count > 0 ? _rows.Dequeue() : null;

        public void Dispose() { }
    }
}
