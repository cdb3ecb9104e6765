// 网络连接事件(NetBase)
public delegate void EventHandle();

// 协议处理方法(HttpGameNetwork.Register)
public delegate void PackHandle(int pid, string sessionId, byte[] data, int size);
