/*
 * Drives the date-selection scene for the current episode. Start runs Init, which derives dateType
 * from the next story entry and plays matching music, then InitUI, which sets panel visibility,
 * places one date item per eligible boy in the grid and records each boy's date slot in
 * dateCountDic. Init must run first because InitUI reads dateType. Clicking an item stores the boy
 * in chrIdx, curGoBoy and curItemCouple, which the goDate, buyItem and OpenPreview handlers then
 * read. OpenPreview is attached to UIManager.sDateVideoAdAct only while the component is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using FenbeNia;

public partial class Scene_date : MonoBehaviour
{
    Scene_date.State state;
    private int _idx;
    /// <summary>
    /// Index of the selected boy into PData.boy, parsed from the clicked item's name; OpenPreview,
    /// goDate and buyItem all use the last value set by an item click.
    /// </summary>
    private int chrIdx;
    /// <summary>
    /// Item the player last clicked; buyItem hides its lock marker after a successful purchase.
    /// </summary>
    private GameObject curGoBoy;
    /// <summary>
    /// Couple outfit of the selected boy: couple0 on episode 10, couple1 on any other episode.
    /// </summary>
    private XMLTable.BoyItemTable curItemCouple;
    public GameObject puSkip;

    void Start()
    {
        Init();
        InitUI();
    }

    void OnEnable()
    {
        // Attached here and detached in OnDisable, so a preview can open only while this scene is
        // enabled.
        UIManager.sDateVideoAdAct += OpenPreview;
    }

    void OnDisable()
    {
        UIManager.sDateVideoAdAct -= OpenPreview;
    }

    private int dateType;
    /// <summary>
    /// Indexed by dateType, so entry 0 plays for type 1 stories and entry 1 for type 2 stories.
    /// </summary>
    private string[] soundMap = { "bg_ndate_page", "bg_sdate_page" };

    void Init()
    {
        // Story tables are keyed by CurEpisode + 1; subtracting one turns the first entry's type
        // into a zero-based index, so only types 1 and 2 fit inside soundMap.
        dateType = (XMLTable.StoryInfoTable.GetTable(PData.CurEpisode + 1).ElementAt(0).type - 1);
        UIManager.Instance.AudioPlayMusic(soundMap[dateType]);
    }

    void InitUI()
    {
        PDataBase.UpdateWealthInfo();

        // Episodes 10 and 23 are the only ones whose items check couple ownership below, and only
        // they show the top panel.
        if (PData.CurEpisode == 10 || PData.CurEpisode == 23)
        {
            UIManager.SetActiveChild("Panel_top", true);
        }
        else
        {
            UIManager.SetActiveChild("Panel_top", false);
        }
        // The skip button is hidden on episodes 5, 14, 17 and 20 and shown on every other episode.
        if (
            PData.CurEpisode == 5 ||
            PData.CurEpisode == 14 ||
            PData.CurEpisode == 17 ||
            PData.CurEpisode == 20
            )
        {
            puSkip.SetActive(false);
        }
        else
        {
            puSkip.SetActive(true);
        }
        GameObject.Find("lblBack").GetComponent<UILabel>().text = Constants.colorPreset[2] + XMLTable.StoryInfoTable.GetTable(PData.CurEpisode + 1).ElementAt(0).title;

        // Type-0 dates hide the tip; other types show it with the special-date text.
        if (dateType == 0)
        {
            GameObject.Find("tip").SetActive(false);
        }
        else
        {
            var tip = GameObject.Find("tip");
            tip.SetActive(true);
            tip.GetComponentInChildren<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.date_sDate);
        }

        // Rebuilt from scratch so that Add below never meets a key left from an earlier call.
        dateCountDic.Clear();

        var grid = GameObject.Find("GridItemDate").transform;
        // For each boy, the first position j in DateType equal to CurEpisode + 1 picks grid slot
        // DateIdx[j]; e.g. DateType {3, 11} on CurEpisode 10 gives j = 1, the item goes under slot
        // DateIdx[1], and dateCountDic gets boy → 1. Boys with no match get no item.
        for (int i = 0; i < PData.boy.Length; i++)
        {
            for (int j = 0; j < PData.boy[i].tbl.DateType.Length; j++)
            {
                if (PData.boy[i].tbl.DateType[j] == PData.CurEpisode + 1)
                {
                    var go = NGUITools.AddChild(grid.GetChild(PData.boy[i].tbl.DateIdx[j]).GetChild(1).gameObject, UIManager.LoadAsset<GameObject>("prefab/", "itemDate"));
                    // Appending the boy index lets OnClick recover it later by stripping the text
                    // up to "itemDate(Clone)".
                    go.name += i;
                    go.transform.localScale = new Vector2(0.85f, 0.85f);
                    go.GetComponentInChildren<UISprite>().spriteName = PData.boy[i].tbl.imgBustDate;
                    // The first grandchild is a lock marker, shown when the boy's couple item for
                    // this episode (couple0 on 10, couple1 on 23) is not owned.
                    if (PData.CurEpisode == 10 && !PDataBase.items.Contains(PData.boy[i].GetItem(Enums.BoyItemType.couple0).id))
                    {
                        go.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                    }
                    else if (PData.CurEpisode == 23 && !PDataBase.items.Contains(PData.boy[i].GetItem(Enums.BoyItemType.couple1).id))
                    {
                        go.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                    }
                    dateCountDic.Add(i, j);

                    // Stops at the first match so each boy gets one item and one dictionary key.
                    break;
                }
            }
        }

        GameObject.Find("lblGirlMent").GetComponent<UILabel>().text = XMLTable.StringTable.GetMentRandom(Enums.StringTableType.date_girlMent);
        GameObject.Find("sp2dDateS").SetActive((dateType != 0) ? true : false);

    }

    void OpenPreview()
    {
        // The popup's first child is the panel whose second child holds the preview sprite.
        var panel = (UIManager.OpenPu("Panel_puPreview").transform.GetChild(0)).gameObject;
        // The format gets 1 on episode 10 and 2 otherwise, plus the boy's name.
        Lumi.SetTextUILabel("puPreview_lbl", string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.date_sDatePuPreview), (PData.CurEpisode == 10) ? 1 : 2, PData.boy[chrIdx].tbl.nameKo));
        // Starts at 1 so every episode other than 23 uses preview set 1.
        int episode = 1;
        if (PData.CurEpisode == 10)
            episode = 1;
        else if (PData.CurEpisode == 23)
            episode = 2;
        // Builds the asset name from the set number and a one-based boy number, e.g. episode 23
        // with chrIdx 2 gives preview_sd_2_3.
        string file = string.Format("preview_sd_{0}_{1}", episode, chrIdx + 1);
        panel.transform.GetChild(1).GetChild(0).GetComponent<UI2DSprite>().sprite2D = UIManager.LoadAsset<Sprite>(string.Empty, file, true, "preview");
        var t = GameObject.Find("puPreviewTable");
        // Scroll position is reset and old labels destroyed so repeated opens start at the top
        // without stacking rows.
        t.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0f, 0f, false);
        t.transform.DestroyChildren();
        var data = XMLTableManager.Load<XMLTable.StoryTable>("story/" + XMLTable.StoryInfoTable.GetTable(PData.CurEpisode + 1, (Enums.ChrList)chrIdx).ElementAt(0).filePath);
        // Reads story rows SDatePreviewStart[k] through SDatePreviewEnd[k] inclusive, k being 0 on
        // episode 10 and 1 otherwise; start 4 and end 6 give rows 4, 5 and 6.
        for (int i = PData.boy[chrIdx].tbl.SDatePreviewStart[(PData.CurEpisode == 10) ? 0 : 1]; i < PData.boy[chrIdx].tbl.SDatePreviewEnd[(PData.CurEpisode == 10) ? 0 : 1] + 1; i++)
        {
            var tbl = data.ElementAt(i);
            // Each row adds two labels, speaker name then line, so three rows yield six labels.
            t.AddChild(UIManager.LoadAsset<GameObject>("prefab/", "LabelPreview")).GetComponent<UILabel>().text = DialogManager.ReplaceString(tbl.name);
            t.AddChild(UIManager.LoadAsset<GameObject>("prefab/", "LabelPreview")).GetComponent<UILabel>().text = DialogManager.ReplaceString(tbl.line0);
        }
        // Lays out the new labels only after all are added.
        t.GetComponent<UITable>().Reposition();
    }

    private void OnClick(GameObject gui)
    {
        if (gui.name == string.Empty) { }

        else if (gui.name == "back")
        {
            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POP);
        }
        else if (gui.name == "puSkip")
        {
            UIManager.OpenPu("Panel_puSkip");
        }
        else if (gui.name == "skip")
        {
            // Advances the episode before leaving so the skipped date is not offered again on
            // return.
            PData.CurEpisode++;
            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POP);
        }
        else if (gui.name == "goDate")
        {
            // Uses the story-info entry for the next episode and the selected boy; its type and
            // first character start the dialog.
            var data = XMLTable.StoryInfoTable.GetTable(PData.CurEpisode + 1, (Enums.ChrList)chrIdx).ElementAt(0);
            DialogManager.SetStory((XMLTable.StoryInfoTable.Type)data.type, (Enums.ChrList)data.chr0, 0);

            // 장착 커플의상 세트 변경
            if (PData.CurEpisode == 10 || PData.CurEpisode == 23)
            {
                // Player parts go back to default first, then each boy wearing a couple item, so
                // only the chosen couple outfit is on afterwards.
                PData.Item.SetDefaultPartsItem();
                foreach (Enums.ChrList enumItem in System.Enum.GetValues(typeof(Enums.ChrList)))
                {
                    // Single requires exactly one item table entry whose id matches the boy's
                    // first equipped item, and throws otherwise.
                    var type = PData.boy[(int)enumItem].tblItem.Single(t => { return t.id == PData.ChrItem[(int)enumItem][0]; }).type;
                    // A boy wearing a couple item is put back to his default item.
                    if (type == (int)Enums.BoyItemType.couple0 || type == (int)Enums.BoyItemType.couple1)
                        PData.Item.SetDefaultChrItem(enumItem);
                }
                // Looks up the selected couple item's id in the boy item table and equips it as
                // the couple outfit after every couple item was cleared above.
                var itemTbl = XMLTable.ItemTable.GetTableFromId<XMLTable.BoyItemTable>(Enums.Table.boyItem, curItemCouple.id);
                PData.Item.SetCouple(itemTbl);
            }

            // Replaces this scene with the cover scene, where the story set above begins.
            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.cover);

        }
        else if (gui.name == "buyItem")
        {
            UIManager.ClosePu();

            // 게임재화 체크 및 충전팝업열림
            var wealthInfo = this.curItemCouple.Price;
            // Returns before any lock marker, outfit or purchase change when the price check does
            // not succeed.
            if (FenbeNia.WealthInfo.CheckWealth(wealthInfo, true, UIManager.OpenChargePuCallback) != FenbeNia.WealthInfo.ErrorCode.S_OK)
                return;

            // Hides the lock marker on the item that opened this purchase.
            curGoBoy.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);

            // SD Dressup 게임재화 처리
            PData.Item.SetDefaultPartsItem();
            // As in goDate, each boy wearing a couple item returns to his default before the new
            // item is bought.
            foreach (Enums.ChrList enumItem in System.Enum.GetValues(typeof(Enums.ChrList)))
            {
                var type = PData.boy[(int)enumItem].tblItem.Single(t => { return t.id == PData.ChrItem[(int)enumItem][0]; }).type;
                if (type == (int)Enums.BoyItemType.couple0 || type == (int)Enums.BoyItemType.couple1)
                    PData.Item.SetDefaultChrItem(enumItem);
            }
            // The same id is also looked up in the player item table and bought as a player part.
            var tblPlayerParts = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, this.curItemCouple.id);
            PData.Item.BuyPartsItem(tblPlayerParts);

            // Equips the bought item on the boy given by its own boyIdx and type.
            PData.Item.SetChrItem((Enums.ChrList)curItemCouple.boyIdx, (Enums.BoyItemType)curItemCouple.type, curItemCouple.id);
            UIManager.SendRetention(curItemCouple.name);

            var boyTbl = this.curItemCouple;
            UIManager.Instance.OpenSnsShare(2,
                                            3,
                                            null,
                                            boyTbl);          
        }
        else if (gui.name != string.Empty)
        {
            // Item clones carry the boy index after "itemDate(Clone)"; other named objects fall
            // through with no action.
            if (gui.name.Contains("itemDate(Clone)"))
            {
                this.curGoBoy = gui;

                chrIdx = Lumi.StringRemove0UptoWord(gui.name, "itemDate(Clone)");
                curItemCouple = (PData.CurEpisode == 10)
                    ? PData.boy[chrIdx].GetItem(Enums.BoyItemType.couple0)
                    : PData.boy[chrIdx].GetItem(Enums.BoyItemType.couple1);

                // 충분대화에서 커플의상 결재유도
                if (dateType == 1 && !PDataBase.items.Contains(curItemCouple.id))
                {
                    // Reached when a type-1 date's couple item is unowned: the purchase popup
                    // opens and the method returns before the go-date popup.
                    var info = UIManager.OpenPu("Panel_puBuyCouple").GetComponentInChildren<ItemCouple>();
                    info.UpdateUI(curItemCouple);
                    info.DisableBtn();
                    Lumi.SetTextUILabel("puBuyCouple_lbl", string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.date_sDatePuBuyDress), PData.boy[chrIdx].tbl.nameKo, curItemCouple.name));

                    PDataBase.UpdateWealthInfo();
                    return;
                }
                UIManager.OpenPu("Panel_puGoDate");
                GameObject.Find("puGoDate_sp").GetComponent<UISprite>().spriteName = PData.boy[chrIdx].tbl.imgBustDate;
                string s = string.Empty;
                // Message variant 0 serves type-0 dates and variant 2 serves type-1 dates; any
                // other dateType leaves the label empty.
                if (dateType == 0)
                {
                    s = string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.date_puBoy, 0), PData.boy[chrIdx].tbl.nameKo);
                }
                else if (dateType == 1)
                {
                    s = string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.date_puBoy, 2), PData.boy[chrIdx].tbl.nameKo);
                }
                GameObject.Find("puGoDate_lbl").GetComponent<UILabel>().text = s;
                // dateCountDic has this boy because only boys given an item in InitUI have a
                // clickable item; its value picks the matching DateMent entry.
                GameObject.Find("puGoDate_lblMent").GetComponent<UILabel>().text = Constants.colorPreset[4] + PData.boy[chrIdx].tbl.DateMent[dateCountDic[chrIdx]];
            }
        }
    }

    /// <summary>
    /// Maps a boy index to his position in the DateType, DateIdx and DateMent arrays for the
    /// current episode.
    /// </summary>
    private Dictionary<int, int> dateCountDic = new Dictionary<int, int>();

    private void OnDragOver(GameObject gui)
    {
        Debug.Log("gui.name : " + gui.name);
    }
}
