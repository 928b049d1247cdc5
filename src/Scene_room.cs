/*
 * Runs a room scene that shows the player's room items, a GP progress slider and a reward button.
 * Start runs Init and then InitUI, which read PData and PDataBase to set the reward button, the
 * item objects and the slider. OnClick routes every button by object name: it can claim a GP tier
 * reward, buy an item, show item info, or push the cover scene for a story. Popup handlers leave
 * the chosen item number in goNowStoryNo or buyItemNo, and a later "ok" or "buyOk" click reads it
 * back. After each purchase or claim, the item view and the reward button are rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using FenbeNia;
using static Enums;


public class Scene_room : MonoBehaviour
{
	enum State
	{
		Start, ForIntroShow, ForIntroShown
	}
	private State state;

	private int _idx;

	//
	// Inspector에서 참조해오는 변수들
	//
	public GameObject go;
	public UISlider slideGp;
	public GameObject[] roomItems;
	public GameObject[] specialRoomItems;
	public UILabel comment;
	public GameObject rewardBtn;

	/// <summary>
	/// Holds the item claimed in OpenGetStoryItem, so that the popup's "ok" button can open that
	/// story.
	/// </summary>
	private int goNowStoryNo;
	/// <summary>
	/// Holds the item whose buy popup is open, until "buyOk" calls BuyRoomItem.
	/// </summary>
	private int buyItemNo;

	private void Start()
	{
		Init();
		InitUI();
	}

	private void Init()
	{
		UIManager.Instance.AudioPlayMusic("bg_onair");

		// Sets the reward button before InitUI draws the items, from the stored GP and RoomFree.
		ChangeRewardBtn();

		PDataBase.UpdateWealthInfo();
	}

	private void InitUI()
	{
		UIManager.OpenPuTutorial(5);

		SelectComment();
		UpdateSetItem();
		ViewSlidGp();
	}

	private void SelectComment()
	{
		comment.text= XMLTable.StringTable.GetMentRandom(Enums.StringTableType.room_comment);
	}

	/// <summary>
	/// Maps GP to a reward tier from 0 to 4. Below 150 gives 0, 150–299 gives 1, 300–399 gives 2,
	/// 400–499 gives 3, and 500 or more gives 4. For example, GP 320 returns 2.
	/// </summary>
	private int CheckGpPoint()
	{
		int rwd = 0;

		if (PData.GP >= 150 && PData.GP < 300)
		{
			rwd = 1;
		}
		else if (PData.GP >= 300 && PData.GP < 400)
		{
			rwd = 2;
		}
		else if (PData.GP >= 400 && PData.GP < 500)
		{
			rwd = 3;
		}
		else if( PData.GP >= 500)
		{
			rwd = 4;
		}

		return rwd;
	}

	private void ChangeRewardBtn()
	{
		int chkNo		= CheckGpPoint();

		// The symbol shows while the reached tier is above the number of rewards taken. For
		// example, RoomFree 1 and GP 320 (tier 2) show the symbol; RoomFree 2 shows the lock.
		if ( PData.RoomFree < chkNo )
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

	private void ViewSlidGp()
	{
		// The cast to float keeps the division from truncating to 0 while GP is below the table's
		// maximum.
		slideGp.value = (float)PData.GP / XMLTable.ConstantsTable.GetTable( XMLTable.ConstantsTable.Type.maxGp, 0 ).Value;
	}

	/// <summary>
	/// Regular items use ids i+1, so roomItems[0..7] hold ids 1–8. Special items use i+9. An owned
	/// item's object is hidden; an unowned one is shown with its price tag off.
	/// </summary>
	private void UpdateSetItem()
	{

		// 일반 아이템
		for ( int i = 0; i < roomItems.Length; i++ )
		{
			// 판매 가격 변경
			roomItems[i].transform.Find("priceTag").Find("Label").GetComponent<UILabel>().text = Constants.RoomItemPrice.ToString("N0");

			// 구매한 아이템 표시

			if (PDataBase.roomItems.Contains(i + 1))
			{
				roomItems[i].SetActive(false);
			}
			else
			{
				roomItems[i].SetActive(true);
				roomItems[i].transform.Find("priceTag").gameObject.SetActive(false);
			}
		}

		// 특수 아이템
		for (int i = 0; i < specialRoomItems.Length; i++)
		{

			// specialRoomItems[0] is id 9, specialRoomItems[1] is id 10, and so on.
			if (PDataBase.roomItems.Contains(i + 9))
			{
				specialRoomItems[i].SetActive(false);
			}
			else
			{
				specialRoomItems[i].SetActive(true);
			}
		}


		// 1
		if (PDataBase.roomItems.Contains(1))
		{
			roomItems[1].transform.Find("priceTag").gameObject.SetActive(true);
		}

		// 2
		if (PDataBase.roomItems.Contains(2))
		{
			roomItems[0].transform.Find("priceTag").gameObject.SetActive(true);
		}

		// 3
		if (PDataBase.roomItems.Contains(3))
		{
			roomItems[3].transform.Find("priceTag").gameObject.SetActive(true);
		}

		// 4
		if (PDataBase.roomItems.Contains(4))
		{
			roomItems[2].transform.Find("priceTag").gameObject.SetActive(true);
		}

		// 5
		if (PDataBase.roomItems.Contains(5))
		{
			roomItems[5].transform.Find("priceTag").gameObject.SetActive(true);
		}

		// 6
		if (PDataBase.roomItems.Contains(6))
		{
			roomItems[4].transform.Find("priceTag").gameObject.SetActive(true);
		}

		// 7
		if (PDataBase.roomItems.Contains(7))
		{
			roomItems[7].transform.Find("priceTag").gameObject.SetActive(true);
		}

		// 8
		if (PDataBase.roomItems.Contains(8))
		{
			roomItems[6].transform.Find("priceTag").gameObject.SetActive(true);
		}

	}

	/// <summary>
	/// Writes the static fields on Scene_cover before the push, so the values are already set when
	/// the cover scene is loaded. Flag 1 carries the chosen story number.
	/// </summary>
	private void GoRoomStory( int idx )
	{
		Scene_cover.coverFlagNo		= 1;
		Scene_cover.roomStoryNo		= idx;

		UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.cover, UIManager.Scene.none, null);
	}

	private void GoRoomStoryGacha()
	{
		// Flag 2 is paired with story 9, and GoRoomStoryMission uses flag 3 with story 10.
		Scene_cover.coverFlagNo		= 2;
		Scene_cover.roomStoryNo		= 9;

		UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.cover, UIManager.Scene.none, null);
	}

	private void GoRoomStoryMission()
	{
		Scene_cover.coverFlagNo		= 3;
		Scene_cover.roomStoryNo		= 10;

		UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.cover, UIManager.Scene.none, null);
	}

	private void OpenChoiceItem()
	{
		// Opens only while the GP tier is ahead of the rewards taken, as ChangeRewardBtn shows it.
		if (PData.RoomFree >= CheckGpPoint())
			return;

		// The next tier to claim is one past those already taken, so RoomFree 0 opens the tier 1
		// choice; with at most tier 4 reached it runs 1 to 4.
		int rewardNo	= PData.RoomFree + 1;

		ChrList itemChr1= ChrList.김해성;
		ChrList itemChr2= ChrList.김해성;

		int storyItem   = 0;
		int chrItem     = 0;

		// Tier n offers item 2n-1 (storyItem) and item 2n (chrItem). For example, rewardNo 2
		// offers items 3 and 4.
		switch (rewardNo )
		{
			case 1:
				itemChr1 	= ChrList.서아인;
				itemChr2    = ChrList.최석영;
				storyItem 	= 1;
				chrItem 	= 2;
				break;
			case 2:
				itemChr1 	= ChrList.한건우;
				itemChr2 	= ChrList.반도재;
				storyItem 	= 3;
				chrItem 	= 4;
				break;
			case 3:
				itemChr1 	= ChrList.김해성;
				itemChr2 	= ChrList.이한;
				storyItem   = 5;
				chrItem 	= 6;
				break;
			case 4:
				itemChr1 	= ChrList.서아인;
				itemChr2 	= ChrList.반도재;
				storyItem   = 7;
				chrItem 	= 8;
				break;
		}

		GameObject puObj    = UIManager.OpenPu( "Panel_puChoiceItem",null,0).transform.GetChild(0).gameObject;
		GameObject cardGrid	= puObj.transform.GetChild(1).gameObject;

		// Destroy is deferred to the end of the frame, so childCount stays stable while this loop
		// clears the old cards.
		for (int i = 0; i < cardGrid.transform.childCount; i++)
		{
			Destroy(cardGrid.transform.GetChild(i).gameObject);
		}

		cardGrid.transform.localPosition   = new Vector2(0, -610);
		GameObject item1    = NGUITools.AddChild( cardGrid, UIManager.LoadAsset<GameObject>  ("prefab/char/", "chr"));
		item1.GetComponentInChildren<UI_Chr>().Init((int)itemChr1);
		item1.transform.localPosition = new Vector2(-275, 0);
		GameObject item2 =  NGUITools.AddChild( cardGrid, UIManager.LoadAsset<GameObject>  ("prefab/char/", "chr"));
		item2.GetComponentInChildren<UI_Chr>().Init((int)itemChr2);
		item2.transform.localPosition = new Vector2(275-25, 0);

		GameObject medal                = puObj.transform.GetChild(2).gameObject;
		GameObject medalBg              = medal.transform.GetChild(0).gameObject;
		medalBg.transform.GetChild(0).GetChild(0).GetComponent<UISprite>().spriteName = "txt_step" + (rewardNo);
		medalBg.transform.GetChild(1).GetChild(0).GetComponent<UILabel>().text          = "방송부 성장도 달성 보상!";

		// The slots are renamed "item_story"+number, so a click on one reaches OnClick's
		// item_story branch with that number.
		medalBg.transform.GetChild(2).GetChild(0).gameObject.name       = "item_story"+(storyItem);
		medalBg.transform.GetChild(2).GetChild(1).gameObject.name       = "item_story" +(chrItem);
		medalBg.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<UISprite>().spriteName   = "item_story"+(storyItem);
		medalBg.transform.GetChild(2).GetChild(1).GetChild(0).GetComponent<UISprite>().spriteName      = "item_story" +(chrItem);

		medalBg.transform.GetChild(3).GetComponent<UILabel>().text                      = XMLTable.StringTable.GetMentRandom(Enums.StringTableType.room_item_popup_tip);

		// String table rows are zero-based, so item n reads row n-1.
		medal.transform.GetChild(1).GetComponent<UILabel>().text                        = XMLTable.StringTable.GetMent(Enums.StringTableType.room_item_popup_boy_ment, storyItem-1);
		medal.transform.GetChild(2).GetComponent<UILabel>().text                        = XMLTable.StringTable.GetMent(Enums.StringTableType.room_item_popup_boy_ment, chrItem-1);
	}

	private void OpenGetStoryItem( int itemNo )
	{
		// Stored so the popup's "ok" button can open this item's story through GoRoomStory.
		goNowStoryNo    = itemNo;

		// Counting the claim in RoomFree moves the next OpenChoiceItem to the next tier. The cloud
		// save runs after both changes.
		PData.RoomFree++;
		PData.RoomItem.BuyItem( itemNo );
		CloudDataManager.Instance.TryCloudSave();

		GameObject puObj = UIManager.OpenPu("Panel_puGetRoomItem", null, 0).transform.GetChild(0).gameObject;
		puObj.transform.GetChild(1).GetChild(0).GetComponent<UISprite>().spriteName = "item_story" + itemNo;
		puObj.transform.GetChild(1).GetChild(1).GetComponent<UILabel>().text        = XMLTable.StringTable.GetMent(Enums.StringTableType.room_item_name, itemNo - 1);
		puObj.transform.GetChild(2).GetChild(0).GetComponent<UILabel>().text        = string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.room_get_item_comment, 0), XMLTable.StringTable.GetMent(Enums.StringTableType.room_item_name, itemNo - 1));
		puObj.transform.GetChild(2).GetChild(1).GetComponent<UILabel>().text        = XMLTable.StringTable.GetMent(Enums.StringTableType.room_get_item_tip, 0);

		UpdateSetItem();
		ChangeRewardBtn();
	}

	private IEnumerator OpenItemData( GameObject gui )
	{
		UIManager.Instance.AudioPlay("se_lock");

		// Takes the third underscore-separated part of the name. For example, "room_item_3" gives
		// 3. The name must have at least three parts that way, and the third must be an integer.
		int itemNo  = int.Parse( gui.name.Split('_')[2] );

		// Ids 1–8 are regular items. An inactive first child opens a timed info popup, and an
		// active one opens the buy popup. Ids 9 and up show only the second info popup.
		if (itemNo < 9)
		{
			if (gui.transform.GetChild(0).gameObject.activeSelf == false)
			{
				GameObject go   = UIManager.OpenPu("Panel_puItem",null,0).transform.GetChild(0).gameObject;
				// With the back key disabled, the popup stays until the 3-second wait ends and
				// ClosePu runs.
				go.GetComponent<PrinotoLayer>().backKeyEnable    = false;

				List<int> chrArr = new List<int>();
				switch (itemNo)
				{
					case 1:
					chrArr.Add( (int)ChrList.서아인 );
					break;

					case 2:
					chrArr.Add( (int)ChrList.최석영 );
					break;

					case 3:
					chrArr.Add( (int)ChrList.한건우 );
					break;

					case 4:
					chrArr.Add( (int)ChrList.반도재 );
					break;

					case 5:
					chrArr.Add( (int)ChrList.김해성 );
					break;

					case 6:
					chrArr.Add( (int)ChrList.이한 );
					break;

					case 7:
					chrArr.Add( (int)ChrList.이한 );
					chrArr.Add( (int)ChrList.반도재 );
					chrArr.Add( (int)ChrList.서아인 );
					break;

					case 8:
					chrArr.Add( (int)ChrList.김해성 );
					chrArr.Add( (int)ChrList.한건우 );
					chrArr.Add( (int)ChrList.최석영 );

					break;
				}

				Transform grid  = go.transform.GetChild(1).GetChild(0).transform;

				// Hides every profile slot, then shows only the first chrArr.Count slots, so the
				// grid needs at least three children for items 7 and 8.
				for ( int i = 0; i < grid.childCount; i++)
				{
					grid.transform.GetChild(i).gameObject.SetActive(false);
				}

				for ( int i = 0; i < chrArr.Count; i++)
				{
					grid.transform.GetChild(i).gameObject.SetActive(true);
					// Profile sprites are numbered from 1, so a character value of 0 uses
					// "profile_b1".
					grid.transform.GetChild(i).GetComponent<UISprite>().spriteName = "profile_b" + (chrArr[i]+1);
				}

				go.transform.GetChild(1).GetChild(1).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.room_item_sub_ment, itemNo - 1);

				yield return new WaitForSeconds(3.0f);

				UIManager.ClosePu();
			}

			else
			{
				buyItemNo				= itemNo;

				GameObject puObj    = UIManager.OpenPu("Panel_puBuyItem",null,0).transform.GetChild(0).gameObject;
				puObj.transform.GetChild(1).GetChild(0).GetComponent<UISprite>().spriteName = "item_story" + itemNo;
				puObj.transform.GetChild(1).GetChild(1).GetChild(1).GetComponent<UILabel>().text       = Constants.RoomItemPrice.ToString("N0");
				puObj.transform.GetChild(2).GetChild(0).GetComponent<UILabel>().text                    = string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.room_item_buy_title, 0), XMLTable.StringTable.GetMent(Enums.StringTableType.room_item_name, itemNo - 1));
				puObj.transform.GetChild(2).GetChild(1).GetComponent<UILabel>().text                    = XMLTable.StringTable.GetMent(Enums.StringTableType.room_item_buy_tip, 0);
			}
		}
		else
		{
			GameObject go   = UIManager.OpenPu("Panel_puItem2",null,0).transform.GetChild(0).gameObject;
			go.GetComponent<PrinotoLayer>().backKeyEnable    = false;

			go.transform.GetChild(1).GetChild(1).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.room_item_sub_ment, itemNo - 1);

			yield return new WaitForSeconds(3.0f);

			UIManager.ClosePu();
		}
	}

	private void BuyRoomItem()
	{
		// Asks WealthInfo to withdraw RoomItemPrice of wealth type 2.
		WealthInfo withDrawals = new WealthInfo(2, Constants.RoomItemPrice);
		bool bDialog = true;

		// With bDialog true and the charge callback passed, CheckWealth may open a charge popup.
		// Only S_OK records the purchase; any other code leaves the data unchanged.
		WealthInfo.ErrorCode err = WealthInfo.CheckWealth(withDrawals, bDialog,UIManager.OpenChargePuCallback);
		if (err == WealthInfo.ErrorCode.S_OK)
		{
			PData.RoomItem.BuyItem(buyItemNo);

			// The retention message ends with the bought item number.
			string userInfo =   XMLTable.StringTable.GetMent(Enums.StringTableType.retentionMessage, 0) + " "+ buyItemNo;
			UIManager.SendRetention(userInfo);

			CloudDataManager.Instance.TryCloudSave();
			UpdateSetItem();
			ChangeRewardBtn();
		}
	}


	//
	// UI_Click
	//
	public void OnClick(GameObject gui)
	{
		if (gui.name == string.Empty)
		{
			//
			// MultipleSprites 버튼들
			//				
		}
		else if (gui.name == "back")
		{
			// Pops this scene off the scene stack.
			UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POP, UIManager.Scene.none, UIManager.Scene.none);
		}

		// Popup
		else if (gui.name == "cancel")
		{
			UIManager.ClosePu();
		}

		else if (gui.name == "ok")
		{
			// Closes the claimed-item popup, then opens the story stored by OpenGetStoryItem.
			UIManager.ClosePu();

			GoRoomStory(goNowStoryNo);
		}

		else if ( gui.name == "buyOk" )
		{
			UIManager.ClosePu();

			BuyRoomItem();
		}

		else if ( gui.name == "reward")
		{
			OpenChoiceItem();
		}

		else if ( gui.name == "question")
		{
			FenbeNia.UIManagerBase<UIManager>.SetActiveChild("Panel_puGuide", true, 0);
		}
		
		else if(gui.name.Contains("room_story"))
		{
			
			int storyNo = int.Parse(gui.name.Split('_')[2]);

			if (storyNo == 9)
			{
				GoRoomStoryGacha();
				return;
			}
			else if (storyNo == 10)
			{
				GoRoomStoryMission();
				return;
			}

			GoRoomStory(storyNo);
		}
		else if ( gui.name.Contains("room_item") )
		{
			StartCoroutine(OpenItemData( gui ) );
		}
		else if ( gui.name.Contains("item_story") )
		{
			UIManager.ClosePu();
			// The number taken from the slot name that OpenChoiceItem set is passed on to
			// OpenGetStoryItem.
			int itemNo  = FenbeNia.Lumi.StringRemove0UptoWord(gui.name,"item_story");
			OpenGetStoryItem(itemNo);
		}
		else if(gui.name.Contains("asdf"))
		{

		}

	}

	private void OnDragOver(GameObject gui)
	{
		// Only logs the dragged object's name.
		Debug.Log("gui.name : " + gui.name);
		if (gui.name == string.Empty)
		{
		}
	}
}
