/*
 * Packs a file into one byte block for transfer: a 4-byte header length, an ASCII header
 * "FileLength:<n>\r\nFilename:<name>\r\n", then the file bytes. Serialize sets HeaderStr and
 * FileLength as side effects, and ClassTCP_Helper embeds the block as a packet payload that
 * ProcessFileHeader later parses.
 */
using System;

namespace Genius.TCP
{
    public sealed class ClassTCPPacketFile
    {
        public string HeaderStr { get; private set; }
        public string FileName;
        public double FileLength;

        public ClassTCPPacketFile()
        {

        }

        public byte[] Serialize(bool serializeFile)
        {
            try
            {
                byte[] buffer = null;
                byte[] FileBytes = null;

                // With serializeFile false nothing is read and FileLength keeps its current value,
                // 0 on a fresh instance, so the block holds just the length prefix and the header.
                if (FileName != null && serializeFile == true)
                {
                    FileBytes = System.IO.File.ReadAllBytes(FileName);
                    FileLength = FileBytes.Length;
                }

                String header = "FileLength:" + FileLength.ToString() + "\r\nFilename:" + FileName + "\r\n";
                this.HeaderStr = header;
                // Example: 3 bytes named "a.bin" give the 30-character header
                // "FileLength:3\r\nFilename:a.bin\r\n" and a 37-byte buffer; any exception, such
                // as a missing file, ends in the null return.
                buffer = new byte[(int)(header.Length + FileLength + 4)];
                Array.Copy(BitConverter.GetBytes(header.Length), 0, buffer, 0, 4);
                Array.Copy(System.Text.Encoding.ASCII.GetBytes(header), 0, buffer, 4, System.Text.Encoding.ASCII.GetBytes(header).Length);

                if (serializeFile == true)
                    Array.Copy(FileBytes, 0, buffer, 4 + System.Text.Encoding.ASCII.GetBytes(header).Length, (int)this.FileLength);

                return (buffer);
            }
            catch (Exception ex)
            {
                return (null);
            }
        }

    }
}
