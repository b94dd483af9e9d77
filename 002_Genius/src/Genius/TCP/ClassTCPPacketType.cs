/*
 * Packet kinds stored in bytes 2–3 of each packet header.
 */
namespace Genius.TCP
{
    public class ClassTCPPacketType
    {
        public enum PacketType
        {
            JSON = 0x0001,
            FileTransfer = 0x0002,
        }
    }
}
