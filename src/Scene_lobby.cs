/*
 * Runs the lobby screen, which has two views selected by PData.LobbyIdx: -1 shows the player's
 * dressing view, and a boy index shows that boy's items, couple looks and voice list. Start
 * refreshes missions and wealth, then SetLobby builds the active view while CheckADEvent opens at
 * most one episode-driven popup after short delays. OnClick is the single button handler: it
 * dispatches on the clicked GameObject's name, changes LobbyIdx and calls SetLobby again to switch
 * views. Buying takes two clicks: an item click stores idPuItem (and idSet for sets) and opens the
 * buy popup through SetBuyPu, then the popup's buy button runs BuyItem with those stored ids.
 * Voice playback shares curItemLobbyVoice and playCheckVoiceFlag, and the voice sequence is
 * started and stopped by coroutine name so that stopping it leaves the other coroutines running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XMLTable;
using static Enums;
using FenbeNia;


/// <summary>
/// Unity calls Awake, Start and OnDisable on this component, and button callbacks reach it through
/// OnClick, which passes in the clicked GameObject.
/// </summary>
public class Scene_lobby : MonoBehaviour
{
	enum State
	{
		default_state,
	}
    private State state = State.default_state;

    private int _idx;
    /// <summary>
    /// Set id whose parts fill GridPlayerParts. UpdateUi_ItemPlayer(idx) and the buySet click
    /// change it, and BuyItem compares it with idPuItem to tell a whole-set purchase from a single
    /// part.
    /// </summary>
    private int idSet = 0;
    /// <summary>
    /// Id of the item the buy popup was opened for. It is set by the itemLobby, buySet and
    /// itemCouple clicks and read later by SetBuyPu and BuyItem, so it must be set before the popup
    /// opens.
    /// </summary>
    private int idPuItem = 0;

    /// <summary>
    /// Created on the first SetLobby under containerPlayer and then reused, so the later SetParts
    /// calls in BuyItem and OnClick depend on SetLobby having run.
    /// </summary>
    private GameObject playerObj = null;

    /// <summary>
    /// Last voice item that was played. Each new play checks it and stops it first so that two
    /// voices don't overlap.
    /// </summary>
    private ItemLobbyVoice curItemLobbyVoice = null;

    private Coroutine routine = null;

    /// <summary>
    /// Static fields survive a reload of this scene but are not saved, so each episode popup opens
    /// once per app run. Flag1 covers episode 9 and Flag2 covers episode 14.
    /// </summary>
    static bool openPuChoiceBcstFlag1 = false;
    static bool openPuChoiceBcstFlag2 = false;
    
    /// <summary>
    /// Once-per-run guards for the boy-choice popup at episodes 8, 17 and 22, in that order.
    /// </summary>
    static bool openPuLobbyFlag1 = false;
    static bool openPuLobbyFlag2 = false;
    static bool openPuLobbyFlag3 = false;

	public GameObject leftMenu;
	public GameObject leftBoyMenu;
	public GameObject boyObj;
    public GameObject gridBoyItem;
	/// <summary>
	/// Code that uses this label reaches its siblings by index: parent child 2 is the play/stop
	/// icon and parent child 0 is the equalizer sprite. A UISpriteAnimation under the same parent
	/// is switched on while a voice sequence plays.
	/// </summary>
	public UILabel boyMentBalloon;
    public GameObject gridVoiceItem;
    public UIButton btnRandomVoice;
    public GameObject containerPlayer;
    /// <summary>
    /// Each couple slot is refreshed by InitItemCouple and UpdateUi_ItemCouple whenever the boy
    /// view is built or a couple item changes.
    /// </summary>
    public ItemCouple[] itemCouple;
    public UILabel lblVoiceRate;
    /// <summary>
    /// Scroll centering for the player set list. Init hooks its onFinished to OnGridMoveFinished,
    /// and the left/right arrows reuse its Recenter.
    /// </summary>
    public UICenterOnChild centerOnChild;

    /// <summary>
    /// Indexed by Scene_cover.endingHBoyNo in OpenPuSelectEndingH, so it needs one sprite for each
    /// boy index that can be chosen.
    /// </summary>
    public Sprite[] prifileImg;

    public GameObject onairBalloon;
    public GameObject packageBtn;
    /// <summary>
    /// Switched on after every successful wear change, together with the look-change sound.
    /// </summary>
    public GameObject changeWearParticle;
    /// <summary>
    /// Set by the first InitPlayerSet so that later SetLobby calls don't rebuild the player set
    /// grid or replay its scroll animation.
    /// </summary>
    bool checkFlag = false;
    /// <summary>
    /// True while PlayVoiceAction is running its sequence. The playVoice and voice item clicks read
    /// it to decide between stopping the sequence and starting a new one.
    /// </summary>
    bool playCheckVoiceFlag = false;

    /// <summary>
    /// Requests the server timer in Awake, which Unity runs before Start and therefore before any
    /// lobby setup.
    /// </summary>
    void Awake()
    {
        PrinoToSingletonNewGameObject<UIManager>.Instance.GetServerTimer();
    }

    void Start()
    {
        Init();
        InitUI();
    }

    /// <summary>
    /// Stops the voice sequence and all voice audio so that neither keeps running after the lobby
    /// is disabled or left.
    /// </summary>
    void OnDisable()
    {
        StopCoroutine("PlayVoiceAction");
        UIManager.AudioStopCategory(AudioCategory.voice);
    }

    /// <summary>
    /// Runs once from Start, before InitUI: it clears the locker's ending index, checks daily
    /// missions, hooks the set scroll callback, refreshes wealth and places the exclamation marks.
    /// </summary>
    void Init()
    {
        // Any non-negative index is reset to -1. A value already below -1 is left unchanged.
        if (Scene_locker.endingBoyIdx > -1)
        {
            Scene_locker.endingBoyIdx = -1;
        }

        PDataBase.CheckDailyMission();

        // From now on, whenever the set list settles on a child, OnGridMoveFinished shows that
        // set's parts.
        centerOnChild.onFinished = OnGridMoveFinished; 

        PDataBase.UpdateWealthInfo();
        CheckExclamationBtn();
    }

    /// <summary>
    /// CheckPackage must run before CheckADEvent, because the coroutine's last step reads
    /// packageBtn.activeSelf to decide whether to show the premium popup.
    /// </summary>
    void InitUI()
    {
        CheckPackage();


        StartCoroutine(CheckADEvent());

        //---- lobby
        SetLobby();
        SetStoryBtn();
    }

    /// <summary>
    /// Opens at most one episode-driven popup, each after a 0.5 s wait, then the player-view
    /// tutorial, then after another 0.5 s it may queue the premium popup. Trace for episode 8 on
    /// the first visit of the run: Flag1 is set, wait 0.5 s, OpenPuLobby; if LobbyIdx is -1,
    /// tutorial 0 opens; wait 0.5 s; if the package button is visible, DelayDailyPuPremium waits
    /// another 0.5 s. On a second visit at episode 8 the flag is already true, so only the tutorial
    /// and premium steps run.
    /// </summary>
    IEnumerator CheckADEvent()
    {
        // Episodes 2 and 15 show the review popup until PDataBase.IsClearReview becomes true, so
        // it can reopen on every lobby visit.
        if (PData.CurEpisode == 2 || PData.CurEpisode == 15)
        {
            yield return new WaitForSeconds(0.5f);
            if (PDataBase.IsClearReview == false)
                OpenPuReview();
        }
        else if (PData.CurEpisode == 7 || PData.CurEpisode == 19)
        {
            yield return new WaitForSeconds(0.5f);
            Day7ADLib.Instance.ShowADMid(Day7ADLib.AniType.scale);
        }
        else if (PData.CurEpisode == 10 || PData.CurEpisode == 23)
        {
            yield return new WaitForSeconds(0.5f);
            // Started by name so that ClosePuFavor and the goLobbyPlayer click can stop it with
            // StopCoroutine("OpenPuFavor").
            StartCoroutine("OpenPuFavor");
        }
        else if (PData.CurEpisode == 9 || PData.CurEpisode == 14)
        {
            if (PData.CurEpisode == 9 && openPuChoiceBcstFlag1 == false)
            {
                // The flag is set before the wait, so if the coroutine is cut off during the wait
                // the popup is skipped for the rest of the run rather than retried.
                openPuChoiceBcstFlag1 = true;
                yield return new WaitForSeconds(0.5f);
                UIManager.OpenPu("Panel_puChoiceBcst");
            }
            else if (PData.CurEpisode == 14 && openPuChoiceBcstFlag2 == false)
            {
                openPuChoiceBcstFlag2 = true;
                yield return new WaitForSeconds(0.5f);
                UIManager.OpenPu("Panel_puChoiceBcst");
            }

        }
        else if (PData.CurEpisode == 8 || PData.CurEpisode == 17 || PData.CurEpisode == 22)
        {
          
            if (PData.CurEpisode == 8 && openPuLobbyFlag1 == false)
            {
                openPuLobbyFlag1 = true;
                yield return new WaitForSeconds(0.5f);
                OpenPuLobby();
            }
            else if (PData.CurEpisode == 17 && openPuLobbyFlag2 == false)
            {
                openPuLobbyFlag2 = true;
                yield return new WaitForSeconds(0.5f);
                OpenPuLobby();
            }
            else if (PData.CurEpisode == 22 && openPuLobbyFlag3 == false)
            {
                openPuLobbyFlag3 = true;
                yield return new WaitForSeconds(0.5f);
                OpenPuLobby();
            }
        }

        // This check runs whatever the episode, so the player-view tutorial is requested on every
        // lobby entry in the player view.
        if (PData.LobbyIdx == -1)
            UIManager.OpenPuTutorial(0);

        // Gives any popup opened above half a second before the premium popup is considered.
        yield return new WaitForSeconds(0.5f);
        if (packageBtn.activeSelf == true)
            StartCoroutine(DelayDailyPuPremium());
    }

    /// <summary>
    /// Fills the review popup's text label, reached by a fixed child path that must match the popup
    /// prefab's hierarchy.
    /// </summary>
    public void OpenPuReview()
    {
        GameObject goPu = UIManager.OpenPu("Panel_puReview").transform.GetChild(0).gameObject;
        UILabel lblReviewTxt = goPu.transform.GetChild(3).GetChild(1).GetChild(0).GetChild(0).GetComponent<UILabel>();
        lblReviewTxt.text = XMLTable.StringTable.GetMent(Enums.StringTableType.review, 0);
    }

    /// <summary>
    /// Adds another 0.5 s delay, and opens the premium popup only while a daily package is active.
    /// </summary>
    IEnumerator DelayDailyPuPremium()
    {
        yield return new WaitForSeconds(0.5f);

        if (PDataBase.activeDailyPackage == true)
            UIManager.OpenPu("Panel_puPremium");
    }

    /// <summary>
    /// Fills the CP slider only in the player view. The cast forces floating-point division, so CP
    /// 250 with a maxCp of 1000 gives 0.25 instead of an integer 0.
    /// </summary>
    public void ViewSliderCp()
    {
        if (PData.LobbyIdx == -1)
        {
            UISlider slider = GameObject.Find("sliderCp").GetComponent<UISlider>();
            slider.value = (float)PData.CP / XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxCp).Value;
        }
    }

    /// <summary>
    /// Hides the package button only when all four gold packages appear in buyPkg. Other SKUs are
    /// walked but never counted, so owning three of the four still shows the button.
    /// </summary>
    public void CheckPackage()
    {
        int packageCount = 0;

        foreach (Enums.SKU iap in System.Enum.GetValues(typeof(Enums.SKU)))
        {
            if (PDataBase.buyPkg.ContainsKey(iap) == true)
            {
                if (iap == Enums.SKU.thevoice_gold_pk_alldress 
                    || iap == Enums.SKU.thevoice_gold_pk_gold 
                    || iap == Enums.SKU.thevoice_gold_pk_premium
                    || iap == Enums.SKU.thevoice_gold_pk_ticket)

                { packageCount++; }
                    
            }
        }

        if (packageCount >= 4)
            packageBtn.SetActive(false);
        else
            packageBtn.SetActive(true);
    }

    /// <summary>
    /// Runs both lobby badge checks. Each one only ever adds an exclamation point, to the room or
    /// gacha button.
    /// </summary>
    void CheckExclamationBtn()
    {
        CheckRoomExclamationBtn();
        CheckGachaExclamationBtn();
    }

    /// <summary>
    /// Maps GP to the number of room uses that GP allows: below 150 gives 0, 150–299 gives 1,
    /// 300–399 gives 2, 400–499 gives 3, and 500 or more gives 4. Example: GP 320 with RoomFree 1
    /// gives a count of 2, and since 1 &lt; 2 the room button gets a badge.
    /// </summary>
    public void CheckRoomExclamationBtn()
    {
        int roomTicketCount = 0;

        if (PData.GP >= 150 && PData.GP < 300)
            roomTicketCount = 1;
        else if (PData.GP >= 300 && PData.GP < 400)
            roomTicketCount = 2;
        else if (PData.GP >= 400 && PData.GP < 500)
            roomTicketCount = 3;
        else if (PData.GP >= 500)
            roomTicketCount = 4;

        if (PData.RoomFree < roomTicketCount)
            UIManager.AddExclamationPoint(GameObject.Find("room"));
    }

    /// <summary>
    /// Mileage 300–499 allows one mileage gacha and 500 or more allows two. The badge appears while
    /// MileageGacha is below that allowance, and below 300 mileage nothing happens.
    /// </summary>
    void CheckGachaExclamationBtn()
    {
        if (PData.Mileage >= 300 && PData.Mileage < 500)
        {
            if (PData.MileageGacha < 1)
                UIManager.AddExclamationPoint(GameObject.Find("gacha"));
        }
        else if (PData.Mileage >= 500)
        {
            if(PData.MileageGacha < 2)
                UIManager.AddExclamationPoint(GameObject.Find("gacha"));
        }
 
    }

    /// <summary>
    /// Rebuilds the whole screen for the current PData.LobbyIdx. Both branches first stop any voice
    /// and reset the balloon to its idle play icon, then switch panels, music, the on-air button
    /// and the item grids. It is called again after every click that changes LobbyIdx.
    /// </summary>
    void SetLobby()
    {
        if (curItemLobbyVoice != null && curItemLobbyVoice.IsPlaying())
        	curItemLobbyVoice.StopVoice();

        if (PData.LobbyIdx == -1)
        {
            leftMenu.SetActive(true);
            leftBoyMenu.SetActive(false);

            StopCoroutine("PlayVoiceAction");
            UIManager.AudioStopCategory(AudioCategory.voice);
            // Resets the balloon to idle (play icon, equalizer off, animation stopped), matching
            // the state PlayVoiceAction leaves when it finishes.
            boyMentBalloon.transform.parent.GetChild(2).GetComponent<UISprite>().spriteName = "image_p4_play";
            boyMentBalloon.transform.parent.GetChild(0).GetComponent<UISprite>().spriteName = "equalizeroff";
            boyMentBalloon.transform.parent.GetComponentInChildren<UISpriteAnimation>().enabled = false;

            boyMentBalloon.text = XMLTable.StringTable.GetMent(Enums.StringTableType.lobby_boyMent);
           
            PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlayMusic("bg_main_girl", true);

            UIManager.SetActiveChild("Panel_player", true);
            UIManager.SetActiveChild("Panel_boy", false);

            GameObject.Find("onair").GetComponent<UIButton>().normalSprite = "btn_p4_6";
            GameObject.Find("onair").transform.GetChild(0).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.lobby_onair_txt, 0);
            // Only the first call instantiates the player prefab. Later calls reuse it, so parts
            // applied earlier remain on it.
            if (playerObj == null) 
            	playerObj = NGUITools.AddChild(containerPlayer, Resources.Load<GameObject>("prefab/char/player"));
			// Slot index i is cast straight to UI_Player.PartsType, so PDataBase.parts must follow
			// that enum's order. A value of -1 marks an empty slot, which is skipped.
			for (int i = 0; i < PDataBase.parts.Length; i++) {
                if (PDataBase.parts[i] == -1) { continue; }
				PlayerPartsTable tbl = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, PDataBase.parts[i]);
				playerObj.GetComponent<UI_Player>().SetParts((UI_Player.PartsType)i, tbl.imgBody, tbl.extraHair);
			} 

			// Fills the player set grid. Because of checkFlag, this only takes effect the first
			// time the player view is shown in this scene.
			StartCoroutine(InitPlayerSet());

            UIManager.SetActiveChild("goMent", false);
            // The parts panel must be active here, because UpdateUi_ItemPlayer returns early while
            // it is hidden.
            UIManager.SetActiveChild("goPartsParent", true); 


        } else {
            leftMenu.SetActive(false);
            leftBoyMenu.SetActive(true);
            // Random voice mode is switched off for this boy each time his view opens, and the
            // check marks are redrawn off to match.
            SetLeftBoyBtn();            
            PData.boy[PData.LobbyIdx].isRndVoice = false;
            UpdateUi_ItemVoiceRandom(false);

            // The sequence is stopped just below, so the flag is cleared first to keep the
            // playVoice toggle consistent.
            playCheckVoiceFlag = false;

            StopCoroutine("PlayVoiceAction");
            UIManager.AudioStopCategory(AudioCategory.voice);
            boyMentBalloon.transform.parent.GetChild(2).GetComponent<UISprite>().spriteName = "image_p4_play";
            boyMentBalloon.transform.parent.GetChild(0).GetComponent<UISprite>().spriteName = "equalizeroff";
            boyMentBalloon.transform.parent.GetComponentInChildren<UISpriteAnimation>().enabled = false;

            boyMentBalloon.text = XMLTable.StringTable.GetMent(Enums.StringTableType.lobby_boyMent);
            
			UIManager.OpenPuTutorial(1);
            PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlayMusic("bg_main_boy", true);

            UIManager.SetActiveChild("Panel_player", false);
            UIManager.SetActiveChild("Panel_boy", true);

            GameObject.Find("onair").GetComponent<UIButton>().normalSprite = "btn_p4_5";
            GameObject.Find("onair").transform.GetChild(0).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.lobby_onair_txt, 1);
            if (playerObj == null) 
            	playerObj = NGUITools.AddChild(containerPlayer, Resources.Load<GameObject>("prefab/char/player"));

            // The boy model in child 0 of boyObj is rebuilt for the selected boy index.
            boyObj.transform.GetChild(0).GetComponent<UI_Chr>().Init(PData.LobbyIdx);

            #region boy item

            // Selects the first tab before the boy item grid is refreshed.
            GameObject.Find("tab0").GetComponent<UIToggle>().value = true;
            UpdateUi_ItemBoy();
            #endregion

            #region couple item 
            InitItemCouple();
            UpdateUi_ItemCouple();
			#endregion
			// Rebuilds the voice list over several frames, so the voice grid fills in after
			// SetLobby returns.
			StartCoroutine(InitBoyVoice());
        }

        // The menu grid appears only in a boy view and the CP slider only in the player view.
        // ViewSliderCp then refreshes the slider, which it does only in the player view.
        UIManager.SetActiveChild("gridMenu", PData.LobbyIdx != -1, 3);
        UIManager.SetActiveChild("sliderCpParent", PData.LobbyIdx == -1);
        ViewSliderCp();
    }

    /// <summary>
    /// Matches children by position: child i is turned on only when i equals LobbyIdx, so
    /// leftBoyMenu's children must be ordered by boy index. In the player view (-1) every toggle is
    /// turned off.
    /// </summary>
    void SetLeftBoyBtn()
    {
        for (int i = 0; i < leftBoyMenu.transform.childCount; i++)
        {
            if (i == PData.LobbyIdx)
                leftBoyMenu.transform.GetChild(i).GetComponent<UIToggle>().Set(true);
            else
                leftBoyMenu.transform.GetChild(i).GetComponent<UIToggle>().Set(false);
        }
    }

    /// <summary>
    /// Sets the next-story button's label and sprites from the next episode and any saved broadcast
    /// progress. Below episode 25, a saved broadcast key takes priority and gives the onAir label.
    /// Otherwise a next story of type 1 or 2 gives the date label and a blank episode number, and
    /// any other type keeps the story label. Example: CurEpisode 4 with a type-1 next story and no
    /// broadcast keys gives the date label. From episode 25 on, the button leads to the ending.
    /// </summary>
    void SetStoryBtn()
    {
        print(PData.CurEpisode);
        StringTableType strType = StringTableType.story;

        if (PData.CurEpisode < 25)
        {
            // ElementAt(0) needs the story table to have at least one row for the next episode.
            var nextStoryType = StoryInfoTable.GetTable(PData.CurEpisode + 1).ElementAt(0).type;
            // The episode label shows the upcoming episode, so CurEpisode 4 is displayed as 5.
            Lumi.SetTextUILabel("lblCurEpisode", string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.lobby_episode, 0), PData.CurEpisode + 1));

            if (PDataBase.boolKey.Contains(Enums.PDataBoolKey.bcstEpisode) || PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.bcstEpisode))
            {
                strType = Enums.StringTableType.onAir;
                Lumi.SetSpriteNameUISprite("spNextEpisode", "btn_p4_1_3");
                UIManager.SetActiveChild("nextEpisode", true, 1);
            }
            else if (nextStoryType == 1 || nextStoryType == 2)
            {
                strType = Enums.StringTableType.date;
                Lumi.SetNormalSpriteUIButton("nextEpisode", "btn_p4_2_1");
                Lumi.SetSpriteNameUISprite("spNextEpisode", "btn_p4_2_2");
                Lumi.SetTextUILabel("lblCurEpisode", string.Empty);
            }

            print(string.Format("SetStoryBtn() type:{0}, str:{1}",nextStoryType, strType));
        }
        else
        {
            strType = Enums.StringTableType.goEnding;
            Lumi.SetNormalSpriteUIButton("nextEpisode", "btn_p4_2_1");
            Lumi.SetSpriteNameUISprite("spNextEpisode", "btn_p4_2_3");
            Lumi.SetTextUILabel("lblCurEpisode", string.Empty);

            UIManager.SetActiveChild("nextEpisode", true, 2);
        }

        GameObject.Find("lblStoryBtn").GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(strType);
    }



    /// <summary>
    /// Fills GridPlayerSet once per scene instance. The list holds the type-5 rows first, then the
    /// type-4 rows except setId 4, and Union also drops duplicate rows. Child i receives row i and
    /// is renamed itemPlayerSet plus its setId, which later code parses back. The list needs at
    /// least as many rows as the grid has children. The scroll view is jumped to its far end and,
    /// after 0.5 s, sprung back to the start. Set 29 is then shown as the initial parts set.
    /// </summary>
    IEnumerator InitPlayerSet()
    {
        if(checkFlag == true)
            yield break;

        checkFlag = true;
        
        IEnumerable<PlayerPartsTable> sTbl = XMLTableManager.table[Enums.Table.playerItem].OfType<PlayerPartsTable>().Where(t => t.type == 5);
        IEnumerable<PlayerPartsTable> tbl = XMLTableManager.table[Enums.Table.playerItem].OfType<PlayerPartsTable>().Where(t => t.type == 4 && t.setId != 4);
        IEnumerable<PlayerPartsTable> newTbl = sTbl.Union(tbl);

        UIGrid grid = GameObject.Find("GridPlayerSet").GetComponent<UIGrid>();
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            grid.transform.GetChild(i).gameObject.name = string.Format("itemPlayerSet{0}", newTbl.ElementAt(i).setId);
            grid.transform.GetChild(i).GetComponent<ItemPlayerSet>().UpdateUI(newTbl.ElementAt(i));
        }

        UIScrollView scrollView = grid.transform.parent.GetComponent<UIScrollView>();
        scrollView.SetDragAmount(1f, 1f, false);
        yield return new WaitForSeconds(0.5f);
        SpringPanel.Begin(scrollView.gameObject, new Vector3(0, 0, 0), 5f);

        UpdateUi_ItemSet();
        UpdateUi_ItemPlayer(29);
    }

    /// <summary>
    /// Marks the owned sets in the set list. The set id is recovered from each child name written
    /// by InitPlayerSet, and owned sets have their price tag replaced by a disabled purchased
    /// state.
    /// </summary>
    public void UpdateUi_ItemSet()
    {
        GameObject goGrid = GameObject.Find("GridPlayerSet");

        for (int i = 0; i < goGrid.transform.childCount; i++)
        {
            int setId = Lumi.StringRemove0UptoWord(goGrid.transform.GetChild(i).name, "itemPlayerSet");

            if (PDataBase.items.Contains(setId))
            {
                // The package sets 24 and 29 take the else branch below.
                if (setId != 24 && setId != 29)
                {
                    UI_PriceTag uis = goGrid.transform.GetChild(i).GetComponentInChildren<UI_PriceTag>();
                    if (uis != null)
                    {
                        uis.transform.GetChild(1).gameObject.SetActive(false); // hide price discount
                        uis.GetComponent<BoxCollider>().enabled = false;
                        uis.GetComponent<UIButton>().enabled = false;
                        uis.UpdateUI(ItemState.wearing, XMLTable.StringTable.GetMent(Enums.StringTableType.purchased));
                    }
                }
                else
                {
                    // For these two sets, child 5 of the set item has its button and collider
                    // disabled rather than the price tag.
                    goGrid.transform.GetChild(i).GetChild(5).GetComponent<BoxCollider>().enabled = false;
                    goGrid.transform.GetChild(i).GetChild(5).GetComponent<UIButton>().enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Shows the parts of set idSet in GridPlayerParts, in table order. Passing -1 keeps the
    /// current idSet. It does nothing while goPartsParent is hidden, and in that case even a new
    /// idx is not stored. Each child is renamed itemLobby plus its part id so that the itemLobby
    /// click can recover the id, and the set needs at least as many rows as the grid has children.
    /// </summary>
    public void UpdateUi_ItemPlayer(int idx = -1)
    {
        if (UIManager.IsActiveChild("goPartsParent") == false)
            return;

        if (idx != -1)
            idSet = idx;

        IEnumerable<PlayerPartsTable> tbl = XMLTableManager.table[Enums.Table.playerItem].OfType<PlayerPartsTable>().Where(t => t.setId == idSet);

        GameObject goGrid = GameObject.Find("GridPlayerParts");

        for (int i = 0; i < goGrid.transform.childCount; i++)
        {
            goGrid.transform.GetChild(i).gameObject.name = "itemLobby" + tbl.ElementAt(i).id;
            goGrid.transform.GetChild(i).GetComponent<ItemLobby>().UpdatePlayerUI(tbl.ElementAt(i));
        }
    }

    /// <summary>
    /// Fills the boy item grid from this boy's rows, excluding type 0. The first row goes to the
    /// unity slot, the second to the premium slot, and the rest become ordinary items named
    /// itemLobby plus their id. Table order therefore decides which row lands in which slot.
    /// </summary>
    public void UpdateUi_ItemBoy()
    {

        var tbl = XMLTableManager.table[Enums.Table.boyItem].OfType<BoyItemTable>().Where(t => t.boyIdx == PData.LobbyIdx && t.type != 0);
            
        for (int i = 0; i < gridBoyItem.transform.childCount; i++)
        {
            if (i == 0)
                UpdateUi_ItemUnity(gridBoyItem.transform.GetChild(i), tbl.ElementAt(i));
            else if (i == 1)
                UpdateUi_ItemPremium(gridBoyItem.transform.GetChild(i), tbl.ElementAt(i));
            else
            {
                gridBoyItem.transform.GetChild(i).gameObject.name = "itemLobby" + tbl.ElementAt(i).id;
                gridBoyItem.transform.GetChild(i).GetComponent<ItemLobby>().UpdateBoyUI(tbl.ElementAt(i));
            }
        }
    }

    /// <summary>
    /// Shows the slot's icon, then its owned/worn state.
    /// </summary>
    void UpdateUi_ItemUnity(Transform tr, BoyItemTable tbl)
    {
        tr.GetComponentInChildren<UISprite>().spriteName = tbl.img;

        UpdateUi_ItemUnity(tr);
    }

    /// <summary>
    /// Shows the slot's icon, then its owned/worn state.
    /// </summary>
    void UpdateUi_ItemPremium(Transform tr, BoyItemTable tbl)
    {
        tr.GetComponentInChildren<UISprite>().spriteName = tbl.img;

        UpdateUi_ItemPremium(tr);
    }

    /// <summary>
    /// Draws the unity slot for the current boy from Constants.boyUnityWear. Single throws unless
    /// exactly one of his items has that id. If owned, the box is highlighted when slot 0 of
    /// ChrItem holds the item, and the label shows the action a click would take: onStuff when it
    /// is not worn, offStuff when it is. If not owned, the box is locked and shows the premium
    /// label.
    /// </summary>
    void UpdateUi_ItemUnity(Transform tr)
    {
        BoyItemTable itemTbl = PData.boy[PData.LobbyIdx].tblItem.Single(t => t.id == Constants.boyUnityWear[PData.LobbyIdx]);

       
        UIButton uiB = tr.GetComponent<UIButton>();
        if (PDataBase.items.Contains(itemTbl.id))
        {
            BoyItemTable coupleTbl = PData.boy[PData.LobbyIdx].tblItem.Single(t => t.type == 0); // 0:couple

            string spritePath = string.Empty;
            if (PData.ChrItem[PData.LobbyIdx][0] == itemTbl.id) // 0:unity
                spritePath = "image/0base/box_item2";
            else
                spritePath = "image/0base/box_item1";
            
            uiB.normalSprite2D = Resources.Load<Sprite>(spritePath);

            UILabel uiL = tr.GetComponentInChildren<UILabel>();
            if (PData.ChrItem[PData.LobbyIdx][0] != itemTbl.id) // 0:unity
                uiL.text = XMLTable.StringTable.GetMent(StringTableType.onStuff);
            else
                uiL.text = XMLTable.StringTable.GetMent(StringTableType.offStuff);
        }
        else
        {
            uiB.normalSprite2D = Resources.Load<Sprite>("image/0base/box_item3");
            
            UILabel uiLbl = tr.GetComponentInChildren<UILabel>();
            uiLbl.text = XMLTable.StringTable.GetMent(StringTableType.premium);
        }
    }

    /// <summary>
    /// Draws the premium (type 2) slot. When owned, it is highlighted and labelled offStuff while
    /// ChrItem slot 1 holds any item (not -1), and it shows onStuff otherwise. When not owned, it
    /// shows the locked box and the premium text.
    /// </summary>
    void UpdateUi_ItemPremium(Transform tr)
    {
        if (PDataBase.items.Contains(PData.boy[PData.LobbyIdx].tblItem.Single(t => t.type == 2).id))
        {
            string spritePath = string.Empty; 
            if (PData.ChrItem[PData.LobbyIdx][1] > -1) // 1:couple
                spritePath = "image/0base/box_item2";
            else
                spritePath = "image/0base/box_item1";

            var uiB = tr.GetComponent<UIButton>();
            uiB.normalSprite2D = Resources.Load<Sprite>(spritePath);

            var uiL = tr.GetComponentInChildren<UILabel>();
            if (PData.ChrItem[PData.LobbyIdx][1] != -1) // 1:couple
                uiL.text = XMLTable.StringTable.GetMent(StringTableType.offStuff);
            else
                uiL.text = XMLTable.StringTable.GetMent(StringTableType.onStuff);
        }
        else
        {
            var uiB = tr.GetComponent<UIButton>();
            uiB.normalSprite2D = Resources.Load<Sprite>("image/0base/box_item3");
            
            var uiLbl = tr.GetComponentInChildren<UILabel>();
            uiLbl.text = XMLTable.StringTable.GetMent(StringTableType.premium, 0);
        }
    }

    /// <summary>
    /// Calls each couple item's OnEnable directly, so its setup runs again for the newly selected
    /// boy even though the object stays enabled.
    /// </summary>
    void InitItemCouple()
    {
        foreach (ItemCouple itemCp in itemCouple)
            itemCp.OnEnable();
    }

    public void UpdateUi_ItemCouple()
    {
        print("UpdateUi_ItemCouple");
        foreach (ItemCouple itemCp in itemCouple)
        {
            itemCp.UpdateUI();
        }


    }

    /// <summary>
    /// Rebuilds the boy's voice list. It resets the balloon, the random mode and the selection,
    /// then shows the owned share of his type-2 voices. Example: 1 owned of 8 is 12.5, which
    /// Math.Round rounds to even, so the label shows 12%. The old items are destroyed at once with
    /// DestroyImmediate so that they are gone before the new ones are added. New items are then set
    /// up one per loop step.
    /// </summary>
    IEnumerator InitBoyVoice()
    {
        boyMentBalloon.text = XMLTable.StringTable.GetMent(Enums.StringTableType.lobby_boyMent, 0);


        PData.boy[PData.LobbyIdx].isRndVoice = false;
        PData.boy[PData.LobbyIdx].selectedVoice.Clear();

        IEnumerable<VoiceTable> tbl = XMLTable.TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == 2 && t.boyIdx == PData.LobbyIdx);

        // Intersect counts each owned voice id once. The division is done in double before
        // multiplying by 100, so the result is not truncated.
        double rateNum = Math.Round((double)tbl.Select(t => t.id).Intersect(PDataBase.items).Count() / tbl.Count() * 100);
        lblVoiceRate.text = string.Format("{0}%", rateNum);


        UIGrid grid = gridVoiceItem.GetComponent<UIGrid>();
        if (grid.transform.childCount > 0)
        {
            foreach (Transform tr in grid.GetChildList())
                DestroyImmediate(tr.gameObject);
        }
        var gos = UIManager.AddGridChild(grid, Resources.Load<GameObject>("prefab/itemLobbyVoice"), tbl.Count());

        
        // Each MoveNext is expected to leave Current as an array holding at least i+1 new items.
        // Yielding that array, which is not a yield instruction, makes Unity resume on the next
        // frame, so one item is set up per frame.
        for (int i = 0; i < tbl.Count(); ++i)
        {
            gos.MoveNext();
            (gos.Current as GameObject[])[i].GetComponent<ItemLobbyVoice>().InitUi(tbl.ElementAt(i));
            yield return gos.Current;
        }
    }

    /// <summary>
    /// Always clears the boy's selected voices first. With random mode on and viewFlag true, the
    /// random button shows on and every item whose first child's collider is enabled is toggled. In
    /// every other case the random button and all item check marks are drawn off. Callers pass
    /// false to force the off state and true only when the random toggle was clicked.
    /// </summary>
    void UpdateUi_ItemVoiceRandom(bool viewFlag)
    {
        PData.boy[PData.LobbyIdx].selectedVoice.Clear();

        if (PData.boy[PData.LobbyIdx].isRndVoice == true && viewFlag == true)
        {
            btnRandomVoice.normalSprite = "voice_check1_on";

            for(int i = 0; i < gridVoiceItem.transform.childCount; i++)
            {
                GameObject go = gridVoiceItem.transform.GetChild(i).gameObject;
                // An item whose first child's collider is disabled is left out of random
                // selection.
                if (go.transform.GetChild(0).GetComponent<BoxCollider>().enabled == true)
                    go.GetComponent<ItemLobbyVoice>().ToggleVoice();
            }
        }
        else
        {
            btnRandomVoice.normalSprite = "voice_check1_off";

            for (int i = 0; i < gridVoiceItem.transform.childCount; i++)
            {
                GameObject go = gridVoiceItem.transform.GetChild(i).gameObject;
                go.transform.Find("check").GetComponent<UIButton>().normalSprite = "voice_check1_off";
            }
        }
    }

    /// <summary>
    /// Replaces the parts panel with a random player line. Early episodes leave trailing lines out:
    /// min is 5 before episode 1 and drops to 0 from episode 18. Random.Range with integers
    /// excludes its upper bound, so with 10 lines at episode 5 (min 3) the index falls in 0–6. If
    /// iCnt-min is 0 or less, Range returns 0.
    /// </summary>
    static void PopMent()
    {
        UIManager.SetActiveChild("goPartsParent", false);
        UIManager.SetActiveChild("goMent", true);



        IEnumerable<StringTable> tbl = XMLTableManager.table[Enums.Table.strings].OfType<StringTable>().Where(t => t.type == (int)Enums.StringTableType.lobby_playerMent);
        

        int iCnt = tbl.Count();

        int min = 0;
        if (PData.CurEpisode < 1)
            min = 5;
        else if (PData.CurEpisode < 4)
            min = 4;
        else if(PData.CurEpisode < 8)
            min = 3;
        else if(PData.CurEpisode < 13)
            min = 2;
        else if (PData.CurEpisode < 18)
            min = 1;
        else
            min = 0;


        GameObject.Find("goMent").GetComponentInChildren<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.lobby_playerMent, UnityEngine.Random.Range(0, iCnt - min));
    }

    /// <summary>
    /// Opens the buy popup with a non-clickable copy of the clicked item. For a set (idPuItem
    /// equals idSet) the whole set item, which is the clicked button's parent, is copied at y 220
    /// with its price tag disabled. Otherwise the button itself is copied at y 270 for couple items
    /// or y 180 for the rest, with its tween stopped. The name is taken from the player or boy
    /// table depending on the current view.
    /// </summary>
    void SetBuyPu(GameObject gui)
    {
        string itemName;
        if (PData.LobbyIdx == -1)
        {
            itemName = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, idPuItem).name;
        }
        else
        {
            itemName = XMLTable.ItemTable.GetTableFromId<XMLTable.BoyItemTable>(Enums.Table.boyItem, idPuItem).name;
        }

        GameObject go = UIManager.OpenPu("Panel_puBuyItem").transform.GetChild(0).gameObject; // panel(0)! , panel(1) is blockg

		// A fourth child is the copy left by the previous opening of this popup, so it is removed
		// before a new copy is added.
		if (go.transform.childCount >= 4)
            Destroy(go.transform.GetChild(3).gameObject); // item clone 후 새로 클론 생성

		GameObject goChild;
        if (idPuItem == idSet)
        {
            goChild = NGUITools.AddChild(go, gui.transform.parent.gameObject);
            goChild.transform.localPosition = new Vector2(0, 220);
            goChild.GetComponentInChildren<UI_PriceTag>().GetComponent<UIButton>().enabled = false;
            goChild.GetComponentInChildren<UI_PriceTag>().GetComponent<BoxCollider>().enabled = false;
        }   
        else
        {
            goChild = NGUITools.AddChild(go, gui);
            goChild.transform.localPosition = new Vector2(0, gui.name.Contains("Couple") ? 270: 180);
            goChild.GetComponent<TweenPosition>().enabled = false;
        }

        goChild.GetComponent<UIButton>().enabled = false; // 버튼 정지
        goChild.GetComponent<BoxCollider>().enabled = false;

        // The same item name fills the {0} placeholder of the question and the $0 placeholder of
        // the tip. The tip text chosen depends on the view and on whether the clicked object's
        // name contains Couple.
        GameObject.Find("puBuyItem_lbl").GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.wouldYouLikeToBuy).Replace("{0}", itemName);
		GameObject.Find ("puBuyItem_lblTip").GetComponent<UILabel> ().text = XMLTable.StringTable.GetMent (PData.LobbyIdx != -1 ? ( gui.name.Contains("Couple") ? StringTableType.lobby_puBuyCoupleLook : StringTableType.lobby_puBuyBoyParts) : StringTableType.lobby_puBuyPlayerParts).Replace("$0", itemName);
    }

    /// <summary>
    /// Completes the purchase of idPuItem, but only when CheckWealth returns S_OK. Other results
    /// return without any change, and the charge popup callback is passed to CheckWealth. In the
    /// player view it grants the part's CP and GP and adds the same CP to every boy's Fp. In a boy
    /// view it either applies a couple look to both characters or buys an ordinary boy item. Both
    /// paths refresh the badges and grids, update the dress mission, send retention and try a cloud
    /// save.
    /// </summary>
    void BuyItem()
    {
        if (PData.LobbyIdx == -1)
        {
            PlayerPartsTable tbl = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, idPuItem);
			
			WealthInfo w = tbl.Price;
			WealthInfo.ErrorCode isUpgradeNeeded = WealthInfo.CheckWealth(w, true, UIManager.OpenChargePuCallback);

            if (isUpgradeNeeded == WealthInfo.ErrorCode.S_OK)
            {
				// An active couple look is undone first: the look boy is reset to his default
				// item, the player to default parts, and the player model is redrawn slot by slot.
				if (PData.Item.IsCoupleLook ()) {
					PData.Item.SetDefaultChrItem (PData.Item.CoupleLookBoyNo ());
					PData.Item.SetDefaultPartsItem ();
					for (int i = 0; i < PDataBase.parts.Length; i++) {
						if (PDataBase.parts [i] == -1) { continue; }
						PlayerPartsTable playerPartsTable = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable> (Enums.Table.playerItem, PDataBase.parts [i]);
						playerObj.GetComponent<UI_Player> ().SetParts ((UI_Player.PartsType)i, playerPartsTable.imgBody, playerPartsTable.extraHair);
					}
				}
				PData.Item.BuyPartsItem(tbl);
				PData.CP += tbl.Cp;
				PData.GP += tbl.Gp;
				
				// Every boy in ChrList gains the part's CP as Fp, not only the boy shown on
				// screen.
				foreach (Enums.ChrList enumItem in System.Enum.GetValues(typeof(Enums.ChrList)))
					PData.boy[(int)enumItem].Fp += tbl.Cp;

                // Buying a set applies every row of the set except its type-4 row, and the dress
                // mission is updated once per applied part.
                if (idPuItem == idSet)
                {
                    IEnumerable<PlayerPartsTable> tblSet = XMLTableManager.table[Enums.Table.playerItem].OfType<PlayerPartsTable>().Where(t => t.setId == idSet && t.type != 4);

                    foreach (PlayerPartsTable PT in tblSet)
                    {
						playerObj.GetComponent<UI_Player> ().SetParts ((UI_Player.PartsType)PT.parts, PT.imgBody, PT.extraHair);
						PDataBase.UpdateMission(MissionType.dress);
                    }

                    PrinoToSingletonNewGameObject<UIManager>.Instance.OpenSnsShare(0, 0, tbl);
                }
                else
                {
                    playerObj.GetComponent<UI_Player>().SetParts((UI_Player.PartsType)tbl.parts, tbl.imgBody, tbl.extraHair);
					PDataBase.UpdateMission (MissionType.dress);
                    PrinoToSingletonNewGameObject<UIManager>.Instance.OpenSnsShare(0, 1, tbl); // 1 => parts
                }

                UpdateUi_ItemSet();
                UpdateUi_ItemPlayer();
                ViewSliderCp();
                CheckRoomExclamationBtn();

                UIManager.SendRetention(tbl.name);

                CloudDataManager.Instance.TryCloudSave();
            }

        }
        else
        {
            BoyItemTable tbl = XMLTable.ItemTable.GetTableFromId<XMLTable.BoyItemTable>(Enums.Table.boyItem, idPuItem);


			WealthInfo w = tbl.Price;
			WealthInfo.ErrorCode isUpgradeNeeded = WealthInfo.CheckWealth(w, true, UIManager.OpenChargePuCallback);

            if (isUpgradeNeeded == WealthInfo.ErrorCode.S_OK)
            {
                // A couple look dresses both characters. Player parts go back to default, other
                // boys lose any couple look worn in slot 0, and the player table row with the same
                // id is bought and its set rows are applied to the player.
                if (tbl.type == 5 || tbl.type == 6) // coupleLook
                {
                    PData.Item.SetDefaultPartsItem(); // 유니티 파츠 디폴트 해제
                    for (int i = 0; i < PDataBase.parts.Length; i++)
                    {
                        if (PDataBase.parts[i] == -1) { continue; }
						PlayerPartsTable playerPartsTable = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, PDataBase.parts[i]);
						playerObj.GetComponent<UI_Player>().SetParts((UI_Player.PartsType)i, playerPartsTable.imgBody, playerPartsTable.extraHair);
                    }

                    // Only boys other than the one being dressed are checked. Single throws unless
                    // the item in each boy's slot 0 appears exactly once in his item table.
                    foreach (Enums.ChrList enumItem in System.Enum.GetValues(typeof(Enums.ChrList)))
                    {
                        if (PData.LobbyIdx != (int)enumItem)
                        {
							var type = PData.boy[(int)enumItem].tblItem.Single(t=>t.id == PData.ChrItem[(int)enumItem][0]).type; // unityBase!, 0: couple, 1: unity, etc..


                            if (type == 5 || type == 6) // 0: commonCouple, 5: commonLookCouple, 6: speciallookcouple
                            {
                                PData.Item.SetDefaultChrItem(enumItem); // 기본 파츠 초기화  
                            }
                        }
                    }
                    //----- boy unity wear for all (turn off top, bottom)
                    PlayerPartsTable playerItemTbl = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, tbl.id);
                    PData.Item.BuyPartsItem(playerItemTbl);
					IEnumerable<PlayerPartsTable> tblSet = XMLTableManager.table[Enums.Table.playerItem].OfType<PlayerPartsTable>().Where(t => t.setId == tbl.id);
					foreach (PlayerPartsTable PT in tblSet)
					{
						playerObj.GetComponent<UI_Player> ().SetParts ((UI_Player.PartsType)PT.parts, PT.imgBody, PT.extraHair);
					}

					#region boy part setting
					PData.Item.SetChrItem((Enums.ChrList)tbl.boyIdx, (BoyItemType)tbl.type, tbl.id); // 착용정보 저장


					boyObj.transform.GetChild(0).GetComponent<UI_Chr>().SetParts(UI_Chr.PartsType.body, tbl.imgBody, 0); // set에 아이템 착용
					boyObj.transform.GetChild(0).GetComponent<UI_Chr>().SetParts(UI_Chr.PartsType.hair0, tbl.imgHair, 0); // save에 아이템 착용
					#endregion
                    
					PrinoToSingletonNewGameObject<UIManager>.Instance.OpenSnsShare(2, 3, null, tbl); // 2 couple 3 lookcouple 
                }
                else
                {
                    // For an ordinary boy item, an active couple look on the player is cleared
                    // first, then the item is bought and its GP and Fp are added for the current
                    // boy only.
                    if (PData.Item.IsCoupleLook ()) {
						PData.Item.SetDefaultPartsItem (); // 기본 파츠 유니티 해제
						for (int i = 0; i < PDataBase.parts.Length; i++) {
							if (PDataBase.parts [i] == -1) {
								continue;
							}
							PlayerPartsTable playerPartsTable = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable> (Enums.Table.playerItem, PDataBase.parts [i]);
							playerObj.GetComponent<UI_Player> ().SetParts ((UI_Player.PartsType)i, playerPartsTable.imgBody, playerPartsTable.extraHair);
						}
					}
                    PData.Item.BuyItem(tbl.id); // 아이템 구매
                    PData.GP += tbl.Gp;
					PData.boy[PData.LobbyIdx].Fp += tbl.Fp;
					PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(tbl.FpGpDisplay);

					#region boy part setting
					PData.Item.SetChrItem((Enums.ChrList)tbl.boyIdx, (BoyItemType)tbl.type, tbl.id); // 착용정보 저장

					boyObj.transform.GetChild(0).GetComponent<UI_Chr>().SetParts(UI_Chr.PartsType.body, tbl.imgBody, 0); // set에 아이템 착용
					boyObj.transform.GetChild(0).GetComponent<UI_Chr>().SetParts(UI_Chr.PartsType.hair0, tbl.imgHair, 0); // save에 아이템 착용
					#endregion
                    
					PrinoToSingletonNewGameObject<UIManager>.Instance.OpenSnsShare(1, 2, null, tbl); // 1 normal 2 couple
                }

				CheckRoomExclamationBtn();
                UpdateUi_ItemBoy();
				UpdateUi_ItemCouple();

                PDataBase.UpdateMission(MissionType.dress);
                UIManager.SendRetention(tbl.name);

                CloudDataManager.Instance.TryCloudSave();
            }
        }

    }

    /// <summary>
    /// Called when the set scroll stops. It shows the parts of the centered set, whose id is parsed
    /// from the child name.
    /// </summary>
    void OnGridMoveFinished()
    {
        if (UIManager.IsActiveChild("goPartsParent"))
        {
            UpdateUi_ItemPlayer(Lumi.StringRemove0UptoWord(centerOnChild.centeredObject.name, "itemPlayerSet"));
        }
    }




    #region boy voice play

    /// <summary>
    /// Plays the boy's selected voices in grid order, not in the order they were selected. It waits
    /// each clip's length, with a 2 s gap between clips. Example: clips of 4 s, 3 s and 5 s take
    /// 4+2+3+2+5 = 16 s. With nothing selected it shows a notice and clears the flag. When the
    /// sequence finishes, the balloon goes back to idle and the flag is cleared.
    /// </summary>
    IEnumerator PlayVoiceAction()
    {
        playCheckVoiceFlag = true;
        
        if (PData.boy[PData.LobbyIdx].selectedVoice.Count <= 0)
        {
            playCheckVoiceFlag = false;
            PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(XMLTable.StringTable.GetMent(Enums.StringTableType.lobby_NoSelectedVoiceList));
            yield break;
        }

        
        // Voice audio already playing is cut off so that the first clip of the sequence starts
        // cleanly.
        UIManager.AudioStopCategory(AudioCategory.voice);
        boyMentBalloon.transform.parent.GetChild(2).GetComponent<UISprite>().spriteName = "image_p4_stop";
        boyMentBalloon.transform.parent.GetComponentInChildren<UISpriteAnimation>().enabled = true;
        
        var voiceArr = new List<ItemLobbyVoice>();
        for (int i = 0; i < gridVoiceItem.transform.childCount; i++)
        {
            var itemLobbyVoice = gridVoiceItem.transform.GetChild(i).GetComponent<ItemLobbyVoice>();
            if (PData.boy[PData.LobbyIdx].selectedVoice.Contains(itemLobbyVoice.tbl.id)) // true나 false나 발생가능
            {
                voiceArr.Add(itemLobbyVoice);
            }
        }        
        
        for (int i = 0; i < voiceArr.Count; ++i)
        {
            if(i!=0)
                yield return new WaitForSeconds(2f);

            curItemLobbyVoice = voiceArr[i];
            voiceArr[i].PlayVoice();
            // The balloon text is the clip's text prefixed with the first colour preset.
            boyMentBalloon.text = string.Format("{0}{1}", Constants.colorPreset[0], voiceArr[i].tbl.text);
            yield return new WaitForSeconds(UIManager.GetAudioItemLength(voiceArr[i].tbl.fName));
        }

        boyMentBalloon.transform.parent.GetChild(2).GetComponent<UISprite>().spriteName = "image_p4_play";
        boyMentBalloon.transform.parent.GetChild(0).GetComponent<UISprite>().spriteName = "equalizeroff";
        boyMentBalloon.transform.parent.GetComponentInChildren<UISpriteAnimation>().enabled = false;

        boyMentBalloon.text = XMLTable.StringTable.GetMent(StringTableType.lobby_boyMent, 0);
        playCheckVoiceFlag = false;
    }

    /// <summary>
    /// Plays a random owned type-2 voice of this boy through the clicked object's ItemLobbyVoice,
    /// replacing that item's tbl each time. If the boy owns none of these voices, a notice is shown
    /// instead.
    /// </summary>
    void PlayVoiceRandom(GameObject gui)
    {
        IEnumerable<VoiceTable> tblByIdx = XMLTable.TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == 2 && t.boyIdx == PData.LobbyIdx);
        IEnumerable<int> intColl = tblByIdx.Select(t => t.id).Intersect(PDataBase.items);
        if (intColl.Count() <= 0)
        {
            PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(XMLTable.StringTable.GetMent(Enums.StringTableType.lobby_NoVoiceList));
            return;
        }

        int id = Lumi.GetRndValue(intColl);

        ItemLobbyVoice item = gui.GetComponent<ItemLobbyVoice>();
        item.tbl = tblByIdx.Single(t => t.id == id);
        item.PlayVoice();
    }

    #endregion

    /// <summary>
    /// Animates the favor popup in 30 steps of 0.1 s, about 3 s in total. At step i each bar shows
    /// min(actual, max/30·i)/max, so a bar grows steadily until it reaches its real value and then
    /// stays there. Example: maxCp 3000 and CP 1000 reach one third at step 10. Grid child j is boy
    /// j. Completion badges are hidden at the start and shown at the end only for boys at or above
    /// their maxFp, so stopping the animation early leaves partial bars and no badges.
    /// </summary>
    IEnumerator OpenPuFavor()
    {
        UIManager.OpenPu("Panel_puFavor");

        UISlider sliderCp = GameObject.Find("puFavor_slider").GetComponent<UISlider>();
        GameObject puFGrid = GameObject.Find("puFavorGrid");

        for(int i = 0; i < puFGrid.transform.childCount; i++)
            puFGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(false);

        for (int i = 1; i <= 30; i++)
        {
            sliderCp.value = Math.Min(PData.CP, XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxCp).Value / 30f * i) / XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxCp).Value;
            
            for (int j = 0; j < puFGrid.transform.childCount; j++)
            {
                puFGrid.transform.GetChild(j).GetComponent<UIProgressBar>().value = Math.Min(PData.boy[j].TotalFp, XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxFp, j).Value / 30f * i) / XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxFp, j).Value;
            }
            
            yield return new WaitForSeconds(0.1f);
        }

        for(int i = 0; i < puFGrid.transform.childCount; i++)
        {
            if (PData.boy[i].TotalFp >= XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxFp, i).Value)
                puFGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Opens the ending choice popup with only the normal button visible and no boy selected. Grid
    /// child i stands for boy i. Boys at or above their maxFp get their portrait and become
    /// selectable and unselected. Other boys get a locked image and no collider. Each child is
    /// renamed puChoiceBoyItem plus i, and the puChoiceBoyItem click parses that index.
    /// </summary>
    void OpenPuEnding()
    {
		Scene_cover.endingHBoyNo = -1; 
		
		GameObject puEnding = UIManager.OpenPu("Panel_puEnding").transform.GetChild(0).gameObject; // popup
		puEnding.transform.GetChild(1).GetChild(4).GetChild(0).gameObject.SetActive(true); // btnNormal
		puEnding.transform.GetChild(1).GetChild(4).GetChild(1).gameObject.SetActive(false); // btnHappy

		GameObject grid = puEnding.transform.GetChild(1).GetChild(5).gameObject;
		for (int i = 0; i < grid.transform.childCount; ++i)
		{
			GameObject obj = grid.transform.GetChild(i).gameObject;
            if (PData.boy[i].TotalFp >= XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxFp, i).Value)
            {
                obj.transform.GetChild(2).GetComponent<UI2DSprite>().sprite2D = Resources.Load<Sprite>(string.Format("image/char/image_p6_b{0}", i + 1));

                obj.GetComponent<BoxCollider>().enabled = true;
                obj.GetComponent<UIButton>().normalSprite = "box_p6_1_1";
                obj.GetComponent<UIToggle>().Set(false);
            }
            else
            {
                obj.transform.GetChild(2).GetComponent<UI2DSprite>().sprite2D = Resources.Load<Sprite>("image/char/image_p20_b1_1");
                obj.GetComponent<BoxCollider>().enabled = false;
            }

            obj.transform.GetChild(2).GetChild(0).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.nameBoy, i);
			obj.name = string.Format ("puChoiceBoyItem{0}", i);
		}
	}

	/// <summary>
	/// Closes the current popup and waits for the end of the frame before opening the happy-ending
	/// popup. The chosen boy's portrait and name are filled in only when a boy was picked. The tip
	/// text is always set.
	/// </summary>
	IEnumerator OpenPuSelectEndingH()
	{
		UIManager.ClosePu(0);

		yield return new WaitForEndOfFrame();
		GameObject go = UIManager.OpenPu ("Panel_puEndingH").transform.GetChild (0).gameObject;
		if (Scene_cover.endingHBoyNo > -1) {
			go.transform.GetChild (1).GetChild (0).GetChild (0).GetComponent<UI2DSprite> ().sprite2D = prifileImg[Scene_cover.endingHBoyNo];
			go.transform.GetChild (1).GetChild (1).GetComponent<UILabel> ().text = string.Format (XMLTable.StringTable.GetMent (StringTableType.lobby_puEndingHappy_PuTxt), XMLTable.StringTable.GetMent (StringTableType.nameBoy, Scene_cover.endingHBoyNo));
		}
		go.transform.GetChild (1).GetChild (2).GetComponent<UILabel> ().text = XMLTable.StringTable.GetMent (Enums.StringTableType.lobby_puEndingHappy_PuTip);
	}

	/// <summary>
	/// Stops the favor animation, then closes the popup unless false is passed.
	/// </summary>
	public void ClosePuFavor(bool flag = true) {
        StopCoroutine("OpenPuFavor");
        if (flag == true)
            UIManager.ClosePu();
    }

    /// <summary>
    /// Fills GridBoyChoice from the boy table in table order, so the grid needs at least as many
    /// children as there are table rows. In the player view every toggle is cleared, so no boy
    /// starts out selected.
    /// </summary>
    void OpenPuLobby()
    {
        UIManager.OpenPu("Panel_puLobby");

        IEnumerable<BoyTable> tblByAll = XMLTableManager.table[Enums.Table.boy].OfType<BoyTable>();

        Transform tr = GameObject.Find("GridBoyChoice").transform;
        for (int i = 0; i < tblByAll.Count(); i++)
        {

            tr.GetChild(i).GetComponent<ItemBoyChoice>().UpdateUI(tblByAll.ElementAt(i));
            if(PData.LobbyIdx == -1)
                tr.GetChild(i).GetComponent<UIToggle>().Set(false);
        }
    }

    /// <summary>
    /// Routes every lobby button by the clicked object's name. Exact names are tested before the
    /// substring tests. itemLobbyVoice must stay ahead of itemLobby, because a name containing
    /// itemLobbyVoice also contains itemLobby. Names that match nothing are ignored.
    /// </summary>
    public void OnClick(GameObject gui)
    {
        if (gui == null) return;

        if (gui.name == string.Empty) { // do nothing
        }
        else if (gui.name == "back")
        {
            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POP, UIManager.Scene.none);
        }
        else if (gui.name == "closePlayerParts")
        {
			PopMent ();
        }
        else if (gui.name == "left" || gui.name == "right") // set arrow btn
        {
            // The arrows move the set list by one view width. Left is capped at 0 and right at
            // -viewWidth·(count-1). Example: with a width of 600 and 5 sets the lowest target is
            // -2400, so clicking right from there does not move the list. Recenter then runs when
            // the spring finishes.
            SpringPanel sp = GameObject.Find("Scroll View setItem").GetComponent<SpringPanel>();

			float viewWidth = GameObject.Find ("Scroll View setItem").GetComponent<UIPanel> ().GetViewSize ().x;
            int count = GameObject.Find("GridPlayerSet").transform.childCount;
            float curX = sp.target.x;

            if (gui.name == "left")
                sp.target = new Vector2(Mathf.Min(0, curX + viewWidth), 0);
            else
                sp.target = new Vector2(Mathf.Max(-viewWidth * (count - 1), curX - viewWidth), 0);

            sp.enabled = true;
            sp.onFinished = centerOnChild.Recenter;
        }
        else if (gui.name == "buyItem") // puBuyItem buy btn
        {
            // The popup is closed first, then BuyItem uses the idPuItem stored when the popup
            // opened.
            UIManager.ClosePu(0); 
            BuyItem(); 
        }
        else if (gui.name == "buySet") // playerSet item btn
        {
            HashSet<int> items = PDataBase.items;

            // The set id is parsed from the name of the parent ItemPlayerSet, which InitPlayerSet
            // wrote.
            idSet = Lumi.StringRemove0UptoWord(gui.GetComponentInParent<ItemPlayerSet>().name, "itemPlayerSet");
            IEnumerable<PlayerPartsTable> tbl = XMLTableManager.table[Enums.Table.playerItem].OfType<PlayerPartsTable>().Where(t => t.setId == idSet);

            // Owning any single part of the set blocks buying the set, and a notice is shown
            // instead.
            if (items.Intersect(tbl.Select(t => t.id)).Count() > 0)
                PrinoToSingletonGameObject<UIFramework>.Instance.OpenPopup(XMLTable.StringTable.GetMent(StringTableType.lobby_puBuySet), "NOTICE", UIFramework.ButtonType.one);
            else
            {
                // Making idPuItem equal to idSet is what sends SetBuyPu and BuyItem down their
                // whole-set paths.
                idPuItem = idSet;
                SetBuyPu(gui);
            }
        }
		else if (gui.name == "onair") // lobby btn
        {
            // The on-air button opens the boy chooser from the player view, and returns to the
            // player view from a boy view.
            if (PData.LobbyIdx < 0)// from lobby
            {
                OpenPuLobby();
            } else {
                PData.LobbyIdx = -1;
                SetLobby();
            }
        }

        #region player click

		else if (gui.name == "goLobbyPlayer") // puLobby exit btn
        {
			// Random mode is reset while LobbyIdx still points at a boy, because PData.boy is
			// indexed by it before it becomes -1.
			if (PData.LobbyIdx > -1) // for Guide
            {
                PData.boy[PData.LobbyIdx].isRndVoice = false;
                UpdateUi_ItemVoiceRandom(false);
                PData.LobbyIdx = -1;
            }
            StopCoroutine("OpenPuFavor");
            UIManager.ClosePu();
            SetLobby();
        }
        else if (gui.name == "choiceAfter") // puLobby choice btn
        {
			// The selected boy is read from the active toggle of group 1 in the choice popup.
			PData.LobbyIdx = UIToggle.GetActiveToggle(1).GetComponent<ItemBoyChoice>().idx;
            UIManager.ClosePu();
            SetLobby();
        }
        else if (gui.name == "closeTab")
		{
			UIToggle.GetActiveToggle (2).Set (false);
			if (curItemLobbyVoice != null && curItemLobbyVoice.IsPlaying())
				curItemLobbyVoice.StopVoice ();
		}
		#endregion

		#region boy click
		else if (gui.name == "itemUnity")
        {
            // An owned unity outfit is worn right away, after any couple look is cleared. An
            // unowned one opens its purchase popup.
            BoyItemTable tbl = PData.boy[PData.LobbyIdx].tblItem.Single(t => t.id == Constants.boyUnityWear[PData.LobbyIdx]);
            HashSet<int> items = PDataBase.items;

            if (items.Contains(tbl.id))
            {
                if (PData.Item.IsCoupleLook ()) {
					PData.Item.SetDefaultPartsItem ();
					for (int i = 0; i < PDataBase.parts.Length; i++)
					{
                        if (PDataBase.parts[i] == -1) { continue; }
						PlayerPartsTable playerPartsTable = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, PDataBase.parts[i]);
						playerObj.GetComponent<UI_Player>().SetParts((UI_Player.PartsType)i, playerPartsTable.imgBody, playerPartsTable.extraHair);
					} 
				}
                PData.Item.SetChrItem(tbl.id);
				boyObj.transform.GetChild(0).GetComponent<UI_Chr>().SetParts(tbl);
                UpdateUi_ItemBoy();
                UpdateUi_ItemCouple();
            }
            else
            {
                UIManager.OpenPu("Panel_puUnityWear");
            }

        }
        else if (gui.name == "itemPremium")
        {
            // The premium accessory is stored through SetChrItem. ChrItem slot 1 is then read
            // back, and the accessory sprite is drawn when the slot is not -1; otherwise the
            // string -1 is passed.
            BoyItemTable tbl = PData.boy[PData.LobbyIdx].tblItem.Single(t => t.type == 2);
            HashSet<int> items = PDataBase.items;

            if (items.Contains(tbl.id))
            {
				PData.Item.SetChrItem((Enums.ChrList)tbl.boyIdx, BoyItemType.acc,  tbl.id);
				boyObj.transform.GetChild(0).GetComponent<UI_Chr>().SetParts(UI_Chr.PartsType.etc,  PData.ChrItem[PData.LobbyIdx][1] != -1 ? tbl.imgBody : "-1", 0);

				UpdateUi_ItemPremium(gui.transform);
			}
			else
			{
				UIManager.OpenPu("Panel_puWitchPremium");
			}
        }
        else if (gui.name == "toggleRandom")
        {
            // Flips random mode, then redraws with viewFlag true so that the eligible voices get
            // toggled.
            PData.boy[PData.LobbyIdx].isRndVoice = !PData.boy[PData.LobbyIdx].isRndVoice;

            UpdateUi_ItemVoiceRandom(true);
        }
        else if (gui.name == "playVoice")
        {
            // The notice is shown only when nothing is selected and no sequence is playing. A
            // click while a sequence is playing must still get through so that it can stop it.
            if (PData.boy[PData.LobbyIdx].selectedVoice.Count <= 0 && !playCheckVoiceFlag)
            {
                PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(XMLTable.StringTable.GetMent(Enums.StringTableType.lobby_NoSelectedVoiceList));
                return;
            }

            if (curItemLobbyVoice != null && curItemLobbyVoice.IsPlaying())
                curItemLobbyVoice.StopVoice();

            // The same button toggles: a running sequence is stopped and the balloon reset,
            // otherwise the sequence restarts from the first selected voice.
            if (playCheckVoiceFlag)
            {
				playCheckVoiceFlag = false;
				StopCoroutine("PlayVoiceAction"); // except StopAllCoroutines() -> itemBoy update will be stop 
				UIManager.AudioStopCategory(AudioCategory.voice);
				boyMentBalloon.transform.parent.GetChild(2).GetComponent<UISprite>().spriteName = "image_p4_play";
				boyMentBalloon.transform.parent.GetChild(0).GetComponent<UISprite>().spriteName = "equalizeroff";
				boyMentBalloon.transform.parent.GetComponentInChildren<UISpriteAnimation>().enabled = false;
				boyMentBalloon.text = XMLTable.StringTable.GetMent(Enums.StringTableType.lobby_boyMent, 0);
			}
			else
			{
				StopCoroutine("PlayVoiceAction"); // except StopAllCoroutines() -> itemBoy update will be stop 
				StartCoroutine("PlayVoiceAction");
            }

        }
        else if (gui.name == "playRandom")
        {
            if (curItemLobbyVoice != null && curItemLobbyVoice.IsPlaying())
                curItemLobbyVoice.StopVoice();

            // The clicked object becomes the current voice, so the next play can stop it.
            curItemLobbyVoice = gui.GetComponent<ItemLobbyVoice>();
            PlayVoiceRandom(gui);
        }
        else if (gui.name == "puFavor")
        {
			// Started by name so that puPavorClose and goLobbyPlayer can stop it.
			StartCoroutine ("OpenPuFavor");
		}
		else if (gui.name == "puPavorClose")
		{
			ClosePuFavor ();
		} 
		else if (gui.name == "mission") // boy btn
        {
            UIManager.OpenPu("Panel_puMission");
        }
        else if (gui.name == "package") // boy btn
        {
            UIManager.OpenPu("Panel_puPremium");
        }
        else if (gui.name == "nextEpisode")
        {
            // Sends the player to the next story according to the next episode's story type and
            // any saved progress keys. Story types not listed in the switch do nothing. From
            // episode 25 on, a saved happy-ending boy goes straight to the cover; otherwise the
            // ending choice popup opens.
            if (PData.CurEpisode < 25)
            {

				switch ((StoryInfoTable.Type)StoryInfoTable.GetTable(PData.CurEpisode + 1).ElementAt(0).type)
                {
					case StoryInfoTable.Type.normal: case StoryInfoTable.Type.unityS: case StoryInfoTable.Type.bcstStoryStart: case StoryInfoTable.Type.unityN:
                        // For normal stories the saved keys are checked in order: a broadcast flag
                        // goes to the cover, a stored broadcast boy opens the broadcast scene in
                        // story mode, and a broadcast-end flag loads that episode's end story.
                        // With none of these, the cover opens.
                        if (PDataBase.boolKey.Contains(PDataBoolKey.bcstEpisode))
                        {
                            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.cover); 
                        }
						else if(PDataBase.integer.ContainsKey(PDataIntegerKey.bcstEpisode)) {
							Int32 selectIdx = PDataBase.GetInteger(PDataIntegerKey.bcstEpisode);

							Scene_bcst.boyIdx = selectIdx;
							Scene_bcst.story = true;
							UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.bcst);
						}
						else if (PDataBase.boolKey.Contains(PDataBoolKey.bcstEpisodeEnd))
						{
							StoryInfoTable tbl = StoryInfoTable.GetTable(PData.CurEpisode + 1, StoryInfoTable.Type.bcstStoryEnd).ElementAt(0);
							DialogManager.SetStory (StoryInfoTable.Type.bcstStoryEnd, ChrList.김해성, 0, tbl.filePath);
							Scene_story.entryType = Enums.StoryEntryType.none;
							UIManager.LoadLevel (BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.story);
						} else
                        {
                            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.cover);
                        }

                        break;
                    case StoryInfoTable.Type.dateN:
                        // A stored date choice sets up that boy's story and goes to the cover.
                        // Without one, the date scene opens so that a boy can be picked.
                        if(PDataBase.integer.ContainsKey(PDataIntegerKey.storyDateIdx))
                        {
                            int selectIdx = PDataBase.GetInteger(PDataIntegerKey.storyDateIdx);

                            StoryInfoTable tbl = StoryInfoTable.GetTable(PData.CurEpisode + 1, (ChrList)selectIdx).ElementAt(0);
                            DialogManager.SetStory((StoryInfoTable.Type)tbl.type, (ChrList)tbl.chr0);
                            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.cover); 
                        }
                        else
                        {
                            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.date);
                        }
                        break;
                    case StoryInfoTable.Type.dateS:
                        if (PDataBase.integer.ContainsKey(PDataIntegerKey.storySDateIdx))
                        {
                            int selectIdx = PDataBase.GetInteger(PDataIntegerKey.storySDateIdx);

                            StoryInfoTable tbl = StoryInfoTable.GetTable(PData.CurEpisode + 1, (ChrList)selectIdx).ElementAt(0);
                            DialogManager.SetStory((StoryInfoTable.Type)tbl.type, (ChrList)tbl.chr0);


							PData.Item.SetDefaultPartsItem(); // 기본 파츠 초기화 
							// Unlike the other couple-look resets, this loop also includes the
							// selected boy, so every boy wearing a type 5 or 6 item in slot 0 goes
							// back to default before the couple item is set.
							foreach (Enums.ChrList enumItem in System.Enum.GetValues(typeof(Enums.ChrList)))
							{
								var type = PData.boy[(int)enumItem].tblItem.Single(t=>t.id == PData.ChrItem[(int)enumItem][0]).type; // unityBase!, 0: couple, 1: unity, etc..
								if(type == 5 || type == 6) // 0: commonCouple, 5: commonLookCouple, 6: speciallookcouple
								{
									PData.Item.SetDefaultChrItem(enumItem); // 기본 파츠 초기화  
								}
							}
							// Episode 10 uses the boy's couple0 item and any other special date
							// uses couple1.
							if(PData.CurEpisode == 10)
							{
								BoyItemTable couple = PData.boy[selectIdx].GetItem(Enums.BoyItemType.couple0);
								BoyItemTable tblC = XMLTable.ItemTable.GetTableFromId<XMLTable.BoyItemTable>(Enums.Table.boyItem, couple.id); // tableload
								PData.Item.SetCouple(tblC);
							}
							else
							{
								BoyItemTable couple = PData.boy[selectIdx].GetItem(Enums.BoyItemType.couple1);
								BoyItemTable tblC = XMLTable.ItemTable.GetTableFromId<XMLTable.BoyItemTable>(Enums.Table.boyItem, couple.id); // tableload
								PData.Item.SetCouple(tblC);
							}

                            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.cover); 
                        }
                        else
                        {
                            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.date);
                        }
                        break;
                }
            }else
            {
                // The stored happy-ending choice becomes Scene_cover.endingHBoyNo before the cover
                // loads.
                if(PDataBase.integer.ContainsKey(PDataIntegerKey.storyHEndingIdx))
                {
                    int selectIdx = PDataBase.GetInteger(PDataIntegerKey.storyHEndingIdx);
					Scene_cover.endingHBoyNo = selectIdx;
					UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.cover);
                } else {
                    OpenPuEnding();
                }
            }
        }
        else if (gui.name == "endingNormal")
        {
            UIManager.ClosePu();
            UIManager.OpenPu("Panel_puEndingN");
        }
        else if (gui.name == "goEndingN") // normal ending
        {
			// The normal ending clears the happy-ending boy and resets the cover flag before the
			// cover loads.
			Scene_cover.endingHBoyNo = -1; // ending normal
			Scene_cover.coverFlagNo = 0;

            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.cover);
        }
		else if (gui.name == "goEndingH") // happy ending
		{
            UIManager.ClosePu();
            // The happy ending relies on Scene_cover.endingHBoyNo, which the puChoiceBoyItem click
            // has already set.
            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.cover);
		}
        else if (gui.name.Contains("puChoiceBoyItem"))
        {
			// Stores the index that OpenPuEnding wrote into the item name, so puChoiceBoyItem2
			// selects boy 2.
			Scene_cover.endingHBoyNo = Lumi.StringRemove0UptoWord (gui.name, "puChoiceBoyItem");
        }
		else if (gui.name == "endingChoiceAfter")
		{
			StartCoroutine(OpenPuSelectEndingH());
		}
        else if (gui.name == "buySetPremium")
        {
            UIManager.OpenPu("Panel_puWitchPremium");
        }
        else if (gui.name == "buySetUnity")
        {
            UIManager.OpenPu("Panel_puUnityWear");
        }

        #endregion

        //----- player Item
        else if (gui.name.Contains("itemPlayerSet")) // player set item
        {
            // The parts panel is shown first, because UpdateUi_ItemPlayer returns early while it
            // is hidden.
            UIManager.SetActiveChild("goMent", false);
            UIManager.SetActiveChild("goPartsParent", true); 

            UpdateUi_ItemPlayer(Lumi.StringRemove0UptoWord(gui.name, "itemPlayerSet"));
        }
        //----- lobby item
        else if (gui.name.Contains("itemLobbyVoice")) // boy lobby voice btn
        {
            // A tapped voice item first stops any playing voice and any running sequence, and
            // switches random mode off, before playing just its own clip.
            if (curItemLobbyVoice != null && curItemLobbyVoice.IsPlaying())
                curItemLobbyVoice.StopVoice();

            if (playCheckVoiceFlag)
            {
                playCheckVoiceFlag = false;
                StopCoroutine("PlayVoiceAction");
                UIManager.AudioStopCategory(AudioCategory.voice);
                boyMentBalloon.transform.parent.GetChild(2).GetComponent<UISprite>().spriteName = "image_p4_play";
                boyMentBalloon.transform.parent.GetChild(0).GetComponent<UISprite>().spriteName = "equalizeroff";
                boyMentBalloon.transform.parent.GetComponentInChildren<UISpriteAnimation>().enabled = false;
                boyMentBalloon.text = XMLTable.StringTable.GetMent(Enums.StringTableType.lobby_boyMent, 0);
            }

            PData.boy[PData.LobbyIdx].isRndVoice = false;
            UpdateUi_ItemVoiceRandom(false);

            curItemLobbyVoice = gui.GetComponent<ItemLobbyVoice>();
            curItemLobbyVoice.PlayVoice();
        }
        else if (gui.name.Contains("itemLobby"))
        {
            // Player view: an owned part is worn at once. Unowned parts of set 24 or 29 open the
            // unity or premium popup instead of the buy popup, and other unowned parts open the
            // buy popup. ElementAt(0) throws if the id parsed from the name has no row. Boy view:
            // an owned item is worn and the grids are refreshed; otherwise the buy popup opens.
            idPuItem = Lumi.StringRemove0UptoWord(gui.name, "itemLobby");
            if (PData.LobbyIdx == -1)
            {
                PlayerPartsTable tbl = XMLTableManager.table[Enums.Table.playerItem].OfType<PlayerPartsTable>().Where(t => t.id == idPuItem).ElementAt(0);
                HashSet<int> items = PDataBase.items;
                if (items.Contains(idPuItem))
                {
					// Wearing a part breaks an active couple look, so the look boy and the player
					// go back to defaults and the model is redrawn before the new part goes on.
					if (PData.Item.IsCoupleLook ()) {
						PData.Item.SetDefaultChrItem (PData.Item.CoupleLookBoyNo ());
						PData.Item.SetDefaultPartsItem ();
						for (int i = 0; i < PDataBase.parts.Length; i++) {
							if (PDataBase.parts [i] == -1) {
								continue; 
							}
							PlayerPartsTable playerPartsTable = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable> (Enums.Table.playerItem, PDataBase.parts [i]);
							playerObj.GetComponent<UI_Player> ().SetParts ((UI_Player.PartsType)i, playerPartsTable.imgBody, playerPartsTable.extraHair);
						}
					}
                    PData.Item.SetPartsItem(idPuItem);
                    playerObj.GetComponent<UI_Player>().SetParts(idPuItem);
                    UpdateUi_ItemPlayer(); // 착용중 처리
					changeWearParticle.SetActive(true);
					PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay( Constants.mainSFXLookChange2);

                }
				else if(tbl.setId == 24)
				{
					UIManager.OpenPu("Panel_puUnityWear");
				}
				else if(tbl.setId == 29)
				{
					UIManager.OpenPu("Panel_puWitchPremium");
				}
                else
                {
                    SetBuyPu(gui);
                }
            }
            else
            {
                if (PDataBase.items.Contains(idPuItem))
                {
                    if (PData.Item.IsCoupleLook ()) {
						PData.Item.SetDefaultPartsItem ();
						for (int i = 0; i < PDataBase.parts.Length; i++) {
							if (PDataBase.parts [i] == -1) {
								continue;
							}
							PlayerPartsTable playerPartsTable = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable> (Enums.Table.playerItem, PDataBase.parts [i]);
							playerObj.GetComponent<UI_Player> ().SetParts ((UI_Player.PartsType)i, playerPartsTable.imgBody, playerPartsTable.extraHair);
						}
					}
                    PData.Item.SetChrItem(idPuItem);
					boyObj.transform.GetChild(0).GetComponent<UI_Chr>().SetParts (gui.GetComponent<ItemLobby>().tbl);
                    UpdateUi_ItemBoy();
                    UpdateUi_ItemCouple();
					changeWearParticle.SetActive(true);
					PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay(Constants.mainSFXLookChange2);
				}
                else
                {
                    SetBuyPu(gui);
                }
            }

        }
        else if (gui.name.Contains("itemCouple"))
        {
            ItemCouple coupleItem = gui.GetComponent<ItemCouple>();
            BoyItemTable tbl = coupleItem.tbl;

            // An owned couple item first clears any couple look on the other boys. It then sets
            // the couple, dresses the player with the player rows whose setId equals the couple
            // id, and dresses the boy. An unowned one opens the buy popup for its id.
            if (PDataBase.items.Contains(coupleItem.tbl.id))
            {
                foreach(Enums.ChrList enumItem in System.Enum.GetValues(typeof(Enums.ChrList)))
                {
                    if (PData.LobbyIdx != (int)enumItem)
                    {
						var type = PData.boy[(int)enumItem].tblItem.Single(t=>t.id == PData.ChrItem[(int)enumItem][0]).type; // unityBase!, 0: couple, 1: unity, etc..
						if(type == 5 || type == 6) // 0: commonCouple, 5: commonLookCouple, 6: speciallookcouple
						{
							PData.Item.SetDefaultChrItem(enumItem); // 기본 파츠 초기화  
						}
                    }
                }
				PData.Item.SetCouple(tbl);
				IEnumerable<PlayerPartsTable> tblSet = XMLTableManager.table[Enums.Table.playerItem].OfType<PlayerPartsTable>().Where(t => t.setId == coupleItem.tbl.id);
				foreach (PlayerPartsTable PT in tblSet)
				{
					playerObj.GetComponent<UI_Player> ().SetParts ((UI_Player.PartsType)PT.parts, PT.imgBody, PT.extraHair);
				}
				boyObj.transform.GetChild(0).GetComponent<UI_Chr>().SetParts (tbl);
				UpdateUi_ItemCouple();
				UpdateUi_ItemBoy();

				changeWearParticle.SetActive(true);
				PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay(Constants.mainSFXLookChange2);
			}
			else
            {
                idPuItem = coupleItem.tbl.id; // 0:couple, 5:commonLookCouple
                SetBuyPu(gui);
            }
        }
        else if (gui.name.Contains("boy_")) // room tab btn
        {
            // The boy index is the text after the underscore, so boy_2 selects boy 2. int.Parse
            // throws if that text is not a number.
            PData.LobbyIdx = int.Parse(gui.name.Split('_')[1]);
            SetLobby();
        }
        else if (gui.name == "room") // lobby btns
        {
			UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.room,UIManager.Scene.none);
        }
        else if (gui.name == "gacha")
        {
			UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.gacha,UIManager.Scene.none);
        }
        else if(gui.name == "locker")
		{
			UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.locker, UIManager.Scene.none);
		}
        else if (gui.name == "bcst")
        {

            // From a boy view the broadcast opens directly with that boy. From the player view a
            // boy has to be chosen first in the popup.
            if (PData.LobbyIdx >= 0)
            {
                Scene_bcst.boyIdx = PData.LobbyIdx;
                UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.bcst);
            }
            else
                UIManager.OpenPu("Panel_puChoiceBcst");
        }
        else if(gui.name == "puChoiceBcst_cancel" || gui.name == "reviewClose")
        {
			UIManager.ClosePu ();
        }
        else if(gui.name == "puChoiceBcst_select")
        {
            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.bcst);
        }
    }

    /// <summary>
    /// Only logs the name of the object dragged over; no other action is taken.
    /// </summary>
    void OnDragOver(GameObject gui)
    {
        Debug.Log("gui.name : " + gui.name);
        if(gui.name == string.Empty){

        }
    }
}
