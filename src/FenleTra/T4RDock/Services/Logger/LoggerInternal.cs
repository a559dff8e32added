/*
 * Appends timestamped entries to one log file through an Ac.Logging.FileLog that is created on
 * first use and shared by every overload through the static Logging property. Each entry holds the
 * time, the text or exception, and a dashed separator line. Exception entries also carry a short
 * call chain built by ReadCallStack. Every write swallows its own exceptions, so logging never
 * fails the caller.
 */
using FenleTra.T4RDock.Services.Utils;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;


namespace FenleTra.T4RDock.Services.Logger
{
    public static class LoggerInternal
    {

        private static readonly string FilePath = ApplicationDataUtils.GetFileFullPath("LogT4BDock.txt", FileExistsAction.RemoveOlderLines);

        const string Brline = "------------------------------------------------------------------------------------------------------------------------";
        const string EmptyChars = "\t\t\t";

        private static Ac.Logging.FileLog Logging { get; set; }

        public enum LogMode
        {
            ErrorLog = 1
        }

        /// <summary>
        /// LogMode.ErrorLog has the value 1, so these overloads pass a stack depth of one frame.
        /// </summary>
        public static void WriteLine(string text, Exception ex, LogMode mode)
        {
            WriteLine(text, ex, (int)mode);
        }
        public static void WriteLine(Exception ex, LogMode mode)
        {
            WriteLine(ex, (int)mode);
        }

        /// <summary>
        /// Writes the text to the log file.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        public static void WriteLine(string text)
        {
            try
            {
                // Null or whitespace text writes nothing and does not create the log.
                if (string.IsNullOrWhiteSpace(text)) return;
                if (Logging == null)
                {
                    Logging = new Ac.Logging.FileLog(FilePath);
                }
                text = string.IsNullOrWhiteSpace(text) ? string.Empty : text + Environment.NewLine;
                // The entry is laid out as the time, a newline, the text with its own newline, a
                // blank line, the dashed line, and then two newlines.
                var format = string.Format("{3}{1}{0}{1}{2}{1}{1}", text, Environment.NewLine, Brline, DateTime.Now);
                if (string.IsNullOrWhiteSpace(format)) return;
                Logging.WriteLine(format);
            }
            catch { }

        }

        public static void WriteLine(string text, Exception ex, int stackTraceCount = 1)
        {
            try
            {
                if (Logging == null)
                {
                    Logging = new Ac.Logging.FileLog(FilePath);
                }
                // The entry is laid out as the time, then the text, then " : " with the call
                // chain, two tab groups, "EXCEPTION: " and ex.ToString(), and finally the dashed
                // line.
                var format = string.Format("{6}{1}{0}{1} : {5} {4}{4}EXCEPTION: {2}{1}{3}{1}{1}", text, Environment.NewLine,
                    ex, Brline, EmptyChars, ReadCallStack(stackTraceCount), DateTime.Now);
                if (string.IsNullOrWhiteSpace(format)) return;
                Logging.WriteLine(format);
            }
            catch { }
        }
        public static void WriteLine(Exception ex, int stackTraceCount = 1)
        {
            try
            {
                if (Logging == null)
                {
                    Logging = new Ac.Logging.FileLog(FilePath);
                }
                var format = string.Format("{5}{0}{4} {3}{3}EXCEPTION: {1}{0}{2}{0}{0}", Environment.NewLine,
                    ex, Brline, EmptyChars, ReadCallStack(stackTraceCount), DateTime.Now);
                if (string.IsNullOrWhiteSpace(format)) return;
                Logging.WriteLine(format);
            }
            catch { }
        }
        /// <summary>
        /// NoInlining keeps this method as frame 0. Frame 1 is then the WriteLine overload and
        /// frame 2 is its caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ReadCallStack(int no = 1)
        {
            string callStack = string.Empty;
            try
            {
                if (no == 0) return callStack;

                StackTrace t = new StackTrace();
                // Frames are read from the outermost requested one down to frame 2 and joined with
                // " --> ". For example, no = 2 reads frames 3 and then 2, giving "Outer() -->
                // Inner()". When no = 0, the result is an empty string.
                no = no + 1;
                for (int i = no; i > 1; i--)
                {
                    StackFrame frame = t.GetFrame(i);

                    callStack += i == no ? string.Format("{0}()", frame.GetMethod().Name) : string.Format(" --> {0}()", frame.GetMethod().Name);
                }
                return callStack;
            }
            catch
            {
                // A depth past the end of the stack makes GetFrame return null, and the resulting
                // exception ends up here.
                return "Failed to read Stack Trace";
            }
        }
    }

}
