/*
 * Payload for IOs and GetIOs replies: a list of IO names.
 */
using System.Collections.Generic;

namespace Genius.TCP
{
    public class ClassTCPStructureJSON_TF_IOs
    {
        public List<string> IONames = new List<string>();
    }
}
