using System;
using System.Collections.Generic;
using System.Net.Sockets;

/// <summary>
/// 与主服务器的一次连接：socket、异步操作、待发送的包和接收的状态。
/// </summary>
public class ClientSession
{
    public Socket mSocket;
    public AsyncCallback[] mAsyncOps = new AsyncCallback[(int)NetMsg.eAsyncOp.Count];

    // 待发送的包
    public LinkedList<byte[]> mSendBuf = new LinkedList<byte[]>();

    // 一次接收的数据
    public byte[] mReceiveBuf = new byte[8192];

    // 已接收的整个回应
    public byte[] mBuf = new byte[NetMsg.MsgBufSize];
    public int mReadAllSize;
    public int mNeedReadAllSize;

    // 回应的包头(总长)
    public bool mHasHead;
    public byte[] mHeadBuf = new byte[NetMsg.MsgReceiveHeadSize];
    public int mHeadSize;

    // 当前包的协议头
    public byte[] mProHeadBuf;
    public int mProHeadSize;
    public NetMsg.ProHead mProHead;

    // 当前包的协议数据
    public byte[] mDataBuf;
    public int mDataSize;

    public void InitSocket()
    {
        mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
    }
}
