/// <summary>
/// 主服务器协议的包格式：
/// 发送：[4字节总长][1字节协议头长][MessageHead][协议数据]
/// 接收：[4字节总长]，之后每个包 [1字节协议头长][MessageHead][2字节数据长][协议数据]
/// 总长包含包头，均为小端。
/// </summary>
public static class NetMsg
{
    // 异步操作，ClientSession.mAsyncOps 的下标
    public enum eAsyncOp
    {
        Connect,
        Close,
        Receive,
        Send,
        Count,
    }

    // 收到的包的头：4字节总长
    public const int MsgReceiveHeadSize = 4;

    // 发出的包的头：4字节总长 + 1字节协议头长
    public const int MsgSendHeadSize = 5;

    // 协议头(MessageHead)的缓存大小，长度用一个字节表示
    public const int MsgProtoHeadSize = 255;

    // 协议数据及一次回应的缓存大小
    public const int MsgBufSize = 1024 * 1024;

    /// <summary>
    /// 收到的包的协议头。
    /// </summary>
    public struct ProHead
    {
        public int Pid;
        public string Sessionid;
    }
}
