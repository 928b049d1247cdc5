/*
 * Keeps the player's saved progress as static state and reads all of it from ES2 storage in Init,
 * which the static constructor runs the first time the class is touched. Each setter and mutator
 * writes its changed value back to storage at once, and many also call
 * CloudDataManager.TryCloudSave. Most keys come from the nested DataKey class, where each name is
 * hashed; the setting and login keys are plain strings. The daily reward, daily package and daily
 * mission checks compare stored timestamps with serverTime, and do nothing until that field is
 * set. Mission, event, daily and share rewards are paid out through the shared wealth array.
 */
using UnityEngine;
using System.Collections.Generic;
using SA.Common.Pattern;
using FenbeNia;
using XMLTable;
using System;
using System.Reflection;

/// <summary>
/// All members are static, so one copy of the player data exists per process and every caller reads
/// and changes that same copy.
/// </summary>
public class PDataBase
{
    /// <summary>
    /// These keys are used as the literal strings, unlike the DataKey entries, which pass through
    /// SecurityPlayerPrefs.MakeHash first.
    /// </summary>
    public const string ES2ID_pDataBase_setting = "ES2ID_pDataBase_setting";
    public const string ES2ID_pDataBase_login = "ES2ID_pDataBase_login";
    public const string ES2ID_pData_lobbyIdx = "ES2ID_pData_lobbyIdx";

    /// <summary>
    /// One WealthInfo per currency, where slot i is built with i as its first argument. AddWealth
    /// and the reward methods index this array by type number, so the slot order must stay in line
    /// with WealthInfo.Type; slot 2 is the one the mission, event and daily rewards pay into.
    /// </summary>
    public static WealthInfo[] wealth = new WealthInfo[3] { new WealthInfo(0, 0), new WealthInfo(1, 0), new WealthInfo(2, 0) };

    /// <summary>
    /// Static field initializers run before this body, so Init starts from the defaults declared on
    /// the fields (for example loginFlag "0" and the MinValue date strings) and only replaces the
    /// ones that have a saved value.
    /// </summary>
    static PDataBase()
    {
        Debug.LogWarning("[ PrinoTo F/W Log ] " + MethodBase.GetCurrentMethod().Name + " " + MethodBase.GetCurrentMethod().DeclaringType);

        Init();
    }

    #region Property Values

    private static string userID;
    /// <summary>
    /// There is no default: the value stays null when no saved id exists. The setter saves locally
    /// first and then asks for a cloud save.
    /// </summary>
    public static string UserID
    {
        get { return userID; }
        set
        {
            userID = value;
            ES2.Save(userID, DataKey.ES2ID_pDataBase_userID);
            CloudDataManager.Instance.TryCloudSave();

        }
    }

    /// <summary>
    /// Two slots, last name in 0 and first name in 1, matching what SetName writes; a fresh save
    /// holds two empty strings.
    /// </summary>
    public static string[] name { get; private set; }
    /// <summary>
    /// Joins the two parts with no separator, so last "A" and first "B" give "AB"; with no saved
    /// name the result is an empty string.
    /// </summary>
    public static string FullName { get { return name[0] + name[1]; } }

    /// <summary>
    /// Stored as text so it can be written with ES2 as a string; the getter parses it on every
    /// read. A bad saved value therefore throws on read, not at load time.
    /// </summary>
    private static string loginFlag = "0";
    /// <summary>
    /// The setter saves locally only and makes no cloud save attempt.
    /// </summary>
    public static int LoginFlag
    {
        get { return int.Parse(loginFlag); }
        set
        {
            loginFlag = value.ToString();
            ES2.Save(loginFlag, ES2ID_pDataBase_login);
        }
    }

    public static HashSet<Enums.PDataBoolKey> boolKey { get; private set; }
    /// <summary>
    /// Values are kept as decimal strings. ChangeInteger and AddInteger convert with ToString, and
    /// GetInteger parses them back.
    /// </summary>
    public static Dictionary<Enums.PDataIntegerKey, string> integer { get; private set; }
    /// <summary>
    /// A fresh save has ten entries, so ClearTutorial accepts indexes 0 to 9. A loaded array keeps
    /// whatever length was saved.
    /// </summary>
    public static bool[] isClearTutorial { get; private set; }
    public static bool[] isClearWealthEvent { get; private set; }
    
    private static bool isClearProlog;
    /// <summary>
    /// Like the other flags from here to IsNormalEnding, the setter saves at once. Among those
    /// flags only IsClearReview also asks for a cloud save.
    /// </summary>
    public static bool IsClearProlog
    {
        get { return isClearProlog; }
        set
        {
            isClearProlog = value;
            ES2.Save(isClearProlog, DataKey.ES2ID_pDataBase_isClearProlog);
        }
    }

    private static bool isClearReview;
    public static bool IsClearReview
    {
        get { return isClearReview; }
        set
        {
            isClearReview = value;
            ES2.Save(isClearReview, DataKey.ES2ID_pDataBase_isClearReview);
            CloudDataManager.Instance.TryCloudSave();
        }
    }

    private static bool isClearGame;
    public static bool IsClearGame
    {
        get { return isClearGame; }
        set
        {
            isClearGame = value;
            ES2.Save(isClearGame, DataKey.ES2ID_pDataBase_isClearGame);
        }
    }

