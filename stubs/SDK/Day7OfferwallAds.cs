// Stand-in for the Day7 offerwall and analytics SDK (Day7OfferwallAds).
// The offerwalls, popup and analytics calls only log; no points are granted unless
// RaiseOfferwallSuccess is called (by a test or the host).
using System;
using UnityEngine;

public class Day7OfferwallAds : SA.Common.Pattern.Singleton<Day7OfferwallAds>
{
    // Raised with the points the player earned on an offerwall.
    public static event Action<int> Event_OfferwallSuccess;

    public static void RaiseOfferwallSuccess(int points)
    {
        if (Event_OfferwallSuccess != null)
            Event_OfferwallSuccess(points);
    }

    public void ShowOfferwall1()
    {
        Debug.Log("[Day7OfferwallAds] ShowOfferwall1");
    }

    public void ShowOfferwall2()
    {
        Debug.Log("[Day7OfferwallAds] ShowOfferwall2");
    }

    public void ShowOfferwall3()
    {
        Debug.Log("[Day7OfferwallAds] ShowOfferwall3");
    }

    public void ShowOfferwall4()
    {
        Debug.Log("[Day7OfferwallAds] ShowOfferwall4");
    }

    public void ShowPopup(string key)
    {
        Debug.Log("[Day7OfferwallAds] ShowPopup " + key);
    }

    public void SendFirstTimeExperience(string name)
    {
        Debug.Log("[Day7OfferwallAds] SendFirstTimeExperience " + name);
    }

    public void SendRetention(string name)
    {
        Debug.Log("[Day7OfferwallAds] SendRetention " + name);
    }

    public void SendBuy(string orderId, string productId, string productName, int cost)
    {
        Debug.Log("[Day7OfferwallAds] SendBuy " + orderId + " " + productId + " " + productName + " " + cost);
    }
}
