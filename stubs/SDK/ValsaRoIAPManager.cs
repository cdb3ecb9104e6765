// Stands in for ValsaRoIAPManager, the in-app purchase manager (the device store). Not rebuilt: no store is reached,
// purchases answer unpaid (see SDKBilling).
using UnityEngine;

public static class ValsaRoIAPManager
{
    /// <summary>商品列表到了之后初始化内购</summary>
    public static void Init()
    {
        Debug.Log("ValsaRoIAPManager.Init: no store here, purchases " + SDKBilling.Answer());
    }
}
