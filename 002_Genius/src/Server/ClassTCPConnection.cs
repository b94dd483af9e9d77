/*
 * Wraps one connected TCP socket. A background thread posts an asynchronous receive, then waits on
 * a reset event until the receive callback has handled the bytes, so one receive is outstanding at
 * a time. Outgoing data is framed as a 4-byte length, a 2-byte type char and the payload. Incoming
 * bytes are collected and split along the same frame layout. Each complete frame, progress on a
 * partial frame, and the opening and closing of the connection are reported to one observer.
 * Callers call init, setObserver and start in that order; stop joins the thread and destroy closes
 * the socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Threading;

namespace Server
{
    public class ClassTCPConnection
    {
        /// <summary>
        /// Type codes carried in the two type bytes of each frame; callers cast them to char for
        /// send and compare them with the type reported to observers.
        /// </summary>
        public enum MSG_TYPE
        {
            STRING = 1,
            FILE = 2
        }

        private Socket _sck;
        private string _name = "unknown";
        /// <summary>
        /// Receive chunk size: each BeginReceive fills at most 1024 bytes of _buffer, so a longer
        /// frame arrives over several callbacks.
        /// </summary>
        private const int _bufferSize = 1024;
        private byte[] _buffer = new byte[_bufferSize];
        /// <summary>
        /// Set by the read callback once it has finished with _buffer, and by stop, releasing the
        /// receive thread to post the next read.
        /// </summary>
        private ManualResetEvent _signalAccept = new ManualResetEvent(false);
        /// <summary>
        /// Set by _sendCallback so that a synchronous send can wait for EndSend.
        /// </summary>
        private ManualResetEvent _signalSend = new ManualResetEvent(false);
        /// <summary>
        /// Serialises send calls so that _sendOK and _signalSend belong to one send at a time.
        /// </summary>
        private Mutex _mtxSendFree = new Mutex();
        private bool _sendOK = false;
        /// <summary>
        /// Received bytes not yet consumed as complete frames, header bytes included; null when
        /// nothing is pending.
        /// </summary>
        private List<byte> _bufferComplete = null;
        /// <summary>
        /// Payload length of the frame being assembled, read from its header; 0 means the header of
        /// the next frame has not been parsed yet.
        /// </summary>
        private int _msgSize = 0;
        private char _msgType = '\0';
        private Thread _threadConnection = null;
        private bool _threadConnectionShouldStop = false;
        InterfaceTCPConnectionObserver _observer = null;

        public ClassTCPConnection()
        {

        }

        /// <summary>
        /// Returns the endpoint as "address:port", or null before init and after destroy.
        /// </summary>
        public String getAddressLocal()
        {
            if (_sck != null){
                return ((System.Net.IPEndPoint)_sck.LocalEndPoint).ToString();
            }
            return null;
        }

        public String getAddressRemote()
        {
            if (_sck != null)
            {
                return ((System.Net.IPEndPoint)_sck.RemoteEndPoint).ToString();
            }
            return null;
        }

        public Socket getSocket()
        {
            return _sck;
        }

        public void setObserver(InterfaceTCPConnectionObserver Observer)
        {
            _observer = Observer;
        }

        public String getName()
        {
            return _name;
        }

        /// <summary>
        /// Only stores the name and an already connected socket; reading begins with start. A
        /// second init is refused until destroy has cleared the socket.
        /// </summary>
        public bool init(String name, Socket ScK)
        {
            if (_sck != null)
            {
                Console.WriteLine("ClassTCPConnection::init: Cannot init connection, socket is not null! Already inited?");
                return false;
            }
            _name = name;
            _sck = ScK;
            return true;
        }

        /// <summary>
        /// The observer is told about the connection before the receive thread runs, so it must be
        /// set before this call to hear of it. Returns false if the thread already exists.
        /// </summary>
        public bool start()
        {
            if (_threadConnection != null)
            {
                Console.WriteLine("ClassTCPConnection::start: Can not start connection, thread is not null!");
                return false;
            }

            if (_observer != null)
            {
                _observer.onEventConnectionEstablished(this);
            }

            _threadConnection = new Thread(() =>
            {
                try
                {
                    while (!_threadConnectionShouldStop)
                    {
                        // Resetting before posting keeps a Set left over from an earlier callback
                        // from letting the loop through early. Each pass waits for the callback,
                        // or for stop, before posting the next receive. An exception from
                        // BeginReceive ends the thread.
                        _signalAccept.Reset();
                        _sck.BeginReceive(_buffer, 0, _bufferSize, SocketFlags.None, new AsyncCallback(_readCallback), this);
                        _signalAccept.WaitOne();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ClassTCPConnection::start: Exception: " + e.ToString());
                }
            });
            // Cleared before Start so that a connection restarted after stop loops again.
            _threadConnectionShouldStop = false;
            _threadConnection.Start();
            return true;
        }

        /// <summary>
        /// Sets the flag first and then signals, so the loop wakes from WaitOne, sees the flag and
        /// exits, and Join returns. The socket stays open until destroy.
        /// </summary>
        public bool stop()
        {
            if (_threadConnection == null)
            {
                Console.WriteLine("ClassTCPConnection::stop: Can not stop connection, thread is null!");
                return false;
            }
            _threadConnectionShouldStop = true;
            _signalAccept.Set();
            _threadConnection.Join();
            _threadConnection = null;
            return true;
        }

        public bool destroy()
        {
            if (_sck == null)
            {
                Console.WriteLine("ClassTCPConnection::destroy: Cannot destroy tcp connection, socket is null! Not inited?");
                return false;
            }
            _sck.Close();
            _sck = null;
            return true;
        }

        /// <summary>
        /// Copies length, type and payload into one array and posts it. Example: a 5-byte Data with
        /// type STRING gives 4 + 2 + 5 = 11 bytes, holding the int 5, the char 1 and then the data.
        /// BitConverter sizes (int 4 bytes, char 2 bytes) match the constants the reader uses. With
        /// Async true the call returns true at once, and the mutex is released while the send may
        /// still be in flight.
        /// </summary>
        public bool send(byte[] Data, char MsgType, bool Async)
        {
            _mtxSendFree.WaitOne();
            try
            {
                byte[] sizeData = BitConverter.GetBytes(Data.Length);
                byte[] typeData = BitConverter.GetBytes(MsgType);
                byte[] prepData = new byte[Data.Length + sizeData.Length + typeData.Length];
                Array.Copy(sizeData, 0, prepData, 0, sizeData.Length);
                Array.Copy(typeData, 0, prepData, sizeData.Length, typeData.Length);
                Array.Copy(Data, 0, prepData, sizeData.Length+ typeData.Length, Data.Length);
                _signalSend.Reset();
                // a synchronous send reports whether EndSend succeeded
                _sendOK = Async;
                _sck.BeginSend(prepData, 0, prepData.Length, SocketFlags.None, new AsyncCallback(_sendCallback), this);
                if (!Async)
                {
                    _signalSend.WaitOne();
                }
                return _sendOK;
            }
            finally
            {
                _mtxSendFree.ReleaseMutex();
            }
        }

        public bool isConnected()
        {
            if (_sck == null)
            {
                return false;
            }
            return _sck.Connected;
        }

        /// <summary>
        /// Runs when the posted send finishes. The event is set on both the success and the
        /// exception path, so a waiting synchronous send is released either way; _sendOK stays
        /// false when EndSend throws.
        /// </summary>
        private void _sendCallback(IAsyncResult ar)
        {
            try
            {
                ClassTCPConnection con = (ClassTCPConnection)ar.AsyncState;
                con._sck.EndSend(ar);
                con._sendOK = true;
                con._signalSend.Set();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                _signalSend.Set();
            }
        }

        /// <summary>
        /// Appends each chunk to _bufferComplete and cuts out as many complete frames as it holds.
        /// Example with a 2000-byte payload: the first chunk of 1024 bytes parses size 2000, cannot
        /// complete the frame, and reports progress. The second chunk of 982 bytes brings the
        /// buffer to 2006 = 2000 + 6 and delivers the message. The buffer then becomes null and the
        /// loop ends.
        /// </summary>
        private void _readCallback(IAsyncResult Result)
        {
            try
            {
                ClassTCPConnection con = (ClassTCPConnection)Result.AsyncState;
                // A close by the peer shows in EndReceive: it throws or gives zero bytes.
                if (con._sck != null)
                {
                    int r = con._sck.EndReceive(Result);
                    if (r == 0)
                    {
                        throw new SocketException((int)SocketError.ConnectionReset);
                    }
                    if (r > 0)
                    {
                        byte[] recData = new byte[r];
                        Array.Copy(con._buffer, 0, recData, 0, r);
                        if (con._bufferComplete == null) {
                            con._bufferComplete = new List<byte>(recData);
                        }
                        else
                        {
                            con._bufferComplete.AddRange(recData);
                        }
                        int msg_size_length = 4; // four bytes for an int
                        int msg_type_length = 2; // two bytes for a char
                        int msg_pre_length = msg_size_length + msg_type_length; // sum length of meta data for the msg
                        // With _msgSize 0 the loop needs at least a 6-byte header; otherwise it
                        // needs header plus payload. Several frames that arrive in one chunk are
                        // all delivered within this one call.
                        while (con._bufferComplete != null && con._bufferComplete.Count() >= (con._msgSize + msg_pre_length))
                        {
                            // The header is parsed once per frame. While a frame is partly
                            // received _msgSize is non-zero, so later chunks go straight to the
                            // completeness check.
                            if(con._bufferComplete.Count() >= msg_pre_length && con._msgSize == 0)
                            {
                                byte[] allBytes = con._bufferComplete.ToArray();
                                //// SIZE
                                byte[] sizeData = new byte[msg_size_length];
                                Array.Copy(allBytes, 0, sizeData, 0, msg_size_length);
                                // get msg size from received data
                                con._msgSize = BitConverter.ToInt32(sizeData, 0);
                                //// TYPE
                                byte[] typeData = new byte[msg_type_length];
                                Array.Copy(allBytes, msg_size_length, typeData, 0, msg_type_length);
                                // get msg type from received data
                                con._msgType = BitConverter.ToChar(typeData, 0);
                            }
                            if (con._bufferComplete.Count() >= con._msgSize + msg_pre_length)
                            {
                                byte[] allBytes = con._bufferComplete.ToArray();
                                // put the msg into a array
                                byte[] msgBytes = new byte[con._msgSize];
                                Array.Copy(allBytes, msg_pre_length, msgBytes, 0, con._msgSize);
                                // delete data from complete buffer
                                if (con._bufferComplete.Count() == con._msgSize + msg_pre_length)
                                {
                                    // if the data is equal remove the entire list
                                    con._bufferComplete = null;
                                } else
                                {
                                    // if more data is in the buffer, remove only the tracked complete msg
                                    int newFullBufLength = con._bufferComplete.Count() - con._msgSize - msg_pre_length;
                                    // The bytes after this frame become the new buffer; they may
                                    // already hold part or all of the next frame, which the loop
                                    // handles on its next pass.
                                    byte[] newFullBuf = new byte[newFullBufLength];
                                    Array.Copy(allBytes, con._msgSize + msg_pre_length, newFullBuf, 0, newFullBufLength);
                                    con._bufferComplete = new List<byte>(newFullBuf);
                                }
                                // notify observer
                                if (con._observer != null)
                                {
                                    // Runs on the callback thread before the next receive is
                                    // posted, so a slow handler delays further reads on this
                                    // connection.
                                    con._observer.onEventMsgComplete(con, con._msgType, msgBytes);
                                }
                                // reset msg values
                                con._msgSize = 0;
                                con._msgType = '\0';
                            }
                        }
                        // show progress
                        if (con._msgSize > 0)
                        {
                            if (con._bufferComplete != null && con._bufferComplete.Count() != con._msgSize)
                            {
                                if (con._observer != null)
                                {
                                    con._observer.onEventMsgReceivePart(con, con._msgType, con._bufferComplete.Count(), con._msgSize);
                                }
                            }
                        }
                    }
                }
                // The receive thread is released only after the chunk is fully handled, because
                // the next BeginReceive reuses _buffer. If destroy has already cleared the socket,
                // the thread is still signalled without reading.
                con._signalAccept.Set();
            }
            catch (SocketException)
            {
                Console.WriteLine("ClassTCPConnection::_readCallback: Name:" + _name + " Connection was closed!");
                if(_observer != null)
                {
                    // not on this connection's thread, which the close handler stops and joins
                    ThreadPool.QueueUserWorkItem((state) => _observer.onEventConnectionClosed(this));
                }
                
            }
            catch (Exception e)
            {
                // a broken message (such as a negative size) or a disposed socket also ends the connection
                Console.WriteLine("ClassTCPConnection::_readCallback: Exception: " + e.ToString());
                if (_observer != null)
                {
                    ThreadPool.QueueUserWorkItem((state) => _observer.onEventConnectionClosed(this));
                }
            }
        }
    }
}
