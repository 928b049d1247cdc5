/*
 * Sets up the main menu: Awake requests the server timer, and Start runs login, popups, music,
 * face, reward and event checks. The static startType records which menu button started an asset
 * bundle download. DownloadAssetBundleCallback reads it to choose what to do next, and it stays
 * set across instances of this scene.
 */
using System;
using UnityEngine;
using SA.Common.Pattern;
using FenbeNia;

public class Scene_main : MonoBehaviour
{
    public GameObject couponBtn;

    public GameObject[] boyFaces;

    public static bool endingFlag;

    public static Enums.StartType startType = Enums.StartType.none;

    private void Awake()
    {
        UIManager.Instance.GetServerTimer();
    }

    void Start()
    {
        if (PDataBase.LoginFlag == 1)
        {
            CloudSaveManager.Instance.Login();
        }

        if (Day7ADLib.Instance.isInitSuccess)
        {
            Day7OfferwallAds.Instance.ShowPopup(Constants.igaworksPopupKey);
        }

        UIManager.Instance.AudioPlayMusic(Constants.mainBGM);

        CheckBoyFace();
        CheckDailyReward();
        UIManager.InitAdMainScene();
        UIManager.Instance.InitSoundSlider(UIManager.Instance.sliderOptions);
        TimeEventManager.Instance.CheckEvent();
        CheckNonPaymentVoice();
    }

    private void OnEnable()
    {
        TimeEventManager.Instance.OnHasEvent += TimeEventReward;
        AdViewChange(true);
    }

    private void OnDisable()
    {
        TimeEventManager.Instance.OnHasEvent -= TimeEventReward;
    }

    private void AdViewChange(bool flag)
    {
        couponBtn.SetActive(flag);
    }

    private void CheckNonPaymentVoice()
    {
        // For each character, clearing date 11 grants the item in column 0 of
        // sDateStoryRewardVoice and clearing date 24 grants column 1. The Contains check keeps a
        // later Start from granting an item the player already owns. The table's first dimension
        // must cover the int value of every ChrList member.
        foreach (Enums.ChrList chr in Enum.GetValues(typeof(Enums.ChrList)))
        {
            //친구목소리
            if (PDataBase.ContainsDateClear(11, (int)chr))
            {
                int itemIdx = Constants.sDateStoryRewardVoice[(int)chr, 0];
                if (!PDataBase.items.Contains(itemIdx))
                {
                    PData.Item.GetItem(itemIdx);
                }
            }
            //친구목소리
            if (PDataBase.ContainsDateClear(24, (int)chr))
            {
                int itemIdx = Constants.sDateStoryRewardVoice[(int)chr, 1];
                if (!PDataBase.items.Contains(itemIdx))
                {
                    PData.Item.GetItem(itemIdx);
                }
            }
        }


    }

    void TimeEventReward(DataServerEvent rewards)
    {
        // Rewards are passed on in array order, and an empty compList grants nothing.
        for (int i = 0; i < rewards.compList.Length; i++)
        {
            UIManager.TimeEventReward(rewards.compList[i]);
            
        }
    }

    void CheckBoyFace()
    {
        // Index i in boyFaces matches boy number i in clearBoys. A cleared face shows child 0 and
        // hides child 1, so it needs at least two children; other faces keep their scene state.
        for (int i = 0; i < boyFaces.Length; i++)
        {
            if (PDataBase.clearBoys.Contains(i))
            {
                boyFaces[i].transform.GetChild(0).gameObject.SetActive(true);
                boyFaces[i].transform.GetChild(1).gameObject.SetActive(false);
            }
        }
    }

    void CheckDailyReward()
    {
        if (PDataBase.IsDailyReward)
        {
            // The label paths depend on the Panel_puDaily hierarchy. The second label fills slot 0
            // of the string table with GoldEventReward as the format argument.
            GameObject view = UIManager.OpenPu("Panel_puDaily").transform.GetChild(0).gameObject;
            view.transform.GetChild(1).GetChild(1).GetChild(1).GetComponent<UILabel>().text = Constants.GoldEventReward.ToString();
            view.transform.GetChild(2).GetChild(0).GetComponent<UILabel>().text = string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.main_puDaily, 0), Constants.GoldEventReward);
        }
    }

    /// <summary>
    /// Resumes the mode stored in startType; the none start type does nothing.
    /// </summary>
    public void DownloadAssetBundleCallback(object o)
    {
        // 방송시작 checks the prologue again before downloading, 방송앨범 jumps to the 부실가기 steps, and any
        // other value falls to default and does nothing.
        switch (startType)
        {
            case Enums.StartType.방송시작:
                if (PDataBase.IsClearProlog)
                {
                    Day7ADLib.Instance.HideADMainIcon();
                    UIManager.DownloadAssetBundle();
                }
                else
                {
                    UIManager.OpenPu("Panel_puPrologue");
                }
                break;

            case Enums.StartType.부실가기:
                Day7ADLib.Instance.HideADMainIcon();
                UIManager.DownloadAssetBundle();
                break;

            case Enums.StartType.방송앨범:
                goto case Enums.StartType.부실가기;

            default:
                break;
        }
    }

    public void OnClick(GameObject gui)
    {
        if (gui.name == string.Empty)
            return;

        if (gui.name == "air")
        {
            // Without a cleared prologue, only the prologue popup opens and startType keeps its
            // earlier value.
            if (PDataBase.IsClearProlog)
            {
                startType = Enums.StartType.방송시작;

                Day7ADLib.Instance.HideADMainIcon();
                UIManager.DownloadAssetBundle();
            }
            else
                UIManager.OpenPu("Panel_puPrologue");
        }
        else if (gui.name == "room")
        {
            startType = Enums.StartType.부실가기;

            Day7ADLib.Instance.HideADMainIcon();
            UIManager.DownloadAssetBundle();
        }
        else if (gui.name == "album")
        {
            startType = Enums.StartType.방송앨범;

            Day7ADLib.Instance.HideADMainIcon();
            UIManager.DownloadAssetBundle();
        }
    }

}
