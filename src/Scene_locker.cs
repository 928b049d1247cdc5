/*
 * Shows one character's locker at a time, chosen by boyIdx. boyIdx indexes soundMap, doorColor,
 * the rows of Constants.lockerItems and PData.boy. Start takes the index from PData.LobbyIdx or
 * the static endingBoyIdx. SetLocker then fills the scene from that row, and ViewLockerItem
 * toggles lock overlays from PData.LockerItem ownership. Clicks are routed by object name: boy_N
 * switches character, item_N opens a locker story, and lock_1 then buyOk run the purchase
 * coroutine, which ends by refreshing the locks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Scene_locker : MonoBehaviour
{
	enum State
	{
		IDLE = 0,
	}

	//현재 상태
	State state = State.IDLE;

	private int boyIdx;
	/// <summary>
	/// Stops repeated door clicks from replaying the animation and voice; SetLocker clears it.
	/// </summary>
	private bool doorOpenFlag = false;

	/// <summary>
	/// Static, so it survives scene loads; -1 means unset, and any other value overrides
	/// PData.LobbyIdx in Init until the back button resets it.
	/// </summary>
	public static int endingBoyIdx = -1;

	public GameObject leftBoyMenu;
	public GameObject ment;
	public UILabel nameTag;
	public GameObject chr;
	public GameObject door;
	public GameObject[] items;
	public Sprite[] itemImgs;
	public GameObject priceTag;
	public UI2DSprite profile;
	public UI2DSprite note;
	public Sprite[] profileImgs;
	public Sprite[] noteImgs;
	public GameObject[] itemsLock;

	/// <summary>
	/// Indexed by boyIdx, so order must match character order in Constants.lockerItems and the left
	/// menu.
	/// </summary>
	string[] soundMap =
	{
		"bg_lr_khs",
		"bg_lr_lh",
		"bg_lr_hgn",
		"bg_lr_csk",
		"bg_lr_bdj",
		"bg_lr_sai"
	};

	/// <summary>
	/// Hex colours per character, indexed by boyIdx like soundMap.
	/// </summary>
	string[] doorColor =
	{
		"b7d891",
		"a9c9d8",
		"b14047",
		"6f71a2",
		"fca126",
		"97d6bc"
	};

	/// <summary>
	/// Init must run before InitUI because SetLocker reads boyIdx chosen there.
	/// </summary>
	void Start()
	{
		Init();
		InitUI();
	}

	void Init()
	{
		boyIdx = PData.LobbyIdx;
		if (endingBoyIdx > -1)
			boyIdx = endingBoyIdx;

		PDataBase.UpdateWealthInfo();

		StartCoroutine(OpenTipNotice());
	}

	void InitUI()
	{
		SetLocker();
	}

	IEnumerator OpenTipNotice()
	{
		yield return new WaitForSeconds(1.0f);
		FenbeNia.UIFramework.Instance.SetNotice(
			XMLTable.StringTable.GetMent(Enums.StringTableType.locker_toastOpenSpinoff, 0));
	}

	void SetLocker()
	{
		doorOpenFlag = false;

		// The tint goes to both the sprite and the UIButton's defaultColor, so the button's normal
		// state matches the sprite.
		door.GetComponent<UI2DSprite>().color = FenbeNia.Lumi.HexToColor(doorColor[boyIdx], 255);
		door.GetComponent<UIButton>().defaultColor = FenbeNia.Lumi.HexToColor(doorColor[boyIdx], 255);

		UIManager.Instance.AudioPlayMusic(soundMap[boyIdx], true);
		SetLeftBoyBtn();
		ment.SetActive(false);
		door.transform.localRotation = new Quaternion(0, 0, 0, 0);
		chr.GetComponent<UI_Chr>().Init(boyIdx);
		nameTag.text = Constants.lockerItems[boyIdx, 0];
		for (int i = 0; i < items.Length; i++)
		{
			// Each item is renamed item_ plus its number from column i + 5, which OnClick parses,
			// e.g. item_3 leads to GoStory(3).
			string spriteName = string.Format("item_{0}", Constants.lockerItems[boyIdx, i + 5]);
			items[i].name = spriteName;
			items[i].transform.GetComponent<UIButton>().normalSprite2D = FindLockerItemImg(spriteName);
			items[i].transform.GetComponent<UI2DSprite>().MakePixelPerfect();
		}
		// N0 adds group separators and no decimals under the current culture, e.g. "12000" shows
		// as 12,000.
		priceTag.transform.GetChild(1).GetComponent<UILabel>().text = int.Parse(Constants.lockerItems[boyIdx, 3]).ToString("N0");
		profile.sprite2D = FindProfileImg(Constants.lockerItems[boyIdx, 7]);
		note.sprite2D = FindNoteImg(Constants.lockerItems[boyIdx, 8]);

		ViewLockerItem();
	}

	void SetLeftBoyBtn()
	{
		// Child order under leftBoyMenu must follow character index, as child i is checked when i
		// equals boyIdx.
		for (int i = 0; i < leftBoyMenu.transform.childCount; i++)
		{
			if (i == boyIdx)
				leftBoyMenu.transform.GetChild(i).GetComponent<UIToggle>().Set(true, true);
			else
				leftBoyMenu.transform.GetChild(i).GetComponent<UIToggle>().Set(false, true);
		}
	}

	/// <summary>
	/// Linear search by sprite name; the first match wins, and null comes back when none matches.
	/// </summary>
	Sprite FindLockerItemImg(string spriteName)
	{
		for (var i = 0; i < itemImgs.Length; i++)
		{
			if (itemImgs[i].name.Equals(spriteName))
				return itemImgs[i];
		}
		return null;
	}

	Sprite FindProfileImg(string spriteName)
	{
		for (var i = 0; i < profileImgs.Length; i++)
		{
			if (profileImgs[i].name.Equals(spriteName))
				return profileImgs[i];
		}
		return null;
	}

	Sprite FindNoteImg(string spriteName)
	{
		for (var i = 0; i < noteImgs.Length; i++)
		{
			if (noteImgs[i].name.Equals(spriteName))
				return noteImgs[i];
		}
		return null;
	}


	void OpenDoor()
	{
		if (doorOpenFlag)
			return;
		doorOpenFlag = true;
		door.transform.GetComponent<Animation>().Play();

		// One random locker voice for this character supplies both the label text and the audio
		// file name.
		XMLTable.VoiceTable voice = XMLTable.VoiceTable.GetRandom(XMLTable.VoiceTable.Type.locker, boyIdx);

		ment.transform.GetChild(0).GetChild(0).GetComponent<UILabel>().text = voice.text;
		ment.SetActive(true);
		UIManager.Instance.AudioPlay(voice.fName, 0.0f, true);
	}

	void OpenPuBuyItem()
	{
		// Fixed child paths fill the panel, so its hierarchy order matters: icon from column 9,
		// price from column 3, title with column 1's item name.
		GameObject pu = UIManager.OpenPu("Panel_puBuyItem").transform.GetChild(0).gameObject;

		pu.transform.GetChild(1).GetChild(0).GetComponent<UISprite>().spriteName = Constants.lockerItems[boyIdx, 9];
		pu.transform.GetChild(1).GetChild(1).GetChild(1).GetComponent<UILabel>().text = int.Parse(Constants.lockerItems[boyIdx, 3]).ToString("N0");
		pu.transform.GetChild(2).GetChild(0).GetComponent<UILabel>().text = string.Format(
			XMLTable.StringTable.GetMent(Enums.StringTableType.room_item_buy_title, 0), Constants.lockerItems[boyIdx, 1]);
		pu.transform.GetChild(2).GetChild(1).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.locker_buy_pu_ment, 0);
	}

	IEnumerator BuyLockerItem()
	{
		UIManager.ClosePu();

		var price = int.Parse(Constants.lockerItems[boyIdx, 3]);

		FenbeNia.WealthInfo info = new FenbeNia.WealthInfo(FenbeNia.WealthInfo.Type.cash, price);
		bool isChargeUiOpenIfNeeded = true;
		// Only S_OK continues; any other code ends the coroutine with no item, no Fp and no save.
		// The true flag lets CheckWealth use OpenChargePuCallback.
		if (FenbeNia.WealthInfo.CheckWealth(info, isChargeUiOpenIfNeeded, UIManager.OpenChargePuCallback) == FenbeNia.WealthInfo.ErrorCode.S_OK)
		{
			var buyItemNo = int.Parse(Constants.lockerItems[boyIdx, 5]);
			PData.LockerItem.GetItem(buyItemNo);

			UIManager.SendRetention(string.Format("{0} {1} {2}", 
				XMLTable.StringTable.GetMent(Enums.StringTableType.nameBoy, boyIdx), 
				XMLTable.StringTable.GetMent(Enums.StringTableType.lobby_menu, 3), 
				Constants.lockerItems[boyIdx, 1]));

			var boy = PData.boy[boyIdx];
			// Fp rises by column 4's value, e.g. 50 adds 50 and is shown below as +50.
			boy.Fp += int.Parse(Constants.lockerItems[boyIdx, 4]);
			UIManager.OpenPu("Panel_puGetFP");

			//애니메이션
			yield return new WaitForSeconds(1.0f);

			// Only the grid's first child is used: it shows the profile and gain, then hides after
			// three more seconds.
			Transform grid = GameObject.Find("GridBoyFp").transform;
			grid.GetChild(0).gameObject.SetActive(true);
			grid.GetChild(0).GetComponent<UISprite>().spriteName = boy.tbl.imgProfile;
			grid.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<UILabel>().text = string.Format("+{0}", Constants.lockerItems[boyIdx, 4]);

			grid.GetComponent<UIGrid>().Reposition();

			yield return new WaitForSeconds(3.0f);
			grid.GetChild(0).gameObject.SetActive(false);

			UIManager.ClosePu();

			// ViewLockerItem runs again so the bought item's lock and price tag update, then a
			// cloud save is requested.
			PDataBase.UpdateWealthInfo();
			ViewLockerItem();
			SA.Common.Pattern.Singleton<FenbeNia.CloudDataManager>.Instance.TryCloudSave();
		}
	}

	void ViewLockerItem()
	{
		for (var i = 0; i < itemsLock.Length; i++)
		{
			var itemNo = int.Parse(Constants.lockerItems[boyIdx, (i + 5)]);
			if (PData.LockerItem.Contains(itemNo))
			{
				// For odd item numbers 1 to 11, ownership also drives priceTag: e.g. item 3 owned
				// hides the tag, unowned shows it; other numbers touch only their lock.
				switch (itemNo)
				{
					case 1:
					case 3:
					case 5:
					case 7:
					case 9:
					case 11:
						priceTag.SetActive(false);
						break;
				}
				itemsLock[i].SetActive(false);
			}
			else
			{
				switch (itemNo)
				{
					case 1:
					case 3:
					case 5:
					case 7:
					case 9:
					case 11:
						priceTag.SetActive(true);
						break;
				}
				itemsLock[i].SetActive(true);
			}
		}
	}

	void GoStory(int storyNo)
	{
		Scene_cover.coverFlagNo = 4;	//4 사물함에서 아이템 터치시 스토리 보기
		// Item numbers are 1-based while ElementAt is 0-based, so item 3 selects index 2.
		Scene_cover.lockerStoryNo = storyNo - 1;

		var dramaInfo = XMLTable.StoryInfoTable.GetTable(XMLTable.StoryInfoTable.Type.locker).ElementAt(Scene_cover.lockerStoryNo);
		DialogManager.SetStory((XMLTable.StoryInfoTable.Type)dramaInfo.type, Enums.ChrList.김해성);

		UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.cover);
	}

	void OnClick(GameObject gui)
	{
		if (gui.name == string.Empty) //터치방지
			return;

		else if (gui.name == "back")
		{
			// Entry from an ending (endingBoyIdx set or Scene_main.endingFlag) clears those flags
			// and returns to main by name; otherwise the scene is simply popped.
			if (endingBoyIdx > -1)
			{
				endingBoyIdx = -1;
				Scene_main.endingFlag = false;
				UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POPFORNAME, UIManager.Scene.main);
			}
			else
			{
				if(Scene_main.endingFlag)
				{
					Scene_main.endingFlag = false;
					UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POPFORNAME, UIManager.Scene.main);
				}
				else
					UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POP);
			}
		}

		else if (gui.name == "door")
		{
			OpenDoor();
		}

		else if (gui.name == "lock_1")
		{
			OpenPuBuyItem();
		}

		else if (gui.name == "buyOk")
		{
			StartCoroutine(BuyLockerItem());
		}

		else if (gui.name.Contains("item_"))
		{
			// The text after the first underscore must parse as an int, or int.Parse throws.
			GoStory(int.Parse(gui.name.Split('_')[1]));
		}

		else if (gui.name.Contains("boy_"))
		{
			// Re-runs all of SetLocker, e.g. boy_2 selects row 2 and the third left-menu toggle.
			boyIdx = int.Parse(gui.name.Split('_')[1]);
			SetLocker();
		}
	}

	void OnDragOver(GameObject gui)
	{
		Debug.Log("gui.name : " + gui.name);
	}
}
