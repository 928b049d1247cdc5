/*
 * Popup shown before play starts. On enable it loads a random character sprite and shows either
 * child 2 or child 3, depending on PDataBase.IsClearGame. Each of its two actions hides the main
 * ad icon, sets Scene_main.startType and begins UIManager.DownloadAssetBundle.
 */
using System;
using UnityEngine;
using static Enums;

using XMLTable;

public class PuPrologue : MonoBehaviour
{
    public UI2DSprite chr;

    void OnEnable()
    {
        // Random.Range with ints excludes its upper bound, so b runs from 1 to 6 and loads
        // image/char/b1 to b6.
        int b = UnityEngine.Random.Range(1, 7);
        chr.sprite2D = Resources.Load<Sprite>(string.Format("image/char/b{0}",b));
        chr.MakePixelPerfect();
        
        if (PDataBase.IsClearGame)
        {
            transform.GetChild(2).gameObject.SetActive(false);
            transform.GetChild(3).gameObject.SetActive(true);
        }
        else
        {
            transform.GetChild(2).gameObject.SetActive(true);
            transform.GetChild(3).gameObject.SetActive(false);
        }
    }

    public void GoNextScene()
    {
        Day7ADLib.Instance.HideADMainIcon();

        // Only this path marks the prologue as cleared before the download starts.
        PDataBase.IsClearProlog = true;

        Scene_main.startType = Enums.StartType.방송시작;

        UIManager.DownloadAssetBundle(false, false);
    }

    public void GoPrologue()
    {
        Day7ADLib.Instance.HideADMainIcon();
        Scene_main.startType = Enums.StartType.프롤로그;

        UIManager.DownloadAssetBundle(false, false);
    }
}
