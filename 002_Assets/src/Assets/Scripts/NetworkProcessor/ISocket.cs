using System;

/// <summary>
/// socket 接口。
/// </summary>
public interface ISocket
{
    void SetHost(string ip, UInt16 port);

    void Connect();

    void DisConnect();

    void Send(byte[] buffer);
}
