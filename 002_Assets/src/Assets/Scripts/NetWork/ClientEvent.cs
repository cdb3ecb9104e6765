public enum ClientEventID
{
    ConnectSuccess,
    ConnectFail,
    ConnectClose,
    ReceivePack,
}

/// <summary>
/// 网络线程产生、主线程(NetBase.DispatchEvent)处理的事件。
/// </summary>
public class ClientEvent
{
    public ClientSession mSession;
    public ClientEventID mEventID;
    public NetMsg.ProHead mProHead;
    public byte[] mData;
    public int Size;

    public ClientEvent()
    {
    }

    public ClientEvent(ClientSession session, ClientEventID eventID)
    {
        mSession = session;
        mEventID = eventID;
    }

    public ClientEvent(ClientSession session, ClientEventID eventID, NetMsg.ProHead proHead, byte[] data, int size)
    {
        mSession = session;
        mEventID = eventID;
        mProHead = proHead;
        mData = data;
        Size = size;
    }
}
