// Stand-in for the game's server (not rebuilt): a plain server on 127.0.0.1 that speaks the client's framing,
// logs each request (id and fields) and answers with the messages its reply script lists for that request id.
//   main server (NetBase/HttpGameNetwork): one request per connection,
//     request  [int32 total size][byte head size][MessageHead][message]
//     answer   [int32 total size] then per message [byte head size][MessageHead][int16 size][message]
//   PvP server (NetworkProcessor): a lasting connection of [int32 size incl. header][int32 id][message] packets;
//     the script's 'push' replies (to a request on either server) go on it, when their time has come.
// Usage: GameServer <reply script> [main port] [pvp port]
//        GameServer --encode <message> <text file> <output file>   (e.g. the reference data, ReferenceManager)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using proto;

public static class Program
{
    static ReplyScript Script_;
    static readonly object Lock_ = new object();
    static NetworkStream PvpStream_;           // the PvP client's connection, where pushed messages go
    static int PushRound_;                     // a 'drop' request starts a new round: older waiting pushes go
    const int SessionId = 1;

    public static int Main(string[] args)
    {
        if (args[0] == "--encode")
        {
            File.WriteAllBytes(args[3], Bytes(ReplyScript.LoadMessage(args[2], args[1])));
            return 0;
        }
        Script_ = ReplyScript.Load(args[0]);
        int mainPort = args.Length > 1 ? int.Parse(args[1]) : 9100;
        int pvpPort = args.Length > 2 ? int.Parse(args[2]) : 9101;
        TcpListener main = new TcpListener(IPAddress.Loopback, mainPort);
        TcpListener pvp = new TcpListener(IPAddress.Loopback, pvpPort);
        main.Start();
        pvp.Start();
        Log("game server on 127.0.0.1:" + mainPort + ", pvp on 127.0.0.1:" + pvpPort);
        new Thread(() => Accept(pvp, ServePvp)) { IsBackground = true }.Start();
        Accept(main, ServeMain);
        return 0;
    }

