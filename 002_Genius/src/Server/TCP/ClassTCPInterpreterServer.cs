/*
 * Routes packets that arrive at the TCP server and sends back the answers.
 * ReceivedInterpreterServer branches on the packet type. A FileTransfer payload goes to
 * _ProcessFileSave. A JSON payload is decoded by ClassTCP_Helper and handed to _ProcessServerJSON,
 * which switches on the envelope's Type; CommandServer packets go one level further, into
 * _ServerCommand's numeric switch. Most handlers read the request's TranferJSONObj, ask
 * ClassServerWorkflowManager.Instance for data or an action, write the result back into the same
 * envelope, serialise it and send it over the connection if it is still connected. The script and
 * file handlers share that manager's ScriptWait and InitScript flags. Each dispatcher and handler
 * catches and logs its own exceptions instead of rethrowing them.
 */
using Genius.TCP;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;

namespace Server.TCP
{
    /// <summary>
    /// Keeps no per-instance state: every handler is static and works only on its arguments and the
    /// workflow manager singleton. Instance gives a shared object, but the constructor is public,
    /// so a caller may also build its own instance, and it will route packets the same way.
    /// </summary>
    internal class ClassTCPInterpreterServer
    {
        /// <summary>
        /// Static lock object, so every thread creating the singleton locks on the same instance.
        /// </summary>
        private static readonly object _padlock = new Object();
        /// <summary>
        /// Stays null until the first read of Instance creates the object; after that it is never
        /// reassigned.
        /// </summary>
        private static ClassTCPInterpreterServer _instance = null;

        /// <summary>
        /// No fields are set up here, because the class holds no instance data.
        /// </summary>
        public ClassTCPInterpreterServer() { }

        ~ClassTCPInterpreterServer()
        {

        }
        /* Singelton */
        public static ClassTCPInterpreterServer Instance
        {
            // Lazily creates the one shared instance on first access with double-checked locking.
            get
            {
                // This first check lets every read after creation skip the lock entirely.
                if (_instance == null)
                {
                    // Serialises creation, so two threads that both saw null cannot each build an
                    // instance.
                    lock (_padlock)
                    {
                        // This second check is needed because a thread that waited on the lock may
                        // find that the thread ahead of it has already created the instance;
                        // without it, a second object would replace the first.
                        if (_instance == null)
                        {
                            // Runs at most once across all threads, because the lock and the
                            // recheck guard it.
                            _instance = new ClassTCPInterpreterServer();
                        }
                    }
                }
                // Returns the cached object. Outside the lock this read may happen at the same
                // time as creation, which is why the null test is repeated inside the lock.
                return _instance;
            }
        }

        /// <summary>
        /// Verarbeitung aller empfangen Packages
        /// </summary>
        public void ReceivedInterpreterServer(byte[] DataBuffer, ClassTCPPacketType.PacketType PTyp, Socket Socket = null, ClassTCPConnection Connection=null, ClassTCPDalberenServer classTCPDalberenServer = null)
        {
            // Entry point for one received packet. PTyp comes from the caller, which has already
            // framed the bytes. Socket, Connection and classTCPDalberenServer default to null.
            // Only JSON and FileTransfer are acted on. Any other value, including the enum's
            // default value, is only logged. For a JSON packet with a null Connection, the buffer
            // is decoded and then dropped with no log, because the handlers need that connection
            // to reply.
            try
            {
                // default(PacketType) is the enum's zero value. A packet whose type equals it is
                // treated as having no type and is logged at the bottom of this method instead of
                // being processed.
                if (PTyp != default(ClassTCPPacketType.PacketType))
                {
                    // A new helper is created for each packet. Here it only decodes the JSON; each
                    // handler creates its own helper to serialise its reply.
                    ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                    // The JSON path first turns DataBuffer into a ClassTCPStructureJSON with
                    // ProcessJSON. Only a non-null result with a non-null Connection is passed to
                    // _ProcessServerJSON, together with the socket and the server object that the
                    // handlers use to answer.
                    if (PTyp == ClassTCPPacketType.PacketType.JSON)
                    {
                        // Logged for every JSON packet, before it is decoded, so the entry appears
                        // even when decoding then fails or yields null.
                        ClassLogger.Instance.OutputConsoleAndFile("Client JSON Process # ", 234, true);
                        if (classTCP_Helper != null)
                        {
                            // Object JSON erzeugen
                            ClassTCPStructureJSON Tranfers = classTCP_Helper.ProcessJSON(DataBuffer);

                            // Ausgabe falls gewünsch, reagieren auf das empfangene Package
                            if (Connection != null)
                            {
                                // alles OK
                                if (Tranfers != null)
                                {
                                    // JSON Serverseitig verarbeiten
                                    _ProcessServerJSON(Socket, Tranfers, Connection, classTCPDalberenServer);
                                }
                                else
                                {
                                    // ProcessJSON returned null for this buffer, so nothing is
                                    // dispatched and the client gets no answer.
                                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter.ReceivedInterpreterServer  JSON Object NULL", 891, ConsoleColor.Red, true);
                                }
                            }
                        }
                        else
                        {
                            // This branch logs when the helper reference is null; the JSON buffer
                            // is not processed then.
                            ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter.ReceivedInterpreterServer  ClassTCP_Helper Object NULL", 891, ConsoleColor.Red, true);
                        }
                    }
                    else if (PTyp == ClassTCPPacketType.PacketType.FileTransfer)
                    {
                        // Process File Save (without JSON-Packets)
                        _ProcessFileSave(DataBuffer, Connection, classTCPDalberenServer);
                    }
                    else
                    {
                        // Reached for a type that is neither the default value, JSON nor
                        // FileTransfer. The packet is ignored apart from this log entry.
                        ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter.ReceivedInterpreterServer | PTyp = not definite ", 234, true);
                    }
                }
                else
                {
                    // The packet type equalled the enum's default value. No processing and no
                    // reply take place.
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter.ReceivedInterpreterServer | PTyp = NULL ", 234, true);
                }

            }
            catch (Exception excep)
            {
                // Catches whatever escapes decoding or dispatch and logs it with the exception
                // object, so a bad packet does not propagate out of this method.
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter.ReceivedInterpreterServer ", 891, ConsoleColor.Red, excep, true);
            }
        }

