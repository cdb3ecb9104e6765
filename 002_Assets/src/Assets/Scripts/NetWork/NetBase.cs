/*
 * Runs a request and reply exchange over TCP in which each connection carries one outgoing message
 * and its reply. Connect opens a session and arms a 10 s timer, while SendMsg only queues bytes on
 * that session. Socket callbacks run off the main thread and, under mLock, post ClientEvent
 * entries to mClientEvent; DispatchEvent, called from the main thread, drains them in order. A
 * connect success sends the first queued buffer, and the send completion starts receiving. A
 * complete reply is split into ReceivePack events and the socket is disconnected; the close event
 * then reconnects if buffers are still waiting.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using UnityEngine;
using proto;

public static class NetBase
{
    /// <summary>
    /// Guards mSession, mClientEvent and the async-op slots, which are touched by socket callbacks,
    /// the timer thread and the main thread.
    /// </summary>
    private static object mLock = new object();

    public static EventHandle mConnectSuccess;
    /// <summary>
    /// mConnectFail and mConnectClose are invoked from OnConnectFail and OnConnectClose without a
    /// null check, so each needs a subscriber before a failure or close is dispatched.
    /// </summary>
    public static EventHandle mConnectFail;
    public static EventHandle mConnectClose;

    /// <summary>
    /// Current connection, null when none is open or pending. Callbacks compare their AsyncState
    /// with it and ignore results from a session that has since been replaced.
    /// </summary>
    private static ClientSession mSession;
    /// <summary>
    /// Events posted by callbacks and consumed in order by DispatchEvent.
    /// </summary>
    private static LinkedList<ClientEvent> mClientEvent = new LinkedList<ClientEvent>();
    /// <summary>
    /// Connect timeout of 10000 ms; it fires once per arming because AutoReset is off.
    /// </summary>
    private static System.Timers.Timer mConnectTimer = new System.Timers.Timer(10000);

    /// <summary>
    /// Last nonzero session id read from a received message head; it is zero until the server sends
    /// one.
    /// </summary>
    private static int SessionID;
    /// <summary>
    /// Kept so OnConnectClose can reconnect to the same endpoint.
    /// </summary>
    private static string mAddress;
    private static int mPort;

    static NetBase()
    {
        mConnectTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnConnectTimeout); 
        mConnectTimer.AutoReset = false;
        mConnectTimer.Enabled = false;
    }
    /// <summary>
    /// Reads the first two bytes of an int holding 1. On a little-endian machine the low byte comes
    /// first, so the ushort reads 1; otherwise it reads 0.
    /// </summary>
    public unsafe static void checkEndian()
    {
        int x = 1;
        if (*((ushort *)&x) == 1)
        {
            Debug.Log("Little Endian!");
        }
        else
        {
            Debug.Log("Big Endian!");
        }
    }

    public static int GetSessionID()
    {
        return SessionID;
    }

    public static bool IsConnected()
    {
        if (mSession == null)
        {
            return false;
        }

        return mSession.mSocket.Connected;
    }

    /// <summary>
    /// Each eAsyncOp slot holds the callback while that operation is pending and is reset to null
    /// when it completes, so a non-null slot means the operation is in flight.
    /// </summary>
    public static bool IsBeginConnect()
    {
        if (mSession == null)
        {
            return false;
        }

        return (mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Connect] != null);
    }

    public static bool IsBeginClose()
    {
        if (mSession == null)
        {
            return false;
        }

        return (mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Close] != null);
    }

    public static bool IsBeginReceive()
    {
        if (mSession == null)
        {
            return false;
        }

        return (mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Receive] != null);
    }

    public static bool IsBeginSend()
    {
        if (mSession == null)
        {
            return false;
        }

        return (mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Send] != null);
    }

    /// <summary>
    /// Returns true both when a new connection is started and when a session already exists. It
    /// returns false only when starting fails with a SocketException.
    /// </summary>
    public static bool Connect(string Address, int port)
    {
        lock (mLock)
        {
            try
            {
                if (mSession == null)
                {
                    mSession = new ClientSession();
                }
                else
                {
                    return true; // 上一个请求还在进行：排在它后面，连接关闭后再发
                }
                mAddress = Address;
                mPort = port;

                IPAddress ip = IPAddress.Parse(Address);
                IPEndPoint ipEndPoint = new IPEndPoint(ip, port);

                // The slot is set before BeginConnect, so IsBeginConnect is true while the connect
                // is pending; OnConnectTimeout relies on this.
                mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Connect] = new AsyncCallback(ConnectCallback);
                mSession.InitSocket();
                mSession.mSocket.BeginConnect(ipEndPoint, mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Connect], mSession);
                // Armed only after the connect has started; ConnectCallback disarms it on
                // completion.
                mConnectTimer.Enabled = true;
            }
            catch (SocketException e)
            {
                Debug.Log("connect except " + e.Message);
                // Clearing the session lets the next call start over.
                mSession = null;
                return false; // return, otherwise controller will throw exception
            }
        }
        return true;
    }

    /// <summary>
    /// Closes the socket at once, without a graceful disconnect, and drops the session along with
    /// any queued buffers. HttpGameNetwork calls this on application quit.
    /// </summary>
    public static void Shutdown()
    {
        if (mSession == null)
        {
            return;
        }
        mSession.mSocket.Close();
        mSession = null;
        mConnectTimer.Enabled = false;
    }

    /// <summary>
    /// Starts a graceful disconnect and ignores the call when nothing is connected or a close is
    /// already pending. CloseCallback later posts ConnectClose.
    /// </summary>
    public static void Close()
    {
        lock (mLock)
        {
            if (!IsConnected())
            {
                return;
            }

            if (IsBeginClose())
            {
                return;
            }

            mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Close] = new AsyncCallback(CloseCallback);
            mSession.mSocket.Shutdown(SocketShutdown.Both);
            mSession.mSocket.BeginDisconnect(true, mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Close], mSession);
        }
    }

    public static void SendMsg(Byte[] msg)
    {
        lock (mLock)
        {
            // Only queues the bytes; they go out when OnConnectSuccess calls Send. The session
            // must exist, which HttpGameNetwork.SendMsg arranges by calling Connect first.
            mSession.mSendBuf.AddLast(msg);
        }
    }

    /// <summary>
    /// Runs on the main thread so handlers can touch game state. Each event is taken under the lock
    /// and handled outside it, so callbacks can keep posting while handlers run.
    /// </summary>
    public static void DispatchEvent()
    {
        while (mClientEvent.Count > 0)
        {
            ClientEvent ce = new ClientEvent();
            lock (mLock)
            {
                ce = mClientEvent.First.Value;
                mClientEvent.RemoveFirst();
            }

            // ReceivePack events go to HttpGameNetwork.OnReceivePack, which routes them by pid.
            switch (ce.mEventID)
            {
                case ClientEventID.ConnectSuccess:
                    OnConnectSuccess(ce);
                    break;
                case ClientEventID.ConnectFail:
                    OnConnectFail(ce);
                    break;
                case ClientEventID.ConnectClose:
                    OnConnectClose(ce);
                    break;
                case ClientEventID.ReceivePack:
                    HttpGameNetwork.OnReceivePack(ce);
                    break;
            }
        }
    }

    //-----------------------------------------------------------------------
    // Event Handle

    private static void OnConnectTimeout(object src, System.Timers.ElapsedEventArgs ar)
    {
        // Runs on a timer thread. Closing the socket makes the pending EndConnect in
        // ConnectCallback throw ObjectDisposedException, so the ConnectFail posted here is the
        // failure report.
        mConnectTimer.Enabled = false;
        lock (mLock)
        {
            // if it is connected or closed, need not do it
            if (!IsBeginConnect())
            {
                return;
            }
            if (mSession == null)
            {
                return;
            }
            Global.Instance.SetSysNotice(6);
            // inform the connector thread
            mSession.mSocket.Close();

            mClientEvent.AddLast(new ClientEvent(mSession, ClientEventID.ConnectFail));
        }
    }

    private static void OnConnectSuccess(ClientEvent ce)
    {
        // Events from a session that was replaced or cleared after they were posted are dropped.
        if (ce.mSession != mSession)
        {
            return;
        }

        if (mSession == null)
        {
            return;
        }

        if (mSession == null)
        {
            return;
        }
        
        // Clearing the Connect slot ends the pending state that OnConnectTimeout checks. Send then
        // transmits the first queued buffer.
        mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Connect] = null;
        Send();
    }

    private static void OnConnectFail(ClientEvent ce)
    {
        if (ce.mSession != mSession) 
        {
            return;
        }
        Global.Instance.SetSysNotice(14);
        
        if (mSession == null)
        { 
            return;
        }
        
        // With the session cleared, the next Connect creates a new one; buffers queued on the
        // failed session are dropped with it.
        mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Connect] = null;
        mSession = null;
        mConnectFail();
    }

    private static void OnConnectClose(ClientEvent ce)
    {
        if (ce.mSession != mSession)
        {
            return;
        }

        // Send transmits only one buffer per connection, so any others are still here; they are
        // kept before the session is cleared.
        LinkedList<Byte[]> waiting = mSession.mSendBuf;
        mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Close] = null;
        mSession = null;
        mConnectClose();
        // Connect sees no session and opens a new one, and the waiting list then replaces that
        // session's buffer list. Example: three SendMsg calls before the first connect completes
        // give three connections in turn, one message each.
        if (waiting.Count > 0 && Connect(mAddress, mPort))
        {
            mSession.mSendBuf = waiting;
        }
    }

    //-----------------------------------------------------------------------
    // Call Back
    private static void ConnectCallback(IAsyncResult ar)
    {
        // Runs on a thread-pool thread after BeginConnect; the result is posted as an event rather
        // than handled here.
        lock (mLock)
        {
            try
            {
                // seesion has replace
                if (mSession != ar.AsyncState) 
                {
                    return;
                }
                //if it is timeout ,nead not do it.
                mConnectTimer.Enabled = false;
                // complete
                mSession.mSocket.EndConnect(ar);
                if (mSession.mSocket.Connected) 
                {
                    mClientEvent.AddLast(new ClientEvent(mSession, ClientEventID.ConnectSuccess));
                } 
                else 
                {
                    mClientEvent.AddLast(new ClientEvent(mSession, ClientEventID.ConnectFail));
                    mSession.mSocket.Close();
                }
            }
            catch (SocketException ce)
            {
                Debug.Log(ce.Message);
                mSession.mSocket.Close();
                mClientEvent.AddLast(new ClientEvent(mSession, ClientEventID.ConnectFail));
            }
            catch (ObjectDisposedException ce)
            {
                // socket was closed by the timeout, which already reported the failure
                Debug.Log(ce.Message);
            }
        }
    }

    private static void CloseCallback(IAsyncResult ar)
    {
        lock (mLock)
        {
            try
            {
                if (mSession != ar.AsyncState) 
                {
                    return;
                }
                mSession.mSocket.EndDisconnect(ar);
                mClientEvent.AddLast(new ClientEvent(mSession, ClientEventID.ConnectClose));
            }
            catch (SocketException ce)
            {
                Debug.Log(ce.Message);
            }
        }
    }

    /// <summary>
    /// Accumulates reply bytes in mBuf until the total declared by the receive header has arrived,
    /// then splits the reply into packs.
    /// </summary>
    private static void ReceiveCallback(IAsyncResult ar)
    {
        lock (mLock)
        {
            try
            {
                if (ar.AsyncState != mSession)
                {
                    return;
                }

                if (!IsConnected()) 
                {
                    return;
                }
                mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Receive] = null;

                // Complete
                int nRecvSize = mSession.mSocket.EndReceive(ar);
                // Zero bytes means the peer closed the connection.
                if (nRecvSize == 0)
                {
                    mSession.mSocket.Close();
                    mClientEvent.AddLast(new ClientEvent(mSession, ClientEventID.ConnectClose));
                    return;
                }
                // Each chunk is appended at mReadAllSize, so a reply that arrives over several
                // reads is rebuilt in mBuf.
                Array.Copy(mSession.mReceiveBuf, 0, mSession.mBuf, mSession.mReadAllSize, nRecvSize);
                mSession.mReadAllSize += nRecvSize;
                
                int p = 0;
                // read header
                if (!mSession.mHasHead)
                {
                    // Copies header bytes from the start of mBuf until NetMsg.MsgReceiveHeadSize
                    // have been read; a shorter first chunk waits for more data.
                    while (p < mSession.mReadAllSize && mSession.mHeadSize < NetMsg.MsgReceiveHeadSize)
                    {
                        mSession.mHeadBuf[mSession.mHeadSize] = mSession.mBuf[p];
                        ++p;
                        ++mSession.mHeadSize;
                    }
                    if (mSession.mHeadSize != NetMsg.MsgReceiveHeadSize)
                    {
                        Debug.Log("error:mSession.mHeadSize != NetMsg.MsgHeadSize");
                        Receive();
                        return;
                    }

                    // total size little end
                    mSession.mNeedReadAllSize = (int)mSession.mHeadBuf[0] + ((int)mSession.mHeadBuf[1] << 8) + ((int)mSession.mHeadBuf[2] << 16) + (int)mSession.mHeadBuf[3];
                    mSession.mHasHead = true;
                }
                
                // The declared total includes the header. Example: a total of 30 with a first
                // chunk of 20 issues another Receive; when 10 more bytes arrive, 30 equals 30 and
                // parsing starts.
                if (mSession.mNeedReadAllSize != mSession.mReadAllSize)
                {
                    Receive();
                    return;
                }

                p = NetMsg.MsgReceiveHeadSize;
                // Each pack holds one byte of message-head length, that many head bytes, two bytes
                // of data length (low byte first), then the data. The loop walks the packs until
                // the buffer ends.
                while (p < mSession.mReadAllSize)
                {
                    // A single byte, so a message head is at most 255 bytes.
                    int proHeadSize = (int)mSession.mBuf[p];
                    ++p;

                    mSession.mProHeadBuf = new Byte[proHeadSize];
                    mSession.mProHeadSize = 0;
                    for (; p < mSession.mReadAllSize && mSession.mProHeadSize < proHeadSize; ++p)
                    {
                        mSession.mProHeadBuf[mSession.mProHeadSize] = mSession.mBuf[p];
                        ++mSession.mProHeadSize;
                    }
                    if (mSession.mProHeadSize != proHeadSize)
                    {
                        Debug.Log("error : mSession.mProHeadSize : " + mSession.mProHeadSize + " != ProHeadSize : " + proHeadSize);
                        // A truncated head stops parsing and starts a graceful close.
                        Close();
                        return;
                    }

                    var proHead = new MessageHead();
                    proHead.Parse(mSession.mProHeadBuf, 0, proHeadSize);
                    mSession.mProHead.Pid = proHead.pid;

                    // A zero session id leaves the stored SessionID unchanged.
                    if (proHead.session_id != 0)
                    {
                        SessionID = proHead.session_id;
                    }

                    // second byte
                    Int32 nDataLow = mSession.mBuf[p];
                    ++p;
                    // high byte
                    Int32 nDataHigh = ((int)mSession.mBuf[p]) << 8;
                    ++p;

                    // Example: a low byte of 0x10 and a high byte of 0x01 give 16 + 256 = 272 data
                    // bytes.
                    int nLogicSize = nDataLow + nDataHigh;
                    mSession.mDataBuf = new Byte[nLogicSize];
                    mSession.mDataSize = 0;
                    for (; p < mSession.mReadAllSize && mSession.mDataSize < nLogicSize; ++p)
                    {
                        mSession.mDataBuf[mSession.mDataSize] = mSession.mBuf[p];
                        ++mSession.mDataSize;
                    }
                    if (mSession.mDataSize != nLogicSize)
                    {
                        Debug.Log("error : mSession.mDataSize : " + mSession.mDataSize + " != DataBufSize : " + nLogicSize);
                        return;
                    }

                    mClientEvent.AddLast(new ClientEvent(mSession, ClientEventID.ReceivePack, mSession.mProHead, mSession.mDataBuf, nLogicSize));
                }

                // Clears all parse state after a complete reply.
                mSession.mReadAllSize = 0;
                mSession.mNeedReadAllSize = 0;
                mSession.mHasHead = false;
                mSession.mHeadSize = 0;
                mSession.mProHeadSize = 0;
                mSession.mProHeadBuf = null;
                mSession.mDataSize = 0;
                mSession.mDataBuf = null;

                // A complete reply ends the exchange: the socket is disconnected, and
                // CloseCallback posts ConnectClose, which reconnects if more buffers are waiting.
                mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Close] = new AsyncCallback(CloseCallback);
                mSession.mSocket.Shutdown(SocketShutdown.Both);
                mSession.mSocket.BeginDisconnect(true, mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Close], mSession);
            }
            catch (ObjectDisposedException ce)
            {
                Debug.Log(ce.Message);
                // Any failure here closes the socket and posts ConnectClose, whose handler clears
                // the session and reconnects if buffers are waiting.
                mSession.mSocket.Close();
                mClientEvent.AddLast(new ClientEvent(mSession, ClientEventID.ConnectClose));
            }
            catch (Exception ce)
            {
                Debug.Log(ce.Message);
                mSession.mSocket.Close();
                mClientEvent.AddLast(new ClientEvent(mSession, ClientEventID.ConnectClose));
            }
        }
    }

    /// <summary>
    /// Clears the Send slot and starts waiting for the reply, unless a close is pending.
    /// </summary>
    private static void SendCallback(IAsyncResult ar)
    {	
        lock (mLock)
        {
            if (ar.AsyncState != mSession)
            {
                return;
            }

            if (!IsConnected()) 
            {
                return;
            }
            mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Send] = null;

            if (IsBeginClose())
            {
                return;
            }

            Receive();
        }
    }

    //-------------------------------------------------------
    private static void Receive()
    {
        System.Threading.Thread.Sleep (1);
        // The guards below keep at most one receive pending, and start none while disconnected or
        // closing.
        lock (mLock)
        {
            if (!IsConnected())
            {
                return;
            }
            
            if (IsBeginClose())
            {
                return;
            }
            
            if (IsBeginReceive())
            {
                return;
            }

            mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Receive] = new AsyncCallback(ReceiveCallback);
            mSession.mSocket.BeginReceive(mSession.mReceiveBuf, 0, mSession.mReceiveBuf.Length, SocketFlags.None,
                                  mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Receive], mSession);
        }
    }

    private static void Send()
    {
        // At most one send is in flight. Only the first queued buffer is taken, and the rest stay
        // for later connections.
        lock (mLock)
        {
            if (!IsConnected()) 
            {
                return;
            }

            if (IsBeginClose())
            {
                return;
            }

            if (IsBeginSend()) 
            {
                return;
            }

            if (mSession.mSendBuf.Count < 1) 
            {
                return;
            }
            var msg = mSession.mSendBuf.First.Value;
            mSession.mSendBuf.RemoveFirst();

            mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Send] = new AsyncCallback(SendCallback);
            mSession.mSocket.BeginSend(msg, 0, msg.Length, SocketFlags.None,
                                       mSession.mAsyncOps[(int)NetMsg.eAsyncOp.Send], mSession);
        }
            
    }
}
