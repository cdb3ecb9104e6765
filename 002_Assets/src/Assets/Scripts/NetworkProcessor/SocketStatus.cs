/// <summary>
/// socket 状态。
/// </summary>
public enum SocketStatus
{
    E_SOCKET_CLOSED,
    E_SOCKET_CONNECTING,
    // 连接中(PvPNetworkService.ConnectCheck 等待这个状态)
    E_SOCKET_STARTED = E_SOCKET_CONNECTING,
    E_SOCKET_CONNECTED,
    E_SOCKET_TIMEOUT,
}
