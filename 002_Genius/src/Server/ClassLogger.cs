using System;
using System.IO;

namespace Server
{
    /// <summary>
    /// Writes every message as one line to the console in its colour and appends the same line to
    /// server.log in the working directory.
    /// </summary>
    public sealed class ClassLogger
    {
        public const int MY_LOG_ERR = 891;
        public const int MY_LOG_FLOW = 888;

        private static readonly object _padlock = new object();
        private static ClassLogger _instance = null;

        private ClassLogger()
        {
        }

        public static ClassLogger Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_padlock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ClassLogger();
                        }
                    }
                }
                return _instance;
            }
        }

        public void OutputConsoleAndFile(string Message, ConsoleColor Color)
        {
            OutputConsoleAndFile(Message, 0, Color);
        }

        public void OutputConsoleAndFile(string Message, int Code, bool ToFile)
        {
            OutputConsoleAndFile(Message, Code, ConsoleColor.Gray, null, ToFile);
        }

        public void OutputConsoleAndFile(string Message, int Code, ConsoleColor Color, bool ToFile)
        {
            OutputConsoleAndFile(Message, Code, Color, null, ToFile);
        }

        /// <summary>
        /// The line carries the time, the code and, where one is given, the exception's text.
        /// ToFile false keeps the line out of the log file.
        /// </summary>
        public void OutputConsoleAndFile(string Message, int Code = 0, ConsoleColor Color = ConsoleColor.Gray, Exception Ex = null, bool ToFile = true)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + Code + "] " + Message + (Ex != null ? " | " + Ex : "");
            lock (_padlock)
            {
                try
                {
                    Console.ForegroundColor = Color;
                    Console.WriteLine(line);
                    Console.ResetColor();
                    if (ToFile)
                    {
                        File.AppendAllText(Path.Combine(Settings.Default.working_dir, "server.log"), line + Environment.NewLine);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ClassLogger.OutputConsoleAndFile: " + e.Message);
                }
            }
        }
    }
}
