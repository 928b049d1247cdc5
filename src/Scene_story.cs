/*
 * Plays one story in the story-reading scene, choosing which story to load from static values the
 * caller sets before the scene opens: sceneStoryFlagNo, roomStoryNo, lockerStoryNo, storyType and
 * entryType. Each row the base DialogManager advances to goes through NextStory into _SetStory.
 * There the row's two animation codes raise the flags that gate input, the character slots are
 * filled and scaled, and StoryAni and StoryAniAfter play fades, illustrations, minicuts, zooms and
 * choice panels. OnClick checks those same flags before moving on, and choices either add points
 * and jump to a target line or switch to a date branch story. When the story ends, EndStory hands
 * off by story type to a coroutine that grants rewards, clears resume keys, saves to the cloud,
 * shows a result popup and then leaves the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using FenbeNia;
using XMLTable;

using SA.Common.Pattern;

/// <summary>
/// Subclass of DialogManager that overrides NextStory to build each row's presentation and EndStory
/// to settle rewards; the story table, current row, choice labels and background sprites it uses
/// live in the base class.
/// </summary>
public class Scene_story : DialogManager
{
	#region Field
	private enum State {
		loading,
		idle,
		finish,
	}

	private State state;
	#endregion

	#region Instance

	private int _idx;
	/// <summary>
	/// Hint item index taken from the clicked hint button in the puBuyHint branch; the later
	/// buyItem click reads it again, so it must be set by puBuyHint first.
	/// </summary>
	private int idxPuHint;

	/// <summary>
	/// Static selector read by Init and SetSkipBtn, where 0 and 1 start the normal story, 2 a
	/// locker story and 3 a room, gacha or mission story. It is static so it survives the scene
	/// load, and both _EndStory and OnDestroy set it back to 0.
	/// </summary>
	public static int sceneStoryFlagNo = 0;
	/// <summary>
	/// Room story number: SetSRoomStory maps 9 to the gacha story and 10 to the mission story, and
	/// EndRoom maps 1 to 6 to one character and 7 and 8 to three characters.
	/// </summary>
	public static int roomStoryNo = 0;
	/// <summary>
	/// Position among the locker-type StoryInfoTable rows. SetLockerStory reads it once and then
	/// resets it to 0.
	/// </summary>
	public static int lockerStoryNo = 0;

	public UnityEngine.GameObject go;

	/// <summary>
	/// Static flag set while an end-of-story reward popup is up and cleared when the player leaves
	/// through that popup or when the scene is destroyed.
	/// </summary>
	public static bool endingBackKeyFlag;

	public UnityEngine.GameObject skipBtn;
	public UnityEngine.Animation choiceAnimation;

	/// <summary>
	/// One cached character instance per slot, created on first use in _SetStory and reused on
	/// later rows. npc works the same way, while npc2 is a single shared instance.
	/// </summary>
	private UI_Chr[] chr = new UI_Chr[2];
	private UI_Player player;
	private UI2DSprite[] npc = new UI2DSprite[2];
	private UI2DSprite npc2;

	/// <summary>
	/// Set by a choiceType0 row; while it is set, a "next" click is ignored until ChoiceCoroutine
	/// has applied the pick.
	/// </summary>
	private bool choiceFlag;
	/// <summary>
	/// Click lock for choices. _SetStory sets it for both choice types, StoryAni clears it 1.2 s
	/// after the panel opens, and it is set again while a pick is being processed.
	/// </summary>
	private bool choiceClickFlag;
	/// <summary>
	/// Makes EndStory run only once. ChoiceAction clears it, so a date branch started after the
	/// choice can end again.
	/// </summary>
	private bool endingFlag;
	/// <summary>
	/// Set by any zoom code in the row and cleared by StoryAniAfter once the 0.25 s zoom wait has
	/// passed; it blocks both next and skip.
	/// </summary>
	private bool zoomFlag;

	/// <summary>
	/// Date branch step. It stays 0 until a date choice is made. It becomes 2 after the first
	/// option, which plays the episode's third date story row, and 1 after the second option, which
	/// plays its second row. EndStory and EndDateN branch on it.
	/// </summary>
	public int dateStepNo = 0;

	/// <summary>
	/// Static entry source. An album replay always shows skip, does not write resume keys or choice
	/// points, and exits without rewards.
	/// </summary>
	public static Enums.StoryEntryType entryType = Enums.StoryEntryType.none;

	#endregion

	#region Class

	#endregion



	/// <summary>
	/// Init must run first, because InitUI reads storyInfoTable.title, which Init sets for the
	/// locker and room paths.
	/// </summary>
	void Start()
	{
		Init();
		InitUI();
	}

	/// <summary>
	/// Puts every static entry value back to its default so the next story starts clean, whichever
	/// way the scene was left.
	/// </summary>
	void OnDestroy()
	{
		DialogManager.storyType = StoryInfoTable.Type.normal;

		sceneStoryFlagNo = 0;
		roomStoryNo = 0;
		lockerStoryNo = 0;

		endingBackKeyFlag = false;

		DialogManager.storyType = StoryInfoTable.Type.normal;

		// episode번호 초기화
		DialogManager.episodeNo = 0;
		DialogManager.typeIdx = 0;

		entryType = Enums.StoryEntryType.none;
	}

	/// <summary>
	/// Prepares player data for the story type and then loads the table chosen by sceneStoryFlagNo.
	/// A value outside 0–3 loads nothing.
	/// </summary>
	private void Init()
	{
		// Refreshes the wealth info before the story begins.
		PDataBase.UpdateWealthInfo() ;

		// 윗탭 끄기
		UIManagerBase<UIManager>.SetActiveChild("Panel_top", false, 0);

		// For the unityS story, parts are reset to defaults and each character in ChrList then
		// equips its single item row of type 0. Single throws if a character has no such row or
		// more than one.
		if(DialogManager.storyType == StoryInfoTable.Type.unityS)
		{
			PData.Item.SetDefaultPartsItem() ;

			foreach(Enums.ChrList type in Enum.GetValues(typeof(Enums.ChrList)))
			{
				XMLTable.BoyItemTable defaultOut =
					PData.boy[(int)type].tblItem.Single( t => t.type == 0 ) ;

				PData.Item.SetChrItem( defaultOut ) ;
			}
		}

		switch(sceneStoryFlagNo)
		{
		case 0:
		case 1:
			StartStory(null);
			break;
		case 2:
			SetLockerStory();
			break;
		case 3:
			SetSRoomStory();
			break;
		}
	}

	/// <summary>
	/// Sets the skip button and title. Outside album replays, it also records the current character
	/// under a key for each date or happy-ending story type.
	/// </summary>
	private void InitUI()
	{
		SetSkipBtn();

		UnityEngine.GameObject.Find("lblBack").GetComponent<UILabel>().text = storyInfoTable.title;

		if(entryType == Enums.StoryEntryType.none)
		{
			if(DialogManager.storyType == StoryInfoTable.Type.dateN)
			{
				// The key is written only when it is missing, so the first recorded character
				// index stays until EndDateN, EndDateS or EndStoryEnding removes it.
				if(!PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.storyDateIdx))
				{
					PDataBase.AddInteger(Enums.PDataIntegerKey.storyDateIdx, (int)DialogManager.chrIdx);
				}
			}
			else if(DialogManager.storyType == StoryInfoTable.Type.dateS)
			{
				if(!PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.storySDateIdx))
				{
					PDataBase.AddInteger(Enums.PDataIntegerKey.storySDateIdx, (int)DialogManager.chrIdx);
				}
			}
			else if(DialogManager.storyType == StoryInfoTable.Type.endingH)
			{
				if(!PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.storyHEndingIdx))
				{
					PDataBase.AddInteger(Enums.PDataIntegerKey.storyHEndingIdx, (int)DialogManager.chrIdx);
				}
			}
		}

	}

	/// <summary>
	/// Decides whether skipping is allowed. Debug builds and album replays always allow it.
	/// Otherwise it depends on the player having already finished that kind of story, and locker or
	/// room entries (flags 2 and 3) never allow it.
	/// </summary>
	private void SetSkipBtn()
	{
		if(Lumi.IsDebugBuild())
		{
			skipBtn.SetActive(true);
		}
		else if(entryType == Enums.StoryEntryType.album)
		{
			skipBtn.SetActive(true);
		}
		else
		{
			switch(sceneStoryFlagNo)
			{
			case 0:
			case 1:
			{
				switch(DialogManager.storyType)
				{
				case XMLTable.StoryInfoTable.Type.dateN:
				case XMLTable.StoryInfoTable.Type.dateS:
					// Checks the date for the next episode, because EndStory raises CurEpisode
					// only at the end. For example, at CurEpisode 4 this checks episode 5, which
					// is the one EndDateS or EndDateN later records as cleared.
					if(PDataBase.ContainsDateClear(PData.CurEpisode+1, (int)DialogManager.chrIdx))
					{
						skipBtn.SetActive(true);
					}
					else
					{
						skipBtn.SetActive(false);
					}
				break;
				case XMLTable.StoryInfoTable.Type.endingH:
					if(PData.ClearBoy.Contains((int)DialogManager.chrIdx))
					{
						skipBtn.SetActive(true);
					}
					else
					{
						skipBtn.SetActive(false);
					}
				break;
				case XMLTable.StoryInfoTable.Type.endingN:
					if(PDataBase.IsNormalEnding)
					{
						skipBtn.SetActive(true);
					}
					else
					{
						skipBtn.SetActive(false);
					}
				break;
				case XMLTable.StoryInfoTable.Type.unityN:
					if(PDataBase.IsClearUnityN)
					{
						skipBtn.SetActive(true);
					}
					else
					{
						skipBtn.SetActive(false);
					}
				break;
				case XMLTable.StoryInfoTable.Type.unityS:
					if(PDataBase.IsClearUnityS)
					{
						skipBtn.SetActive(true);
					}
					else
					{
						skipBtn.SetActive(false);
					}
				break;
				case XMLTable.StoryInfoTable.Type.room:
					skipBtn.SetActive(false);
				break;
				case XMLTable.StoryInfoTable.Type.locker:
				case XMLTable.StoryInfoTable.Type.gacha:
				case XMLTable.StoryInfoTable.Type.bcstStory:
				case XMLTable.StoryInfoTable.Type.bcstSpecial:
				case XMLTable.StoryInfoTable.Type.bcstStoryEnd:
				case XMLTable.StoryInfoTable.Type.bcstStoryStart:
				// Locker, gacha, broadcast and any unlisted types can be skipped only once the
				// game has been cleared at least once.
				default:
					if(PDataBase.IsClearGame)
					{
						skipBtn.SetActive(true);
					}
					else
					{
						skipBtn.SetActive(false);
					}
				break;
				}
			}
			break;
			case 2:
			{
				skipBtn.SetActive(false);
			}
			break;
			case 3:
			{
				skipBtn.SetActive(false);
			}
			break;
			}
		}
	}

	/// <summary>
	/// Loads the gacha story for roomStoryNo 9 or the mission story for 10, then starts at row 0.
	/// For other numbers storyInfoTable is not reassigned here.
	/// </summary>
	private void SetSRoomStory()
	{
		switch(roomStoryNo)
		{
		case 9:
		{
			DialogManager.storyType = XMLTable.StoryInfoTable.Type.gacha;
			// Takes the first storyInfo row of the matching type; ElementAt(0) throws if the table
			// has none.
			storyInfoTable = XMLTable.TableBase.GetTable<XMLTable.StoryInfoTable>(Enums.Table.storyInfo).Where(t => t.type == (int)DialogManager.storyType).ElementAt(0);
		}
		break;
		case 10:
		{
			DialogManager.storyType = XMLTable.StoryInfoTable.Type.mission;
			storyInfoTable = XMLTable.TableBase.GetTable<XMLTable.StoryInfoTable>(Enums.Table.storyInfo).Where(t => t.type == (int)DialogManager.storyType).ElementAt(0);
		}
		break;
		}

		// The story rows come from "story/" plus the row's filePath, and Next(0) begins at the
		// first row.
		table = XMLTableManager.Load<XMLTable.StoryTable>("story/" + storyInfoTable.filePath);
		Next(0);
	}

	void SetLockerStory()
	{
		DialogManager.storyType = XMLTable.StoryInfoTable.Type.locker;
		// Reads the chosen locker story before lockerStoryNo is reset to 0, so later entries
		// default to the first locker story.
		storyInfoTable = XMLTable.StoryInfoTable.GetTable(DialogManager.storyType).ElementAt(lockerStoryNo);
		lockerStoryNo = 0;

		table = XMLTableManager.Load<XMLTable.StoryTable>("story/" + storyInfoTable.filePath);
		Next(0);
	}

	/// <summary>
	/// Called by the base class for each new row; the work runs as a coroutine so it can wait on
	/// animations.
	/// </summary>
	protected override void NextStory()
	{
		StartCoroutine( _SetStory() );
	}

	/// <summary>
	/// Builds one row. It raises the blocking flags, plays sound, waits for the base scene setup,
	/// restores the background after an illustration, starts the row animations, places the
	/// characters and then runs the after-effects.
	/// </summary>
	private IEnumerator _SetStory()
	{
		// The row carries two animation codes. Flags are raised here before anything is drawn, so
		// OnClick is blocked from the first frame; for example {zoomIn1, none} blocks next and
		// skip until StoryAniAfter clears zoomFlag.
		for(int i = 0; i < 2; ++i)
		{
			switch((XMLTable.StoryTable.AniType)curTable.ani[i])
			{
			case XMLTable.StoryTable.AniType.illust0:
			case XMLTable.StoryTable.AniType.illust1:
				illustOpen = true;
			break;
			case XMLTable.StoryTable.AniType.zoomIn0:
			case XMLTable.StoryTable.AniType.zoomIn1:
			case XMLTable.StoryTable.AniType.zoomOut:
				zoomFlag = true;
			break;
			case XMLTable.StoryTable.AniType.choiceType0:
			{
				choiceFlag = true;
				choiceClickFlag = true;
			}
			break;
			case XMLTable.StoryTable.AniType.choiceType1:
			{
				choiceClickFlag = true;
			}
			break;
			}
		}

		PlaySound();

		// Base scene setup must finish before the background check below, because the restore at
		// the illustration check depends on the sprite it set.
		yield return StartCoroutine(SetScene(true));

		// 이전 그림으로 변경
		if(curDialogIdx > 0)
		{
			// The illust0 and illust1 animations on the previous row mark an illustration. The
			// background saved before it was shown is put back so the illustration does not carry
			// over to this line.
			if(table[curTable.idx - 1].ani[0] == (int)XMLTable.StoryTable.AniType.illust0 || table[curTable.idx - 1].ani[0] == (int)XMLTable.StoryTable.AniType.illust1)
			{
				sp2dScene.sprite2D = spSceneTmp;
			}
		}

		// StartCoroutine runs StoryAni up to its first yield immediately, so camera input is off
		// only during that synchronous start and is turned back on right after.
		UIManager.CameraInput(false);
		StartCoroutine(StoryAni());
		UIManager.CameraInput();

		// If any step of the character setup throws, debug builds show a toast with curDialogIdx
		// and the exception is rethrown, so the failure is not swallowed.
		try
		{
			SetNameAndLine();

			// chrCount : 0 = 플레이어, 1 = 좌, 2 = 우
			for(int i = 0; i < curTable.Chr.Length; ++i)
			{
				// Slot codes: -2 hides the slot, -1 the player, 0–5 a main character passed to
				// UI_Chr.Init, 10 or 11 one of two fixed npc bodies, and any other value the npc2
				// sprite "s_" plus (code − 11); for example 13 loads "s_2".
				int cur_chr_type = curTable.Chr[i];

				if(cur_chr_type == -2)
				{
					// 캐릭터 로딩 해제
					if(goChr[i] != null)
					{
						goChr[i].SetActive(false);
					}

					// A hidden slot has no object to scale, so the emphasis step at the end of the
					// loop is skipped.
					continue;
				}
				else if(cur_chr_type == -1)
				{
					if(!player)
					{
						// The player prefab is created once under Panel_char and reused on later
						// rows.
						player = NGUITools.AddChild(UnityEngine.GameObject.Find("Panel_char"), UIManager.LoadAsset<UnityEngine.GameObject>("prefab/char/", "player")).GetComponent<UI_Player>();
					}

					// 이미 로딩돼있으면 비활성화
					if(goChr[i] != null && goChr[i] != player.gameObject)
					{
						goChr[i].SetActive(false);
					}

					goChr[i] = player.gameObject;

					// 캐릭터 표정 변경
					if(curTable.listener == i)
					{
						player.SetFace(0);
					}
					else
					{
						player.SetFace(curTable.Face);
					}

					goChr[i].SetActive(true);
				}
				else if(cur_chr_type >= 0 && cur_chr_type <= 5)
				{
					if(!chr[i])
					{
						chr[i] = NGUITools.AddChild(UnityEngine.GameObject.Find("Panel_char"), UnityEngine.Resources.Load<UnityEngine.GameObject>("prefab/char/chr")).GetComponentInChildren<UI_Chr>();
					}

					// 이미 로딩돼있으면 비활성화
					if(goChr[i] != null && goChr[i] != chr[i].transform.parent.gameObject)
					{
						goChr[i].SetActive(false);
					}

					chr[i].Init(curTable.Chr[i]);
					goChr[i] = chr[i].transform.parent.gameObject;

					// 캐릭터 표정 변경
					if(curTable.listener == i)
					{
						chr[i].SetFace(0, 0);
					}
					else
					{
						chr[i].SetFace(curTable.Head, curTable.Face);
					}

					goChr[i].SetActive(true);
				}
				else if(cur_chr_type == 10 || cur_chr_type == 11)
				{
					if(!npc[i])
					{
						npc[i] = NGUITools.AddChild(UnityEngine.GameObject.Find("Panel_char"), UIManager.LoadAsset<UnityEngine.GameObject>("prefab/char/", "npc")).GetComponentInChildren<UI2DSprite>();
					}

					// 이미 로딩돼있으면 비활성화
					if(goChr[i] != null && goChr[i] != npc[i].transform.parent.gameObject)
					{
						goChr[i].SetActive(false);
					}

					// Code 10 uses the first npc body at x −184 and code 11 the second at x −100;
					// row 0 or 1 of chrPartsPosTable then places child parts 0, 1 and 2, which are
					// set below to face, hair and eyebrow.
					npc[i].sprite2D = UIManager.LoadAsset<UnityEngine.Sprite>("image/char/n/", cur_chr_type == 10 ? "n1_body_1" : "n2_body_1");
					npc[i].MakePixelPerfect();

					if(cur_chr_type == 10)
					{
						npc[i].transform.localPosition = new UnityEngine.Vector3(-184, 0, 0);
					}
					else
					{
						npc[i].transform.localPosition = new UnityEngine.Vector3(-100, 0, 0);
					}

					npc[i].transform.GetChild(0).localPosition = Constants.chrPartsPosTable[cur_chr_type == 10 ? 0 : 1, 0];
					npc[i].transform.GetChild(1).localPosition = Constants.chrPartsPosTable[cur_chr_type == 10 ? 0 : 1, 1];
					npc[i].transform.GetChild(2).localPosition = Constants.chrPartsPosTable[cur_chr_type == 10 ? 0 : 1, 2];

					goChr[i] = npc[i].transform.parent.gameObject;

					// The faceType 0 row is looked up first and replaced by the row's Face entry
					// when this slot is not the listener. Single throws if either lookup matches
					// no row or several.
					XMLTable.ChrFaceTable face_info = XMLTable.TableBase.GetTable<XMLTable.ChrFaceTable>(Enums.Table.chrFace).
						Single(t => t.chrType == curTable.Chr[i] && t.faceType == 0);

					if(curTable.listener != i)
					{
						face_info = XMLTable.TableBase.GetTable<XMLTable.ChrFaceTable>(Enums.Table.chrFace).
							Single(t => t.chrType == curTable.Chr[i] && t.faceType == curTable.Face);
					}

					npc[i].transform.GetChild(0).GetComponent<UI2DSprite>().sprite2D = UIManager.LoadAsset<UnityEngine.Sprite>("image/char/n/", face_info.face0);
					npc[i].transform.GetChild(0).GetComponent<UI2DSprite>().MakePixelPerfect();

					npc[i].transform.GetChild(1).GetComponent<UI2DSprite>().sprite2D = UIManager.LoadAsset<UnityEngine.Sprite>("image/char/n/", face_info.hair0);
					npc[i].transform.GetChild(1).GetComponent<UI2DSprite>().MakePixelPerfect();

					npc[i].transform.GetChild(2).GetComponent<UI2DSprite>().sprite2D = UIManager.LoadAsset<UnityEngine.Sprite>("image/char/n/", face_info.eyebrow0);
					npc[i].transform.GetChild(2).GetComponent<UI2DSprite>().MakePixelPerfect();

					goChr[i].SetActive(true);
				}
				else
				{
					if(!npc2)
					{
						npc2 = NGUITools.AddChild(UnityEngine.GameObject.Find("Panel_char"), UIManager.LoadAsset<UnityEngine.GameObject>("prefab/char/", "npc2")).GetComponentInChildren<UI2DSprite>();
					}

					// 이미 로딩돼있으면 비활성화
					if(goChr[i] != null && goChr[i] != npc2.transform.parent.gameObject)
					{
						goChr[i].SetActive(false);
					}

					npc2.sprite2D = UIManager.LoadAsset<UnityEngine.Sprite>("image/char/n/", "s_" + (cur_chr_type - 11));
					npc2.MakePixelPerfect();

					goChr[i] = npc2.transform.parent.gameObject;

					goChr[i].SetActive(true);
				}

				// 말하는 캐릭터 부각
				if(goChr[i].name.Equals("player(Clone)"))
				{
					goChr[i].transform.localScale = new UnityEngine.Vector2(curTable.listener != i ? 1f : 0.975f, curTable.listener != i ? 1f : 0.975f);
				}
				else
				{
					goChr[i].transform.localScale = new UnityEngine.Vector2(curTable.listener != i ? 0.95f : 0.925f, curTable.listener != i ? 0.95f : 0.925f);
				}
			}

			// Positions are set only after all slots are filled and scaled.
			SetPos();
		}
		catch(Exception)
		{
			if(Lumi.IsDebugBuild())
			{
				PrinoToSingletonGameObject<UIFramework>.Instance.SetToast("Line : " + curDialogIdx);
			}
			throw;
		}

		yield return StartCoroutine(StoryAniAfter());
	}

	/// <summary>
	/// Runs after the characters are placed. It applies the zoom, waits 0.25 s before releasing
	/// zoomFlag, and for a choiceEnd row moves the dialog index toward a target line.
	/// </summary>
	private IEnumerator StoryAniAfter()
	{
		for(int i = 0; i < 2; ++i)
		{
			XMLTable.StoryTable.AniType ani = (XMLTable.StoryTable.AniType)curTable.ani[i];
			switch(ani)
			{
			case XMLTable.StoryTable.AniType.zoomIn0:
				CameraZoom("Camera_Chr", 1);
				yield return new WaitForSeconds(0.25f);
				zoomFlag = false;
				break;
			case XMLTable.StoryTable.AniType.zoomIn1:
				CameraZoom("Camera_Chr", 2);
				yield return new WaitForSeconds(0.25f);
				zoomFlag = false;
				break;
			case XMLTable.StoryTable.AniType.zoomOut:
				CameraZoom("Camera_Chr", 0);
				yield return new WaitForSeconds(0.25f);
				zoomFlag = false;
				break;
			case XMLTable.StoryTable.AniType.choiceEnd:
			{
				// Every LineDetail entry other than -2 overwrites curDialogIdx, so the last one
				// wins; for example {-2, 40, -2} leaves curDialogIdx at 39.
				foreach(int lineNo in curTable.LineDetail)
				{
					if(lineNo != -2)
					{
						curDialogIdx = lineNo - 1;
					}
				}
			}
			break;
			}
		}

		// Yielding 0 waits one frame before _SetStory finishes.
		yield return 0;
	}

	/// <summary>
	/// Starts the row's visual effects. Choice and illustration cases hold their coroutine while
	/// flags keep input blocked, and the other cases return at once.
	/// </summary>
	private IEnumerator StoryAni()
	{
		// The flashback overlay is switched off on every row, so it only lasts through rows that
		// carry the flashback code.
		if(UnityEngine.GameObject.Find("flashback").transform.GetChild(0).gameObject.activeSelf)
		{
			UnityEngine.GameObject.Find("flashback").transform.GetChild(0).gameObject.SetActive(false);
		}

		for(int i = 0; i < 2; ++i)
		{
			XMLTable.StoryTable.AniType ani = (XMLTable.StoryTable.AniType)curTable.ani[i];
			switch(ani)
			{
			case XMLTable.StoryTable.AniType.none:
			break;
			case XMLTable.StoryTable.AniType.fifo:
			{
				int time = XMLTable.TableBase.GetTable<XMLTable.ConstantsTable>(Enums.Table.constants).Where(tbl => tbl.type == (int)XMLTable.ConstantsTable.Type.timeFadeIO).ElementAt(0).Value;
				PrinoToSingletonGameObject<UIFramework>.Instance.AniFadeInOut(time);
				// Waits half of the fade so the scene changes while the screen is hidden. The fade
				// length comes from the timeFadeIO constant.
				yield return new WaitForSeconds(time / 2.0f);
			}
			break;
			case XMLTable.StoryTable.AniType.appearL:
			break;
			case XMLTable.StoryTable.AniType.appearR:
			break;
			case XMLTable.StoryTable.AniType.appearC:
			break;
			case XMLTable.StoryTable.AniType.choiceType0:
			{
				// Opens the episode choice panel and the top bar. The "[000000]" color tag makes
				// each option's text black, then UpdateChoice may turn hinted options white.
				UIManager.SetActiveChild("choice episode", true);
				UIManager.SetActiveChild("Panel_top", true);

				SetChoice();

				lblChoice[0].text = "[000000]" + lblChoice[0].text;
				lblChoice[1].text = "[000000]" + lblChoice[1].text;
				lblChoice[2].text = "[000000]" + lblChoice[2].text;

				UpdateChoice();
				SetNameAndLine(string.Empty, string.Empty);

				// choiceClickFlag is cleared only after the panel has shown for 1.2 s; choiceFlag
				// stays set until ChoiceCoroutine applies the pick.
				yield return new WaitForSeconds(1.2f);

				choiceClickFlag = false;
			}
			break;
			case XMLTable.StoryTable.AniType.choiceType1:
			{
				UIManager.SetActiveChild("choice date", true);
				UIManager.SetActiveChild("Panel_top", true);

				SetChoice2();
				UpdateChoiceDate();
				SetNameAndLine(string.Empty, string.Empty);

				yield return new WaitForSeconds(1.2f);

				choiceClickFlag = false;
			}
			break;
			case XMLTable.StoryTable.AniType.illust0:
			case XMLTable.StoryTable.AniType.illust1:
			{
				// The current background is saved in spSceneTmp, which _SetStory puts back on the
				// next row. An audio clip with the same name as the image plays, and illustOpen
				// blocks input for the clip's length.
				spSceneTmp = sp2dScene.sprite2D;
				sp2dScene.sprite2D = UIManager.LoadAsset<UnityEngine.Sprite>(string.Empty, curTable.img, true, "illust");
				PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlayMusic(curTable.img);

				yield return new WaitForSeconds(UIManager.GetAudioItemLength(curTable.img));
				illustOpen = false;
			}
			break;
			case XMLTable.StoryTable.AniType.illust0end:
			case XMLTable.StoryTable.AniType.illust1end:
			{
				yield return StartCoroutine(OpenIllustFull());

				// The back object is looked up while it is still active, because GameObject.Find
				// does not return inactive objects; Panel_UI is then swapped for the illust panel.
				UnityEngine.GameObject.Find("back").SetActive(false);

				UIManager.SetActiveChild("Panel_UI", false);
				UIManager.SetActiveChild("illust", true);
			}
			break;
			case XMLTable.StoryTable.AniType.inapp:
			break;
			case XMLTable.StoryTable.AniType.shake:
				UIManager.CameraShake("Camera");
			break;
			case XMLTable.StoryTable.AniType.flashback:
			{
				UnityEngine.GameObject.Find("flashback").transform.GetChild(0).gameObject.SetActive(true);
			}
			break;
			case XMLTable.StoryTable.AniType.minicut:
				// The minicut is started without waiting, so the row finishes while minicutOpen
				// blocks next for 2.5 s.
				StartCoroutine(OpenMiniCut());
			break;
			case XMLTable.StoryTable.AniType.chDress:
			{
				// Equips every entry of playerUnityWear as parts and every entry of boyUnityWear
				// as character items.
				for(int j = 0; j < Constants.playerUnityWear.Length; j++)
				{
					PData.Item.SetPartsItem(Constants.playerUnityWear[j]);
				}

				for(int j = 0; j < Constants.boyUnityWear.Length; j++)
				{
					PData.Item.SetChrItem(Constants.boyUnityWear[j]);
				}
			}
			break;
			}
		}

		yield return 0;
	}

	/// <summary>
	/// Shows a minicut image for at least 2.5 s. Images whose name contains "ep_item_" go in child
	/// 2 and are not recorded, while the rest are stored through SetMiniCut and shown in child 1.
	/// </summary>
	private IEnumerator OpenMiniCut()
	{
		minicutOpen = true;

		UnityEngine.GameObject go = UIManager.SetActiveChildReturn("Panel_illustMini", true, false);

		if(curTable.img.Contains("ep_item_"))
		{
			go.transform.GetChild(1).gameObject.SetActive(false);
			go.transform.GetChild(2).gameObject.SetActive(true);
			go.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<UI2DSprite>().sprite2D = UIManager.LoadAsset<UnityEngine.Sprite>(string.Empty, curTable.img, true, "minicut");
		}
		else
		{
			PDataBase.SetMiniCut(curTable.img);
			go.transform.GetChild(1).gameObject.SetActive(true);
			go.transform.GetChild(2).gameObject.SetActive(false);
			go.transform.GetChild(1).GetChild(0).GetComponent<UI2DSprite>().sprite2D = UIManager.LoadAsset<UnityEngine.Sprite>(string.Empty, curTable.img, true, "minicut");
		}
		
		yield return new WaitForSeconds(2.5f);

		minicutOpen = false;
	}

	/// <summary>
	/// Fades to white and, at the halfway point, shows the full illustration. The sprite is kept in
	/// illustSpTmp so the end coroutines can record it with SetIllust.
	/// </summary>
	private IEnumerator OpenIllustFull()
	{
		illustOpen = true;
		int time = XMLTable.TableBase.GetTable<XMLTable.ConstantsTable>(Enums.Table.constants).Where(tbl => tbl.type == (int)XMLTable.ConstantsTable.Type.timeFadeIO).ElementAt(0).Value;

		PrinoToSingletonGameObject<UIFramework>.Instance.WhiteAniFadeInOut(time);
		yield return new WaitForSeconds(time / 2.0f);

		UnityEngine.GameObject go = UIManager.SetActiveChildReturn("Panel_illustFull", true, false);

		illustSpTmp = UIManager.LoadAsset<UnityEngine.Sprite>(string.Empty, curTable.img, true, "illust");
		go.transform.GetChild(0).GetComponent<UI2DSprite>().sprite2D = illustSpTmp;

		yield return new WaitForSeconds(1f);

		// An SNSimg of "-2" means the story has no share image. Otherwise share info is built from
		// SNSkey, the share texture and the formatted illustration share text.
		if(storyInfoTable.SNSimg != "-2")
		{
			UIManager.snsShareInfo = new SNSShareInfo((Enums.SNSShareList)storyInfoTable.SNSkey, UIManager.LoadAsset<UnityEngine.Texture2D>(string.Empty, storyInfoTable.SNSimg, true, "share"), string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.snsShareIllust, 0), storyInfoTable.SNSment, Constants.storeURL[0]));
		}

		illustOpen = false;
	}

	/// <summary>
	/// Resets every option background to white. If the player owns the hint item for curTable.chr1,
	/// the first three options whose FP entry equals 15 are redrawn in white text on a blue
	/// background, using the plain Line text without the black tag.
	/// </summary>
	private void UpdateChoice()
	{
		for(int i = 0; i < lblChoice.Length; i++)
		{
			lblChoice[i].GetComponentInParent<UISprite>().color = Lumi.HexToColor("ffffff");
		}

		if(PData.Item.Contains(XMLTable.ItemTable.Type.hint, curTable.chr1))
		{
			for(int i = 0; i < 3; i++)
			{
				if(curTable.FP[i] == 15)
				{
					lblChoice[i].text = "[ffffff]" + curTable.Line[i];
					lblChoice[i].GetComponentInParent<UISprite>().color = Lumi.HexToColor("4DA2DDFF");
				}
			}
		}
	}

	/// <summary>
	/// Shows the date option's price. The episode is episodeNo in album replays and CurEpisode + 1
	/// otherwise, as in ChoiceAction. If the date item for that episode and character is owned, the
	/// price tag and tip are hidden; if not, the price of the generic date item (index 0) is shown.
	/// </summary>
	private static void UpdateChoiceDate()
	{
		UI_PriceTag choice_date = UnityEngine.GameObject.Find("choice date").GetComponentInChildren<UI_PriceTag>();

		int tempEpisodeNo = 0;
		if(entryType == Enums.StoryEntryType.album)
		{
			tempEpisodeNo = episodeNo;
		}
		else
		{
			tempEpisodeNo = PData.CurEpisode + 1;
		}

		XMLTable.ItemTable item = XMLTable.ItemTable.GetItemInfo(XMLTable.ItemTable.Type.date, tempEpisodeNo, (int)DialogManager.chrIdx);

		if(PDataBase.items.Contains(item.id))
		{
			choice_date.gameObject.SetActive(false);
			UnityEngine.GameObject.Find("spChoiceTip").SetActive(false);
		}
		else
		{
			UnityEngine.GameObject.Find("choice date").GetComponentInChildren<UI_PriceTag>().UpdateUI(Enums.ItemState.buyable, XMLTable.ItemTable.GetItemInfo(XMLTable.ItemTable.Type.date, 0).priceValue);
		}
	}

	/// <summary>
	/// Fills the two date option labels from the row's line0 and line1.
	/// </summary>
	protected void SetChoice2()
	{
		UnityEngine.GameObject.Find("lblChoice0").GetComponent<UILabel>().text = curTable.line0;
		UnityEngine.GameObject.Find("lblChoice1").GetComponent<UILabel>().text = curTable.line1;
	}

	/// <summary>
	/// Child i of Grid-itemHint stands for hint item i. Owned hints get the purchased look and
	/// label, and the rest show as buyable at the price of hint item 0.
	/// </summary>
	private static void UpdateHintPu()
	{
		UnityEngine.Transform tr = UnityEngine.GameObject.Find("Grid-itemHint").transform;

		for(int i = 0; i < tr.childCount; i++)
		{
			if(PData.Item.Contains(XMLTable.ItemTable.Type.hint, i))
			{
				tr.GetChild(i).GetChild(0).GetComponent<UISprite>().spriteName = "box_p13_2";
				tr.GetChild(i).GetChild(1).gameObject.SetActive(false);
				tr.GetChild(i).GetComponentInChildren<UI_PriceTag>().UpdateUI(Enums.ItemState.wearable, XMLTable.StringTable.GetMent(Enums.StringTableType.purchased, 0));
			}
			else
			{
				tr.GetChild(i).GetComponentInChildren<UI_PriceTag>().UpdateUI(Enums.ItemState.buyable, XMLTable.ItemTable.GetItemInfo(XMLTable.ItemTable.Type.hint, 0).priceValue);
			}
		}
	}

	/// <summary>
	/// Public entry so callers outside the class can run the protected EndStory.
	/// </summary>
	public void PublicEndStory()
	{
		EndStory();
	}

	/// <summary>
	/// Runs the end of a story by type. The endingFlag guard makes this run once until ChoiceAction
	/// clears it.
	/// </summary>
	protected override void EndStory()
	{
		if(endingFlag) 
			return ;

		endingFlag = true;

		// A dateN story that ends before any date choice takes no branch, and endingFlag stays set
		// so next and skip remain blocked until a date choice clears it.
		if(DialogManager.storyType == XMLTable.StoryInfoTable.Type.dateN && dateStepNo == 0)
		{ }
		else
		{
			if(entryType == Enums.StoryEntryType.album)
			{
				// Album replays leave at once, without rewards or progress changes.
				_EndStory();
			}
			else
			{
				switch(DialogManager.storyType)
				{
				case XMLTable.StoryInfoTable.Type.room:
				{
					// Room and locker stories return before the episode counter below is touched.
					StartCoroutine( EndRoom() );
					return ;
				}
				case XMLTable.StoryInfoTable.Type.locker:
				{
					// An endingBoyIdx above -1 means the locker was opened from the goLocker
					// button after an ending. It is reset and the player goes to the main scene.
					if(Scene_locker.endingBoyIdx > -1)
					{
						Scene_locker.endingBoyIdx = -1;
						UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POPFORNAME, UIManager.Scene.main);
					}
					else
					{
						_EndStory();
					}

					return ;
				}
				}

				// The episode counter advances for every remaining type except bcstStoryStart,
				// unityS and unityN; EndUnityStory advances it itself. For example, a normal story
				// at 9 becomes 10, which triggers the story mission below.
				if(!(DialogManager.storyType == XMLTable.StoryInfoTable.Type.bcstStoryStart || DialogManager.storyType == XMLTable.StoryInfoTable.Type.unityS || DialogManager.storyType == XMLTable.StoryInfoTable.Type.unityN))
				{
					PData.CurEpisode++;
				}

				// Only the exact value 10 after this step updates the story mission.
				if(PData.CurEpisode == 10)
				{
					PDataBase.UpdateMission(Enums.MissionType.story);
				}

				switch(DialogManager.storyType)
				{
				case XMLTable.StoryInfoTable.Type.normal:
					StartCoroutine(EndNormal());
				break;
				case XMLTable.StoryInfoTable.Type.dateN:
				{
					StartCoroutine(EndDateN());
				}
				break;
				case XMLTable.StoryInfoTable.Type.dateS:
				{
					PDataBase.UpdateMission(Enums.MissionType.sDate);
					StartCoroutine(EndDateS());
				}
				break;
				case XMLTable.StoryInfoTable.Type.endingH:
				{
					PDataBase.UpdateMission(Enums.MissionType.ending);
					StartCoroutine(EndStoryEnding(true));
				}
				break;
				case XMLTable.StoryInfoTable.Type.endingN:
				{
					StartCoroutine(EndStoryEnding());
				}
				break;
				case XMLTable.StoryInfoTable.Type.gacha:
				case XMLTable.StoryInfoTable.Type.mission:
					_EndStory();
				break;
				case XMLTable.StoryInfoTable.Type.bcstStoryStart:
				{
					PDataBase.AddBoolKey(Enums.PDataBoolKey.bcstEpisode);
					UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.cover);
				}
				break;
				// Broadcast story and special types take no further action here, and endingFlag
				// stays set.
				case XMLTable.StoryInfoTable.Type.bcstStory:
				{
				}
				break;
				case XMLTable.StoryInfoTable.Type.bcstSpecial:
				{
				}
				break;
				case XMLTable.StoryInfoTable.Type.bcstStoryEnd:
				{
					StartCoroutine(EndBcstStory());
				}
				break;
				case XMLTable.StoryInfoTable.Type.unityS:
				{
					StartCoroutine(EndUnityStory(true));
				}
				break;
				case XMLTable.StoryInfoTable.Type.unityN:
				{
					StartCoroutine(EndUnityStory());
				}
				break;
				}
			}
		}
	}

	/// <summary>
	/// Settles an ending. The happy ending (storyFlag true) removes its resume key and, on the
	/// first clear for this character, grants voice column 1, the illustration, locker item column
	/// 6 and the clear mark. The normal ending grants voice column 0 to every character the first
	/// time. Both then mark the game cleared, start a new game and save.
	/// </summary>
	private IEnumerator EndStoryEnding(bool storyFlag = false)
	{
		endingBackKeyFlag = true;

		bool rewardFlag = false;

		if(storyFlag)
		{
			if(PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.storyHEndingIdx))
			{
				PDataBase.RemoveInteger(Enums.PDataIntegerKey.storyHEndingIdx);
			}

			if(!PData.ClearBoy.Contains((int)DialogManager.chrIdx))
			{
				rewardFlag = true;

				PData.Item.GetItem(Constants.endingStoryRewardVoice[(int)DialogManager.chrIdx, 1]);
				PDataBase.UpdateMission(Enums.MissionType.voice);

				if(illustSpTmp != null)
				{
					PDataBase.SetIllust(illustSpTmp.name);
				}

				PData.LockerItem.GetItem(int.Parse(Constants.lockerItems[(int)DialogManager.chrIdx, 6]));
				PData.ClearBoy.SetClearBoyNo((int)DialogManager.chrIdx);
			}
		}
		else
		{
			if(!PDataBase.IsNormalEnding)
			{
				rewardFlag = true;

				foreach(Enums.ChrList type in Enum.GetValues(typeof(Enums.ChrList)))
				{
					PData.Item.GetItem(Constants.endingStoryRewardVoice[(int)type, 0]);
					PDataBase.UpdateMission(Enums.MissionType.voice);
				}

				PDataBase.IsNormalEnding = true;
			}
		}

		if(!PDataBase.IsClearGame)
		{
			PDataBase.IsClearGame = true;
		}

		PData.NewGame();
		CloudDataManager.Instance.TryCloudSave();

		yield return new WaitForSeconds(1f);

		UIManager.SendFirstTimeExperience(2, PData.CurEpisode, rewardFlag, (int)DialogManager.chrIdx);

		if(rewardFlag)
		{
			// The popup's button is renamed to openPuGoLocker or openPuGoMain, and that name
			// decides which OnClick branch runs when it is pressed.
			UnityEngine.GameObject go = UIManager.SetActiveChildReturn("Panel_puGetVoice", true, true);

			if(storyFlag)
			{
				go.transform.GetChild(1).GetComponent<UISprite>().spriteName = "item_1voice_b" + ((int)DialogManager.chrIdx + 1);
				go.transform.GetChild(3).GetChild(0).gameObject.name = "openPuGoLocker";
			}
			else
			{
				go.transform.GetChild(1).GetComponent<UISprite>().spriteName = "item_1voice_random";
				go.transform.GetChild(3).GetChild(0).gameObject.name = "openPuGoMain";
			}
		}
		else
		{
			UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POPFORNAME, UIManager.Scene.main);
		}
	}

	/// <summary>
	/// Ends a unity story. It raises CurEpisode itself and then reads the unityS or unityN row for
	/// the new episode, applies and clears stored choice points, grants first-clear GP, removes
	/// both unity resume keys and shows the point result.
	/// </summary>
	private IEnumerator EndUnityStory(bool storyFlag = false)
	{
		PData.CurEpisode++;

		XMLTable.StoryInfoTable tbl = XMLTable.StoryInfoTable.GetTable(PData.CurEpisode, XMLTable.StoryInfoTable.Type.unityN).ElementAt(0);
		if(storyFlag)
		{
			tbl = XMLTable.StoryInfoTable.GetTable(PData.CurEpisode, XMLTable.StoryInfoTable.Type.unityS).ElementAt(0);
		}

		List<int> tempFpArr = new List<int>();

		// Each stored choice adds its value to that character's Fp2. The values are kept in
		// enumeration order, so grid slot i shows tempFpArr[i] beside the portrait of tbl.Chr[i],
		// and indexing throws if there are fewer values than characters.
		foreach(KeyValuePair<int, int> choice in PDataBase.storyChoice)
		{
			PData.boy[choice.Key].Fp2 += choice.Value;
			tempFpArr.Add(choice.Value);
		}

		PData.StoryChoice.RemoveAllStoryChoice();

		// Waits to the end of the frame after the choices are cleared and before the clear flags
		// and GP are set.
		yield return new WaitForEndOfFrame();

		if(storyFlag)
		{
			if(!PDataBase.IsClearUnityS)
			{
				PDataBase.IsClearUnityS = true;
				PDataBase.IsUnityIllust = true;

				PData.GP += XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.unitySGp, 0).Value;
			}
		}
		else
		{
			if(!PDataBase.IsClearUnityN)
			{
				PDataBase.IsClearUnityN = true;

				PData.GP += XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.unityNGp, 0).Value;
			}
		}

		if(PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.unityNStoryStartIdx))
		{
			PDataBase.RemoveInteger(Enums.PDataIntegerKey.unityNStoryStartIdx);
		}

		if(PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.unitySStoryStartIdx))
		{
			PDataBase.RemoveInteger(Enums.PDataIntegerKey.unitySStoryStartIdx);
		}

		if(illustSpTmp != null)
		{
			PDataBase.SetIllust(illustSpTmp.name);
		}

		CloudDataManager.Instance.TryCloudSave();

		UIManager.SetActiveChild("Panel_puGetFP", true);
		UIManager.SetActiveParent("puGetFP_lbl", false);

		yield return new WaitForSeconds(1f);

		UnityEngine.Transform grid = UnityEngine.GameObject.Find("GridBoyFp").transform;
		for(int i = 0; i < tbl.Chr.Length; i++)
		{
			grid.GetChild(i).gameObject.SetActive(true);
			grid.GetChild(i).GetComponent<UISprite>().spriteName = PData.boy[tbl.Chr[i]].tbl.imgProfile;
			NGUITools.AddChild(grid.GetChild(i).gameObject, UIManager.LoadAsset<UnityEngine.GameObject>("prefab/", "SpriteMoveUpAni2")).GetComponentInChildren<UILabel>().text = string.Format("+{0}", tempFpArr[i]);
		}
		grid.GetComponent<UIGrid>().Reposition();

		yield return new WaitForSeconds(2f);

		_EndStory();
	}

	/// <summary>
	/// Ends a broadcast story. It clears the episode-end flag, reads the row for the episode
	/// EndStory already advanced, applies the choice points and grants GP only while the game has
	/// never been cleared: the Gp2 constant at episode 23 and Gp1 at any other.
	/// </summary>
	private IEnumerator EndBcstStory()
	{
		PDataBase.RemoveBoolKey(Enums.PDataBoolKey.bcstEpisodeEnd);
		XMLTable.StoryInfoTable tbl = XMLTable.StoryInfoTable.GetTable(PData.CurEpisode, XMLTable.StoryInfoTable.Type.bcstStoryEnd).ElementAt(0);

		List<int> tempFpArr = new List<int>();

		foreach(KeyValuePair<int, int> choice in PDataBase.storyChoice)
		{
			PData.boy[choice.Key].Fp2 += choice.Value;
			tempFpArr.Add(choice.Value);
		}

		PData.StoryChoice.RemoveAllStoryChoice();

		yield return new WaitForEndOfFrame();

		if(!PDataBase.IsClearGame)
		{
			int gp = 0;
			if(PData.CurEpisode == 23)
			{
				gp = XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.bcstStoryGp2, 0).Value;
			}
			else
			{
				gp = XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.bcstStoryGp1, 0).Value;
			}

			PData.GP += gp;
		}

		if(PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.storyStartIdx))
		{
			PDataBase.RemoveInteger(Enums.PDataIntegerKey.storyStartIdx);
		}

		CloudDataManager.Instance.TryCloudSave();

		UIManager.SetActiveChild("Panel_puGetFP", true);
		UIManager.SetActiveParent("puGetFP_lbl", false);

		yield return new WaitForSeconds(1f);

		UIManager.SendFirstTimeExperience(1, PData.CurEpisode, false, 0);

		UnityEngine.Transform grid = UnityEngine.GameObject.Find("GridBoyFp").transform;
		for(int i = 0; i < tbl.Chr.Length; i++)
		{
			grid.GetChild(i).gameObject.SetActive(true);
			grid.GetChild(i).GetComponent<UISprite>().spriteName = PData.boy[tbl.Chr[i]].tbl.imgProfile;
			NGUITools.AddChild(grid.GetChild(i).gameObject, UIManager.LoadAsset<UnityEngine.GameObject>("prefab/", "SpriteMoveUpAni2")).GetComponentInChildren<UILabel>().text = string.Format("+{0}", tempFpArr[i]);
		}
		grid.GetComponent<UIGrid>().Reposition();

		yield return new WaitForSeconds(2f);

		_EndStory();
	}

	/// <summary>
	/// Ends a special date. Every character in the episode row gains the fpDateSpecial value. On
	/// the first clear a voice is granted, using column 0 at episode 11 and column 1 otherwise.
	/// </summary>
	private IEnumerator EndDateS()
	{
		if(PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.storySDateIdx))
		{
			PDataBase.RemoveInteger(Enums.PDataIntegerKey.storySDateIdx);
		}

		endingBackKeyFlag = true;

		XMLTable.StoryInfoTable tbl = XMLTable.StoryInfoTable.GetTable(PData.CurEpisode, DialogManager.chrIdx).ElementAt(0);

		for(int i = 0; i < tbl.Chr.Length; i++)
		{
			PData.boy[tbl.Chr[i]].Fp2 += XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.fpDateSpecial, 0).Value;
		}

		if(!PDataBase.ContainsDateClear(PData.CurEpisode, (int)DialogManager.chrIdx))
		{
			PData.Item.GetItem(Constants.sDateStoryRewardVoice[(int)DialogManager.chrIdx, PData.CurEpisode == 11 ? 0 : 1]);
		}

		if(illustSpTmp != null)
		{
			PDataBase.SetIllust(illustSpTmp.name);
		}

		CloudDataManager.Instance.TryCloudSave();

		UIManager.SetActiveChild("Panel_puGetFP", true);
		UIManager.SetActiveParent("puGetFP_lbl", false);

		yield return new WaitForSeconds(1f);

		UnityEngine.Transform grid = UnityEngine.GameObject.Find("GridBoyFp").transform;
		for(int i = 0; i < tbl.Chr.Length; i++)
		{
			grid.GetChild(i).gameObject.SetActive(true);
			grid.GetChild(i).GetComponent<UISprite>().spriteName = PData.boy[tbl.Chr[i]].tbl.imgProfile;
			NGUITools.AddChild(grid.GetChild(i).gameObject, UIManager.LoadAsset<UnityEngine.GameObject>("prefab/", "SpriteMoveUpAni2")).GetComponentInChildren<UILabel>().text = "+" + XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.fpDateSpecial, 0).valueDisplay;
		}
		grid.GetComponent<UIGrid>().Reposition();

		yield return new WaitForSeconds(2f);

		UIManager.SendFirstTimeExperience(1, PData.CurEpisode, false, 0);

		// The clear is recorded only here, after the reward check above, so the same unrecorded
		// state decides both the voice grant and the voice popup.
		if(!PDataBase.ContainsDateClear(PData.CurEpisode, (int)DialogManager.chrIdx))
		{
			PDataBase.SetDateClear(PData.CurEpisode, (int)DialogManager.chrIdx);
			UnityEngine.GameObject go = UIManager.SetActiveChildReturn("Panel_puGetVoice", true, true);
			go.transform.GetChild(1).GetComponent<UISprite>().spriteName = "item_1voice_b" + ((int)DialogManager.chrIdx + 1);
			go.transform.GetChild(3).GetChild(0).gameObject.name = "closePuGetVoice";
		}
		else
		{
			endingBackKeyFlag = false;
			_EndStory();
		}
	}

	/// <summary>
	/// Ends a normal date. Step 1 (second option) just leaves. Step 2 (first option) adds
	/// fpDateNormalbuyItem to each character, grants gacha currency and a popup on the first clear,
	/// and records the clear.
	/// </summary>
	private IEnumerator EndDateN()
	{
		if(PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.storyDateIdx))
		{
			PDataBase.RemoveInteger(Enums.PDataIntegerKey.storyDateIdx);
		}

		if(dateStepNo == 1)
		{
			_EndStory();
		}
		else if(dateStepNo == 2)
		{
			XMLTable.StoryInfoTable tbl = XMLTable.StoryInfoTable.GetTable(PData.CurEpisode, DialogManager.chrIdx).ElementAt(0);

			for(int i = 0; i < tbl.Chr.Length; i++)
			{
				PData.boy[tbl.Chr[i]].Fp2 += XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.fpDateNormalbuyItem, 0).Value;
			}

			if(!PDataBase.ContainsDateClear(PData.CurEpisode, (int)DialogManager.chrIdx))
			{
				PDataBase.AddWealth((ulong)XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.rewardDateN, 0).Value, FenbeNia.WealthInfo.Type.gacha);
			}

			if(illustSpTmp != null)
			{
				PDataBase.SetIllust(illustSpTmp.name);
			}

			CloudDataManager.Instance.TryCloudSave();

			UIManager.SetActiveChild("Panel_puGetFP", true);
			UIManager.SetActiveParent("puGetFP_lbl", false);

			yield return new WaitForSeconds(1f);

			UnityEngine.Transform grid = UnityEngine.GameObject.Find("GridBoyFp").transform;

			for(int i = 0; i < tbl.Chr.Length; i++)
			{
				grid.GetChild(i).gameObject.SetActive(true);
				grid.GetChild(i).GetComponent<UISprite>().spriteName = PData.boy[tbl.Chr[i]].tbl.imgProfile;
				NGUITools.AddChild(grid.GetChild(i).gameObject, UIManager.LoadAsset<UnityEngine.GameObject>("prefab/", "SpriteMoveUpAni2")).GetComponentInChildren<UILabel>().text = "+" + XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.fpDateNormalbuyItem, 0).valueDisplay;
			}

			grid.GetComponent<UIGrid>().Reposition();

			yield return new WaitForSeconds(2f);

			UIManager.SendFirstTimeExperience(1, PData.CurEpisode, false, 0);

			if(!PDataBase.ContainsDateClear(PData.CurEpisode, (int)DialogManager.chrIdx))
			{
				PDataBase.SetDateClear(PData.CurEpisode, (int)DialogManager.chrIdx);

				UIManager.OpenPu("Panel_puGetGacha");
				Lumi.SetTextUILabel("puGetGacha_lbl0", string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.story_nDatePuGacha, 0), XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.rewardDateN, 0).valueDisplay));
				Lumi.SetTextUILabel("puGetGacha_lbl1", string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.story_nDatePuGacha, 1), XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.rewardDateN, 0).valueDisplay));
			}
			else
			{
				_EndStory();
			}
		}
	}

	/// <summary>
	/// Ends a normal episode using the row for the episode EndStory already advanced, applies and
	/// clears the choice points, removes the resume key and shows the result.
	/// </summary>
	private IEnumerator EndNormal()
	{
		XMLTable.StoryInfoTable tbl = XMLTable.StoryInfoTable.GetTable(PData.CurEpisode).ElementAt(0);

		List<int> tempFpArr = new List<int>();

		foreach(KeyValuePair<int, int> choice in PDataBase.storyChoice)
		{
			PData.boy[choice.Key].Fp2 += choice.Value;
			tempFpArr.Add(choice.Value);
		}

		PData.StoryChoice.RemoveAllStoryChoice();

		yield return new WaitForEndOfFrame();

		if(PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.storyStartIdx))
		{
			PDataBase.RemoveInteger(Enums.PDataIntegerKey.storyStartIdx);
		}

		CloudDataManager.Instance.TryCloudSave();

		UIManager.SetActiveChild("Panel_puGetFP", true);
		UIManager.SetActiveParent("puGetFP_lbl", false);

		yield return new WaitForSeconds(1f);

		UnityEngine.Transform grid = UnityEngine.GameObject.Find("GridBoyFp").transform;
		for(int i = 0; i < tbl.Chr.Length; i++)
		{
			grid.GetChild(i).gameObject.SetActive(true);
			grid.GetChild(i).GetComponent<UISprite>().spriteName = PData.boy[tbl.Chr[i]].tbl.imgProfile;
			NGUITools.AddChild(grid.GetChild(i).gameObject, UIManager.LoadAsset<UnityEngine.GameObject>("prefab/", "SpriteMoveUpAni2")).GetComponentInChildren<UILabel>().text = string.Format("+{0}", tempFpArr[i]);
		}
		grid.GetComponent<UIGrid>().Reposition();

		yield return new WaitForSeconds(2f);

		UIManager.SendFirstTimeExperience(1, PData.CurEpisode, false, 0);

		_EndStory();
	}

	/// <summary>
	/// Grants a room story reward once per story number, marking it before granting. Stories 1–6
	/// give one character 10 Fp and a voice from column 0, and 7–8 give three characters 10 Fp each
	/// and voices from column 1. A number outside 1–8 leaves chrNo1 at 0 and takes the
	/// single-character path.
	/// </summary>
	private IEnumerator EndRoom()
	{
		if(PDataBase.roomStoryReward.Contains(roomStoryNo))
		{
			_EndStory();
			yield break;
		}

		PData.RoomStoryReward.SetRoomStoryNo(roomStoryNo);

		endingBackKeyFlag = true;

		bool isMulti = false;
		int chrNo1 = 0;
		int chrNo2 = 0;
		int chrNo3 = 0;

		switch(roomStoryNo)
		{
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
		{
			isMulti = false;

			switch(roomStoryNo)
			{
			case 1:
			{
				chrNo1 = (int)Enums.ChrList.서아인;
			}
			break;
			case 2:
			{
				chrNo1 = (int)Enums.ChrList.최석영;
			}
			break;
			case 3:
			{
				chrNo1 = (int)Enums.ChrList.한건우;
			}
			break;
			case 4:
			{
				chrNo1 = (int)Enums.ChrList.반도재;
			}
			break;
			case 5:
			{
				chrNo1 = (int)Enums.ChrList.김해성;
			}
			break;
			case 6:
			{
				chrNo1 = (int)Enums.ChrList.이한;
			}
			break;
			}
		}
		break;
		case 7:
		case 8:
		{
			isMulti = true;

			switch(roomStoryNo)
			{
			case 7:
			{
				chrNo1 = (int)Enums.ChrList.반도재;
				chrNo2 = (int)Enums.ChrList.이한;
				chrNo3 = (int)Enums.ChrList.서아인;
			}
			break;
			case 8:
			{
				chrNo1 = (int)Enums.ChrList.김해성;
				chrNo2 = (int)Enums.ChrList.한건우;
				chrNo3 = (int)Enums.ChrList.최석영;
			}
			break;
			}
		}
		break;
		}

		bool isVoiceOwned = false;
		List<int> chrArr = new List<int>();
		if(!isMulti)
		{
			chrArr.Add(chrNo1);
			PData.boy[chrNo1].Fp += 10;

			// isVoiceOwned is set when the voice was already owned. The voice popup is then skipped,
			// although Fp was still raised by 10.
			if(!PDataBase.items.Contains(Constants.roomStoryRewardVoice[chrNo1, 0]))
			{
				PData.Item.GetItem(Constants.roomStoryRewardVoice[chrNo1, 0]);
				PDataBase.UpdateMission(Enums.MissionType.voice);
			}
			else
			{
				isVoiceOwned = true;
			}
		}
		else
		{
			chrArr.Add(chrNo1);
			chrArr.Add(chrNo2);
			chrArr.Add(chrNo3);

			PData.boy[chrNo1].Fp += 10;
			PData.boy[chrNo2].Fp += 10;
			PData.boy[chrNo3].Fp += 10;

			// Ownership is checked only for the first character's voice; if it is already owned,
			// none of the three voices are granted, though the Fp was still added.
			if(!PDataBase.items.Contains(Constants.roomStoryRewardVoice[chrNo1, 1]))
			{
				PData.Item.GetItem(Constants.roomStoryRewardVoice[chrNo1, 1]);
				PData.Item.GetItem(Constants.roomStoryRewardVoice[chrNo2, 1]);
				PData.Item.GetItem(Constants.roomStoryRewardVoice[chrNo3, 1]);

				// The voice mission is updated once for each of the three voices granted.
				PDataBase.UpdateMission(Enums.MissionType.voice);
				PDataBase.UpdateMission(Enums.MissionType.voice);
				PDataBase.UpdateMission(Enums.MissionType.voice);
			}
			else
			{
				isVoiceOwned = true;
			}
		}

		CloudDataManager.Instance.TryCloudSave();

		UIManager.SetActiveChild("Panel_puGetFP", true);
		UIManager.SetActiveParent("puGetFP_lbl", false);

		yield return new WaitForSeconds(1f);

		UnityEngine.Transform grid = UnityEngine.GameObject.Find("GridBoyFp").transform;
		for(int i = 0; i < chrArr.Count; i++)
		{
			grid.GetChild(i).gameObject.SetActive(true);
			grid.GetChild(i).GetComponent<UISprite>().spriteName = PData.boy[chrArr[i]].tbl.imgProfile;
			NGUITools.AddChild(grid.GetChild(i).gameObject, UIManager.LoadAsset<UnityEngine.GameObject>("prefab/", "SpriteMoveUpAni2")).GetComponentInChildren<UILabel>().text = "+10";
		}
		grid.GetComponent<UIGrid>().Reposition();

		yield return new WaitForSeconds(3f);

		if(!isVoiceOwned)
		{
			// The open popup is closed before the voice popup opens; the multi-voice popup shows
			// one icon per character, numbered from character index + 1.
			UIManager.ClosePu();

			if(chrArr.Count > 1)
			{
				UnityEngine.GameObject go2 = UIManager.OpenPu("Panel_puGetMultiVoice");
				go2.transform.GetChild(0).Find("spItem1").GetComponent<UISprite>().spriteName = "item_1voice_b" + (chrArr[0] + 1);
				go2.transform.GetChild(0).Find("spItem2").GetComponent<UISprite>().spriteName = "item_1voice_b" + (chrArr[1] + 1);
				go2.transform.GetChild(0).Find("spItem3").GetComponent<UISprite>().spriteName = "item_1voice_b" + (chrArr[2] + 1);
			}
			else
			{
				UnityEngine.GameObject go2 = UIManager.SetActiveChildReturn("Panel_puGetVoice", true, true);
				go2.transform.GetChild(1).GetComponent<UISprite>().spriteName = "item_1voice_b" + (chrArr[0] + 1);
				go2.transform.GetChild(3).GetChild(0).gameObject.name = "closePuGetVoice";
			}
		}
		else
		{
			endingBackKeyFlag = false;
			_EndStory();
		}
	}

	/// <summary>
	/// Clears the room and scene selectors and pops back to the previous scene; OnDestroy resets
	/// the other static values.
	/// </summary>
	private void _EndStory()
	{
		if(sceneStoryFlagNo > 0)
		{
			sceneStoryFlagNo = 0;
		}
		
		if(roomStoryNo > 0)
		{
			roomStoryNo = 0;
		}

		UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POP, UIManager.Scene.none);
	}

	/// <summary>
	/// Applies a date option. The first option plays the third date row, after a purchase if the
	/// date item is not owned yet. The second plays the second row. Each path locks clicks, plays
	/// the choice animation and starts the branch.
	/// </summary>
	private IEnumerator ChoiceAction(UnityEngine.GameObject gui)
	{
		// Cleared so that EndStory can run again when the branch story ends.
		endingFlag = false;

		int tempEpisodeNo = 0;
		if(entryType == Enums.StoryEntryType.album)
		{
			tempEpisodeNo = episodeNo;
		}
		else
		{
			tempEpisodeNo = PData.CurEpisode + 1;
		}

		// first choic
		if(lastChoiceIdx == 0)
		{
			XMLTable.ItemTable item = XMLTable.ItemTable.GetItemInfo(XMLTable.ItemTable.Type.date, tempEpisodeNo, (int)DialogManager.chrIdx);

			if(PDataBase.items.Contains(item.id))
			{
				choiceClickFlag = true;

				UIManager.SetActiveChild("Panel_top", false);

				gui.GetComponentInParent<UnityEngine.Animation>().Play("storyChoiceDateAnimation-1");
				yield return new WaitForSeconds(1.1f);

				dateStepNo = 2;
				// ElementAt(2) throws if the episode has fewer than three date rows for this
				// character. storyInfoTable is then switched to the row with the same file path so
				// titles and share data match the branch.
				string tempFilePath = XMLTable.StoryInfoTable.GetTable(tempEpisodeNo, DialogManager.chrIdx).ElementAt(2).filePath;
				StartStory(tempFilePath);
				storyInfoTable = XMLTable.TableBase.GetTable<XMLTable.StoryInfoTable>(Enums.Table.storyInfo).Where(t => t.filePath == tempFilePath).ElementAt(0);

				choiceClickFlag = false;
			}
			else
			{
				FenbeNia.WealthInfo price = item.Price;
				bool usePriceForGP = true;
				// If the wealth check does not return S_OK, nothing changes and choiceClickFlag
				// stays clear, so the player can choose again.
				if(FenbeNia.WealthInfo.CheckWealth(price, usePriceForGP, UIManager.OpenChargePuCallback) == FenbeNia.WealthInfo.ErrorCode.S_OK)
				{
					choiceClickFlag = true;

					PData.Item.BuyItem(item.id);
					UIManager.SendRetention(string.Format("{0} {1}", XMLTable.StringTable.GetMent(Enums.StringTableType.nameBoy, (int)DialogManager.chrIdx), item.name));

					UIManager.SetActiveChild("Panel_top", false);

					gui.GetComponentInParent<UnityEngine.Animation>().Play("storyChoiceDateAnimation-1");
					yield return new WaitForSeconds(1.1f);

					dateStepNo = 2;
					string tempFilePath = XMLTable.StoryInfoTable.GetTable(tempEpisodeNo, DialogManager.chrIdx).ElementAt(2).filePath;
					StartStory(tempFilePath);
					storyInfoTable = XMLTable.TableBase.GetTable<XMLTable.StoryInfoTable>(Enums.Table.storyInfo).Where(t => t.filePath == tempFilePath).ElementAt(0);

					choiceClickFlag = false;
				}
			}
		}
		// second choice
		else
		{
			UIManager.SetActiveChild("Panel_top", false);

			choiceClickFlag = true;

			gui.GetComponentInParent<UnityEngine.Animation>().Play("storyChoiceDateAnimation-1");
			yield return new WaitForSeconds(1.1f);

			dateStepNo = 1;
			string tempFilePath = XMLTable.StoryInfoTable.GetTable(tempEpisodeNo, DialogManager.chrIdx).ElementAt(1).filePath;
			StartStory(tempFilePath);
			storyInfoTable = XMLTable.TableBase.GetTable<XMLTable.StoryInfoTable>(Enums.Table.storyInfo).Where(t => t.filePath == tempFilePath).ElementAt(0);

			choiceClickFlag = false;
		}
	}

	/// <summary>
	/// Ignores clicks while the choice animation plays or a pick is already in progress, and locks
	/// right away so a double tap is processed only once.
	/// </summary>
	public void ChoiceFunction(UnityEngine.GameObject gui, int choiceNo)
	{
		if(choiceAnimation.isPlaying || choiceClickFlag)
			return ;

		choiceClickFlag = true;

		PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay(Constants.mainSFXBtn);

		StartCoroutine(ChoiceCoroutine(gui, choiceNo));
	}

	/// <summary>
	/// Applies an episode choice. It parses the chosen option's fp string, stores it for
	/// curTable.chr1 and shows "+N", plays the closing animation, saves the resume line and jumps
	/// to LineDetail[choiceNo].
	/// </summary>
	private IEnumerator ChoiceCoroutine(UnityEngine.GameObject gui, int choiceNo)
	{
		int tempSu = 0;

		switch(choiceNo)
		{
		case 0:
			// int.Parse throws on a non-numeric fp value; a choiceNo outside 0–2 leaves 0 points.
			tempSu = int.Parse(curTable.fp0);
		break;
		case 1:
			tempSu = int.Parse(curTable.fp1);
		break;
		case 2:
			tempSu = int.Parse(curTable.fp2);
		break;
		}

		// An album replay records neither the points nor the resume line, so the main save is kept.
		if(entryType != Enums.StoryEntryType.album)
			PData.StoryChoice.SetStoryChoice(curTable.chr1, tempSu);

		// The "+N" label sits in a sibling branch two levels above the clicked option.
		gui.transform.parent.parent.GetChild(1).GetChild(0).GetChild(0).GetComponent<UILabel>().text = string.Format("+{0}", tempSu);
		gui.transform.parent.parent.GetChild(1).GetChild(0).gameObject.SetActive(true);

		yield return new WaitForSeconds(0.5f);

		choiceAnimation.Play("storyChoiceAnimation-1");
		yield return new WaitForSeconds(1.1f);

		gui.transform.parent.parent.GetChild(1).GetChild(0).gameObject.SetActive(false);
		UIManager.SetActiveChild("choice episode", false);

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		// Outside album replays, this switch stores the line to resume from after the choice, in a
		// separate key for each unity story type.
		if(entryType != Enums.StoryEntryType.album)
		switch(DialogManager.storyType)
		{
		case XMLTable.StoryInfoTable.Type.unityS:
			PDataBase.ChangeInteger(Enums.PDataIntegerKey.unitySStoryStartIdx, curTable.LineDetail[choiceNo]);
		break;
		case XMLTable.StoryInfoTable.Type.unityN:
			PDataBase.ChangeInteger(Enums.PDataIntegerKey.unityNStoryStartIdx, curTable.LineDetail[choiceNo]);
		break;
		default:
			PDataBase.ChangeInteger(Enums.PDataIntegerKey.storyStartIdx, curTable.LineDetail[choiceNo]);
		break;
		}

		yield return new WaitForEndOfFrame();

		UIManager.SetActiveChild("Panel_top", false);

		// Jumps to the chosen option's target line before the choice flags are cleared.
		Next(curTable.LineDetail[choiceNo]);
		choiceFlag = false;
		choiceClickFlag = false;
	}

	/// <summary>
	/// Handles clicks, routed by the clicked object's name. Popup buttons renamed by the end
	/// coroutines land in their matching branches here.
	/// </summary>
	void OnClick(UnityEngine.GameObject gui)
	{
		if(gui.name == string.Empty) {
		}
		else if(gui.name == "back")
		{
			UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_BACKKEY);
		}
		else if(gui.name == "next")
		{
			if(choiceFlag) 
				return ;

			// Any open choice, minicut, illustration, ending or zoom blocks advancing.
			if(
				choiceClickFlag ||
				minicutOpen
				|| illustOpen
				|| endingFlag
				|| zoomFlag
			) 
				return ;
				
			// After a choice, a target other than -2 is used; for example lastChoiceIdx 1 with
			// LineDetail {-2, 55} calls Next(55). Otherwise the next row plays.
			if(lastChoiceIdx > -1 && curTable.LineDetail[lastChoiceIdx] != -2)
			{
				Next(curTable.LineDetail[lastChoiceIdx]);
			}
			else
			{
				Next();
			}
		}
		else if(gui.name == "skip")
		{
			// Skip does not check minicutOpen, but it is refused while the choice animation plays
			// or a choice is pending.
			if(
				choiceAnimation.isPlaying ||
				choiceClickFlag
				|| illustOpen
				|| endingFlag
				|| zoomFlag
			) 
				return ;

			Skip();
		}		
		else if(gui.name == "puHint")
		{
			PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay("se_popup");

			UIManager.SetActiveChild("Panel_puHint", true);
			UpdateHintPu();
		}
		else if(gui.name == "closePuHint")
		{
			UIManager.SetActiveChild("Panel_puHint", false);
		}
		else if(gui.name == "puBuyHint")
		{
			// The sprite name uses index + 1, so hint index 2 shows "box_p13_b3".
			idxPuHint = Lumi.StringRemove0UptoWord(gui.transform.parent.name, "itemHint");
			XMLTable.ItemTable item = XMLTable.ItemTable.GetItemInfo(XMLTable.ItemTable.Type.hint, idxPuHint);

			UnityEngine.GameObject createObj = UIManager.OpenPu("Panel_puBuyHint").transform.GetChild(0).gameObject;

			createObj.transform.GetChild(1).GetComponent<UISprite>().spriteName = string.Format("box_p13_b{0}", idxPuHint + 1);
			createObj.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(1).GetComponent<UILabel>().text = item.priceValue;
			createObj.transform.GetChild(2).GetChild(0).GetComponent<UILabel>().text = string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.wouldYouLikeToBuy, 0), item.name);
		}
		else if(gui.name == "buyItem")
		{
			// The purchase happens only when the wealth check returns S_OK. Both the hint grid and
			// the choice highlights are then refreshed, so a hint bought during a choice shows at
			// once.
			UIManager.ClosePu();
			XMLTable.ItemTable item = XMLTable.ItemTable.GetItemInfo(XMLTable.ItemTable.Type.hint, idxPuHint);

			FenbeNia.WealthInfo price = item.Price;
			bool usePriceForGP = true;
			if(FenbeNia.WealthInfo.CheckWealth(price, usePriceForGP, UIManager.OpenChargePuCallback) == FenbeNia.WealthInfo.ErrorCode.S_OK)
			{
				PData.Item.BuyItem(item.id);

				UIManager.SendRetention(string.Format("{0} {1}", XMLTable.StringTable.GetMent(Enums.StringTableType.nameBoy, idxPuHint), item.name));

				UpdateHintPu();
				UpdateChoice();
			}
		}
		else if(gui.name == "home")
		{
			EndStory();
		}
		else if(gui.name == "goLobby")
		{
			_EndStory();
		}
		else if(gui.name == "goGacha")
		{
			UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.gacha);
		}
		else if(gui.name == "closePuGetVoice")
		{
			// Clears the back-key flag set by the ending coroutine before leaving.
			endingBackKeyFlag = false;
			_EndStory();
		}
		else if(gui.name == "openPuGoLocker")
		{
			UIManager.SetActiveChild("Panel_puGetVoice", false);

			UnityEngine.GameObject go = UIManager.SetActiveChildReturn("Panel_puGoLocker", true, true);
			go.transform.GetChild(2).GetChild(1).GetChild(0).GetChild(0).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.pu_goLocker_txt, (int)DialogManager.chrIdx);

			// Fills the locker prompt with this character's text and model.
			go.transform.GetChild(2).GetChild(0).Find("chr").Find("body").GetComponent<UI_Chr>().Init((int)DialogManager.chrIdx);
		}
		else if(gui.name == "openPuGoMain")
		{
			UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POPFORNAME, UIManager.Scene.main);
		}
		else if(gui.name == "goLocker")
		{
			endingBackKeyFlag = false;
			// Stores the character so that a later locker story's EndStory goes to the main scene.
			Scene_locker.endingBoyIdx = (int)DialogManager.chrIdx;
			UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.locker);
		}
		else if(gui.name == "minicut" || gui.name == "imgcut")
		{
			// The minicut cannot be closed during its 2.5 s display.
			if(minicutOpen)
			{
				return ;
			}

			UIManager.SetActiveChild("Panel_illustMini", false);
			Next(-1);
		}
		else if(gui.name.Contains("choiceDate"))
		{
			if(choiceClickFlag)
				return ;

			// The option index comes from the button name and is stored in lastChoiceIdx, which
			// ChoiceAction and the next handler read.
			lastChoiceIdx = Lumi.StringRemove0UptoWord(gui.name, "choiceDate");
			StartCoroutine(ChoiceAction(gui));
		}
		else if(gui.name.Contains("asdf"))
		{
		}
	}

	/// <summary>
	/// Logs the name of any object dragged over.
	/// </summary>
	void OnDragOver(UnityEngine.GameObject gui)
	{
		UnityEngine.Debug.Log("gui.name : " + gui.name);
		if(gui.name == string.Empty) {
		}
	}
}
