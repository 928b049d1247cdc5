/*
 * Declares the enumerations the game shares, as nested types of one MonoBehaviour, so code refers
 * to them as Enums.Name. Many are cast to int and used as array indices or string table keys, so
 * member order and value are part of the contract. For example, PuWealthEvent indexes
 * PDataBase.isClearWealthEvent with (int)WealthEvent values, and Constants passes StringTableType
 * members to XMLTable.StringTable.GetMent. Members without an explicit value count up by one from
 * the previous member, so inserting a member shifts every later value.
 */
using UnityEngine;
using FenbeNia;

/// <summary>
/// Holds no fields or methods; it serves only as a scope for the nested enums.
/// </summary>
public class Enums : MonoBehaviour {
    public enum Table { strings, constants, item, storyInfo, story, charge, chrFace, chrPartsPos, playerItem, boyItem, boy, voice, script, gacha }
    public enum Tutorial { main, upgrade, apple, room, history }
    public enum StoryState { closed, opened, read }

	/// <summary>
	/// Values 0 to 5 are written out explicitly; the six members match the six per-character rows
	/// in the Constants tables.
	/// </summary>
	public enum ChrList{ 김해성 = 0, 이한 = 1, 한건우 = 2, 최석영 = 3, 반도재 = 4, 서아인 = 5 };
	public enum PlayerItemType { dress, hair, makeup, acc, set, premium, couple0, couple1 }

	public enum LobbyTab{ 그의옷장, 커플옷장, 보이스 }
	/// <summary>
	/// bcstEpisode exists here (value 4) and in PDataBoolKey (value 7); the two are separate enums,
	/// so the same name carries different numbers.
	/// </summary>
	public enum PDataIntegerKey { storyFp0, storyFp1, storyFp2, storyStartIdx, bcstEpisode, unityNStoryStartIdx, unitySStoryStartIdx, storyDateIdx, storySDateIdx, storyHEndingIdx }		// 정수형 Key
	public enum PDataBoolKey { tipOnAir, tipOffAir, EPMission, EPRoom, EPGacha, EPBcst, EPVoice, bcstEpisode, bcstEpisodeEnd, mileageReward0, mileageReward1, freeGacha, missionReward, voiceStory }			// 논리형 Key
	/// <summary>
	/// PuWealthEvent reads rec_twitter (3), kkoYellow (7) and sub_kkoStory (4) as indices.
	/// </summary>
	public enum WealthEvent { rec_kkoTalk, rec_kkoStory, rec_facebook, rec_twitter, sub_kkoStory, sub_facebook, sub_twitter, kkoYellow, sub_youtube, sub_instagram }

