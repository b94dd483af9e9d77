/*
 * Listening TCP server that accepts clients on its own thread and gives each accepted socket a
 * ClassTCPConnection, with the server as its observer. The accept thread posts one asynchronous
 * accept at a time and waits on a reset event until the accept callback has set up the connection.
 * The connection list is shared by the accept callback, close handling, stop and getConnections,
 * and each of them holds one mutex while touching it. Callers init, then start; stop ends every
 * connection and the accept thread, and destroy closes the listener. Of the observer methods, only
 * the close handler does work here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Server
{
    public class ClassTCPServer : InterfaceTCPConnectionObserver
    {
        /// <summary>
        /// Numbers connection names as "Client0", "Client1" and so on; it rises only after an
        /// accept succeeds.
        /// </summary>
        private int _sckCntName = 0;
        private Socket _socketListener;
        private List<ClassTCPConnection> _connections = new List<ClassTCPConnection>();
        private Thread _threadServer;
        private bool _threadServerShouldStop = false;
        /// <summary>
        /// Checked by the accept callback; stop clears it, so an accept completing after shutdown
        /// is ignored.
        /// </summary>
        private bool _readyForAccept = false;
        private ManualResetEvent _signalAccept = new ManualResetEvent(false);
        private Mutex _mtxConOp = new Mutex();

        /// <summary>
        /// Binds and listens with a backlog of 100. If either step fails, the listener is closed
        /// and cleared so init can be retried. Returns false for a null address or a second init.
        /// </summary>
        public bool init(ClassTCPIPAddress IPAddress, int Port)
        {
            if (IPAddress == null)
            {
                Console.WriteLine("ClassTCPServer::init: Cannot init tcp server, IPAddress is null!");
                return false;
            }

            if (_socketListener != null)
            {
                Console.WriteLine("ClassTCPServer::init: Cannot init tcp server, socket listener is not null! Already inited?");
                return false;
            }

            Console.WriteLine("ClassTCPServer::init: Initing server with " + IPAddress.address?.ToString() + ":" + Port.ToString());
            IPEndPoint ep = new IPEndPoint(IPAddress.address, Port);
            _socketListener = new Socket(ep.Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                _socketListener.Bind(ep);
                _socketListener.Listen(100);
            }
            catch(Exception e)
            {
                Console.WriteLine("ClassTCPServer::init: Execption: " + e.ToString());
                _socketListener.Close();
                _socketListener = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a copy, so callers can iterate while connections are added or removed.
        /// </summary>
        public ClassTCPConnection[] getConnections()
        {
            _mtxConOp.WaitOne();
            ClassTCPConnection[] cons = _connections.ToArray();
            _mtxConOp.ReleaseMutex();
            return cons;
        }

        /// <summary>
        /// Needs a successful init first. The one-millisecond sleep only gives the new thread a
        /// chance to run; nothing waits for the first accept to be posted.
        /// </summary>
        public bool start()
        {
            if(_threadServer != null)
            {
                Console.WriteLine("ClassTCPServer::start: Can not start server, thread is not null!");
                return false;
            }

            if(_socketListener == null)
            {
                Console.WriteLine("ClassTCPServer::start: Can not start server, _socketListener is null!");
                return false;
            }

            _threadServer = new Thread(() =>
             {
                 try { 
                     _readyForAccept = true;
                     while (!_threadServerShouldStop)
                         {
                             _signalAccept.Reset();
                             _socketListener.BeginAccept(new AsyncCallback(_acceptCallback), this);
                             _signalAccept.WaitOne();
                         }
                     }
                 catch(Exception e)
                 {
                     Console.WriteLine("ClassTCPServer::start: Exception: " + e.ToString());
                 }
             });
            _threadServerShouldStop = false;
            _threadServer.Start();
            Thread.Sleep(1);
            return true;
        }

        /// <summary>
        /// Runs on a callback thread for each completed accept. The connection goes into the list
        /// before it starts, then the accept thread is signalled to post the next accept. The
        /// exception path signals too, so the loop is not left waiting.
        /// </summary>
        public void _acceptCallback(IAsyncResult Result)
        {
            try {
                if (!_readyForAccept)
                {
                    Console.WriteLine("ClassTCPServer::_acceptCallback: Not ready for accept! Server stopped?");
                    return;
                }
                
                ClassTCPServer server = (ClassTCPServer)Result.AsyncState;
                Socket clientSck = server._socketListener.EndAccept(Result);
                ClassTCPConnection accConn = new ClassTCPConnection();
                _mtxConOp.WaitOne();
                _connections.Add(accConn);
                _mtxConOp.ReleaseMutex();
                // Observer is set before start so that the established event, raised inside start,
                // reaches this server.
                accConn.init("Client" + _sckCntName.ToString(), clientSck);
                accConn.setObserver(this);
                accConn.start();
                _sckCntName++;
                _signalAccept.Set();
            }
            catch (Exception e)
            {
                Console.WriteLine("ClassTCPServer::_acceptCallback: Exception: " + e.ToString());
                _signalAccept.Set();
            }
        }

        /// <summary>
        /// Both flags are cleared first. Every connection is then stopped and closed under the
        /// mutex, and finally the accept thread is woken and joined. The listener stays open until
        /// destroy.
        /// </summary>
        public bool stop()
        {
            if (_threadServer == null)
            {
                Console.WriteLine("ClassTCPServer::stop: Can not stop server, thread is null!");
                return false;
            }
            _readyForAccept = false;
            _threadServerShouldStop = true;
            _mtxConOp.WaitOne();
            foreach (ClassTCPConnection con in _connections)
            {
                con.stop();
                con.destroy();
            }
            _connections.Clear();
            _mtxConOp.ReleaseMutex();
            _signalAccept.Set();
            _threadServer.Join();
            _threadServer = null;
            Console.WriteLine("ClassTCPServer::stop: Stopped!");
            return true;
        }

        public bool destroy()
        {
            if (_socketListener == null)
            {
                Console.WriteLine("ClassTCPServer::destroy: Cannot destroy tcp server, socket listener is null! Not inited?");
                return false;
            }
            _socketListener.Close();
            _socketListener = null;
            Console.WriteLine("ClassTCPServer::stop: Destroyed!");
            return true;
        }

        public virtual void onEventMsgComplete(ClassTCPConnection Connection, char MsgType, byte[] Msg)
        {
        }

        /// <summary>
        /// Reached from a thread-pool item queued by a connection's read callback. Stops the
        /// receive thread, closes the socket, then removes the connection under the mutex. If stop
        /// already handled the connection, stop and destroy only log and return false, and the loop
        /// finds nothing to remove.
        /// </summary>
        public virtual void onEventConnectionClosed(ClassTCPConnection Connection)
        {
            _mtxConOp.WaitOne();
            Connection.stop();
            Connection.destroy();
            // remove from connection list
            for (int i = 0; i < _connections.Count; i++)
            {
                if (_connections[i] == Connection)
                {
                    _connections.RemoveAt(i);
                }
            }
            _mtxConOp.ReleaseMutex();
        }

        public virtual void onEventConnectionEstablished(ClassTCPConnection Connection)
        {

        }

        public virtual void onEventMsgReceivePart(ClassTCPConnection Connection, char MsgType, int Length, int CompleteLength)
        {

        }
    }
}
