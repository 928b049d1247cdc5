// Stand-in for the game's asset-bundle downloader and cache (AssetBundleManager).
// Bundles are fetched through UnityEngine.WWW and kept under Application.persistentDataPath in
// AssetBundleCache/<name>.v<version>.assetBundle. Their content is not read: getObject hands out a
// blank placeholder asset of the asked type, named as asked.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class AssetBundleManager : MonoBehaviour
{
    public delegate void OnDownLoadProgress(float progress, int index, int totalSize);
    public delegate void OnDownLoadNotification(bool isSuccess);

    // Called as each bundle is ready: progress = ready / total (0..1), index = bundles ready so far.
    public OnDownLoadProgress downloadProgress;
    // Called once at the end: false if any bundle failed to download.
    public OnDownLoadNotification downloadComplete;

    public static string CacheFolder
    {
        get { return Path.Combine(Application.persistentDataPath, "AssetBundleCache"); }
    }

    // Cache file of the bundle at url, e.g. ".../preview.assetBundle" version 2 -> preview.v2.assetBundle.
    public static string CachePath(string url, int version)
    {
        string file = url;
        int query = file.IndexOf('?');
        if (query >= 0)
            file = file.Substring(0, query);
        file = file.Substring(file.LastIndexOf('/') + 1);
        string name = Path.GetFileNameWithoutExtension(file);
        return Path.Combine(CacheFolder, name + ".v" + version + ".assetBundle");
    }

    public bool isCashedFileArray(string[] urls, int[] versions)
    {
        for (int i = 0; i < urls.Length; i++)
        {
            if (!File.Exists(CachePath(urls[i], versions[i])))
                return false;
        }
        return true;
    }

    public void assetBundleRequestArray(string[] urls, int[] versions)
    {
        StartCoroutine(RequestArray(urls, versions));
    }

    IEnumerator RequestArray(string[] urls, int[] versions)
    {
        // The callers set their callbacks before the request; the first report comes a frame later.
        yield return null;

        Directory.CreateDirectory(CacheFolder);
        bool success = true;
        for (int i = 0; i < urls.Length; i++)
        {
            string path = CachePath(urls[i], versions[i]);
            if (!File.Exists(path))
            {
                WWW www = new WWW(urls[i]);
                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    File.WriteAllBytes(path, www.bytes);
                }
                else
                {
                    Debug.Log("[AssetBundleManager] " + urls[i] + " failed: " + www.error);
                    success = false;
                }
            }

            if (downloadProgress != null)
                downloadProgress((float)(i + 1) / urls.Length, i + 1, urls.Length);
        }

        if (downloadComplete != null)
            downloadComplete(success);
    }

    public UnityEngine.Object getObject(string name, Type type, string abPath)
    {
        UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
        asset.name = name;
        return asset;
    }
}
