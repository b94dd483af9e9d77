/*
 * Client subclass that prints received strings, saves received files, and lets a sender wait for a
 * matching reply. A wait condition is a predicate over message type and payload, kept in a list
 * guarded by a mutex. Every completed message is tested against the stored predicates and the
 * matching ones are removed. Meanwhile the sending thread polls the list until its predicate is
 * gone or the time runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Server
{
    class ClassTCPGeniusClient : ClassTCPClient
    {
        /// <summary>
        /// Guards _waitConditions, which the receive callback and sending threads both touch.
        /// </summary>
        private Mutex _mtxWaitCond = new Mutex();
        private List<Func<char, byte[], bool>> _waitConditions = new List<Func<char, byte[], bool>>();
        /// <summary>
        /// Polls every 25 ms and returns true once onEventMsgComplete has removed Cond. TimeoutMS
        /// is cut to whole steps: 10000 gives 400 checks, and a value below 25 gives none and
        /// returns false at once. On timeout it removes Cond itself, so a later message cannot
        /// match it.
        /// </summary>
        private bool _waitForCondition(Func<char, byte[], bool> Cond, int TimeoutMS)
        {
            int stepMS = 25;
            int loops = TimeoutMS / stepMS;

            for (int i = 0; i < loops; i++)
            {
                _mtxWaitCond.WaitOne();
                bool exists = _waitConditions.Contains(Cond);
                _mtxWaitCond.ReleaseMutex();

                if (!exists)
                {
                    return true;
                }
                else
                {
                    Thread.Sleep(stepMS);
                }
            }
            _mtxWaitCond.WaitOne();
            _waitConditions.Remove(Cond);
            _mtxWaitCond.ReleaseMutex();
            return false;
        }

        public override void onEventMsgComplete(ClassTCPConnection Connection, char MsgType, byte[] Msg)
        {
            base.onEventMsgComplete(Connection, MsgType, Msg);
            if (MsgType == (char)ClassTCPConnection.MSG_TYPE.STRING)
            {
                Console.WriteLine(ClassTCPPackets.parseMsg(Msg));
            }
            if (MsgType == (char)ClassTCPConnection.MSG_TYPE.FILE)
            {
                ClassTCPPackets.saveFileBytes(Msg);
            }
            // check all conditions and remove if msg matches
            _mtxWaitCond.WaitOne();
            // Walks backwards so RemoveAt does not shift entries not yet tested. Every matching
            // predicate is removed, so one message can release several waiters. Predicates run on
            // the receive callback thread while the mutex is held.
            for (int i = _waitConditions.Count - 1; i >= 0; i--)
            {
                if (_waitConditions[i](MsgType, Msg))
                {
                    _waitConditions.RemoveAt(i);
                }
            }
            _mtxWaitCond.ReleaseMutex();
        }

        public override void onEventConnectionClosed(ClassTCPConnection Connection)
        {
            base.onEventConnectionClosed(Connection);
        }

        public override void onEventConnectionEstablished(ClassTCPConnection Connection)
        {
            base.onEventConnectionEstablished(Connection);
        }

        public override void onEventMsgReceivePart(ClassTCPConnection Connection, char MsgType, int Length, int CompleteLength)
        {
            base.onEventMsgReceivePart(Connection, MsgType, Length, CompleteLength);
        }

        /// <summary>
        /// Without a condition it only sends synchronously. With one, the condition is stored
        /// first, and true is returned only if the send succeeds and a matching message arrives
        /// within 10 seconds.
        /// </summary>
        public bool sendString(String Msg, Func<char, byte[], bool> WaitContidtion = null)
        {
            ClassTCPConnection con = getConnection();
            if (con == null)
            {
                Console.WriteLine("ClassTCPGeniusClient::sendString: Cannot send, connection is null!");
                return false;
            }

            if (!con.isConnected())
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

            if (WaitContidtion == null)
            {
                return con.send(bytes, (char)ClassTCPConnection.MSG_TYPE.STRING, false);
            } else
            {
                // registered before sending, so that an answer arriving at once is not missed
                _mtxWaitCond.WaitOne();
                _waitConditions.Add(WaitContidtion);
                _mtxWaitCond.ReleaseMutex();
                return con.send(bytes, (char)ClassTCPConnection.MSG_TYPE.STRING, false) && _waitForCondition(WaitContidtion, 10000);
            }
        }

        /// <summary>
        /// The whole file is packed in memory by ClassTCPPackets.getFileBytes and sent as one FILE
        /// frame. The call blocks until the send completes.
        /// </summary>
        public bool sendFile(String FilePath)
        {
            ClassTCPConnection con = getConnection();
            if (con == null)
            {
                Console.WriteLine("ClassTCPGeniusClient::sendFile: Cannot send, connection is null!");
                return false;
            }

            if (!con.isConnected())
            {
                Console.WriteLine("ClassTCPGeniusClient::sendFile: Cannot send, not connected!");
                return false;
            }

            byte[] bytes = ClassTCPPackets.getFileBytes(FilePath);
            if (bytes == null)
            {
                Console.WriteLine("ClassTCPGeniusClient::sendFile: Cannot send, file bytes are null!");
                return false;
            }

            return con.send(bytes, (char)ClassTCPConnection.MSG_TYPE.FILE, false);
        }
    }
}
