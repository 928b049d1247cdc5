/*
 * Opens the buy-item popup with an inert copy of the item's cell. The copy's tween, button and
 * collider are turned off, and the prompt is filled with the item's name plus an optional tip.
 */
using UnityEngine;
using XMLTable;

public class PuBuyItem : MonoBehaviour 
{
	void Start ()
    {
	}
	
	void Update ()
    {
	}

    public void UpdateUi(int itemId, GameObject gui, string tip)
    {
        // Works on the popup's first child, which holds the message labels and the slot for the
        // copy.
        var puObj = UIManager.OpenPu("prefab/Panel_puBuyItem").transform.GetChild(0).gameObject;
        var name = ItemTable.GetTableFromId<ItemTable>(Enums.Table.item, itemId).name;

        //진행버튼 오브젝트 제거
        if (puObj.transform.childCount >= 4)
        {
            Destroy(puObj.transform.GetChild(1).gameObject);
        }

        // Clones the given cell under the popup at (0, 240).
        var child = NGUITools.AddChild(puObj, gui);
        child.transform.localPosition = new Vector2(0, 240);

        //트윈모션제거
        if (child.GetComponent<TweenPosition>())
        {
            child.GetComponent<TweenPosition>().enabled = false;
        }

        //버튼제거
        child.GetComponentInChildren<UIButton>().enabled = false;
        child.GetComponentInChildren<BoxCollider>().enabled = false;

        //문구표기
        GameObject.Find("puBuyItem_lbl").GetComponent<UILabel>().text =
            XMLTable.StringTable.GetMent(Enums.StringTableType.wouldYouLikeToBuy,0).Replace("{0}", name);
        
        //Tip문구.
        GameObject.Find("puBuyItem_lblTip").GetComponent<UILabel>().text = tip;
        // With no tip, the prompt label moves to the popup's center.
        if(tip == string.Empty)
        {
            GameObject.Find("puBuyItem_lbl").transform.localPosition = Vector2.zero;
        }
    }
}
