/*
 * Drives the online PvP flow through one shared instance. EnterPvP stores the mode and connects to
 * the PvP service, whose login reply triggers a team-match request; if already connected, the
 * request is sent directly. That request and its accepted reply travel over HttpGameNetwork, while
 * match results, cancels and chat arrive on the PvP connection. Replies update the IsLogin,
 * IsMatching and IsBattle flags and the CombatLoadingPanel. Handlers are registered once in the
 * private constructor, so Instance must be initialised before these messages can be handled.
 */
using proto;
using System;
using UnityEngine;

public class PVPManager
{
    PvPNetworkService NetworkInst_;
    // 在线 PvP 的类型（PvPType）：1 角斗场，2 最强王者跨服赛
    public enum PVPType { COLOSSEUM = 1, CROSS_PK = 2 }
    public static readonly PVPManager Instance = new PVPManager();
    public int PvPType { get; set; }
    public bool IsLogin = false;
    public bool IsMatching = false;
    public bool IsBattle = false;

    /// <summary>
    /// Mode 1 gets 60 and mode 2 gets 300; any other PvPType gives 0.
    /// </summary>
    public int GetMatchTime()
    {
        switch (PvPType)
        {
            case 1: return 60;
            case 2: return 300;
        }
        return 0;
    }

    public void EnterPvP(int Type)
    {
        // PvPType is stored before connecting because the login reply calls SendTeamMatch, which
        // sends this value.
        PvPType = Type;
        if (!NetworkInst_.Connected)
        {
            NetworkInst_.Connect();
        }
        else
        {
            SendTeamMatch();
        }
    }
    public void LoginOutPVP()
    {
        if (NetworkInst_.Connected)
        {
            NetworkInst_.DisConnect();
            // IsLogin is cleared only when a connection existed; IsMatching and IsBattle are left
            // unchanged.
            IsLogin = false;
        }
    }
    public void SendFightReady()
    {
        C2SFightReady msg = new C2SFightReady();
        msg.ready = true;
        NetworkInst_.Send(MsgID.MsgIDC2SFightReadyID, msg);
    }
    public void SendTeamMatch()
    {
        C2STeamMatch msg = new C2STeamMatch();
        msg.pvptype = PvPType;
        // The flags are set as soon as the request is sent, before any reply arrives.
        HttpGameNetwork.SendMsg(MsgID.MsgIDC2STeamMatchID, msg);
        IsMatching = true;
        IsBattle = false;
    }

    public void SendCommand(int fightid, int skill)
    {
        S2CNextRoundCommand cc = new S2CNextRoundCommand();
        cc.unitid = fightid;
        cc.skillid = skill;
        // unitid carries fightid and skillid carries skill.
        NetworkInst_.Send(MsgID.MsgIDS2CNextRoundCommand, cc);
    }

    public void SendCancleMatch()
    {
        C2SCancleMatch msg = new C2SCancleMatch();
        msg.reserved = true;
        NetworkInst_.Send(MsgID.MsgIDC2SCancleMatchID, msg);
    }

    public void SendPvpChat(int id)
    {
        C2SPVPChat msg = new C2SPVPChat();
        msg.msgid = id;
        NetworkInst_.Send(MsgID.MsgIDC2SPVPChatID, msg);
    }

    private PVPManager()
    {
        // Registration happens here, so PvPNetworkService.Instance must already exist when
        // PVPManager.Instance is first created.
        NetworkInst_ = PvPNetworkService.Instance;
        NetworkInst_.Register(MsgID.MsgIDS2CLoginPvpID, OnLoginPvV);
        NetworkInst_.Register(MsgID.MsgIDS2CMatchResultID, OnMatchResult);
        NetworkInst_.Register(MsgID.MsgIDS2CCancleMatchID, OnCancleMatchResult);
        NetworkInst_.Register(MsgID.MsgIDS2CPVPChatID, OnPvpChatResult);
        //主服请求匹配成功信息
        HttpGameNetwork.Register(MsgID.MsgIDS2CTeamMatchID, OnS2CTeamMatch);
        
    }

    public void OnLoginPvV(int pid, string session, byte[] data, int size)
    {
        S2CLoginPvp s2c = new S2CLoginPvp();
        s2c.Parse(data, 0, size);
        if (s2c.success)
        {
            Debug.Log("login pvp server success");
            IsLogin = true;
            // On success the notice panel is hidden and matching starts at once; on failure the
            // connection is dropped and notice 400038 is shown.
            UINotice.Instance.gameObject.SetActive(false);
            SendTeamMatch();
        }
        else
        {
            NetworkInst_.DisConnect();
            UINotice.Instance.ShowNotice(Global.GetSysNotice(400038));
        }
    }

    private void OnS2CTeamMatch(int pid, string session, byte[] data, int size)
    {
        S2CTeamMatch s2c = new S2CTeamMatch();
        s2c.Parse(data, 0, size);
        // IsMatching is cleared even when the request failed; nothing else changes on failure.
        IsMatching = false;
        if (!s2c.sucess)
        {
            return;
        }
        // The server's pvptype replaces the stored one and selects which system's roles fill the
        // ally side; any other value passes null to SetMyTeamInfo.
        PvPType = s2c.pvptype;
        ClientRole[] allyRoles = null;
        switch (PvPType)
        {
            case 1:
                allyRoles = ColosseumSys.Roles;
                break;
            case 2:
                allyRoles = StrongestKingSys.BattleRoles;
                break;
        }
        CombatLoadingPanel.Instance.SetMyTeamInfo(allyRoles);
        CombatLoadingPanel.Instance.ShowMatchFlag();
        CombatLoadingPanel.Instance.PlayClose();
    }

    private void OnMatchResult(int pid, string session, byte[] data, int size)
    {
        S2CMatchResult s2c = new S2CMatchResult();
        s2c.Parse(data, 0, size);

        if (s2c.success)
        {
            IsBattle = true;
        }
        else
        {
            // On failure the loading panel is reopened, and while StrongestKingSys reports its
            // final process, a notice formatted with the next turn number is shown.
            CombatLoadingPanel.Instance.PlayOpen();
            if ( StrongestKingSys.IsFinalProcess())
            {
                string notice = string.Format(Global.GetSysNotice(400113), StrongestKingSys.GetNextTurnNumber());
                Global.Instance.SetNotice(notice);
            }
        }

        IsMatching = false;

    }

    private void OnCancleMatchResult(int pid, string session, byte[] data, int size)
    {
        S2CCancleMatch s2c = new S2CCancleMatch();
        s2c.Parse(data, 0, size);
        if (s2c.success)
        {
            CombatLoadingPanel.Instance.PlayOpen();
            IsMatching = false;
            IsBattle = false;
        }
    }

    /// <summary>
    /// Subscribers receive the msgid of each S2CPVPChat; with no subscriber the message is dropped.
    /// </summary>
    public static Action<int> EventOnPvpChatResult;

    void OnPvpChatResult(int pid, string session, byte[] data, int size)
    {
        S2CPVPChat s2c = new S2CPVPChat();
        s2c.Parse(data, 0, size);
        if (EventOnPvpChatResult != null)
        {
            EventOnPvpChatResult(s2c.msgid);
        }
    }

}
