/*
 * Acts as the game's central UI controller. While enabled it listens to ad, in-app purchase,
 * offerwall, video-ad and Twitter events and turns their results into wealth, daily-mission
 * progress, ad-free status and cloud saves. On Start it initializes ads, and from build index 0 it
 * pushes the logo scene. Button presses reach OnClick and are routed by the clicked GameObject's
 * name. Open popups are tracked in the topPanel stack: OpenPu and OpenChargePu push onto it,
 * ClosePu, ClosePuCharge and ClosePuEvent pop or end its top entry, and LoadLevel replaces it with
 * an empty stack before every scene action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using SA.Common.Pattern;
using UnityEngine.SceneManagement;

using XMLTable;
using static Enums;
using FenbeNia;

/// <summary>
/// Most members are static and reach per-instance state through Instance, so callers never need a
/// reference to the scene object.
/// </summary>
public class UIManager : UIManagerBase<UIManager>
{
    private static AndroidJavaObject _android;
    /// <summary>
    /// Created lazily and only on Android; on any other platform the getter returns null because
    /// _android is never assigned.
    /// </summary>
    public static AndroidJavaObject android
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
                if (_android == null)
                    _android = new AndroidJavaObject("net.daum.adam.publisher.sample.Adfit");

            return _android;
        }
    }

    public bool isHideBanner;

    /// <summary>
    /// Set true by the purchase, offerwall and video-ad buttons. ClosePuCharge reads it to choose
    /// between showing the charge-induce popup and simply clearing the flag.
    /// </summary>
    public static bool isClickBtn;

    public GameObject[] topPanel4Ins;

    public Texture2D tex4Save;
    public static Sprite sp4Twitter;
    /// <summary>
    /// Shared share state. OpenSnsShare fills idx and ment, the "shareTW" click fills tex,
    /// WealthChgEvent sets idx for the Twitter event, and OnTwitterPost reads idx to decide which
    /// reward to record.
    /// </summary>
    public static SNSShareInfo snsShareInfo;
    /// <summary>
    /// Popups in opening order, with the newest on top. The Close methods act only on the top
    /// entry, and LoadLevel replaces the whole stack.
    /// </summary>
    public Stack<GameObject> topPanel = new Stack<GameObject>();

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Every handler added here is removed in OnDisable, so a disable and re-enable cycle leaves
    /// exactly one subscription per event. The two OnTwitterPost overloads are chosen by each
    /// event's delegate type.
    /// </summary>
    private void OnEnable()
    {
        Day7ADLib.InitAdComplete += initAdComplete;

        Day7InappManager.PurchaseSucceedEvent += OnPurchaseSucceed;

        Day7OfferwallAds.Event_OfferwallSuccess += OfferwallSuccess;

        Day7VideoAdManager.Instance.Day7VideoAdFinished += BecomeVideoAdsFinished;

        TwitterManager.Instance.OnTwitterPostSuccess += OnTwitterPost;
        AndroidTwitterManager.Instance.OnAuthComplete += OnTwitterAuth;
        AndroidTwitterManager.Instance.OnPostComplete += OnTwitterPost;
    }

    private void OnDisable()
    {
        Day7ADLib.InitAdComplete -= initAdComplete;

        Day7InappManager.PurchaseSucceedEvent -= OnPurchaseSucceed;

        Day7OfferwallAds.Event_OfferwallSuccess -= OfferwallSuccess;

        Day7VideoAdManager.Instance.Day7VideoAdFinished -= BecomeVideoAdsFinished;

        TwitterManager.Instance.OnTwitterPostSuccess -= OnTwitterPost;
        AndroidTwitterManager.Instance.OnAuthComplete -= OnTwitterAuth;
        AndroidTwitterManager.Instance.OnPostComplete -= OnTwitterPost;
    }

    /// <summary>
    /// InitAD runs before anything else so the ad library is initialized before any scene is
    /// loaded. Build index 0 is treated as the boot scene, so the banner is hidden there and the
    /// logo scene is pushed.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        InitAD();

        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            UIFramework.Instance.SetActiveBanner(false);
            LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.logo);
        }

        // The scene-change hooks are attached in Start rather than OnEnable, so they are added
        // once per component start.
        BCSceneManager.Instance.SceneChangeStart += OnSceneChangeStart;
        BCSceneManager.Instance.SceneChangeEnd += OnSceneChangeEnd;
    }

    protected override void Update()
    {
        base.Update();

        // Each left click or touch spawns a touch particle at the pointer, converted from screen
        // to world space through mTouchParticleCamera.
        if (Input.GetMouseButtonDown(0))
        {
            GameObject particle = Instantiate(mTouchParticleObj);
            particle.transform.localPosition = mTouchParticleCamera.ScreenToWorldPoint(Input.mousePosition);
        }
    }

    /// <summary>
    /// Only resuming does anything: pause == false re-requests the server time, because time may
    /// have passed while the app was suspended.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
        }
        else
        {
            UIManager.Instance.GetServerTimer();
        }
    }

    public UISlider[] sliderOptions;

    public Camera mTouchParticleCamera;
    public GameObject mTouchParticleObj;

    public GameObject loadingProgress;
    /// <summary>
    /// The coroutine is started and stopped by its string name. Stopping by string only affects
    /// coroutines that were started with the same string.
    /// </summary>
    public void ShowLoadingProgress(bool flag)
    {
        this.loadingProgress.SetActive(flag);

        if (flag)
            StartCoroutine("LoadingProgressAction");
        else
            StopCoroutine("LoadingProgressAction");
    }
    /// <summary>
    /// Loops until ShowLoadingProgress(false) stops it. The fill grows by 0.02 every 0.02 s, so it
    /// goes from 0 to 1 in about 50 steps, roughly one second, and then wraps to 0.
    /// </summary>
    IEnumerator LoadingProgressAction()
    {
        float tempTime = 0.02f;
        float fillSum = 0;

        while (true)
        {
            fillSum += tempTime;

            if (fillSum >= 1)
                fillSum = 0;

            // Assumes the fill sprite is the first grandchild of loadingProgress.
            loadingProgress.transform.GetChild(0).GetChild(0).GetComponent<UI2DSprite>().fillAmount = fillSum;

            yield return new WaitForSeconds(tempTime);
        }
    }

    #region AD

    /// <summary>
    /// Initializes the ad library for a portrait 720x1280 layout in the device language, then the
    /// in-app manager. A stored ad-free flag is applied on every start, so purchased ad removal
    /// persists.
    /// </summary>
    public static void InitAD()
    {
        Day7ADLib.Instance.Init(Day7ADLib.Brand._ALSAVIO, Day7ADLib.Orientation.Portrait, new Vector2(720, 1280), Application.systemLanguage);

        Day7InappManager.Instance.Init();

        if (PDataBase.IsADFree)
            Day7ADLib.Instance.SetAdFree();
    }

    void initAdComplete(bool flag)
    {
    }

    /// <summary>
    /// Shows the front ad and the main icon only when the ad library reported a successful init;
    /// otherwise it does nothing.
    /// </summary>
    public static void InitAdMainScene()
    {
        if (Day7ADLib.Instance.isInitSuccess)
        {
            Day7ADLib.Instance.ShowADFront(Day7ADLib.AniType.scale);
            Day7ADLib.Instance.ShowADMainIcon();
        }
    }

    static void ClosedAdFrontDel()
    {
        if (IsSceneAtLastIdx(Scene.main))
        {
        }
    }

    #endregion

    #region SNS

    /// <summary>
    /// Before the first successful authentication, this call only starts authentication and the
    /// message is not posted. OnTwitterAuth then replays the last button by name, so the user's
    /// action is retried.
    /// </summary>
    void TwitterTextSend(string message)
    {
        if (!IsTwitterAuthenticated)
        {
            AndroidTwitterManager.Instance.AuthenticateUser();
        }
        else
        {
            AndroidTwitterManager.Instance.Post(message);
        }
    }

    void TwitterImageSend(string message, Sprite image)
    {
        if (!IsTwitterAuthenticated)
        {
            AndroidTwitterManager.Instance.AuthenticateUser();
        }
        else
        {
            // Apply uploads any pending pixel changes of the sprite's texture before it is handed
            // to Post.
            var tex = image.texture;
            tex.Apply();
            AndroidTwitterManager.Instance.Post(message, tex);
        }
    }

    void TwitterImageSend(string message, Texture2D tex)
    {
        if (!IsTwitterAuthenticated)
        {
            AndroidTwitterManager.Instance.AuthenticateUser();
        }
        else
        {
            AndroidTwitterManager.Instance.Post(message, tex);
        }
    }

    /// <summary>
    /// Waits for the end of the frame so ReadPixels captures the fully rendered screen. The RGB24
    /// texture without mipmaps is destroyed right after Post returns.
    /// </summary>
    IEnumerator TwitterScreenShotSend(string message)
    {
        if (!IsTwitterAuthenticated)
        {
            AndroidTwitterManager.Instance.AuthenticateUser();
        }
        else
        {
            yield return new WaitForEndOfFrame();
            int width = Screen.width;
            int height = Screen.height;

            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            // 현재 화면의 픽셀을 텍스쳐에 저장
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();

            AndroidTwitterManager.Instance.Post(message, tex);

            Destroy(tex);
        }
    }

    /// <summary>
    /// Starts false, is set true only by a successful OnTwitterAuth, and is not stored anywhere in
    /// this class, so it applies to the current run only.
    /// </summary>
    static bool IsTwitterAuthenticated;

    void OnTwitterInit(TWResult res)
    {
        Debug.Log("OnTwitterInit : " + res.IsSucceeded);

        if (res.IsSucceeded)
        {
        }
    }

    /// <summary>
    /// On success, builds a GameObject named lastGUIName and feeds it to OnClick. This re-runs the
    /// button ("shareTW" or an "evt" button) whose press triggered authentication.
    /// </summary>
    void OnTwitterAuth(TWResult res)
    {
        Debug.Log("OnTwitterAuth : " + res.IsSucceeded);

        if (res.IsSucceeded)
        {
            IsTwitterAuthenticated = true;
            OnClick(new GameObject(lastGUIName));
        }
    }

    /// <summary>
    /// On success, share indices other than SNSShareList.twitter record a reward share for that
    /// item. The twitter index, set by the rec_twitter event, instead clears that wealth event and
    /// refreshes the event popup if one is open. act_i_b is then invoked with (0, false).
    /// </summary>
    void OnTwitterPost(TWResult res)
    {
        Debug.Log("OnTwitterPost : " + res.IsSucceeded);

        if (res.IsSucceeded)
        {
            if (UIManager.snsShareInfo.idx != Enums.SNSShareList.twitter)
                PDataBase.ShareSNS(UIManager.snsShareInfo.idx, Enums.SNSType.twitter, Enums.SNSShareState.reward);
            else
            {
                PDataBase.ClearWealthEvent((int)WealthEvent.rec_twitter);
                PuWealthEvent scPuWealthEvent = GameObject.FindObjectOfType<PuWealthEvent>();
                if (scPuWealthEvent) scPuWealthEvent.UpdateUI();
            }

            if (null != act_i_b)
                act_i_b(0, false);
        }
    }

    /// <summary>
    /// Same handling as the TWResult overload, for events that report only a success flag.
    /// </summary>
    void OnTwitterPost(bool isSuccess)
    {
        Debug.Log("OnTwitterPost : " + isSuccess);

        if (isSuccess)
        {
            if (UIManager.snsShareInfo.idx != Enums.SNSShareList.twitter)
                PDataBase.ShareSNS(UIManager.snsShareInfo.idx, Enums.SNSType.twitter, Enums.SNSShareState.reward);
            else
            {
                PDataBase.ClearWealthEvent((int)WealthEvent.rec_twitter);
                PuWealthEvent scPuWealthEvent = GameObject.FindObjectOfType<PuWealthEvent>();
                if (scPuWealthEvent) scPuWealthEvent.UpdateUI();
            }

            if (null != act_i_b)
                act_i_b(0, false);
        }
    }

    #endregion

    // 무료충전
    void OfferwallSuccess(int point)
    {
        Debug.Log("give point : " + point);

        if (PDataBase.dailyMission.ContainsKey(DailyMissionType.free))
        {
            int freeCount = PDataBase.dailyMission[DailyMissionType.free];
            // The mission table holds strings, so int.Parse throws FormatException if an entry is
            // not numeric.
            if (freeCount < int.Parse(Constants.dailyMissionDatas[(int)DailyMissionType.free, (int)dailyMissionDataType.Cnt]))
            {
                point += int.Parse(Constants.dailyMissionDatas[(int)DailyMissionType.free, (int)dailyMissionDataType.Pnt]);
            }
        }
        else
        {
            point += int.Parse(Constants.dailyMissionDatas[(int)DailyMissionType.free, (int)dailyMissionDataType.Pnt]);
        }

        PDataBase.UpdateDailyMission(DailyMissionType.free);

        if (GameObject.FindObjectOfType<PuMission>())
        {
            GameObject.FindObjectOfType<PuMission>().UpdateDailyMissionData();
        }

        PDataBase.AddWealth((ulong)point, WealthInfo.Type.cash);
        // Cash is added before the cloud save so the save includes it.
        CloudDataManager.Instance.TryCloudSave();
    }

    #region Video Ads
    /// <summary>
    /// Set by the screens that start a video ad. _BecomeVideoAdsFinished calls the one that matches
    /// videoIdx once the ad finishes.
    /// </summary>
    public static Action sDateVideoAdAct;
    public static Action bcstPuVideoAdAct;
    public static Action bcstSVoiceVideoAdAct;

    /// <summary>
    /// Invoked with (0, false) after a successful Twitter post, if a listener is set.
    /// </summary>
    public static Action<int, bool> act_i_b;

    /// <summary>
    /// Set from the "videoAD_N" button name just before the ad is shown, and read when the ad
    /// finishes.
    /// </summary>
    public int videoIdx;

    /// <summary>
    /// Set by "evt" and "shareTW" clicks so OnTwitterAuth can replay that click after
    /// authentication.
    /// </summary>
    public string lastGUIName;

    public void BecomeVideoAdsFinished()
    {
        StartCoroutine(_BecomeVideoAdsFinished());
    }

    /// <summary>
    /// Waits half a second, runs the per-ad callback chosen by videoIdx, then grants the daily
    /// video mission reward. Unlike the offerwall, nothing is granted and the mission is not
    /// updated once the count reaches Cnt, because point stays 0.
    /// </summary>
    IEnumerator _BecomeVideoAdsFinished()
    {
        yield return new WaitForSeconds(0.5f);

        print("BecomeVideoAdsFinished");

        switch (videoIdx)
        {
            // Indices 0 and 1 have no follow-up action and receive only the mission reward below.
            case 0:
            case 1:
                break;
            // 방청객 선물
            case 2:
                if (sDateVideoAdAct != null)
                    sDateVideoAdAct();
                break;
            // 방송실 보고가기
            case 3:
                if (bcstPuVideoAdAct != null)
                    bcstPuVideoAdAct();
                break;
            // 방송실 잠깐 듣기
            case 4:
                if (bcstSVoiceVideoAdAct != null)
                    bcstSVoiceVideoAdAct();
                break;
        }

        int point = 0;
        if (PDataBase.dailyMission.ContainsKey(DailyMissionType.video))
        {
            int videoCount = PDataBase.dailyMission[DailyMissionType.video];
            if (videoCount < int.Parse(Constants.dailyMissionDatas[(int)DailyMissionType.video, (int)dailyMissionDataType.Cnt]))
            {
                point = int.Parse(Constants.dailyMissionDatas[(int)DailyMissionType.video, (int)dailyMissionDataType.Pnt]);
            }
        }
        else
        {
            point = int.Parse(Constants.dailyMissionDatas[(int)DailyMissionType.video, (int)dailyMissionDataType.Pnt]);
        }

        // Wealth, mission count, open popups and the cloud save are all updated only when a reward
        // was actually granted.
        if (point > 0)
        {
            PDataBase.AddWealth((ulong)point, WealthInfo.Type.cash);
            PDataBase.UpdateDailyMission(DailyMissionType.video);

            if (GameObject.FindObjectOfType<PuMission>())
            {
                GameObject.FindObjectOfType<PuMission>().UpdateDailyMissionData();
            }

            if (GameObject.FindObjectOfType<PuCharge>())
                GameObject.FindObjectOfType<PuCharge>().UpdateVideoAD();

            CloudDataManager.Instance.TryCloudSave();
        }
    }
    #endregion

    #region Coupon
    /// <summary>
    /// Applies a server coupon reward chosen by compIdx. Cases 2 to 5 grant a package through
    /// BuyInappPackage with true, unlike the false used for real purchases. Those four also switch
    /// the ad library to ad-free, and IsADFree is set for every compIdx, including unknown ones.
    /// </summary>
    public static void CouponReward(CouponServerData.Reward reward)
    {
        int idx = reward.compIdx;

        switch (idx)
        {
            // 예약
            case 0:
                // The reservation reward uses the fixed Constants amount and voice list, not
                // reward.compCnt.
                PDataBase.AddWealth((ulong)Constants.ReserveReward, WealthInfo.Type.cash);

                for (int i = 0; i < Constants.reserveRewardVoice.Length; i++)
                    PData.Item.GetItem(Constants.reserveRewardVoice[i]);

                CloudDataManager.Instance.TryCloudSave();

                // Closes the current popup before opening the result panel. OpenPu with type 0
                // finds that panel by name, so it must already exist in the scene.
                ClosePu(0);
                OpenPu("Panel_puGetReservation");
                break;
            // 천원
            case 1:
                // Cases 1, 6 and 7 grant reward.compCnt of cash, gacha or voice respectively; 6
                // and 7 also queue a notice showing the amount.
                PDataBase.AddWealth((ulong)reward.compCnt, WealthInfo.Type.cash);
                CloudDataManager.Instance.TryCloudSave();
                break;
            // 프리미엄
            case 2:
                PData.BuyInappPackage(SKU.thevoice_gold_pk_premium, true);
                break;
            // 올드레스
            case 3:
                PData.BuyInappPackage(SKU.thevoice_gold_pk_alldress, true);
                break;
            // 청취권
            case 4:
                PData.BuyInappPackage(SKU.thevoice_gold_pk_ticket, true);
                break;
            // 재화
            case 5:
                PData.BuyInappPackage(SKU.thevoice_gold_pk_gold, true);
                break;
            // 뽑기권
            case 6:
                PDataBase.AddWealth((ulong)reward.compCnt, WealthInfo.Type.gacha);
                UIFramework.Instance.SetNoticeQueue(string.Format(StringTable.GetMent(StringTableType.getWealth, 0), WealthInfo.TypeKor.뽑기권, reward.compCnt));
                CloudDataManager.Instance.TryCloudSave();
                break;
            // 청취권
            case 7:
                PDataBase.AddWealth((ulong)reward.compCnt, WealthInfo.Type.voice);
                UIFramework.Instance.SetNoticeQueue(string.Format(StringTable.GetMent(StringTableType.getWealth, 0), WealthInfo.TypeKor.청취권, reward.compCnt));
                CloudDataManager.Instance.TryCloudSave();
                break;
            // 이벤트
            case 8:
                // The event coupon grants a fixed 4 gacha and 1500 cash regardless of compCnt.
                PDataBase.AddWealth(4, WealthInfo.Type.gacha);
                PDataBase.AddWealth(1500, WealthInfo.Type.cash);
                CloudDataManager.Instance.TryCloudSave();

                ClosePu(0);

                OpenPu("Panel_puGetCouponEvent");
                break;
            default:
                break;
        }

        if (idx == 2 || idx == 3 || idx == 4 || idx == 5)
        {
            Day7ADLib.Instance.SetAdFree();
        }

        PDataBase.IsADFree = true;
    }
    #endregion

    #region Inapp
    /// <summary>
    /// The four package ids are granted through BuyInappPackage. Any other id adds
    /// product_give_cash as cash and saves. Only the seven ids listed below turn on ad-free. Any
    /// open screen that shows packages or wealth is then refreshed, and the purchase is reported to
    /// the offerwall service.
    /// </summary>
    void OnPurchaseSucceed(Day7InappManager.Product product)
    {
        switch (product.product_id)
        {
            // 프리미엄
            case "thevoice_gold_pk_premium":
                PData.BuyInappPackage(SKU.thevoice_gold_pk_premium, false);
                break;
            // 올드레스
            case "thevoice_gold_pk_alldress":
                PData.BuyInappPackage(SKU.thevoice_gold_pk_alldress, false);
                break;
            // 재화
            case "thevoice_gold_pk_gold":
                PData.BuyInappPackage(SKU.thevoice_gold_pk_gold, false);
                break;
            // 청취권
            case "thevoice_gold_pk_ticket":
                PData.BuyInappPackage(SKU.thevoice_gold_pk_ticket, false);
                break;
            default:
                PDataBase.AddWealth((ulong)product.product_give_cash, WealthInfo.Type.cash);
                CloudDataManager.Instance.TryCloudSave();
                break;
        }

        if (product.product_id == "thevoice_gold_10000" ||
            product.product_id == "thevoice_gold_30000" ||
            product.product_id == "thevoice_gold_50000" ||
            product.product_id == "thevoice_gold_pk_premium" ||
            product.product_id == "thevoice_gold_pk_alldress" ||
            product.product_id == "thevoice_gold_pk_gold" ||
            product.product_id == "thevoice_gold_pk_ticket")
        {
            Day7ADLib.Instance.SetAdFree();
            PDataBase.IsADFree = true;
        }

        if (GameObject.FindObjectOfType<Scene_lobby>())
        {
            GameObject.FindObjectOfType<Scene_lobby>().CheckPackage();
        }

        if (GameObject.FindObjectOfType<PuCharge>())
        {
            GameObject.FindObjectOfType<PuCharge>().UpdateUI(false);
        }

        if (GameObject.FindObjectOfType<PuPremium>())
        {
            GameObject.FindObjectOfType<PuPremium>().UpdateUI();
        }

        if (GameObject.FindObjectOfType<PuWitchPremium>())
        {
            GameObject.FindObjectOfType<PuWitchPremium>().UpdateUI();
        }

        if (GameObject.FindObjectOfType<PuUnityWear>())
        {
            GameObject.FindObjectOfType<PuUnityWear>().UpdateUI();
        }

        // The product id is passed in both id arguments, together with the product cost.
        Day7OfferwallAds.Instance.SendBuy(null, product.product_id, product.product_id, product.product_cost);
    }

    #endregion

    /// <summary>
    /// Only asks while no review has been recorded. Confirming the two-button popup calls
    /// ReviewDel.
    /// </summary>
    public void OpenPuAppReview()
    {
        if (!PDataBase.IsClearReview)
        {
            UIFramework.Instance.OpenPopup(
                StringTable.GetMent(StringTableType.review, 0), "NOTICE",
                UIFramework.ButtonType.two, ReviewDel);
        }
	}

	/// <summary>
	/// The flag is set before the store page opens, so a second call returns early and the store is
	/// opened at most once.
	/// </summary>
	public void ReviewDel(object o)
	{
		if (PDataBase.IsClearReview)
			return;

		PDataBase.IsClearReview = true;

		Application.OpenURL(Constants.storeURL[0]);
	}

    /// <summary>
    /// If the default bundles are not cached at the current version, the download scene is pushed.
    /// Otherwise they are requested directly, and navigation continues in onABDownloadComplete.
    /// </summary>
    public static void DownloadAssetBundle(bool typeFlag = false, bool allFlag = false)
    {
        if (!Singleton<AssetBundleManager>.Instance.isCashedFileArray(Constants.GetABDefaultUrls(), Constants.GetABDefaultVersion()))
        {
            LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.download);
        }
        else
        {
            Singleton<AssetBundleManager>.Instance.downloadProgress = null;
            Singleton<AssetBundleManager>.Instance.downloadComplete = onABDownloadComplete;
            Singleton<AssetBundleManager>.Instance.assetBundleRequestArray(Constants.GetABDefaultUrls(), Constants.GetABDefaultVersion());
        }
    }

    /// <summary>
    /// Both callbacks are cleared first so a later bundle request does not re-enter this handler.
    /// The next scene is then chosen from Scene_main.startType. The INSERT cases pass main as
    /// oldScene, so LoadLevel uses its two-scene form.
    /// </summary>
    public static void onABDownloadComplete(bool isSuccess)
    {
        Singleton<AssetBundleManager>.Instance.downloadProgress = null;
        Singleton<AssetBundleManager>.Instance.downloadComplete = null;

        switch (Scene_main.startType)
        {
            case StartType.방송시작:
                LoadLevel(BCSceneManager.ACTION.ACTION_INSERT, UIManager.Scene.lobby, UIManager.Scene.main);
                break;
            case StartType.부실가기:
                LoadLevel(BCSceneManager.ACTION.ACTION_INSERT, UIManager.Scene.room, UIManager.Scene.main);
                break;
            case StartType.방송앨범:
                LoadLevel(BCSceneManager.ACTION.ACTION_INSERT, UIManager.Scene.album, UIManager.Scene.main);
                break;
            case StartType.로비방송:
                LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.bcst);
                break;
            case StartType.프롤로그:
                LoadLevel(BCSceneManager.ACTION.ACTION_INSERT, UIManager.Scene.prologue, UIManager.Scene.main);
                break;
            // For the cover start, bcst is pushed from lobby and replaces cover. From any other
            // top scene nothing is loaded.
            case StartType.커버방송:
                if (IsSceneAtLastIdx(UIManager.Scene.lobby))
                    LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.bcst);
                else if (IsSceneAtLastIdx(UIManager.Scene.cover))
                    LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.bcst);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Loads either from an asset bundle (name looked up in abPath) or from Resources at path +
    /// name. The "as T" cast yields null when the asset is missing or of another type.
    /// </summary>
    public static T LoadAsset<T>(string path, string name, bool assetBundle = false, string abPath = null) where T : UnityEngine.Object
    {
        UnityEngine.Object asset = null;
        if (assetBundle == true)
            asset = Singleton<AssetBundleManager>.Instance.getObject(name, typeof(T), abPath);
        else
            asset = Resources.Load<T>(path + name);

        return asset as T;
    }
    #region OpenPu ClosePu

    /// <summary>
    /// Member names are used as scene names through ToString in IsSceneAtLastIdx and LoadLevel, so
    /// renaming a member breaks scene lookup. The none member marks "no scene".
    /// </summary>
    public enum Scene
    {
        start, permission, logo, intro, main, ingame, download, prologue, tutorial, lobby, story, gacha, date, album, room, locker, cover, bcst, none
    }

    /// <summary>
    /// Shows each tutorial page at most once, because it is marked cleared before it is shown.
    /// Example: idx 0 loads sprite "Tuto_1" from the "tutorial" bundle.
    /// </summary>
    public static void OpenPuTutorial(int idx)
    {
        if (!PDataBase.isClearTutorial[idx])
        {
            PDataBase.ClearTutorial(idx);

            GameObject go = UIManagerBase<UIManager>.SetActiveChildReturn("Panel_puTutorial", true);

            string s = string.Format("Tuto_{0}", idx + 1);

            go.transform.GetChild(0).GetComponent<UI2DSprite>().sprite2D = LoadAsset<Sprite>(string.Empty, s, true, "tutorial");
        }
    }

    /// <summary>
    /// Fills the share panel. Types 0 and 3 show a player outfit (child 3, first slot), type 1 a
    /// boy item (child 3, second slot), and type 2 shows both together (child 4). Each path sets
    /// snsShareInfo.idx from the item's SNSkey. rewardType indexes Constants.wearShareReward for
    /// the "+N" label.
    /// </summary>
    public void OpenSnsShare(int type, int rewardType, XMLTable.PlayerPartsTable playerTbl = null, XMLTable.BoyItemTable boyTbl = null)
    {
        if (IsSceneAtLastIdx(UIManager.Scene.main))
            Day7ADLib.Instance.HideADMainIcon();

        // Plays the outfit-change sound through the UIManager instance of
        // PrinoToSingletonNewGameObject.
        PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay(Constants.mainSFXLookChange);

        var panelShare = SetActiveChildReturn("Panel_share", true, true);

        string ment = string.Empty;
        string itemName = string.Empty;
        int money = 0;
        int favor = 0;

        // Child 3 and child 4 of the panel are mutually exclusive layouts, and each branch
        // activates one and hides the other.
        if (type == 0 || type == 1 || type == 3)
        {
            panelShare.transform.GetChild(3).gameObject.SetActive(true);
            panelShare.transform.GetChild(4).gameObject.SetActive(false);
            panelShare.transform.GetChild(3).GetChild(0).GetChild(0).GetComponent<UI_Player>().SetSnsShareFlag(true);

            if (type == 0 || type == 3)
            {
                panelShare.transform.GetChild(3).GetChild(0).gameObject.SetActive(true);
                panelShare.transform.GetChild(3).GetChild(1).gameObject.SetActive(false);

                itemName = playerTbl.name;
                money = playerTbl.Cp;
                favor = playerTbl.Gp;

                // 세트
                if (playerTbl.type == 4 || playerTbl.type == 5)
                {
                    if (playerTbl.id == 29)
                    {
                        foreach (PlayerPartsTable t in XMLTableManager.table[Table.playerItem].OfType<PlayerPartsTable>().Where(t => t.setId == playerTbl.id && t.type != 5))
                        {
                            panelShare.transform.GetChild(3).GetChild(0).GetChild(0).GetComponent<UI_Player>().SetParts((UI_Player.PartsType)t.parts, t.imgBody, t.extraHair);
                        }
                    }
                    else
                    {
                        foreach (PlayerPartsTable t in XMLTableManager.table[Table.playerItem].OfType<PlayerPartsTable>().Where(t => t.setId == playerTbl.setId && t.type != 4))
                        {
                            panelShare.transform.GetChild(3).GetChild(0).GetChild(0).GetComponent<UI_Player>().SetParts((UI_Player.PartsType)t.parts, t.imgBody, t.extraHair);
                        }
                    }
                }
                else
                {
                    panelShare.transform.GetChild(3).GetChild(0).GetChild(0).GetComponent<UI_Player>().SetParts((UI_Player.PartsType)playerTbl.parts, playerTbl.imgBody, playerTbl.extraHair);
                }

                snsShareInfo.idx = (SNSShareList)playerTbl.SNSkey;
                // Types 0 and 3 both use message index 0. Type 1 uses message index type, which is
                // 1.
                ment = string.Format(StringTable.GetMent(StringTableType.wearShare, 0), itemName, money, favor);
            }
            else if (type == 1)
            {
                panelShare.transform.GetChild(3).GetChild(0).gameObject.SetActive(false);
                panelShare.transform.GetChild(3).GetChild(1).gameObject.SetActive(true);

                itemName = boyTbl.name;
                money = boyTbl.Fp;
                favor = boyTbl.Gp;

                panelShare.transform.GetChild(3).GetChild(1).GetChild(0).GetChild(0).GetComponent<UI_Chr>().Init(boyTbl.boyIdx);
                panelShare.transform.GetChild(3).GetChild(1).GetChild(0).GetChild(0).GetComponent<UI_Chr>().SetParts(boyTbl);

                snsShareInfo.idx = (SNSShareList)boyTbl.SNSkey;
                ment = string.Format(StringTable.GetMent(StringTableType.wearShare, type), itemName, money, favor);
            }

            // Activates the first sibling marker under the parent's child 1. The type 2 path
            // activates the second one.
            panelShare.transform.parent.GetChild(1).GetChild(0).gameObject.SetActive(true);
        }
        else if (type == 2)
        {
            itemName = boyTbl.name;
            ment = string.Format(StringTable.GetMent(StringTableType.wearShare, type), itemName);

            panelShare.transform.GetChild(3).gameObject.SetActive(false);
            panelShare.transform.GetChild(4).gameObject.SetActive(true);
            panelShare.transform.GetChild(4).GetChild(0).GetChild(0).GetComponent<UI_Player>().SetSnsShareFlag(true);

            // First applies set 4's pieces other than type 4 to the player preview, then the
            // pieces whose setId equals the boy item's id. The second loop's SetParts calls
            // therefore run last.
            foreach (PlayerPartsTable t in XMLTableManager.table[Table.playerItem].OfType<PlayerPartsTable>().Where(t => t.setId == 4 && t.type != 4))
            {
                panelShare.transform.GetChild(4).GetChild(0).GetChild(0).GetComponent<UI_Player>().SetParts((UI_Player.PartsType)t.parts, t.imgBody, t.extraHair);
            }

            foreach (PlayerPartsTable t in XMLTableManager.table[Table.playerItem].OfType<PlayerPartsTable>().Where(t => t.setId == boyTbl.id))
            {
                panelShare.transform.GetChild(4).GetChild(0).GetChild(0).GetComponent<UI_Player>().SetParts((UI_Player.PartsType)t.parts, t.imgBody, t.extraHair);
            }

            panelShare.transform.GetChild(4).GetChild(1).GetChild(0).GetChild(0).GetComponent<UI_Chr>().Init(boyTbl.boyIdx);
            panelShare.transform.GetChild(4).GetChild(1).GetChild(0).GetChild(0).GetComponent<UI_Chr>().SetParts(boyTbl);

            snsShareInfo.idx = (SNSShareList)boyTbl.SNSkey;

            panelShare.transform.parent.GetChild(1).GetChild(1).gameObject.SetActive(true);
        }

        panelShare.transform.GetChild(2).GetComponent<UILabel>().text = ment;

        panelShare.transform.GetChild(5).GetChild(1).GetChild(1).GetChild(0).GetChild(0).GetComponent<UILabel>().text = string.Format("+{0}", Constants.wearShareReward[rewardType]);

        // The text actually posted is built separately from the panel label and includes the first
        // store URL.
        snsShareInfo.ment = string.Format(StringTable.GetMent(StringTableType.snsShareDress, 0), itemName, Constants.storeURL[0]);
    }

    /// <summary>
    /// Compares the last loaded scene, the highest index among currently loaded scenes, with the
    /// enum name. Example: Scene.main matches a scene named "main".
    /// </summary>
    public static bool IsSceneAtLastIdx(Scene scene)
    {
        return SceneManager.GetSceneAt(SceneManager.sceneCount - 1).name == scene.ToString();
    }

    /// <summary>
    /// Every scene action starts with an empty popup stack. Old entries are dropped from tracking,
    /// not destroyed. With no oldScene, Scene.none is sent as null (as the POP from "backScene"
    /// does). With an oldScene, both names are sent and datas is not passed.
    /// </summary>
    public static void LoadLevel(BCSceneManager.ACTION action, Scene scene = UIManager.Scene.none,
            Scene oldScene = UIManager.Scene.none, Dictionary<string, object> datas = null)
    {
        Instance.topPanel = new Stack<GameObject>();

        if (oldScene == UIManager.Scene.none)
        {
            BCSceneManager.Instance.Action(action, (scene == Scene.none) ? null : scene.ToString(), datas);
        }
        else
        {
            BCSceneManager.Instance.Action(action, oldScene.ToString(), scene.ToString());
        }
    }

    internal void InitSceneMain()
    {
    }

    /// <summary>
    /// Fade direction is false when a change starts and true when it ends.
    /// </summary>
    public void OnSceneChangeStart(string obj)
    {
        UIFramework.Instance.AniFadeIn(false);
    }

    public void OnSceneChangeEnd(string obj)
    {
        UIFramework.Instance.AniFadeIn(true);
    }

    /// <summary>
    /// When the charge popup is on top and the close did not follow a purchase or free-charge
    /// button, the charge-induce popup is offered. Otherwise the flag is only reset. Peek needs a
    /// non-empty stack.
    /// </summary>
    public void ClosePuCharge(GameObject gui = null)
    {
        if (topPanel.Peek().name.Contains("Panel_puCharge(Clone)") && !isClickBtn)
        {
            print("free0 연결");

            UIFramework.Instance.OpenChargeInducePopup(true);
        }
        else
        {
            isClickBtn = false;
        }

        // A gui with a parent is closed through its enclosing PrinotoLayer. The stack is not
        // popped in that case, so topPanel keeps the entry.
        if (gui != null && gui.transform.parent != null)
        {
            // A gui without a parent, or a null gui (as from ClosePu(1)), pops and destroys the
            // top entry instead.
            gui.GetComponentInParent<PrinotoLayer>().EndLayer();
        }
        else
            Destroy(topPanel.Pop());
    }

    /// <summary>
    /// Same closing rule as ClosePuCharge, without the induce popup check.
    /// </summary>
    public void ClosePuEvent(GameObject gui = null)
    {
        if (gui != null && gui.transform.parent != null)
        {
            gui.GetComponentInParent<PrinotoLayer>().EndLayer();
        }
        else
            Destroy(topPanel.Pop());
    }

    #endregion
    /// <summary>
    /// Routes by the clicked object's name. The chain is ordered: exact names come before Contains
    /// checks that would also match them ("puCharge" before names containing "puCharge", and
    /// "puIAB" is excluded from the IAB branch). A name matching several Contains checks takes the
    /// first one.
    /// </summary>
    public void OnClick(GameObject gui)
    {
        if (gui.name == string.Empty)
        {
            return;
        }
        else if (gui.name == "backScene")
        {
            LoadLevel(BCSceneManager.ACTION.ACTION_POP, UIManager.Scene.none);
        }
        else if (gui.name == "puEvent")
        {
            OpenPu("prefab/Panel_puEvent", null, 1, null);
            PDataBase.UpdateWealthInfo();
        }
        else if (gui.name == "closePuEvent")
        {
            ClosePuEvent(gui);
        }
        else if (gui.name == "puSetting")
        {
            OpenPu("Panel_puSetting");
        }
        else if (gui.name == "puCharge")
        {
            if (IsSceneAtLastIdx(UIManager.Scene.story))
            {
                OpenChargePu(PuCharge.PuChargeState.gold);
            }
            else
            {
                OpenChargePu();
            }
        }
        else if (gui.name.Contains("puCharge"))
        {
            isClickBtn = false;

            OpenChargePu();
        }
        else if (gui.name == "closePuCharge")
        {
            // Closing the charge popup goes through the current scene's BackPressed rather than
            // ClosePu.
            BCSceneManager.Instance.CurrentScene().scene.GetComponent<BCScene>().BackPressed();
        }
        else if (gui.name == "close")
        {
            ClosePu();
        }
        else if (gui.name == "closeTutorial")
        {
            SetActiveChild("Panel_puTutorial", false, 0);
        }
        else if (gui.name == "closeDestory")
        {
            gui.GetComponentInParent<PrinotoLayer>().EndLayer();
        }
        else if (gui.name == "closeShare")
        {
            if (IsSceneAtLastIdx(UIManager.Scene.main))
                Day7ADLib.Instance.ShowADMainIcon();

            SetActiveChild("Panel_share", false, 0);
        }
        else if (gui.name == "getDailyReward")
        {
            PDataBase.SetDailyReward();
            ClosePu();
        }
        else if (gui.name == "toggleOn")
        {
            UIManager.SetMusic(false);
            UIManager.SetSound(false);
        }
        else if (gui.name == "toggleOff")
        {
            UIManager.SetMusic(true);
            UIManager.SetSound(true);
        }
        else if (gui.name.Contains("puBuyGacha"))
        {
            // The row index comes from the button name through StringRemove0UptoWord and selects a
            // row of puChargeGachaData.
            int rowIdx = gui.name.StringRemove0UptoWord("puBuyGacha");

            var wi = new WealthInfo(
                (int)WealthInfo.Type.cash,
                Constants.puChargeGachaData[rowIdx, (int)puChargeGachaDataType.price]);

            bool useAd = true;

            Action<object> act = null;

            // act is always null at this point, so OpenChargePuCallback is the callback handed to
            // CheckWealth.
            if (act == null)
                act = new Action<object>(OpenChargePuCallback);

            if (WealthInfo.CheckWealth(wi, useAd, act) == WealthInfo.ErrorCode.S_OK)
            {
                isClickBtn = true;

                // Granted amount is number plus bonus. Example: number 10 and bonus 2 add 12
                // gacha.
                int value = Constants.puChargeGachaData[rowIdx, (int)puChargeGachaDataType.number]
                    + Constants.puChargeGachaData[rowIdx, (int)puChargeGachaDataType.bonus];

                PDataBase.AddWealth((ulong)value, WealthInfo.Type.gacha);

                string value4Str = string.Format(
                    "{0} X {1}", StringTable.GetMent(StringTableType.wealth, 0), value);

                UIFramework.Instance.OpenPopup(
                    string.Format(StringTable.GetMent(StringTableType.room_item_buy_title, 1), value4Str),
                    "NOTICE",
                    UIFramework.ButtonType.one);

                CloudDataManager.Instance.TryCloudSave();
            }
        }
        else if (gui.name.Contains("puBuyListen"))
        {
            // Same flow as "puBuyGacha", using puChargeListenData and granting voice tickets.
            int rowIdx = gui.name.StringRemove0UptoWord("puBuyListen");

            var wi = new WealthInfo(
                (int)WealthInfo.Type.cash,
                Constants.puChargeListenData[rowIdx, (int)puChargeListenDataType.price]);

            bool useAd = true;

            Action<object> act = null;

            if (act == null)
                act = new Action<object>(OpenChargePuCallback);

            if (WealthInfo.CheckWealth(wi, useAd, act) == WealthInfo.ErrorCode.S_OK)
            {
                isClickBtn = true;

                int value = Constants.puChargeListenData[rowIdx, (int)puChargeListenDataType.number]
                    + Constants.puChargeListenData[rowIdx, (int)puChargeListenDataType.bonus];

                PDataBase.AddWealth((ulong)value, WealthInfo.Type.voice);

                string value4Str = string.Format(
                    "{0} X {1}", StringTable.GetMent(StringTableType.wealth, 1), value);

                UIFramework.Instance.OpenPopup(
                    string.Format(StringTable.GetMent(StringTableType.room_item_buy_title, 1), value4Str),
                    "NOTICE",
                    UIFramework.ButtonType.one);

                CloudDataManager.Instance.TryCloudSave();
            }
        }
        else if (gui.name.Contains("IAB") && gui.name != "puIAB")
        {
            print("google IAB");
            // The number after "IAB" is cast to SKU, and the member name is the product id sent to
            // the store. It must match the ids handled in OnPurchaseSucceed.
            int s = gui.name.StringRemove0UptoWord("IAB");
            Day7InappManager.Instance.InappPurchase(((SKU)s).ToString());
            isClickBtn = true;
        }
        else if (gui.name == "free0")
        {
            UIFramework.Instance.OpenChargeInducePopup(false);

            Day7OfferwallAds.Instance.ShowOfferwall1();

            isClickBtn = true;
        }
        else if (gui.name == "free1")
        {
            Day7OfferwallAds.Instance.ShowOfferwall2();

            isClickBtn = true;
        }
        else if (gui.name == "free2")
        {
            Day7OfferwallAds.Instance.ShowOfferwall3();

            isClickBtn = true;
        }
        else if (gui.name == "free3")
        {
            Day7OfferwallAds.Instance.ShowOfferwall4();

            isClickBtn = true;
        }
        else if (gui.name.Contains("social"))
        {
            int siteIdx = gui.name.StringRemove0UptoWord("social");
            OpenSocialURL(siteIdx);
        }
        else if (gui.name.Contains("videoAD"))
        {
            // In the date scene the top popup is closed before the video ad starts.
            if (IsSceneAtLastIdx(UIManager.Scene.date))
            {
                ClosePu();
            }

            UIFramework.Instance.OpenChargeInducePopup(false);

            // Stored so _BecomeVideoAdsFinished knows which callback to run after the ad.
            videoIdx = gui.name.StringRemove0UptoWord("videoAD_");

            isClickBtn = true;

            Day7VideoAdManager.Instance.ShowVideoAd();
        }
        else if (gui.name.Contains("evt"))
        {
            lastGUIName = gui.name;

            WealthChgEvent(gui.name.StringRemove0UptoWord("evt"));
        }
        else if (gui.name == "shareKas")
        {
        }
        else if (gui.name == "shareTW")
        {
            lastGUIName = gui.name;

            Debug.LogError(PDataBase.isSNSShare.Length + " / " + snsShareInfo.idx + " / " + SNSType.twitter + " / " + SNSShareState.reward);

            // A share already rewarded for this item on Twitter shows a failure notice and posts
            // nothing.
            if (PDataBase.isSNSShare[(int)snsShareInfo.idx, (int)SNSType.twitter, (int)SNSShareState.reward])
            {
                UIFramework.Instance.OpenPopup(
               StringTable.GetMent(StringTableType.shareFail, 0),
               "NOTICE",
               UIFramework.ButtonType.one);

                return;
            }

            // Item shares, from pDress_0_0 on, capture a fresh screenshot. Others post the texture
            // already stored in snsShareInfo.
            if (snsShareInfo.idx >= SNSShareList.pDress_0_0)
            {
                snsShareInfo.tex = FindObjectOfType<screenShot>().takeScreenShotTexture();
                TwitterImageSend(snsShareInfo.ment, snsShareInfo.tex);
            }
            else
            {
                TwitterImageSend(snsShareInfo.ment, snsShareInfo.tex);
			}
        }
        else if (gui.name == "review")
        {
            ClosePu();
            ReviewDel(null);
        }
        else if (gui.name == "privacy")
        {
            // Opens the privacy page with the device language code appended as a query parameter.
            Application.OpenURL("http://admin.studio.example/provision/provision.php?lang=" + Day7ADLib.Instance.GetLanguageCode(Application.systemLanguage));
        }
        else if (gui.name == "puResDown")
        {
            ClosePu();
            // allFlag is set before the popup is opened from its prefab.
            PuResDown.allFlag = true;
            OpenPu("prefab/Panel_puResDown", null, 1);
        }else if (gui.name == "settingGoogle" || gui.name == "settingApple")
        {
            // A current session is logged out before logging in again, so the settings button
            // always switches accounts. The loading spinner stays on until the load's answer
            // hides it.
            if (Singleton<CloudSaveManager>.Instance.IsLogin())
                Singleton<CloudSaveManager>.Instance.Logout();

            ClosePu();

            CloudDataManager.settingPopupFlag = true;
            Singleton<CloudSaveManager>.Instance.Login();

            Instance.ShowLoadingProgress(true);
        }else if (gui.name == "endGame")
        {
            // Application.Quit has no effect in the editor.
            Application.Quit();
        }else if (gui.name == "puCoupon")
        {
            OpenPu("Panel_puCoupon");
        }
        else if (gui.name == "loginFail")
        {
            // ClosePu(1) pops and destroys the top entry instead of ending its layer.
            ClosePu(1);
        }
    }

    /// <summary>
    /// Indices 1 to 4 select a social page. Any other value leaves urlStr empty.
    /// </summary>
    public void OpenSocialURL(int idx)
    {
        string urlStr = string.Empty;

        switch (idx)
        {
            case 1:
                urlStr = "https://www.youtube.com/channel/UCexamplechannel/featured?view_as=subscriber";
                break;
            case 2:
                urlStr = "https://www.instagram.com/studio_games/";
                break;
            case 3:
                urlStr = "https://twitter.com/studiogames";
                break;
            case 4:
                urlStr = "https://www.facebook.com/studiogames/";
                break;
        }

        Application.OpenURL(urlStr);
    }

    /// <summary>
    /// Its signature fits an Action&lt;object&gt; callback. The argument is ignored.
    /// </summary>
    public static void OpenFreeWealthChg(object o)
    {
        print("무료충전소");

        Day7OfferwallAds.Instance.ShowOfferwall1();
    }

    /// <summary>
    /// Refreshes the event popup and top bar both before and after handling, so button states
    /// reflect any event cleared in the switch.
    /// </summary>
    private void WealthChgEvent(int idx)
    {
        var scPuWealthEvent = GameObject.FindObjectOfType<PuWealthEvent>();
        if (scPuWealthEvent)
        {
            scPuWealthEvent.UpdateUI();
        }

        var scPanelTopUI = GameObject.FindObjectOfType<PanelTopUI>();
        if (scPanelTopUI)
        {
            scPanelTopUI.UpdateBtnUI();
        }


        switch (idx)
        {
            case (int)WealthEvent.rec_kkoTalk:
                {
                    print("rec kko talk");
                    break;
                }
            case (int)WealthEvent.rec_kkoStory:
                {
                    print("rec kko story");

                    break;
                }
            // Setting idx to SNSShareList.twitter makes OnTwitterPost clear the rec_twitter event
            // instead of recording an item share.
            case (int)WealthEvent.rec_twitter:
                {
                    print("rec twitter");

                    snsShareInfo.idx = SNSShareList.twitter;
                    TwitterManager.Instance.OnCompose(string.Format(StringTable.GetMent(StringTableType.snsShareDress, 2), Constants.storeURL[0]), Resources.Load<Texture2D>("image/shareTW/twitter"));
                    break;
                }
            // The subscribe events open the page and mark the event cleared. The check keeps
            // ClearWealthEvent from running again for an already cleared event.
            case (int)WealthEvent.sub_kkoStory:
                {
                    print("subscribe kko story");
                    Application.OpenURL("https://story.kakao.com/ch/studiogame");

                    if (!PDataBase.isClearWealthEvent[(int)WealthEvent.sub_kkoStory])
                    {
                        PDataBase.ClearWealthEvent((int)WealthEvent.sub_kkoStory);
                    }
                    break;
                }
            case (int)WealthEvent.sub_facebook:
                {
                    print("subscribe facebook");
                    Application.OpenURL("https://www.facebook.com/studiogames/");

                    if (!PDataBase.isClearWealthEvent[(int)WealthEvent.sub_facebook])
                    {
                        PDataBase.ClearWealthEvent((int)WealthEvent.sub_facebook);
                    }
                    break;
                }
            case (int)WealthEvent.sub_twitter:
                {
                    print("subscribe facebook");
                    Application.OpenURL("https://twitter.com/studiogames");

                    if (!PDataBase.isClearWealthEvent[(int)WealthEvent.sub_twitter])
                    {
                        PDataBase.ClearWealthEvent((int)WealthEvent.sub_twitter);
                    }
                    break;
                }
            case (int)WealthEvent.kkoYellow:
                {
                    print("add kko yellow");
                    Application.OpenURL("http://pf.kakao.com/_example");

                    if (!PDataBase.isClearWealthEvent[(int)WealthEvent.kkoYellow])
                    {
                        PDataBase.ClearWealthEvent((int)WealthEvent.kkoYellow);
                    }

                    break;
                }
            case (int)WealthEvent.sub_youtube:
                {
                    print("subscribe youtube");

                    Application.OpenURL("https://www.youtube.com/channel/UCexamplechannel/featured?view_as=subscriber");

                    if (!PDataBase.isClearWealthEvent[(int)WealthEvent.sub_youtube])
                    {
                        PDataBase.ClearWealthEvent((int)WealthEvent.sub_youtube);
                    }

                    break;
                }
            case (int)WealthEvent.sub_instagram:
                {
                    print("subscribe instagram");

                    Application.OpenURL("https://www.instagram.com/studio_games/");

                    if (!PDataBase.isClearWealthEvent[(int)WealthEvent.sub_instagram])
                    {
                        PDataBase.ClearWealthEvent((int)WealthEvent.sub_instagram);
                    }

                    break;
                }
            default:
                break;
        }

        scPuWealthEvent = GameObject.FindObjectOfType<PuWealthEvent>();
        if (scPuWealthEvent)
        {
            scPuWealthEvent.UpdateUI();
        }

        scPanelTopUI = GameObject.FindObjectOfType<PanelTopUI>();
        if (scPanelTopUI)
        {
            scPanelTopUI.UpdateBtnUI();
        }
    }

    private void purchaseSucceededEvent(string obj)
    {
    }

    /// <summary>
    /// Slots 0, 1 and 2 are music, sound and voice, matching PDataBase.setting. Values are assigned
    /// before listeners are added, so loading the stored settings does not trigger OnValueChange.
    /// </summary>
    public void InitSoundSlider(UISlider[] slider)
    {
        slider[0].value = PDataBase.setting[0];
        slider[1].value = PDataBase.setting[1];
        slider[2].value = PDataBase.setting[2];

        SetValueChange(slider[0]);
        SetValueChange(slider[1]);
        SetValueChange(slider[2]);
    }

    /// <summary>
    /// Binds OnValueChange by name, with the slider's own GameObject as its parameter, so the
    /// handler can tell which slider moved.
    /// </summary>
    public void SetValueChange(UISlider slider)
    {
        EventDelegate del = new EventDelegate(this, "OnValueChange");
        EventDelegate.Parameter p = new EventDelegate.Parameter(slider.gameObject);
        del.parameters[0] = p;
        slider.onChange.Add(del);
    }

    /// <summary>
    /// Reads the value from UIProgressBar.current, the slider currently firing. The GameObject name
    /// picks the audio category and setting index. Moving the music slider in the main scene also
    /// restarts the main BGM if it is not playing.
    /// </summary>
    public void OnValueChange(GameObject go)
    {
        if (go.name == "bgm")
        {
            UIManager.SetAudioVolume(Enums.AudioCategory.music, UIProgressBar.current.value);
            PDataBase.SetSetting(0, UIProgressBar.current.value);

            if (IsSceneAtLastIdx(UIManager.Scene.main) && !AudioController.IsPlaying(Constants.mainBGM))
                AudioPlayMusic(Constants.mainBGM);
        }
        else if (go.name == "sfx")
        {
            UIManager.SetAudioVolume(Enums.AudioCategory.sound, UIProgressBar.current.value);
            PDataBase.SetSetting(1, UIProgressBar.current.value);
        }
        else if (go.name == "voice")
        {
            UIManager.SetAudioVolume(Enums.AudioCategory.voice, UIProgressBar.current.value);
            PDataBase.SetSetting(2, UIProgressBar.current.value);
        }
    }

    public static void InactiveCouponBtn()
    {
    }

    public static void SetActiveOfferwallBtn()
    {
    }

    /// <summary>
    /// Plays the outfit-change sound and spawns the particle at (0, 0.2) with no rotation.
    /// </summary>
    public static void PlayDressSoundParticle(GameObject particle)
    {
        Instance.AudioPlay("change_look");
        Instantiate(particle, new Vector2(0, 0.2f), Quaternion.identity);
    }

    /// <summary>
    /// Type 0 pushes an existing scene object found by name and activates its first child.
    /// GameObject.Find only finds active objects, and a miss pushes null, which then fails at
    /// Peek().transform. Other types instantiate the Resources prefab under the current BCScene
    /// root. That root comes from the scene manager when an object named "start" exists; otherwise
    /// it is the single root in the active scene that has a BCScene, and Single throws unless
    /// exactly one exists. Returns the new top entry.
    /// </summary>
    public static GameObject OpenPu(string resPathOrName, string sfx = null, int type = 0, object o = null)
    {
        Instance.AudioPlay("se_popup");

        if (type == 0)
        {
            Instance.topPanel.Push(GameObject.Find(resPathOrName));
            Instance.topPanel.Peek().transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            if (GameObject.Find("start") != null)
                Instance.topPanel.Push(NGUITools.AddChild(BCSceneManager.Instance.CurrentScene().scene, Resources.Load<GameObject>(resPathOrName)));
            else
                Instance.topPanel.Push(NGUITools.AddChild(SceneManager.GetActiveScene().GetRootGameObjects().Single(go => go.gameObject.GetComponent<BCScene>()), Resources.Load<GameObject>(resPathOrName)));
        }

        return Instance.topPanel.Peek();
    }

    /// <summary>
    /// Any type other than 0 routes the charge and event popups to their own close methods, so the
    /// charge-induce rule still applies. Any other top entry is popped and destroyed. An empty
    /// stack returns without action.
    /// </summary>
    public static void ClosePu(int type = 0)
    {
        if (type == 0)
        {
            if (UIManager.Instance.topPanel.Count <= 0)
                return;

            // Type 0 ends the layer found in the top entry's children; the layer pops that entry
            // (or destroys it through ClosePu(1)), so one call closes one popup.
            UIManager.Instance.topPanel.Peek().GetComponentInChildren<PrinotoLayer>().EndLayer();
        }
        else
        {
            if (IsPuName("Panel_puCharge(Clone)"))
            {
                UIManager.Instance.ClosePuCharge();
            }
            else if (IsPuName("Panel_puEvent(Clone)"))
            {
                UIManager.Instance.ClosePuEvent();
            }
            else
            {
                if (UIManager.Instance.topPanel.Count <= 0)
                    return;

                Destroy(UIManager.Instance.topPanel.Pop());
            }
        }
    }

    /// <summary>
    /// Checks only the top entry, and only by exact name ("(Clone)" included for instantiated
    /// prefabs).
    /// </summary>
    public static bool IsPuName(string s)
    {
        if (UIManager.Instance.topPanel.Count > 0 && UIManager.Instance.topPanel.Peek().name == s)
            return true;

        return false;
    }

    /// <summary>
    /// Searches the whole stack. SingleOrDefault throws if two open entries share the name.
    /// </summary>
    public static bool IsPuContains(string name)
    {
        return UIManager.Instance.topPanel.SingleOrDefault(go => go.name == name) != null;
    }

    /// <summary>
    /// Defaults to the premium tab, or uses the PuChargeState passed in o. If the charge popup is
    /// already on top, it only switches the tab and refreshes; otherwise it opens a new charge
    /// popup.
    /// </summary>
    public static void OpenChargePuCallback(object o = null)
    {
        PuCharge.PuChargeState pcs = PuCharge.PuChargeState.premium;

        if (o != null)
        {
            pcs = (PuCharge.PuChargeState)o;
        }

        if (UIManager.IsPuName("Panel_puCharge(Clone)"))
        {
            if (GameObject.FindObjectOfType<PuCharge>())
            {
                PuCharge.mViewState = pcs;
                GameObject.FindObjectOfType<PuCharge>().UpdateUI(true);
            }
        }
        else
        {
            UIManager.Instance.OpenChargePu(pcs);
        }
    }
    /// <summary>
    /// mViewState is set before the prefab is instantiated, so the tab is chosen before the popup
    /// exists. The placement rule matches OpenPu with a non-zero type.
    /// </summary>
    public void OpenChargePu(PuCharge.PuChargeState tabView = PuCharge.PuChargeState.premium)
    {
        PuCharge.mViewState = tabView;

        Instance.AudioPlay("se_popup");

        if (GameObject.Find("start") != null)
            Instance.topPanel.Push(NGUITools.AddChild(BCSceneManager.Instance.CurrentScene().scene, Resources.Load<GameObject>("prefab/Panel_puCharge")));
        else
            Instance.topPanel.Push(NGUITools.AddChild(SceneManager.GetActiveScene().GetRootGameObjects().Single(go => go.gameObject.GetComponent<BCScene>()), Resources.Load<GameObject>("prefab/Panel_puCharge")));

        PDataBase.UpdateWealthInfo();
    }

    public static void OpenPuBJItem(int bjIdx, int itemIdx, GameObject puGift, UILabel[] puGift_lblItemInfo, UISprite[] puGift_spItemImg)
    {
        // Only activates the given gift object and plays the popup sound.
        puGift.SetActive(true);

        Instance.AudioPlay(Constants.mainSFXPu);
    }
    #region Update Wealth Info
    public void UpdateWealthInfo(GameObject item, int type, ulong Value)
    {
        StartCoroutine(_UpdateWealthInfo(item, type, Value));
    }

    /// <summary>
    /// Animates a wealth label toward Value in steps of ceil(difference / 10) every 0.09 s.
    /// Example: label "1,000" and Value 1050 give a step of 5, showing 1,005 through 1,045 before
    /// the final 1,050. The coroutine stops early if the stored wealth no longer equals Value,
    /// because a newer update has taken over.
    /// </summary>
    IEnumerator _UpdateWealthInfo(GameObject item, int type, ulong Value)
    {
        UILabel lbl = item.GetComponent<UILabel>();
        // The label text is parsed with thousands separators allowed, matching the "n0" format
        // written back.
        ulong srcValue = ulong.Parse(lbl.text, System.Globalization.NumberStyles.AllowThousands);

        float production = Value - srcValue;
        double div = System.Math.Ceiling(production / 10);

        while (srcValue + div < Value)
        {
            if (production > 0)
                lbl.text = (srcValue + div).ToString("n0");
            else
                lbl.text = (srcValue - div).ToString("n0");

            div += System.Math.Ceiling(production / 10);
            yield return new WaitForSeconds(0.09f);

            if (PDataBase.wealth[type].Value != Value)
                yield break;
        }

        lbl.text = Value.ToString("n0");
    }
    #endregion

    public static void CheckFavorBuff(int chrIdx = -1)
    {}
    #region Set Ending Label
    public static string SetEndingLabel(int boyIdx, UILabel lbl)
    {
        string[,] favorData = { { "노멀엔딩 예상", "7A7A7A" }, { "새드엔딩 예상", "5291B8" }, { "♥해피엔딩 예상♥", "C26C8D" } };

        for (int i = 0; i < 3; i++)
        {

        }


        return "예상이 안돼";
    }
    #endregion

    /// <summary>
    /// Adds the "ep" prefab as a child of parent and anchors its sprite to the parent.
    /// </summary>
    public static void AddExclamationPoint(GameObject parent, int layer = -1)
    {
        GameObject mark = NGUITools.AddChild(parent, Resources.Load("prefab/ep") as GameObject);
        mark.GetComponent<UI2DSprite>().SetAnchor(parent);
    }
    /// <summary>
    /// compIdx 0, 1 and 2 grant gacha, voice or cash and choose the matching icon and charge tab.
    /// Any other value grants nothing but still saves and shows the popup with the premium tab and
    /// an empty icon path.
    /// </summary>
    public static void TimeEventReward(DataServerEvent.Reward reward)
    {
        string itemPath = string.Empty;
        PuCharge.PuChargeState pcs = PuCharge.PuChargeState.premium;

        switch (reward.compIdx)
        {
            case 0:
                itemPath = "ticket1_2";
                pcs = PuCharge.PuChargeState.gacha;
                PDataBase.AddWealth((ulong)reward.compCnt, WealthInfo.Type.gacha);
                break;
            case 1:
                itemPath = "ticket2_2";
                pcs = PuCharge.PuChargeState.listen;
                PDataBase.AddWealth((ulong)reward.compCnt, WealthInfo.Type.voice);
                break;
            case 2:
                itemPath = "gold_2";
                pcs = PuCharge.PuChargeState.gold;
                PDataBase.AddWealth((ulong)reward.compCnt, WealthInfo.Type.cash);
                break;
        }

        CloudDataManager.Instance.TryCloudSave();

        // The reward name in the message is wealth string number compIdx.
        UIFramework.Instance.OpenPopup(
            string.Format(StringTable.GetMent(StringTableType.tiemEventReward, 0), StringTable.GetMent(StringTableType.wealth, reward.compIdx)),
            "NOTICE",
            UIFramework.ButtonType.one,
            null,
            pcs, 1, itemPath);
    }

    #region Offer Data

    /// <summary>
    /// Type 0 reports the prologue. Type 1 reports only the listed episode numbers. Type 2 reports
    /// a happy ending with the boy's name, or a normal ending. Other types send nothing.
    /// </summary>
    public static void SendFirstTimeExperience(int type, int episodeNo, bool endingFlag, int boyIdx)
    {
        if (type == 0)
        {
            // 프롤로그
            Day7OfferwallAds.Instance.SendFirstTimeExperience("프롤로그");
        }
        else if (type == 1)
        {
            // 에피소드
            if (episodeNo == 2 || episodeNo == 5 || episodeNo == 8 || episodeNo == 9 || episodeNo == 11 || episodeNo == 14 || episodeNo == 17 || episodeNo == 19 || episodeNo == 22 || episodeNo == 23 || episodeNo == 24)
            {
                Day7OfferwallAds.Instance.SendFirstTimeExperience(string.Format("에피소드 {0}회차", episodeNo));
            }
        }
        else if (type == 2)
        {
            // 엔딩
            string ending = string.Empty;

            if (endingFlag)
            {
                ending = string.Format("{0} 해피엔딩", StringTable.GetMent(StringTableType.nameBoy, boyIdx));
            }
            else
            {
                ending = "노멀엔딩";
            }

            Day7OfferwallAds.Instance.SendFirstTimeExperience(ending);
        }
    }

    /// <summary>
    /// Forwards the retention name to the offerwall service unchanged.
    /// </summary>
    public static void SendRetention(string retentionName)
    {
        Day7OfferwallAds.Instance.SendRetention(retentionName);
    }
    #endregion
}