    static void Accept(TcpListener listener, Action<TcpClient> serve)
    {
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() =>
            {
                try
                {
                    using (client)
                    {
                        serve(client);
                    }
                }
                catch (Exception e)
                {
                    Log("connection closed: " + e.Message);
                }
            }) { IsBackground = true }.Start();
        }
    }

    static void ServeMain(TcpClient client)
    {
        NetworkStream stream = client.GetStream();
        byte[] size = ReadExactly(stream, 4);
        if (size == null)
        {
            return;
        }
        int total = size[0] | size[1] << 8 | size[2] << 16;
        byte[] body = ReadExactly(stream, total - 4);
        int headSize = body[0];
        MessageHead head = new MessageHead();
        head.Parse(body, 1, headSize);
        int dataOffset = 1 + headSize;

        MemoryStream answer = new MemoryStream();
        answer.Write(new byte[4], 0, 4);
        List<Reply> replies = Handle(head.pid, body, dataOffset, body.Length - dataOffset);
        Push(replies.FindAll(r => r.Push));
        foreach (Reply reply in replies.FindAll(r => !r.Push))
        {
            MessageHead replyHead = new MessageHead();
            replyHead.pid = reply.Id;
            replyHead.session_id = SessionId;
            byte[] headBytes = Bytes(replyHead);
            byte[] data = Bytes(reply.Message);
            answer.WriteByte((byte)headBytes.Length);
            answer.Write(headBytes, 0, headBytes.Length);
            answer.WriteByte((byte)(data.Length & 0xFF));
            answer.WriteByte((byte)(data.Length >> 8));
            answer.Write(data, 0, data.Length);
        }
        byte[] packet = answer.ToArray();
        Array.Copy(BitConverter.GetBytes(packet.Length), packet, 4);
        stream.Write(packet, 0, packet.Length);
        // the client reads the answer, then closes the connection
        while (stream.Read(new byte[256], 0, 256) > 0)
        {
        }
    }

    static void ServePvp(TcpClient client)
    {
        NetworkStream stream = client.GetStream();
        Log("pvp client connected");
        PvpStream_ = stream;
        while (true)
        {
            byte[] header = ReadExactly(stream, 8);
            if (header == null)
            {
                Log("pvp client left");
                if (PvpStream_ == stream)
                {
                    PvpStream_ = null;
                }
                return;
            }
            int size = BitConverter.ToInt32(header, 0);
            int id = BitConverter.ToInt32(header, 4);
            byte[] data = ReadExactly(stream, size - 8);
            List<Reply> replies = Handle(id, data, 0, data.Length);
            foreach (Reply reply in replies.FindAll(r => !r.Push && r.After <= 0))
            {
                SendPvp(stream, reply);
            }
            Push(replies.FindAll(r => r.Push || r.After > 0));
        }
    }

    // Sends the pushed replies on the PvP connection in their order, each when its time after the request has come.
    static void Push(List<Reply> replies)
    {
        if (replies.Count == 0)
        {
            return;
        }
        DateTime start = DateTime.Now;
        int round = PushRound_;
        new Thread(() =>
        {
            foreach (Reply reply in replies)
            {
                TimeSpan wait = start.AddSeconds(reply.After) - DateTime.Now;
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }
                if (round != PushRound_)
                {
                    return;
                }
                if (reply.Drop || reply.Close)
                {
                    PushRound_++;
                    Log(reply.Drop ? "waiting pushes dropped" : "pvp connection closed by the server");
                    if (reply.Close && PvpStream_ != null)
                    {
                        PvpStream_.Close();
                        PvpStream_ = null;
                    }
                    return;
                }
                NetworkStream stream = PvpStream_;
                if (stream == null)
                {
                    Log("no pvp client for " + reply.Id);
                    continue;
                }
                try
                {
                    SendPvp(stream, reply);
                }
                catch (Exception e)
                {
                    Log("pvp push failed: " + e.Message);
                }
            }
        }) { IsBackground = true }.Start();
    }

    static void SendPvp(NetworkStream stream, Reply reply)
    {
        byte[] message = Bytes(reply.Message);
        byte[] packet = new byte[message.Length + 8];
        Array.Copy(BitConverter.GetBytes(packet.Length), packet, 4);
        Array.Copy(BitConverter.GetBytes(reply.Id), 0, packet, 4, 4);
        Array.Copy(message, 0, packet, 8, message.Length);
        lock (stream)
        {
            stream.Write(packet, 0, packet.Length);
        }
        Log("pvp " + reply.Id + " " + reply.Message.GetType().Name);
    }

    static List<Reply> Handle(int id, byte[] buf, int offset, int len)
    {
        Type type;
        List<Reply> replies;
        ProtoMessage request = null;
        lock (Lock_)
        {
            if (Script_.RequestTypes.TryGetValue(id, out type))
            {
                request = (ProtoMessage)Activator.CreateInstance(type);
                request.Parse(buf, offset, len);
                Log("request " + id + ":");
                request.Print();
            }
            else
            {
                Log("request " + id + " (" + len + " bytes)");
            }
            if (!Script_.Replies.TryGetValue(id, out replies))
            {
                Log("no reply for " + id);
                replies = new List<Reply>();
            }
            replies = replies.FindAll(r => r.Answers(request));
            List<int[]> asked = replies.ConvertAll(r => r.Asked);
            replies = replies.FindAll(r => r.Answer == Math.Min(r.Asked[0], r.Asked[1]));
            foreach (int[] a in asked.Distinct())
            {
                a[0]++;
            }
            if (replies.Exists(r => r.Drop && r.After <= 0))
            {
                PushRound_++;
                Log("waiting pushes dropped");
            }
            replies = replies.FindAll(r => !(r.Drop && r.After <= 0));
            foreach (Reply reply in replies.FindAll(r => r.Message != null))
            {
                Log("reply " + reply.Id + " " + reply.Message.GetType().Name);
            }
        }
        return replies;
    }

    static byte[] Bytes(ProtoMessage msg)
    {
        byte[] buf = new byte[msg.ByteSize()];
        msg.Serialize(buf, 0);
        return buf;
    }

    static byte[] ReadExactly(Stream stream, int count)
    {
        byte[] buf = new byte[count];
        for (int read = 0; read < count;)
        {
            int n = stream.Read(buf, read, count - read);
            if (n <= 0)
            {
                return null;
            }
            read += n;
        }
        return buf;
    }

    static void Log(string text)
    {
        Console.WriteLine("[server] " + text);
    }
}
