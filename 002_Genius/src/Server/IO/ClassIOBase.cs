using System;
using System.Collections.Generic;

namespace Server.IO
{
    /// <summary>
    /// An input / output device of the script. Its parameters come as "Name=Value" strings;
    /// IOSend answers an empty array after a write and null on an unknown command or a failure.
    /// </summary>
    public abstract class ClassIOBase
    {
        protected InterfaceIO _interfaceIO = null;
        protected string _IOName = null;
        protected Dictionary<string, string> _parameters = new Dictionary<string, string>();

        public void IOSetup(InterfaceIO InterfaceIO, string IOName)
        {
            _interfaceIO = InterfaceIO;
            _IOName = IOName;
        }

        /// <summary>
        /// Strings without '=' are skipped; the value is everything after the first '='.
        /// </summary>
        public void IOParameters(string[] Params)
        {
            foreach (string param in Params)
            {
                int pos = param == null ? -1 : param.IndexOf('=');
                if (pos > 0)
                {
                    _parameters[param.Substring(0, pos).Trim()] = param.Substring(pos + 1).Trim();
                }
            }
        }

        public abstract bool IOInit();
        public abstract bool IODestroy();
        public abstract string[] IOSend(string[] Params);

        public static List<String> getAvailableIOs()
        {
            return new List<String> { ClassIOTimer.getType(), ClassIOConsole.getType(), ClassIOModbus.getType(), ClassIOEMail.getType(), ClassIOFile.getType() };
        }

        /// <summary>
        /// The parameters an IO type takes, by name; null for an unknown type.
        /// </summary>
        public static Dictionary<String, Type> getParametersForType(string IOType)
        {
            if (IOType == ClassIOTimer.getType())
            {
                return new Dictionary<String, Type> { { "Interval", typeof(int) } };
            }
            if (IOType == ClassIOConsole.getType())
            {
                return new Dictionary<String, Type>();
            }
            if (IOType == ClassIOModbus.getType())
            {
                return new Dictionary<String, Type> { { "IP", typeof(string) }, { "Port", typeof(int) } };
            }
            if (IOType == ClassIOEMail.getType())
            {
                return new Dictionary<String, Type> { { "Host", typeof(string) }, { "Port", typeof(int) }, { "From", typeof(string) }, { "To", typeof(string) }, { "User", typeof(string) }, { "Password", typeof(string) } };
            }
            if (IOType == ClassIOFile.getType())
            {
                return new Dictionary<String, Type> { { "Path", typeof(string) } };
            }
            return null;
        }
    }
}
