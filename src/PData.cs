/*
 * Keeps the player's progress as static state saved with ES2. The static constructor calls Init,
 * which loads each value from its ES2 key or uses a fallback, and each public setter saves its new
 * value under that key at once. Counters are held as strings and parsed on every read, and CP and
 * GP are capped from the constants table. NewGame deletes some keys and reloads. BuyInappPackage
 * grants a package's contents through the nested Item helpers, refreshes any lobby objects it
 * finds, then asks CloudDataManager to save.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using FenbeNia;

public class PData : PDataBase
{
    /// <summary>
    /// Runs once, before PData is first used. Creating a PDataBase instance first makes that type
    /// initialize before Init loads fields the rest of this class reads.
    /// </summary>
    static PData()
    {
        new PDataBase();
		// In a static constructor GetCurrentMethod reports ".cctor", so the warning shows when
		// PData's type initialization happens.
		Debug.LogWarning("[ PrinoTo F/W Log ] "
			+ System.Reflection.MethodInfo.GetCurrentMethod().Name + " "
			+ System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        Init();
    }

    public PData()
    {
    }

    private static int lobbyIdx;

    /// <summary>
    /// The lobby index is -1 when nothing is saved. BuyInappPackage treats -1 as the case that
    /// refreshes the set and player item lists rather than the boy list.
    /// </summary>
    public static int LobbyIdx
    {
        get
        {
            return lobbyIdx;
        }
        set
        {
            lobbyIdx = value;
            ES2.Save(lobbyIdx, ES2ID_pData_lobbyIdx);
        }
    }

    static string curEpisode; // 현재 에피소드
    public static int CurEpisode
    {
        // The string is parsed on every read, so a saved value that is not an integer string
        // throws FormatException here.
        get { return int.Parse(PData.curEpisode); }
        set
        {
            curEpisode = value.ToString();
            ES2.Save(curEpisode, DataKey.ES2ID_pData_curEpisode);
        }
    }

    static string cp; // 소유 cp
    public static int CP
    {
        get { return  int.Parse(PData.cp); }
        set {
            cp = value.ToString();
            // The value is clamped to maxCp before saving. With a cap of 999, setting 1200 stores
            // "999" and setting 500 stores "500". Because CP += x goes through this setter,
            // additions stop at the cap.
            if(int.Parse(cp) >= XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxCp, 0).Value)
            {
                cp = XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxCp, 0).Value.ToString();
            }
            ES2.Save(cp, DataKey.ES2ID_pData_cp);
        }
    }

    static string gp; // 소유 gp
    public static int GP
    {
        get { return int.Parse(PData.gp); }
        set
        {
            gp = value.ToString();
            // Same clamping as CP, but against maxGp.
            if (int.Parse(gp) >= XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxGp, 0).Value)
            {
                gp = XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxGp, 0).Value.ToString();
            }
            ES2.Save(gp, DataKey.ES2ID_pData_gp);
        }
    }

    static string mileage; // mileage
    public static int Mileage
    {
        get { return int.Parse(mileage); }
        set
        {
            mileage = value.ToString();
            ES2.Save(mileage, DataKey.ES2ID_pData_mileage);
        }
    }

    static string roomFree; // treasure free
    public static int RoomFree
    {
        get { return int.Parse(roomFree); }
        set
        {
            roomFree = value.ToString();
            ES2.Save(roomFree, DataKey.ES2ID_pDataBase_roomFree);
        }
    }


    static string mileageGacha; // mileageGacha
    public static int MileageGacha
    {
        get { return int.Parse(mileageGacha); }
        set
        {
            mileageGacha = value.ToString();
            ES2.Save(mileageGacha, DataKey.ES2ID_pDataBase_mileageGacha);
        }
    }

    /// <summary>
    /// Holds one record per character; InitES2 creates six when nothing is saved. Other code
    /// indexes it with an Enums.ChrList value cast to int.
    /// </summary>
    public static GameData.Boy[] boy { get; private set; }

    /// <summary>
    /// One wrapper per boy, holding ids as strings. Element 0 is the outfit and element 1 the
    /// accessory, where "-1" means no accessory (see Item.SetChrItem).
    /// </summary>
    static List<ArrayWrapper> chrItem;
    public static List<int[]> ChrItem
    {
        // Builds a fresh list of new two-int arrays on each call, so changing the result leaves
        // the stored wrappers untouched. Changes must go through Item.SetChrItem or
        // Item.SetDefaultChrItem.
        get { return new List<int[]> (chrItem.ConvertAll(x => new int[] { int.Parse(x.array[0]), int.Parse(x.array[1]) } )); }
    }

    static bool freeGacha;
    public static bool FreeGacha
    {
        get { return freeGacha; }
        set
        {
            freeGacha = value;
            ES2.Save(freeGacha, DataKey.ES2ID_pData_freeGacha);
        }
    }

    public static void Init()
    {
        InitES2();
    }

    /// <summary>
    /// Loads each field from its ES2 key when present. Otherwise it falls back to -1 for the lobby
    /// index, "0" for the string counters, six new boys and a fresh outfit list. freeGacha has no
    /// fallback: when its key is absent the field keeps what it already held, which is false on
    /// first load.
    /// </summary>
    public static void InitES2()
    {
		if (ES2.Exists(ES2ID_pData_lobbyIdx))
			lobbyIdx = ES2.Load<int>(ES2ID_pData_lobbyIdx);
		else
			lobbyIdx = -1;

        if (ES2.Exists(DataKey.ES2ID_pData_curEpisode))
            curEpisode = ES2.Load<string>(DataKey.ES2ID_pData_curEpisode);
        else
            curEpisode = "0";

        if (ES2.Exists(DataKey.ES2ID_pData_cp))
            cp = ES2.Load<string>(DataKey.ES2ID_pData_cp);
        else
            cp = "0";

        if (ES2.Exists(DataKey.ES2ID_pData_gp))
            gp = ES2.Load<string>(DataKey.ES2ID_pData_gp);
        else
            gp = "0";

		if (ES2.Exists(DataKey.ES2ID_pDataBase_roomFree))
			roomFree = ES2.Load<string>(DataKey.ES2ID_pDataBase_roomFree);
		else
			roomFree = "0";

        if (ES2.Exists(DataKey.ES2ID_pDataBase_mileageGacha))
            mileageGacha = ES2.Load<string>(DataKey.ES2ID_pDataBase_mileageGacha);
        else
            mileageGacha = "0";

        if (ES2.Exists(DataKey.ES2ID_pData_mileage))
            mileage = ES2.Load<string>(DataKey.ES2ID_pData_mileage);
        else
            mileage = "0";


        if (ES2.Exists(DataKey.ES2ID_pData_chr))
        {
            boy = ES2.LoadArray<GameData.Boy>(DataKey.ES2ID_pData_chr);
        }
        else
        {
            // Each new boy is built with its own index, 0 to 5.
            boy = new GameData.Boy[6];
            for (int i = 0; i < boy.Length; i++)
            {
                boy[i] = new GameData.Boy(i);
            }
        }

        // The default outfit branch calls InitItem on each boy, so this block must come after boy
        // is loaded. Its loop count follows boy.Length.
        if (ES2.Exists(DataKey.ES2ID_pData_chrParts))
        {
            chrItem = ES2.LoadList<ArrayWrapper>(DataKey.ES2ID_pData_chrParts);
        }
        else
        {
            chrItem = new List<ArrayWrapper>();
            for (int i = 0; i < boy.Length; i++)
            {
                boy[i].InitItem();
                // Each boy's item ids become strings wrapped in one ArrayWrapper, in boy order, so
                // chrItem[i] matches boy[i].
                chrItem.Add(ArrayWrapper.Create(Array.ConvertAll(boy[i].item, x => x.ToString())));
            }
        }

        if(ES2.Exists(DataKey.ES2ID_pData_freeGacha))
        {
            freeGacha = ES2.Load<bool>(DataKey.ES2ID_pData_freeGacha);
        }
    }

    /// <summary>
    /// Deletes only the bool, lobby index, episode, integer and story-choice keys, so InitES2 gives
    /// those their fallbacks. The cp, gp, mileage, boy and outfit keys stay in place and reload
    /// with their saved values.
    /// </summary>
    public static void NewGame()
    {
        IsClearProlog = false;

        ES2.Delete(DataKey.ES2ID_pDataBase_bool);
        ES2.Delete(ES2ID_pData_lobbyIdx);
        ES2.Delete(DataKey.ES2ID_pData_curEpisode);
        ES2.Delete(DataKey.ES2ID_pDataBase_integer);
        ES2.Delete(DataKey.ES2ID_story_choice);

        
        foreach (Enums.ChrList chrIdx in Enum.GetValues(typeof(Enums.ChrList)))
        {
            // Fp2's setter saves the boy array, so the cleared points are what the reload below
            // reads back.
            boy[(int)chrIdx].Fp2 = 0;
        }

        PDataBase.Init();
        InitES2();
    }

    /// <summary>
    /// Saves the whole boy array under the chr key, which InitES2 reads back.
    /// </summary>
    public static void SaveBoy()
    {
        ES2.Save(boy, DataKey.ES2ID_pData_chr);
    }

    #region buyPackage

    /// <summary>
    /// Grants the contents of the bought package after the base handling. alertFlag only decides
    /// whether a reward notice is shown. An SKU matched by no case still reaches the cloud save at
    /// the end.
    /// </summary>
    public static void BuyInappPackage(Enums.SKU sku, bool alertFlag = false)
    {
        PDataBase.BuyInappPackage(sku);

        switch (sku)
        {
            case Enums.SKU.thevoice_gold_pk_premium:
                { // 프리미엄
                    // Buying set 29 through BuyPartsItem records and wears its pieces in saved
                    // data. The loop below then updates the on-screen player model, skipping rows
                    // of type 5.
                    XMLTable.PlayerPartsTable tbl = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, 29);
                    Item.BuyPartsItem(tbl);

                    // 모든옷으로 입기
                    var players = from t in XMLTableManager.table[Enums.Table.playerItem].OfType<XMLTable.PlayerPartsTable>()
                                  where t.setId == 29 && t.type != 5
                                  select t;
                    foreach (XMLTable.PlayerPartsTable player in players) 
                    {
                        if (GameObject.Find("player(Clone)") != null)
                        {                            
                            GameObject.Find("player(Clone)").GetComponent<UI_Player>().SetParts((UI_Player.PartsType)player.parts, player.imgBody, player.extraHair);
                        }
                        // This runs once per matching row, not once per purchase.
                        UpdateMission(Enums.MissionType.dress);
                    }     
                    
                    // Both additions go through the capped CP and GP setters.
                    CP += tbl.Cp;
                    GP += tbl.Gp;

                    foreach (Enums.ChrList chrIdx in Enum.GetValues(typeof(Enums.ChrList))) 
                    {   // 남자애들
                        // Single throws unless the boy has exactly one item row of type 2. That
                        // row is bought and passed to the accessory slot.
                        XMLTable.BoyItemTable boyItem = boy[(int)chrIdx].tblItem.Single(t => t.type == 2);

                        Item.BuyItem(boyItem.id);
                        Item.SetChrItem((Enums.ChrList)boyItem.boyIdx, Enums.BoyItemType.acc, boyItem.id);

                        if (GameObject.Find("chr(Clone)") != null)
                        {
                            GameObject.Find("chr(Clone)").GetComponentInChildren<UI_Chr>().Init(LobbyIdx);
                        }

                        // Each boy's Fp rises by the package's Cp plus that accessory's Fp. For
                        // example, with tbl.Cp 10 and boyItem.Fp 5 it goes up by 15.
                        boy[(int)chrIdx].Fp += tbl.Cp + boyItem.Fp;
                    }

                    // The lobby is refreshed only when a Scene_lobby exists. At index -1 the set
                    // list, player list and CP slider are refreshed; at any other index the boy
                    // list is.
                    if(GameObject.FindObjectOfType<Scene_lobby>())
                    {
                        if (LobbyIdx == -1)
                        {
                            // 타입별
                            GameObject.FindObjectOfType<Scene_lobby>().UpdateUi_ItemSet();
                            GameObject.FindObjectOfType<Scene_lobby>().UpdateUi_ItemPlayer(-1);
                            GameObject.FindObjectOfType<Scene_lobby>().ViewSliderCp();
                        }
                        else
                        {
                            GameObject.FindObjectOfType<Scene_lobby>().UpdateUi_ItemBoy();
                        }
                        GameObject.FindObjectOfType<Scene_lobby>().CheckRoomExclamationBtn();
                    }

                    // Each id in Constants.premiumPackageVoice is recorded as owned, and the list
                    // is saved per id.
                    foreach(int itemId in Constants.premiumPackageVoice)
                    {
                        PData.Item.GetItem(itemId);
                    }
                    if (alertFlag)
                        PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.tiemEventReward, 0), XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium1_txt, 0)));

                    // The SNS share opens with 0 for this package and 3 for the all-dress package.
                    PrinoToSingletonNewGameObject<UIManager>.Instance.OpenSnsShare(0, 0, tbl, null);

                }
                break;
            case Enums.SKU.thevoice_gold_pk_alldress:
                {
                    // Set 24 is bought the same way, but the model update below skips rows of type
                    // 4 rather than type 5.
                    XMLTable.PlayerPartsTable tbl = XMLTable.ItemTable.GetTableFromId <XMLTable.PlayerPartsTable>(Enums.Table.playerItem, 24);
                    Item.BuyPartsItem(tbl);

                    CP += tbl.Cp;
                    GP += tbl.Gp;

                    // 타입별


                    var players = from t in XMLTableManager.table[Enums.Table.playerItem].OfType<XMLTable.PlayerPartsTable>()
                                  where t.setId == 24                                  
                                  select t;
                    foreach (XMLTable.PlayerPartsTable player in players)
                    {
                        if (player.type != 4) // 옷일때만 유저 변경
                        {
                            if (GameObject.Find("player(Clone)") != null)
                            {
                                GameObject.Find("player(Clone)").GetComponent<UI_Player>().SetParts((UI_Player.PartsType)player.parts, player.imgBody, player.extraHair);
                            }
                        }                            
                    }

                    // The loop runs ids.Length times, which is six, and i indexes boy directly.
                    // Each boy's single type 1 item is bought and worn in the slot its type gives.
                    int[] ids = new int[]{ 101, 108, 115, 122, 129, 136 };
                    for (int i = 0; i < ids.Length; i++)    // 남자애들
                    {
                        XMLTable.BoyItemTable boyItem = boy[i].tblItem.Single(t => t.type == 1);

                        Item.BuyItem(boyItem.id);
                        Item.SetChrItem((Enums.ChrList)boyItem.boyIdx, (Enums.BoyItemType)boyItem.type, boyItem.id);

                        // Only the item's own Fp is added here, not the package Cp as in the
                        // premium case.
                        boy[i].Fp += boyItem.Fp;
                    }

                    foreach (Enums.ChrList chrIdx in Enum.GetValues(typeof(Enums.ChrList)))
                    {
                        // One hint item per Enums.ChrList member, found by the boy's index, is
                        // recorded as owned.
                        XMLTable.ItemTable itemTable = XMLTable.ItemTable.GetItemInfo(XMLTable.ItemTable.Type.hint, (int)chrIdx);
                        Item.BuyItem(itemTable.id);
                    }

                    if (alertFlag)
                        PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.tiemEventReward, 0), XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium2_txt, 0)));

                    if (GameObject.FindObjectOfType<Scene_lobby>())
                    {
                        if (LobbyIdx == -1)
                        {
                            // 타입별
                            GameObject.FindObjectOfType<Scene_lobby>().UpdateUi_ItemSet();
                            GameObject.FindObjectOfType<Scene_lobby>().UpdateUi_ItemPlayer(-1);
                            GameObject.FindObjectOfType<Scene_lobby>().ViewSliderCp();
                        }
                        else
                        {
                            if (GameObject.Find("chr(Clone)") != null)
                            {
                                GameObject.Find("chr(Clone)").GetComponentInChildren<UI_Chr>().Init(LobbyIdx);
                            }
                            GameObject.FindObjectOfType<Scene_lobby>().UpdateUi_ItemBoy();
                        }
                    }

                    PDataBase.UpdateMission(Enums.MissionType.uniform);
                    PrinoToSingletonNewGameObject<UIManager>.Instance.OpenSnsShare(3, 0, tbl, null);

                }
                break;
            case Enums.SKU.thevoice_gold_pk_ticket:
                
                if (alertFlag)
                    PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.tiemEventReward, 0), XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium4_txt, 0)));  
                // The ticket and gold packages only add wealth and grant no items.
                PDataBase.AddWealth(80, WealthInfo.Type.gacha, true);
                break;
            case Enums.SKU.thevoice_gold_pk_gold:

                if (alertFlag)
                    PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.tiemEventReward, 0), XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium3_txt, 0)));

                PDataBase.AddWealth(75000, WealthInfo.Type.cash, false);
                break;
        }

        // This runs for every SKU, including one matched by no case above.
        CloudDataManager.Instance.TryCloudSave();
    }

    #endregion

    /// <summary>
    /// Static helpers over the owned item list, the player's worn parts and the boys' outfit
    /// wrappers. Each change is saved to ES2 straight away.
    /// </summary>
    public class Item
    {

        /// <summary>
        /// An id is added only once, but the list is saved on every call, so a repeated id still
        /// rewrites the key.
        /// </summary>
        public static void GetItem(int id)
        {
            if (!PDataBase.items.Contains(id)) //갖고 있으면 무시
            {
                PDataBase.items.Add(id);
            }

            ES2.Save<int>(PDataBase.items, DataKey.ES2ID_pDataBase_items);
        }

    /// <summary>
    /// Turns a table type and index into an item id before checking whether it is owned.
    /// </summary>
    static public bool Contains(XMLTable.ItemTable.Type type, int idx)
    {
        return items.Contains(XMLTable.ItemTable.GetItemInfo(type, idx).id);
    }

    public static void BuyItem(int id)
    {
        GetItem(id);
    }

    public static void BuyPartsItem(int id)
    {
        BuyPartsItem(XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, id));
    }

    /// <summary>
    /// Records ownership by row type. Types 4 and 5 add every row with the same setId and wear each
    /// piece that is not itself of type 4 or 5. Types 6 and 7 add and wear every row of the set.
    /// Any other type adds and wears just that piece. The list is saved once, after whichever
    /// branch ran.
    /// </summary>
    public static void BuyPartsItem(XMLTable.PlayerPartsTable tbl)
    {
        // set 단위 추가
        if (tbl.type == 4 || tbl.type == 5)
        { // set
            var sets = from t in XMLTableManager.table[Enums.Table.playerItem].OfType<XMLTable.PlayerPartsTable>()
                       where t.setId == tbl.setId
                       select t;
            foreach (XMLTable.PlayerPartsTable set in sets)
            {
                if (!PDataBase.items.Contains(set.id))
                {
                    PDataBase.items.Add(set.id);
                }

                if (!(set.type == 4 || set.type == 5)) // full장착때 set자리 exception
                {
                    SetPartsItem((UI_Player.PartsType)set.parts, set.id);
                }
            }
        }
        else if (tbl.type == 6 || tbl.type == 7)
        {
            var sets = from t in XMLTableManager.table[Enums.Table.playerItem].OfType<XMLTable.PlayerPartsTable>()
                       where t.setId == tbl.setId
                       select t;

            foreach (XMLTable.PlayerPartsTable set in sets)
            {
                if (!PDataBase.items.Contains(set.id))
                {
                    PDataBase.items.Add(set.id);
                }

                SetPartsItem((UI_Player.PartsType)set.parts, set.id);

            }
        }
        else
        {
            if (!PDataBase.items.Contains(tbl.id))
            {
                PDataBase.items.Add(tbl.id);
            }

            var sets = from t in XMLTableManager.table[Enums.Table.playerItem].OfType<XMLTable.PlayerPartsTable>()
                       where t.setId == tbl.setId
                       select t;

            // Counts owned rows of this set other than type 4. For example, once four such pieces
            // are owned, setCount is 4 and tbl.setId itself is added to the owned list.
            int setCount = 0;
            foreach (XMLTable.PlayerPartsTable set in sets)
            {
                if (set.type == 4)
                    continue;

                if (PDataBase.items.Contains(set.id))
                {
                    setCount++;
                }
            }

            if (setCount>=4) // 옷four 
            {
                if (!PDataBase.items.Contains(tbl.setId))
                {
                    PDataBase.items.Add(tbl.setId);
                }
            }

            SetPartsItem((UI_Player.PartsType)tbl.parts, tbl.id);
        }

        ES2.Save<int>(PDataBase.items, DataKey.ES2ID_pDataBase_items);
    }

    public static void BuySpecialItem(int idx)
    {
    }

    public static void SetPartsItem(int id)
    {
        SetPartsItem(XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, id));
    }

    public static void SetPartsItem(XMLTable.PlayerPartsTable tbl)
    {
        SetPartsItem((UI_Player.PartsType)tbl.parts, tbl.id);
    }

    /// <summary>
    /// Toggles a slot. Choosing the id already in the slot resets it to that slot's default in
    /// defaultId; for example, slot 1 goes back to 3 and slots 4 to 9 go back to -1. During a
    /// unityS story an id listed in Constants.playerUnityWear stays on instead. Any other id simply
    /// replaces the slot, and parts is saved in every case.
    /// </summary>
    public static void SetPartsItem(UI_Player.PartsType _parts, int id)
    {
        Debug.Log("parts[(int)_parts] : " + parts[(int)_parts] + " / item id : " + id);
        if (PDataBase.parts[(int)_parts] == id)
        {
            bool unityWearFlag = false;
            if (DialogManager.storyType == XMLTable.StoryInfoTable.Type.unityS)
            {
                for (int i = 0; i < Constants.playerUnityWear.Length; i++)
                {
                    if (Constants.playerUnityWear[i] == id)
                    {
                        unityWearFlag = true;
                        break;
                    }
                }
            }

            if (!unityWearFlag)
            {
                int[] defaultId = new int[] { 0, 3, 1, 2, -1, -1, -1, -1, -1, -1 };
                PDataBase.parts[(int)_parts] = defaultId[(int)_parts];
            }
            
        }
        else
        {
            PDataBase.parts[(int)_parts] = id;
        }
        ES2.Save<int>(PDataBase.parts, DataKey.ES2ID_pDataBase_parts);

    }

    /// <summary>
    /// Writes the same ten defaults as the toggle above into slots 0 to 9, so PDataBase.parts must
    /// hold at least ten entries.
    /// </summary>
    public static void SetDefaultPartsItem()
    {
        int[] defaultId = new int[] { 0, 3, 1, 2, -1, -1, -1, -1, -1, -1};
        for (int i = 0; i < defaultId.Length; i++)
        {
            PDataBase.parts[i] = defaultId[i];
        }

        ES2.Save<int>(PDataBase.parts, DataKey.ES2ID_pDataBase_parts);
    }

    /// <summary>
    /// Looks up the piece worn in slot 0 and reports true when its row type is 6 or 7, the types
    /// BuyPartsItem treats as paired sets.
    /// </summary>
    public static bool IsCoupleLook()
    {
        XMLTable.PlayerPartsTable tbl = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, PDataBase.parts[0]);
        if (tbl.type == 6 || tbl.type == 7)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Maps the setId of a type 6 or 7 piece in slot 0 to a boy, with two set ids per boy; for
    /// example, 113 gives the same boy as 112. With no couple piece worn, or an unlisted setId, the
    /// default assigned at the top is returned.
    /// </summary>
    public static Enums.ChrList CoupleLookBoyNo()
    {
        Enums.ChrList chrIdx = Enums.ChrList.김해성;

        XMLTable.PlayerPartsTable tbl = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, PDataBase.parts[0]);
        if (tbl.type == 6 || tbl.type == 7)
        {
            switch (tbl.setId)
            {
                case 105:
                case 106:
                    chrIdx = Enums.ChrList.김해성;
                    break;
                case 112:
                case 113:
                    chrIdx = Enums.ChrList.이한;
                    break;
                case 119:
                case 120:
                    chrIdx = Enums.ChrList.한건우;
                    break;
                case 126:
                case 127:
                    chrIdx = Enums.ChrList.최석영;
                    break;
                case 133:
                case 134:
                    chrIdx = Enums.ChrList.반도재;
                    break;
                case 140:
                case 141:
                    chrIdx = Enums.ChrList.서아인;
                    break;
            }
        }
        return chrIdx;
    }

    #region CHR_ITEM

    public static void SetChrItem(int id)
    {
        SetChrItem(XMLTable.ItemTable.GetTableFromId<XMLTable.BoyItemTable>(Enums.Table.boyItem, id));
    }

    public static void SetChrItem(XMLTable.BoyItemTable tbl)
    {
        SetChrItem((Enums.ChrList)tbl.boyIdx, (Enums.BoyItemType)tbl.type, tbl.id);
    }

    /// <summary>
    /// For the accessory slot, array[1] toggles between itemId and "-1". For any other type, itemId
    /// replaces array[0], and choosing the outfit already worn reverts it to the boy's default, the
    /// chrIdx-th type 0 row of the boy item table. During a unityS story, an itemId listed in
    /// Constants.boyUnityWear skips that revert. Ids are compared as strings, so 108 matches "108".
    /// </summary>
    public static void SetChrItem(Enums.ChrList chrIdx, Enums.BoyItemType parts, int itemId)
    {
        if (parts == Enums.BoyItemType.acc)
        {       
            if (PData.chrItem[(int)chrIdx].array[1] == itemId.ToString()) // 겹치면 벗기
            {       
                PData.chrItem[(int)chrIdx].array[1] = "-1";
            }
            else
            {  
                PData.chrItem[(int)chrIdx].array[1] = itemId.ToString();
            }
        }
        else
        {  
            if (PData.chrItem[(int)chrIdx].array[0] == itemId.ToString())
            {   
                //유니티 인트로에서 입었으면 기본 옷으로 변경X
                bool unityWearFlag = false;
                if(DialogManager.storyType == XMLTable.StoryInfoTable.Type.unityS )
                {
                    for (int i = 0; i < Constants.boyUnityWear.Length; i ++ )
                    {
                        if (Constants.boyUnityWear[i] == itemId)
                        {
                            unityWearFlag = true;
                            break;
                        }
                    }                    
                }

                if(!unityWearFlag)
                {
                    // 옷 되어있으면 안 바꿈
                    PData.chrItem[(int)chrIdx].array[0] = XMLTable.ItemTable.GetTableFromType<XMLTable.BoyItemTable>(Enums.Table.boyItem, 0).ElementAt((int)chrIdx).id.ToString();
                }
  
            }
            else
            {   // 아니면 범용 변경
                PData.chrItem[(int)chrIdx].array[0] = itemId.ToString();
            }
        }

        ES2.Save(PData.chrItem, DataKey.ES2ID_pData_chrParts);
    }

    /// <summary>
    /// Puts the boy back in the default outfit, using the same lookup as the revert in SetChrItem,
    /// and clears the accessory to "-1".
    /// </summary>
    public static void SetDefaultChrItem(Enums.ChrList chrIdx)
    {
        PData.chrItem[(int)chrIdx].array[0] = XMLTable.ItemTable.GetTableFromType<XMLTable.BoyItemTable>(Enums.Table.boyItem, 0).ElementAt((int)chrIdx).id.ToString();
        PData.chrItem[(int)chrIdx].array[1] = "-1";

        ES2.Save(PData.chrItem, DataKey.ES2ID_pData_chrParts);
    }

    /// <summary>
    /// Sets the boy item first, then toggles each player piece whose setId equals that boy item's
    /// id. This links the player's matching pieces to the boy's item by id.
    /// </summary>
    public static void SetCouple(XMLTable.BoyItemTable tbl)
    {
        Item.SetChrItem((Enums.ChrList)tbl.boyIdx, (Enums.BoyItemType)tbl.type, tbl.id);

        var players = from t in XMLTable.TableBase.GetTable<XMLTable.PlayerPartsTable>(Enums.Table.playerItem)
                        where t.setId == tbl.id
                        select t;
        foreach (XMLTable.PlayerPartsTable player in players)
        {
            SetPartsItem((UI_Player.PartsType)player.parts, player.id);
        }
    }

#endregion
}
	/// <summary>
	/// Owned room items. Unlike Item.GetItem, BuyItem appends idx without checking whether it is
	/// already owned.
	/// </summary>
	public class RoomItem
	{
		public static bool Contains(int idx)
		{
			return (roomItems.Contains(idx));
		}

		public static void BuyItem(int idx, bool missionFlag = true)
		{
			// The room-item mission is updated before the purchase is recorded, unless missionFlag
			// is false.
			if (missionFlag == true)
				UpdateMission(Enums.MissionType.roomItem);

			roomItems.Add(idx);
			ES2.Save<int>(roomItems, DataKey.ES2ID_room_items);
		}
	}

	/// <summary>
	/// Appends idx to the locker list and saves it; Contains reads the same list.
	/// </summary>
	public class LockerItem
	{

		public static bool Contains(int idx)
		{
			return (lockerItems.Contains(idx));
		}

		public static void GetItem(int idx)
		{
			lockerItems.Add(idx);
			ES2.Save<int>(lockerItems, DataKey.ES2ID_locker_items);
		}
	}


	/// <summary>
	/// Records which room story rewards are taken by appending the index and saving the list.
	/// </summary>
	public class RoomStoryReward
	{
		public static bool Contains(int idx)
		{
			return (roomStoryReward.Contains(idx));
		}

		public static void SetRoomStoryNo(int idx)
		{
			roomStoryReward.Add(idx);
			ES2.Save<int>(roomStoryReward, DataKey.ES2ID_room_story_reward);
		}
	}


	/// <summary>
	/// Appends the cleared boy's number and saves; Contains checks the same list.
	/// </summary>
	public class ClearBoy
	{
		public static bool Contains(int idx)
		{
			return (clearBoys.Contains(idx));
		}

		public static void SetClearBoyNo(int idx)
		{
			clearBoys.Add(idx);
			ES2.Save<int>(clearBoys, DataKey.ES2ID_clear_boys);
		}
	}

	/// <summary>
	/// Keeps the first choice for each boyNo. A later SetStoryChoice for the same boy keeps the
	/// stored value but still saves the dictionary.
	/// </summary>
	public class StoryChoice
	{
		public static void SetStoryChoice(int boyNo, int idx)
		{
			if (!storyChoice.ContainsKey(boyNo))
			{
				storyChoice.Add(boyNo, idx);
			}

			ES2.Save<int, int>(storyChoice, DataKey.ES2ID_story_choice);
		}

		/// <summary>
		/// Empties the dictionary and saves the empty result, so a reload also starts with no
		/// choices.
		/// </summary>
		public static void RemoveAllStoryChoice()
		{
			storyChoice.Clear();

			ES2.Save<int, int>(storyChoice, DataKey.ES2ID_story_choice);
		}
	}
}