	/// <summary>
	/// Split into numbered blocks: each explicit value starts a block, and the following members
	/// count up from it. The first block runs from wealth = 0 to lobby_onair_txt = 67. C# allows
	/// two members to share a value without any warning, so a block that grows past the next
	/// explicit start silently overlaps it.
	/// </summary>
	public enum StringTableType
	{
		wealth, noWealth, ok, cancel, close, freeCharge, videoCharge, videoAD, noVideoAD, premium, events, join, buy, purchased, onStuff, offStuff, shortcut, dateNormal, dateSpecial, nameBoy, snsShareEvent, snsShareDress, snsShareIllust, review, shortcutGacha,
		cp, fp, gp,				// 재화 타입. cp: coupon, fp: fan point, gp : gold point
		onAir, bcstCancel, offAir, toastOpenVoice, toastOpenSDate, puGetVoice, puDownload,
		lobby_playerMent, lobby_tipOffAir, lobby_tipOnAir, lobby_menu, lobby_episode,
		lobby_tipPlayerParts, lobby_tipCoupleLook, lobby_puBuyPlayerParts, lobby_puBuySet, lobby_puBuyBoyParts,
		lobby_puBuyCoupleLook, lobby_puBoyChoice, lobby_puBoyChoiceBcst, lobby_boyMent, lobby_voiceList, lobby_NoVoiceList, lobby_NoSelectedVoiceList, lobby_puFavor, lobby_toastMissionClear,
		lobby_puMission_tip, lobby_puMission_toastClear, lobby_puMission_puReward, lobby_puGp, lobby_puEnding, lobby_puEnding_PuBoy, lobby_puEnding_PuNormal, lobby_puEnding_PuTip, lobby_puEndingNormal_PuTxt,
		lobby_puEndingNormal_PuTip, lobby_puEndingNormal_PuBtn, lobby_puEndingHappy_PuTxt, lobby_puEndingHappy_PuTip, lobby_onair_txt,
		/// <summary>
		/// cover_main is 100, cover_bcst is 101, and so on up to cover_unity at 111.
		/// </summary>
		cover_main = 100, cover_bcst, cover_dateN, cover_dateS, cover_roomSpinoff, cover_lockerSpinoff, cover_endingN, cover_endingH, cover_premium, cover_premiumPuCheck, cover_roomSpinoffGacha, cover_unity,
		story_puBuyHint = 200, story_puBack, story_puFavor, story_nDateChoice, story_nDatePuGacha, story_illustTip, story_puSpinoff,
		download_tip = 250, download_resource, download_wifi,
		main_btn = 260, main_puCoupon, main_puSetting, main_puSetting_login, main_puSetting_name_toast, main_login_tip, main_login_data, main_login_fail, main_login_later, main_puDaily,
		date_place = 300, date_girlMent, date_puSkip, date_puBoy, date_sDate, date_sDatePuBuyDress, date_sDatePuPreview, date_sDateToast,
		/// <summary>
		/// mission_title is 350 and mission_daily_title is 351; Constants passes these with an
		/// index such as 0 to 8.
		/// </summary>
		mission_title = 350, mission_daily_title, mission_reward,
		bcst_tip = 400, bcst_change_chr, bcst_chr_title, bcst_mic_title, bcst_bottom_tip, bcst_ing, bcst_buy_prev_tip, bcst_prev_menu, bcst_prev_need_item, bcst_special_voice_time_title, bcst_special_voice_time_tip, bcst_special_voice_time_btn, bcst_buy_item_pu,
		/// <summary>
		/// The gacha_ members on the next line continue this block, so gacha_puMileageReward is
		/// 505, after locker_item_name at 504.
		/// </summary>
		locker_tip = 500, locker_tipItem, locker_toastOpenSpinoff, locker_buy_pu_ment, locker_item_name,
		gacha_puMileageReward, gacha_puHelpMileage, gacha_puGetItems, gacha_puGoVoice, gacha_puGoBcstSpecial,
		boyPosition = 600, boyVoiceActor,
		room_reward = 700, room_comment, room_tip, room_question_popup, room_item_popup_tip, room_item_popup_boy_ment,
		room_item_name, room_get_item_comment, room_get_item_tip, room_go_now_story, room_item_sub_ment, room_item_buy_title, room_item_buy_tip,
		gacha_title = 750, gacha_item_box, gacha_btn_text, gacha_mileage_text, gacha_free_comment, gacha_free_btn, gacha_guide, gacha_goRoomPu_comment, gacha_puGacha_title,
		album_title = 800, album_top_menu, album_illust_txt, album_illust_btn_txt, album_puEndingN_txt, album_top_menu_puMent,
		getWealth = 900, choice, errorConnection, story, date, ending, goEnding, wouldYouLikeToBuy,
		/// <summary>
		/// These continue from getWealth = 900, reaching pu_goLocker_tip at 921, below the 930 that
		/// starts the next block.
		/// </summary>
		pu_buy, pu_tab_title, pu_bonus_txt, pu_event_title, pu_event_btn, pu_content_txt, pu_videoad_txt, pu_premium1_txt, pu_premium2_txt, pu_premium3_txt, pu_premium4_txt, pu_premium_daily_limit, pu_goLocker_txt, pu_goLocker_tip,
		/// <summary>
		/// pu_story_end restarts the count at 940 partway through the line, so pu_bcst_end is 941.
		/// </summary>
		pu_prologue_txt = 930, pu_prologue_file, prologue_title, pu_prologue_end, pu_story_end = 940, pu_bcst_end,
		adFree = 950, alreadyOpenOfferwall,						// etc
		puChoiceBcst_callback,			// 방송 선택지 팝업 옵션  텍스트
		wearShare = 960, wearShareTip, shareFail,				// 옷공유
		coupon_fail_message, puClose,			// 쿠폰
		chargeInduce,		// 잠금 해제 시 충전소 유도
		tiemEventReward,
		/// <summary>
		/// Counts on from chargeInduce at 965 to chuseokEventReward at 972, below none at 999.
		/// </summary>
		retentionMessage, reservationReward, limitTimeMessage, videoad_tip, gacha_use_count, chuseokEventReward,
		none = 999
	}

   
    public enum EndingType { normal, sad, happy }
    /// <summary>
    /// Nine members, the same count as the rows of Constants.missionDatas.
    /// </summary>
    public enum MissionType { dress, story, ending, voice, sDate, uniform, bcst, roomItem, gacha }
    /// <summary>
    /// Two members, the same count as the rows of Constants.dailyMissionDatas.
    /// </summary>
    public enum DailyMissionType{ free, video }
    public enum SKU{ thevoice_gold_3000, thevoice_gold_5000, thevoice_gold_10000, thevoice_gold_30000, thevoice_gold_50000,
        thevoice_gold_pk_premium, thevoice_gold_pk_alldress, thevoice_gold_pk_gold, thevoice_gold_pk_ticket}

