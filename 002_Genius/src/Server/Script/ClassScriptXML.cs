using System;
using System.IO;

namespace Server.Script
{
    /// <summary>
    /// A text template for the script: loaded from a file, its keys replaced by values, and the
    /// filled text saved to another file.
    /// </summary>
    public class ClassScriptXML
    {
        private string _text = null;

        public bool loadTemplate(string FilePath)
        {
            try
            {
                _text = File.ReadAllText(FilePath);
                return true;
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassScriptXML.loadTemplate", 891, ConsoleColor.Red, ex, true);
                return false;
            }
        }

        /// <summary>
        /// False when no template is loaded or the key is empty.
        /// </summary>
        public bool replace(string Key, string Value)
        {
            if (_text == null || String.IsNullOrEmpty(Key))
            {
                return false;
            }
            _text = _text.Replace(Key, Value);
            return true;
        }

        public bool save(string FilePath)
        {
            try
            {
                if (_text == null)
                {
                    return false;
                }
                File.WriteAllText(FilePath, _text);
                return true;
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassScriptXML.save", 891, ConsoleColor.Red, ex, true);
                return false;
            }
        }
    }
}
