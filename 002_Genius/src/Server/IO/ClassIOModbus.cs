/*
 * Owns one Dalberen.VCModbusCLI client from IOInit until IODestroy and turns the script's string
 * commands into its typed reads and writes. Numbers are parsed and printed in the invariant
 * culture, so floats use a dot as the decimal separator whatever the machine's locale. Any
 * exception inside IOSend is logged and answered with null.
 */
using System;
using System.Globalization;

namespace Server.IO
{
    /// <summary>
    /// A Modbus TCP device at IP and Port. IOSend(command, address[, value]) with the commands
    /// readBool, readShort, readFloat, writeBool, writeShort and writeFloat; a read answers the
    /// value, and 0 or false when the read fails.
    /// </summary>
    public class ClassIOModbus : ClassIOBase
    {
        private Dalberen.VCModbusCLI _modbus = null;

        public static string getType()
        {
            return "Modbus";
        }

        public override bool IOInit()
        {
            int port;
            // A second IOInit without IODestroy in between is refused, so an open client is never
            // replaced.
            if (_modbus != null || !_parameters.ContainsKey("IP") || !_parameters.ContainsKey("Port") || !int.TryParse(_parameters["Port"], out port))
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassIOModbus.IOInit " + _IOName + ": running already or no valid IP and Port", 891, ConsoleColor.Red, true);
                return false;
            }
            _modbus = new Dalberen.VCModbusCLI(_parameters["IP"], port);
            // The client stays stored even when connect fails, so a later IOInit is refused until
            // IODestroy releases it.
            return _modbus.connect();
        }

        public override bool IODestroy()
        {
            if (_modbus == null)
            {
                return false;
            }
            _modbus.disconnect();
            _modbus.Dispose();
            _modbus = null;
            return true;
        }

        public override string[] IOSend(string[] Params)
        {
            try
            {
                if (_modbus == null || Params.Length < 2)
                {
                    return null;
                }
                // The address is parsed in the current culture; anything that is not an int throws
                // and is answered with null.
                int address = int.Parse(Params[1]);
                CultureInfo inv = CultureInfo.InvariantCulture;
                switch (Params[0])
                {
                    case "readBool":
                        // bool.ToString gives "True" or "False", which bool.Parse accepts back for
                        // writeBool.
                        return new string[] { _modbus.readBool(address, false).ToString() };
                    case "readShort":
                        return new string[] { _modbus.readShort(address, 0).ToString(inv) };
                    case "readFloat":
                        // For example readFloat at address 5 holding 1.5 answers {"1.5"}.
                        return new string[] { _modbus.readFloat(address, 0f).ToString(inv) };
                    case "writeBool":
                        // Writes need the value in Params[2]; leaving it out throws, is logged and
                        // answers null.
                        _modbus.writeBool(address, bool.Parse(Params[2]));
                        return new string[0];
                    case "writeShort":
                        _modbus.writeShort(address, short.Parse(Params[2], inv));
                        return new string[0];
                    case "writeFloat":
                        _modbus.writeFloat(address, float.Parse(Params[2], inv));
                        return new string[0];
                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassIOModbus.IOSend " + _IOName, 891, ConsoleColor.Red, ex, true);
                return null;
            }
        }
    }
}
