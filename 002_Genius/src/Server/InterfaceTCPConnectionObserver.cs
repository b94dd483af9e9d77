namespace Server
{
    /// <summary>
    /// What a ClassTCPConnection reports to its owner, the server or the client.
    /// </summary>
    public interface InterfaceTCPConnectionObserver
    {
        void onEventMsgComplete(ClassTCPConnection Connection, char MsgType, byte[] Msg);
        void onEventConnectionClosed(ClassTCPConnection Connection);
        void onEventConnectionEstablished(ClassTCPConnection Connection);
        void onEventMsgReceivePart(ClassTCPConnection Connection, char MsgType, int Length, int CompleteLength);
    }
}
