using System.Collections.Generic;

namespace Genius.TCP
{
    /// <summary>
    /// Transfer form of one script function: parameters maps each parameter name to its type name.
    /// </summary>
    public class ScriptMethod
    {
        public string methodName;
        public Dictionary<string, string> parameters;
        public string returnType;
        public string description;
        public string example;
    }
}
