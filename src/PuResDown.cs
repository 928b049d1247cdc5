/*
 * Resource download popup. StartResDown registers this popup's progress and completion callbacks
 * on AssetBundleManager, swaps the buttons for a progress label and requests the default bundles.
 * The static flags are read when the download runs. They choose both the label format and the
 * completion path: allFlag for a full download, inBcstFlag for a resume inside the broadcast
 * scene, otherwise the main start flow. OnDisable resets allFlag and boyIdx.
 */
using System;
using UnityEngine;
using static Enums;

using XMLTable;

public class PuResDown : MonoBehaviour
{
    public UI2DSprite chr;

    public static bool allFlag = false;

    public GameObject tipTxt;
    public GameObject downloadTxt;
    public GameObject btns;

    public static int inBcstFlag;

	void OnEnable()
	{
        int b = UnityEngine.Random.Range(1, 7);
        chr.sprite2D = Resources.Load<Sprite>(string.Format("image/char/b{0}", b));
        chr.MakePixelPerfect();
    }

    void OnDisable()
    {
        allFlag = false;
        boyIdx  = -1;
    }

    public static int boyIdx = -1;

    public void StartResDown()
    {
        Singleton<AssetBundleManager>.Instance.downloadProgress = new AssetBundleManager.OnDownLoadProgress(onDownLoadProgress);
        Singleton<AssetBundleManager>.Instance.downloadComplete = new AssetBundleManager.OnDownLoadNotification(onDownLoadComplete);

        tipTxt.SetActive(false);
        downloadTxt.SetActive(true);
        btns.SetActive(false);

        // Without allFlag, startType is chosen from Scene_bcst.story before the request is made.
        if(allFlag == false)
        {
            if (Scene_bcst.story == true)
            {
                Scene_main.startType = Enums.StartType.커버방송;
            }
            else
            {
                Scene_main.startType = Enums.StartType.로비방송;
            }
        }

        Singleton<AssetBundleManager>.Instance.assetBundleRequestArray(Constants.GetABDefaultUrls(), Constants.GetABDefaultVersion());
    }

    void onDownLoadProgress(float f, int index, int totalSize)
    {
        if (allFlag == true)
        {
            // f is a 0–1 fraction, e.g. 0.426 shows 43%. Math.Round rounds halves to even, so
            // 0.125 shows 12.
            downloadTxt.GetComponent<UILabel>().text = string.Format("{2}Download... {0}%\n[{1}/{3}]", Math.Round(f * 100), index, Constants.colorPreset[2], totalSize);
        }
        else
        {
            downloadTxt.GetComponent<UILabel>().text = string.Format("{1}Download... {0}%", Math.Round(f * 100), Constants.colorPreset[2]);
        }
    }

    void onDownLoadComplete(bool isSuccess)
    {
        // Callbacks are detached before anything else, so a later download does not report into
        // this popup.
        Singleton<AssetBundleManager>.Instance.downloadProgress = null;
        Singleton<AssetBundleManager>.Instance.downloadComplete = null;

        if(allFlag == true)
        {
            allFlag = false;
            UIManager.ClosePu(0);
        }
        else if(inBcstFlag > 0)
        {
            // inBcstFlag 1 calls ChangeBcst and 2 calls OnAirPlayVoice, only when a Scene_bcst
            // exists. The flag returns to 0 either way. isSuccess is forwarded only in the last
            // branch.
            if (UnityEngine.Object.FindObjectOfType<Scene_bcst>() == true)
            {
                if (inBcstFlag == 1) UnityEngine.Object.FindObjectOfType<Scene_bcst>().ChangeBcst();
                else if (inBcstFlag == 2) UnityEngine.Object.FindObjectOfType<Scene_bcst>().OnAirPlayVoice();
            }
            inBcstFlag = 0;
            UIManager.ClosePu(0);
        }
        else
        {
            UIManager.onABDownloadComplete(isSuccess);
            UIManager.ClosePu(0);
        }
    }
}