        // Verarbeitung des gesendeten Files
        private bool _ProcessFileSave(byte[] DataBuffer, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Writes the whole DataBuffer, without any JSON wrapper, as one file under
            // PathDownload. It then answers the client, restarts the workflow and, if configured,
            // extracts the file. The return value is true once the save succeeds, whether or not
            // extraction runs or works. For example, if the save succeeds, ExtractStraight is true
            // and ExtractProcessServer returns false, the inner if is skipped and the method still
            // returns true from the final branch. ReceivedInterpreterServer discards this result.
            try
            {
                // Speichern der empfangenen File im Server-Folder
                if (ClassFileManager.Instance.saveFileBytes(ClassFileManager.Instance.PathDownload, DataBuffer) == true)
                {
                    // Only reached after saveFileBytes reported success.
                    String _Text = "[] Reveived file...";
                    // After this log the FileTransferInfo reply is sent before
                    // ServerRestartProcess runs. So the client has already been told
                    // TransferSuccessful = true even if the restart or extraction that follows
                    // throws and this method returns false. ScriptWait is cleared after the
                    // restart call, so a waiting script is released only once the restart has been
                    // requested.
                    ClassLogger.Instance.OutputConsoleAndFile(_Text, 600, ConsoleColor.Blue, (Exception)null, true);

                    // Antwort an Client Senden
                    _ProcessFileTransferAnswer(null, null, Connection, classTCPDalberenServer);

                    // Stoppe die Scipt Funktion
                    ClassServerWorkflowManager.Instance.ServerRestartProcess();

                    // Script Wait auf False
                    ClassServerWorkflowManager.Instance.ScriptWait = false;

                    // Soll die File gleich entpackt werden
                    if (ClassServerWorkflowManager.Instance.Set_ExtractStraight == true)
                    {
                        // Extrahiert die Files
                        if (ClassFileManager.Instance.ExtractProcessServer(ClassFileManager.Instance.GetSaveByteFile()) == true)
                        {
                            // Scipt Restart
                            if (ClassServerWorkflowManager.Instance.InitScript == true)
                            {
                                // The restart status is set only when extraction succeeded and
                                // InitScript is still true. Handlers such as _ProcessScriptDestroy
                                // and _ProcessProjectDelet set InitScript to false, and after them
                                // no restart is flagged here.
                                ClassServerWorkflowManager.Instance.SetStatusScriptRestart(true);
                            }

                            // Extraction succeeded; the restart flag has been set only if
                            // InitScript was true.
                            return true;
                        }
                    }
                    else
                    {
                        // When ExtractStraight is off, the file stays saved in PathDownload
                        // without being unpacked, and only a warning is logged.
                        String _Text2 = "ServerConfig -> No ExtractStraight!";
                        // This warning omits the trailing true argument that the other log calls
                        // in this method pass.
                        ClassLogger.Instance.OutputConsoleAndFile(_Text2, 601, ConsoleColor.Yellow);
                    }

                    // Reached when extraction is disabled or when ExtractProcessServer returned
                    // false; both still count as a successful save.
                    return true;
                }

                // saveFileBytes failed. No reply is sent, no restart happens and ScriptWait is
                // left unchanged.
                return false;
            }
            catch (Exception excep)
            {
                // Logs any exception from saving, replying, restarting or extracting.
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessFileSave ", 891, ConsoleColor.Red, excep, true);
                // A caught exception always reports failure, even if the file was already saved
                // and the reply already sent.
                return false;
            }
            
        }

