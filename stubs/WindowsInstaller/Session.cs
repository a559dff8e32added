// Stand-in for Microsoft.Deployment.WindowsInstaller (Windows Installer's DTF): the session a custom action runs in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller
{
    public enum InstallMessage { FatalExit = 0, Error = 0x01000000, Warning = 0x02000000, User = 0x03000000, Info = 0x04000000, ActionStart = 0x08000000, ActionData = 0x09000000, Progress = 0x0A000000 }

    public enum MessageResult { None = 0, OK = 1 }

    public enum ActionResult { Success, Failure, UserExit, SkipRemainingActions, NotExecuted }

    public class Session
    {
        private readonly IDictionary<string, string> _properties;
        private readonly TextWriter _output;

        public Session(IDictionary<string, string> properties, TextWriter output)
        {
            _properties = properties;
            _output = output;
        }

        public string this[string property]
        {
            get => _properties.TryGetValue(property, out var value) ? value : "";
            set => _properties[property] = value;
        }

        public CustomActionData CustomActionData => new CustomActionData(this["CustomActionData"]);

        public void Log(string msg) => _output.WriteLine("log: " + msg);

        /// <summary>
        /// Always returns OK here and only writes the type and record to the output; the real
        /// Session hands the message to the installer, whose answer can also be Cancel, Yes, No and
        /// others.
        /// </summary>
        public MessageResult Message(InstallMessage messageType, Record record)
        {
            _output.WriteLine($"{messageType}: {record}");
            return MessageResult.OK;
        }
    }

    /// <summary>KEY=VALUE pairs separated by ';' (";;" stands for a ';' in a value), as an installer hands them to a deferred action.</summary>
    public class CustomActionData : Dictionary<string, string>
    {
        public CustomActionData(string data)
        {
            foreach (var pair in (data ?? "").Replace(";;", "\0").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var at = pair.IndexOf('=');
                if (at > 0) this[pair.Substring(0, at)] = pair.Substring(at + 1).Replace("\0", ";");
            }
        }
    }

    public class Record : IDisposable
    {
        private readonly object[] _fields;

        public Record(int fieldCount) { _fields = new object[fieldCount + 1]; }

        public Record(params object[] fields) : this(fields.Length) { fields.CopyTo(_fields, 1); }

        public object this[int field]
        {
            get => _fields[field];
            set => _fields[field] = value;
        }

        public string GetString(int field) => _fields[field]?.ToString() ?? "";

        public override string ToString() => string.Join(" | ", _fields.Skip(1));

        public void Dispose() { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CustomActionAttribute : Attribute { }
}
