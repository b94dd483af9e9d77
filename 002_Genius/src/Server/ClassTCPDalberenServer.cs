/*
 * Server subclass that acts on finished messages. String payloads are decoded as UTF-8 and
 * printed, and one containing "Wurst" gets four fixed string replies; file payloads are written to
 * disk through ClassTCPPackets. While a frame is still arriving it sends the connection percentage
 * messages, and it can send a string to one connection or to all of them. Each override calls the
 * base handler first, so the server's connection bookkeeping still runs.
 */
using System;
using System.Linq;

namespace Server
{
    public class ClassTCPDalberenServer : ClassTCPServer
    {
        /// <summary>
        /// Last whole percentage reported. It starts at -1, so the first progress above 0% is
        /// reported. The value is shared by all connections and reset whenever any message
        /// completes.
        /// </summary>
        private int _msgPercentage = -1;

        public override void onEventMsgComplete(ClassTCPConnection Connection, char MsgType, byte[] Msg)
        {
            base.onEventMsgComplete(Connection, MsgType, Msg);
            if(MsgType == (char)ClassTCPConnection.MSG_TYPE.STRING)
            {
                String str = ClassTCPPackets.parseMsg(Msg);
                Console.WriteLine(str);
                if (str.Contains("Wurst"))
                {
                    sendString("Du Bla Bli!", Connection);
                    sendString("Du Käse!", Connection);
                    sendString("Brotsalat!", Connection);
                    sendString("Hui!", Connection);
                }
            }
            if (MsgType == (char)ClassTCPConnection.MSG_TYPE.FILE)
            {
                ClassTCPPackets.saveFileBytes(Msg);
                Console.WriteLine("Reveived file...");
            }
            // Reset after each completed frame so the next transfer reports again from the start.
            _msgPercentage = -1;
        }

        /// <summary>
        /// The send is synchronous, so this returns after it completes or fails. It returns false
        /// for a null or disconnected connection or a null Msg.
        /// </summary>
        public bool sendString(String Msg, ClassTCPConnection Connection)
        {
            if (Connection == null)
            {
                Console.WriteLine("ClassTCPGeniusClient::sendString: Cannot send, connection is null!");
                return false;
            }

            if (!Connection.isConnected())
            {
                Console.WriteLine("ClassTCPGeniusClient::sendString: Cannot send, not connected!");
                return false;
            }
            byte[] bytes = ClassTCPPackets.parseMsg(Msg);
            if (bytes == null)
            {
                Console.WriteLine("ClassTCPGeniusClient::sendFile: Cannot send, data bytes are null!");
                return false;
            }

            return Connection.send(bytes, (char)ClassTCPConnection.MSG_TYPE.STRING, false);
        }

        /// <summary>
        /// Sends to a copy of the connection list taken under the server mutex; failures on single
        /// connections are ignored and true is returned.
        /// </summary>
        public bool sendString(String Msg)
        {
            var cons = getConnections();
            foreach(ClassTCPConnection con in cons)
            {
                sendString(Msg, con);
            }
            return true;
        }

        public override void onEventMsgReceivePart(ClassTCPConnection Connection, char MsgType, int Length, int CompleteLength)
        {
            base.onEventMsgReceivePart(Connection, MsgType, Length, CompleteLength);
            // Example: Length 1024 of CompleteLength 2000 gives 51.2. That is above -1 + 1, so
            // "Filetransfer: 51%" is sent and 51 is stored; the next message needs more than 52%.
            double perc = Math.Round((double)Length / CompleteLength * 100,2);
            if (perc > _msgPercentage+1)
            {
                _msgPercentage = (int)perc;
                byte[] bytes = ClassTCPPackets.parseMsg("Filetransfer: " + _msgPercentage.ToString() + "%");
                if (bytes != null)
                {
                    // Sent synchronously from the connection's read callback, which holds back
                    // that connection's next receive until the send completes.
                    Connection.send(bytes, (char)ClassTCPConnection.MSG_TYPE.STRING, false);
                }
            }
        }

        public override void onEventConnectionClosed(ClassTCPConnection Connection)
        {
            base.onEventConnectionClosed(Connection);
        }

        public override void onEventConnectionEstablished(ClassTCPConnection Connection)
        {
            base.onEventConnectionEstablished(Connection);
            Console.WriteLine("ClassTCPDalberenServer::onEventConnectionEstablished: " + Connection.getAddressLocal() + " -> " + Connection.getAddressRemote());
        }
    }
}
