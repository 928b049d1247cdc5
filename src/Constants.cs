/*
 * Holds the game's fixed settings and lookup tables as static members: server and store addresses,
 * default asset bundle lists, prices, rewards, timers, sound event names, voice ids and mission
 * rows. Many numbers are kept as strings behind properties that parse them with int.Parse or
 * uint.Parse on every read, so a non-numeric edit throws FormatException at the first read rather
 * than at build time. The lockerItems and missionDatas tables call XMLTable.StringTable.GetMent in
 * static initializers, which run once when the class is first touched, so those rows keep whatever
 * text the string table returned at that moment.
 */
using UnityEngine;
using System;

public class Constants  {
	/// <summary>
	/// Declared const, so its value is copied into calling code when that code is compiled.
	/// </summary>
	public const string fwLog = "[ PrinoTo F/W Log ] ";

	#region 경로
	public static string[] storeURL = { "https://link.example/store", "https://play.google.com/store/apps/details?id=com.example.thevoice" };
	public const string urlTimer = "http://billing.service.example/GetServerTimer";
	#endregion

	#region AssetBundle
	/// <summary>
	/// GetABDefaultUrls appends the bundle name straight after this base, so it has to end with a
	/// slash.
	/// </summary>
	public const string URL_ASSETBUNDLE = "http://cdn.studio.example/TheVoice/Android/";

	// 어플 최초 설치시 기본 목록, 사전에 jenkins에서 업로드 필요.
	public const int AssetBundleVersion = 1;
	/// <summary>
	/// Each row is {bundle name, version as string}, 18 rows. GetABDefaultUrls and
	/// GetABDefaultVersion both walk the rows in this order, so index i in both returned arrays
	/// refers to the same bundle.
	/// </summary>
	public static string[,] AssetBundleDefaultInfo = new string[,] {
		{"preview", "1"}, {"album", "1"}, {"prologue", "1"}, {"sound", "1"}, {"minicut", "1"}, {"bgm", "1"},
		{"voice_sound", "1"}, {"voice_all", "1"}, {"bg", "1"}, {"illust","1"}, {"share", "2"}, {"tutorial", "2"},
		{"voice_b1","1" }, { "voice_b2","1" }, { "voice_b3","1" }, { "voice_b4","1" }, { "voice_b5","1" }, { "voice_b6","1" }
	};

	/// <summary>
	/// Builds one URL per row from column 0. For example, the "bgm" row gives URL_ASSETBUNDLE
	/// followed by "bgm.assetBundle".
	/// </summary>
	public static string[] GetABDefaultUrls(){
		int count = AssetBundleDefaultInfo.GetLength(0);
		string[] urls = new string[count];
		for(int i = 0; i < count; ++i)
			urls[i] = string.Format("{0}{1}.assetBundle", URL_ASSETBUNDLE, AssetBundleDefaultInfo[i, 0]);
		return urls;
	}

	/// <summary>
	/// Parses column 1 of each row; the "share" row gives 2. A value that is not an integer makes
	/// int.Parse throw.
	/// </summary>
	public static int[] GetABDefaultVersion(){
		int count = AssetBundleDefaultInfo.GetLength(0);
		int[] versions = new int[count];
		for(int i = 0; i < count; ++i)
			versions[i] = int.Parse(AssetBundleDefaultInfo[i, 1]);
		return versions;
	}
	#endregion

	#region InApp

	public static string[] skus = {"gem_1000", "gem_5000", "gem_10000"};

	/// <summary>
	/// Array.ConvertAll builds a new uint array on each get, here {3000, 3000}, so a caller that
	/// edits the result does not change cpnReward.
	/// </summary>
	public static uint[] CpnReward{
		get{
			return Array.ConvertAll(cpnReward, uint.Parse);
		}
	}

	static string[] cpnReward = { "3000", "3000" }; // 쿠폰으로 지급되는 Fp, Gp
	#endregion

	#region Video AD
	public static float videoADTimeInterval = 60f;

	public static int ADRegenCnt = 90;

	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so randomNum is in 0..999. It is
	/// true for 100 of those 1000 values, a 10% chance, and each read draws again, so two reads in
	/// a row can disagree.
	/// </summary>
	public static bool VideoAD{
		get{
			int maxRate = 1000;
			int targetRate = 100;
			int randomNum = UnityEngine.Random.Range(0, maxRate); 
			if (randomNum < targetRate)
				return true;
			return false;
		}
	}
	#endregion