        // Verarbeitung der Client Kommandos 
        private static void _ServerCommand(Socket Socket, int command, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Handles the CommandServer sub-commands. command is TranfJson.ServerCommand cast to
            // int by _ProcessServerCommandJSON. For example, command 5 logs _Text5 and calls
            // _ProcessGetIOs, which replaces TranferJSONObj with the IO list and sends the
            // envelope back. Values outside 1 to 10, such as 0 or 11, reach the default case and
            // are only logged in red. A failure inside one case's handler is caught inside that
            // handler, not here.
            try
            {
                // One log message per command number, built on every call even though only one of
                // them is used.
                string _Text1 = "Client ServerCommand->  Test";
                string _Text2 = "Client ServerCommand->  Trigger";
                string _Text3 = "Client ServerCommand->  ObserverClient";
                string _Text4 = "Client ServerCommand->  GetServerPCInfos";
                string _Text5 = "Client ServerCommand->  GetIOs";
                string _Text6 = "Client ServerCommand->  GetAvailableDeviceTypes";
                string _Text7 = "Client ServerCommand->  ScriptDestroy";
                string _Text8 = "Client ServerCommand->  ScriptStart";
                string _Text9 = "Client ServerCommand->  ScriptDeletMainOSF";
                string _Text10 = "Client ServerCommand->  ScriptDeletFiles";
                string _Error = "ClassTCPSocketServerInterpreter._ServerCommand | command = not definite ";


                // Plain integer cases. The mapping from number to action lives only in this
                // switch, so the client must send exactly these values.
                switch (command)
                {
                    // Commands 1, 2 and 3 only write a log line; no handler runs and nothing is
                    // sent back to the client.
                    case 1:
                        ClassLogger.Instance.OutputConsoleAndFile(_Text1, 603, ConsoleColor.Magenta, true);

                        break;
                    case 2:
                        ClassLogger.Instance.OutputConsoleAndFile(_Text2, 604, ConsoleColor.Magenta, true);

                        break;
                    case 3:
                        ClassLogger.Instance.OutputConsoleAndFile(_Text3, 605, ConsoleColor.Magenta, true);

                        break;
                    // Command 4 sends the manager's PC information object back in the request
                    // envelope.
                    case 4:
                        ClassLogger.Instance.OutputConsoleAndFile(_Text4, 606, ConsoleColor.Magenta, true);
                        // PC Info Antwort zum Client senden
                        _ProcessServerJSON_PCinfo(Socket, TranfJson, Connection, classTCPDalberenServer);
                        break;
                    // Command 5 answers with every available IO name.
                    case 5:
                        ClassLogger.Instance.OutputConsoleAndFile(_Text5, 607, ConsoleColor.Magenta, true);
                        _ProcessGetIOs(Socket, TranfJson, Connection, classTCPDalberenServer);
                        break;
                    // Command 6 answers with the device types the server offers.
                    case 6:
                        ClassLogger.Instance.OutputConsoleAndFile(_Text6, 608, ConsoleColor.Magenta, true);
                        _ProcessGetAvailableDeviceTypes(Socket, TranfJson, Connection, classTCPDalberenServer);
                        break;
                    // Command 7 tears down the script manager and replies with SimpleStatus.
                    case 7:
                        ClassLogger.Instance.OutputConsoleAndFile(_Text7, 609, ConsoleColor.Magenta, true);
                        _ProcessScriptDestroy(Socket, TranfJson, Connection, classTCPDalberenServer);
                        break;
                    // Command 8 only clears ScriptWait; its handler sends no reply.
                    case 8:
                        ClassLogger.Instance.OutputConsoleAndFile(_Text8, 610, ConsoleColor.Magenta, true);
                        _ProcessScriptStart(Socket, TranfJson, Connection, classTCPDalberenServer);
                        break;
                    // Command 9 destroys the script manager and then deletes the main OSF,
                    // replying with SimpleStatus.
                    case 9:
                        ClassLogger.Instance.OutputConsoleAndFile(_Text9, 611, ConsoleColor.Magenta, true);
                        _ProcessScriptDeletMainOSF(Socket, TranfJson, Connection, classTCPDalberenServer);
                        break;
                    // Command 10 deletes the server project files through _ProcessProjectDelet;
                    // the log text for this command names the action ScriptDeletFiles.
                    case 10:
                        ClassLogger.Instance.OutputConsoleAndFile(_Text10, 612, ConsoleColor.Magenta, true);
                        _ProcessProjectDelet(Socket, TranfJson, Connection, classTCPDalberenServer);
                        break;
                    // The code passed to the logger is negative here, unlike the other cases.
                    default:
                        ClassLogger.Instance.OutputConsoleAndFile(_Error, -613, ConsoleColor.Red, true);
                        break;
                }
            }
            catch (Exception excep)
            {
                // Catches only failures from the logging or from the switch itself, since each
                // handler called here has its own catch.
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ServerCommand ", 891, ConsoleColor.Red, excep, true);
            }
        }