    private static bool isClearUnityN;
    public static bool IsClearUnityN
    {
        get { return isClearUnityN; }
        set
        {
            isClearUnityN = value;
            ES2.Save(isClearUnityN, DataKey.ES2ID_pDataBase_isClearUnityN);
        }
    }

    private static bool isClearUnityS;
    public static bool IsClearUnityS
    {
        get { return isClearUnityS; }
        set
        {
            isClearUnityS = value;
            ES2.Save(isClearUnityS, DataKey.ES2ID_pDataBase_isClearUnityS);
        }
    }

    private static bool isNormalEnding;
    public static bool IsNormalEnding
    {
        get { return isNormalEnding; }
        set
        {
            isNormalEnding = value;
            ES2.Save(isNormalEnding, DataKey.ES2ID_pDataBase_isNormalEnding);
        }
    }

    /// <summary>
    /// Stays at MinValue until another part of the program sets it. While it is unset,
    /// IsDailyReward and activeDailyPackage return false and CheckDailyMission resets nothing.
    /// </summary>
    public static DateTime serverTime = DateTime.MinValue;
    /// <summary>
    /// Kept as the DateTime string form and parsed by the getter on each read. The private setter
    /// lets only SetDailyReward stamp it.
    /// </summary>
    private static string dailyReward = DateTime.MinValue.ToString();
    public static DateTime DailyReward
    {
        get { return DateTime.Parse(dailyReward); }
        private set
        {
            dailyReward = value.ToString();
            ES2.Save(dailyReward, DataKey.ES2ID_pDataBase_dailyReward);
        }
    }

