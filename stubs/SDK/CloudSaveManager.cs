// Stand-in for the cloud-save wrapper over Google Play Games saved games (CloudSaveManager).
// Login signs in a local account; the saved game is a file under Application.persistentDataPath:
// first line the save time (Unix milliseconds), then the data. Results arrive on the next frame.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using UnityEngine;

public class CloudSaveManager : SA.Common.Pattern.Singleton<CloudSaveManager>
{
    public static event Action<bool> ActionLogin;
    public static event Action<string, string, long> ActionGameLoadSuccess;
    public static event Action ActionGameLoadFail;
    public static event Action ActionGameLoadEmpty;

    bool isLogin;

    // The file that holds the saved game.
    public static string SaveFilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "cloud_save.txt"); }
    }

    public void Login()
    {
        Debug.Log("[CloudSaveManager] Login");
        isLogin = true;
        StartCoroutine(NextFrame(() =>
        {
            if (ActionLogin != null)
                ActionLogin(true);
        }));
    }

    public void Logout()
    {
        Debug.Log("[CloudSaveManager] Logout");
        isLogin = false;
    }

    public bool IsLogin()
    {
        return isLogin;
    }

    public void Save(string data)
    {
        if (!isLogin)
        {
            Debug.Log("[CloudSaveManager] Save skipped: not signed in");
            return;
        }

        long timestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        File.WriteAllText(SaveFilePath, timestamp.ToString(CultureInfo.InvariantCulture) + "\n" + data);
        Debug.Log("[CloudSaveManager] Saved " + data.Length + " chars");
    }

    public void Load()
    {
        StartCoroutine(NextFrame(ReadSave));
    }

    void ReadSave()
    {
        if (!isLogin)
        {
            if (ActionGameLoadFail != null)
                ActionGameLoadFail();
            return;
        }

        if (!File.Exists(SaveFilePath))
        {
            if (ActionGameLoadEmpty != null)
                ActionGameLoadEmpty();
            return;
        }

        string data;
        long timestamp;
        try
        {
            string text = File.ReadAllText(SaveFilePath);
            int newline = text.IndexOf('\n');
            timestamp = long.Parse(newline < 0 ? text : text.Substring(0, newline), CultureInfo.InvariantCulture);
            data = newline < 0 ? string.Empty : text.Substring(newline + 1);
        }
        catch (Exception e)
        {
            Debug.Log("[CloudSaveManager] Load failed: " + e.Message);
            if (ActionGameLoadFail != null)
                ActionGameLoadFail();
            return;
        }

        // The description is the local time of the save, as the popup shows it to the player.
        string description = DateTimeOffset.FromUnixTimeMilliseconds(timestamp).ToLocalTime()
            .ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        if (ActionGameLoadSuccess != null)
            ActionGameLoadSuccess(data, description, timestamp);
    }

    IEnumerator NextFrame(Action action)
    {
        yield return null;
        action();
    }
}
