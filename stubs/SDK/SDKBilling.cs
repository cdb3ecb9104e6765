// Part of the SDK stand-ins (stands in for nothing): the one switch of the billing stand-ins (ChannelSDK.Pay, ValsaRoIAPManager).

/// <summary>
/// Billing answers unpaid: every purchase is cancelled. Only a test's own call may set AnswerPaid.
/// </summary>
public static class SDKBilling
{
    public static bool AnswerPaid;

    internal static string Answer()
    {
        return AnswerPaid ? "paid" : "cancelled, unpaid";
    }
}
