/*
 * Keeps a single persistent component that runs the PvP socket connection on top of
 * NetworkProcessor. The first access to Instance creates the GameObject, keeps it alive across
 * scene loads, and subscribes to the socket's connect, timeout and close events. Update pumps
 * NetworkProcessor every frame. Connect starts the socket together with a polling coroutine that
 * shows a notice when the socket ends up closed or timed out. Once the socket is established, a
 * login message carrying the HTTP session id and the player's SN is sent.
 */
using UnityEngine;
using System.Collections;
using proto;

public class PvPNetworkService : MonoBehaviour
{
    private static PvPNetworkService Instance_;
    public bool Connected { get; private set; }

    /// <summary>
    /// Lazily creates the singleton. The event subscriptions sit inside the null check so they are
    /// added only once.
    /// </summary>
    public static PvPNetworkService Instance
    {
        get
        {
            if(Instance_ == null)
            {
                var obj = new GameObject("PvPNetworkService");
                Instance_ = obj.AddComponent<PvPNetworkService>();
                GameObject.DontDestroyOnLoad(obj);

                NetworkProcessor.Instance.OnEstablishSocketEvent += Instance_.OnEstablishSocket;
                NetworkProcessor.Instance.OnTimeOutEvent += Instance_.OnTimeOut;
                NetworkProcessor.Instance.OnCloseSocketEvent += Instance_.OnCloseSocket;
            }
            return Instance_;
        }
    }

    public void Register(int pid, PacketHandle hander)
    {
        NetworkProcessor.Instance.RegisterMessageHandler(pid, hander);
    }

    /// <summary>
    /// NetworkProcessor only advances when this component's Update runs, so message handlers
    /// registered through Register fire on the main thread during Update.
    /// </summary>
    void Update()
    {
        NetworkProcessor.Instance.Update();
    }

    /// <summary>
    /// Shows a waiting notice without buttons, points NetworkProcessor at the game server IP and
    /// the PvP port, connects, then starts ConnectCheck to watch the outcome.
    /// </summary>
    public void Connect()
    {
        UINotice.Instance.ShowPVPNotice(Global.GetSysNotice(400037) , _ButtonType.noButton , _OperateType.pvpconectnotice);
        NetworkProcessor.Instance.SetHost(RuntimeSetting.GameServerIp, (ushort)RuntimeSetting.PVPServerPort);
		Debug.Log("PVPServerInfo:" + RuntimeSetting.GameServerIp.ToString() + RuntimeSetting.PVPServerPort.ToString());
        NetworkProcessor.Instance.Connect();
        StartCoroutine(ConnectCheck());
    }

    /// <summary>
    /// The coroutines are stopped before the socket closes, so ConnectCheck does not see the closed
    /// state and show a failure notice for a disconnect the client asked for.
    /// </summary>
    public void DisConnect()
    {
        StopAllCoroutines();

        Connected = false;
        NetworkProcessor.Instance.DisConnect();
    }

    /// <summary>
    /// Runs on the socket-established event. It is the only place Connected becomes true, and it
    /// immediately sends the PvP login.
    /// </summary>
    void OnEstablishSocket()
    {
        Connected = true;
        C2SLoginPVP msg = new C2SLoginPVP();
        msg.sessionid = HttpGameNetwork.GetSessionID();
        msg.sn = PlayerSys.GetSN();
        NetworkProcessor.Instance.Send(2000, msg);
    }

    public void Send(int id, ProtoMessage msg)
    {
        NetworkProcessor.Instance.Send(id, msg);
    }

    void OnTimeOut()
    {
        Connected = false;
    }

    void OnCloseSocket()
    {
        Connected = false;
    }

    void OnDestroy()
    {
        NetworkProcessor.Instance.DisConnect();
    }

    /// <summary>
    /// Polls the socket status: every 0.1 s while starting, every 2 s while connected. On a closed
    /// or timed-out status it shows an OK-only notice and stops, and outside a battle it also opens
    /// the combat loading panel.
    /// </summary>
    IEnumerator ConnectCheck()
    {
        while(true)
        {
            if(NetworkProcessor.Instance.CurSocketStatus == SocketStatus.E_SOCKET_STARTED)
            {
                yield return new WaitForSeconds(0.1f);
                continue;
            }
            else if(NetworkProcessor.Instance.CurSocketStatus == SocketStatus.E_SOCKET_CLOSED
                || NetworkProcessor.Instance.CurSocketStatus == SocketStatus.E_SOCKET_TIMEOUT)
            {
                Debug.Log("PVP 连接状态：" + NetworkProcessor.Instance.CurSocketStatus.ToString());
                UINotice.Instance.ShowPVPNotice(Global.GetSysNotice(400038) , _ButtonType.onlyOK , _OperateType.pvpconectnotice);
                if (!PVPManager.Instance.IsBattle)
                {
                    CombatLoadingPanel.Instance.PlayOpen();
                }
                yield break;
            }
            else if(NetworkProcessor.Instance.CurSocketStatus == SocketStatus.E_SOCKET_CONNECTED)
            {
                yield return new WaitForSeconds(2);
                continue;
            }
        }
    }
}
