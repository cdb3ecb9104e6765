// Stands in for the channel SDK behind PlatformSDK.CurrentSDK (the store channel's sign-in, role reports and payment).
// Not rebuilt: each call is logged; payment answers unpaid (see SDKBilling); nothing leaves the machine.
using UnityEngine;

public class ChannelSDK
{
    /// <summary>渠道统计: 创建角色</summary>
    public void CreatePlayer(string serverId, string roleId, string roleName)
    {
        Debug.Log("ChannelSDK.CreatePlayer server " + serverId + ", role " + roleId + " " + roleName);
    }

    /// <summary>渠道统计: 角色进入游戏 (登录、创建角色后、回到前台)</summary>
    public void PlayerLogin(string serverId, string serverName, string roleId, string roleName, string partyName,
        string vipLevel, string exp, int level, int coins, string gold, string deposit)
    {
        Debug.Log("ChannelSDK.PlayerLogin server " + serverId + " " + serverName + ", role " + roleId + " " + roleName
            + ", level " + level + ", vip " + vipLevel);
    }

    /// <summary>渠道统计: 角色离开游戏 (退出、切到后台、返回登录)</summary>
    public void PlayerLoginOut(string serverId, string roleId, string roleName, string partyName,
        string vipLevel, string exp, int level, int coins, string gold, string deposit)
    {
        Debug.Log("ChannelSDK.PlayerLoginOut server " + serverId + ", role " + roleId + " " + roleName);
    }

    /// <summary>注销渠道账号</summary>
    public void LoginOut()
    {
        Debug.Log("ChannelSDK.LoginOut");
    }

    /// <summary>返回键: 渠道的退出确认, 这里直接确认退出</summary>
    public void BackPressed()
    {
        Debug.Log("ChannelSDK.BackPressed: exit");
        Application.Quit();
    }

    /// <summary>渠道的手机绑定界面: 这里没有渠道, 不绑定</summary>
    public void VerifyPhone()
    {
        Debug.Log("ChannelSDK.VerifyPhone: not available");
    }

    /// <summary>隐藏渠道悬浮窗</summary>
    public void HidePendant()
    {
        Debug.Log("ChannelSDK.HidePendant");
    }

    /// <summary>支付成功的回调 (订单收据); 未支付不回调</summary>
    public event System.Action<string> PaySucceeded;

    /// <summary>渠道支付; 到账由渠道通知游戏服务器 (callbackUrl), 这里从不通知; 付了款 (SDKBilling.AnswerPaid) 才回调</summary>
    public void Pay(int price, string billNo, string callbackUrl, string roleId, string roleName,
        string serverId, string serverName, string receipt)
    {
        Debug.Log("ChannelSDK.Pay " + price + " bill " + billNo + ", role " + roleId + " " + roleName
            + ", server " + serverId + ": " + SDKBilling.Answer());
        if (SDKBilling.AnswerPaid && PaySucceeded != null)
        {
            PaySucceeded(receipt);
        }
    }
}
