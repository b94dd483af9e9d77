/*
 * Sends JSON requests over a socket through the inherited client and checks the typed payload of
 * each answer, casting TranferJSONObj to the structure that request type returns. The query test
 * compares answers with what the server's own singletons hold. The stream test walks one virtual
 * camera stream through init, parameter changes and shutdown. The last tests cover the stream
 * timeout read from the config file and message types that are only logged or get no answer.
 * Almost every check uses Request, so each assertion depends on answers arriving in the order the
 * requests were sent.
 */
using Genius.TCP;
using Server;
using Server.Script;
using Xunit;
using PT = Genius.TCP.ClassTCPPacketTypeJSON.PacketTypeJSON;
using SC = Genius.TCP.ClassTCPPacketTypeServerCommands.ServerCommands;

namespace Tests
{
    /// <summary>
    /// The JSON protocol over a real socket to the server that the program starts.
    /// </summary>
    public class ProtocolTests : ServerConnection
    {
        private const string _type = "Virtual Camera";
        private const string _device = "Virtual Camera 0";

        /// <summary>
        /// All values used here are whole numbers, so every parameter is sent with the type Int32,
        /// whatever its name.
        /// </summary>
        private static ClassTCPStructureJSON_TF_DevicesParameter _param(string Name, string Value)
        {
            return new ClassTCPStructureJSON_TF_DevicesParameter { ParaName = Name, ParaValue = Value, ParaType = "Int32" };
        }

        [Fact]
        public void QueriesAreAnswered()
        {
            ClassTCPStructureJSON_TF_PC pc = (ClassTCPStructureJSON_TF_PC)_client.Request(PT.CommandServer, null, SC.GetServerPCInfos).TranferJSONObj;
            // The PC id the server reports must equal the one held by the workflow manager in this
            // process, showing the test talks to that same instance.
            Assert.Equal(ClassServerWorkflowManager.Instance.ClassJSONStructureTCP_PC.IdStr, pc.IdStr);
            ClassTCPStructureJSON_TF_IOs ios = (ClassTCPStructureJSON_TF_IOs)_client.Request(PT.CommandServer, null, SC.GetIOs).TranferJSONObj;
            // The lists are compared in order, so the order in which the server reports its IO
            // types is checked too.
            Assert.Equal(new[] { "Timer", "Console", "Modbus", "EMail", "File" }, ios.IONames);
            ClassTCPStructureJSON_TF_Devices types = (ClassTCPStructureJSON_TF_Devices)_client.Request(PT.CommandServer, null, SC.GetAvailableDeviceTypes).TranferJSONObj;
            Assert.Equal(new[] { _type }, types.DeviceTypes);

            // The single-IO request names an IO type and is answered with its parameters, each
            // mapped to its type name as text.
            ClassTCPStructureJSON_TF_IOSinlge io = (ClassTCPStructureJSON_TF_IOSinlge)_client.Request(PT.IOSingle, new ClassTCPStructureJSON_TF_IOSinlge { IOName = "Modbus" }).TranferJSONObj;
            Assert.Equal("Int32", io.ParameterAsStr["Port"]);
            ClassTCPStructureJSON_TF_Devices devices = (ClassTCPStructureJSON_TF_Devices)_client.Request(PT.Devices, new ClassTCPStructureJSON_TF_Devices { DeviceType = _type }).TranferJSONObj;
            Assert.Equal(new[] { _device }, devices.DevicesConnected);
            // DeviceParameterStartGet lists the parameters a device accepts at start, here
            // including Width, which the script test also sets.
            ClassTCPStructureJSON_TF_Devices start = (ClassTCPStructureJSON_TF_Devices)_client.Request(PT.DeviceParameterStartGet, new ClassTCPStructureJSON_TF_Devices { DeviceType = _type, DeviceConnected = _device }).TranferJSONObj;
            Assert.Contains(start.ListDevicePara, p => p.ParaName == "Width");
            ClassTCPStructureJSON_TF_LUAFunctions lua = (ClassTCPStructureJSON_TF_LUAFunctions)_client.Request(PT.GetLUAFunctions, new ClassTCPStructureJSON_TF_LUAFunctions()).TranferJSONObj;
            // The number of script functions sent over the wire must equal the local list's
            // length.
            Assert.Equal(ClassScriptInterface.getLUAFunctions().Length, lua.ListScriptMethods.Count);
            Assert.Contains(lua.ListScriptMethods, m => m.methodName == "textIs" && m.parameters.ContainsKey("Threshold"));
        }

