using System;
using System.Threading;

namespace Server.IO
{
    /// <summary>
    /// Input only: triggers the script every Interval milliseconds with the count of ticks since
    /// IOInit.
    /// </summary>
    public class ClassIOTimer : ClassIOBase
    {
        private Timer _timer = null;
        private long _ticks = 0;

        public static string getType()
        {
            return "Timer";
        }

        public override bool IOInit()
        {
            int interval;
            if (_timer != null || !_parameters.ContainsKey("Interval") || !int.TryParse(_parameters["Interval"], out interval) || interval <= 0)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassIOTimer.IOInit " + _IOName + ": running already or no valid Interval", 891, ConsoleColor.Red, true);
                return false;
            }
            _ticks = 0;
            _timer = new Timer((state) => _interfaceIO?.trigger(_IOName, Interlocked.Increment(ref _ticks).ToString()), null, interval, interval);
            return true;
        }

        /// <summary>
        /// Does not wait for a tick that is running, which may be waiting for the script itself.
        /// </summary>
        public override bool IODestroy()
        {
            if (_timer == null)
            {
                return false;
            }
            _timer.Dispose();
            _timer = null;
            return true;
        }

        public override string[] IOSend(string[] Params)
        {
            return null;
        }
    }
}
