/// <summary>
/// 平台SDK: 当前渠道号与当前渠道的SDK
/// </summary>
public static class PlatformSDK
{
    /// <summary>
    /// 渠道号 (登录 pid、激活码 platform、新角色默认名); 1004 渠道的返回键由渠道SDK处理。本地包不接渠道: 0
    /// </summary>
    public static int PlatformID = 0;

    /// <summary>
    /// 当前渠道的SDK: 角色上报、注销、返回键、手机绑定、支付
    /// </summary>
    public static ChannelSDK CurrentSDK = new ChannelSDK();

    static PlatformSDK()
    {
        CurrentSDK.PaySucceeded += OnPaySucceeded;
    }

    /// <summary>
    /// 渠道支付成功: 把订单收据交给服务器验证, 到账由服务器的 S2CRecharge (op 3) 通知
    /// </summary>
    static void OnPaySucceeded(string receipt)
    {
        PlayerSys.SendVerifyRecharge(receipt, PlatformID);
    }
}
