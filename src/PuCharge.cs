/*
 * Fills a charge popup that has a tab for each of four kinds of offer (premium packages, gold,
 * gacha and listen bundles) and a daily video-reward panel. Each time the popup is enabled,
 * OnEnable renames the close button for the current scene. UpdateUI then turns on the tab that
 * matches the static mViewState and writes every label: the premium cards, the three bundle grids
 * and the video counter. Last, it sets mViewState back to premium. Every object is found by fixed
 * child indices, so reordering children in the hierarchy changes what each lookup hits.
 */
using UnityEngine;

public class PuCharge : MonoBehaviour
{
	/// <summary>
	/// Values are cast to int and compared with tab indices in UpdateUI, so the order here must
	/// match the order of the tabs array.
	/// </summary>
	public enum PuChargeState
	{
		premium,
		gold,			//골드
		gacha,
		listen,
	}

	/// <summary>
	/// Static, so it outlives the popup. Set it before the popup is enabled to open on a given tab.
	/// UpdateUI resets it to premium after it is used.
	/// </summary>
	public static PuChargeState mViewState;

	/// <summary>
	/// Index i must be the toggle for the enum value whose int is i.
	/// </summary>
	public UIToggle[] tabs;

	/// <summary>
	/// Both arrays are switched on or off together with two fixed children by AdViewChange.
	/// </summary>
	public GameObject[] adFreeObjs;
	public GameObject[] goldAdFreeObjs;

	void OnEnable()
	{
		// The close button (child 1) gets a different object name when the bcst scene is last in
		// UIManager's scene list.
		if(UIManager.IsSceneAtLastIdx(UIManager.Scene.bcst))
			gameObject.transform.GetChild(1).gameObject.name = "bcstClosePuCharge";
		else gameObject.transform.GetChild(1).gameObject.name = "closePuCharge";

		// Passing true makes UpdateUI also select the tab for mViewState. Content is rebuilt on
		// every enable.
		UpdateUI(true);
		// On enable this always shows the ad-related objects.
		AdViewChange(true);
	}

	/// <summary>
	/// With viewFlag false the tab selection is skipped, but all content is still refreshed and
	/// mViewState is still reset.
	/// </summary>
	public void UpdateUI(bool viewFlag)
	{
		if(viewFlag)
		{
			for (int i=0; i<tabs.Length; i++)
			{
				// Example: mViewState gacha (2) turns tabs[2] on and tabs 0, 1 and 3 off. If there
				// are more tabs than enum values, the extra ones are all off.
				if((int)mViewState == i)
					tabs[i].Set(true,true);
				else tabs[i].Set(false,true);
			}
		}

		ViewPremium();
		ViewShopData();

		UpdateVideoAD();

		// Runs after the tab is chosen, so the next opening shows premium unless a caller sets
		// mViewState again.
		mViewState = PuChargeState.premium;
	}

	/// <summary>
	/// Sets children 1 and 2 of child 2 and every object in both arrays to flag. In this class it
	/// is only called with true.
	/// </summary>
	void AdViewChange(bool flag)
	{
		gameObject.transform.GetChild(2).GetChild(1).gameObject.SetActive(flag);
		gameObject.transform.GetChild(2).GetChild(2).gameObject.SetActive(flag);

		for (int i=0; i<adFreeObjs.Length; i++)
		{
			adFreeObjs[i].SetActive(flag);
		}

		for (int i=0; i<goldAdFreeObjs.Length; i++)
		{
			goldAdFreeObjs[i].SetActive(flag);
		}
	}

