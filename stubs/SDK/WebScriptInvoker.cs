// Stands in for WebScriptInvoker, the bridge from the web player to the QQ web platform's page scripts.
// Not rebuilt: there is no page here, so every call (with its arguments) answers "not available" in the log.
using UnityEngine;

public static class WebScriptInvoker
{
    public enum Func
    {
        Buy,
        QQYellowDailyPrize
    }

    public static void Execute(Func func, string arg1, string arg2, string arg3, string arg4)
    {
        Debug.Log("WebScriptInvoker." + func + "(" + string.Join(", ", new[] { arg1, arg2, arg3, arg4 }) + "): QQ web platform not available");
    }
}
