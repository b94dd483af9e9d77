/*
 * Values for the Type property of the JSON envelope; ProcessJSON picks the payload class from it.
 * The hex and decimal literals form one gapless run from 1 to 21.
 */
namespace Genius.TCP
{
    public class ClassTCPPacketTypeJSON
    {

        public enum PacketTypeJSON
        {
            PcInfo = 0x00001,
            IOs = 0x00002,
            IOSingle = 0x00003,
            UNKNOW = 0x00004,
            StreamInit = 0x00005,
            StreamStart = 0x00006,
            StreamInitAndStart = 0x00007,
            StreamStop = 0x00008,
            StreamStopAndDestroy = 0x00009,
            StreamDestroy = 10,
            StreamParameterSet = 11,
            StreamIsSarted = 12,
            Devices = 13,
            DeviceParameterGet = 14,
            DeviceParameterSet = 15,
            DeviceParameterStartGet = 16,
            Message = 17,
            CommandServer = 18,
            CommandClient = 19,
            FileTransferInfo = 20,
            GetLUAFunctions = 21,
        }

    }
}
