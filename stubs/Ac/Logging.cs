// Stand-in for the maker's Ac.Logging library: a log file writer and an in-memory trace.
using System;
using System.Collections.Generic;
using System.IO;

namespace Ac.Logging
{
    public class FileLog
    {
        private readonly string _path;

        public FileLog(string path) { _path = path; }

        public void WriteLine(string text)
        {
            lock (this) File.AppendAllText(_path, text + Environment.NewLine);
        }
    }

    public static class CommonMemLog
    {
        public static readonly List<string> Lines = new List<string>();

        public static void WriteLine(string text)
        {
            lock (Lines) Lines.Add(text);
        }
    }
}