        [Fact]
        public void StreamRequestsDriveTheStream()
        {
            ClassTCPStructureJSON_TF_Devices stream = new ClassTCPStructureJSON_TF_Devices { DeviceType = _type, DeviceConnected = _device, MulticastAddress = "239.1.1.1", Port = 5004 };
            stream.ListDevicePara.Add(_param("Height", "600"));
            // Init with a Height of 600 both initialises and starts the stream. The StreamStart
            // that follows on the running stream still reports success.
            Assert.True(((ClassTCPStructureJSON_TF_Devices)_client.Request(PT.StreamInitAndStart, stream).TranferJSONObj).StreamInitAndStartOK);
            Assert.True(((ClassTCPStructureJSON_TF_Devices)_client.Request(PT.StreamIsSarted, stream).TranferJSONObj).StreamIsStarted);
            Assert.True(((ClassTCPStructureJSON_TF_Devices)_client.Request(PT.StreamStart, stream).TranferJSONObj).StreamStartOK);
            Assert.True(((ClassTCPStructureJSON_TF_Devices)_client.Request(PT.StreamIsSarted, stream).TranferJSONObj).StreamIsStarted);

            stream.ListDevicePara = new List<ClassTCPStructureJSON_TF_DevicesParameter> { _param("Exposure", "72") };
            // StreamParameterSet on the running stream changes the device, and DeviceParameterGet
            // then reports the new value.
            Assert.True(((ClassTCPStructureJSON_TF_Devices)_client.Request(PT.StreamParameterSet, stream).TranferJSONObj).StreamParameterSetOK);
            Assert.Contains(((ClassTCPStructureJSON_TF_Devices)_client.Request(PT.DeviceParameterGet, stream).TranferJSONObj).ListDevicePara, p => p.ParaName == "Exposure" && p.ParaValue == "72");
            stream.ListDevicePara = new List<ClassTCPStructureJSON_TF_DevicesParameter> { _param("Contrast", "80") };
            // DeviceParameterSet works on the same open device, and the read-back lists the new
            // Contrast value.
            Assert.True(((ClassTCPStructureJSON_TF_Devices)_client.Request(PT.DeviceParameterSet, stream).TranferJSONObj).DeviceParameterSetOK);
            ClassTCPStructureJSON_TF_Devices read = (ClassTCPStructureJSON_TF_Devices)_client.Request(PT.DeviceParameterGet, stream).TranferJSONObj;
            Assert.Contains(read.ListDevicePara, p => p.ParaName == "Contrast" && p.ParaValue == "80");

            Assert.True(((ClassTCPStructureJSON_TF_Devices)_client.Request(PT.StreamStopAndDestroy, stream).TranferJSONObj).StreamStopAndDestroyOK);
            // After StreamStopAndDestroy the stream reports not started, and device parameters can
            // no longer be set.
            Assert.False(((ClassTCPStructureJSON_TF_Devices)_client.Request(PT.StreamIsSarted, stream).TranferJSONObj).StreamIsStarted);
            Assert.False(((ClassTCPStructureJSON_TF_Devices)_client.Request(PT.DeviceParameterSet, stream).TranferJSONObj).DeviceParameterSetOK);
        }

        [Fact]
        public void StartedStreamStopsOnceItsTimeoutHasPassed()
        {
            string config = Path.Combine(Setup.WorkingDir, "Config", "config.xml");
            string original = File.ReadAllText(config);
            // The stream timeout is switched from 0 to 300 ms by plain text replacement, so this
            // only takes effect if the file holds exactly that element with the value 0.
            File.WriteAllText(config, original.Replace("<StreamTimeoutException_millisec>0<", "<StreamTimeoutException_millisec>300<"));
            try
            {
                ClassTCPStructureJSON_TF_Devices stream = new ClassTCPStructureJSON_TF_Devices { DeviceType = _type, DeviceConnected = _device, MulticastAddress = "239.1.1.1", Port = 5004 };
                Assert.True(((ClassTCPStructureJSON_TF_Devices)_client.Request(PT.StreamInitAndStart, stream).TranferJSONObj).StreamInitAndStartOK);
                // With no further request, the server stops the stream on its own within three
                // seconds.
                Assert.True(Setup.WaitFor(() => !ClassServerWorkflowManager.Instance.StreamIsStarted(null, null), 3000));
                // The stream is already stopped, so stopping it directly reports false.
                Assert.False(ClassServerWorkflowManager.Instance.StreamStopAndDestroy());
            }
            finally
            {
                // The original config is written back whether or not the assertions pass.
                File.WriteAllText(config, original);
            }
        }

        [Fact]
        public void MessagesAreLoggedAndUnknownTypesAnsweredWithNothing()
        {
            string text = "hello " + Guid.NewGuid();
            TextWriter console = Console.Out;
            StringWriter captured = new StringWriter();
            // Console output is captured so the test can check what the server printed for PcInfo
            // and for the unknown type.
            Console.SetOut(captured);
            try
            {
                _client.Send(new ClassTCPStructureJSON { Type = PT.Message, Message = text });
                _client.Send(new ClassTCPStructureJSON { Type = PT.PcInfo, TranferJSONObj = new ClassTCPStructureJSON_TF_PC { MachineName = "client-pc" } });
                // None of these three messages gets an answer. The first answer read afterwards
                // belongs to the GetIOs request, and the short wait after it finds nothing more.
                _client.Send(new ClassTCPStructureJSON { Type = PT.UNKNOW });
                ClassTCPStructureJSON answer = _client.Request(PT.CommandServer, null, SC.GetIOs);
                Assert.Equal(SC.GetIOs, answer.ServerCommand);
                Assert.Null(_client.Answer(300));
            }
            finally
            {
                Console.SetOut(console);
            }
            // Message text is written to server.log in the working directory.
            Assert.Contains(text, File.ReadAllText(Path.Combine(Setup.WorkingDir, "server.log")));
            Assert.Contains("MachineName = client-pc", captured.ToString());
            // The unknown type only shows up as this console line.
            Assert.Contains("_ProcessServerJSON |TranfJson = not definite", captured.ToString());
        }
    }
}