	//프리미엄
	void ViewPremium()
	{
		// The four premium cards are children 0 to 3 of this same container. premium1, premium2
		// and premium3 below use indices 1, 2 and 3.
		GameObject premium0 = gameObject.transform.GetChild(2).GetChild(0).GetChild(1).GetChild(0).GetChild(0).GetChild(0).gameObject;

		premium0.transform.GetChild(0).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium1_txt,0);
		premium0.transform.GetChild(1).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium1_txt,1);
		// One label per child. Child i gets nameBoy entry i and the same pu_premium1 entry 2
		// underneath, so the child count decides how many names are read.
		for (int i=0; i<premium0.transform.GetChild(2).GetChild(0).childCount; i++)
		{
			premium0.transform.GetChild(2).GetChild(0).GetChild(i).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.nameBoy, i);
			premium0.transform.GetChild(2).GetChild(0).GetChild(i).GetChild(0).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium1_txt,2);
		}

		// The buy button is renamed at runtime. The four cards take IAB5 to IAB8 in order.
		premium0.transform.GetChild(4).name = "IAB5";
		// "N0" prints the number with group separators and no decimals, for example 12000 as
		// "12,000" in a culture that uses commas.
		premium0.transform.GetChild(4).GetChild(0).GetComponent<UILabel>().text = Constants.puPremiumPrice[0].ToString("N0");
		
		// If the package SKU is already in buyPkg, the buy button (child 4) is hidden and child 5
		// is shown in its place. Otherwise the reverse happens.
		if(PDataBase.buyPkg.ContainsKey(Enums.SKU.thevoice_gold_pk_premium))
		{
			premium0.transform.GetChild(4).gameObject.SetActive(false);
			premium0.transform.GetChild(5).gameObject.SetActive(true);
		}
		else
		{
			premium0.transform.GetChild(4).gameObject.SetActive(true);
			premium0.transform.GetChild(5).gameObject.SetActive(false);
		}
		
		GameObject premium1 = gameObject.transform.GetChild(2).GetChild(0).GetChild(1).GetChild(0).GetChild(0).GetChild(1).gameObject;
		premium1.transform.GetChild(0).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium2_txt,0);
		premium1.transform.GetChild(1).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium2_txt,1);
		for (int i=0; i<premium1.transform.GetChild(2).GetChild(0).childCount; i++)
		{
			premium1.transform.GetChild(2).GetChild(0).GetChild(i).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.nameBoy, i);
			premium1.transform.GetChild(2).GetChild(0).GetChild(i).GetChild(0).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium2_txt,2);
		}
		
		premium1.transform.GetChild(4).name = "IAB6";
		premium1.transform.GetChild(4).GetChild(0).GetComponent<UILabel>().text = Constants.puPremiumPrice[1].ToString("N0");
		
		if(PDataBase.buyPkg.ContainsKey(Enums.SKU.thevoice_gold_pk_alldress))
		{
			premium1.transform.GetChild(4).gameObject.SetActive(false);
			premium1.transform.GetChild(5).gameObject.SetActive(true);
		}
		else
		{
			premium1.transform.GetChild(4).gameObject.SetActive(true);
			premium1.transform.GetChild(5).gameObject.SetActive(false);
		}
		
		// This card and the next use a different layout: the buy button is child 5 and the
		// purchased marker is child 6.
		GameObject premium2 = gameObject.transform.GetChild(2).GetChild(0).GetChild(1).GetChild(0).GetChild(0).GetChild(2).gameObject;
		premium2.transform.GetChild(0).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium3_txt,0);
		// The headline shows the sum of both parts, for example 1000 + 500 formatted as "1,500".
		// Children 2 and 3 show each part separately.
		premium2.transform.GetChild(1).GetComponent<UILabel>().text = string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium3_txt,2),
		                                                                            (Constants.puPremium3Data[0] + Constants.puPremium3Data[1]).ToString("N0"));
		premium2.transform.GetChild(2).GetComponent<UILabel>().text = Constants.puPremium3Data[0].ToString("N0");
		premium2.transform.GetChild(3).GetComponent<UILabel>().text = Constants.puPremium3Data[1].ToString("N0");
		premium2.transform.GetChild(4).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium3_txt,1);
		
		premium2.transform.GetChild(5).name = "IAB7";
		premium2.transform.GetChild(5).GetChild(0).GetComponent<UILabel>().text = Constants.puPremiumPrice[2].ToString("N0");
		
		if(PDataBase.buyPkg.ContainsKey(Enums.SKU.thevoice_gold_pk_gold))
		{
			premium2.transform.GetChild(5).gameObject.SetActive(false);
			premium2.transform.GetChild(6).gameObject.SetActive(true);
		}
		else
		{
			premium2.transform.GetChild(5).gameObject.SetActive(true);
			premium2.transform.GetChild(6).gameObject.SetActive(false);
		}
		
		GameObject premium3 = gameObject.transform.GetChild(2).GetChild(0).GetChild(1).GetChild(0).GetChild(0).GetChild(3).gameObject;
		premium3.transform.GetChild(0).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium4_txt,0);
		// Unlike premium2, this total and the two parts below are passed to string.Format as plain
		// numbers, without "N0".
		premium3.transform.GetChild(1).GetComponent<UILabel>().text = string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium4_txt,2),
		                                                                            (Constants.puPremium4Data[0] + Constants.puPremium4Data[1]));
		// Both part labels use the same template (entry 3) with different values.
		premium3.transform.GetChild(2).GetComponent<UILabel>().text = string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium4_txt,3),Constants.puPremium4Data[0]);
		premium3.transform.GetChild(3).GetComponent<UILabel>().text = string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium4_txt,3),Constants.puPremium4Data[1]);
		premium3.transform.GetChild(4).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.pu_premium4_txt,1);
		
		premium3.transform.GetChild(5).name = "IAB8";
		premium3.transform.GetChild(5).GetChild(0).GetComponent<UILabel>().text = Constants.puPremiumPrice[3].ToString("N0");
		
		if(PDataBase.buyPkg.ContainsKey(Enums.SKU.thevoice_gold_pk_ticket))
		{
			premium3.transform.GetChild(5).gameObject.SetActive(false);
			premium3.transform.GetChild(6).gameObject.SetActive(true);
		}
		else
		{
			premium3.transform.GetChild(5).gameObject.SetActive(true);
			premium3.transform.GetChild(6).gameObject.SetActive(false);
		}
		
	}

	//뷰샵 데이터
	void ViewShopData()
	{
		// The three bundle grids are children 1, 2 and 3 of the parent whose child 0 holds the
		// premium cards.
		UIGrid goldGrid = gameObject.transform.GetChild(2).GetChild(0).GetChild(1).GetChild(1).GetComponent<UIGrid>();
		for (int i=0; i<goldGrid.transform.childCount; i++)
		{
			// The first two items hide both bonus children. From index 2 on they are shown.
			if(i <= 1)
			{
				goldGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(false);
				goldGrid.transform.GetChild(i).GetChild(1).GetChild(1).gameObject.SetActive(false);
			}
			
			else
			{
				goldGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(true);
				goldGrid.transform.GetChild(i).GetChild(1).GetChild(1).gameObject.SetActive(true);
			}
			// Row i of puChargeGoldData holds the amount [i,0], the bonus [i,1] and the price
			// [i,2]. The table needs at least as many rows as the grid has children.
			goldGrid.transform.GetChild(i).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}X {1}",
			                                                                                        Constants.colorPreset[3],Constants.puChargeGoldData[i,0].ToString("N0"));
			// Each gold item gets the same fixed "10%" badge, whatever its bonus amount.
			goldGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetChild(0).GetComponent<UILabel>().text = "10%";
			goldGrid.transform.GetChild(i).GetChild(1).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}+ {1}",Constants.colorPreset[5],
			                                                                                                   Constants.puChargeGoldData[i,1].ToString("N0"));
			// The price is prefixed with the won sign. The gacha and listen grids below show the
			// price without a symbol.
			goldGrid.transform.GetChild(i).GetChild(2).GetChild(0).GetComponent<UILabel>().text = string.Format("￦{0}",
			                                                                                      Constants.puChargeGoldData[i,2].ToString("N0"));
			                                                                                     
			// Gold buy buttons are named IAB0, IAB1 and so on by grid position. The premium cards
			// use IAB5 to IAB8.
			goldGrid.transform.GetChild(i).GetChild(3).gameObject.name = string.Format("IAB{0}",i);
		}

		// Same layout as the gold grid, except the badge shows "+bonus" instead of a fixed
		// percentage.
		UIGrid gachaGrid = gameObject.transform.GetChild(2).GetChild(0).GetChild(1).GetChild(2).GetComponent<UIGrid>();
		for (int i=0; i<gachaGrid.transform.childCount; i++)
		{
			if(i <= 1)
			{
				gachaGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(false);
				gachaGrid.transform.GetChild(i).GetChild(1).GetChild(1).gameObject.SetActive(false);
			}
			else
			{
				gachaGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(true);
				gachaGrid.transform.GetChild(i).GetChild(1).GetChild(1).gameObject.SetActive(true);
			}
			
			gachaGrid.transform.GetChild(i).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}X {1}",
			                                                                                         Constants.colorPreset[3],Constants.puChargeGachaData[i,0].ToString("N0"));
			gachaGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetChild(0).GetComponent<UILabel>().text = string.Format("+{0}",
			                                                                                         Constants.puChargeGachaData[i,1].ToString("N0"));
			// The bonus value [i,1] appears twice: in the badge and in this line, followed by the
			// pu_bonus_txt suffix.
			gachaGrid.transform.GetChild(i).GetChild(1).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}+ {1}{2}",Constants.colorPreset[5],
			                                                                                                    Constants.puChargeGachaData[i,1].ToString("N0"),XMLTable.StringTable.GetMent(Enums.StringTableType.pu_bonus_txt,0));
			gachaGrid.transform.GetChild(i).GetChild(2).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}",
			                                                                                                      Constants.puChargeGachaData[i,2].ToString("N0"));    
			// Gacha buy buttons are named puBuyGacha0, puBuyGacha1 and so on.
			gachaGrid.transform.GetChild(i).GetChild(3).gameObject.name = string.Format("puBuyGacha{0}",i);
		}

		// Same pattern as the gacha grid, reading puChargeListenData and naming buttons
		// puBuyListen0, puBuyListen1 and so on.
		UIGrid listenGrid = gameObject.transform.GetChild(2).GetChild(0).GetChild(1).GetChild(3).GetComponent<UIGrid>();
		for (int i=0; i<listenGrid.transform.childCount; i++)
		{
			if(i <= 1)
			{
				listenGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(false);
				listenGrid.transform.GetChild(i).GetChild(1).GetChild(1).gameObject.SetActive(false);
			}
			else
			{
				listenGrid.transform.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(true);
				listenGrid.transform.GetChild(i).GetChild(1).GetChild(1).gameObject.SetActive(true);
			}
			
			listenGrid.transform.GetChild(i).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}X {1}",
			                                                                                        Constants.colorPreset[3],Constants.puChargeListenData[i,0].ToString("N0"));
			
			listenGrid.transform.GetChild(i).GetChild(1).GetChild(0).GetChild(0).GetComponent<UILabel>().text = string.Format("+{0}",
			                                                                                         Constants.puChargeListenData[i,1].ToString("N0"));
			
			listenGrid.transform.GetChild(i).GetChild(1).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}+ {1}{2}",Constants.colorPreset[5],
			                                                                                                   Constants.puChargeListenData[i,1].ToString("N0"),XMLTable.StringTable.GetMent(Enums.StringTableType.pu_bonus_txt,0));
			
			listenGrid.transform.GetChild(i).GetChild(2).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}",
			                                                                                                     Constants.puChargeListenData[i,2].ToString("N0"));
			
			listenGrid.transform.GetChild(i).GetChild(3).gameObject.name = string.Format("puBuyListen{0}",i);
		}
	}
	#region 무료충전소 비디오보기
	/// <summary>
	/// Shows today's video count against the daily limit and the reward from row 1 of dailyMissionDatas.
	/// </summary>
	public void UpdateVideoAD()
	{
		// Row 1 of dailyMissionDatas holds the limit at [1,1] and the reward at [1,2]. Both are
		// formatted here as they are stored.
		gameObject.transform.GetChild(2).GetChild(1).GetChild(2).GetChild(1).GetComponent<UILabel>().text = string.Format("{0} ({1}/{2})",XMLTable.StringTable.GetMent(Enums.StringTableType.mission_daily_title,1),
		                                                                                                 PDataBase.dailyMission[Enums.DailyMissionType.video],
		                                                                                                 Constants.dailyMissionDatas[1,1]);
		gameObject.transform.GetChild(2).GetChild(1).GetChild(2).GetChild(2).GetChild(1).GetComponent<UILabel>().text = string.Format("+{0}",Constants.dailyMissionDatas[1,2]);

		// The limit is parsed as an int, so [1,1] must hold digits. Example: a limit of "5" and a
		// count of 5 hide the counter and reward (children 1 and 2) and show children 3 to 5.
		if(PDataBase.dailyMission[Enums.DailyMissionType.video] >= int.Parse(Constants.dailyMissionDatas[1,1]))
		{
			gameObject.transform.GetChild(2).GetChild(1).GetChild(2).GetChild(1).gameObject.SetActive(false);
			gameObject.transform.GetChild(2).GetChild(1).GetChild(2).GetChild(2).gameObject.SetActive(false);
			gameObject.transform.GetChild(2).GetChild(1).GetChild(2).GetChild(3).gameObject.SetActive(true);
			gameObject.transform.GetChild(2).GetChild(1).GetChild(2).GetChild(4).gameObject.SetActive(true);
			gameObject.transform.GetChild(2).GetChild(1).GetChild(2).GetChild(5).gameObject.SetActive(true);
		}
		else
		{
			gameObject.transform.GetChild(2).GetChild(1).GetChild(2).GetChild(1).gameObject.SetActive(true);
			gameObject.transform.GetChild(2).GetChild(1).GetChild(2).GetChild(2).gameObject.SetActive(true);
			gameObject.transform.GetChild(2).GetChild(1).GetChild(2).GetChild(3).gameObject.SetActive(false);
			gameObject.transform.GetChild(2).GetChild(1).GetChild(2).GetChild(4).gameObject.SetActive(false);
			gameObject.transform.GetChild(2).GetChild(1).GetChild(2).GetChild(5).gameObject.SetActive(false);
		}
	}
	#endregion
}
