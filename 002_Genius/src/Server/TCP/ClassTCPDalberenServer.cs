/*
 * A TCP server subclass that hands each completed message to the ClassTCPInterpreterServer
 * singleton, choosing the packet type from the message type code. It also logs opened and closed
 * connections and offers sendBytes, which checks its inputs before passing the bytes to the
 * connection. Every handler runs its base-class logic, catches any exception and logs it as an
 * error, so a failure never leaves the handler.
 */
using Genius.TCP;
using Server;
using Server.TCP;
using System;

namespace Server.TCP
{
    public class ClassTCPDalberenServer : ClassTCPServer
    {
        /// <summary>
        /// Set back to -1 after each completed message whatever its type, but not when an exception
        /// stops the handler before that step.
        /// </summary>
        int _msgPercentage = -1;
        public override void onEventMsgComplete(ClassTCPConnection Connection, char MsgType, byte[] Msg)
        {
            try
            {
                // The base handler runs before the message is interpreted, and if it throws, the
                // message is not forwarded.
                base.onEventMsgComplete(Connection, MsgType, Msg);
                // MsgType is a char compared with the numbers 2 and 1, so it matches the control
                // codes with those values and not the digit characters; other codes go no further
                // than the base handler.
                if (MsgType == 2)
                {
                    // Passes this server and the connection so the interpreter knows where the
                    // message came from.
                    ClassTCPInterpreterServer.Instance.ReceivedInterpreterServer(Msg, ClassTCPPacketType.PacketType.FileTransfer, null, Connection, this);
                }
                else if (MsgType == 1)
                {
                    ClassTCPInterpreterServer.Instance.ReceivedInterpreterServer(Msg, ClassTCPPacketType.PacketType.JSON, null, Connection, this);
                }
                _msgPercentage = -1;
            }
            catch (Exception exc)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPDalberenServer.onEventMsgComplete", ClassLogger.MY_LOG_ERR, ConsoleColor.Red, exc, true);
            }
        }

        public override void onEventConnectionClosed(ClassTCPConnection Connection)
        {
            try
            {
                // Logged before the base handler runs, while the connection's name and addresses
                // are read from it.
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPDalberenServer::onEventConnectionClosed NEW: Connection CLOSED " + Connection.getName() + " " + Connection.getAddressLocal() + " -> " + Connection.getAddressRemote(), ClassLogger.MY_LOG_FLOW, ConsoleColor.Yellow, true);

                base.onEventConnectionClosed(Connection);
            }
            catch (Exception exc)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPDalberenServer.onEventConnectionClosed", ClassLogger.MY_LOG_ERR, ConsoleColor.Red, exc, true);
            }
        }

        /// <summary>
        /// Returns false for a null connection, a closed connection, null bytes or any exception;
        /// otherwise it returns whatever Connection.send reports.
        /// </summary>
        public bool sendBytes(ClassTCPConnection Connection, char MsgType, byte[] Msg)
        {
            try
            {
                if (Connection == null)
                {
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPGeniusClient::sendString: Cannot send, connection is null!", ClassLogger.MY_LOG_FLOW, true);
                    return false;
                }
                if (!Connection.isConnected())
                {
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPGeniusClient::sendString: Cannot send, not connected!", ClassLogger.MY_LOG_FLOW, true);
                    return false;
                }
                byte[] tBytes = Msg;
                if (tBytes == null)
                {
                    ClassLogger.Instance.OutputConsoleAndFile("ClassTCPGeniusClient::sendFile: Cannot send, data bytes are null!", ClassLogger.MY_LOG_FLOW, true);
                    return false;
                }

                return Connection.send(tBytes, MsgType, false);
                
            }
            catch (Exception exc)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPDalberenServer.sendBytes", ClassLogger.MY_LOG_ERR, ConsoleColor.Red, exc, true);
                return false;
            }
        }
        public override void onEventConnectionEstablished(ClassTCPConnection Connection)
        {
            try
            {
                // The connection is logged only after the base handler succeeds; if that handler
                // throws, only the error entry is written.
                base.onEventConnectionEstablished(Connection);
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPDalberenServer::onEventConnectionEstablished NEW: " + Connection.getAddressLocal() + " -> " + Connection.getAddressRemote(), ClassLogger.MY_LOG_FLOW, true);
            }
            catch (Exception exc)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassTCPDalberenServer.onEventConnectionEstablished", ClassLogger.MY_LOG_ERR, ConsoleColor.Red, exc, true);
            }
        }
    }
}
