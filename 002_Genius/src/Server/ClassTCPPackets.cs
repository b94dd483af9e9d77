/*
 * Static helpers for payload contents: UTF-8 conversion of strings in both directions, and packing
 * a file into one byte array and unpacking it back to disk. The packed layout is a 4-byte name
 * length, the UTF-8 file name without directories, a 4-byte data length, and then the file bytes.
 * Lengths use BitConverter's machine byte order, and saveFileBytes reads back this same layout.
 */
using System;
using System.Text;

namespace Server
{
    class ClassTCPPackets
    {
        /// <summary>
        /// In both overloads a null argument gives null; callers treat a null result as nothing to
        /// send or print.
        /// </summary>
        public static byte[] parseMsg(String Msg)
        {
            if (Msg != null)
            {
                return Encoding.UTF8.GetBytes(Msg);
            }
            return null;
        }

        public static String parseMsg(byte[] Msg)
        {
            if (Msg != null)
            {
                return Encoding.UTF8.GetString(Msg);
            }
            return null;
        }

        /// <summary>
        /// Returns null when the path is null or names no existing file. Example: "dir/a.txt"
        /// holding 3 bytes packs to 4 + 5 + 4 + 3 = 16 bytes, and only "a.txt" is stored as the
        /// name. The whole file is read into memory.
        /// </summary>
        public static byte[] getFileBytes(String FilePath)
        {
            if (FilePath == null)
            {
                Console.WriteLine("ClassTCPPackets::sendString: Cannot send, FilePath is null!");
                return null;
            }

            if (!System.IO.File.Exists(FilePath))
            {
                Console.WriteLine("ClassTCPPackets::sendString: Cannot send, File does not exist!");
                return null;
            }

            String name = System.IO.Path.GetFileName(FilePath);
            byte[] name_bytes = Encoding.UTF8.GetBytes(name);
            byte[] name_length_bytes_data = BitConverter.GetBytes(name_bytes.Length);

            byte[] file_data = System.IO.File.ReadAllBytes(FilePath);
            byte[] data_length_bytes = BitConverter.GetBytes(file_data.Length);

            byte[] total_bytes = new byte[name_length_bytes_data.Length + name_bytes.Length + data_length_bytes.Length + file_data.Length];

            int locDest = 0;
            // write filename length
            Array.Copy(name_length_bytes_data, 0, total_bytes, locDest, name_length_bytes_data.Length);
            locDest += name_length_bytes_data.Length;

            // write filename
            Array.Copy(name_bytes, 0, total_bytes, locDest, name_bytes.Length);
            locDest += name_bytes.Length;

            // write file size
            Array.Copy(data_length_bytes, 0, total_bytes, locDest, data_length_bytes.Length);
            locDest += data_length_bytes.Length;

            // write file data
            Array.Copy(file_data, 0, total_bytes, locDest, file_data.Length);

            return total_bytes;
        }

        /// <summary>
        /// Writes the data to a file of the stored name in the current working directory, replacing
        /// any existing file of that name. The lengths are taken from the payload itself; a payload
        /// shorter than they claim makes Array.Copy throw, and the exception goes to the caller.
        /// </summary>
        public static bool saveFileBytes(byte[] FileBytes)
        {
            int loc_src = 0;
            byte[] name_length_bytes_data = new byte[4];
            // get data of filename length
            Array.Copy(FileBytes, loc_src, name_length_bytes_data, 0, 4);
            loc_src += 4;
            // convert bytes into length int
            int nameLength = BitConverter.ToInt32(name_length_bytes_data, 0);
            byte[] name_bytes = new byte[nameLength];
            // get data of filename
            Array.Copy(FileBytes, loc_src, name_bytes, 0, nameLength);
            loc_src += nameLength;
            // convert bytes into name
            String outFilePath = System.IO.Path.GetFileName(System.Text.Encoding.UTF8.GetString(name_bytes));
            if (String.IsNullOrEmpty(outFilePath) || outFilePath == "." || outFilePath == "..")
            {
                Console.WriteLine("ClassTCPPackets::saveFileBytes: Cannot save, invalid file name!");
                return false;
            }
            byte[] file_size_bytes = new byte[4];
            // get data of file size
            Array.Copy(FileBytes, loc_src, file_size_bytes, 0, 4);
            loc_src += 4;
            // convert bytes into length int
            int file_size = BitConverter.ToInt32(file_size_bytes, 0);
            byte[] file_data = new byte[file_size];
            // get data of file data
            Array.Copy(FileBytes, loc_src, file_data, 0, file_size);

            // write data to file
            System.IO.File.WriteAllBytes(outFilePath, file_data);
            return true;
        }
    }
}