	#region FMOD
	public static string mainBGM = "bgm_opening";
	public static string mainSFXBtn = "se_btn";
	public static string mainSFXPu = "se_popup";
	public static string mainSFXPuMint = "popup_mint";
	public static string mainSFXGacha = "se_gacha";
	public static string mainSFXMission = "se_miss_end";
	public static string mainSFXChoiceBcst = "se_choice";
	public static string mainSFXLookChange = "se_look_change";
	public static string mainSFXLookChange2 = "se_look_change_2";
	/// <summary>
	/// Only index 2 names a sound; indices 0 and 1 hold empty strings.
	/// </summary>
	public static string[] mainSFXWealth = { string.Empty, string.Empty, "se_item_get" };

	public static string ingameBGM = "gamepage";

	#endregion

	#region SNS
	public static string urlIcon = "http://www.service.example/Story.php?BoardKey=2MoT02";

	public static string[] urlSNSIcon = {"https://www.service.example/ImgServer/thumbnail/150-icon1.jpg",
																				"https://www.service.example/ImgServer/thumbnail/150-icon2.jpg"};

	public static string urlSNSTwitter = "https://link.example/twitter";

	public static string igaworksPopupKey = "thevoice";
	#endregion

	#region Gameplay

	// 게임시스템 관련
	public static uint TutorialReward{ get{ return uint.Parse(tutorialReward); } }
	static string tutorialReward = "20";					// 튜토리얼 보상

	/// <summary>
	/// Same pattern as the other parsed properties: the backing string "3" goes through int.Parse
	/// on every read.
	/// </summary>
	public static int EndingPrice{ get{ return int.Parse(endingPrice); } }
	static string endingPrice = "3";								// 엔딩까지 남은 스토리 수 지불 시 해금 가격

	public static int GoldEventReward{ get{ return int.Parse(goldEventReward); } }
	static string goldEventReward = "300";						// 황금타임 이벤트 보상

	public static int ShootingHeartPrice{ get{ return int.Parse(shootingHeartPrice); } }
	static string shootingHeartPrice = "1000";				// 하트 슈팅으로 획득할 수 있는 하트량

	public static uint ReserveReward{ get{ return uint.Parse(reserveReward); } }
	static string reserveReward = "1200";						// 보상 티켓

	public static int RoomItemPrice{ get{ return int.Parse(roomItemPrice);} }
	static string roomItemPrice = "2000";							// 방 꾸미기 아이템 가격


	/// <summary>
	/// Seven entries; the last is an empty bracket pair rather than a code.
	/// </summary>
	public static string[] colorPreset = {"[1e1f1f]", "[81e6cd]", "[85daec]", "[fbde90]", "[e63348]", "[e8a1eb]", "[]"};	// 색상

	public static int aphroditeTimer = 10;											// [튜토리얼] 아프로디테 타이머 설정

	public static int GachaOne{ get{ return int.Parse(gachaOne); } }
	static string gachaOne = "1";							// 가차

	public static int GachaFive{ get{ return int.Parse(gachaFive); } }
	static string gachaFive = "5";							// 고급가차



	/// <summary>
	/// Kept as strings, so callers parse each score before comparing.
	/// </summary>
	public static string[] endingPoint = {"215","279","380"};				//노멀 해피 배드 엔딩 점수

	public static int[] timeBuffPu = {180, 600};									// 시간 버프 포션 180s, 600s(10분)

	public static int goldEventSpeed = 10;												// 황금타임 기본 속도

	public static float goldEventBoost = 0.7f;										// 황금타임 부스트 해금 확률

	public static int bjIngamePushSeconds = 120;									// 부장님 방송 선택 주기

	public static int bjAloneMentTimeInterval = 60;								// 부장님 선택지 출력  주기

	public static int buildingEMPTimer = 600;											// 마왕 이벤트 지속 시간

	public static int storyCnt = 15;															// 데이트스토리 밸런스

	public static int endingCnt = 3;															// 엔딩 종류

	/// <summary>
	/// Parses bcstPrevSotry ("3") on each read.
	/// </summary>
	public static int BcstPrevSotry { get{ return int.Parse(bcstPrevSotry); } }				// 방송대본 구매 시 재생되는 스토리
	static string bcstPrevSotry = "3";


	public static int[] viewerRange = {300, 100000};				// 팬 배경용 범위 300 ~ 100,000

	/// <summary>
	/// Three ascending thresholds; code that picks an image by comparing against them relies on
	/// this order.
	/// </summary>
	public static int[] heartImgRange = {1000, 15000, 100000};		// 하트 이미지 범위 1000, 15000, 100,000

	/// <summary>
	/// Stored as strings, so a leading zero such as in "08" is kept, which parsing to int would
	/// drop.
	/// </summary>
	public static string[] roomBG = {"32","25","08","31","26"};			// 룸 배경

	/// <summary>
	/// Four entries, the same count as the labels GetFavorKor returns.
	/// </summary>
	public static string[] endingFavor = { "10", "40", "60", "80" };		// 엔딩 듣기 호감도

