/*
 * Ties game systems to NetBase through a Unity component. Awake allocates serialization buffers
 * and the pid-to-handler table. Start subscribes to NetBase's connection events and lets each
 * system register handlers. Update drains NetBase events on the main thread, and received packs
 * come back through OnReceivePack. SendMsg starts or reuses a connection and queues one framed
 * message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto;

public class HttpGameNetwork : MonoBehaviour
{
    /// <summary>
    /// Stays false until Start runs and again after quit, so Update dispatches nothing outside that
    /// window.
    /// </summary>
    static bool mIsStart = false;
    static private Dictionary<int, PackHandle> mDispatcher;

    static private byte[] ProtoHeadBuf = null;
    static private byte[] ProtoDataBuf = null;
    
    private void Awake()
    {
        ProtoHeadBuf = new byte[NetMsg.MsgProtoHeadSize];
        ProtoDataBuf = new byte[NetMsg.MsgBufSize];
        
        mDispatcher = new Dictionary<int, PackHandle>();
    }
    
    void Start()
    {
        mIsStart = true;

        // bind Event 
        NetBase.mConnectSuccess += new EventHandle(OnGCEvent_ConnectSuccess);
        NetBase.mConnectFail += new EventHandle(OnGCEvent_ConnectFail);
        NetBase.mConnectClose += new EventHandle(OnGCEvent_ConnectClose);

        // Register needs the table built in Awake, so handlers can only be added after Awake has
        // run.
        Register((int)Pid.PID_S2C_SYSTEM, new PackHandle(OnS2CSystem));

        //components register
        PlayerSys.Init();
        PlatformSys.Init();
        BattleSys.Init();
        QuestSys.Init();
        PackageSys.Init();
        ChatSys.Init();
        AbysmSys.RegisterMsg();
        ArenaSys.RegisterMsg();
        ColosseumSys.RegisterMsg();
    }

    static void OnS2CSystem(int pid, string sessionId, byte[] msg, int size)
    {
        S2CSystem res = new S2CSystem();
        res.Parse(msg, 0, size);
        // Only these two types show a notice, but every system message returns to the login scene.
        if (res.msg_type == S2CSystem.Type.InvalidSession || res.msg_type == S2CSystem.Type.NotInGame)
        {
            Global.Instance.SetSysNotice(10);
        }
        Global.LoadSceneByName("login");
    }

    void Update()
    {
        if (!mIsStart)
        {
            return;
        }
        NetBase.DispatchEvent();
    }

    void OnApplicationQuit()
    {
        mIsStart = false;
        NetBase.Shutdown();
        DestroyObject(this.gameObject);
    }

    // netbase event dispatcher
    public static bool Register(int MsgID, PackHandle fn)
    {
        // The first handler for a pid is kept; a duplicate returns false.
        if (mDispatcher.ContainsKey(MsgID))
        {
            Debug.Log("msgid:" + MsgID + " is registered");
            return false;
        }
        mDispatcher.Add(MsgID, fn);
        return true;
    }

    public static int GetSessionID()
    {
        return NetBase.GetSessionID();
    }

    public static void OnReceivePack(ClientEvent ce)
    {
        PackHandle fn = null;
        // Packs with no handler, or with a null one, are dropped.
        if (!mDispatcher.TryGetValue(ce.mProHead.Pid, out fn))
        {
            return;
        }

        if (fn == null)
        {
            return;
        }

        fn(ce.mProHead.Pid, ce.mProHead.Sessionid, ce.mData, ce.Size);
    }

    public static void SendMsg(System.Int32 ID, ProtoMessage msg)
    {
        // Connect also returns true when a session already exists; in that case this message
        // queues behind the pending one.
        if (!NetBase.Connect(RuntimeSetting.GameServerIp, RuntimeSetting.GameServerPort))
        {
            Debug.Log("connect fail");
            return;
        }

        var proHead = new MessageHead();
        proHead.pid = ID;
        // Every message except login must carry the session id the server returned earlier;
        // without one, the message is not queued.
        if (ID != (int)Pid.PID_C2S_PLAYER_LOGIN)
        {
            proHead.session_id = GetSessionID();
            if (proHead.session_id == 0)
            {
                Debug.Log("SendMsg error: Have not session_id");
                return;
            }
        }
        // The head size must fit in one byte, since byte 4 carries it.
        System.Byte HeadSize = (System.Byte)proHead.ByteSize();
        System.Int16 DataSize = (System.Int16)msg.ByteSize();
        System.Int64 MsgSize = HeadSize + DataSize + NetMsg.MsgSendHeadSize;
        System.Byte[] Context = new System.Byte[MsgSize];

        // MsgSize counts the framing head too and is written low byte first.
        Context[0] = (System.Byte)(uint)(MsgSize & 0xFF);
        Context[1] = (System.Byte)(uint)((MsgSize >> 8) & 0xFF);
        Context[2] = (System.Byte)(uint)((MsgSize >> 16) & 0xFF);
        Context[3] = (System.Byte)(uint)((MsgSize >> 32) & 0xFF);
        Context[4] = (System.Byte)HeadSize;
        proHead.Serialize(ProtoHeadBuf, 0);
        msg.Serialize(ProtoDataBuf, 0);

        //头的连续复制
        Buffer.BlockCopy(ProtoHeadBuf, 0, Context, NetMsg.MsgSendHeadSize, HeadSize);
        //数据的连续复制
        Buffer.BlockCopy(ProtoDataBuf, 0, Context, NetMsg.MsgSendHeadSize + HeadSize, DataSize);
        //发送数据
        NetBase.SendMsg(Context);
    }
    private static void OnGCEvent_ConnectSuccess()
    {
    }
    /// <summary>
    /// Returns to the login scene unless that scene is already loaded.
    /// </summary>
    private static void OnGCEvent_ConnectFail()
    {
        if(Application.loadedLevelName != "login")
            Global.LoadSceneByName("login");
    }

    private static void OnGCEvent_ConnectClose()
    {
    }
};
