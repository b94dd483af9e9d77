using System;
using System.Threading;

namespace Server.IO
{
    /// <summary>
    /// Triggers the script with each line read from standard input; IOSend writes its arguments as
    /// one line to standard output.
    /// </summary>
    public class ClassIOConsole : ClassIOBase
    {
        private Thread _threadRead = null;
        private bool _threadReadShouldStop = false;

        public static string getType()
        {
            return "Console";
        }

        /// <summary>
        /// The reading thread ends at the end of the input, or with the first line after IODestroy.
        /// </summary>
        public override bool IOInit()
        {
            if (_threadRead != null && _threadRead.IsAlive)
            {
                return false;
            }
            _threadReadShouldStop = false;
            _threadRead = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null && !_threadReadShouldStop)
                {
                    _interfaceIO?.trigger(_IOName, line);
                }
            });
            _threadRead.IsBackground = true;
            _threadRead.Start();
            return true;
        }

        public override bool IODestroy()
        {
            _threadReadShouldStop = true;
            return true;
        }

        public override string[] IOSend(string[] Params)
        {
            Console.WriteLine(String.Join(" ", Params));
            return new string[0];
        }
    }
}
