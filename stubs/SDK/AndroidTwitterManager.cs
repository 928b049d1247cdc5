// Stand-in for the Android Twitter client of Stan's Assets (AndroidTwitterManager).
// Sign-in always succeeds; a post succeeds once signed in. Nothing leaves the machine: posts are logged.
// Results arrive on the next frame through OnAuthComplete and OnPostComplete (shaped like
// UIManager.OnTwitterAuth / OnTwitterPost(TWResult)).
using System;
using System.Collections;
using UnityEngine;

public class AndroidTwitterManager : SA.Common.Pattern.Singleton<AndroidTwitterManager>
{
    public event Action<TWResult> OnAuthComplete;
    public event Action<TWResult> OnPostComplete;

    public bool IsAuthenticated { get; private set; }

    public void AuthenticateUser()
    {
        Debug.Log("[AndroidTwitterManager] AuthenticateUser");
        IsAuthenticated = true;
        StartCoroutine(Report(true, true));
    }

    public void Post(string status)
    {
        Debug.Log("[AndroidTwitterManager] Post: " + status);
        StartCoroutine(Report(false, IsAuthenticated));
    }

    public void Post(string status, Texture2D texture)
    {
        // The caller may destroy the texture right after this returns, so only its name is read now.
        Debug.Log("[AndroidTwitterManager] Post with image " + (texture != null ? texture.name : "null") + ": " + status);
        StartCoroutine(Report(false, IsAuthenticated));
    }

    IEnumerator Report(bool auth, bool success)
    {
        yield return null;
        Action<TWResult> handler = auth ? OnAuthComplete : OnPostComplete;
        if (handler != null)
            handler(new TWResult(success));
    }
}