	/// <summary>
	/// Fetches all four localized strings on every call, even though one is returned. idx must be 0
	/// to 3; any other value throws IndexOutOfRangeException. Because Localization.Get runs at call
	/// time, the text follows the current language.
	/// </summary>
	public static string GetFavorKor(int idx){
		string[] favors = { Localization.Get("text53"), Localization.Get("text54"), Localization.Get("text55"), Localization.Get("text56") };
		return favors[idx];
	}
	#endregion

	#region 로비
	/// <summary>
	/// Six rows of ten columns. Columns 1 and 2 of row r come from locker_item_name entries 2r and
	/// 2r+1, for example row 2 uses 4 and 5. The other columns are literal strings that callers
	/// must parse where needed.
	/// </summary>
	public static string[,] lockerItems = {	{"Kim Haeseong", XMLTable.StringTable.GetMent(Enums.StringTableType.locker_item_name,0), XMLTable.StringTable.GetMent(Enums.StringTableType.locker_item_name, 1), "1000", "20", "1", "2", "magnet_p7_b1_2", "magnet_p7_b1_1", "item_popup1" },
																			{"Lee Han",XMLTable.StringTable.GetMent(Enums.StringTableType.locker_item_name, 2), XMLTable.StringTable.GetMent(Enums.StringTableType.locker_item_name, 3), "1000", "20", "3", "4", "magnet_p7_b2_2", "magnet_p7_b2_1", "item_popup3" },
																			{"Han Geonu",XMLTable.StringTable.GetMent(Enums.StringTableType.locker_item_name, 4), XMLTable.StringTable.GetMent(Enums.StringTableType.locker_item_name, 5), "1000", "20", "5", "6", "magnet_p7_b3_2", "magnet_p7_b3_1", "item_popup5" },
																			{"Choi Seokyoung",XMLTable.StringTable.GetMent(Enums.StringTableType.locker_item_name, 6), XMLTable.StringTable.GetMent(Enums.StringTableType.locker_item_name, 7), "1000", "20", "7", "8", "magnet_p7_b4_2", "magnet_p7_b4_1", "item_popup7" },
																			{"Ban Dojae",XMLTable.StringTable.GetMent(Enums.StringTableType.locker_item_name, 8), XMLTable.StringTable.GetMent(Enums.StringTableType.locker_item_name, 9), "1000", "20", "9", "10", "magnet_p7_b5_2", "magnet_p7_b5_1", "item_popup9" },
																			{"Seo Ahin",XMLTable.StringTable.GetMent(Enums.StringTableType.locker_item_name, 10), XMLTable.StringTable.GetMent(Enums.StringTableType.locker_item_name, 11), "1000", "20", "11", "12", "magnet_p7_b6_2", "magnet_p7_b6_1", "item_popup11" }
																		};		// 그의 사물 리스트
	#endregion

	#region 그의옷장
	/// <summary>
	/// Six by six consecutive ids: row r, column c holds 500 + 6r + c, so row 2, column 3 is 515.
	/// </summary>
	public static int[,] buyVoiceItems = { {500,501,502,503,504,505}, {506,507,508,509,510,511},
		{512,513,514,515,516,517},{518,519,520,521,522,523},{524,525,526,527,528,529}, {530,531,532,533,534,535} }; 
	#endregion

	#region 비밀부장실
	/// <summary>
	/// Six rows of four day numbers; the row index lines up with the six ChrList values.
	/// </summary>
	public static int[,] boyDateDayNo = {{6,11,18,24}, {15,11,18,24}, {6,11,21,24}, {6,11,21,24}, {15,11,21,24}, {15,11,18,24}};		// 주인공의 생일, 데이트한 날, 함께한 날
	public static int[] reserveRewardVoice = {235, 273, 311, 349, 387,425};																		// 다시들어올때 캐릭터별 대사
	public static int[,] roomStoryRewardVoice = {  {229, 230}, {267, 268}, {305, 306}, {343, 344}, {381, 382}, {419, 420} };	// 친밀도 해금 캐릭터별 스토리
	public static int[,] sDateStoryRewardVoice = { { 231, 232 }, {269, 270}, {307, 308}, {345, 346}, {383,384}, {421,422} };		// 초대 데이트 캐릭터별 스토리
	public static int[,] endingStoryRewardVoice = { {233, 234}, {271, 272}, {309, 310}, {347, 348}, {385, 386}, {423, 424} };		// 엔딩 스토리 캐릭터별 스토리
	public static int[] gachaMileageRewardVoice = { 236, 274, 312, 350, 388, 426 };																//가차 마일리지 획득 시 보이스
	public static int[] premiumPackageVoice = { 237, 275, 313, 351, 389, 427 };																	// 프리미엄 패키지 구입 캐릭터별 보이스
	#endregion

