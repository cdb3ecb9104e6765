// 协议处理方法(NetworkProcessor.RegisterMessageHandler)
public delegate void PacketHandle(int pid, string sessionId, byte[] data, int size);