	public enum BoyItemType{ basic, uniform, acc, dress0, dress1, couple0, couple1 }
	public enum StoryEntryType {none, album}
	/// <summary>
	/// Korean identifiers are kept as they stand; none is last at 6.
	/// </summary>
	public enum StartType { 방송시작, 부실가기, 방송앨범, 로비방송, 프롤로그, 커버방송, none }
	public enum AudioCategory { music, sound, voice }

	public enum GoogleLoadType { COMPELETE, EMPTY, FAILE }
	public enum IllustMinicutType { dateN, dateS, ending, minicut }
	public enum ItemState { buyable, wearable, wearing, holding }

	public enum SNSType{ twitter, facebook }
	public enum SNSShareList
	{
	    /// <summary>
	    /// Starting at -1 makes nDate_0_0 equal to 0. nDate_c_k is then 2c + k, sDate_c_k is 12 +
	    /// 2c + k, so sDate_1_0 is 14, and hEnding_0 is 24.
	    /// </summary>
	    twitter = -1,
		nDate_0_0, nDate_0_1, nDate_1_0, nDate_1_1, nDate_2_0, nDate_2_1, nDate_3_0, nDate_3_1, nDate_4_0, nDate_4_1, nDate_5_0, nDate_5_1, 
		sDate_0_0, sDate_0_1, sDate_1_0, sDate_1_1, sDate_2_0, sDate_2_1, sDate_3_0, sDate_3_1, sDate_4_0, sDate_4_1, sDate_5_0, sDate_5_1, 
		hEnding_0, hEnding_1, hEnding_2, hEnding_3, hEnding_4, hEnding_5, nEnding, 
		pDress_0_0, pDress_0_1, pDress_0_2, pDress_0_3, pDress_1_0, pDress_1_1, pDress_1_2,pDress_1_3, pDress_2_0, pDress_2_1, pDress_2_2, pDress_2_3,
		pDress_set_0, pDress_set_1, pDress_set_2, bDress_0_0, bDress_0_1, bDress_1_0, bDress_1_1, bDress_2_0, bDress_2_1, bDress_3_0, bDress_3_1,
		bDress_4_0, bDress_4_1, bDress_5_0, bDress_5_1,
		pDress_special, pDress_unity,
		coupleDress_0_0, coupleDress_0_1, coupleDress_1_0, coupleDress_1_1, coupleDress_2_0, coupleDress_2_1, coupleDress_3_0, coupleDress_3_1, coupleDress_4_0, coupleDress_4_1, coupleDress_5_0, coupleDress_5_1
	}
	public enum SNSShareState { show, reward }


}
