// Stand-in for the game's Twitter share wrapper (TwitterManager): composes a tweet with an image.
// Nothing leaves the machine: the tweet is logged and reported as posted on the next frame.
using System;
using System.Collections;
using UnityEngine;

public class TwitterManager : SA.Common.Pattern.Singleton<TwitterManager>
{
    public event Action<bool> OnTwitterPostSuccess;

    public void OnCompose(string text, Texture2D image)
    {
        Debug.Log("[TwitterManager] Compose with image " + (image != null ? image.name : "null") + ": " + text);
        StartCoroutine(ReportPosted());
    }

    IEnumerator ReportPosted()
    {
        yield return null;
        if (OnTwitterPostSuccess != null)
            OnTwitterPostSuccess(true);
    }
}
