/*
 * Holds one ClassTCPConnection to a server and replaces it after it closes. Calls go init, start,
 * stop, destroy: start needs init, and init refuses a second call until destroy clears the
 * address. _connection is shared by the caller, the reconnect thread and the connection's close
 * callback, so every assignment to it happens under _mtxConOp, and _signalConnected is set or
 * reset alongside it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Server
{
    /// <summary>
    /// Client side of ClassTCPServer: one ClassTCPConnection to the server. start() connects at
    /// once; with AutoReconnect a thread connects again, once a second, while there is no
    /// connection, so the server may also come up later (see waitForConnect).
    /// </summary>
    public class ClassTCPClient : InterfaceTCPConnectionObserver
    {
        private ClassTCPIPAddress _address;
        private int _port;
        private bool _autoReconnect;
        private ClassTCPConnection _connection;
        private Thread _threadReconnect;
        private bool _started = false;
        /// <summary>
        /// Set by stop to end the reconnect thread's one-second waits; start resets it so the
        /// client can be started again after a stop.
        /// </summary>
        private ManualResetEvent _signalStop = new ManualResetEvent(false);
        /// <summary>
        /// Set when a connection is made and reset when it closes or the client is destroyed;
        /// waitForConnect blocks on it.
        /// </summary>
        private ManualResetEvent _signalConnected = new ManualResetEvent(false);
        /// <summary>
        /// Guards _connection and _signalConnected so that connecting, closing, stopping and
        /// destroying do not interleave across threads.
        /// </summary>
        private Mutex _mtxConOp = new Mutex();

        public bool init(ClassTCPIPAddress IPAddress, int Port, bool AutoReconnect)
        {
            if (IPAddress == null)
            {
                Console.WriteLine("ClassTCPClient::init: Cannot init tcp client, IPAddress is null!");
                return false;
            }
            // A second init is refused while an address is set; destroy clears it, after which the
            // client can be inited again.
            if (_address != null)
            {
                Console.WriteLine("ClassTCPClient::init: Cannot init tcp client, already inited!");
                return false;
            }
            _address = IPAddress;
            _port = Port;
            _autoReconnect = AutoReconnect;
            return true;
        }

        public ClassTCPConnection getConnection()
        {
            return _connection;
        }

        public bool start()
        {
            if (_address == null || _started)
            {
                Console.WriteLine("ClassTCPClient::start: Can not start client, not inited or already started!");
                return false;
            }
            _started = true;
            _signalStop.Reset();
            // The first attempt runs on the caller's thread, so its outcome is what start returns
            // even though the reconnect thread may connect later.
            bool connected = _connect();
            if (_autoReconnect)
            {
                _threadReconnect = new Thread(() =>
                {
                    // WaitOne(1000) returns false after a second without a stop, so the body runs
                    // about once a second and the loop ends as soon as _signalStop is set.
                    while (!_signalStop.WaitOne(1000))
                    {
                        if (_connection == null)
                        {
                            _connect();
                        }
                    }
                });
                _threadReconnect.Start();
            }
            return connected;
        }

        private bool _connect()
        {
            // A new socket for every attempt; a failed connect closes it, so a refused attempt
            // leaves nothing open.
            Socket sck = new Socket(_address.address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                sck.Connect(new IPEndPoint(_address.address, _port));
            }
            catch (Exception e)
            {
                Console.WriteLine("ClassTCPClient::_connect: " + e.Message);
                sck.Close();
                return false;
            }
            // The connection is stored and its observer set before it starts, so a close it
            // reports is matched against _connection in onEventConnectionClosed.
            _mtxConOp.WaitOne();
            ClassTCPConnection con = new ClassTCPConnection();
            con.init("Server", sck);
            con.setObserver(this);
            _connection = con;
            con.start();
            _signalConnected.Set();
            _mtxConOp.ReleaseMutex();
            return true;
        }

        public bool waitForConnect(int TimeoutMS)
        {
            return _signalConnected.WaitOne(TimeoutMS);
        }

        public bool stop()
        {
            if (!_started)
            {
                Console.WriteLine("ClassTCPClient::stop: Can not stop client, not started!");
                return false;
            }
            _signalStop.Set();
            // Joining first means the thread has ended and cannot open a new connection while the
            // current one is being stopped.
            _threadReconnect?.Join();
            _threadReconnect = null;
            _mtxConOp.WaitOne();
            // stop leaves the connection object in _connection; only destroy or a close event
            // releases and clears it.
            _connection?.stop();
            _mtxConOp.ReleaseMutex();
            _started = false;
            return true;
        }

        public bool destroy()
        {
            if (_address == null)
            {
                Console.WriteLine("ClassTCPClient::destroy: Cannot destroy tcp client, not inited!");
                return false;
            }
            _mtxConOp.WaitOne();
            _connection?.destroy();
            _connection = null;
            _signalConnected.Reset();
            _mtxConOp.ReleaseMutex();
            _address = null;
            return true;
        }

        /// <summary>
        /// The message and establishment events are left empty here for subclasses to override.
        /// </summary>
        public virtual void onEventMsgComplete(ClassTCPConnection Connection, char MsgType, byte[] Msg)
        {
        }

        public virtual void onEventConnectionClosed(ClassTCPConnection Connection)
        {
            _mtxConOp.WaitOne();
            // Only the current connection is torn down; a close reported by an older, replaced
            // connection is ignored. Clearing _connection lets a running reconnect thread connect
            // again within about a second.
            if (_connection == Connection)
            {
                Connection.stop();
                Connection.destroy();
                _connection = null;
                _signalConnected.Reset();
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