	#region 방송 /보관함 팝업
	/// <summary>
	/// Rows of three ints. Column 1 is zero in the first two rows and one tenth of column 0 in the
	/// rest, for example 50000 gives 5000.
	/// </summary>
	public static int[,] puChargeGoldData = { { 15000, 0, 3300 }, { 25000, 0, 5500 }, { 50000, 5000, 11000 }, { 150000, 15000, 33000 }, { 250000, 25000, 55000 } };	// 골드충전소 팝업 [10 Gold 재화 지급], [1 국내 가격임], [2 해외 가격임]
	public static int[] puPremiumPrice = { 15900, 5500, 9900, 5500 };		//프리프미엄 패키지 상점 팝업
	public static int[] puPremium3Data = { 25000, 50000 };	// 프리미엄 패키지 : 프리미엄 패키지 구입 시 추가 캐릭터
	public static int[] puPremium4Data = { 50, 30 };							// 혜택, 텀 감소
	/// <summary>
	/// Column 2 is 750 times column 0, so 10 gives 7500. Column 1 is column 0 divided by 10 and
	/// rounded down, so 5 gives 0 and 30 gives 3.
	/// </summary>
	public static int[,] puChargeGachaData = { { 1, 0, 750 }, { 5, 0, 3750 }, { 10, 1, 7500 }, { 30, 3, 22500 }, { 50, 5, 37500 } };	// 오디션 충전소
	/// <summary>
	/// Same layout as puChargeGachaData, but column 2 is 1000 times column 0.
	/// </summary>
	public static int[,] puChargeListenData = { { 1, 0, 1000 }, { 5, 0, 5000 }, { 10, 1, 10000 }, { 30, 3, 30000 }, { 50, 5, 50000 } };	// 청음 충전소
	#endregion

	#region 미션
	// 미션 배너 구분 : 옷, 스토리, 엔딩, 보이스, Hidden, Special
	public static string[,] missionDatas = {
		{XMLTable.StringTable.GetMent(Enums.StringTableType.mission_title, 0), "5", "150"},
		{XMLTable.StringTable.GetMent(Enums.StringTableType.mission_title, 1), "1", "300" },
		{XMLTable.StringTable.GetMent(Enums.StringTableType.mission_title, 2), "3", "300" },
		{XMLTable.StringTable.GetMent(Enums.StringTableType.mission_title, 3), "15", "1500" },
		{XMLTable.StringTable.GetMent(Enums.StringTableType.mission_title, 4), "5", "500" },
		{XMLTable.StringTable.GetMent(Enums.StringTableType.mission_title, 5), "1", "150" },
		{XMLTable.StringTable.GetMent(Enums.StringTableType.mission_title, 6), "5", "200" },
		{XMLTable.StringTable.GetMent(Enums.StringTableType.mission_title, 7), "5", "200" },
		{XMLTable.StringTable.GetMent(Enums.StringTableType.mission_title, 8), "10", "1000"},
	};

	/// <summary>
	/// Two rows of {title from the string table, two numeric strings}; like missionDatas, the
	/// titles are fetched at type initialization.
	/// </summary>
	public static string[,] dailyMissionDatas = {
		{XMLTable.StringTable.GetMent(Enums.StringTableType.mission_daily_title, 0), "3", "1000" },
		{XMLTable.StringTable.GetMent(Enums.StringTableType.mission_daily_title, 1), "5", "100" }
	};
	#endregion

	#region 친밀도 보상(스토리)
	public static int[] playerUnityWear = { 20,21,22,23 };				// 주인공 친밀도 옷
	/// <summary>
	/// Six ids stepping by 7 from 101, one per character.
	/// </summary>
	public static int[] boyUnityWear = { 101,108,115,122,129,136 };			// 남자 친밀돋 옷
	#endregion

	#region SNS 공유
	public static int[] wearShareReward = { 150, 30, 30, 100, 100,100 };			// 프롤로그, 주인공 옷 공유 보상 3, 그 의 옷 1, 친밀도 옷 1
	#endregion

	#region 캐릭터 파츠 위치
	/// <summary>
	/// Two rows of three positions; the existing note says only the hair position changes with the
	/// expression.
	/// </summary>
	public static Vector2[,] chrPartsPosTable = {
		// 헤어만 표정에 따른 위치 변경

		{ new Vector2(95, 1170), new Vector2(82, 1178), new Vector2(100, 1111) },
		{ new Vector2(39, 1006), new Vector2(13, 1013), new Vector2(64, 950) }
		};

	#endregion
}
