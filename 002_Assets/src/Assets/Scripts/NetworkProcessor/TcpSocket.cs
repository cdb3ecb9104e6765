/*
 * Wraps a blocking IPv4 TCP socket and reports its lifecycle to an ISocektEvent receiver. Connect
 * starts an asynchronous connect and a background thread that waits up to 10 s for it. On success,
 * a background receive thread reads chunks of up to 2048 bytes and passes them to OnReceiveMsg. A
 * close by the peer or any receive error is reported through OnCloseSocket, and connect failures
 * or timeouts through OnTimeOut.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using UnityEngine;

public class TcpSocket : ISocket
{
    private Socket NativeSocket_;
    private IPAddress IpAddress_;
    private IPEndPoint IpEndPoint_;
    private int Port_;
    private Thread RecvMsgThread_;
    private ISocektEvent SocketEventReceiver_ = null;

    public TcpSocket(ISocektEvent receiver)
    {
        this.SocketEventReceiver_ = receiver;
    }

    #region 接口实现

    // 设置socket连接地址
    public void SetHost(string ip, UInt16 port)
    {
        this.IpAddress_ = IPAddress.Parse(ip);
        this.Port_ = port;
        this.IpEndPoint_ = new IPEndPoint(this.IpAddress_, this.Port_);
    }

    /// <summary>
    /// 连接服务器
    /// </summary>
    public void Connect()
    {
        // Drops any previous socket and receive thread before creating a new one.
        this.DisConnect();
        this.NativeSocket_ = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        IAsyncResult result = this.NativeSocket_.BeginConnect(IpEndPoint_, new AsyncCallback(this.OnConnectResult), this.NativeSocket_);
        Thread timeOutCheckThread = new Thread(new ParameterizedThreadStart(this.TimeOutCheck));
        timeOutCheckThread.IsBackground = true;
        // The wait thread is given the async result so it can block on its wait handle.
        timeOutCheckThread.Start(result);
    }

    /// <summary>
    /// 断开socket连接.
    /// </summary>
    public void DisConnect()
    {
        // Aborting the receive thread stops its blocking loop. Shutdown is called only on a
        // connected socket, and then both references are cleared.
        if (null != RecvMsgThread_)
        {
            RecvMsgThread_.Abort();
        }

        if (null != NativeSocket_ && NativeSocket_.Connected)
        {
            NativeSocket_.Shutdown(SocketShutdown.Both);
        }

        NativeSocket_ = null;
        RecvMsgThread_ = null;
    }

    /// <summary>
    /// 发送信息.
    /// </summary>
    public void Send(byte[] buffer)
    {
        //if is not connect the socket then return
        if (null == this.NativeSocket_)
        {
            return;
        }

        // Sends synchronously on the caller's thread. When there is no socket, or it is not
        // connected, the buffer is dropped without notice.
        if (this.NativeSocket_.Connected)
        {
            this.NativeSocket_.Send(buffer);
            UnityEngine.Debug.Log("send message ok");
        }
    }

    //超时检查.(连接服务器超时检查)
    public void TimeOutCheck(object obj)
    {
        IAsyncResult result = obj as IAsyncResult;
        if (null != result)
        {
            // Waits up to 10000 ms for the connect to finish; on timeout the socket is dropped and
            // the receiver is told.
            bool success = result.AsyncWaitHandle.WaitOne(10000, true);
            // time out
            if (!success)
            {
                this.DisConnect();
                SocketEventReceiver_.OnTimeOut();
                UnityEngine.Debug.LogWarning("connected time out");
            }
        }
    }

    #region 异步回调方法

    private void OnConnectResult(IAsyncResult result)
    {
        try
        {
            // AsyncState is the socket passed to BeginConnect, so a later Connect that replaces
            // NativeSocket_ does not change which socket is ended here.
            Socket socket = (Socket)result.AsyncState;
            socket.EndConnect(result);
            if (socket.Connected)
            {
                this.RecvMsgThread_ = new Thread(new ThreadStart(this.ReceiveMessage));
                this.RecvMsgThread_.IsBackground = true;
                this.RecvMsgThread_.Start();
                SocketEventReceiver_.OnEstablishSocket();
            }
        }
        catch
        {
            // Any failure to connect, including a refused connection, is reported as a timeout.
            UnityEngine.Debug.LogWarning("connect result  failed");
            SocketEventReceiver_.OnTimeOut();
        }

    }

    /// <summary>
    /// 接收数据。
    /// </summary>
    private void ReceiveMessage()
    {
        Socket socket = this.NativeSocket_;     // DisConnect (main thread) may set NativeSocket_ to null meanwhile
        while (true)
        {
            if (!socket.Connected)
            {
                socket.Close();
                this.SocketEventReceiver_.OnCloseSocket();
                break;
            }
            try
            {
                byte[] buffer = new byte[2048];
                // Blocks until data arrives. The chunk is passed on with its actual size, so the
                // receiver must use bufferSize rather than the array length.
                int bufferSize = socket.Receive(buffer);
                //大小不正确则认为是服务器主动停服.
                if (bufferSize <= 0)
                {
                    // 中断和服务器的连接
                    socket.Close();
                    this.SocketEventReceiver_.OnCloseSocket();
                    this.NativeSocket_ = null;
                    break;
                }
                if (buffer.Length > 0)
                {
                    this.SocketEventReceiver_.OnReceiveMsg(buffer, bufferSize);
                }
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogException(e);
                UnityEngine.Debug.LogWarning("there is have occur some error");
                // 中断和服务器的连接
                socket.Close();
                this.SocketEventReceiver_.OnCloseSocket();
                break;
            }
        }
    }
    #endregion
    #endregion
}
