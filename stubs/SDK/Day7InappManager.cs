// Stand-in for the Day7 billing SDK (Day7InappManager, a Google Play billing wrapper).
// Nothing is ever paid here: InappPurchase only logs. PurchaseSucceedEvent is raised only by
// RaisePurchaseSucceeded (called by a test or the host).
using System;
using UnityEngine;

public class Day7InappManager : SA.Common.Pattern.Singleton<Day7InappManager>
{
    public class Product
    {
        public string product_id;
        public int product_give_cash;
        public int product_cost;
    }

    public static event Action<Product> PurchaseSucceedEvent;

    public static void RaisePurchaseSucceeded(Product p)
    {
        if (PurchaseSucceedEvent != null)
            PurchaseSucceedEvent(p);
    }

    public void Init()
    {
        Debug.Log("[Day7InappManager] Init");
    }

    public void InappPurchase(string sku)
    {
        Debug.Log("[Day7InappManager] InappPurchase " + sku + " (not paid)");
    }
}
