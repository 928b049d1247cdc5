/*
 * Shows four premium packages in a scroll list and a daily-package check box. On enable it sets
 * the check box from PDataBase and fills every package's labels from StringTable and Constants. It
 * then marks bought packages and starts a coroutine that jumps the list to its end and springs it
 * back. ViewPremium addresses the packages as children 0 to 3 under transform child 2/0/0. Each
 * package follows one pattern: title and description labels, one label pair per name in a grid, a
 * renamed buy button with its price, and an owned marker that replaces the button. OnDisable
 * writes the check box state back to PDataBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Enums;

using XMLTable;

public class PuPremium : MonoBehaviour
{
    public GameObject grid;
    public GameObject checkBtn;
    public GameObject[] adFreeObjs;		// 광고 제거, 광고 보기 오브젝트

    void OnEnable()
    {
        // Only the check box's first child is switched. Its activeSelf is the state that
        // ChangeCheckBtn flips and OnDisable reads back.
        if (PDataBase.activeDailyPackage == true)
        {
            checkBtn.transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            checkBtn.transform.GetChild(0).gameObject.SetActive(true);
        }

        UpdateUI();

        AdViewChange(true);

        // Started after UpdateUI, so the labels are already filled when the scroll position
        // changes.
        StartCoroutine(DelayScroll());
    }

    /// <summary>
    /// Public entry that rebuilds every package's labels and owned state without reopening the
    /// popup.
    /// </summary>
    public void UpdateUI()
    {
        ViewPremium();
    }

    void OnDisable()
    {
        // Persists the check box from the first child's activeSelf each time the popup closes, so
        // toggles made while open are kept.
        if (checkBtn.transform.GetChild(0).gameObject.activeSelf == true)
        {
            PDataBase.SetDailyPackage(true);
        }
        else
        {
            PDataBase.SetDailyPackage(false);
        }
    }

    private void AdViewChange(bool flag)
    {
        // Sets every object in adFreeObjs to the same flag; OnEnable always passes true.
        for(int i = 0; i < adFreeObjs.Length; i++)
        {
            adFreeObjs[i].SetActive(flag);
        }
    }

    void ViewPremium()
    {
        //-------------------------------------이프리미엄 패키지-------------------------------------

        GameObject premium1 = transform.GetChild(2).GetChild(0).GetChild(0).GetChild(0).gameObject;

        premium1.transform.GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium1_txt, 0);
        premium1.transform.GetChild(1).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium1_txt, 1);

        // One entry per child of the grid under child 2. Entry i gets nameBoy string i plus the
        // shared line at index 2, so the child count decides how many nameBoy indices are read.
        for (int i = 0; i < premium1.transform.GetChild(2).GetChild(0).childCount; i++)
        {
            premium1.transform.GetChild(2).GetChild(0).GetChild(i).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.nameBoy, i);
            premium1.transform.GetChild(2).GetChild(0).GetChild(i).GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium1_txt, 2);
        }

        // The buy button's GameObject name is set to a fixed id here. Its price is formatted with
        // N0, e.g. 12000 shows as "12,000" under a culture that uses comma separators.
        premium1.transform.GetChild(4).name = "IAB5";
        premium1.transform.GetChild(4).GetChild(0).GetComponent<UILabel>().text = Constants.puPremiumPrice[0].ToString("N0");

        // When the premium SKU is in buyPkg, the buy button (child 4) is hidden and the owned
        // marker (child 5) shown; otherwise the reverse. Both states are always set explicitly.
        if (PDataBase.buyPkg.ContainsKey(SKU.thevoice_gold_pk_premium))
        {
            premium1.transform.GetChild(4).gameObject.SetActive(false);
            premium1.transform.GetChild(5).gameObject.SetActive(true);
        }
        else
        {
            premium1.transform.GetChild(4).gameObject.SetActive(true);
            premium1.transform.GetChild(5).gameObject.SetActive(false);
        }

        //-------------------------------------이프리미엄 패키지-------------------------------------

        //-------------------------------------전체 의상 패키지-------------------------------------
        GameObject premium2 = transform.GetChild(2).GetChild(0).GetChild(0).GetChild(1).gameObject;

        premium2.transform.GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium2_txt, 0);
        premium2.transform.GetChild(1).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium2_txt, 1);

        for (int i = 0; i < premium2.transform.GetChild(2).GetChild(0).childCount; i++)
        {
            premium2.transform.GetChild(2).GetChild(0).GetChild(i).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.nameBoy, i);
            premium2.transform.GetChild(2).GetChild(0).GetChild(i).GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium2_txt, 2);
        }

        premium2.transform.GetChild(4).name = "IAB6";
        premium2.transform.GetChild(4).GetChild(0).GetComponent<UILabel>().text = Constants.puPremiumPrice[1].ToString("N0");

        // The all-dress package counts as owned either through its SKU or through item 24 in
        // PDataBase.items.
        if (PDataBase.buyPkg.ContainsKey(SKU.thevoice_gold_pk_alldress) || PDataBase.items.Contains(24))
        {
            premium2.transform.GetChild(4).gameObject.SetActive(false);
            premium2.transform.GetChild(5).gameObject.SetActive(true);
        }
        else
        {
            premium2.transform.GetChild(4).gameObject.SetActive(true);
            premium2.transform.GetChild(5).gameObject.SetActive(false);
        }

        //-------------------------------------전체 의상 패키지-------------------------------------

        //-------------------------------------방송권 패키지-------------------------------------

        GameObject premium3 = transform.GetChild(2).GetChild(0).GetChild(0).GetChild(2).gameObject;

        premium3.transform.GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium3_txt, 0);
        // The description format receives the sum of both puPremium3Data values, e.g. 100 and 50
        // give "150". Children 2 and 3 show each part separately.
        premium3.transform.GetChild(1).GetComponent<UILabel>().text = string.Format(StringTable.GetMent(StringTableType.pu_premium3_txt, 2), (Constants.puPremium3Data[0] + Constants.puPremium3Data[1]).ToString("N0"));

        premium3.transform.GetChild(2).GetComponent<UILabel>().text = Constants.puPremium3Data[0].ToString("N0");
        premium3.transform.GetChild(3).GetComponent<UILabel>().text = Constants.puPremium3Data[1].ToString("N0");

        premium3.transform.GetChild(4).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium3_txt, 1);

        // This package has an extra label at child 4, so its buy button and owned marker sit at
        // children 5 and 6 rather than 4 and 5.
        premium3.transform.GetChild(5).name = "IAB7";
        premium3.transform.GetChild(5).GetChild(0).GetComponent<UILabel>().text = Constants.puPremiumPrice[2].ToString("N0");

        if (PDataBase.buyPkg.ContainsKey(SKU.thevoice_gold_pk_gold))
        {
            premium3.transform.GetChild(5).gameObject.SetActive(false);
            premium3.transform.GetChild(6).gameObject.SetActive(true);
        }
        else
        {
            premium3.transform.GetChild(5).gameObject.SetActive(true);
            premium3.transform.GetChild(6).gameObject.SetActive(false);
        }

        //-------------------------------------방송권 패키지-------------------------------------

        //-------------------------------------스토리권 패키지-------------------------------------

        GameObject premium4 = transform.GetChild(2).GetChild(0).GetChild(0).GetChild(3).gameObject;

        premium4.transform.GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium4_txt, 0);
        // Unlike the previous package, the sum and both parts are passed without N0 formatting.
        // Both parts share format string index 3.
        premium4.transform.GetChild(1).GetComponent<UILabel>().text = string.Format(StringTable.GetMent(StringTableType.pu_premium4_txt, 2), Constants.puPremium4Data[0] + Constants.puPremium4Data[1]);

        premium4.transform.GetChild(2).GetComponent<UILabel>().text = string.Format(StringTable.GetMent(StringTableType.pu_premium4_txt, 3), Constants.puPremium4Data[0]);
        premium4.transform.GetChild(3).GetComponent<UILabel>().text = string.Format(StringTable.GetMent(StringTableType.pu_premium4_txt, 3), Constants.puPremium4Data[1]);

        premium4.transform.GetChild(4).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium4_txt, 1);

        premium4.transform.GetChild(5).name = "IAB8";
        premium4.transform.GetChild(5).GetChild(0).GetComponent<UILabel>().text = Constants.puPremiumPrice[3].ToString("N0");

        if (PDataBase.buyPkg.ContainsKey(SKU.thevoice_gold_pk_ticket))
        {
            premium4.transform.GetChild(5).gameObject.SetActive(false);
            premium4.transform.GetChild(6).gameObject.SetActive(true);
        }
        else
        {
            premium4.transform.GetChild(5).gameObject.SetActive(true);
            premium4.transform.GetChild(6).gameObject.SetActive(false);
        }

        //-------------------------------------스토리권 패키지-------------------------------------
    }

    IEnumerator DelayScroll()
    {
        // Requires a UIScrollView on the grid's parent. SetDragAmount(1, 1, false) moves the view
        // to its far end at once. After half a second, SpringPanel pulls the panel back to local
        // position zero with strength 5.
        UIScrollView scrollView = grid.transform.parent.GetComponent<UIScrollView>();
        scrollView.SetDragAmount(1f, 1f, false);
        yield return new WaitForSeconds(0.5f);
        SpringPanel.Begin(scrollView.gameObject, new Vector3(0f, 0f, 0f), 5f);
    }

    public void ChangeCheckBtn()
    {
        // Flips the check box's first child; the new state reaches PDataBase only through
        // OnDisable.
        if(checkBtn.transform.GetChild(0).gameObject.activeSelf == false)
        {
            checkBtn.transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            checkBtn.transform.GetChild(0).gameObject.SetActive(false);
        }
    }
}
