/*
 * Builds outgoing packets and parses incoming ones. To send, a GetPacketStreamForSend overload
 * fills a ClassTCPPacketStream, _Router picks a builder by packet type, and _PacketGen sets Data
 * to JSON text or a ClassTCPPacketFile block before the stream serializes. To receive, ProcessMsg,
 * ProcessJSON and ProcessFileHeader read the payload length at offset 6 and the payload from
 * offset 10; ProcessJSON then retypes its payload by Type and hands CommandServer replies to
 * _processServerCommad. SerializeFile is the only state and is read only while building file
 * packets. Failures are caught and return null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace Genius.TCP
{
    public class ClassTCP_Helper
    {
        /// <summary>
        /// When true, file-transfer packets include the file's bytes; when false they carry only
        /// the header, whose FileLength is 0 because _PacketGen uses a fresh ClassTCPPacketFile
        /// each time.
        /// </summary>
        public bool SerializeFile = false;


        /// <summary>
        /// Overload for file transfers: Msg_FileName is the path to send and Command stays 0. Given
        /// the JSON type instead, no object is passed on, so the payload becomes the text "null".
        /// </summary>
        public byte[] GetPacketStreamForSend(ClassTCPPacketType.PacketType packetType, string Msg_FileName)
        {
            try
            {
                ClassTCPPacketStream packetStream = new ClassTCPPacketStream();
                packetStream.ProtocolVersion = 0x01;
                packetStream.Type = packetType;

                byte[] serializedTake = _Router(packetStream, Msg_FileName);

                return serializedTake;
            }
            catch (Exception ex)
            {
                return (null);
            }
        }

        /// <summary>
        /// Overload for JSON messages: the envelope is serialized as the payload and Command stays
        /// 0.
        /// </summary>
        public byte[] GetPacketStreamForSend(ClassTCPPacketType.PacketType packetType, ClassTCPStructureJSON JsonObj)
        {
            try
            {
                ClassTCPPacketStream packetStream = new ClassTCPPacketStream();
                packetStream.ProtocolVersion = 0x01;
                packetStream.Type = packetType;

                byte[] serializedTake = _Router(packetStream, null, JsonObj);

                return serializedTake;
            }
            catch (Exception ex)
            {
                return (null);
            }
        }

        /// <summary>
        /// Overload for bare commands; no name or object is passed on. Example on a little-endian
        /// machine: (JSON, GetIOs) gives type bytes 01 00, command bytes 05 00, length 04 00 00 00
        /// and payload "null", zero-padded to 1024 bytes.
        /// </summary>
        public byte[] GetPacketStreamForSend(ClassTCPPacketType.PacketType packetType, ClassTCPPacketTypeServerCommands.ServerCommands Command)
        {
            try
            {
                ClassTCPPacketStream packetStream = new ClassTCPPacketStream();
                packetStream.ProtocolVersion = 0x01;
                packetStream.Type = packetType;
                packetStream.Command = Command;

                byte[] serializedTake = _Router(packetStream);

                return serializedTake;
            }
            catch (Exception ex)
            {
                return (null);
            }
        }

        /// <summary>
        /// Picks the payload builder from packet.Type; the optional arguments only pass through to
        /// _PacketGen.
        /// </summary>
        private byte[] _Router(ClassTCPPacketStream packet, string Msg_FileName = null, ClassTCPStructureJSON JsonObj = null)
        {
            try
            {
                byte[] packedTake = null;

                switch (packet.Type)
                {
                    case ClassTCPPacketType.PacketType.JSON:
                        packedTake = _PacketGen(packet, null, JsonObj);
                        break;

                    case ClassTCPPacketType.PacketType.FileTransfer:
                        packedTake = _PacketGen(packet, Msg_FileName);
                        break;

                    // Any other type value leaves packedTake null, so the caller receives null.
                    default:
                        break;
                }

                return (packedTake);
            }
            catch (Exception ex)
            {
                return (null);
            }
        }

        /// <summary>
        /// Fills packet.Data for the packet's type and returns the serialized packet; the passed
        /// packet's Data is changed in place.
        /// </summary>
        private byte[] _PacketGen(ClassTCPPacketStream packet, string Msg_FileName = null, ClassTCPStructureJSON JsonObj = null)
        {
            try
            {
                // Starts as the full argument so a null or empty name passes on unchanged.
                string shortFileName = Msg_FileName;

                //Text
                if (!String.IsNullOrEmpty(Msg_FileName))
                {
                    // For FileTransfer this Data is replaced below, and the JSON route passes no
                    // name, so on the paths from _Router this branch matters only for
                    // shortFileName.
                    packet.Data = System.Text.Encoding.ASCII.GetBytes(Msg_FileName);
                    // Example: "C:/data/a.bin" becomes "a.bin", so only the bare name goes into
                    // the file header.
                    shortFileName = System.IO.Path.GetFileName(Msg_FileName);
                }

                //FileTransfer
                if (packet.Type == ClassTCPPacketType.PacketType.FileTransfer)
                {
                    ClassTCPPacketFile fileStream = new ClassTCPPacketFile();
                    fileStream.FileName = shortFileName;
                    // With SerializeFile true the block reads the file by this bare name, which
                    // File.ReadAllBytes resolves against the current directory. A null block from
                    // Serialize makes packet.Serialize throw internally and return null.
                    packet.Data = fileStream.Serialize(SerializeFile);
                }

                //JSON
                if (packet.Type == ClassTCPPacketType.PacketType.JSON)
                {
                    // JsonConvert.SerializeObject(null) yields "null", so a missing object still
                    // produces a 4-byte payload.
                    string jsonString = JsonConvert.SerializeObject(JsonObj);
                    // ASCII encoding replaces each non-ASCII character with '?'.
                    packet.Data = System.Text.Encoding.ASCII.GetBytes(jsonString);
                }

                // The result is at least 1024 bytes long.
                return packet.Serialize();
            }
            catch (Exception ex)
            {
                return (null);
            }
        }

        /// <summary>
        /// Reads a text payload from a buffer laid out by ClassTCPPacketStream.Serialize. Each byte
        /// becomes one char, so multi-byte UTF-8 text comes out as separate characters. A buffer
        /// shorter than 10 plus the length throws and yields null.
        /// </summary>
        public string ProcessMsg(byte[] DataBuffer)
        {
            try
            {
                // Bytes 6–9 hold the payload length; e.g. 05 00 00 00 means bytes 10–14 are read.
                int Lng = BitConverter.ToInt32(DataBuffer, 6);
                StringBuilder O = new StringBuilder();
                for (int i = 0; i < Lng; i++)
                {
                    char S = (char)DataBuffer[i + 10];
                    O.Append(S);
                }
                return O.ToString();
            }
            catch (Exception ex)
            {
                return (null);
            }
        }

        /// <summary>
        /// Parses a JSON packet into a ClassTCPStructureJSON whose TranferJSONObj is replaced by an
        /// instance of the class matching Type, or by null. A null envelope, such as payload
        /// "null", is returned as null.
        /// </summary>
        public ClassTCPStructureJSON ProcessJSON(byte[] DataBuffer)
        {
            try
            {
                byte[] arrTemp = new byte[4];

                //Get Data of Length because data payload can equal HEADER_BUFFERSIZE, or be much greater, or less
                for (int i = 0; i < 4; i++)
                {
                    arrTemp[i] = DataBuffer[6 + i];
                }

                // Same value ProcessMsg reads with BitConverter.ToInt32 at offset 6.
                int Lng = BitConverter.ToInt32(arrTemp, 0);

                StringBuilder O = new StringBuilder();
                object tranferJSONObj = null;
                for (int i = 0; i < Lng; i++)
                {
                    char S = (char)DataBuffer[i + 10];
                    O.Append(S);
                }

                // Json.NET fills the object-typed TranferJSONObj with a JToken; its ToString gives
                // back the JSON text that each case deserializes again into a concrete class.
                ClassTCPStructureJSON classJsonResult = JsonConvert.DeserializeObject<ClassTCPStructureJSON>(O.ToString());

                if (classJsonResult != null)
                {
                    // If TranferJSONObj is null on a case that calls ToString, the exception makes
                    // the whole method return null.
                    switch (classJsonResult.Type)
                    {
                        case ClassTCPPacketTypeJSON.PacketTypeJSON.PcInfo:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_PC>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        case ClassTCPPacketTypeJSON.PacketTypeJSON.IOs:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_IOs>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        case ClassTCPPacketTypeJSON.PacketTypeJSON.IOSingle:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_IOSinlge>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        // Devices, the three DeviceParameter types and all Stream types share
                        // ClassTCPStructureJSON_TF_Devices.
                        case ClassTCPPacketTypeJSON.PacketTypeJSON.Devices:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_Devices>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        case ClassTCPPacketTypeJSON.PacketTypeJSON.DeviceParameterGet:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_Devices>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        case ClassTCPPacketTypeJSON.PacketTypeJSON.DeviceParameterSet:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_Devices>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        case ClassTCPPacketTypeJSON.PacketTypeJSON.DeviceParameterStartGet:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_Devices>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        case ClassTCPPacketTypeJSON.PacketTypeJSON.StreamInit:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_Devices>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        case ClassTCPPacketTypeJSON.PacketTypeJSON.StreamStart:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_Devices>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        case ClassTCPPacketTypeJSON.PacketTypeJSON.StreamStop:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_Devices>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        case ClassTCPPacketTypeJSON.PacketTypeJSON.StreamInitAndStart:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_Devices>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        case ClassTCPPacketTypeJSON.PacketTypeJSON.StreamStopAndDestroy:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_Devices>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        case ClassTCPPacketTypeJSON.PacketTypeJSON.StreamDestroy:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_Devices>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        case ClassTCPPacketTypeJSON.PacketTypeJSON.StreamIsSarted:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_Devices>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        case ClassTCPPacketTypeJSON.PacketTypeJSON.StreamParameterSet:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_Devices>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        // _processServerCommad maps only three commands, so other CommandServer
                        // replies end with a null payload.
                        case ClassTCPPacketTypeJSON.PacketTypeJSON.CommandServer:
                            // This JSON structure is used by too many commands, therefore this separated function.
                            tranferJSONObj = _processServerCommad(classJsonResult);
                            break;

                        case ClassTCPPacketTypeJSON.PacketTypeJSON.FileTransferInfo:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_FileTransferInfo>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        case ClassTCPPacketTypeJSON.PacketTypeJSON.GetLUAFunctions:
                            tranferJSONObj = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_LUAFunctions>(classJsonResult.TranferJSONObj.ToString());
                            break;

                        // Reached by UNKNOW, Message, CommandClient and undefined numbers; their
                        // payload is dropped.
                        default:
                            tranferJSONObj = null;
                            break;
                    }

                    // Callers cast TranferJSONObj to the class implied by Type, e.g.
                    // ClassTCPStructureJSON_TF_PC for PcInfo.
                    classJsonResult.TranferJSONObj = tranferJSONObj;
                    return (classJsonResult);
                }
                else
                    return (classJsonResult);
            }
            catch (Exception ex)
            {
                return (null);
            }
        }

        /// <summary>
        /// Extracts the file name from a FileTransfer packet. The payload starts at byte 10 with
        /// ClassTCPPacketFile's own 4-byte header length, so the header text begins at byte 14.
        /// </summary>
        public string ProcessFileHeader(byte[] DataBuffer)
        {
            try
            {
                StringBuilder O = new StringBuilder();
                // The header length is the 4-byte value at offset 10.
                int Lng = BitConverter.ToInt32(DataBuffer, 10);
                // Example: length 30 reads "FileLength:3\r\nFilename:a.bin\r\n" from bytes 14–43.
                for (int i = 0; i < Lng; i++)
                {
                    char S = (char)DataBuffer[i + 14];
                    O.Append(S);
                }

                // The final "\r\n" leaves a trailing empty token, which has no colon and is
                // skipped.
                string[] tokens = O.ToString().Split(new string[] { "\r\n" }, StringSplitOptions.None);
                Dictionary<string, string> headers = new Dictionary<string, string>();

                // Splits at the first colon only, so "Filename:C:/x" gives key "Filename" and
                // value "C:/x"; a repeated key makes Add throw and the method return null.
                foreach (string S in tokens)
                    if (S.Contains(":"))
                        headers.Add(S.Substring(0, S.IndexOf(":")), S.Substring(S.IndexOf(":") + 1));

                // Convert.ToInt32 throws on a value that isn't an integer string, sending the
                // method to its null return.
                int lngFile = Convert.ToInt32(headers["FileLength"]);
                // A header without "Filename" throws KeyNotFoundException, which also yields null.
                return (headers["Filename"]);
            }
            catch (Exception ex)
            {
                return (null);
            }
        }

        /// <summary>
        /// Turns the payload of a CommandServer reply into a typed object chosen by ServerCommand.
        /// GetServerPCInfos, GetIOs and GetAvailableDeviceTypes produce objects; every other
        /// command, a null envelope or a null payload gives null.
        /// </summary>
        public object _processServerCommad(ClassTCPStructureJSON classJsonResult)
        {
            try
            {
                object dataObject = null;

                if (classJsonResult != null)
                    if (classJsonResult.TranferJSONObj != null)
                        switch (classJsonResult.ServerCommand)
                        {
                            // These commands leave dataObject null.
                            case ClassTCPPacketTypeServerCommands.ServerCommands.Test:
                                break;

                            case ClassTCPPacketTypeServerCommands.ServerCommands.Trigger:
                                break;

                            case ClassTCPPacketTypeServerCommands.ServerCommands.ObserverClient:
                                break;

                            case ClassTCPPacketTypeServerCommands.ServerCommands.ScriptDestroy:
                                break;

                            case ClassTCPPacketTypeServerCommands.ServerCommands.ScriptStart:
                                break;

                            case ClassTCPPacketTypeServerCommands.ServerCommands.GetServerPCInfos:
                                dataObject = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_PC>(classJsonResult.TranferJSONObj.ToString());
                                break;

                            case ClassTCPPacketTypeServerCommands.ServerCommands.GetIOs:
                                dataObject = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_IOs>(classJsonResult.TranferJSONObj.ToString());
                                break;

                            case ClassTCPPacketTypeServerCommands.ServerCommands.GetAvailableDeviceTypes:
                                dataObject = JsonConvert.DeserializeObject<ClassTCPStructureJSON_TF_Devices>(classJsonResult.TranferJSONObj.ToString());
                                break;

                            default:
                                break;


                        }

                return (dataObject);
            }
            catch (Exception ex)
            {
                return (null);
            }
        }

    }
}
