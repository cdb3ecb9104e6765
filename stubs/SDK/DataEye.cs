// Stands in for the DataEye analytics SDK (DCAccount, DCItem, DCVirtualCurrency, DCLevels). Not rebuilt: each
// call is logged through UnityEngine.Debug.Log; nothing is sent.
using UnityEngine;

public static class DCAccount
{
    public static void addTag(string tag, string subTag)
    {
        Debug.Log("DataEye DCAccount.addTag " + tag + " " + subTag);
    }

    public static void removeTag(string tag, string subTag = "")
    {
        Debug.Log("DataEye DCAccount.removeTag " + tag + " " + subTag);
    }

    public static void setLevel(int level)
    {
        Debug.Log("DataEye DCAccount.setLevel " + level);
    }
}

public static class DCItem
{
    public static void buy(string itemId, string itemType, int itemCount, int virtualCurrency, string currencyType, string consumePoint)
    {
        Debug.Log("DataEye DCItem.buy " + itemId + " (" + itemType + ") x" + itemCount + " for " + virtualCurrency + " " + currencyType + " at " + consumePoint);
    }
}

public static class DCVirtualCurrency
{
    public static void paymentSuccess(string orderId, string iapId, double currencyAmount, string currencyType, string paymentType)
    {
        Debug.Log("DataEye DCVirtualCurrency.paymentSuccess " + orderId + " " + currencyAmount + " " + currencyType + " by " + paymentType);
    }
}

public static class DCLevels
{
    public static void complete(string levelId)
    {
        Debug.Log("DataEye DCLevels.complete " + levelId);
    }

    public static void fail(string levelId, string failPoint)
    {
        Debug.Log("DataEye DCLevels.fail " + levelId + " " + failPoint);
    }
}
