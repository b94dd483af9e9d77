/*
 * Payload for GetLUAFunctions replies: a list of ScriptMethod entries.
 */
using System.Collections.Generic;

namespace Genius.TCP
{
    public class ClassTCPStructureJSON_TF_LUAFunctions
    {
        public List<ScriptMethod> ListScriptMethods = new List<ScriptMethod>();
    }
}
