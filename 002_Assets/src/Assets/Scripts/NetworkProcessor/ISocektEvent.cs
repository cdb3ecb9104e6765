/// <summary>
/// socket 事件的接收者。
/// </summary>
public interface ISocektEvent
{
    // 连接成功
    void OnEstablishSocket();

    // 收到数据
    void OnReceiveMsg(byte[] buffer, int msgLength);

    // 连接断开
    void OnCloseSocket();

    // 连接超时
    void OnTimeOut();
}
