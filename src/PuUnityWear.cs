/*
 * Single-package popup for the all-dress package. On enable it fills the package labels from
 * StringTable, and names and prices the buy button from puPremiumPrice[1]. When the package is
 * bought, it shows the owned marker in place of the button.
 */
using UnityEngine;
using static Enums;

using XMLTable;

public class PuUnityWear : MonoBehaviour
{
    public GameObject adFreeObj;		// 광고 제거, 광고 보기 오브젝트

    void OnEnable()
    {
        UpdateUI();

        AdViewChange(true);
    }

    /// <summary>
    /// OnEnable only ever passes true.
    /// </summary>
    private void AdViewChange(bool flag)
    {
        adFreeObj.SetActive(flag);
    }

    public void UpdateUI()
    {
        ViewPremium();
    }

    void ViewPremium()
    {
        GameObject premium2 = transform.GetChild(2).GetChild(0).GetChild(0).gameObject;

        premium2.transform.GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium2_txt, 0);
        premium2.transform.GetChild(1).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium2_txt, 1);

        // Each child of the grid under child 2 gets nameBoy string i plus the shared line at index
        // 2.
        for (int i = 0; i < premium2.transform.GetChild(2).GetChild(0).childCount; i++)
        {
            premium2.transform.GetChild(2).GetChild(0).GetChild(i).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.nameBoy, i);
            premium2.transform.GetChild(2).GetChild(0).GetChild(i).GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium2_txt, 2);
        }

        premium2.transform.GetChild(4).name = "IAB6";
        premium2.transform.GetChild(4).GetChild(0).GetComponent<UILabel>().text = Constants.puPremiumPrice[1].ToString("N0");

        // Ownership here rests on the SKU alone, while PuPremium also treats item 24 as owning
        // this package.
        if (PDataBase.buyPkg.ContainsKey(SKU.thevoice_gold_pk_alldress))
        {
            premium2.transform.GetChild(4).gameObject.SetActive(false);
            premium2.transform.GetChild(5).gameObject.SetActive(true);
        }
        else
        {
            premium2.transform.GetChild(4).gameObject.SetActive(true);
            premium2.transform.GetChild(5).gameObject.SetActive(false);
        }
    }
}
