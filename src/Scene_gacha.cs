/*
 * Runs the gacha scene: single and five pulls, a daily free pull and mileage rewards. Init starts
 * a coroutine that fetches server time to decide whether the free button is enabled, and sets the
 * reward button from mileage; InitUI fills the cost labels and mileage bar. Each pull goes through
 * GachaAction, which adds mileage, draws weighted results with Rand and FindGachaItem, grants
 * items or tickets, fills the result grid, saves to the cloud and, after a delay, refreshes the
 * bar, reward button and wealth. The static fields carry state across scenes: gachaStartFlag marks
 * an open result popup, and bcstBoyNo with bcstStory decide where Back returns.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using FenbeNia;

public partial class Scene_gacha : MonoBehaviour
{
    Scene_gacha.State state;
    private int _idx;
    public GameObject go;
    public UILabel oneText;
    public UILabel fiveText;
    public UISlider slideMileage;
    public GameObject rewardBtn;
    public GameObject freeGachaBtn;
    /// <summary>
    /// Server time from the last successful fetch; a free pull stores it as the free pull time.
    /// </summary>
    private DateTime serverTime;
    
    /// <summary>
    /// Set true when a pull starts and false when the result popup closes through btn1.
    /// </summary>
    public static bool gachaStartFlag = false;
    /// <summary>
    /// A value above -1 makes Back hand this index and bcstStory to Scene_bcst and return there,
    /// resetting both.
    /// </summary>
    public static int bcstBoyNo = -1;
    public static bool bcstStory = false;

    void Start()
    {
        Init();
        InitUI();
    }

    void Init()
    {
        UIManager.Instance.AudioPlayMusic("bg_gacha");
        StartCoroutine(this.ChangeFreeBtn());
        this.ChangeRewardBtn();

        PDataBase.UpdateWealthInfo();
    }

    void InitUI()
    {
        SetGachaCountText();
        ViewSlidMileage();
    }
        
    /// <summary>
    /// Disables the free button first, so it stays off while the request is pending, then fetches
    /// server time and decides from it whether the free pull is offered.
    /// </summary>
    private IEnumerator ChangeFreeBtn()
    {
        // UI 활성비활성처리
        this.ViewChangeFreeBtn(false);

        // 서버시간 호출
        WWW www = new WWW("http://billing.example/GetServerTimer");
        yield return www;

        // On failure the error is logged and the coroutine stops with the button still disabled
        // and serverTime unchanged.
        if (www.error != null)
        {
            Debug.LogError( www.error );
            www.Dispose();
            yield break;
        }

        var data = new JSONObject(www.text);
        www.Dispose();
        // Expects JSON whose "Item" array's first element holds a "servertime" string that
        // DateTime.Parse accepts.
        this.serverTime = DateTime.Parse(data["Item"][0]["servertime"].str);

        // 한번이라도 돌렸는가?
        bool viewFlag = false;
        // The free pull is offered only between 72000 and 79200 seconds past midnight, i.e. 20:00
        // to 22:00 inclusive.
        if (this.serverTime.TimeOfDay.TotalSeconds >= 72000 && this.serverTime.TimeOfDay.TotalSeconds <= 79200)
        {
            // The used flag is cleared when the stored free pull time's day, month or year
            // component is lower than the server's, each compared on its own.
            if (PDataBase.FreeGachaTime.Day < this.serverTime.Day ||
                PDataBase.FreeGachaTime.Month < this.serverTime.Month ||
                PDataBase.FreeGachaTime.Year < this.serverTime.Year)
            {
                PData.FreeGacha = false;
            }
            // Inside the window the button is enabled only while the free pull is still unused.
            if (PData.FreeGacha)
            {
                viewFlag = false;
            }
            else
            {
                viewFlag = true;
            }
        }
        else
        {
            // Outside the window the flag is cleared and the button disabled.
            PData.FreeGacha = false;
            viewFlag = false;
        }
        // UI 활성비활성처리
        this.ViewChangeFreeBtn(viewFlag);
    }

    private void ViewChangeFreeBtn(bool flag)
    {
        // The UIButton and collider are toggled together so a disabled button neither changes
        // state nor receives clicks.
        if (flag)
        {
            freeGachaBtn.GetComponent<UIButton>().enabled = true;
            freeGachaBtn.GetComponent<BoxCollider>().enabled = true;
            freeGachaBtn.GetComponent<UIButton>().normalSprite2D = Resources.Load<Sprite>("image/0base/btn_2_1");
            freeGachaBtn.transform.GetChild(1).GetComponent<UILabel>().effectColor = Lumi.HexToColor("2A5B74");
        }
        else
        {
            freeGachaBtn.GetComponent<UIButton>().normalSprite2D = Resources.Load<Sprite>("image/0base/btn_2_3");
            freeGachaBtn.GetComponent<UIButton>().enabled = false;
            freeGachaBtn.GetComponent<BoxCollider>().enabled = false;
            freeGachaBtn.transform.GetChild(1).GetComponent<UILabel>().effectColor = Lumi.HexToColor("676767");
        }
    }

    private void ChangeRewardBtn()
    {
        // Mileage below 300 is tier 0, 300 to 499 tier 1, 500 and above tier 2.
        int rewardTier = 0;
        if (PData.Mileage >= 300 && PData.Mileage < 500)
        {
            rewardTier = 1;
        }
        else if (PData.Mileage >= 500)
        {
            rewardTier = 2;
        }

        // The symbol shows while fewer rewards were claimed than the tier allows, the lock
        // otherwise; e.g. mileage 520 with one claim shows the symbol.
        if (PData.MileageGacha < rewardTier)
        {
            rewardBtn.transform.Find("symbol").gameObject.SetActive(true);
            rewardBtn.transform.Find("lock").gameObject.SetActive(false);
        }
        else
        {
            rewardBtn.transform.Find("symbol").gameObject.SetActive(false);
            rewardBtn.transform.Find("lock").gameObject.SetActive(true);
        }
    }
    
    private void ViewSlidMileage()
    {
        // The float cast avoids integer division, which would keep the bar at 0 until mileage
        // reached the cap.
        slideMileage.value = (float)PData.Mileage / XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxMileage, 0).Value;
    }

    private void SetGachaCountText()
    {
        // Labels show costs as negative numbers.
        oneText.text = string.Format("-{0}", Constants.GachaOne);
        fiveText.text = string.Format("-{0}", Constants.GachaFive);
    }

    /// <summary>
    /// The first claim grants the voice items, the second a room coupon; the claim count rises on
    /// each claim. A claim needs the mileage tier of ChangeRewardBtn: 300 for the first, 500 for
    /// the second.
    /// </summary>
    private void OpenRewardPu()
    {
        // E.g. mileage 450 gives tier 1, so with one claim already made the method returns without
        // granting anything.
        if (PData.MileageGacha >= (PData.Mileage >= 500 ? 2 : PData.Mileage >= 300 ? 1 : 0))
            return;

        if (PData.MileageGacha == 0)
        {
            for (int i = 0; i < Constants.gachaMileageRewardVoice.Length; i++)
            {
                PData.Item.GetItem(Constants.gachaMileageRewardVoice[i]);
            }
            UIManager.OpenPu("Panel_puGetVoice");
        }
        else if (PData.MileageGacha == 1)
        {
            //룸 쿠폰획득
            PData.RoomItem.BuyItem(9);
            UIManager.SetActiveChild("Panel_puGoRoom", true);
        }
        // Incremented after either grant so the next claim moves on to the next reward.
        PData.MileageGacha++;
        ChangeRewardBtn();
    }

    private void OneGacha(bool freeFlag = false)
    {
        // A free pull skips the wealth check, records the pull as used with the server time and
        // passes the free flag on for the shorter refresh delay.
        if (freeFlag)
        {
            PData.FreeGacha = true;
            PDataBase.FreeGachaTime = this.serverTime;
            GachaAction(Constants.GachaOne, true);
        }
        else
        {
            var wealthInfo = new WealthInfo(0, Constants.GachaOne);
            // Only an S_OK check proceeds; the check is handed the charge popup callback for other
            // results.
            if (WealthInfo.CheckWealth(wealthInfo, true, UIManager.OpenChargePuCallback) == WealthInfo.ErrorCode.S_OK)
            {
                PDataBase.UpdateWealthInfo();
                UIManager.SendRetention(string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.gacha_use_count), 1));
                GachaAction(Constants.GachaOne);
            }
        }
    }

    private void FiveGacha()
    {
        var wealthInfo = new WealthInfo(0, Constants.GachaFive);
        if (WealthInfo.CheckWealth(wealthInfo, true, UIManager.OpenChargePuCallback) == WealthInfo.ErrorCode.S_OK)
        {
            PDataBase.UpdateWealthInfo();
            UIManager.SendRetention(string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.gacha_use_count), 5));
            // The draw count is one more than GachaFive, and it must not exceed the result grid's
            // child count because each draw fills child i.
            GachaAction(Constants.GachaFive + 1);
        }
    }

    private void AddMileage(int point)
    {
        // Adds nothing once mileage is at the cap; otherwise adds up to the cap, e.g. with a cap
        // of 600, mileage 590 plus 20 becomes 600.
        if (PData.Mileage < XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxMileage, 0).Value)
        {
            int sum = PData.Mileage + point;
            if (sum > (XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxMileage, 0).Value))
            {
                // Adds exactly the distance left to the cap.
                PData.Mileage += XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxMileage, 0).Value - PData.Mileage;
            }
            else
            {
                PData.Mileage += point;
            }
        }
    }
    

    
    private void GachaAction(int count, bool freeFlag = false)
    {
        UIManager.Instance.AudioPlay(Constants.mainSFXGacha);
        gachaStartFlag = true;
        // 마일리지 추가
        if (count == 1)
        {
            // A single draw earns 3 mileage; any other count earns 20.
            AddMileage(3);
        }
        else
        {
            AddMileage(20);
        }

        // The popup returned here is kept in go so btn1 can reset its grid later.
        var activeGo = UIManager.SetActiveChildReturn("Panel_puGacha5", true, true);
        go = activeGo;

        // The animator flag is false for a single pull and true otherwise.
        if (count == Constants.GachaOne)
        {
            activeGo.GetComponent<Animator>().SetBool("aniFlag", false);
        }
        else
        {
            activeGo.GetComponent<Animator>().SetBool("aniFlag", true);
        }


        var resultGrid = activeGo.transform.GetChild(2).gameObject;

        // Children 0–2 are placed at y 650 and the rest at 540, keeping their x; btn1 repeats this
        // on close.
        for (int j = 0; j < resultGrid.transform.childCount; j++) {
            float posY = 0f;
            if (j < 3) {
                posY = 650f;
            }
            else {
                posY = 540f;
            }
            resultGrid.transform.GetChild (j).transform.localPosition = new Vector3 (resultGrid.transform.GetChild (j).transform.localPosition.x, posY, 0);
        }

        for (int i = 0; i < count; i++)
        {
            // Each draw counts toward the gacha mission, then picks a weighted index from
            // gachaPercent and maps it to a type and boy.
            PDataBase.UpdateMission(Enums.MissionType.gacha);
            // 가챠 아이템을 정한다.
            int gachaNo = Rand(gachaPercent);
            var item = FindGachaItem(gachaNo);

            var spName = string.Empty;
            var nameStr = string.Empty;
            bool isLockType = false;

            var type = (int)item["type"];
            // 틱켓타입이면
            if (type == 2)
            {
                // Type 2 is a ticket: one unit is added to wealth slot 1 and the ticket box sprite
                // and name are shown.
                PDataBase.wealth[1].AddGachaValue(1);
                spName = "ticket2_3";
                nameStr = XMLTable.StringTable.GetMent(Enums.StringTableType.gacha_item_box, 3);
            }
            // 아이템 타입이 틱켓이아니면
            else
            {
                var boyIdx = (int)item["boyIdx"];
                // Collects the gacha table rows of this type and boy, then keeps those whose
                // voiceNo the player does not own.
                var voice = from t in XMLTable.TableBase.GetTable<XMLTable.GachaTable>(Enums.Table.gacha)
                            where t.type == type && t.boyIdx == boyIdx
                            select t;
                List<XMLTable.GachaTable> newVoice = new List<XMLTable.GachaTable>();
                foreach (var item2 in voice)
                {
                    if (PDataBase.items.Contains(item2.voiceNo) == false)
                    {
                        newVoice.Add(item2);

                    }
                }

                if (newVoice.Count > 0)
                {
                    // Shuffling and taking the first element gives a uniform pick among the
                    // unowned rows.
                    var voice2 = ShuffleList(newVoice);
                    var gachaItem = voice2[0];
                    
                    PData.Item.GetItem(gachaItem.voiceNo);
                    // 보이스라면 미션
                    switch (type)
                    {
                        // Type 0 counts toward the voice mission and its sprite uses the one-based
                        // boy number; these sprites are scaled to 0.8 below.
                        case 0:
                            PDataBase.UpdateMission(Enums.MissionType.voice);
                            spName = string.Format("item_1voice_b{0}", gachaItem.boyIdx + 1);
                            nameStr = gachaItem.name;
                            isLockType = true;
                            break;

                        case 1:
                            PDataBase.UpdateMission(Enums.MissionType.bcst);
                            spName = "item_scenario";
                            nameStr = gachaItem.name;
                            break;
                    }
                }
                else if (newVoice.Count <= 0)
                {
                    // When every matching row is already owned, the draw becomes a ticket instead.
                    PDataBase.wealth[1].AddGachaValue(1);
                    spName = "ticket2_3";
                    nameStr = XMLTable.StringTable.GetMent(Enums.StringTableType.gacha_item_box, 3);
                }
            }

            // Result slot i shows the sprite and name of draw i.
            resultGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISprite>().spriteName = spName;
            resultGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetComponent<UISprite>().MakePixelPerfect();
            if (isLockType)
            {
                resultGrid.transform.GetChild(i).GetChild(1).GetChild(0).transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            }
            resultGrid.transform.GetChild(i).GetChild(1).GetChild(1).GetComponent<UILabel>().text = nameStr;
        }
        
        // One cloud save after all draws of this pull.
        SA.Common.Pattern.Singleton<FenbeNia.CloudDataManager>.Instance.TryCloudSave();
        
        // Free pulls wait 7 seconds and others 9 seconds before the top bar, mileage bar and
        // reward button refresh.
        StartCoroutine(DelayTopBarUpdate(freeFlag));
    }

    private IEnumerator DelayTopBarUpdate(bool freeFlag)
    {
        if (freeFlag)
        {
            yield return new WaitForSeconds(7f);
        }
        else
        {
            yield return new WaitForSeconds(9f);
        }
        ViewSlidMileage();
        ChangeRewardBtn();
        PDataBase.UpdateWealthInfo();
        if (freeFlag)
        {
            // After a free pull the button is disabled once the delay ends.
            ViewChangeFreeBtn(false);
        }
    }
    
    private Hashtable FindGachaItem(int gachaNo)
    {
        int _type = 0;
        int _boyIdx = 0;
        // Indexes 0–5 give type 0 for boys 0–5, 6–11 give type 1 for boys 0–5, and 12 gives type
        // 2; any other value, including -1, keeps type 0 and boy 0.
        switch (gachaNo)
        {
            case 0:
                _type = 0;
                _boyIdx = 0;
                break;
            case 1:
                _type = 0;
                _boyIdx = 1;
                break;
            case 2:
                _type = 0;
                _boyIdx = 2;
                break;
            case 3:
                _type = 0;
                _boyIdx = 3;
                break;
            case 4:
                _type = 0;
                _boyIdx = 4;
                break;
            case 5:
                _type = 0;
                _boyIdx = 5;
                break;
            case 6:
                _type = 1;
                _boyIdx = 0;
                break;
            case 7:
                _type = 1;
                _boyIdx = 1;
                break;
            case 8:
                _type = 1;
                _boyIdx = 2;
                break;
            case 9:
                _type = 1;
                _boyIdx = 3;
                break;
            case 10:
                _type = 1;
                _boyIdx = 4;
                break;
            case 11:
                _type = 1;
                _boyIdx = 5;
                break;
            case 12:
                _type = 2;
                _boyIdx = 0;
                break;
        }

        Hashtable itemValue = new Hashtable();
        itemValue.Add("type", _type);
        itemValue.Add("boyIdx", _boyIdx);
        return itemValue;
    }

    /// <summary>
    /// Shared by Rand across all instances.
    /// </summary>
    public static System.Random random = new System.Random();

    /// <summary>
    /// Thirteen weights in FindGachaItem order, summing to 100: the six type-0 entries take 50, the
    /// six type-1 entries 20 and the ticket 30.
    /// </summary>
    private float[] gachaPercent = new float[] { 15f, 10f, 9f, 7f, 5f, 4f, 5f, 4f, 3f, 3f, 3f, 2f, 30f };

    /// <summary>
    /// Picks an index with chance proportional to its weight, returning -1 for a zero total.
    /// </summary>
    private int Rand(float[] rateTable)
    {
        float total = 0;
        for (int i = 0; i < rateTable.Length; i++)
        {
            total += rateTable[i];
        }

        if (total == 0f) return -1;

        // E.g. with gachaPercent a point of 27 passes 15 (12 left), passes 10 (2 left), then falls
        // under 9, returning index 2.
        float randomPoint = (float)random.NextDouble() * total;

        int idx = 0;

        for (int i = 0; i < rateTable.Length; i++)
        {
            if (randomPoint < rateTable[i])
            {
                return idx;
            }
            else
            {
                randomPoint -= rateTable[i];
                idx++;
            }
        }
        // Reached only if float rounding leaves the point at or past the last weight.
        return -1;
    }

    /// <summary>
    /// Returns the items in random order by repeatedly moving a random element out of inputList, so
    /// inputList is empty afterwards.
    /// </summary>
    public List<E> ShuffleList<E>(List<E> inputList)
    {
        List<E> randomList = new List<E>();

        // A new Random per call, separate from the shared static one.
        System.Random r = new System.Random();
        int randomIndex = 0;
        while (inputList.Count > 0)
        {
            randomIndex = r.Next(0, inputList.Count); //Choose a random object in the list
            randomList.Add(inputList[randomIndex]); //add it to the new, random list
            inputList.RemoveAt(randomIndex); //remove to avoid duplicates
        }

        return randomList; //return the new random list
    }



    private void OnClick(GameObject gui)
    {
        if (gui.name == string.Empty) { }

        else if (gui.name == "back")
        {
            if (bcstBoyNo > -1)
            {
                Scene_bcst.boyIdx = bcstBoyNo;
                bcstBoyNo = -1;
                Scene_bcst.story = bcstStory;
                bcstStory = false;
                UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POPFORNAME, UIManager.Scene.bcst);
            }
            else
            {
                UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POP);
            }
        }
        else if (gui.name == "guide")
        {
            UIManager.SetActiveChild("Panel_puGuide", true);
        }
        else if (gui.name == "reward")
        {
            OpenRewardPu();
        }
        else if (gui.name == "closePuGetVoice")
        {
            UIManager.ClosePu();
        }
        else if (gui.name == "goRoomOk")
        {
            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.room);
        }
        else if (gui.name == "freeGacha")
        {
            OneGacha(true);
        }
        else if (gui.name == "one" || gui.name == "freeGacha")
        {
            OneGacha();
        }
        else if (gui.name == "five")
        {
            FiveGacha();
        }
        else if (gui.name == "btn1")
        {
            // Closing clears the start flag, hides the popup and resets the grid positions set in
            // GachaAction.
            gachaStartFlag = false;

            UIManager.SetActiveChild("Panel_puGacha5", false);

            var resultGrid = go.transform.GetChild(2).gameObject;

            for (int j = 0; j < resultGrid.transform.childCount; j++) {
                float posY = 0f;
                if (j < 3) {
                    posY = 650f;
                }
                else {
                    posY = 540f;
                }
                resultGrid.transform.GetChild (j).transform.localPosition = new Vector3 (resultGrid.transform.GetChild (j).transform.localPosition.x, posY, 0);
            }
        }
    }

    /// <summary>
    /// Drag-over only logs the object name.
    /// </summary>
    private void OnDragOver(GameObject gui)
    {
        Debug.Log("gui.name : " + gui.name);
    }
}
