/*
 * Shows the cover screen that comes before a story chapter and then hands the chosen story to the
 * story scene. Start plays the background music. It then builds the cover for the next main
 * episode from the story table when coverFlagNo is 0, or a side-story cover when another scene has
 * set coverFlagNo above zero. The static fields coverFlagNo, roomStoryNo, lockerStoryNo and
 * endingHBoyNo are written before this scene loads and act as its input. Clicks arrive in OnClick
 * by GameObject name, and most branches set DialogManager and Scene_story statics before replacing
 * this scene with the story scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using FenbeNia;
using static Enums;
using XMLTable;

public partial class Scene_cover : MonoBehaviour {
    State state;
    int _idx = 0;

    /// <summary>
    /// Picks the cover that Start builds: 0 is the main episode, while 1 (room), 2 (gacha), 3
    /// (mission) and 4 (locker) are side stories. Negative values build nothing. Values above 4
    /// match no branch in ViewCustomType and are not reset.
    /// </summary>
    public static int coverFlagNo = 0;

    /// <summary>
    /// Room side-story number. Values 1 to 6 pick a single character and 7 or 8 pick a fixed trio
    /// in ViewCustomType. The goRoom and goRoomS clicks copy it to Scene_story and clear it to 0.
    /// </summary>
    public static int roomStoryNo = 0;

    /// <summary>
    /// Position of the wanted row among the locker story rows, used when coverFlagNo is 4. goLocker
    /// forwards it to Scene_story and clears it.
    /// </summary>
    public static int lockerStoryNo = 0;

    /// <summary>
    /// Boy index for the happy ending, where -1 means the normal ending. After episode 25, a value
    /// of 2 shows Panel_endingH with illustration "ep_ending_3", and goEndingH casts the value to
    /// ChrList.
    /// </summary>
    public static int endingHBoyNo = -1;

    public UILabel roomSpinoffNote;
    public UILabel gachaSpinoffNote;
    public UILabel lockerSpinoffNote;

    /// <summary>
    /// Filled only for dateS covers: it gets illust2 on episode 11 and illust3 on episode 24.
    /// </summary>
    public UI2DSprite dateSSprite;

    public UI2DSprite endingHappySprite;

    public UI2DSprite unitySprite;


    /// <summary>
    /// Init runs first so the music starts whichever cover is built. A negative flag falls through
    /// both branches and activates no panel.
    /// </summary>
    void Start () {
        Init ();

        if (coverFlagNo == 0) {
            InitUI ();
        }
        else if (coverFlagNo > 0) {
            ViewCustomType ();
        }
    }

    void Init () {
        UIManager.Instance.AudioPlayMusic ("bg_story_page", true);
    }


    /// <summary>
    /// Reads the first story row of the upcoming episode (CurEpisode + 1) and activates the panel
    /// for its type. For example, CurEpisode 10 reads episode 11. Once CurEpisode reaches 25 there
    /// is no next episode, so an ending panel is shown instead.
    /// </summary>
    void InitUI () {
        if (PData.CurEpisode < 25) {
            StoryInfoTable.Type type = (StoryInfoTable.Type)StoryInfoTable.GetTable (PData.CurEpisode + 1).ElementAt (0).type;

            switch (type) {
                case StoryInfoTable.Type.normal :
                case StoryInfoTable.Type.bcstStoryStart :
                    // The bcstEpisode bool key chooses the broadcast layout (title, player name,
                    // ment0 and a player prefab) over the plain main-episode panel.
                    // OpenPuChoiceBcstNoticeCallBack removes this key.
                    if (PDataBase.boolKey.Contains(PDataBoolKey.bcstEpisode)) {
                        UIManagerBase<UIManager>.SetActiveChild ("Panel_bcst", true, 0);

                        GameObject.Find ("lblTitle").GetComponent<UILabel> ().text = StoryInfoTable.GetTable (PData.CurEpisode+1).ElementAt(0).title;

                        //플레이어 이름.
                        Lumi.SetTextUILabel ("lblName", PDataBase.FullName);

                        Lumi.SetTextUILabel ("lblMent", StoryInfoTable.GetTable (PData.CurEpisode+1).ElementAt(0).ment0);

                        NGUITools.AddChild (GameObject.Find ("Panel_player"), UIManager.LoadAsset<GameObject> ("prefab/char/", "player", false, null));
                    }
                    else {
                        UIManagerBase<UIManager>.SetActiveChild ("Panel_main", true, 0);

                        // Builds a two-line title. The first line is the cover_main caption with
                        // the episode number filled in, and the second is the story title. Episode
                        // 5 gives the caption with 5, then a newline, then the title.
                        GameObject.Find ("lblTitle").GetComponent<UILabel> ().text = string.Format("{0}\n{1}", string.Format(StringTable.GetMent(StringTableType.cover_main, 2), PData.CurEpisode+1), StoryInfoTable.GetTable (PData.CurEpisode+1).ElementAt(0).title);
                    }

                    break;

                case StoryInfoTable.Type.dateN :
                    UIManagerBase<UIManager>.SetActiveChild ("Panel_dateN", true, 0);

                    GameObject chrObj = NGUITools.AddChild (GameObject.Find ("Panel_chr"), UIManager.LoadAsset<GameObject> ("prefab/char/", "chr", false, null));
                    // DialogManager.chrIdx picks which character the freshly added prefab shows,
                    // so it must already hold the current date partner.
                    chrObj.GetComponentInChildren<UI_Chr>().Init((int)DialogManager.chrIdx);
                    break;

                case StoryInfoTable.Type.dateS :
                    UIManagerBase<UIManager>.SetActiveChild ("Panel_dateS", true, 0);

                    // chrIdx is used as a position in the boy table, so it must be below the
                    // table's row count or ElementAt throws.
                    var boyTable = XMLTableManager.table [Table.boy].OfType<BoyTable> ().ElementAt ((int)DialogManager.chrIdx);

                    string filepath = string.Empty;

                    // Only episodes 11 and 24 have a dateS illustration chosen here. Any other
                    // dateS episode leaves filepath unset.
                    switch (PData.CurEpisode+1) {
                        case 11 :
                            filepath = boyTable.illust2;
                            break;

                        case 24 :
                            filepath = boyTable.illust3;
                            break;
                    }

                    dateSSprite.sprite2D = UIManager.LoadAsset<Sprite> (string.Empty, filepath, true, "illust");

                    break;

                // These story types activate no panel on the cover.
                case StoryInfoTable.Type.endingH :
                    break;
                case StoryInfoTable.Type.endingN :
                    break;

                case StoryInfoTable.Type.locker :
                    break;

                case StoryInfoTable.Type.room :
                    break;

                case StoryInfoTable.Type.gacha :
                    break;

                case StoryInfoTable.Type.mission :
                    break;

                case StoryInfoTable.Type.bcstStory :
                    break;

                case StoryInfoTable.Type.bcstSpecial :
                    break;

                case StoryInfoTable.Type.bcstStoryEnd :
                    break;

                case StoryInfoTable.Type.unityS :
                    UIManagerBase<UIManager>.SetActiveChild ("Panel_unity", true, 0);

                    // unityS loads the fixed background "ep_bg_15". unityN shows the same panel
                    // without touching the sprite.
                    unitySprite.sprite2D = UIManager.LoadAsset<Sprite> (string.Empty, "ep_bg_15", true, "bg");
                    break;

                case StoryInfoTable.Type.unityN :
                    UIManagerBase<UIManager>.SetActiveChild ("Panel_unity", true, 0);
                    break;
            }

        }
        else {
            // Ending choice after the last episode: a boy index of 0 or more means the happy
            // ending.
            if (endingHBoyNo >= 0) {
                UIManagerBase<UIManager>.SetActiveChild ("Panel_endingH", true, 0);
                endingHappySprite.sprite2D = UIManager.LoadAsset<Sprite> (string.Empty, string.Format ("ep_ending_{0}", endingHBoyNo + 1), true, "illust");
            }
            else {
                UIManagerBase<UIManager>.SetActiveChild ("Panel_endingN", true, 0);
            }
        }
    }


    /// <summary>
    /// Builds a side-story cover from coverFlagNo. It registers the story with DialogManager, fills
    /// the panel's label and activates the panel. It then resets coverFlagNo to 0 so the next visit
    /// shows the main cover.
    /// </summary>
    void ViewCustomType () {
        if (coverFlagNo == 1) {
            List<ChrList> chrList = new List<ChrList>();

            bool isMulti = false;

            // Defaults for all three slots. If roomStoryNo is outside 1 to 8, chrList stays empty,
            // isMulti stays false, and the single-character lookup below uses this default chr0.
            ChrList chr0 = ChrList.김해성;
            ChrList chr1 = ChrList.김해성;
            ChrList chr2 = ChrList.김해성;

            switch (roomStoryNo) {
                case 1 :
                case 2 :
                case 3 :
                case 4 :
                case 5 :
                case 6 :

                    isMulti = false;

                    switch (roomStoryNo) {
                        case 1:chr0=ChrList.서아인;break;
                        case 2:chr0=ChrList.최석영;break;
                        case 3:chr0=ChrList.한건우;break;
                        case 4:chr0=ChrList.반도재;break;
                        case 5:chr0=ChrList.김해성;break;
                        case 6:chr0=ChrList.이한;break;
                    }

                    chrList.Add(chr0);

                    break;

                case 7 :
                case 8 :

                    isMulti = true;

                    switch (roomStoryNo) {
                        case 7:chr0=ChrList.이한;chr1=ChrList.반도재;chr2=ChrList.서아인;break;
                        case 8:chr0=ChrList.김해성;chr1=ChrList.한건우;chr2=ChrList.최석영;break;
                    }

                    chrList.Add(chr0);
                    chrList.Add(chr1);
                    chrList.Add(chr2);

                    break;
            }

            StoryInfoTable storyInfo = null;

            // Trio rooms are looked up by all three characters, and single rooms by chr0 alone.
            if (isMulti) {
                storyInfo = StoryInfoTable.GetTable(StoryInfoTable.Type.room, chr0, chr1, chr2).ElementAt(0);
                DialogManager.SetStory (StoryInfoTable.Type.room, chrList.ToArray ());
            }
            else {
                storyInfo = StoryInfoTable.GetTable(StoryInfoTable.Type.room, chr0).ElementAt(0);
            }

            DialogManager.SetStory (StoryInfoTable.Type.room, chrList.ToArray ());

            roomSpinoffNote.text = storyInfo.note;

            UIManagerBase<UIManager>.SetActiveChild ("Panel_roomSpinoff", true, 0);

            coverFlagNo = 0;
        }
        else if (coverFlagNo == 2) {
            var storyInfo = StoryInfoTable.GetTable(StoryInfoTable.Type.gacha).ElementAt(0);

            DialogManager.SetStory((StoryInfoTable.Type)storyInfo.type, ChrList.김해성, 0);

            gachaSpinoffNote.text = StringTable.GetMent(StringTableType.cover_roomSpinoffGacha, 0);

            UIManagerBase<UIManager>.SetActiveChild("Panel_sRoomSpinoff", true, 0);

            coverFlagNo = 0;
        }

        else if (coverFlagNo == 3) {
            var storyInfo = StoryInfoTable.GetTable(StoryInfoTable.Type.mission).ElementAt(0);
            
            DialogManager.SetStory((StoryInfoTable.Type)storyInfo.type, ChrList.김해성, 0);

            gachaSpinoffNote.text = StringTable.GetMent(StringTableType.cover_roomSpinoffGacha, 0);

            UIManagerBase<UIManager>.SetActiveChild("Panel_sRoomSpinoff", true, 0);

            coverFlagNo = 0;
        }

        else if (coverFlagNo == 4) {
            // lockerStoryNo is a position in the locker rows, so a value at or past their count
            // makes ElementAt throw.
            var storyInfo = StoryInfoTable.GetTable(StoryInfoTable.Type.locker).ElementAt(lockerStoryNo);
            
            DialogManager.SetStory((StoryInfoTable.Type)storyInfo.type, ChrList.김해성, 0);

            lockerSpinoffNote.text = storyInfo.title;

            GameObject go = UIManagerBase<UIManager>.SetActiveChildReturn("Panel_lockerSpinoff", true, true);

            // Depends on the panel hierarchy: the character widget must be the first child of the
            // panel's third child. It shows the row's chr0.
            go.transform.GetChild(2).GetChild(0).GetComponent<UI_Chr>().Init(storyInfo.chr0);

            coverFlagNo = 0;
        }
    }

    /// <summary>
    /// Passed to OpenPopup as the callback of the broadcast-cancel notice. It swaps bcstEpisode for
    /// bcstEpisodeEnd, so InitUI later shows the main panel. It then starts the bcstStoryEnd row of
    /// the next episode using that row's own filePath.
    /// </summary>
    void OpenPuChoiceBcstNoticeCallBack (object o) {
        PDataBase.RemoveBoolKey(PDataBoolKey.bcstEpisode);
        PDataBase.AddBoolKey(PDataBoolKey.bcstEpisodeEnd);

        var storyInfo = StoryInfoTable.GetTable(PData.CurEpisode+1, StoryInfoTable.Type.bcstStoryEnd).ElementAt(0);
        DialogManager.SetStory(StoryInfoTable.Type.bcstStoryEnd, ChrList.김해성, 0, storyInfo.filePath);
        Scene_story.entryType = StoryEntryType.none;
        UIManager.LoadLevel (BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.story, UIManager.Scene.none);
    }

    /// <summary>
    /// Dispatches on the clicked object's name, and a name with no branch does nothing. Most
    /// branches set entryType to none and replace this scene with the story scene.
    /// </summary>
    void OnClick (GameObject gui) {
        
        if (gui.name == string.Empty)
            return;
        
        if (gui.name == "goStory") {
            // Starts the next episode with the type of its first story row.
            var storyInfo = StoryInfoTable.GetTable(PData.CurEpisode+1).ElementAt(0);
            DialogManager.SetStory((StoryInfoTable.Type)storyInfo.type, ChrList.김해성, 0);
            Scene_story.entryType = StoryEntryType.none;
            UIManager.LoadLevel (BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.story, UIManager.Scene.none);
        }

        else if (gui.name == "goDate") {
            // No SetStory call here, so the story scene starts with whatever DialogManager was
            // last given.
            Scene_story.entryType = StoryEntryType.none;
            UIManager.LoadLevel (BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.story, UIManager.Scene.none);
        }

        else if (gui.name == "goBcst") {
            // Opens the broadcast choice popup and works on its first child. The cancel-text label
            // sits three levels down under that child's third child.
            GameObject go = UIManager.OpenPu("Panel_puChoiceBcst").transform.GetChild(0).gameObject;

            go.transform.Find("puTip").gameObject.SetActive(true);
            go.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.bcstCancel, 0);

        }

        else if (gui.name == "puChoiceBcst_cancel") {
            // Closes the choice popup before opening the two-button confirmation, so only one
            // popup is up at a time.
            UIManager.ClosePu ();

            PrinoToSingletonGameObject<UIFramework>.Instance.OpenPopup(StringTable.GetMent(StringTableType.puChoiceBcst_callback, 0), StringTable.GetMent(StringTableType.alreadyOpenOfferwall, 1), UIFramework.ButtonType.two, OpenPuChoiceBcstNoticeCallBack);
        }

        else if (gui.name == "puChoiceBcst_select") {
            // Tells the bcst scene to open in story mode before loading it.
            Scene_bcst.story = true;
            UIManager.LoadLevel (BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.bcst, UIManager.Scene.none);
        }

        else if (gui.name == "goRoom") {
            // Scene_story.sceneStoryFlagNo marks the entry kind: 1 for goRoom, 3 for goRoomS, 2
            // for goLocker. The story number is copied and then cleared so a later cover visit
            // does not reuse it.
            Scene_story.sceneStoryFlagNo = 1;

            Scene_story.roomStoryNo = roomStoryNo;
            roomStoryNo = 0;

            Scene_story.entryType = StoryEntryType.none;
            UIManager.LoadLevel (BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.story, UIManager.Scene.none);
        }

        else if (gui.name == "goRoomS") {
            Scene_story.sceneStoryFlagNo = 3;

            Scene_story.roomStoryNo = roomStoryNo;
            roomStoryNo = 0;

            Scene_story.entryType = StoryEntryType.none;
            UIManager.LoadLevel (BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.story, UIManager.Scene.none);
        }

        else if (gui.name == "goLocker") {
            Scene_story.sceneStoryFlagNo = 2;

            Scene_story.lockerStoryNo = lockerStoryNo;
            lockerStoryNo = 0;

            Scene_story.entryType = StoryEntryType.none;
            UIManager.LoadLevel (BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.story, UIManager.Scene.none);
        }

        else if (gui.name == "goEndingN") {
            DialogManager.SetStory(StoryInfoTable.Type.endingN, ChrList.김해성, 0);

            Scene_story.entryType = StoryEntryType.none;
            UIManager.LoadLevel (BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.story, UIManager.Scene.none);
        }

        else if (gui.name == "goEndingH") {
            // endingHBoyNo becomes a ChrList by its numeric value, so boy indices must line up
            // with that enum's order.
            DialogManager.SetStory(StoryInfoTable.Type.endingH, (ChrList)endingHBoyNo, 0);

            Scene_story.entryType = StoryEntryType.none;
            UIManager.LoadLevel (BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.story, UIManager.Scene.none);
        }

        else if (gui.name == "puUnityN") {
            UIManagerBase<UIManager>.SetActiveChild("Panel_puUnityN", true, 0);
        }

        else if (gui.name == "cancelPuUnityN") {
            UIManagerBase<UIManager>.SetActiveChild("Panel_puUnityN", false, 0);
        }

        else if (gui.name == "goUnityS") {
            // If the unity wear check fails, the wear popup opens and the scene stays on the
            // cover.
            if (!PDataBase.CheckUintyWear()) {
                UIManager.OpenPu("Panel_puUnityWear");
            }
            else {
                DialogManager.SetStory(StoryInfoTable.Type.unityS, ChrList.김해성, 0, "Story_4_special");

                Scene_story.entryType = StoryEntryType.none;
                UIManager.LoadLevel (BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.story, UIManager.Scene.none);
            }
        }

        else if (gui.name == "goUnityN") {

            // Hides the unityN popup before leaving and starts the "Story_4_normal" file.
            UIManagerBase<UIManager>.SetActiveChild("Panel_puUnityN", false, 0);

            DialogManager.SetStory(StoryInfoTable.Type.unityN, ChrList.김해성, 0, "Story_4_normal");

            Scene_story.entryType = StoryEntryType.none;
            UIManager.LoadLevel (BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.story, UIManager.Scene.none);
        }
    }


    /// <summary>
    /// Only logs the name of the object being dragged over.
    /// </summary>
    void OnDragOver (GameObject gui) {
        Debug.Log("gui.name : " + gui.name);
    }
}
