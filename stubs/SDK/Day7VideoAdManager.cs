// Stand-in for the Day7 video-ad SDK (Day7VideoAdManager): rewarded video ads.
// ShowVideoAd reports the video as watched to its end on the next frame.
using System;
using System.Collections;
using UnityEngine;

public class Day7VideoAdManager : SA.Common.Pattern.Singleton<Day7VideoAdManager>
{
    public event Action Day7VideoAdFinished;

    public void ShowVideoAd()
    {
        Debug.Log("[Day7VideoAdManager] ShowVideoAd");
        StartCoroutine(FinishNextFrame());
    }

    IEnumerator FinishNextFrame()
    {
        yield return null;
        if (Day7VideoAdFinished != null)
            Day7VideoAdFinished();
    }
}
