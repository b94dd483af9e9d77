/*
 * Keeps no open handle: each IOSend opens the file at Path anew, so IOInit only checks that Path
 * was given and IODestroy has nothing to release.
 */
using System;
using System.IO;

namespace Server.IO
{
    /// <summary>
    /// The file at Path: IOSend("write", text...) appends the texts as one line, IOSend("read")
    /// answers the file's lines.
    /// </summary>
    public class ClassIOFile : ClassIOBase
    {
        public static string getType()
        {
            return "File";
        }

        public override bool IOInit()
        {
            return _parameters.ContainsKey("Path");
        }

        public override bool IODestroy()
        {
            return true;
        }

        public override string[] IOSend(string[] Params)
        {
            try
            {
                if (!_parameters.ContainsKey("Path") || Params.Length == 0)
                {
                    return null;
                }
                if (Params[0] == "write")
                {
                    // Joining from index 1 drops the command word: {"write","a","b"} appends "a b"
                    // and a newline, and a bare "write" appends an empty line.
                    File.AppendAllText(_parameters["Path"], String.Join(" ", Params, 1, Params.Length - 1) + Environment.NewLine);
                    return new string[0];
                }
                if (Params[0] == "read")
                {
                    // A missing or unreadable file throws here and is answered with null by the
                    // catch.
                    return File.ReadAllLines(_parameters["Path"]);
                }
                // Any other command word answers null; the match is case-sensitive.
                return null;
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassIOFile.IOSend " + _IOName, 891, ConsoleColor.Red, ex, true);
                return null;
            }
        }
    }
}
