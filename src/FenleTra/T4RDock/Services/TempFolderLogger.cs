/*
 * Appends plain text messages, one per line, to DockLog.xml in the temporary folder from
 * InputOutputUtils, creating the folder and file when needed. Write failures go to LoggerInternal
 * instead of being thrown.
 */
using FenleTra.T4RDock.Services.Logger;
using FenleTra.Utilities;
using System;
using System.IO;

namespace FenleTra.T4RDock.Services
{
    public static class TempFolderLogger
    {
        /// <summary>
        /// Computed once, when the class is first used, by appending the file name directly to the
        /// temporary path string.
        /// </summary>
        static string filePath = InputOutputUtils.GetTemporaryPath() + @"DockLog.xml";

        public static void Log(string message)
        {
            try
            {
                Directory.CreateDirectory(InputOutputUtils.GetTemporaryPath());
                if (!File.Exists(filePath))
                {
                    using (StreamWriter sw = File.CreateText(filePath))
                    {
                        sw.WriteLine(message); sw.Close();
                    }
                }
                else
                {
                    using (StreamWriter sw = File.AppendText(filePath))
                    {
                        sw.WriteLine(message); sw.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:3fe84a63-d995-4b9c-b961-e6fdf75b3df6\nUnexpected error occurred", ex);
            }
        }
    }
}
