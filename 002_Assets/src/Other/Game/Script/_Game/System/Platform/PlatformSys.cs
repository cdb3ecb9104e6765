/*
 * Sends platform purchase and daily-prize requests as C2SPlatform messages through HttpGameNetwork
 * and routes the S2CPlatform reply by its operate_type. Init must run first so OnPlatform is
 * registered. A successful reply's platform_result is parsed as a query string and selected values
 * are handed to WebScriptInvoker, while a failure only logs err_msg.
 */
using System.Collections.Generic;

public static class PlatformSys 
{
    public static void Init()
    {
        RegisterMsg();
    }

    /// <summary>
    /// 注册回调
    /// </summary>
    static void RegisterMsg()
    {
        HttpGameNetwork.Register(proto.MsgID.MsgIDS2CPlatformID, OnPlatform);
    }

    /// <summary>
    /// 接收回调--解析具体操作
    /// </summary>
    /// <param name="Pid"></param>
    /// <param name="SessionID"></param>
    /// <param name="Msg"></param>
    /// <param name="Size"></param>
    static void OnPlatform(int Pid, string SessionID, byte[] Msg, int Size)
    {
        proto.S2CPlatform msg = new proto.S2CPlatform();
        // Msg is parsed from offset 0 for Size bytes; operate types other than the two handled are
        // ignored.
        msg.Parse(Msg, 0, Size);

        switch (msg.operate_type)
        {
            case proto.S2CPlatform.OperateType.QQBuy:
                OnQQBuy(msg);
                break;
            case proto.S2CPlatform.OperateType.QQYellowDailyPrize:
                OnQQYellowDailyPrize(msg);
                break;
        }

    }

    static void OnQQBuy(proto.S2CPlatform msg)
    {
        if (!msg.success)
        {
            UnityEngine.Debug.Log(msg.err_msg);
            return;
        }
        //充值参数 qq充值专用
        Dictionary<string, string> query = Utility.HttpParseQuery(msg.platform_result);
        // The buy call is made only when url_params is present; a success reply without it does
        // nothing.
        if (query.ContainsKey("url_params"))
        {
            WebScriptInvoker.Execute(WebScriptInvoker.Func.Buy, query["url_params"], string.Empty, string.Empty, string.Empty);
        }
    }

    static void OnQQYellowDailyPrize(proto.S2CPlatform msg)
    {
        if (!msg.success)
        {
            UnityEngine.Debug.Log(msg.err_msg);
            return;
        }
        //领取黄钻参数  qq专用
        Dictionary<string, string> query = Utility.HttpParseQuery(msg.platform_result);
        // The values go to WebScriptInvoker in the order actid, token, mid, with the fourth
        // argument empty.
        WebScriptInvoker.Execute(WebScriptInvoker.Func.QQYellowDailyPrize, query["actid"], query["token"], query["mid"], string.Empty);
    }

   public static void SendGetYellowDailyPrize()
    {
        // Only operate_type is set; the reply arrives later through OnPlatform.
        proto.C2SPlatform msg = new proto.C2SPlatform();
        msg.operate_type = proto.C2SPlatform.OperateType.QQYellowDailyPrize;
        HttpGameNetwork.SendMsg(proto.MsgID.MsgIDC2SPlatformID, msg);
        UnityEngine.Debug.Log("SendGetYellowDailyPrize");
    }

   public static void SendQQBuy(int mallid, int count)
    {
        proto.C2SPlatform msg = new proto.C2SPlatform();
        msg.operate_type = proto.C2SPlatform.OperateType.QQBuy;
        msg.mallid = mallid;
        msg.count = count;
        // The result comes back as a QQBuy reply handled by OnQQBuy.
        HttpGameNetwork.SendMsg(proto.MsgID.MsgIDC2SPlatformID, msg);
        UnityEngine.Debug.Log("SendQQBuy");
    }

}
