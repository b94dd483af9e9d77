using System.Collections.Concurrent;
using Genius.TCP;
using Server;

namespace Tests
{
    /// <summary>
    /// A client of the Genius JSON protocol, for the tests: sends frames built by ClassTCP_Helper
    /// and keeps the JSON answers.
    /// </summary>
    class JsonClient : ClassTCPClient, IDisposable
    {
        private readonly BlockingCollection<ClassTCPStructureJSON> _answers = new BlockingCollection<ClassTCPStructureJSON>();

        public JsonClient(int Port)
        {
            init(ClassTCPIPAddress.getIPAddress("127.0.0.1"), Port, true);
            start();
            // Blocks for up to ten seconds until the connection is up, before any test sends.
            waitForConnect(10000);
        }

        public override void onEventMsgComplete(ClassTCPConnection Connection, char MsgType, byte[] Msg)
        {
            // Runs on the client's receive side. The blocking collection hands each parsed answer
            // to the test thread waiting in Answer.
            _answers.Add(new ClassTCP_Helper().ProcessJSON(Msg));
        }

        public void Send(ClassTCPStructureJSON Request)
        {
            getConnection().send(new ClassTCP_Helper().GetPacketStreamForSend(ClassTCPPacketType.PacketType.JSON, Request), (char)ClassTCPConnection.MSG_TYPE.STRING, false);
        }

        public void SendFile(string FilePath)
        {
            getConnection().send(ClassTCPPackets.getFileBytes(FilePath), (char)ClassTCPConnection.MSG_TYPE.FILE, false);
        }

        /// <summary>
        /// The next answer, or null when none comes in time.
        /// </summary>
        public ClassTCPStructureJSON Answer(int TimeoutMS = 10000)
        {
            ClassTCPStructureJSON answer;
            // If nothing arrives within the timeout, TryTake leaves answer as null, and null is
            // returned.
            _answers.TryTake(out answer, TimeoutMS);
            return answer;
        }

        /// <summary>
        /// The command defaults to 0 for request types that carry no server command.
        /// </summary>
        public ClassTCPStructureJSON Request(ClassTCPPacketTypeJSON.PacketTypeJSON Type, object Payload, ClassTCPPacketTypeServerCommands.ServerCommands Command = 0)
        {
            Send(new ClassTCPStructureJSON { Type = Type, TranferJSONObj = Payload, ServerCommand = Command });
            return Answer();
        }

        public void Dispose()
        {
            stop();
            destroy();
        }
    }
}
