/*
 * Commands carried in packet header bytes 4–5 and in the envelope's ServerCommand field; values
 * run 1 to 11 without gaps.
 */
namespace Genius.TCP
{
    public class ClassTCPPacketTypeServerCommands
    {
        public enum ServerCommands
        {
            Test = 0x00001,
            Trigger = 0x00002,
            ObserverClient = 0x00003,
            GetServerPCInfos = 0x00004,
            GetIOs = 0x00005,
            GetAvailableDeviceTypes = 0x00006,
            ScriptDestroy= 0x00007,
            ScriptStart= 0x00008,
            ScriptDeletMainOSF= 0x00009,
            ProjectDelet= 10,
            GetLUAFunctions= 11,
        }
    }
}
