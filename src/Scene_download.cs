/*
 * Shows a character browser while asset bundles download. Start draws and voices character 0 and
 * starts the download with this component's progress and completion callbacks, then starts the
 * rotating tip text and the main music. The left and right buttons move toggleIdx through
 * characters 0 to 5, and ViewToggleChange updates the toggle, sprite, labels and looping voice
 * together. When the download completes, the progress bar is hidden and the Next button is shown.
 * Next either retries the download after a failure, or stops the voice and reports completion to
 * UIManager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FenbeNia;

public partial class Scene_download : MonoBehaviour
{
    private State state = State.init;
    /// <summary>
    /// Indexed by character index; ViewToggleChange assigns boysRes[idx] to sp2d, so it needs an
    /// entry for each index 0 to 5.
    /// </summary>
    public UnityEngine.Sprite[] boysRes;

	int idx;
    public UI2DSprite sp2d;
    public UIToggle[] profileImg;
    public GameObject bar;
    public GameObject goNext;
    public UILabel boyName;
    public UILabel boyPosition;
    public UILabel boyVoiceActor;
    public UILabel bundleCount;
    public UILabel tipMent;
    private int toggleIdx;
    /// <summary>
    /// -1 means no character has been drawn through ViewToggleChange, so the first call with any
    /// index always redraws.
    /// </summary>
    private int prevToggleIdx = -1;
    /// <summary>
    /// Set by onDownLoadComplete and read by the goNext branch of OnClick to choose between
    /// retrying and moving on.
    /// </summary>
    private bool downloadFailed;

    int totalCnt;

    /// <summary>
    /// Six rows of three clip names, one row per character index; PlayVoice copies row idx, so
    /// toggleIdx has to stay within 0 to 5.
    /// </summary>
    public static string[,] ranVoiceDatas = new string[,]{
        {"khs_voice_1", "khs_voice_10", "khs_voice_24"},
        {"lh_voice_1", "lh_voice_19", "lh_voice_24"},
        {"hgn_voice_1", "hgn_voice_3", "hgn_voice_10"},
        {"csk_voice_1", "csk_voice_15", "csk_voice_18"},
        {"bdj_voice_1", "bdj_voice_12", "bdj_voice_13"},
        {"sai_voice_1", "sai_voice_16", "sai_voice_20"}
    };

    // Use this for initialization
    void Start()
    {
        Init();
        InitUI();
    }

    void Update()
    {
    }

    void OnDisable()
    {
        // Dropping both delegates stops the download manager from calling back into this component
        // after it is disabled.
        Singleton<AssetBundleManager>.Instance.downloadProgress = null;
        Singleton<AssetBundleManager>.Instance.downloadComplete = null;
    }

    void Init()
    {    
        // Character 0 is shown and voiced first, but prevToggleIdx stays -1, so selecting 0 later
        // redraws it.
        ViewLabelText(0);
        // Registers the callbacks before the request is made, so progress for the first bundle
        // already reaches this scene.
        StartDownload(null);
    }
    /// <summary>
    /// Sets a tip at once and then picks a new random one every 5 seconds, for as long as the
    /// coroutine runs.
    /// </summary>
    IEnumerator ChangeTipText() {
        tipMent.text = XMLTable.StringTable.GetMentRandom(Enums.StringTableType.download_tip);
        while (true)
        {
            yield return new WaitForSeconds(5.0f);
            tipMent.text = XMLTable.StringTable.GetMentRandom(Enums.StringTableType.download_tip);
        }
    }
    void InitUI()
    {
        
        StartCoroutine(ChangeTipText());

        PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlayMusic(Constants.mainBGM, true);

    }
    public void OnClick(GameObject gui)
    {
        if (gui.name == "") {
        }
        else {
            if (gui.name == "")
            {

            }
            else if (gui.name == "left")
            {
               
                // Clamped at the low end: pressing left at 0 gives -1, which is reset to 0, and
                // ViewToggleChange then returns early because 0 is already drawn.
                --toggleIdx;
                if (toggleIdx <= 0)
                    toggleIdx = 0;

                ViewToggleChange(toggleIdx);
            }
            else if (gui.name == "right")
            {
                ++toggleIdx;
                // The upper limit 5 matches the six rows of ranVoiceDatas.
                if (toggleIdx >= 5)
                    toggleIdx = 5;

                ViewToggleChange(toggleIdx);
            }
            else if (gui.name == "goNext")
            {
                // After a failed download Next requests the missing bundles again instead of going
                // on without them.
                if (downloadFailed)
                {
                    // Swaps the Next button back to the progress bar before the same StartDownload
                    // path runs again.
                    goNext.SetActive(false);
                    bar.SetActive(true);
                    StartDownload(null);
                    return;
                }

                UIManagerBase<UIManager>.AudioStopCategory(Enums.AudioCategory.voice);
                // Stopping by name works here because PlayVoice starts the loop with the string
                // overload; only then can Unity stop it by name.
                StopCoroutine("PlayVoiceAction");
                // Reached only after a successful download, once any playing voice and the voice
                // loop have been stopped.
                UIManager.onABDownloadComplete(true);
            }
        }
    }

    /// <summary>
    /// Makes idx the only selected toggle, then shows that character's sprite, labels and voice; a
    /// repeat of the index already drawn does nothing.
    /// </summary>
    private void ViewToggleChange(int idx)
    {
        if (prevToggleIdx == idx)
            return;

        for (int i = 0; i < profileImg.Length; i++)
        {
            if (i == idx)
            {
                profileImg[i].value = true;
            }
            else
            {
                profileImg[i].value = false;
            }
        }

        sp2d.sprite2D = boysRes[idx];

        ViewLabelText(idx);

        // Recorded last, so the early return at the top only skips indices that were fully drawn.
        prevToggleIdx = idx;
    }

    private void ViewLabelText(int idx)
    {
        // The voice starts before the labels change; all three labels are looked up in the string
        // table with the same character index.
        PlayVoice(idx);

        boyName.text = XMLTable.StringTable.GetMent(Enums.StringTableType.nameBoy, idx);
        boyPosition.text = XMLTable.StringTable.GetMent(Enums.StringTableType.boyPosition, idx);
        boyVoiceActor.text = XMLTable.StringTable.GetMent(Enums.StringTableType.boyVoiceActor, idx);
    }
    private void PlayVoice(int idx)
    {
        // Copies row idx of ranVoiceDatas into a one-dimensional array so it can be passed to the
        // coroutine.
        string[] voiceAr = new string[3];

        for (int i = 0; i < voiceAr.Length; i++)
        {
            voiceAr[i] = ranVoiceDatas[idx, i];
        }

        // Any voice still playing and the previous loop are stopped first, so only one character's
        // voice loop ever runs.
        UIManagerBase<UIManager>.AudioStopCategory(Enums.AudioCategory.voice);

        StopCoroutine("PlayVoiceAction");

        StartCoroutine("PlayVoiceAction", voiceAr);
    }

    /// <summary>
    /// Runs until it is stopped: each pass waits 1 s, plays one of the three clips at random, waits
    /// for the clip's end time, then waits 2 s more. A 3 s clip gives a 6 s cycle.
    /// </summary>
    IEnumerator PlayVoiceAction(string[] voiceAr)
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);

            // The integer Random.Range excludes its upper bound, so the index is 0, 1 or 2.
            string voiceName = voiceAr[UnityEngine.Random.Range(0, voiceAr.Length)];

            PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay(voiceName, 0.0f, true);
            yield return new WaitForSeconds(UIManager.GetPlayingAudioObjectTimeEnd(voiceName));
            yield return new WaitForSeconds(2f);
        }
    }

    void OnDragOver(GameObject gui)
    {
        Debug.Log("gui.name : " + gui.name);
        if (gui.name == "")
        {

        }
        else
        {
        }
    }
    void StartDownload(object o)
    {
        // Also used for retries; it registers both delegates again because onDownLoadComplete
        // clears them.
        Singleton<AssetBundleManager>.Instance.downloadProgress = new AssetBundleManager.OnDownLoadProgress(this.onDownLoadProgress);
        Singleton<AssetBundleManager>.Instance.downloadComplete = new AssetBundleManager.OnDownLoadNotification(this.onDownLoadComplete);
        Singleton<AssetBundleManager>.Instance.assetBundleRequestArray(Constants.GetABDefaultUrls(), Constants.GetABDefaultVersion());
    }

    private void onDownLoadProgress(float f, int index, int totalSize)
    {
        // f is written straight to the slider value.
        bar.GetComponent<UISlider>().value = f;
        // Shows the bundle counter as "index/total", for example "3/10".
        bundleCount.text = string.Format("{0}/{1}", index, totalSize);
    }

    private void onDownLoadComplete(bool isSuccess)
    {
        // Callbacks are cleared whether or not the download succeeded, and Next is shown in both
        // cases; after a failure it downloads again.
        Singleton<AssetBundleManager>.Instance.downloadProgress = null;
        Singleton<AssetBundleManager>.Instance.downloadComplete = null;

        // On failure the Next button is still shown; downloadFailed makes its click retry instead.
        downloadFailed = !isSuccess;
        bar.SetActive(false);
        goNext.SetActive(true);
    }

}
