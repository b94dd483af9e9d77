/*
 * Payload for IOSingle replies: one IO name with string-keyed parameters.
 */
using System.Collections.Generic;

namespace Genius.TCP
{
    public class ClassTCPStructureJSON_TF_IOSinlge
    {
        public string IOName;
        public Dictionary<string, string> ParameterAsStr;
    }
}