        // Verarbeitung des JSON packeten beim Server
        private static void _ProcessServerJSON(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Chooses a handler from the envelope's Type. Each handler receives the same envelope
            // object and usually changes it in place to build the answer. So the reply keeps the
            // request's Type and TranferIDStructure, and only the fields the handler fills change.
            try
            {
                if (TranfJson != null)
                {
                    // Tranfer JSON Paket Typ abfragen
                    int typ = (int)TranfJson.Type;
                    // The Type is compared as an int against each enum member cast to int, which
                    // picks the same case as switching on the enum itself. Types with no case
                    // here, for example IOs or FileTransferInfo, which this class only ever sends,
                    // fall to default.
                    switch (typ)
                    {
                        // (1) => test
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.PcInfo:
                            // PcInfo packets are not answered. Every property of the envelope is
                            // written to the console through TypeDescriptor reflection, for
                            // inspection.
                            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(TranfJson))
                            {
                                string name = descriptor.Name;
                                object value = descriptor.GetValue(TranfJson);
                                Console.WriteLine("Client JSONt-> {0} = {1}", name, value);
                            }
                            // Then every property of the nested transfer object is written the
                            // same way; both loops use Console.WriteLine directly rather than the
                            // logger.
                            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(TranfJson.TranferJSONObj))
                            {
                                string name = descriptor.Name;
                                object value = descriptor.GetValue(TranfJson.TranferJSONObj);
                                Console.WriteLine("Client JSONt TranferJSONObj-> {0} = {1}", name, value);
                            }
                            break;
                        // Looks up the parameter string for the single IO named in the request.
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.IOSingle:
                            _ProcessGetParameterFromTyp(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        // Devices requests return the devices connected for the requested
                        // DeviceType.
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.Devices:
                            _ProcessGetConnectedDevices(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        // The stream cases from here on form one pattern: each forwards the needed
                        // fields of a ClassTCPStructureJSON_TF_Devices object to one workflow
                        // manager call and writes the call's bool result into a matching flag.
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.StreamInit:
                            _ProcessStreamInit(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.StreamStart:
                            _ProcessStreamStart(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        // Init and start in a single call, using both the device fields and the
                        // network fields.
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.StreamInitAndStart:
                            _ProcessStreamInitAndStart(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.StreamStop:
                            _ProcessStreamStop(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        // The stream cases split the lifecycle into stop, destroy and a combined
                        // stop-and-destroy, each with its own result flag.
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.StreamDestroy:
                            _ProcessStreamDestroy(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.StreamStopAndDestroy:
                            _ProcessStreamStopAndDestroy(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        // Parameter update for an existing stream; only ListDevicePara is read.
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.StreamParameterSet:
                            _ProcessStreamParametersSet(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        // Queries whether the stream for the given device type and device is
                        // running.
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.StreamIsSarted:
                            _ProcessStreamIsStarted(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        // The three DeviceParameter cases share the transfer type; Get and
                        // StartGet overwrite ListDevicePara, while Set reads it.
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.DeviceParameterGet:
                            _ProcessDeviceParameterGet(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.DeviceParameterSet:
                            _ProcessDeviceParameterSet(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.DeviceParameterStartGet:
                            _ProcessDeviceParameterStartGet(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        // Server commands carry their action in ServerCommand and are handled by
                        // the numeric switch in _ServerCommand.
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.CommandServer:
                            _ProcessServerCommandJSON(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        // Messages are only logged; no answer is sent.
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.Message:
                            _ProcessMessage(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        // Answers with the script functions the workflow manager reports.
                        case (int)ClassTCPPacketTypeJSON.PacketTypeJSON.GetLUAFunctions:
                            _ProcessGetLUAFunctions(Response, TranfJson, Connection, classTCPDalberenServer);
                            break;
                        // An unknown Type is logged in yellow and the client gets no answer.
                        default:
                            ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessServerJSON |TranfJson = not definite ", 891, ConsoleColor.Yellow, true);
                            break;
                    }
                }
                else
                {
                    // Reached only when a null envelope is passed in; ReceivedInterpreterServer
                    // itself logs and skips a null decode result before calling here.
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessServerJSON |TranfJson = NULL ", 891, ConsoleColor.Yellow, true);
                }
            }
            catch (Exception excep)
            {
                // Catches exceptions that escape a handler's own try, such as those raised while
                // reading Type.
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessServerJSON ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* vorhandene Parameter von der Herzeller abrufen */
        private static void _ProcessGetParameterFromTyp(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Fills in the parameters of one IO and returns the envelope. The explicit cast throws
            // InvalidCastException if TranferJSONObj is some other non-null type; that lands in
            // the catch below and no reply is sent. A null object passes the cast, is logged, and
            // the unchanged envelope is still serialised and sent.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessGetParameterFromTyp";
                // The trailing true argument is passed to every log call in these handlers; its
                // effect is decided inside ClassLogger.
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // IO
                ClassTCPStructureJSON_TF_IOSinlge myClassStructureJSON_TF = (ClassTCPStructureJSON_TF_IOSinlge)TranfJson.TranferJSONObj;

                // Only a present transfer object gets ParameterAsStr. The lookup key is IOName as
                // the client sent it, so an unknown name yields whatever
                // GetDeviceParametersForType returns for it.
                if (myClassStructureJSON_TF != null)
                {
                    // Devices Attribute übergeben
                    myClassStructureJSON_TF.ParameterAsStr = ClassServerWorkflowManager.Instance.GetDeviceParametersForType(myClassStructureJSON_TF.IOName);
                }
                else
                {
                    // Logged only. Execution continues, so the client still receives an answer
                    // without parameters.
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessGetParameterFromTyp Transfer Object NULL", 891, ConsoleColor.Red, true);
                }

                // The whole envelope, including the changed nested object, is serialised as a JSON
                // packet, so the answer travels with the request's own Type and
                // TranferIDStructure.
                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    // Sent only while the connection reports itself connected; otherwise the
                    // prepared bytes are discarded without a log entry. The same call with the
                    // same char argument is used by every replying handler in this class.
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                // Catches cast, lookup, serialisation and send failures alike; in each case the
                // client gets no answer.
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessGetParameterFromTyp ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* verbundene Devices Abrufen */
        private static void _ProcessGetConnectedDevices(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Returns the devices connected for the requested type. GetDeviceConnected receives
            // DeviceType from the request, and the returned string array replaces DevicesConnected
            // in the same object. Everything else in the object is echoed back unchanged.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessGetConnectedDevices";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Devices
                ClassTCPStructureJSON_TF_Devices myClassStructureJSON_TF = (ClassTCPStructureJSON_TF_Devices)TranfJson.TranferJSONObj;

                // A null transfer object skips the lookup but still sends the envelope back, so
                // the client sees DevicesConnected with whatever value it sent.
                if (myClassStructureJSON_TF != null)
                {
                    // Devices Attribute übergeben
                    string[] _connectedDevices = ClassServerWorkflowManager.Instance.GetDeviceConnected(myClassStructureJSON_TF.DeviceType);

                    // The array returned by the manager is stored as is; an empty or null result
                    // is passed on to the client without checks.
                    myClassStructureJSON_TF.DevicesConnected = _connectedDevices;
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessGetConnectedDevices Transfer Object NULL", 891, ConsoleColor.Red, true);
                }

                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    // Same conditional send as the other handlers; a disconnected client loses
                    // this answer.
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessGetConnectedDevices ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* Initialisieren des Stream für eine Messung */
        private static void _ProcessStreamInit(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Prepares a measurement stream. DeviceType, DeviceConnected and ListDevicePara from
            // the request go to StreamInit, and the bool result is written to StreamInitOK. The
            // log text written by this handler names _ProcessGetConnectedDevices.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessGetConnectedDevices";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Devices
                ClassTCPStructureJSON_TF_Devices myClassStructureJSON_TF = (ClassTCPStructureJSON_TF_Devices)TranfJson.TranferJSONObj;

                // Without a transfer object StreamInit is not called and StreamInitOK keeps the
                // request's value.
                if (myClassStructureJSON_TF != null)
                {
                    // Devices Attribute übergeben
                    bool _streamDeviceReady = ClassServerWorkflowManager.Instance.StreamInit(myClassStructureJSON_TF.DeviceType, myClassStructureJSON_TF.DeviceConnected, myClassStructureJSON_TF.ListDevicePara);

                    // StreamInitOK reports exactly what StreamInit returned; the other fields are
                    // echoed back as received.
                    myClassStructureJSON_TF.StreamInitOK = _streamDeviceReady;
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessStreamInit Transfer Object NULL", 891, ConsoleColor.Red, true);
                }

                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    // The envelope is returned even when initialisation reported false, so the
                    // client reads the outcome from StreamInitOK.
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessStreamInit ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* Start den Stream für die Messung */
        private static void _ProcessStreamStart(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Starts streaming to a network target. Only MulticastAddress and Port are read; the
            // device fields are not passed, so StreamStart works with whatever stream the manager
            // holds.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessStreamStart";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Devices
                ClassTCPStructureJSON_TF_Devices myClassStructureJSON_TF = (ClassTCPStructureJSON_TF_Devices)TranfJson.TranferJSONObj;

                // A null transfer object means no start attempt; the answer still goes out.
                if (myClassStructureJSON_TF != null)
                {
                    // Devices Attribute übergeben
                    bool _streamStartOK = ClassServerWorkflowManager.Instance.StreamStart(myClassStructureJSON_TF.MulticastAddress, myClassStructureJSON_TF.Port);

                    // The client reads the outcome of the start from this flag.
                    myClassStructureJSON_TF.StreamStartOK = _streamStartOK;
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessStreamStart Transfer Object NULL", 891, ConsoleColor.Red, true);
                }

                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessStreamStart ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* Start den Stream und intialisiet diese mit den Parametern als Objekt */
        private static void _ProcessStreamInitAndStart(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Does init and start in one round trip: the device fields and the network fields all
            // go to StreamInitAndStart, and one flag reports the combined result, so the client
            // cannot tell which of the two steps failed.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessStreamInitAndStart";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Devices
                ClassTCPStructureJSON_TF_Devices myClassStructureJSON_TF = (ClassTCPStructureJSON_TF_Devices)TranfJson.TranferJSONObj;

                // No transfer object means neither step runs, yet an answer is still sent.
                if (myClassStructureJSON_TF != null)
                {
                    // Devices Attribute übergeben
                    bool _streamInitAndStartOK = ClassServerWorkflowManager.Instance.StreamInitAndStart(myClassStructureJSON_TF.DeviceType, myClassStructureJSON_TF.DeviceConnected, myClassStructureJSON_TF.ListDevicePara, myClassStructureJSON_TF.MulticastAddress, myClassStructureJSON_TF.Port);

                    // The combined flag is the only result the client receives for this request.
                    myClassStructureJSON_TF.StreamInitAndStartOK = _streamInitAndStartOK;
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessStreamInitAndStart Transfer Object NULL", 891, ConsoleColor.Red, true);
                }

                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessStreamInitAndStart ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* Stop den Stream. */
        private static void _ProcessStreamStop(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // StreamStop takes no arguments, so the transfer object only carries the result back.
            // If it is null the stop is not even attempted, although a reply is still sent.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessStreamStop";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Devices
                ClassTCPStructureJSON_TF_Devices myClassStructureJSON_TF = (ClassTCPStructureJSON_TF_Devices)TranfJson.TranferJSONObj;

                // The stop runs only when a Devices transfer object came with the request.
                if (myClassStructureJSON_TF != null)
                {
                    // Devices Attribute übergeben
                    bool _streamStopOK = ClassServerWorkflowManager.Instance.StreamStop();

                    // Any other fields the client sent are echoed back unchanged next to this
                    // flag.
                    myClassStructureJSON_TF.StreamStopOK = _streamStopOK;
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessStreamStop Transfer Object NULL", 891, ConsoleColor.Red, true);
                }

                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessStreamStop ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* Stop den Stream und destroyed diesen. */
        private static void _ProcessStreamStopAndDestroy(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Stops and destroys in one manager call; the client gets one combined flag,
            // StreamStopAndDestroyOK.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessStreamStopAndDestroy";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Devices
                ClassTCPStructureJSON_TF_Devices myClassStructureJSON_TF = (ClassTCPStructureJSON_TF_Devices)TranfJson.TranferJSONObj;

                // Like StreamStop, the argument-free call depends on the transfer object only for
                // reporting its result.
                if (myClassStructureJSON_TF != null)
                {
                    // Devices Attribute übergeben
                    bool _streamStopAndDestroyOK = ClassServerWorkflowManager.Instance.StreamStopAndDestroy();

                    // The single flag cannot say whether stop or destroy failed.
                    myClassStructureJSON_TF.StreamStopAndDestroyOK = _streamStopAndDestroyOK;
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessStreamStopAndDestroy Transfer Object NULL", 891, ConsoleColor.Red, true);
                }

                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessStreamStopAndDestroy ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* Destroyed den Stream. (nach stop)*/
        private static void _ProcessStreamDestroy(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Destroys the stream through an argument-free call and reports the outcome in
            // StreamDestroyOK. Its null-object log text names ClassTCPStructureJSON_TF_Devices
            // instead of this method.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessStreamDestroy";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Devices
                ClassTCPStructureJSON_TF_Devices myClassStructureJSON_TF = (ClassTCPStructureJSON_TF_Devices)TranfJson.TranferJSONObj;

                // The destroy runs only when the request carried a Devices transfer object.
                if (myClassStructureJSON_TF != null)
                {
                    // Devices Attribute übergeben
                    bool _streamDestroyOK = ClassServerWorkflowManager.Instance.StreamDestroy();

                    myClassStructureJSON_TF.StreamDestroyOK = _streamDestroyOK;
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter.ClassTCPStructureJSON_TF_Devices Transfer Object NULL", 891, ConsoleColor.Red, true);
                }

                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    // Sent whether the destroy succeeded or failed; the flag carries the outcome.
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }

            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessStreamDestroy ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* Parameter für den Stream übergeben */
        private static void _ProcessStreamParametersSet(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Passes the request's ListDevicePara to StreamParametersSet and reports success in
            // StreamParameterSetOK. The list itself is echoed back as received.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessStreamParametersSet";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Devices
                ClassTCPStructureJSON_TF_Devices myClassStructureJSON_TF = (ClassTCPStructureJSON_TF_Devices)TranfJson.TranferJSONObj;

                // Without a transfer object no parameters are applied, but the envelope is still
                // answered.
                if (myClassStructureJSON_TF != null)
                {
                    // Devices Attribute übergeben
                    bool _streamParametersSet = ClassServerWorkflowManager.Instance.StreamParametersSet(myClassStructureJSON_TF.ListDevicePara);

                    myClassStructureJSON_TF.StreamParameterSetOK = _streamParametersSet;
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessStreamParametersSet Transfer Object NULL", 891, ConsoleColor.Red, true);
                }

                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                // The method name in this exception log text does not read
                // _ProcessStreamParametersSet.
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessStreamDes_ProcessStreamParametersSettroy ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* Abfrage ob der Stream gestartet ist */
        private static void _ProcessStreamIsStarted(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Asks whether the stream for the given DeviceType and DeviceConnected is running; the
            // answer is written to StreamIsStarted and sent back.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessStreamIsStarted";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Devices
                ClassTCPStructureJSON_TF_Devices myClassStructureJSON_TF = (ClassTCPStructureJSON_TF_Devices)TranfJson.TranferJSONObj;

                // A null transfer object leaves StreamIsStarted unset and skips the query.
                if (myClassStructureJSON_TF != null)
                {
                    // Devices Attribute übergeben
                    bool _streamIsStarted = ClassServerWorkflowManager.Instance.StreamIsStarted(myClassStructureJSON_TF.DeviceType, myClassStructureJSON_TF.DeviceConnected);

                    // The value is whatever StreamIsStarted returns at this moment; the query
                    // changes no stream state.
                    myClassStructureJSON_TF.StreamIsStarted = _streamIsStarted;
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessStreamIsStarted Transfer Object NULL", 891, ConsoleColor.Red, true);
                }

                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessStreamIsStarted ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* Parameter auslesen */
        private static void _ProcessDeviceParameterGet(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Reads the current parameters of one device. The list returned by GetDeviceParameter
            // replaces ListDevicePara entirely, so any list the client sent is discarded, not
            // merged.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessDeviceParameterGet";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Devices
                ClassTCPStructureJSON_TF_Devices myClassStructureJSON_TF = (ClassTCPStructureJSON_TF_Devices)TranfJson.TranferJSONObj;

                // The query needs both DeviceType and DeviceConnected from the request.
                if (myClassStructureJSON_TF != null)
                {
                    // Devices Attribute übergeben
                    List<ClassTCPStructureJSON_TF_DevicesParameter> _DevicesParameter = ClassServerWorkflowManager.Instance.GetDeviceParameter(myClassStructureJSON_TF.DeviceType, myClassStructureJSON_TF.DeviceConnected);

                    // A null list from the manager is sent to the client as is.
                    myClassStructureJSON_TF.ListDevicePara = _DevicesParameter;
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessDeviceParameterGet Transfer Object NULL", 891, ConsoleColor.Red, true);
                }

                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessDeviceParameterGet ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* Parameter auslesen von einer Messung */
        private static void _ProcessDeviceParameterStartGet(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Same flow as _ProcessDeviceParameterGet, but the list comes from
            // GetDeviceParameterStart, and it likewise overwrites ListDevicePara completely.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessDeviceParameterStartGet";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Devices
                ClassTCPStructureJSON_TF_Devices myClassStructureJSON_TF = (ClassTCPStructureJSON_TF_Devices)TranfJson.TranferJSONObj;

                // Both DeviceType and DeviceConnected are again needed for the lookup.
                if (myClassStructureJSON_TF != null)
                {
                    // Devices Attribute übergeben
                    List<ClassTCPStructureJSON_TF_DevicesParameter> _DevicesParameter = ClassServerWorkflowManager.Instance.GetDeviceParameterStart(myClassStructureJSON_TF.DeviceType, myClassStructureJSON_TF.DeviceConnected);

                    myClassStructureJSON_TF.ListDevicePara = _DevicesParameter;
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessDeviceParameterStartGet Transfer Object NULL", 891, ConsoleColor.Red, true);
                }

                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessDeviceParameterStartGet ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* Parameter setzen */
        private static void _ProcessDeviceParameterSet(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Applies the client's ListDevicePara to the device named by DeviceType and
            // DeviceConnected. Only the bool result is written back, to DeviceParameterSetOK; the
            // list is echoed unchanged and not re-read from the device.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessDeviceParameterSet";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Devices
                ClassTCPStructureJSON_TF_Devices myClassStructureJSON_TF = (ClassTCPStructureJSON_TF_Devices)TranfJson.TranferJSONObj;

                // A missing transfer object means nothing is applied, and DeviceParameterSetOK
                // keeps the value the client sent.
                if (myClassStructureJSON_TF != null)
                {
                    // Devices Attribute übergeben
                    bool _ret = ClassServerWorkflowManager.Instance.SetDeviceParameter(myClassStructureJSON_TF.DeviceType, myClassStructureJSON_TF.DeviceConnected, myClassStructureJSON_TF.ListDevicePara);

                    // A false result is not logged here; the client must check this flag.
                    myClassStructureJSON_TF.DeviceParameterSetOK = _ret;
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessDeviceParameterSet Transfer Object NULL", 891, ConsoleColor.Red, true);
                }

                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessDeviceParameterSet ", 891, ConsoleColor.Red, excep, true);
            }
        }

        /* Verarbeitung der gesendete Server-Commands als JSON Packet */
        private static void _ProcessServerCommandJSON(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Casts ServerCommand to int and hands it to _ServerCommand. This handler sends
            // nothing itself; whether the client gets an answer depends on the command number.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessServerCommandJSON";
                // Logged before the command number is read, so it appears even for unknown
                // commands.
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Server Commands
                _ServerCommand(Response, (int)TranfJson.ServerCommand, TranfJson, Connection, classTCPDalberenServer);
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessServerCommandJSON ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* Verarbeitung der Messages */
        private static void _ProcessMessage(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Writes the client's text to the log and sends no answer.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessMessage";
                // The first log line names the handler, and the second carries the message text.
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);
                // Concatenating with a null Message yields the prefix alone, so a message-less
                // packet still logs without throwing.
                String _Text2 = "[SERVER] Resevie Massage: -> " + TranfJson.Message;
                ClassLogger.Instance.OutputConsoleAndFile(_Text2, 667, ConsoleColor.Blue, true);
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessMessage ", 891, ConsoleColor.Red, excep, true);
            }
        }

        /* Alle IONames abrufen vom Server */
        private static void _ProcessGetIOs(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Answers with every available IO name. A fresh IOs transfer object always replaces
            // whatever TranferJSONObj held. When no envelope is given, a new one of Type IOs is
            // built, so the method can answer a request or send the list on its own.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessGetIOs";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Built new on each call, so nothing from the request's transfer object survives
                // in the reply.
                ClassTCPStructureJSON_TF_IOs myClassStructureJSON_TF_IOs = new ClassTCPStructureJSON_TF_IOs();
                myClassStructureJSON_TF_IOs.IONames = ClassServerWorkflowManager.Instance.GetAvailableIOs();

                // The two branches differ only in whether the envelope, with its Type and ID,
                // comes from the request or is created here.
                if (TranfJson == null)
                {
                    TranfJson = new ClassTCPStructureJSON();
                    TranfJson.Type = ClassTCPPacketTypeJSON.PacketTypeJSON.IOs;
                    // Random.Next(500, 800) excludes the upper bound, so the ID is one of 500 to
                    // 799. A new Random is created on every call, and IDs are not checked against
                    // IDs in use.
                    TranfJson.TranferIDStructure = new Random().Next(500, 800);
                    TranfJson.TranferJSONObj = myClassStructureJSON_TF_IOs;
                }
                else
                {
                    // IO Attribute übergeben
                    TranfJson.TranferJSONObj = myClassStructureJSON_TF_IOs;
                }

                // When answering a request, the envelope keeps the request's Type, such as
                // CommandServer, but now carries an IOs transfer object.
                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessGetIOs ", 891, ConsoleColor.Red, excep, true);
            }
        }

        /* Verarbeitung der empfangen Server-PC Infos als JSON Packet anfragen */
        private static void _ProcessServerJSON_PCinfo(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Sends the manager's ClassJSONStructureTCP_PC object as the transfer object. The
            // manager's object is attached by reference, not copied; a fresh PcInfo envelope with
            // a random ID is built when none is given.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessServerJSON_PCinfo";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // When answering command 4, the request envelope is reused, and only its transfer
                // object changes.
                if (TranfJson == null)
                {
                    TranfJson = new ClassTCPStructureJSON();
                    TranfJson.Type = ClassTCPPacketTypeJSON.PacketTypeJSON.PcInfo;
                    TranfJson.TranferJSONObj = ClassServerWorkflowManager.Instance.ClassJSONStructureTCP_PC;
                    // ID from 500 to 799, drawn the same way as in _ProcessGetIOs.
                    TranfJson.TranferIDStructure = new Random().Next(500, 800);
                }
                else
                {
                    TranfJson.TranferJSONObj = ClassServerWorkflowManager.Instance.ClassJSONStructureTCP_PC;
                }

                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessServerJSON_PCinfo ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* Verarbeitung der empfangen Server-PC verfügbare Devices Typ als JSON Packet anfragen */
        private static void _ProcessGetAvailableDeviceTypes(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Lists the device types the server offers. A new Devices transfer object with only
            // DeviceTypes set replaces the request's transfer object, so its other fields arrive
            // at their defaults.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessGetAvailableDeviceTypes";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                ClassTCPStructureJSON_TF_Devices myClassStructureJSON_TF_Devices = new ClassTCPStructureJSON_TF_Devices();
                myClassStructureJSON_TF_Devices.DeviceTypes = ClassServerWorkflowManager.Instance.GetDeviceAvailableTypes();

                // A missing envelope is replaced by a new Devices-typed one, as in the other
                // server-built replies.
                if (TranfJson == null)
                {
                    TranfJson = new ClassTCPStructureJSON();
                    TranfJson.Type = ClassTCPPacketTypeJSON.PacketTypeJSON.Devices;
                    TranfJson.TranferJSONObj = myClassStructureJSON_TF_Devices;
                    // ID from 500 to 799, drawn the same way as in the other server-built
                    // envelopes.
                    TranfJson.TranferIDStructure = new Random().Next(500, 800);
                }
                else
                {
                    TranfJson.TranferJSONObj = myClassStructureJSON_TF_Devices;
                }

                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessGetAvailableDeviceTypes ", 891, ConsoleColor.Red, excep, true);
            }
        }

        /* Fileübertragunbsergebniss vom Server auf client JSON Packet anfragen */
        private static void _ProcessFileTransferAnswer(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Confirms a received file. TransferSuccessful is set to true unconditionally; the
            // only caller in this class is _ProcessFileSave, which invokes it after a successful
            // save with a null envelope. The null branch therefore builds a new FileTransferInfo
            // envelope with a random ID.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessFileTransferAnswer";
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                ClassTCPStructureJSON_TF_FileTransferInfo myClassStructureJSON_TF_FileTransferInfo = new ClassTCPStructureJSON_TF_FileTransferInfo();
                // Nothing in this method computes the flag; it relies on being called only after a
                // successful save.
                myClassStructureJSON_TF_FileTransferInfo.TransferSuccessful = true;

                if (TranfJson == null)
                {
                    TranfJson = new ClassTCPStructureJSON();
                    TranfJson.Type = ClassTCPPacketTypeJSON.PacketTypeJSON.FileTransferInfo;
                    TranfJson.TranferJSONObj = myClassStructureJSON_TF_FileTransferInfo;
                    // ID from 500 to 799; it is not taken from the file packet, which is not JSON.
                    TranfJson.TranferIDStructure = new Random().Next(500, 800);
                }
                else
                {
                    TranfJson.TranferJSONObj = myClassStructureJSON_TF_FileTransferInfo;
                }

                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    // A client that disconnected right after sending the file gets no
                    // confirmation, and the restart in _ProcessFileSave goes ahead anyway.
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessFileTransferAnswer ", 891, ConsoleColor.Red, excep, true);
            }
        }


        /* Script Destroy */
        private static void _ProcessScriptDestroy(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Tears down the script manager. Only when ScriptManagerDestroy returns true are
            // InitScript cleared, ScriptWait set and SimpleStatus set to true. On failure the
            // flags stay as they were, and SimpleStatus is echoed with the value the client sent.
            // The exception log text of this handler names _ProcessScriptStop.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessScriptDestroy";
                // Logged before the teardown is attempted, so it appears for failed attempts as
                // well.
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Script Manager zerstören
                if (ClassServerWorkflowManager.Instance.ScriptManagerDestroy())
                {
                    // Init False
                    ClassServerWorkflowManager.Instance.InitScript = false;
                    // Wait auf True, warten auf Scipt OSF
                    ClassServerWorkflowManager.Instance.ScriptWait = true;
                    // Simple True senden
                    TranfJson.SimpleStatus = true;
                }

                // The reply goes out for both outcomes; SimpleStatus is the only indication of
                // success.
                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessScriptStop ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* Script Start */
        private static void _ProcessScriptStart(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Only clears ScriptWait and sends no reply. It does not rebuild the script manager or
            // change InitScript, so any other restart work is left to code that watches these
            // flags.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessScriptStart";
                // Logged even though no reply follows, so the log shows that the start command
                // arrived.
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Wait auf False, nach OSF auf Wait setzen
                ClassServerWorkflowManager.Instance.ScriptWait = false;
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessScriptStart ", 891, ConsoleColor.Red, excep, true);
            }
        }
        /* Script Delet OSF */
        private static void _ProcessScriptDeletMainOSF(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Destroys the script manager first and deletes the main OSF only if that succeeded.
            // If the destroy works but the delete fails, InitScript and ScriptWait have already
            // changed, while SimpleStatus stays as the client sent it. SimpleStatus becomes true
            // only when both steps succeed.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessScriptDeletMainOSF";
                // Logged before any step runs, so it appears even if the destroy then fails.
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Script Manager zerstören
                if (ClassServerWorkflowManager.Instance.ScriptManagerDestroy())
                {
                    // Init False
                    ClassServerWorkflowManager.Instance.InitScript = false;

                    // Wait auf True, warten auf Scipt OSF
                    ClassServerWorkflowManager.Instance.ScriptWait = true;

                    // Löschen der OSF
                    if (ClassServerWorkflowManager.Instance.ScriptDeletMainOSF() == true)
                    {
                        // Simple True senden
                        TranfJson.SimpleStatus = true;
                    }

                }

                // The reply is sent whichever step failed; the client cannot tell which one did.
                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessScriptDeletMainOSF ", 891, ConsoleColor.Red, excep, true);
            }
        }

        /* Projekt Files löschen */
        private static void _ProcessProjectDelet(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Deletes the server project files. Unlike the two script handlers, InitScript and
            // ScriptWait are set before the delete and without destroying the script manager, so
            // they stay changed even when DeletProject fails. SimpleStatus becomes true only on
            // success.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessProjectDelet";
                // Logged before the flags change or the delete runs.
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // Init False
                ClassServerWorkflowManager.Instance.InitScript = false;
                // Wait auf True, warten auf Scipt OSF
                ClassServerWorkflowManager.Instance.ScriptWait = true;

                // Löscht den Server-Projektfile
                if (ClassServerWorkflowManager.Instance.DeletProject(true) == true)
                {
                    // Simple True senden
                    TranfJson.SimpleStatus = true;
                }

                // Answered with the request's own envelope, whichever way the delete went.
                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessProjectDelet ", 891, ConsoleColor.Red, excep, true);
            }
        }


        /// <summary>
        /// Fills ListScriptMethods with the script functions from GetLUAFunctions and sends the
        /// envelope back. As in the other handlers, a null transfer object is logged but the
        /// unchanged envelope is still sent, and a transfer object of another type makes the cast
        /// throw, so no reply is sent.
        /// </summary>
        private static void _ProcessGetLUAFunctions(Socket Response, ClassTCPStructureJSON TranfJson, ClassTCPConnection Connection, ClassTCPDalberenServer classTCPDalberenServer)
        {
            // Everything from the cast to the send runs inside this try, so any failure ends in
            // the catch below.
            try
            {
                // Ausgabe falls Aktiv
                string _Text = "[SERVER][ClassTCPSocketServerInterpreter]-> _ProcessGetLUAFunctions";
                // The handler name is logged before the cast, so a failing cast still leaves this
                // entry.
                ClassLogger.Instance.OutputConsoleAndFile(_Text, 666, ConsoleColor.Magenta, true);

                // LUAFunctions
                ClassTCPStructureJSON_TF_LUAFunctions myClassStructureJSON_TF = (ClassTCPStructureJSON_TF_LUAFunctions)TranfJson.TranferJSONObj;

                // The function list is attached only when the request carried a LUAFunctions
                // transfer object.
                if (myClassStructureJSON_TF != null)
                {
                    // LUA Funktionen übergeben
                    myClassStructureJSON_TF.ListScriptMethods = ClassServerWorkflowManager.Instance.GetLUAFunctions();
                }
                else
                {
                    // Logged in red, but processing continues and an answer without the function
                    // list is still sent.
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessGetLUAFunctions Transfer Object NULL", 891, ConsoleColor.Red, true);
                }

                // Serialised as a JSON packet like every other reply, keeping the request's Type
                // and ID.
                ClassTCP_Helper classTCP_Helper = new ClassTCP_Helper();
                // Packet fertig zum senden
                byte[] PackToSend = classTCP_Helper.GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, TranfJson);

                //*****  Sedendet an Client  *****
                if (Connection.isConnected())
                {
                    // Dropped without a log entry if the client has already disconnected.
                    classTCPDalberenServer.sendBytes(Connection, '\u0001', PackToSend);
                }
            }
            catch (Exception excep)
            {
                // Logs any failure from the cast, the lookup, serialisation or sending.
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPSocketServerInterpreter._ProcessGetLUAFunctions ", 891, ConsoleColor.Red, excep, true);
            }
        }

    }
}
