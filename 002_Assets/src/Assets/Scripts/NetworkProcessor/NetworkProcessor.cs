/*
 * Frames game messages for a TCP connection and turns received bytes back into packets. Send
 * prefixes each serialized message with an 8-byte head (total length, then id) and hands it to the
 * socket. The socket's receive thread calls OnReceiveMsg, which cuts out complete packets, keeps
 * any partial tail in MsgIncompleteBuffer_ and queues the packets under m_lockObject. Update,
 * called from the main thread, drains the queue into handlers registered by pid. Connection
 * callbacks update SocketStatus_ and raise the public Action events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 包数据. 协议id， 协议数组长度，协议数组
/// </summary>
class Packet
{
    public int pid;
    public int length;
    public byte[] data;
}

/// <summary>
/// 网络包处理对象。
/// </summary>
public sealed class NetworkProcessor : ISocektEvent
{
    // socket 状态
    private SocketStatus SocketStatus_;

    // socket 对象
    private ISocket TcpSocket_;

    // 当前处理的数据
    private byte[] MsgBuffer_;

    // 未接收完整的数据
    private byte[] MsgIncompleteBuffer_;

    // 协议队列
    private Queue<Packet> MessageQueue_;

    // 协议处理方法
    private Dictionary<int, PacketHandle> MsgHandleDic_;

    /// <summary>
    /// Optional listeners, each checked for null before it is raised. They are raised from socket
    /// callbacks that run on connect, timeout or receive threads rather than the main thread.
    /// </summary>
    public Action OnEstablishSocketEvent;
    public Action OnTimeOutEvent;
    public Action OnCloseSocketEvent;

    // 单例
    public static readonly NetworkProcessor Instance = new NetworkProcessor();

    //对象锁
    private static readonly object m_lockObject = new object();

    // tcp包头的大小
    private static readonly int PacketHeadSize_ = 8;

    // 协议缓存的大小 
    private static readonly int MaxProtoBuffSize_ = 2048;

    // tcp msg头buffer
    private static byte[] msgHeadBuf_ = new byte[8];
    
    // 数据缓存
    private static byte[] ProtoDataBuf_ = new byte[MaxProtoBuffSize_];

    /// <summary>
    /// 构造函数。
    /// </summary>
    private NetworkProcessor()
    {
        MessageQueue_ = new Queue<Packet>();
        // The socket reports back to this object through ISocektEvent.
        TcpSocket_ = new TcpSocket(this);
        MsgHandleDic_ = new Dictionary<int, PacketHandle>();
        SocketStatus_ = SocketStatus.E_SOCKET_CLOSED;
    }

    public SocketStatus CurSocketStatus
    {
        get { return SocketStatus_; }
    }

    /// <summary>
    /// 设置连接服务器地址.
    /// </summary>
    /// <param name="ip">IP地址</param>
    /// <param name="port">端口</param>
    public void SetHost(string ip, UInt16 port)
    {
        this.TcpSocket_.SetHost(ip, port);
    }

    /// <summary>
    /// 连接服务器
    /// </summary>
    public void Connect()
    {
        // Status stays CONNECTING until OnEstablishSocket or OnTimeOut changes it.
        this.SocketStatus_ = SocketStatus.E_SOCKET_CONNECTING;
        this.TcpSocket_.Connect();
    }
    
    /// <summary>
    /// 中断连接
    /// </summary>
    public void DisConnect()
    {
        this.TcpSocket_.DisConnect();
    }

    /// <summary>
    /// 发送协议
    /// </summary>
    /// <param name="id">协议ID</param>
    /// <param name="msg">协议内容</param>
    public void Send(int id, ProtoMessage msg)
    {
        // The total length counts the 8-byte head too. Example: a 20-byte message gives msgLength
        // 28, written as the first 4 bytes, with the id in bytes 4 to 7; BitConverter uses the
        // machine's byte order.
        int msgLength = msg.ByteSize() + PacketHeadSize_;
        byte[] lenBuff = System.BitConverter.GetBytes(msgLength);
        Buffer.BlockCopy(lenBuff, 0, msgHeadBuf_, 0, 4);
        byte[] idBuff = System.BitConverter.GetBytes(id);
        Buffer.BlockCopy(idBuff, 0, msgHeadBuf_, 4, 4);

        // Serializes into the shared 2048-byte ProtoDataBuf_, so the message must fit within that
        // size.
        msg.Serialize(NetworkProcessor.ProtoDataBuf_, 0);

        byte[] sendBuffer = new byte[msgLength];
        Buffer.BlockCopy(msgHeadBuf_, 0, sendBuffer, 0, PacketHeadSize_);
        Buffer.BlockCopy(ProtoDataBuf_, 0, sendBuffer, PacketHeadSize_, msg.ByteSize());

        this.TcpSocket_.Send(sendBuffer);
    }

    /// <summary>
    /// 协议处理（连接中接到的协议）
    /// </summary>
    public void Update()
    {
        // Handlers run while the lock is held, so the receive thread waits in BuildMessage until
        // the queue is drained. Packets whose pid has no registered handler are dropped.
        lock (m_lockObject)
        {
            while (this.MessageQueue_.Count != 0)
            {
                Packet msg = this.MessageQueue_.Dequeue();
                if (this.MsgHandleDic_.ContainsKey(msg.pid))
                {
                    // Handlers receive an empty session string.
                    this.MsgHandleDic_[msg.pid](msg.pid, string.Empty,msg.data, msg.length);
                }
            }
        }
    }

    /// <summary>
    /// socket 连接成功回调。
    /// </summary>
    public void OnEstablishSocket()
    {
        this.SocketStatus_ = SocketStatus.E_SOCKET_CONNECTED;

        if (null != this.OnEstablishSocketEvent)
        {
            this.OnEstablishSocketEvent();
        }
    }

    /// <summary>
    /// socket收到数据时回调
    /// </summary>
    /// <param name="buffer">接受的数据</param>
    /// <param name="msgLength">数据长度</param>
    public void OnReceiveMsg(byte[] buffer, int msgLength)
    {
        UnityEngine.Debug.Log("Receive Message:" + msgLength.ToString());
        // A tail left by the previous call is prepended so that a packet split across reads is
        // rebuilt; msgLength then becomes the merged length.
        if (null == MsgIncompleteBuffer_)
        {
            MsgBuffer_ = buffer;
        }
        else
        {
            byte[] dataBuffer;
            dataBuffer = new byte[MsgIncompleteBuffer_.Length + msgLength];
            Buffer.BlockCopy(MsgIncompleteBuffer_, 0, dataBuffer, 0, MsgIncompleteBuffer_.Length);
            Buffer.BlockCopy(buffer, 0, dataBuffer, MsgIncompleteBuffer_.Length, msgLength);
            MsgIncompleteBuffer_ = null;
            MsgBuffer_ = dataBuffer;
            msgLength = MsgBuffer_.Length;
        }

        int offSet = 0;
        //make msg
        while (true)
        {
            if (offSet == msgLength)
            {
                break;
            }

            // 小于8字节的数据包
            if (msgLength - offSet < 8)
            {
                int size = msgLength - offSet;
                byte[] temp = new byte[size];
                Buffer.BlockCopy(MsgBuffer_, offSet, temp, 0, size);
                MsgIncompleteBuffer_ = temp;
                break;
            }

            // 超过包头大小4个字节的数据
            int msgSize = BitConverter.ToInt32(MsgBuffer_, offSet);

            // The declared size covers the whole packet, so when fewer bytes remain, the rest is
            // kept for the next read.
            if (msgSize > (msgLength - offSet))
            {
                int size = msgLength - offSet;
                byte[] temp = new byte[size];
                Buffer.BlockCopy(this.MsgBuffer_, offSet, temp, 0, size);
                this.MsgIncompleteBuffer_ = temp;
                break;
            }

            // tcp 的包大小
            byte[] buff = new byte[msgSize];
            Buffer.BlockCopy(this.MsgBuffer_, offSet, buff, 0, msgSize);

            // 协议id
            int id = BitConverter.ToInt32(buff, 4);

            // 协议内容长度
            int len = msgSize - PacketHeadSize_;
            // 协议内容
            byte[] protoBuffer = new byte[len];
            Buffer.BlockCopy(buff, PacketHeadSize_, protoBuffer, 0, (msgSize - PacketHeadSize_));
            this.BuildMessage(protoBuffer, len, id);
            // Example: 30 bytes holding a 28-byte packet yield one packet with a 20-byte body,
            // leaving offSet at 28; the 2-byte tail is under 8, so it is kept.
            offSet += msgSize;
        }
    }

    /// <summary>
    /// Socket 断开连接回调
    /// </summary>
    public void OnCloseSocket()
    {
        UnityEngine.Debug.Log("与服务器连接断开");
        this.SocketStatus_ = SocketStatus.E_SOCKET_CLOSED;
        // Dropping the tail keeps bytes from a closed connection out of the next one.
        this.MsgIncompleteBuffer_ = null;
        if (null != this.OnCloseSocketEvent)
        {
            this.OnCloseSocketEvent();
        }
    }

    /// <summary>
    /// 连接超时的回调
    /// </summary>
    public void OnTimeOut()
    {
        UnityEngine.Debug.Log("网络连接超时");
        this.SocketStatus_ = SocketStatus.E_SOCKET_TIMEOUT;
        if (null != this.OnTimeOutEvent)
        {
            this.OnTimeOutEvent();
        }
    }

    /// <summary>
    /// 注册协议处理 方法
    /// </summary>
    /// <param name="pid">协议id</param>
    /// <param name="hander">处理协议</param>
    public void RegisterMessageHandler(int pid, PacketHandle hander)
    {
        // The first handler for a pid is kept; later registrations are ignored silently.
        if (!this.MsgHandleDic_.ContainsKey(pid))
        {
            this.MsgHandleDic_.Add(pid, hander);
        }
    }

    /// <summary>
    /// 创建协议
    /// </summary>
    /// <param name="buffer">协议内容</param>
    /// <param name="buffSize">协议长度</param>
    /// <param name="pid">协议id</param>
    private void BuildMessage(byte[] buffer, int buffSize, int pid)
    {
        // Runs on the receive thread; the lock pairs it with Update on the main thread.
        lock (m_lockObject)
        {
            //make msg
            Packet msg = new Packet();
            msg.pid = pid;
            msg.length = buffSize;
            msg.data = buffer;

            this.MessageQueue_.Enqueue(msg);
        }
    }
}
