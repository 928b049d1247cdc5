/*
 * Single-package popup for the premium package found at child 2/0. On enable it fills the package
 * labels from StringTable and names and prices the buy button from puPremiumPrice[0]. When the
 * premium SKU was bought, it shows the owned marker instead.
 */
using UnityEngine;
using static Enums;

using XMLTable;

public class PuWitchPremium : MonoBehaviour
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
        GameObject premium1 = transform.GetChild(2).GetChild(0).gameObject;

        premium1.transform.GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium1_txt, 0);
        premium1.transform.GetChild(1).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium1_txt, 1);

        // Each child of the grid under child 2 gets nameBoy string i plus the shared line at index
        // 2.
        for (int i = 0; i < premium1.transform.GetChild(2).GetChild(0).childCount; i++)
        {
            premium1.transform.GetChild(2).GetChild(0).GetChild(i).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.nameBoy, i);
            premium1.transform.GetChild(2).GetChild(0).GetChild(i).GetChild(0).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.pu_premium1_txt, 2);
        }

        premium1.transform.GetChild(4).name = "IAB5";
        premium1.transform.GetChild(4).GetChild(0).GetComponent<UILabel>().text = Constants.puPremiumPrice[0].ToString("N0");

        // Child 4 is the buy button and child 5 the owned marker; exactly one of them is active
        // after this.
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
    }
}
