using System;

namespace Genius.TCP
{
    /// <summary>
    /// Envelope for every JSON packet. On receive, TranferJSONObj is first parsed as generic JSON
    /// and then replaced by a typed object chosen from Type.
    /// </summary>
    public class ClassTCPStructureJSON
    {
        public ClassTCPPacketTypeJSON.PacketTypeJSON Type { get; set; }  //PacketTypeJSON - See ClassTCPPacketTypeJSON
        public int Error_code { get; set; }
        public string Message { get; set; }
        public bool SimpleStatus { get; set; }
        public int SimpleTag { get; set; }
        public int TranferIDStructure { get; set; }
        public Object TranferJSONObj { get; set; } //  This is the genius server return object where object can be any data(structure) you want.
        public ClassTCPPacketTypeServerCommands.ServerCommands ServerCommand;
    }
}
