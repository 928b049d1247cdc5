/*
 * Drives the broadcast screen: a lobby, an on-air panel that plays the current episode's story
 * voice for a chosen character, and two list panels (previous story voices and special voices)
 * with per-row play, check-and-play-all and a scrolling script view. Clicks arrive in OnClick by
 * object name, which stores the picked voice id in bcstNo and calls the Play*Data methods. Those
 * update the grid visuals and hand off to the PlayAudio coroutine, which toggles playback, starts
 * a once-per-second updater through InvokeRepeating and runs PlayAudioAction to reset everything
 * when the clip or the 30-second limit ends. Grid rows are keyed by their GameObject names, which
 * OpenPrevBcst and OpenSpecialBcst set to a prefix plus the voice id. Ad rewards from UIManager's
 * static events come back through PlayPuPreview and PlaySVoicePreview with limitTimeFlag set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XMLTable;
using FenbeNia;

public class Scene_bcst : MonoBehaviour
{
    /// <summary>
    /// Voices chosen for play-all, in grid order. PlayAll fills it, PlayAllAction dequeues one per
    /// clip, and PlayAudioAction chains to the next while it is non-empty. Single-row play, the
    /// back path and PlayAll itself clear it first.
    /// </summary>
    Queue<VoiceTable> voiceQueue = new Queue<VoiceTable>();
    enum State
    {
        Default,
        Init,
        Mission,
        Default2,
        noTouch,

        SwitchPop,
    }
    State state;

    int _idx = 0;
    /// <summary>
    /// The voice whose clip is loaded in the player. Every play path sets it before PlayAudio runs,
    /// and PlayAudio does nothing while it is null.
    /// </summary>
    VoiceTable curVoice;
    /// <summary>
    /// Timed script lines for curVoice, loaded from "bcst/" plus its file name. The updaters show
    /// them as playback passes each line's time.
    /// </summary>
    ScriptTable[] curScript;
    /// <summary>
    /// Index of the script line now on screen. The value -1 means none yet, so the first line whose
    /// time has passed becomes 0 on the next tick.
    /// </summary>
    int scriptIdx = -1;
    /// <summary>
    /// Set when a row tap starts playback and checked at the top of each row-click branch, so taps
    /// during the half-second start-up are ignored. PlayAudioAction, the pause branch of PlayAudio,
    /// and OnAirPlayVoice when no character is pending all clear it.
    /// </summary>
    bool clickFlag = false;

    /// <summary>
    /// Play state of the previous-story panel. prevPlayFlag is the play/pause toggle for the
    /// highlighted row, prevAllPlayFlag blocks a second PlayAll while a queue runs, and prevPlayNo
    /// is the voice id last started there. prevPlayNo is compared with bcstNo to tell a new pick
    /// from a second tap on the same row.
    /// </summary>
    bool prevPlayFlag = false;
    bool prevAllPlayFlag = false;
    int prevPlayNo = 0;

    /// <summary>
    /// The same three values for the special panel, kept apart so each panel tracks its own row.
    /// </summary>
    bool specialPlayFlag = false;
    bool specialAllPlayFlag = false;
    int specialPlayNo = 0;

    /// <summary>
    /// onAirPlayNo is the voice id last started on air, and onAirPlayFlag says whether on-air
    /// playback is on. While the flag is set, the back key asks for confirmation before leaving.
    /// </summary>
    int onAirPlayNo = 0;
    bool onAirPlayFlag = false;

    /// <summary>
    /// Voice id of the last clicked row. OnClick sets it before the play, preview or purchase steps
    /// that read it.
    /// </summary>
    int bcstNo = 0;
    /// <summary>
    /// When set, PlayAudioAction stops the clip after 30 seconds instead of at its end. The
    /// ad-preview paths set it, and a real play of an owned voice clears it.
    /// </summary>
    bool limitTimeFlag = false;

    /// <summary>
    /// Selected character index. It is public and static, so its value outlives this component. It
    /// picks the voice rows, the on-air grid row and the player portrait "play_image_p9_b" +
    /// (boyIdx + 1); for example, boyIdx 2 loads "play_image_p9_b3".
    /// </summary>
    public static int boyIdx = 0;
    /// <summary>
    /// Character shown when the lobby was last built. Choosing the same one again in the choice
    /// popup skips the rebuild.
    /// </summary>
    int prevBoyIdx = -1;
    int onAirBuyBoyNo = -1;
    /// <summary>
    /// Character tapped in the on-air grid whose voice is about to play; -1 means none.
    /// OnAirPlayVoice consumes it into boyIdx. The buy-item branch also stores it, so PlayPuPreview
    /// has a character to resume with.
    /// </summary>
    int tempBoyNo = -1;

    /// <summary>
    /// InitUI reads this once to choose the on-air entry over the lobby, then resets it to false so
    /// a later load opens the lobby.
    /// </summary>
    public static bool story = false;

    public UILabel lblPlayerTime;
    public UILabel lblOnAirScript;
    public UISlider slider;
    public GameObject playBtn;
    public GameObject panelLobbyNameObj;
    public GameObject[] scriptBtns;
    public GameObject prevScrollView;
    public GameObject prevStoryGrid;
    public GameObject prevScriptGrid;
    public GameObject specialScrollView;
    public GameObject specialStoryGrid;
    public GameObject specialScriptGrid;
    public GameObject onAirGrid;
    public UILabel lblPlayerTitle;
    public UILabel lblPlayerLength;
    public GameObject[] checkAllObj;

    /// <summary>
    /// Content root of the end popup opened by EndOnAir. Its children hold the next-episode text
    /// and the tip label.
    /// </summary>
    GameObject puEndObj = null;
    /// <summary>
    /// Marks that an ad reward just arrived for on-air play. While set, PlayOnAirVoiceData always
    /// takes the fresh-start path, and OnAirPlayVoice turns it into limitTimeFlag.
    /// </summary>
    bool videoPreviewFlag = false;

    void Start()
    {
        // Audio is stopped and wealth refreshed before InitUI, which may open the on-air panel and
        // load its player.
        Init();
        InitUI();
    }

    void Update()
    {
        // Unity reports the Android back button as KeyCode.Escape. So the hardware back key and
        // the on-screen "back" button in OnClick share BackKeyAction.
        if(Input.GetKeyDown(KeyCode.Escape)) BackKeyAction();
    }

    void OnEnable()
    {
        // Both events are static. Removing the handlers in OnDisable keeps a disabled or destroyed
        // scene from receiving ad rewards.
        UIManager.bcstPuVideoAdAct += PlayPuPreview;
        UIManager.bcstSVoiceVideoAdAct += PlaySVoicePreview;
    }

    void OnDisable()
    {
        UIManager.bcstPuVideoAdAct -= PlayPuPreview;
        UIManager.bcstSVoiceVideoAdAct -= PlaySVoicePreview;
    }

    void Init()
    {
        AudioController.StopMusic();
        PDataBase.UpdateWealthInfo();
    }

    void InitUI()
    {
        // Story entry opens straight on the on-air panel for boyIdx; otherwise only the lobby is
        // shown.
        if(story)
        {
            Scene_gacha.bcstStory = true;
            story = false;
            // A pending bcstEpisode bool key is swapped for an integer key holding boyIdx. The
            // "gacha" click later reads that integer to pick the on-air character.
            if(PDataBase.boolKey.Contains(Enums.PDataBoolKey.bcstEpisode))
            {
                PDataBase.RemoveBoolKey(Enums.PDataBoolKey.bcstEpisode);
                PDataBase.AddInteger(Enums.PDataIntegerKey.bcstEpisode, boyIdx);
            }
            if(!PDataBase.IsClearGame)
            {
                // Picks, from this character's bcstStory voices, the one at the index that
                // Lumi.GetArrayIdx returns for PData.CurEpisode in the episode list. ElementAt
                // throws if that index is past the end of the filtered rows.
                VoiceTable table = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstStory && t.boyIdx == boyIdx).ElementAt(Lumi.GetArrayIdx(new int[] { 1, 4, 8, 13, 18, 22 }, PData.CurEpisode));
                // PData.Item.GetItem receives the voice id here, the same call the "buyVoice"
                // branch makes after a successful purchase.
                PData.Item.GetItem(table.id);
            }
            UIManager.OpenPuTutorial(4);
            UIManager.SetActiveChild("Panel_top", true);
            UIManager.SetActiveChild("Panel_bcst", true);
            UIManager.SetActiveChild("Panel_onAir", true);
            StartCoroutine(DelayScroll());
            Lumi.SetSpriteNameUISprite("spPlayerBoy", "play_image_p9_b" + (boyIdx + 1));
            // InitVoicePlayer finds Panel_onAir active and loads this episode's voice for boyIdx
            // without playing it.
            InitVoicePlayer();
            PDataBase.UpdateWealthInfo();
        }
        else
        {
            Scene_gacha.bcstStory = false;
            SetPanelLobby();
        }
    }

    /// <summary>
    /// Sets the on-air scroll view to the far end of its content. After half a second it springs
    /// the panel back to position zero with strength 6, so the grid visibly scrolls from end to
    /// start.
    /// </summary>
    IEnumerator DelayScroll()
    {
        var scrollView = onAirGrid.transform.parent.GetComponent<UIScrollView>();
        scrollView.SetDragAmount(1f, 1f, false);
        yield return new WaitForSeconds(.5f);
        SpringPanel.Begin(scrollView.gameObject, new Vector3(0, 0, 0), 6f);
    }

    void BackKeyAction()
    {
        // Back is handled in a fixed priority: the tutorial popup blocks it, then charge popups,
        // simple popups, the lobby, the choice popup, and last the broadcast panels. Only the
        // first matching case acts, so moving a branch changes which layer a back press closes.
        if(UIManager.IsActiveChild("Panel_puTutorial")) return;

        if(UIManager.IsPuContains("Panel_puCharge(Clone)"))
        {
            BCSceneManager.Instance.CurrentScene().scene.GetComponent<BCScene>().BackPressed();
        }
        else if(UIManager.IsActiveChild("ChargeInduce"))
        {
            PrinoToSingletonGameObject<UIFramework>.Instance.OpenChargeInducePopup(false);
            return;
        }
        else if(UIManager.IsPuContains("Panel_puSetting") || UIManager.IsPuContains("Panel_puBuyItem") || UIManager.IsPuContains("Panel_puBuyVoice"))
        {
            UIManager.ClosePu();
        }
        else if(UIManager.IsActiveChild("Panel_lobby"))
        {
            // In the lobby, back closes the choice popup if it is open; otherwise it leaves for
            // the lobby scene.
            if(UIManager.IsPuContains("Panel_puChoiceBcst"))
            {
                UIManager.ClosePu();
            }
            else
            {
                //방송 도착화면 BACK시 방송국으로
                UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POPFORNAME, UIManager.Scene.lobby, UIManager.Scene.none, null);
            }
        }
        else if(UIManager.IsPuContains("Panel_puChoiceBcst"))
        {
            UIManager.ClosePu();
        }
        else if(UIManager.IsActiveChild("Panel_bcst"))
        {
            if(UIManager.IsActiveChild("Panel_onAir"))
            {
                if(UIManager.IsActiveChild("Panel_puEnd"))
                {
                    UIManager.ClosePu();
                }
                else
                {
                    // Inside the on-air panel, an open framework popup is closed before anything
                    // else is considered.
                    if(PrinoToSingletonGameObject<UIFramework>.Instance.isPopup())
                    {
                        GameObject.FindObjectOfType<Layer_PrinotoPopup>().EndLayer();
                    }
                    else
                    {
                        //현재 방송중
                        if(onAirPlayFlag)
                        {
                            // PopupCallback, passed as the popup's callback, loads the lobby;
                            // without on-air playback the scene is left at once.
                            PrinoToSingletonGameObject<UIFramework>.Instance.OpenPopup(StringTable.GetMent(Enums.StringTableType.pu_bcst_end, 0), "NOTICE", UIFramework.ButtonType.two, PopupCallback, null);
                        }
                        else
                        {
                            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POPFORNAME, UIManager.Scene.lobby, UIManager.Scene.none, null);
                        }
                    }
                }
            }
            else
            {
                // Leaving a list panel hides every broadcast panel and resets all player state, so
                // the next panel opens idle.
                UIManager.SetActiveChild("Panel_prevStory", false);
                UIManager.SetActiveChild("Panel_special", false);
                UIManager.SetActiveChild("Panel_onAir", false);
                UIManager.SetActiveChild("Panel_puEnd", false);
                UIManager.SetActiveChild("Panel_bcst", false);
                if(!AudioController.IsPlaying(string.Empty)) UIManager.AudioStopMusic(0f);
                playBtn.GetComponent<UISpriteAnimation>().enabled = false;
                playBtn.GetComponent<UISprite>().spriteName = "btn_p9_stop1";
                Lumi.SetSprite2DUI2DSprite("spOnAir", Resources.Load<Sprite>("image/bcst/tap_p4_1_1"));
                // CancelInvoke stops the once-per-second updater. Setting curVoice to null makes a
                // later PlayAudio call a no-op until a new voice is loaded.
                CancelInvoke();
                curVoice = null;
                scriptIdx = -1;
                prevAllPlayFlag = false;
                prevPlayFlag = false;
                prevPlayNo = 0;
                specialAllPlayFlag = false;
                specialPlayFlag = false;
                specialPlayNo = 0;
                lblPlayerTitle.text = string.Empty;
                lblPlayerLength.text = "00:00:00";
                lblPlayerTime.text = "00:00:00";
                lblOnAirScript.text = StringTable.GetMent(Enums.StringTableType.bcst_tip, 0);
                slider.value = 0f;
                limitTimeFlag = false;
                // Queued play-all voices are dropped, so a running PlayAudioAction finds nothing
                // to chain to.
                voiceQueue.Clear();
                for(int k = 0; k < checkAllObj.Length; k++) checkAllObj[k].GetComponent<UIButton>().normalSprite = "voice_check1_off";
                // Only rows that are still checked are turned off; the check state lives in each
                // row's sprite name.
                for(int i = 0; i < prevStoryGrid.transform.childCount; i++)
                {
                    var sprName = prevStoryGrid.transform.GetChild(i).GetChild(0).GetComponent<UISprite>().spriteName;
                    if("voice_check1_list".Equals(sprName))
                        prevStoryGrid.transform.GetChild(i).GetChild(0).GetComponent<UIButton>().normalSprite = "voice_check1_off";
                }
                for(int i = 0; i < specialStoryGrid.transform.childCount; i++)
                {
                    var sprName = specialStoryGrid.transform.GetChild(i).GetChild(0).GetComponent<UISprite>().spriteName;
                    if("voice_check1_list".Equals(sprName))
                        specialStoryGrid.transform.GetChild(i).GetChild(0).GetComponent<UIButton>().normalSprite = "voice_check1_off";
                }
                // Assumes the grid children follow the same order as this character's bcstStory
                // voice rows. ElementAt(i) throws if the grid has more children than rows.
                for(int i = 0; i < prevStoryGrid.transform.childCount; i++)
                {
                    var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstStory && t.boyIdx == boyIdx).ElementAt(i);
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetComponent<UILabel>().text = string.Format("{0}{1}", "[ffffff]", Voice.text);
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISprite>().spriteName = "equalizeroff";
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).transform.localScale = new Vector3(.7f, .7f, 1f);
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISpriteAnimation>().enabled = false;
                }
                // Script toggle buttons return to their list-mode sprite and the bcst_prev_menu 1
                // label, matching the scroll views shown on reopen.
                for(int i = 0; i < scriptBtns.Length; i++)
                {
                    scriptBtns[i].GetComponent<UIButton>().normalSprite = "btn_p9_2";
                    scriptBtns[i].transform.GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(Enums.StringTableType.bcst_prev_menu, 1);
                }
                SetPanelLobby();
            }
        }
    }
    void PopupCallback(object o = null)
    {
        // Confirm handler for the on-air exit popup.
        UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POPFORNAME, UIManager.Scene.lobby, UIManager.Scene.none, null);
    }

    void SetPanelLobby()
    {
        // Records the character being shown, so the choice popup can tell whether a new pick needs
        // a rebuild.
        prevBoyIdx = boyIdx;

        UIManager.SetActiveChild("Panel_lobby", true);
        // The title is a random bcst_chr_title template, formatted with the character's name as
        // its only argument.
        panelLobbyNameObj.GetComponent<UILabel>().text = string.Format(StringTable.GetMentRandom(Enums.StringTableType.bcst_chr_title), StringTable.GetMent(Enums.StringTableType.nameBoy, boyIdx));
    }

    /// <summary>
    /// Loads a voice into the player without starting it, choosing by the active panel. On air it
    /// takes the bcstStory voice at this episode's index; in the list panels it takes the voice
    /// with id voiceNo of that panel's type. With voiceNo 0 the list branches leave curVoice and
    /// curScript unchanged, so PlayAudio replays whatever was loaded before.
    /// </summary>
    void InitVoicePlayer(int voiceNo = 0)
    {
        // The portrait resets to bust 0 for the chosen character before any script line changes
        // it.
        FindObjectOfType<ChrBcst>().UpdateUi(boyIdx, 0);
        Lumi.SetSpriteNameUISprite("spPlayerBoy", "play_image_p9_b" + (boyIdx + 1));

        if(UIManager.IsActiveChild("Panel_onAir"))
        {
            curVoice = VoiceTable.GetTable(VoiceTable.Type.bcstStory, boyIdx, Lumi.GetArrayIdx(new int[] { 1, 4, 8, 13, 18, 22 }, PData.CurEpisode));
            lblPlayerTitle.text = curVoice.text;
            lblPlayerLength.text = curVoice.length;
            curScript = XMLTableManager.Load<ScriptTable>("bcst/" + curVoice.fName);
            // With -1, the first timed line is picked on the first update tick.
            scriptIdx = -1;
        }
        else if(UIManager.IsActiveChild("Panel_prevStory"))
        {
            if(voiceNo > 0)
            {
                curVoice = VoiceTable.GetTableVoice(VoiceTable.Type.bcstStory, boyIdx, voiceNo);
                lblPlayerTitle.text = curVoice.text;
                lblPlayerLength.text = curVoice.length;
                curScript = XMLTableManager.Load<ScriptTable>("bcst/" + curVoice.fName);
                scriptIdx = -1;
            }
        }
        else if(UIManager.IsActiveChild("Panel_special"))
        {
            if(voiceNo > 0)
            {
                curVoice = VoiceTable.GetTableVoice(VoiceTable.Type.bcstSpecial, boyIdx, voiceNo);
                lblPlayerTitle.text = curVoice.text;
                lblPlayerLength.text = curVoice.length;
                curScript = XMLTableManager.Load<ScriptTable>("bcst/" + curVoice.fName);
                scriptIdx = -1;
            }
        }
    }

    /// <summary>
    /// On-air updater, called every second by InvokeRepeating from PlayAudio. While the clip plays,
    /// it shows the elapsed time and advances at most one script line per call. It swaps the bust
    /// image only when the new line's bust differs from the previous line's.
    /// </summary>
    void UpdateStoryVoicePlayer()
    {
        if(AudioController.IsPlaying(curVoice.fName))
        {
            float playTime = UIManager.GetPlayingAudioObjectTime(curVoice.fName);

            // Elapsed seconds are written as 00:mm:ss; 65.7 s gives (int)65 / 60 = 1 and 65 % 60 =
            // 5, so "00:01:05". The label text doubles as the clock that script times are compared
            // with.
            lblPlayerTime.text = string.Format("00:{0:00}:{1:00}", (int)playTime / 60, (int)playTime % 60);

            if(scriptIdx + 1 < curScript.Length)
            {
                // A line becomes current once its time is at or before the elapsed time; both
                // strings parse as hours:minutes:seconds. If two lines fall within one second,
                // only one advances this tick and the other follows on the next.
                if(TimeSpan.Parse(curScript[scriptIdx + 1].time) <= TimeSpan.Parse(lblPlayerTime.text))
                {
                    scriptIdx++;
                    // The script label animation restarts from its first frame for each new line.
                    lblOnAirScript.GetComponent<Animator>().Play("scriptAnimation", 0, 0f);
                    if(scriptIdx > 0)
                    {
                        if(curScript[scriptIdx - 1].imgBoyBust != curScript[scriptIdx].imgBoyBust)
                            FindObjectOfType<ChrBcst>().UpdateUi(boyIdx, curScript[scriptIdx].imgBoyBust);
                    }
                }
            }

            // The guard keeps curScript[-1] from being read before the first line is due.
            if(scriptIdx >= 0) lblOnAirScript.text = Constants.colorPreset[3] + curScript[scriptIdx].text;

            // The slider shows elapsed time over clip length; 30 s of a 120 s clip gives 0.25.
            slider.value = playTime / UIManager.GetAudioItemLength(curVoice.fName);
        }
    }

    /// <summary>
    /// List-panel updater, also run every second from PlayAudio. It advances the script like the
    /// on-air updater. On each advance it fills a seven-line window with the current line in the
    /// middle slot and writes it to the script grid of whichever list panel is active.
    /// </summary>
    void UpdateVoicePlayer()
    {
        if(AudioController.IsPlaying(curVoice.fName))
        {
            float playTime = UIManager.GetPlayingAudioObjectTime(curVoice.fName);

            lblPlayerTime.text = string.Format("00:{0:00}:{1:00}", (int)playTime / 60, (int)playTime % 60);

            if(scriptIdx + 1 < curScript.Length)
            {
                if(TimeSpan.Parse(curScript[scriptIdx + 1].time) <= TimeSpan.Parse(lblPlayerTime.text))
                {
                    scriptIdx++;
                    if(scriptIdx > 0)
                    {
                        if(curScript[scriptIdx - 1].imgBoyBust != curScript[scriptIdx].imgBoyBust)
                            FindObjectOfType<ChrBcst>().UpdateUi(boyIdx, curScript[scriptIdx].imgBoyBust);
                    }

                    // Slots 0 to 6; slot 3 holds the current line, with up to three earlier lines
                    // above it and three later lines below.
                    string[] scriptArray = new string[7];
                    if(scriptIdx > 3)
                    {
                        var addScript = curScript.Skip(scriptIdx - 3).Take(7);
                        for(int i = 0; i < scriptArray.Length; i++) scriptArray[i] = string.Empty;
                        for(int i = 0; i < addScript.Count(); i++) scriptArray[i] = addScript.ElementAt(i).text;
                    }
                    else
                    {
                        var addScript = curScript.Skip(0).Take(7);
                        int idx = 0;
                        switch(scriptIdx)
                        {
                            case 0: idx = 3; break;
                            case 1: idx = 2; break;
                            case 2: idx = 1; break;
                        }
                        for(int i = 0; i < addScript.Count(); i++)
                        {
                            if(i < idx) scriptArray[i] = string.Empty;
                            else scriptArray[i] = addScript.ElementAt(i - idx).text;
                        }
                    }

                    // Grid labels are filled by index from scriptArray, so each script grid must
                    // have at most seven children.
                    if(UIManager.IsActiveChild("Panel_prevStory"))
                    {
                        for(int i = 0; i < prevScriptGrid.transform.childCount; i++)
                            prevScriptGrid.transform.GetChild(i).GetComponent<UILabel>().text = scriptArray[i];
                    }
                    else if(UIManager.IsActiveChild("Panel_special"))
                    {
                        for(int i = 0; i < specialScriptGrid.transform.childCount; i++)
                            specialScriptGrid.transform.GetChild(i).GetComponent<UILabel>().text = scriptArray[i];
                    }
                }
            }

            slider.value = playTime / UIManager.GetAudioItemLength(curVoice.fName);
        }
    }

    /// <summary>
    /// Switches from the lobby to the previous-story panel and rebuilds its rows for boyIdx. Row i
    /// is bound to the i-th bcstStory voice of the character and renamed "bcstVoiceItem" plus that
    /// voice's id. Every later lookup (clicks, play-all, highlight resets) reads the id back from
    /// that name, so this must run before any of them.
    /// </summary>
    void OpenPrevBcst()
    {
        UIManager.OpenPuTutorial(2);
        lblPlayerTitle.text = string.Empty;
        lblPlayerLength.text = "00:00:00";

        UIManager.SetActiveChild("Panel_lobby", false);
        UIManager.SetActiveChild("Panel_bcst", true);
        UIManager.SetActiveChild("Panel_prevStory", true);
        prevScrollView.SetActive(true);
        // The row list shows first; ViewScript swaps to the script grid.
        prevScriptGrid.SetActive(false);
        Lumi.SetSpriteNameUISprite("spPlayerBoy", "play_image_p9_b" + (boyIdx + 1));
        FindObjectOfType<ChrBcst>().UpdateUi(boyIdx, 0);

        for(int i = 0; i < prevStoryGrid.transform.childCount; i++)
        {
            var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstStory && t.boyIdx == boyIdx).ElementAt(i);
            prevStoryGrid.transform.GetChild(i).name = string.Format("bcstVoiceItem{0}", Voice.id);
            prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetComponent<UILabel>().text = Voice.text;
            // Child 2 of each row carries the cost: its label 2 gets the need-item text and its
            // label 1 the price Constants.BcstPrevSotry.
            prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(2).GetChild(2).GetComponent<UILabel>().text = StringTable.GetMent(Enums.StringTableType.bcst_prev_need_item, 0);
            prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(2).GetChild(1).GetComponent<UILabel>().text = Constants.BcstPrevSotry.ToString();
            // Owned voices show children 0 and 4 and hide the cost parts 1 and 2; unowned rows get
            // the reverse.
            if(PDataBase.items.Contains(Voice.id))
            {
                prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(true);
                prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(1).gameObject.SetActive(false);
                prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(2).gameObject.SetActive(false);
                prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(true);
            }
            else
            {
                prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(false);
                prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(1).gameObject.SetActive(true);
                prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(2).gameObject.SetActive(true);
                prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(false);
            }
        }

        UpdateUiPrevBcst();
    }

    /// <summary>
    /// Hides the cost parts of every owned row, reading each id from the row's name. It never
    /// re-shows them, so the unowned state must already have been set by OpenPrevBcst.
    /// </summary>
    void UpdateUiPrevBcst()
    {
        for(int i = 0; i < prevStoryGrid.transform.childCount; i++)
        {
            var val = Lumi.StringRemove0UptoWord(prevStoryGrid.transform.GetChild(i).name, "bcstVoiceItem");
            if(PDataBase.items.Contains(val))
            {
                var obj = prevStoryGrid.transform.GetChild(i);
                obj.transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
                obj.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Toggles the check mark of a row whose voice is owned; unowned rows ignore the tap. The check
    /// state exists only as the sprite name ("voice_check1_list" checked, "voice_check1_off"
    /// unchecked), and PlayAll reads it back. The id comes from the parent row's name with the
    /// active panel's prefix; with neither panel active, val stays 0.
    /// </summary>
    void VoiceItemSelect(GameObject gui)
    {
        var val = 0;
        if(UIManager.IsActiveChild("Panel_prevStory")) val = Lumi.StringRemove0UptoWord(gui.transform.parent.name, "bcstVoiceItem");
        else if(UIManager.IsActiveChild("Panel_special")) val = Lumi.StringRemove0UptoWord(gui.transform.parent.name, "bcstSpecialVoiceItem");

        if(PDataBase.items.Contains(val))
        {
            string gSpr = gui.GetComponent<UISprite>().spriteName;
            if("voice_check1_off".Equals(gSpr))
                gui.GetComponent<UIButton>().normalSprite = "voice_check1_list";
            else if("voice_check1_list".Equals(gSpr))
                gui.GetComponent<UIButton>().normalSprite = "voice_check1_off";
        }
    }

    /// <summary>
    /// Flips the check-all button and sets every owned row of the active panel to the same state.
    /// If the button's sprite is neither name, flag stays false and all owned rows are unchecked.
    /// </summary>
    void SelectAll(GameObject gui)
    {
        var sprName = gui.GetComponent<UISprite>().spriteName;
        var flag = false;
        if("voice_check1_off".Equals(sprName))
        {
            flag = true;
            gui.GetComponent<UIButton>().normalSprite = "voice_check1_list";
        }
        else if("voice_check1_list".Equals(sprName))
        {
            flag = false;
            gui.GetComponent<UIButton>().normalSprite = "voice_check1_off";
        }
        if(UIManager.IsActiveChild("Panel_prevStory"))
        {
            for(int i = 0; i < prevStoryGrid.transform.childCount; i++)
            {
                var val = Lumi.StringRemove0UptoWord(prevStoryGrid.transform.GetChild(i).name, "bcstVoiceItem");
                if(PDataBase.items.Contains(val))
                {
                    var obj = prevStoryGrid.transform.GetChild(i);
                    if(flag) obj.transform.GetChild(0).GetComponent<UIButton>().normalSprite = "voice_check1_list";
                    else obj.transform.GetChild(0).GetComponent<UIButton>().normalSprite = "voice_check1_off";
                }
            }
        }
        else if(UIManager.IsActiveChild("Panel_special"))
        {
            for(int i = 0; i < specialStoryGrid.transform.childCount; i++)
            {
                var val = Lumi.StringRemove0UptoWord(specialStoryGrid.transform.GetChild(i).name, "bcstSpecialVoiceItem");
                if(PDataBase.items.Contains(val))
                {
                    var obj = specialStoryGrid.transform.GetChild(i);
                    if(flag) obj.transform.GetChild(0).GetComponent<UIButton>().normalSprite = "voice_check1_list";
                    else obj.transform.GetChild(0).GetComponent<UIButton>().normalSprite = "voice_check1_off";
                }
            }
        }
    }

    /// <summary>
    /// Swaps the active list panel between its row list and its seven-line script grid, and
    /// relabels the button with bcst_prev_menu entry 3 or 1. When nothing is playing in that panel,
    /// the script labels are cleared so the grid comes up empty.
    /// </summary>
    void ViewScript(GameObject gui)
    {
        if(UIManager.IsActiveChild("Panel_prevStory"))
        {
            if(prevScrollView.activeSelf)
            {
                gui.GetComponent<UIButton>().normalSprite = "btn_p9_3";
                gui.transform.GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(Enums.StringTableType.bcst_prev_menu, 3);
                prevScrollView.SetActive(false);
                prevScriptGrid.SetActive(true);
            }
            else
            {
                gui.GetComponent<UIButton>().normalSprite = "btn_p9_2";
                gui.transform.GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(Enums.StringTableType.bcst_prev_menu, 1);
                prevScrollView.SetActive(true);
                prevScriptGrid.SetActive(false);
            }
            if(prevPlayFlag == false) for(int i = 0; i < prevScriptGrid.transform.childCount; i++) prevScriptGrid.transform.GetChild(i).GetComponent<UILabel>().text = string.Empty;
        }
        else if(UIManager.IsActiveChild("Panel_special"))
        {
            if(specialScrollView.activeSelf)
            {
                gui.GetComponent<UIButton>().normalSprite = "btn_p9_3";
                gui.transform.GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(Enums.StringTableType.bcst_prev_menu, 3);
                specialScrollView.SetActive(false);
                specialScriptGrid.SetActive(true);
            }
            else
            {
                gui.GetComponent<UIButton>().normalSprite = "btn_p9_2";
                gui.transform.GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(Enums.StringTableType.bcst_prev_menu, 1);
                specialScrollView.SetActive(true);
                specialScriptGrid.SetActive(false);
            }
            if(specialPlayFlag == false) for(int i = 0; i < specialScriptGrid.transform.childCount; i++) specialScriptGrid.transform.GetChild(i).GetComponent<UILabel>().text = string.Empty;
        }
    }

    /// <summary>
    /// Queues every checked row of the active panel in grid order and starts the first. It returns
    /// early while a play-all is running; with no checked rows, nothing is stopped or started.
    /// Before starting, all coroutines, invokes and voice audio are stopped, so the previous clip's
    /// PlayAudioAction cannot reset the player mid-queue.
    /// </summary>
    void PlayAll()
    {
        if(UIManager.IsActiveChild("Panel_prevStory"))
        {
            if(prevAllPlayFlag) return;
            voiceQueue.Clear();
            for(int i = 0; i < prevStoryGrid.transform.childCount; i++)
            {
                var gFlag = prevStoryGrid.transform.GetChild(i).GetChild(0).GetComponent<UISprite>().spriteName;
                if("voice_check1_list".Equals(gFlag))
                {
                    var val = Lumi.StringRemove0UptoWord(prevStoryGrid.transform.GetChild(i).name, "bcstVoiceItem");
                    voiceQueue.Enqueue(VoiceTable.GetTableVoice(VoiceTable.Type.bcstStory, boyIdx, val));
                }
            }
            if(voiceQueue.Count > 0)
            {
                StopAllCoroutines();
                CancelInvoke();
                AudioController.StopCategory("voice");
                prevAllPlayFlag = true;
                prevPlayFlag = true;
                PlayAllAction();
            }
        }
        else if(UIManager.IsActiveChild("Panel_special"))
        {
            if(specialAllPlayFlag) return;
            voiceQueue.Clear();
            for(int i = 0; i < specialStoryGrid.transform.childCount; i++)
            {
                var gFlag = specialStoryGrid.transform.GetChild(i).GetChild(0).GetComponent<UISprite>().spriteName;
                if("voice_check1_list".Equals(gFlag))
                {
                    var val = Lumi.StringRemove0UptoWord(specialStoryGrid.transform.GetChild(i).name, "bcstSpecialVoiceItem");
                    voiceQueue.Enqueue(VoiceTable.GetTableVoice(VoiceTable.Type.bcstSpecial, boyIdx, val));
                }
            }
            if(voiceQueue.Count > 0)
            {
                StopAllCoroutines();
                CancelInvoke();
                AudioController.StopCategory("voice");
                specialAllPlayFlag = true;
                specialPlayFlag = true;
                PlayAllAction();
            }
        }
    }

    /// <summary>
    /// Starts the next queued voice: takes it off voiceQueue, highlights its row and resets the
    /// others, loads its script and runs PlayAudio(true). The queue must be non-empty, because
    /// Queue.Dequeue throws otherwise; PlayAll and PlayAudioAction check the count first.
    /// </summary>
    void PlayAllAction()
    {
        AudioController.UnpauseAll();
        playBtn.GetComponent<UISpriteAnimation>().enabled = true;
        Lumi.SetSprite2DUI2DSprite("spOnAir", Resources.Load<Sprite>("image/bcst/tap_p4_1_2"));
        curVoice = voiceQueue.Dequeue();

        lblPlayerTitle.text = curVoice.text;
        lblPlayerLength.text = curVoice.length;

        if(UIManager.IsActiveChild("Panel_prevStory"))
        {
            // Records the playing voice id for this panel. A row tap during play-all resets it to
            // 0 in PlayVoiceData.
            prevPlayNo = curVoice.id;
            for(int i = 0; i < prevStoryGrid.transform.childCount; i++)
            {
                var val = Lumi.StringRemove0UptoWord(prevStoryGrid.transform.GetChild(i).name, "bcstVoiceItem");
                // Row i matches the i-th bcstStory voice for boyIdx, the same order OpenPrevBcst
                // used to name the rows, so its text can be taken by position.
                var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstStory && t.boyIdx == boyIdx).ElementAt(i).text;
                // The playing row gets colour preset 1 and a running equalizer. Other rows go back
                // to white text and a still equalizer at 0.7 scale, with child 4 shown only when
                // owned.
                if(val == curVoice.id)
                {
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetComponent<UILabel>().text = string.Format("{0}{1}", Constants.colorPreset[1], Voice);
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISpriteAnimation>().enabled = true;
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(false);
                }
                else
                {
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetComponent<UILabel>().text = string.Format("{0}{1}", "[ffffff]", Voice);
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISprite>().spriteName = "equalizeroff";
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).transform.localScale = new Vector3(.7f, .7f, 1f);
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISpriteAnimation>().enabled = false;
                    if(PDataBase.items.Contains(val))
                        prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(true);
                    else
                        prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(false);
                }
            }
        }
        else if(UIManager.IsActiveChild("Panel_special"))
        {
            specialPlayNo = curVoice.id;
            for(int i = 0; i < specialStoryGrid.transform.childCount; i++)
            {
                var val = Lumi.StringRemove0UptoWord(specialStoryGrid.transform.GetChild(i).name, "bcstSpecialVoiceItem");
                var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstSpecial && t.boyIdx == boyIdx).ElementAt(i).text;
                if(val == curVoice.id)
                {
                    // Special rows keep their labels one level deeper, under child 3, which is the
                    // row's image sprite set in OpenSpecialBcst.
                    specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}{1}", Constants.colorPreset[1], Voice);
                    specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(true);
                    specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISpriteAnimation>().enabled = true;
                    specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(false);
                }
                else
                {
                    specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}{1}", "[ffffff]", Voice);
                    specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISprite>().spriteName = "equalizeroff";
                    specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).transform.localScale = new Vector3(.7f, .7f, 1f);
                    specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISpriteAnimation>().enabled = false;
                    specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(false);
                    if(PDataBase.items.Contains(val))
                        specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(true);
                    else
                        specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(false);
                }
            }
        }

        // The script is loaded after the highlight, and the index resets so the new clip's first
        // line is picked on the first tick.
        curScript = XMLTableManager.Load<ScriptTable>("bcst/" + curVoice.fName);
        scriptIdx = -1;

        StartCoroutine(PlayAudio(true));
    }

    /// <summary>
    /// Works like OpenPrevBcst but for special voices. Rows are renamed "bcstSpecialVoiceItem" plus
    /// the voice id. Row i also gets the image "play_image_p9_sp1_" + (i + 1) and the i-th
    /// bcst_special_voice_time_title text; for example, the first row uses "play_image_p9_sp1_1".
    /// </summary>
    void OpenSpecialBcst()
    {
        UIManager.OpenPuTutorial(3);
        lblPlayerTitle.text = string.Empty;
        lblPlayerLength.text = "00:00:00";

        UIManager.SetActiveChild("Panel_lobby", false);
        UIManager.SetActiveChild("Panel_bcst", true);
        UIManager.SetActiveChild("Panel_special", true);
        specialScrollView.SetActive(true);
        specialScriptGrid.SetActive(false);
        Lumi.SetSpriteNameUISprite("spPlayerBoy", "play_image_p9_b" + (boyIdx + 1));
        FindObjectOfType<ChrBcst>().UpdateUi(boyIdx, 0);

        for(int i = 0; i < specialStoryGrid.transform.childCount; i++)
        {
            var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstSpecial && t.boyIdx == boyIdx).ElementAt(i);
            specialStoryGrid.transform.GetChild(i).name = string.Format("bcstSpecialVoiceItem{0}", Voice.id);
            specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetComponent<UISprite>().spriteName = string.Format("play_image_p9_sp1_{0}", i + 1);
            specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(Enums.StringTableType.bcst_special_voice_time_title, i);
            specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetChild(1).GetComponent<UILabel>().text = Voice.text;
            specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetChild(2).GetComponent<UILabel>().text = StringTable.GetMent(Enums.StringTableType.bcst_special_voice_time_tip, 0);
        }

        UpdateUiSpecialBcst();
    }

    /// <summary>
    /// Owned rows show only child 4 of the state children and hide the tip label. Unowned rows show
    /// children 1 and 2 (with child 1 of child 2 hidden) and the tip. Child 0, the equalizer, is
    /// hidden either way until a play starts.
    /// </summary>
    void UpdateUiSpecialBcst()
    {
        for(int i = 0; i < specialStoryGrid.transform.childCount; i++)
        {
            var val = Lumi.StringRemove0UptoWord(specialStoryGrid.transform.GetChild(i).name, "bcstSpecialVoiceItem");
            if(PDataBase.items.Contains(val))
            {
                specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(false);
                specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(1).gameObject.SetActive(false);
                specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(2).gameObject.SetActive(false);
                specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetChild(2).gameObject.SetActive(false);
                specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(true);
            }
            else
            {
                specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(false);
                specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(1).gameObject.SetActive(true);
                specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(2).gameObject.SetActive(true);
                specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(2).GetChild(1).gameObject.SetActive(false);
                specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetChild(2).gameObject.SetActive(true);
                specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Opens the end popup and fills it with ment1 of the first StoryInfoTable row for the next
    /// episode (CurEpisode + 1). ElementAt(0) throws if that episode has no row. Confirming the
    /// popup arrives as "puEndOk" in OnClick.
    /// </summary>
    void EndOnAir()
    {
        var gui = UIManager.OpenPu("Panel_puEnd");
        puEndObj = gui.transform.GetChild(0).gameObject;
        puEndObj.transform.GetChild(4).GetChild(1).GetChild(0).GetChild(0).GetComponent<UILabel>().text = StoryInfoTable.GetTable(PData.CurEpisode + 1).ElementAt(0).ment1;
        puEndObj.transform.GetChild(3).GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(Enums.StringTableType.bcst_tip, 0);
    }

    /// <summary>
    /// Play/pause toggle for curVoice. If the clip is not playing, it is started and given half a
    /// second before the voice category is unpaused and the play button animated. The per-second
    /// updater for the active panel and PlayAudioAction are then started. If the clip is playing,
    /// the voice category is paused and the updater and end watcher are stopped, so the next call
    /// resumes.
    /// </summary>
    IEnumerator PlayAudio(bool allFlag = false)
    {
        if(curVoice == null) yield break;
        if(!AudioController.IsPlaying(curVoice.fName))
        {
            PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlayMusic(curVoice.fName, false);
            yield return new WaitForSeconds(.5f);
            AudioController.UnpauseCategory("voice");
            playBtn.GetComponent<UISpriteAnimation>().enabled = true;
            Lumi.SetSprite2DUI2DSprite("spOnAir", Resources.Load<Sprite>("image/bcst/tap_p4_1_2"));
            yield return new WaitForEndOfFrame();
            // The updater runs by method name with no delay and a one-second repeat; the
            // argument-free CancelInvoke calls elsewhere stop it.
            if(UIManager.IsActiveChild("Panel_onAir")) InvokeRepeating("UpdateStoryVoicePlayer", 0f, 1f);
            else if(UIManager.IsActiveChild("Panel_prevStory") || UIManager.IsActiveChild("Panel_special")) InvokeRepeating("UpdateVoicePlayer", 0f, 1f);

            // It is started by name so that StopCoroutine("PlayAudioAction") in the pause branch
            // can stop it; Unity stops by name only coroutines that were started by name.
            StartCoroutine("PlayAudioAction", allFlag);
        }
        else
        {
            clickFlag = false;
            AudioController.PauseCategory("voice");
            playBtn.GetComponent<UISpriteAnimation>().enabled = false;
            playBtn.GetComponent<UISprite>().spriteName = "btn_p9_stop1";
            Lumi.SetSprite2DUI2DSprite("spOnAir", Resources.Load<Sprite>("image/bcst/tap_p4_1_1"));
            // Stopping the end watcher on pause keeps a paused clip from being reset when its
            // original end time passes.
            StopCoroutine("PlayAudioAction");
            CancelInvoke();
        }
    }

    /// <summary>
    /// Waits for the clip to end, or 30 s under limitTimeFlag, then stops voice audio and returns
    /// the player and the active panel's rows to idle. In a play-all it then starts the next queued
    /// voice.
    /// </summary>
    IEnumerator PlayAudioAction(object param)
    {
        // Clearing clickFlag here unblocks row taps once playback has actually started.
        clickFlag = false;
        yield return new WaitForEndOfFrame();

        // The wait is the time UIManager.GetPlayingAudioObjectTimeEnd reports for the clip, read
        // one frame after the start.
        if(limitTimeFlag == false) yield return new WaitForSeconds(UIManager.GetPlayingAudioObjectTimeEnd(curVoice.fName));
        else yield return new WaitForSeconds(30f); //제한 시간

        CancelInvoke();

        playBtn.GetComponent<UISpriteAnimation>().enabled = false;
        playBtn.GetComponent<UISprite>().spriteName = "btn_p9_stop1";
        Lumi.SetSprite2DUI2DSprite("spOnAir", Resources.Load<Sprite>("image/bcst/tap_p4_1_1"));
        scriptIdx = -1;
        slider.value = 0f;
        lblPlayerTitle.text = string.Empty;
        lblPlayerLength.text = "00:00:00";
        lblPlayerTime.text = "00:00:00";
        lblOnAirScript.text = StringTable.GetMent(Enums.StringTableType.bcst_tip, 0);
        AudioController.StopCategory("voice");

        if(UIManager.IsActiveChild("Panel_onAir"))
        {
            // On air, the limits and preview mark are cleared, and the row of the current boyIdx
            // goes back to idle.
            limitTimeFlag = false;
            videoPreviewFlag = false;
            onAirPlayFlag = false;
            onAirPlayNo = 0;
            onAirGrid.transform.GetChild(boyIdx).GetChild(1).gameObject.SetActive(true);
            onAirGrid.transform.GetChild(boyIdx).GetChild(2).GetChild(0).gameObject.SetActive(false);
            onAirGrid.transform.GetChild(boyIdx).GetChild(2).GetChild(0).GetComponent<UISpriteAnimation>().enabled = false;
            onAirGrid.transform.GetChild(boyIdx).GetChild(2).GetChild(1).gameObject.SetActive(false);
        }
        else if(UIManager.IsActiveChild("Panel_prevStory"))
        {
            prevPlayFlag = false;
            // prevAllPlayFlag stays set while voices remain, so PlayAll cannot start a second
            // queue between clips.
            if(voiceQueue.Count == 0) prevAllPlayFlag = false;
            limitTimeFlag = false;
            videoPreviewFlag = false;
            for(int i = 0; i < prevStoryGrid.transform.childCount; i++)
            {
                var val = Lumi.StringRemove0UptoWord(prevStoryGrid.transform.GetChild(i).name, "bcstVoiceItem");
                if(PDataBase.items.Contains(val))
                {
                    var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstStory && t.boyIdx == boyIdx).ElementAt(i).text;
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetComponent<UILabel>().text = string.Format("{0}{1}", "[ffffff]", Voice);
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISprite>().spriteName = "equalizeroff";
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).transform.localScale = new Vector3(.7f, .7f, 1f);
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISpriteAnimation>().enabled = false;
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(true);
                }
            }
        }
        else if(UIManager.IsActiveChild("Panel_special"))
        {
            specialPlayFlag = false;
            if(voiceQueue.Count == 0) specialAllPlayFlag = false;
            limitTimeFlag = false;
            for(int i = 0; i < specialStoryGrid.transform.childCount; i++)
            {
                var val = Lumi.StringRemove0UptoWord(specialStoryGrid.transform.GetChild(i).name, "bcstSpecialVoiceItem");
                if(PDataBase.items.Contains(val))
                {
                    var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstSpecial && t.boyIdx == boyIdx).ElementAt(i).text;
                    specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}{1}", "[ffffff]", Voice);
                    specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISprite>().spriteName = "equalizeroff";
                    specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).transform.localScale = new Vector3(.7f, .7f, 1f);
                    specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISpriteAnimation>().enabled = false;
                    specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(false);
                    specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(true);
                }
            }
        }

        // param is allFlag boxed as object, so it is non-null for false as well as true. Whether
        // another voice plays is decided only by voiceQueue.Count, and single-row play clears the
        // queue first.
        if(param != null)
        {
            if(voiceQueue.Count > 0)
            {
                PlayAllAction();
            }
        }
    }

    /// <summary>
    /// Turns the row of the current boyIdx back to idle and the row of boyNo to playing. Playing
    /// means child 1 hidden and the animated child 0 and child 1 of child 2 shown. It reads boyIdx
    /// before the caller changes it, so OnAirPlayVoice calls it first; with boyNo equal to boyIdx,
    /// the row ends up playing.
    /// </summary>
    void UpdateOnAirGrid(int boyNo)
    {
        if(onAirBuyBoyNo > -1) onAirBuyBoyNo = -1;
        onAirGrid.transform.GetChild(boyIdx).GetChild(1).gameObject.SetActive(true);
        onAirGrid.transform.GetChild(boyIdx).GetChild(2).GetChild(0).gameObject.SetActive(false);
        onAirGrid.transform.GetChild(boyIdx).GetChild(2).GetChild(0).GetComponent<UISpriteAnimation>().enabled = false;
        onAirGrid.transform.GetChild(boyIdx).GetChild(2).GetChild(1).gameObject.SetActive(false);
        onAirGrid.transform.GetChild(boyNo).GetChild(1).gameObject.SetActive(false);
        onAirGrid.transform.GetChild(boyNo).GetChild(2).GetChild(0).gameObject.SetActive(true);
        onAirGrid.transform.GetChild(boyNo).GetChild(2).GetChild(0).GetComponent<UISpriteAnimation>().enabled = true;
        onAirGrid.transform.GetChild(boyNo).GetChild(2).GetChild(1).gameObject.SetActive(true);
    }

    /// <summary>
    /// Handles a tap on a playable on-air row. A voice other than the one last started, or a
    /// pending ad reward, starts fresh through OnAirPlayVoice. A repeat tap toggles onAirPlayFlag
    /// and the row's look, then calls PlayAudio to pause or resume. For example, the first tap on a
    /// row records its voice id in onAirPlayNo and plays; the next tap on the same row pauses.
    /// </summary>
    void PlayOnAirVoiceData(int boyNo)
    {
        if(onAirPlayNo != bcstNo || videoPreviewFlag)
        {
            onAirPlayNo = bcstNo;
            OnAirPlayVoice();
        }
        else
        {
            if(onAirPlayFlag)
            {
                onAirPlayFlag = false;
                onAirGrid.transform.GetChild(boyNo).GetChild(1).gameObject.SetActive(true);
                onAirGrid.transform.GetChild(boyNo).GetChild(2).GetChild(0).gameObject.SetActive(false);
                onAirGrid.transform.GetChild(boyNo).GetChild(2).GetChild(0).GetComponent<UISpriteAnimation>().enabled = false;
                onAirGrid.transform.GetChild(boyNo).GetChild(2).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                onAirPlayFlag = true;
                onAirGrid.transform.GetChild(boyNo).GetChild(1).gameObject.SetActive(false);
                onAirGrid.transform.GetChild(boyNo).GetChild(2).GetChild(0).gameObject.SetActive(true);
                onAirGrid.transform.GetChild(boyNo).GetChild(2).GetChild(0).GetComponent<UISpriteAnimation>().enabled = true;
                onAirGrid.transform.GetChild(boyNo).GetChild(2).GetChild(1).gameObject.SetActive(true);
            }
            StartCoroutine(PlayAudio());
        }
    }

    /// <summary>
    /// Single-row play in the previous-story panel for bcstNo. It first cancels any play-all: it
    /// clears the queue, drops the play-all flags and prevPlayNo, and unchecks the check-all button
    /// and every row. A new id highlights its row, stops all audio and loads the voice; the same id
    /// toggles prevPlayFlag and the tapped row's look. Either way, PlayAudio then starts or pauses.
    /// </summary>
    void PlayVoiceData(GameObject gui = null)
    {
        if(voiceQueue.Count > 0) voiceQueue.Clear();
        if(prevAllPlayFlag)
        {
            prevAllPlayFlag = false;
            prevPlayFlag = false;
            prevPlayNo = 0;
        }
        checkAllObj[0].GetComponent<UIButton>().normalSprite = "voice_check1_off";
        for(int i = 0; i < prevStoryGrid.transform.childCount; i++)
        {
            var sprName = prevStoryGrid.transform.GetChild(i).GetChild(0).GetComponent<UISprite>().spriteName;
            if("voice_check1_list".Equals(sprName))
            {
                prevStoryGrid.transform.GetChild(i).GetChild(0).GetComponent<UIButton>().normalSprite = "voice_check1_off";
            }
        }

        // Example: the first tap on voice 57 with prevPlayNo 0 is a new pick, and the next tap on
        // 57 reaches the else branch and pauses. Because a running play-all reset prevPlayNo to 0
        // above, a tap during a queue always counts as new.
        if(prevPlayNo != bcstNo)
        {
            prevPlayNo = bcstNo;

            for(int i = 0; i < prevStoryGrid.transform.childCount; i++)
            {
                var val = Lumi.StringRemove0UptoWord(prevStoryGrid.transform.GetChild(i).name, "bcstVoiceItem");
                var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstStory && t.boyIdx == boyIdx).ElementAt(i).text;
                if(val == bcstNo)
                {
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetComponent<UILabel>().text = string.Format("{0}{1}", Constants.colorPreset[1], Voice);
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISpriteAnimation>().enabled = true;
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(false);
                }
                else
                {
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetComponent<UILabel>().text = string.Format("{0}{1}", "[ffffff]", Voice);
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISprite>().spriteName = "equalizeroff";
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).transform.localScale = new Vector3(.7f, .7f, 1f);
                    prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISpriteAnimation>().enabled = false;
                    if(PDataBase.items.Contains(val))
                        prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(true);
                    else
                        prevStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(false);
                }
            }

            // StopAllCoroutines also ends a running PlayAudioAction, so the old clip's reset
            // cannot fire after the new one starts.
            StopAllCoroutines();
            CancelInvoke();
            AudioController.StopCategory("voice");

            InitVoicePlayer(bcstNo);
            prevPlayFlag = true;
        }
        else
        {
            if(prevPlayFlag)
            {
                prevPlayFlag = false;
                // gui is null when PlayPuPreview calls in; then only the flag toggles and no row
                // is restyled.
                if(gui != null)
                {
                    var val = Lumi.StringRemove0UptoWord(gui.name, "bcstVoiceItem");
                    // The text is looked up by id; ElementAt(0) throws if the row's id is not a
                    // bcstStory voice of boyIdx.
                    var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstStory && t.boyIdx == boyIdx && t.id == val).ElementAt(0).text;
                    gui.transform.GetChild(1).GetChild(3).GetComponent<UILabel>().text = string.Format("{0}{1}", "[ffffff]", Voice);
                    gui.transform.GetChild(1).GetChild(0).GetComponent<UISprite>().spriteName = "equalizeroff";
                    gui.transform.GetChild(1).GetChild(0).transform.localScale = new Vector3(.7f, .7f, 1f);
                    gui.transform.GetChild(1).GetChild(0).GetComponent<UISpriteAnimation>().enabled = false;
                    gui.transform.GetChild(1).GetChild(4).gameObject.SetActive(true);
                }
            }
            else
            {
                prevPlayFlag = true;
                if(gui != null)
                {
                    var val = Lumi.StringRemove0UptoWord(gui.name, "bcstVoiceItem");
                    var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstStory && t.boyIdx == boyIdx && t.id == val).ElementAt(0).text;
                    gui.transform.GetChild(1).GetChild(3).GetComponent<UILabel>().text = string.Format("{0}{1}", Constants.colorPreset[1], Voice);
                    gui.transform.GetChild(1).GetChild(0).GetComponent<UISpriteAnimation>().enabled = true;
                    gui.transform.GetChild(1).GetChild(4).gameObject.SetActive(false);
                }
            }
        }
        StartCoroutine(PlayAudio());
    }

    /// <summary>
    /// Special-panel counterpart of PlayVoiceData, using checkAllObj[1], the bcstSpecial rows and
    /// the "bcstSpecialVoiceItem" prefix. Here the equalizer child 0 is also shown or hidden with
    /// the play state, and only owned rows are restyled.
    /// </summary>
    void PlaySVoiceData(GameObject gui = null)
    {
        if(voiceQueue.Count > 0) voiceQueue.Clear();
        if(specialAllPlayFlag)
        {
            specialAllPlayFlag = false;
            specialPlayFlag = false;
            specialPlayNo = 0;
        }
        checkAllObj[1].GetComponent<UIButton>().normalSprite = "voice_check1_off";
        for(int i = 0; i < specialStoryGrid.transform.childCount; i++)
        {
            var sprName = specialStoryGrid.transform.GetChild(i).GetChild(0).GetComponent<UISprite>().spriteName;
            if("voice_check1_list".Equals(sprName))
            {
                specialStoryGrid.transform.GetChild(i).GetChild(0).GetComponent<UIButton>().normalSprite = "voice_check1_off";
            }
        }

        if(specialPlayNo != bcstNo)
        {
            specialPlayNo = bcstNo;

            for(int i = 0; i < specialStoryGrid.transform.childCount; i++)
            {
                var val = Lumi.StringRemove0UptoWord(specialStoryGrid.transform.GetChild(i).name, "bcstSpecialVoiceItem");
                var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstSpecial && t.boyIdx == boyIdx).ElementAt(i).text;
                if(val == bcstNo)
                {
                    // The new row is highlighted only if owned. When PlaySVoicePreview arrives
                    // here for an unowned voice, the voice still loads and plays without a row
                    // highlight.
                    if(PDataBase.items.Contains(val))
                    {
                        specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}{1}", Constants.colorPreset[1], Voice);
                        specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(true);
                        specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISpriteAnimation>().enabled = true;
                        specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(false);
                    }
                }
                else
                {
                    if(PDataBase.items.Contains(val))
                    {
                        specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(3).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}{1}", "[ffffff]", Voice);
                        specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISprite>().spriteName = "equalizeroff";
                        specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).transform.localScale = new Vector3(.7f, .7f, 1f);
                        specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISpriteAnimation>().enabled = false;
                        specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(false);
                    }
                    if(PDataBase.items.Contains(val))
                        specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(true);
                    else
                        specialStoryGrid.transform.GetChild(i).GetChild(1).GetChild(4).gameObject.SetActive(false);
                }
            }

            StopAllCoroutines();
            CancelInvoke();
            AudioController.StopCategory("voice");

            InitVoicePlayer(bcstNo);
            specialPlayFlag = true;
        }
        else
        {
            if(specialPlayFlag)
            {
                specialPlayFlag = false;
                if(gui != null)
                {
                    var val = Lumi.StringRemove0UptoWord(gui.name, "bcstSpecialVoiceItem");
                    var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstSpecial && t.boyIdx == boyIdx && t.id == val).ElementAt(0).text;
                    gui.transform.GetChild(1).GetChild(3).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}{1}", "[ffffff]", Voice);
                    gui.transform.GetChild(1).GetChild(0).GetComponent<UISprite>().spriteName = "equalizeroff";
                    gui.transform.GetChild(1).GetChild(0).transform.localScale = new Vector3(.7f, .7f, 1f);
                    gui.transform.GetChild(1).GetChild(0).GetComponent<UISpriteAnimation>().enabled = false;
                    gui.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
                    gui.transform.GetChild(1).GetChild(4).gameObject.SetActive(true);
                }
            }
            else
            {
                specialPlayFlag = true;
                if(gui != null)
                {
                    var val = Lumi.StringRemove0UptoWord(gui.name, "bcstSpecialVoiceItem");
                    var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstSpecial && t.boyIdx == boyIdx && t.id == val).ElementAt(0).text;
                    gui.transform.GetChild(1).GetChild(3).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}{1}", Constants.colorPreset[1], Voice);
                    gui.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                    gui.transform.GetChild(1).GetChild(0).GetComponent<UISpriteAnimation>().enabled = true;
                    gui.transform.GetChild(1).GetChild(4).gameObject.SetActive(false);
                }
            }
        }

        StartCoroutine(PlayAudio());
    }

    /// <summary>
    /// Called when the ad reward for an on-air or previous story arrives. On air the limit is left
    /// off here, because OnAirPlayVoice sets it from videoPreviewFlag. In the previous panel the
    /// limit is set directly.
    /// </summary>
    private void PlayPuPreview()
    {
        videoPreviewFlag = true;
        UIManager.ClosePu();

        if(UIManager.IsActiveChild("Panel_onAir"))
        {
            limitTimeFlag = false;
            PlayOnAirVoiceData(tempBoyNo);
        }
        else if(UIManager.IsActiveChild("Panel_prevStory"))
        {
            limitTimeFlag = true;
            PlayVoiceData();
        }
    }

    /// <summary>
    /// Ad reward for a special voice. bcstNo was set by the "previewVideoAD" click, and the play is
    /// capped at 30 s.
    /// </summary>
    private void PlaySVoicePreview()
    {
        limitTimeFlag = true;
        PlaySVoiceData();
    }

    /// <summary>
    /// Rebuilds the lobby title for the current boyIdx, turning TypewriterEffect off while the text
    /// changes and on again afterwards.
    /// </summary>
    public void ChangeBcst()
    {
        panelLobbyNameObj.GetComponent<TypewriterEffect>().enabled = false;
        SetPanelLobby();
        panelLobbyNameObj.GetComponent<TypewriterEffect>().enabled = true;
    }

    void onDownLoadComplete(bool isSuccess)
    {
        // The callback is cleared first so it does not fire again; the popup then closes and the
        // lobby refreshes. isSuccess is not read, so a failure takes the same steps.
        Singleton<AssetBundleManager>.Instance.downloadComplete = null;
        UIManager.ClosePu();
        ChangeBcst();
    }

    /// <summary>
    /// Starts the on-air voice for the character in tempBoyNo, and turns a pending ad preview into
    /// the 30 s limit. The grid is updated while boyIdx still holds the old character. Then every
    /// coroutine, invoke and voice is stopped, boyIdx takes the new character, and the player loads
    /// its episode voice for PlayAudio to start. With no pending character, only clickFlag is
    /// released.
    /// </summary>
    public void OnAirPlayVoice()
    {
        if(tempBoyNo > -1)
        { 
            if(videoPreviewFlag)
            {
                videoPreviewFlag = false;
                limitTimeFlag = true;
            }
            UpdateOnAirGrid(tempBoyNo);
            StopAllCoroutines();
            CancelInvoke();
            AudioController.StopCategory("voice");
            boyIdx = tempBoyNo;
            tempBoyNo = -1;
            onAirPlayFlag = true;
            InitVoicePlayer();
            StartCoroutine(PlayAudio());
        }
        else
        {
            clickFlag = false;
        }
    }

    /// <summary>
    /// Routes clicks by the clicked object's name: exact names for buttons, and name prefixes for
    /// rows, whose names carry the voice id or character number set when the rows were built.
    /// </summary>
    void OnClick(GameObject gui)
    {
        if (gui.name == string.Empty)
        {
        }
        else if (gui.name == "back")
        {
            BackKeyAction();
        }
        else if(gui.name == "puChoiceBcst_cancel")
        {
            UIManager.ClosePu();
        }
        else if(gui.name == "puChoiceBcst_select")
        {
            boyIdx = PuChoiceBcst.boyIdx;
            // Picking the character already shown just closes the popup, with no lobby rebuild.
            if(boyIdx == prevBoyIdx)
            {
                UIManager.ClosePu();
                return;
            }
            UIManager.ClosePu();
            ChangeBcst();
        }
        else if(gui.name == "play")
        {
            // On air, the current character's row is marked playing before PlayAudio toggles the
            // clip.
            if(UIManager.IsActiveChild("Panel_onAir")) UpdateOnAirGrid(boyIdx);
            StartCoroutine(PlayAudio());
        }
        else if(gui.name == "openPuChoiceBcst")
        {
            var tObj = UIManager.OpenPu("Panel_puChoiceBcst");
            var obj = tObj.transform.GetChild(0).gameObject;
            // The choice popup opened from the lobby hides its tip object.
            obj.transform.Find("puTip").gameObject.SetActive(false);
        }
        else if(gui.name == "endAir")
        {
            EndOnAir();
        }
        else if(gui.name == "puEndOk")
        {
            // Ending the broadcast replaces the stored integer key with the bcstEpisodeEnd bool
            // key. It then loads the end story for the next episode from that episode's first
            // bcstStoryEnd row, replacing this scene.
            PDataBase.RemoveInteger(Enums.PDataIntegerKey.bcstEpisode);
            PDataBase.AddBoolKey(Enums.PDataBoolKey.bcstEpisodeEnd);
            var sInfo = StoryInfoTable.GetTable(PData.CurEpisode + 1, StoryInfoTable.Type.bcstStoryEnd).ElementAt(0);
            DialogManager.SetStory(StoryInfoTable.Type.bcstStoryEnd, Enums.ChrList.김해성, 0, sInfo.filePath);
            Scene_story.entryType = Enums.StoryEntryType.none;
            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.story, UIManager.Scene.none, null);
        }
        else if(gui.name == "prev")
        {
            OpenPrevBcst();
        }
        else if(gui.name == "special")
        {
            OpenSpecialBcst();
        }
        else if(gui.name == "checkAll")
        {
            SelectAll(gui);
        }
        else if(gui.name == "script")
        {
            ViewScript(gui);
        }
        else if(gui.name == "play_0" || gui.name == "play_1")
        {
            PlayAll();
        }
        else if(gui.name == "check")
        {
            VoiceItemSelect(gui);
        }
        else if(gui.name == "gacha")
        {
            if(UIManager.IsPuContains("Panel_puBuyItem"))
            {
                UIManager.ClosePu();
            }
            // On air with a stored bcstEpisode integer, the gacha gets the character saved in
            // InitUI; otherwise it gets the current boyIdx.
            if(PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.bcstEpisode))
            {
                if(UIManager.IsActiveChild("Panel_onAir"))
                {
                    Scene_gacha.bcstBoyNo = PDataBase.GetInteger(Enums.PDataIntegerKey.bcstEpisode);
                }
                else
                {
                    Scene_gacha.bcstBoyNo = boyIdx;

                }
            }
            else
            {
                Scene_gacha.bcstBoyNo = boyIdx;
            }
            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.gacha, UIManager.Scene.none, null);
        }
        else if(gui.name == "buyItem")
        {
            UIManager.ClosePu();
            PrinoToSingletonNewGameObject<UIManager>.Instance.OpenChargePu(PuCharge.PuChargeState.listen);
        }
        else if(gui.name == "buyVoice")
        {
            UIManager.ClosePu();
            //방송 구매하기, 방송국 방송 구매하기
            if(!PDataBase.items.Contains(bcstNo))
            {
                // The cost is wealth type 1 in the amount Constants.BcstPrevSotry, the same price
                // the row labels show and the checks below compare against.
                WealthInfo wealth = new WealthInfo(1, Constants.BcstPrevSotry);
                bool bUIOpen = true;

                // Only an S_OK result grants the voice through PData.Item.GetItem. The visible
                // list then refreshes: each on-air row runs its UpdateUi, or the previous-story
                // list is rebuilt by OpenPrevBcst.
                if(WealthInfo.CheckWealth(wealth, bUIOpen, UIManager.OpenChargePuCallback) == WealthInfo.ErrorCode.S_OK)
                {
                    PData.Item.GetItem(bcstNo);
                    //방송 구매후 업데이트
                    if(UIManager.IsActiveChild("Panel_onAir"))
                    {
                        for(int i = 0; i < onAirGrid.transform.childCount; i++)
                        {
                            onAirGrid.transform.GetChild(i).GetComponent<ItemBcstOnairVoice>().UpdateUi();
                        }
                    }
                    else
                    {
                        OpenPrevBcst();
                    }
                }
            }
        }
        else if(gui.name == "previewVideoAD")
        {
            // The special row is the button's grandparent, named "bcstSpecialVoiceItem" plus the
            // id. A second preview of the voice already playing under the time limit is refused
            // with a notice. Otherwise the ad is shown with videoIdx 4; PlaySVoicePreview is this
            // class's handler for UIManager.bcstSVoiceVideoAdAct.
            bcstNo = Lumi.StringRemove0UptoWord(gui.transform.parent.parent.name, "bcstSpecialVoiceItem");
            if(limitTimeFlag && specialPlayNo == bcstNo)
            {
                PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(StringTable.GetMent(Enums.StringTableType.limitTimeMessage, 0));
                return;
            }
            PrinoToSingletonNewGameObject<UIManager>.Instance.videoIdx = 4;
            Singleton<Day7VideoAdManager>.Instance.ShowVideoAd();
        }
        else if(gui.name.Contains("bcstVoiceItem"))
        {
            //buy
            if(clickFlag) return;
            bcstNo = Lumi.StringRemove0UptoWord(gui.name, "bcstVoiceItem");
            // An owned voice plays at full length. An unowned voice can be bought after the game
            // is cleared; before that, only ids in the unlocked list below can be bought.
            if(PDataBase.items.Contains(bcstNo))
            {
                limitTimeFlag = false;
                clickFlag = true;
                PlayVoiceData(gui);
            } 
            else if(PDataBase.IsClearGame)
            {
                // With less wealth of type 1 than the price, the buy-item popup opens, unless this
                // voice is already in a timed preview. With enough, the buy-voice popup opens,
                // titled with the voice text.
                if(PDataBase.wealth[1].Value < new WealthInfo(1, Constants.BcstPrevSotry).Value)
                {
                    if(limitTimeFlag && prevPlayNo == bcstNo)
                    {
                        PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(StringTable.GetMent(Enums.StringTableType.limitTimeMessage, 0));
                        return;
                    }
                    UIManager.OpenPu("Panel_puBuyItem");
                }
                else
                {
                    var obj = UIManager.OpenPu("Panel_puBuyVoice").transform.GetChild(0).gameObject;
                    var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstStory && t.boyIdx == boyIdx && t.id == bcstNo).ElementAt(0);
                    obj.transform.GetChild(2).GetChild(0).GetComponent<UILabel>().text = string.Format(StringTable.GetMent(Enums.StringTableType.room_item_buy_title, 0), Voice.text);
                }
            }
            else
            {
                //구매하기 - 1회 보상 구매일 때
                int clearCount = 0;
                // clearCount is how many listed values are at or below CurEpisode. For example,
                // CurEpisode 9 counts 1, 4 and 8, giving 3.
                foreach(int val in new int[] { 1, 4, 8, 13, 18, 22 })
                {
                    if(val <= PData.CurEpisode) clearCount++;
                }
                if(clearCount > 0)
                {
                    var list = new List<int>();
                    // Collects the first clearCount entries of this character's row in
                    // Constants.buyVoiceItems; only those ids can be bought before clearing. For
                    // example, clearCount 3 allows buyVoiceItems[boyIdx, 0], [boyIdx, 1] and
                    // [boyIdx, 2].
                    for(int i = 0; i < Constants.buyVoiceItems.Length; i++)
                    {
                        if(i <= clearCount - 1)
                        {
                            list.Add(Constants.buyVoiceItems[boyIdx, i]);
                        }
                    }
                    if(list.Contains(bcstNo))
                    {
                        if(PDataBase.wealth[1].Value < new WealthInfo(1, Constants.BcstPrevSotry).Value)
                        {
                            if(limitTimeFlag && prevPlayNo == bcstNo)
                            {
                                PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(StringTable.GetMent(Enums.StringTableType.limitTimeMessage, 0));
                                return;
                            }
                            UIManager.OpenPu("Panel_puBuyItem");
                        }
                        else
                        {
                            var obj = UIManager.OpenPu("Panel_puBuyVoice").transform.GetChild(0).gameObject;
                            var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstStory && t.boyIdx == boyIdx && t.id == bcstNo).ElementAt(0);
                            obj.transform.GetChild(2).GetChild(0).GetComponent<UILabel>().text = string.Format(StringTable.GetMent(Enums.StringTableType.room_item_buy_title, 0), Voice.text);
                        }
                    }
                    else
                    {
                        // A voice outside the unlocked list plays the lock sound and shows the
                        // bcst_buy_prev_tip notice.
                        PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay("se_lock", 0f, true);
                        PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(StringTable.GetMent(Enums.StringTableType.bcst_buy_prev_tip, 0));
                    }
                }
                else
                {
                    PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay("se_lock", 0f, true);
                    PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(StringTable.GetMent(Enums.StringTableType.bcst_buy_prev_tip, 0));
                }
            }
        }
        else if(gui.name.Contains("bcstSpecialVoiceItem"))
        {
            if(clickFlag) return;
            bcstNo = Lumi.StringRemove0UptoWord(gui.name, "bcstSpecialVoiceItem");
            // Special rows respond to a tap only when owned; unowned ones are previewed through
            // "previewVideoAD".
            if(PDataBase.items.Contains(bcstNo))
            {
                limitTimeFlag = false;
                clickFlag = true;
                PlaySVoiceData(gui);
            }
        }
        else if(gui.name.Contains("bcstOnairVoiceItem"))
        {
            //buy
            if(clickFlag) return;
            // On-air row names carry the character number, and bcstNo becomes that character's
            // voice at this episode's index.
            var boyNo = Lumi.StringRemove0UptoWord(gui.name, "bcstOnairVoiceItem");
            bcstNo = VoiceTable.GetTable(VoiceTable.Type.bcstStory, boyNo, Lumi.GetArrayIdx(new int[] { 1, 4, 8, 13, 18, 22 }, PData.CurEpisode)).id;
            // Child 0 inactive means the row plays directly; active means the voice must be bought
            // first. tempBoyNo is stored in both the play and the buy-item cases, so
            // PlayPuPreview, which plays tempBoyNo, has a character to use.
            if(!gui.transform.GetChild(0).gameObject.activeSelf)
            {
                tempBoyNo = boyNo;
                limitTimeFlag = false;
                videoPreviewFlag = false;
                clickFlag = true;
                PlayOnAirVoiceData(boyNo);
            }
            else
            {
                if(PDataBase.wealth[1].Value < new WealthInfo(1, Constants.BcstPrevSotry).Value)
                {
                    // A timed preview already running for this character refuses another with the
                    // limit notice.
                    if(limitTimeFlag && boyIdx == boyNo)
                    {
                        PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(StringTable.GetMent(Enums.StringTableType.limitTimeMessage, 0));
                        return;
                    }
                    tempBoyNo = boyNo;
                    UIManager.OpenPu("Panel_puBuyItem");
                }
                else
                {
                    var obj = UIManager.OpenPu("Panel_puBuyVoice").transform.GetChild(0).gameObject;
                    // The buy popup title uses the tapped character's voice (boyNo), not the one
                    // in boyIdx.
                    var Voice = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)VoiceTable.Type.bcstStory && t.boyIdx == boyNo && t.id == bcstNo).ElementAt(0);
                    obj.transform.GetChild(2).GetChild(0).GetComponent<UILabel>().text = string.Format(StringTable.GetMent(Enums.StringTableType.room_item_buy_title, 0), Voice.text);
                }
            }
        }
        else if(gui.name == "bcstClosePuCharge")
        {
            // Closing the charge popup from its own button takes the same path as the back key.
            BCSceneManager.Instance.CurrentScene().scene.GetComponent<BCScene>().BackPressed();
        }
        else if(gui.name.Contains("asdf")) { }
    }

    void OnDragOver(GameObject gui)
    {
        // Only logs the dragged object's name; no drag behaviour follows.
        Debug.Log("gui.name : " + gui.name);

        if (gui.name == string.Empty)
        {
        }
    }
}
