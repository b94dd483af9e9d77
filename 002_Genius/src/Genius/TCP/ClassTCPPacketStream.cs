/*
 * Lays out one packet: byte 0 version, byte 1 flags, bytes 2–3 type, 4–5 command, 6–9 payload
 * length, payload from byte 10. The buffer is never under 1024 bytes, so short packets end in zero
 * padding and readers use the length field to find where the payload stops.
 */
using System;

namespace Genius.TCP
{
    public sealed class ClassTCPPacketStream
    {
        public byte ProtocolVersion = 0x01; // 1 byte
        public byte Flags; // 1 byte;
        public byte Split; // 1 byte;
        public ClassTCPPacketType.PacketType Type; // 2 byte;
        public ClassTCPPacketTypeServerCommands.ServerCommands Command; // 2;
        public byte[] Data; //4 byte data length

        private int _bufferSize = 1024;

        public ClassTCPPacketStream()
        {
            this.Data = new byte[0];
        }

        public byte[] Serialize()
        {
            try
            {
                // Example: a 20-byte payload fits the 1024-byte default; a 2000-byte payload needs
                // 2000 + 10 = 2010.
                byte[] buffer = new byte[_bufferSize];

                if (Data != null)
                    if (Data.Length + 10 > _bufferSize)
                        buffer = new byte[Data.Length + 10];

                buffer[0] = this.ProtocolVersion;
                buffer[1] = this.Flags;
                // BitConverter writes in machine byte order; copying 2 of its 4 bytes keeps the
                // low half on a little-endian machine, so only values up to 65535 fit.
                Array.Copy(BitConverter.GetBytes((int)this.Type), 0, buffer, 2, 2);
                Array.Copy(BitConverter.GetBytes((int)this.Command), 0, buffer, 4, 2);
                Array.Copy(BitConverter.GetBytes(Data.Length), 0, buffer, 6, 4);
                Array.Copy(this.Data, 0, buffer, 10, Data.Length);

                return (buffer);
            }
            catch (Exception ex)
            {
                return (null);
            }
        }

    }
}