    /// <summary>
    /// Day, month and year are each compared on their own, and any one being smaller gives true.
    /// Example: a last claim on day 31 of month 1 and a server time on day 1 of month 2 fail the
    /// day test but pass the month test, so the result is true. A claim earlier on the same server
    /// day matches all three, so the result is false.
    /// </summary>
    public static bool IsDailyReward
    {
        get
        {
            if (serverTime != DateTime.MinValue)
            {
                if (DailyReward.Day < serverTime.Day
                    || DailyReward.Month < serverTime.Month
                    || DailyReward.Year < serverTime.Year)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Uses the same string storage pattern as dailyReward. The setter is private, and only
    /// SetDailyPackage changes it.
    /// </summary>
    private static string dailyPackage = DateTime.MinValue.ToString();
    public static DateTime DailyPackage
    {
        get { return DateTime.Parse(dailyPackage); }
        private set
        {
            dailyPackage = value.ToString();
            ES2.Save(dailyPackage, DataKey.ES2ID_pDataBase_dailyPackage);
        }
    }
    /// <summary>
    /// Uses the same separate day, month and year test as IsDailyReward, applied to DailyPackage.
    /// Once SetDailyPackage(false) puts the date back to MinValue, this is true again, because year
    /// 1 is below any real server year.
    /// </summary>
    public static bool activeDailyPackage
    {
        get
        {
            if (serverTime != DateTime.MinValue)
            {
                if (DailyPackage.Day < serverTime.Day
                    || DailyPackage.Month < serverTime.Month
                    || DailyPackage.Year < serverTime.Year)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public static Dictionary<Enums.SKU, bool> buyPkg { get; private set; }

    private static string freeGachaTime = DateTime.MinValue.ToString();
    /// <summary>
    /// The setter saves locally and then asks for a cloud save. No check in this class compares
    /// this time against serverTime.
    /// </summary>
    public static DateTime FreeGachaTime
    {
        get { return DateTime.Parse(freeGachaTime); }
        set
        {
            freeGachaTime = value.ToString();
            ES2.Save(freeGachaTime, DataKey.ES2ID_pDataBase_freeGacha);
            CloudDataManager.Instance.TryCloudSave();
        }
    }

    private static bool isADFree;
    public static bool IsADFree
    {
        get { return isADFree; }
        set
        {
            isADFree = value;
            ES2.Save(isADFree, DataKey.ES2ID_pDataBase_isADFree);
        }
    }

    private static bool isUnityIllust;
    public static bool IsUnityIllust
    {
        get { return isUnityIllust; }
        set
        {
            isUnityIllust = value;
            ES2.Save(isUnityIllust, DataKey.ES2ID_pDataBase_isUnityIllust);
        }
    }

    /// <summary>
    /// Init passes entries 0, 1 and 2 to UIManager as the music, sound and voice volumes. Those are
    /// the only entries read here.
    /// </summary>
    public static float[] setting { get; private set; }
    public static HashSet<int> items { get; private set; }
    /// <summary>
    /// A fresh save starts as {0, 3, 1, 2} followed by six -1 entries. BuyPartsItem(4) in Init runs
    /// after this array is set.
    /// </summary>
    public static int[] parts { get; private set; }

    public static HashSet<int> roomItems { get; private set; }
    public static HashSet<int> lockerItems { get; private set; }
    public static HashSet<int> roomStoryReward { get; private set; }
    public static Dictionary<int, int> storyChoice { get; private set; }

    public static Dictionary<Enums.MissionType, int> mission { get; private set; }
    public static Dictionary<Enums.DailyMissionType, int> dailyMission { get; private set; }
    public static Dictionary<Enums.DailyMissionType, string> dailyMissionTime { get; private set; }

    public static HashSet<int> clearBoys { get; private set; }
    /// <summary>
    /// Rows are the six date episodes that SetDateClear maps (6, 11, 15, 18, 21, 24). Columns are
    /// indexed by the caller's boyIdx. A fresh save is 6 by 6.
    /// </summary>
    public static bool[,] dateClear { get; private set; }

    public static HashSet<string> illust { get; private set; }
    public static HashSet<string> minicut { get; private set; }

    // 0: 71회차. 특별의상. 0 : 트위터, 1 : 페이스북
    // 1: 2. 0 : 공유 팝업, 1 : 보상
    public static bool[,,] isSNSShare { get; private set; }
    
    #endregion //Property Values

    #region Initialize

    /// <summary>
    /// Each block loads its field when its key exists and otherwise assigns a default. A second
    /// call re-reads storage and replaces every collection instance, so references that callers
    /// held to the old sets or dictionaries no longer see changes.
    /// </summary>
    public static void Init()
    {
        // With no saved id, userID keeps whatever it held, which is null on first load.
        if (ES2.Exists(DataKey.ES2ID_pDataBase_userID))
            userID = ES2.Load<string>(DataKey.ES2ID_pDataBase_userID);
        if (ES2.Exists(DataKey.ES2ID_pDataBase_name))
            name = ES2.LoadArray<string>(DataKey.ES2ID_pDataBase_name);
        else
            name = new string[2] { string.Empty, string.Empty };
        if (ES2.Exists(DataKey.ES2ID_pDataBase_bool))
            boolKey = ES2.LoadHashSet<Enums.PDataBoolKey>(DataKey.ES2ID_pDataBase_bool);
        else
            boolKey = new HashSet<Enums.PDataBoolKey>();
        // With no saved flag, loginFlag keeps the "0" set by its field initializer.
        if (ES2.Exists(ES2ID_pDataBase_login))
            loginFlag = ES2.Load<string>(ES2ID_pDataBase_login);
        if (ES2.Exists(DataKey.ES2ID_pDataBase_integer))
            integer = ES2.LoadDictionary<Enums.PDataIntegerKey, string>(DataKey.ES2ID_pDataBase_integer);
        else
            integer = new Dictionary<Enums.PDataIntegerKey, string>();

        if (ES2.Exists(DataKey.ES2ID_pDataBase_isClearTutorial))
            isClearTutorial = ES2.LoadArray<bool>(DataKey.ES2ID_pDataBase_isClearTutorial);
        else
            isClearTutorial = new bool[10];
        if (ES2.Exists(DataKey.ES2ID_pDataBase_isClearWealthEvent))
            isClearWealthEvent = ES2.LoadArray<bool>(DataKey.ES2ID_pDataBase_isClearWealthEvent);
        else
            isClearWealthEvent = new bool[10];

        if (ES2.Exists(DataKey.ES2ID_pDataBase_isClearProlog))
            isClearProlog = ES2.Load<bool>(DataKey.ES2ID_pDataBase_isClearProlog);
        if (ES2.Exists(DataKey.ES2ID_pDataBase_isClearReview))
            isClearReview = ES2.Load<bool>(DataKey.ES2ID_pDataBase_isClearReview);
        if (ES2.Exists(DataKey.ES2ID_pDataBase_isClearGame))
            isClearGame = ES2.Load<bool>(DataKey.ES2ID_pDataBase_isClearGame);

        if (ES2.Exists(DataKey.ES2ID_pDataBase_isClearUnityN))
            isClearUnityN = ES2.Load<bool>(DataKey.ES2ID_pDataBase_isClearUnityN);
        if (ES2.Exists(DataKey.ES2ID_pDataBase_isClearUnityS))
            isClearUnityS = ES2.Load<bool>(DataKey.ES2ID_pDataBase_isClearUnityS);

        if (ES2.Exists(DataKey.ES2ID_pDataBase_isNormalEnding))
            isNormalEnding = ES2.Load<bool>(DataKey.ES2ID_pDataBase_isNormalEnding);

        if (ES2.Exists(DataKey.ES2ID_pDataBase_dailyReward))
            dailyReward = ES2.Load<string>(DataKey.ES2ID_pDataBase_dailyReward);

        if (ES2.Exists(DataKey.ES2ID_pDataBase_freeGacha))
            freeGachaTime = ES2.Load<string>(DataKey.ES2ID_pDataBase_freeGacha);
        if (ES2.Exists(DataKey.ES2ID_pDataBase_dailyPackage))
            dailyPackage = ES2.Load<string>(DataKey.ES2ID_pDataBase_dailyPackage);

        if (ES2.Exists(DataKey.ES2ID_pDataBase_isUnityIllust))
            isUnityIllust = ES2.Load<bool>(DataKey.ES2ID_pDataBase_isUnityIllust);

        if (ES2.Exists(DataKey.ES2ID_pDataBase_isADFree))
            isADFree = ES2.Load<bool>(DataKey.ES2ID_pDataBase_isADFree);

        if (ES2.Exists(DataKey.ES2ID_pDataBase_buyPkg))
            buyPkg = ES2.LoadDictionary<Enums.SKU, bool>(DataKey.ES2ID_pDataBase_buyPkg);
        else
            buyPkg = new Dictionary<Enums.SKU, bool>();

        // The fallback has five entries. The volume calls at the end of Init need at least three,
        // which a saved array must also have.
        if (ES2.Exists(ES2ID_pDataBase_setting))
            setting = ES2.LoadArray<float>(ES2ID_pDataBase_setting);
        else
            setting = new float[5] { 0.5f, 0.5f, 1, -1, -1 };
        if (ES2.Exists(DataKey.ES2ID_pDataBase_parts))
            parts = ES2.LoadArray<int>(DataKey.ES2ID_pDataBase_parts);
        else
            parts = new int[10] { 0, 3, 1, 2, -1, -1, -1, -1, -1, -1 };
        // Only a save without an item set gets the starter items. The empty set is assigned first,
        // and then the PData.Item calls grant the starters.
        if (ES2.Exists(DataKey.ES2ID_pDataBase_items))
            items = ES2.LoadHashSet<int>(DataKey.ES2ID_pDataBase_items);
        else
        {
            items = new HashSet<int>();
            // Six fixed starter item ids are granted one by one.
            foreach (int key in new int[6] { 200, 238, 276, 314, 352, 390 })
                PData.Item.GetItem(key);
            
            PData.Item.BuyPartsItem(4);
        }
        
        #region RoomItems

        if (ES2.Exists(DataKey.ES2ID_room_items))
            roomItems = ES2.LoadHashSet<int>(DataKey.ES2ID_room_items);
        else
            roomItems = new HashSet<int>();
        if (ES2.Exists(DataKey.ES2ID_locker_items))
            lockerItems = ES2.LoadHashSet<int>(DataKey.ES2ID_locker_items);
        else
            lockerItems = new HashSet<int>();
        if (ES2.Exists(DataKey.ES2ID_room_story_reward))
            roomStoryReward = ES2.LoadHashSet<int>(DataKey.ES2ID_room_story_reward);
        else
            roomStoryReward = new HashSet<int>();

        #endregion //RoomItems
		
		if (ES2.Exists(DataKey.ES2ID_pData_mission))
            mission = ES2.LoadDictionary<Enums.MissionType, int>(DataKey.ES2ID_pData_mission);
        else
            mission = new Dictionary<Enums.MissionType, int>();
        // A save from an older version lacks the mission types added since; they start at 0.
        foreach (Enums.MissionType type in Enum.GetValues(typeof(Enums.MissionType)))
            if (!mission.ContainsKey(type))
                mission.Add(type, 0);

        // The fill loop below gives every DailyMissionType an entry at 0 when a save lacks it, so
        // UpdateDailyMission's ContainsKey check passes for every type.
        if (ES2.Exists(DataKey.ES2ID_pData_dailyMission))
            dailyMission = ES2.LoadDictionary<Enums.DailyMissionType, int>(DataKey.ES2ID_pData_dailyMission);
        else
            dailyMission = new Dictionary<Enums.DailyMissionType, int>();
        foreach (Enums.DailyMissionType type in Enum.GetValues(typeof(Enums.DailyMissionType)))
            if (!dailyMission.ContainsKey(type))
                dailyMission.Add(type, 0);
        // This dictionary is not pre-filled. A type only gets a timestamp once UpdateDailyMission
        // advances it, so CheckDailyMission resets only types that have been played.
        if (ES2.Exists(DataKey.ES2ID_pData_dailyMissionTime))
            dailyMissionTime = ES2.LoadDictionary<Enums.DailyMissionType, string>(DataKey.ES2ID_pData_dailyMissionTime);
        else
            dailyMissionTime = new Dictionary<Enums.DailyMissionType, string>();

        if (ES2.Exists(DataKey.ES2ID_clear_boys))
            clearBoys = ES2.LoadHashSet<int>(DataKey.ES2ID_clear_boys);
        else
            clearBoys = new HashSet<int>();

        if (ES2.Exists(DataKey.ES2ID_date_clear))
            dateClear = ES2.Load2DArray<bool>(DataKey.ES2ID_date_clear);
        else
            dateClear = new bool[6, 6];

        if (ES2.Exists(DataKey.ES2ID_story_choice))
            storyChoice = ES2.LoadDictionary<int, int>(DataKey.ES2ID_story_choice);
        else
            storyChoice = new Dictionary<int, int>();                
        
        
        if (ES2.Exists(DataKey.ES2ID_pDataBase_illust))
            illust = ES2.LoadHashSet<string>(DataKey.ES2ID_pDataBase_illust);
        else
            illust = new HashSet<string>();

        if (ES2.Exists(DataKey.ES2ID_pDataBase_minicut))
            minicut = ES2.LoadHashSet<string>(DataKey.ES2ID_pDataBase_minicut);
        else
            minicut = new HashSet<string>();

        // A fresh array is 72 share entries by 2 SNS types by 2 states. ShareSNS indexes it with
        // the enum values, which must stay below those bounds.
        if (ES2.Exists(DataKey.ES2ID_pDataBase_isSNSShare))
            isSNSShare = ES2.Load3DArray<bool>(DataKey.ES2ID_pDataBase_isSNSShare);
        else
            isSNSShare = new bool[72, 2, 2];

        // Volumes are pushed to UIManager only here. SetSetting later stores new values but does
        // not apply them.
        UIManager.SetAudioVolume(Enums.AudioCategory.music, setting[0]);
        UIManager.SetAudioVolume(Enums.AudioCategory.sound, setting[1]);
        UIManager.SetAudioVolume(Enums.AudioCategory.voice, setting[2]);
    }

    #endregion //Initialize

    #region Wealth Methods

    /// <summary>
    /// Adds to the slot for the given type, cash by default, and passes toastFlag on to the
    /// WealthInfo.
    /// </summary>
    public static void AddWealth(ulong value, WealthInfo.Type type = WealthInfo.Type.cash, bool toastFlag = true)
    {
        wealth[(int)type].AddValue(value, toastFlag);
    }
    /// <summary>
    /// Indexes by the WealthInfo's own type field and uses the default toast behaviour of AddValue.
    /// </summary>
    public static void AddWealth(WealthInfo wi)
    {
        wealth[wi.type].AddValue(wi.Value);
    }

    /// <summary>
    /// Calls UpdateWealthInfo on all three slots in order.
    /// </summary>
    public static void UpdateWealthInfo()
    {
        foreach (var item in wealth)
        {
            item.UpdateWealthInfo();
        }
    }

    #endregion //Wealth Methods

    #region Name, Illust, MiniCut Methods

    /// <summary>
    /// Writes both slots, so calling with only a last name clears the first name to "". It then
    /// saves and asks for a cloud save.
    /// </summary>
    public static void SetName(string last, string first = "")
    {
        name[0] = last;
        name[1] = first;
        ES2.Save(name, DataKey.ES2ID_pDataBase_name);
        CloudDataManager.Instance.TryCloudSave();
    }

    /// <summary>
    /// Adds and saves only when the name is new, so repeated calls cost nothing. There is no cloud
    /// save attempt. SetMiniCut follows the same pattern.
    /// </summary>
    public static void SetIllust(string imgName)
    {
        if (!illust.Contains(imgName))
        {
            illust.Add(imgName);
            ES2.Save(illust, DataKey.ES2ID_pDataBase_illust);
        }
    }

    public static void SetMiniCut(string imgName)
    {
        if (!minicut.Contains(imgName))
        {
            minicut.Add(imgName);
            ES2.Save(minicut, DataKey.ES2ID_pDataBase_minicut);
        }
    }
    #endregion //Name, Illust, MiniCut Methods

    #region boolKey, Integer Methods

    /// <summary>
    /// HashSet.Add ignores a key that is already present, but the set is saved and a cloud save
    /// requested in every case. RemoveBoolKey behaves the same for a key that is absent.
    /// </summary>
    public static void AddBoolKey(Enums.PDataBoolKey key)
    {
        boolKey.Add(key);
        ES2.Save(boolKey, DataKey.ES2ID_pDataBase_bool);
        CloudDataManager.Instance.TryCloudSave();
    }

    public static void RemoveBoolKey(Enums.PDataBoolKey key)
    {
        boolKey.Remove(key);
        ES2.Save(boolKey, DataKey.ES2ID_pDataBase_bool);
        CloudDataManager.Instance.TryCloudSave();
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException when the key already exists. ChangeInteger adds or
    /// overwrites instead.
    /// </summary>
    public static void AddInteger(Enums.PDataIntegerKey key, int value)
    {
        integer.Add(key, value.ToString());
        ES2.Save(integer, DataKey.ES2ID_pDataBase_integer);
        CloudDataManager.Instance.TryCloudSave();
    }

    /// <summary>
    /// Adds the key when it is missing and otherwise replaces the stored string, then saves and
    /// asks for a cloud save.
    /// </summary>
    public static void ChangeInteger(Enums.PDataIntegerKey key, int value)
    {
        if (!integer.ContainsKey(key))
            integer.Add(key, value.ToString());
        else
            integer[key] = value.ToString();

        ES2.Save(integer, DataKey.ES2ID_pDataBase_integer);
        CloudDataManager.Instance.TryCloudSave();
    }

    /// <summary>
    /// Throws KeyNotFoundException for a key that was never set, so callers must add the key first
    /// or check integer.ContainsKey.
    /// </summary>
    public static int GetInteger(Enums.PDataIntegerKey key)
    {
        return int.Parse(integer[key]);
    }

    /// <summary>
    /// A missing key is simply not removed, but the dictionary is still saved. The change is saved
    /// locally only, with no cloud save attempt.
    /// </summary>
    public static void RemoveInteger(Enums.PDataIntegerKey key)
    {
        integer.Remove(key);
        ES2.Save(integer, DataKey.ES2ID_pDataBase_integer);
    }

    #endregion //boolKey, Integer Methods

    #region Other Methods
    
    /// <summary>
    /// No bounds check: an index outside the array length (10 on a fresh save) throws
    /// IndexOutOfRangeException before anything is saved.
    /// </summary>
    public static void ClearTutorial(int idx)
    {
        isClearTutorial[idx] = true;
        ES2.Save(isClearTutorial, DataKey.ES2ID_pDataBase_isClearTutorial);
    }

    /// <summary>
    /// A second claim for the same index shows a notice popup and returns without paying. On a
    /// first claim, the flag is set and saved before the gold is added, and the success popup shows
    /// the amount from Constants.GoldEventReward.
    /// </summary>
    public static void ClearWealthEvent(int idx, int rewardIdx = -1)
    {
        if (isClearWealthEvent[idx])
        {
            PrinoToSingletonGameObject<UIFramework>.Instance.OpenPopup(StringTable.GetMent(Enums.StringTableType.shareFail, 0), "NOTICE",
                UIFramework.ButtonType.one);
            return;
        }

        isClearWealthEvent[idx] = true;
        ES2.Save(isClearWealthEvent, DataKey.ES2ID_pDataBase_isClearWealthEvent);

        wealth[2].AddValue((ulong)Constants.GoldEventReward, false);

        PrinoToSingletonGameObject<UIFramework>.Instance.OpenPopup(string.Format(StringTable.GetMent(Enums.StringTableType.getWealth, 0),
            WealthInfo.TypeKor.골드, Constants.GoldEventReward), "NOTICE", UIFramework.ButtonType.one);

        CloudDataManager.Instance.TryCloudSave();
    }

    /// <summary>
    /// Returns early unless IsDailyReward is true, which also covers serverTime not yet being set.
    /// It pays Constants.GoldEventReward into wealth slot 2 with a toast, and plays the sound
    /// listed for the cash type.
    /// </summary>
    public static void SetDailyReward()
    {
        if (!IsDailyReward)
            return;
        var type = WealthInfo.Type.cash;
        // Stamping the server time makes IsDailyReward false until the server's day, month or year
        // moves past this stamp, so further calls on the same day do nothing.
        DailyReward = serverTime;
        wealth[2].AddValue((ulong)Constants.GoldEventReward);

        PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay(Constants.mainSFXWealth[(int)type]);
        CloudDataManager.Instance.TryCloudSave();
    }

    /// <summary>
    /// With true, the package date is stamped only when activeDailyPackage allows it. With false,
    /// the date is reset unconditionally. Neither branch asks for a cloud save.
    /// </summary>
    public static void SetDailyPackage(bool flag)
    {
        if (flag)
        {
            if (!activeDailyPackage)
                return;

            DailyPackage = serverTime;
        }
        else
        {
            DailyPackage = DateTime.MinValue;
        }
    }

    /// <summary>
    /// The indexer adds the SKU or overwrites it, so repeat purchases are harmless. The change is
    /// saved locally only.
    /// </summary>
    public static void BuyInappPackage(Enums.SKU sku)
    {
        buyPkg[sku] = true;
        ES2.Save(buyPkg, DataKey.ES2ID_pDataBase_buyPkg);
    }

    /// <summary>
    /// Stores and saves the value without bounds checking. The new volume is not applied to
    /// UIManager here.
    /// </summary>
    public static void SetSetting(int idx, float value)
    {
        setting[idx] = value;
        ES2.Save(setting, ES2ID_pDataBase_setting);
    }

    /// <summary>
    /// Column 1 of Constants.missionDatas holds the target count as text and column 2 holds the
    /// reward. Progress stops at the target, and the reward is paid only on the step that reaches
    /// it exactly.
    /// </summary>
    public static void UpdateMission(Enums.MissionType type)
    {
        if (mission.ContainsKey(type))
        {
            int count = mission[type];

            // Example with a target of 3: a count of 2 becomes 3, which equals the target, so the
            // reward is paid, a toast shown and a sound played, and the count is saved. A count
            // already at 3 is left unchanged and nothing is saved.
            if (count < int.Parse(Constants.missionDatas[(int)type, 1]))
            {
                count++;

                if (count == int.Parse(Constants.missionDatas[(int)type, 1]))
                {
                    wealth[2].AddValue(ulong.Parse(Constants.missionDatas[(int)type, 2]), false);

                    PrinoToSingletonGameObject<UIFramework>.Instance.SetToast(
                        string.Format(StringTable.GetMent(Enums.StringTableType.mission_reward, 0), Constants.missionDatas[(int)type, 2]));
                    PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay(Constants.mainSFXMission);
                }

                mission[type] = count;
                ES2.Save(mission, DataKey.ES2ID_pData_mission);
                CloudDataManager.Instance.TryCloudSave();
            }
        }

        // This loop indexes mission by every enum value; the load gives each MissionType an
        // entry, a loaded dictionary included.
        int checkCount = 0;
        foreach (Enums.MissionType missionType in Enum.GetValues(typeof(Enums.MissionType)))
        {
            if (mission[missionType] >= int.Parse(Constants.missionDatas[(int)missionType, 1]))
                checkCount++;
        }

        // Once nine or more missions are at their target, room item 10 is granted a single time.
        // The Contains check keeps later calls from granting it again, and this check runs on
        // every call, including calls where no count changed.
        if (checkCount >= 9 && !PData.RoomItem.Contains(10))
        {
            PData.RoomItem.BuyItem(10, false);
            PrinoToSingletonGameObject<UIFramework>.Instance.SetToast(StringTable.GetMent(Enums.StringTableType.mission_reward, 1));
            CloudDataManager.Instance.TryCloudSave();
        }
    }

    /// <summary>
    /// Progress is capped at column 1 of Constants.dailyMissionDatas and no reward is paid here.
    /// Each step records the current serverTime as the type's last activity, which
    /// CheckDailyMission later uses.
    /// </summary>
    public static void UpdateDailyMission(Enums.DailyMissionType type)
    {
        if (dailyMission.ContainsKey(type))
        {
            int count = dailyMission[type];

            if (count < int.Parse(Constants.dailyMissionDatas[(int)type, 1]))
            {
                count++;

                if (dailyMissionTime.ContainsKey(type))
                    dailyMissionTime[type] = serverTime.ToString();
                else
                    dailyMissionTime.Add(type, serverTime.ToString());

                ES2.Save(dailyMissionTime, DataKey.ES2ID_pData_dailyMissionTime);

                dailyMission[type] = count;
                ES2.Save(dailyMission, DataKey.ES2ID_pData_dailyMission);
                CloudDataManager.Instance.TryCloudSave();
            }
        }
    }

    /// <summary>
    /// Resets a type's count to 0 when its last recorded activity falls before the server's day.
    /// The timestamp is left as it was, so the reset repeats on later checks until
    /// UpdateDailyMission stamps the type again.
    /// </summary>
    public static void CheckDailyMission()
    {
        foreach(var item in dailyMissionTime)
        {
            DateTime saveTime = DateTime.Parse(item.Value);
            if (serverTime != DateTime.MinValue)
            {
                // Example: a stamp on day 7 checked against a server day of 8 passes the day test,
                // so the count goes back to 0 and is saved along with a cloud save attempt.
                if (saveTime.Day < serverTime.Day || saveTime.Month < serverTime.Month || saveTime.Year < serverTime.Year)
                {
                    dailyMission[item.Key] = 0;

                    ES2.Save(dailyMission, DataKey.ES2ID_pData_dailyMission);                    
                    CloudDataManager.Instance.TryCloudSave();
                }
            }
        }
    }

    /// <summary>
    /// Counts how many ids from both Constants wear lists are in items, and returns true only when
    /// that count reaches the combined length of the two lists. Two empty lists give 0 &gt;= 0,
    /// which is true.
    /// </summary>
    public static bool CheckUintyWear()
    {
        int checkCount = 0;
        for (int i = 0; i < Constants.playerUnityWear.Length; i++)
        {
            if (items.Contains(Constants.playerUnityWear[i]))
                checkCount++;
        }
        for (int i = 0; i < Constants.boyUnityWear.Length; i++)
        {
            if (items.Contains(Constants.boyUnityWear[i]))
                checkCount++;
        }

        int totalCount = Constants.playerUnityWear.Length+ Constants.boyUnityWear.Length;
        if (checkCount >= totalCount)
            return true;

        return false;
    }
    
    /// <summary>
    /// Maps episodes 6, 11, 15, 18, 21 and 24 to rows 0 through 5. Any other episode number leaves
    /// idx at 0 and marks the row for episode 6. This mapping must match ContainsDateClear.
    /// </summary>
    public static void SetDateClear(int episodeNo, int boyIdx)
    {
        int idx = 0;
        switch (episodeNo)
        {
            case 6:
                idx = 0;
                break;
            case 11:
                idx = 1;
                break;
            case 15:
                idx = 2;
                break;
            case 18:
                idx = 3;
                break;
            case 21:
                idx = 4;
                break;
            case 24:
                idx = 5;
                break;
        }
        
        dateClear[idx, boyIdx] = true;
        ES2.Save(dateClear, DataKey.ES2ID_date_clear);
    }
    
    /// <summary>
    /// Uses the same episode-to-row mapping as SetDateClear, so an unlisted episode reads row 0.
    /// </summary>
    public static bool ContainsDateClear(int episodeNo, int boyIdx)
    {
        int idx = 0;
        switch (episodeNo)
        {
            case 6:
                idx = 0;
                break;
            case 11:
                idx = 1;
                break;
            case 15:
                idx = 2;
                break;
            case 18:
                idx = 3;
                break;
            case 21:
                idx = 4;
                break;
            case 24:
                idx = 5;
                break;
        }
        
        return dateClear[idx, boyIdx];
    }
    
    public static void UpdateStoryState(int idx, Enums.StoryState state = Enums.StoryState.opened)
    {
        
    }

    /// <summary>
    /// Both the show and the reward state set their own flag in isSNSShare. Only the reward state
    /// also pays out.
    /// </summary>
    public static void ShareSNS(Enums.SNSShareList shareIdx, Enums.SNSType snsType = Enums.SNSType.twitter, Enums.SNSShareState state = Enums.SNSShareState.show)
    {
        // The reward tier is picked by comparing shareIdx against enum ranges, so each group of
        // SNSShareList values must stay declared next to each other for these range tests to hold.
        // Anything outside the listed ranges falls to entry 5.
        if (state == Enums.SNSShareState.reward)
        {
            // 보상
            ulong reward = 0;

            // 복장
            if (shareIdx >= Enums.SNSShareList.pDress_0_0 && shareIdx <= Enums.SNSShareList.pDress_2_3)
                reward = (ulong)Constants.wearShareReward[1];
            else if (shareIdx >= Enums.SNSShareList.pDress_set_0 && shareIdx <= Enums.SNSShareList.pDress_set_2)
                reward = (ulong)Constants.wearShareReward[0];
            else if (shareIdx >= Enums.SNSShareList.bDress_0_0 && shareIdx <= Enums.SNSShareList.bDress_5_1)
                reward = (ulong)Constants.wearShareReward[2];
            else if (shareIdx == Enums.SNSShareList.pDress_unity)
                reward = (ulong)Constants.wearShareReward[0];
            else if (shareIdx == Enums.SNSShareList.pDress_special)
                reward = (ulong)Constants.wearShareReward[0];

            // 소지품
            else if (shareIdx >= Enums.SNSShareList.coupleDress_0_0 && shareIdx <= Enums.SNSShareList.coupleDress_5_1)
                reward = (ulong)Constants.wearShareReward[3];                        
            // 컷씬
            else if (shareIdx >= Enums.SNSShareList.nDate_0_0 && shareIdx <= Enums.SNSShareList.nEnding)
                reward = (ulong)Constants.wearShareReward[4];
            // 전체 공유
            else
                reward = (ulong)Constants.wearShareReward[5];

            // Uses AddWealth's defaults, so the reward goes to the cash slot with a toast.
            AddWealth(reward);
        }

        // The flag is set even when it was already true, and the whole array is saved again each
        // time.
        isSNSShare[(int)shareIdx, (int)snsType, (int)state] = true;

        ES2.Save(isSNSShare, DataKey.ES2ID_pDataBase_isSNSShare);
        CloudDataManager.Instance.TryCloudSave();
    }

    #endregion //Other Methods

    #region Save Data

    /// <summary>
    /// Each key is SecurityPlayerPrefs.MakeHash of a readable literal, computed once when DataKey
    /// is first used. Editing a literal changes which key Init looks up, so the field would then
    /// load its default instead of existing data.
    /// </summary>
    public class DataKey
    {
        /// <summary>
        /// The hashed literal uses the pData prefix, not the pDataBase prefix in the field name.
        /// The literal is what decides the stored key.
        /// </summary>
        public static string ES2ID_pDataBase_bool = SecurityPlayerPrefs.MakeHash("ES2ID_pData_bool");
        public static string ES2ID_pDataBase_dailyPackage = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_dailyPackage");

        public static string ES2ID_wealthInfo_value_0 = SecurityPlayerPrefs.MakeHash("ES2ID_wealthInfo_value_0");
        public static string ES2ID_wealthInfo_value_1 = SecurityPlayerPrefs.MakeHash("ES2ID_wealthInfo_value_1");
        public static string ES2ID_wealthInfo_value_2 = SecurityPlayerPrefs.MakeHash("ES2ID_wealthInfo_value_2");
        public static string ES2ID_pDataBase_isClearGame = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_isClearGame");
        public static string ES2ID_pDataBase_isClearUnityN = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_isClearUnityN");
        public static string ES2ID_pDataBase_isClearUnityS = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_isClearUnityS");

        public static string ES2ID_pDataBase_userID = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_userID");

        public static string ES2ID_pDataBase_name = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_name");
        public static string ES2ID_pDataBase_integer = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_integer");

        public static string ES2ID_pDataBase_isClearTutorial = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_isClearTutorial");
        public static string ES2ID_pDataBase_isClearWealthEvent = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_isClearWealthEvent");
        public static string ES2ID_pDataBase_isClearProlog = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_isClearProlog");
        public static string ES2ID_pDataBase_isClearReview = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_isClearReview");
        public static string ES2ID_pDataBase_isNormalEnding = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_isNormalEnding");

        public static string ES2ID_pDataBase_dailyReward = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_dailyReward");
        public static string ES2ID_pDataBase_freeGacha = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_freeGacha");
        public static string ES2ID_pDataBase_isADFree = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_isADFree");

        public static string ES2ID_pDataBase_buyPkg = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_buyPkg");

        public static string ES2ID_pDataBase_items = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_items");
        public static string ES2ID_pDataBase_parts = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_parts");

        #region RoomItems

        public static string ES2ID_room_items = SecurityPlayerPrefs.MakeHash("ES2ID_room_items");
        public static string ES2ID_locker_items = SecurityPlayerPrefs.MakeHash("ES2ID_locker_items");
        public static string ES2ID_room_story_reward = SecurityPlayerPrefs.MakeHash("ES2ID_room_story_reward");

        #endregion //RoomItems

        #region Illust, MiniCut

        public static string ES2ID_pDataBase_illust = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_illust");
        public static string ES2ID_pDataBase_minicut = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_minicut");

        #endregion //Illust, MiniCut

        #region Mission

        public static string ES2ID_pData_mission = SecurityPlayerPrefs.MakeHash("ES2ID_pData_mission");
        public static string ES2ID_pData_dailyMission = SecurityPlayerPrefs.MakeHash("ES2ID_pData_dailyMission");
        public static string ES2ID_pData_dailyMissionTime = SecurityPlayerPrefs.MakeHash("ES2ID_pData_dailyMissionTime");

        #endregion //Mission

        #region Date Clear

        public static string ES2ID_clear_boys = SecurityPlayerPrefs.MakeHash("ES2ID_clear_boys");
        public static string ES2ID_date_clear = SecurityPlayerPrefs.MakeHash("ES2ID_date_clear");
        public static string ES2ID_story_choice = SecurityPlayerPrefs.MakeHash("ES2ID_story_choice");

        #endregion Date Clear

        // SNS 공유
        public static string ES2ID_pDataBase_isSNSShare = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_isSNSShare");

        public static string ES2ID_pDataBase_isUnityIllust = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_isUnityIllust");
        
        public static string ES2ID_pData_curEpisode = SecurityPlayerPrefs.MakeHash("ES2ID_pData_curEpisode");
        public static string ES2ID_pData_cp = SecurityPlayerPrefs.MakeHash("ES2ID_pData_cp");
        public static string ES2ID_pData_gp = SecurityPlayerPrefs.MakeHash("ES2ID_pData_gp");
        public static string ES2ID_pData_mileage = SecurityPlayerPrefs.MakeHash("ES2ID_pData_mileage");
        public static string ES2ID_pData_chr = SecurityPlayerPrefs.MakeHash("ES2ID_pData_chr");
        public static string ES2ID_pData_chrParts = SecurityPlayerPrefs.MakeHash("ES2ID_pData_chrParts");

        public static string ES2ID_pDataBase_roomFree = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_roomFree");
        public static string ES2ID_pDataBase_mileageGacha = SecurityPlayerPrefs.MakeHash("ES2ID_pDataBase_mileageGacha");
        public static string ES2ID_pData_freeGacha = SecurityPlayerPrefs.MakeHash("ES2ID_pData_freeGacha");
    }

    #endregion //Save Data
}
