/*
 * Draws one lobby shop cell for either a player part or a character item. Each cell has an icon
 * from that kind's atlas, two point labels, a price tag with a buy, wear or take-off state, and a
 * button background. Player parts also switch three child objects by set id, with sets 24 and 29
 * getting a premium layout. UpdateBoyUI leaves those children as they are.
 */
using static Enums; 
using UnityEngine;
using XMLTable;
using FenbeNia;

public class ItemLobby : MonoBehaviour
{
    public UISprite sp;
    public UI2DSprite[] spPoint;

    public UI_PriceTag pt;

    public ItemTable tbl;

    void Start()
    {
    }

    void Update()
    {
    }

    public void UpdatePlayerUI(PlayerPartsTable tbl)
    {
        // PlayerPartsTable can be stored in the ItemTable field, so the field's declared type is
        // its base class.
        this.tbl = tbl;

        sp.atlas = Resources.Load<UIAtlas>("image/item/playerItemAtlas");
        sp.spriteName = tbl.img;
        // Only the first point badge gets a new sprite; the second keeps its prefab sprite and
        // shows gp.
        spPoint[0].sprite2D = Resources.Load<Sprite>("image/0base/point_s2");
        spPoint[0].GetComponentInChildren<UILabel>().text = "+" + tbl.cp;
        spPoint[1].GetComponentInChildren<UILabel>().text = "+" + tbl.gp;

        bool wearable = false;
        if (PDataBase.items.Contains(tbl.id))
        {
            // Worn means the item equals the id equipped in its parts slot. Child 3's label
            // repeats the same take-off or put-on text.
            if (PDataBase.parts[tbl.parts] == tbl.id)
            {
                pt.UpdateUI(ItemState.wearing,
                    StringTable.GetMent(StringTableType.offStuff, 0));
                transform.GetChild(3).GetChild(0).GetComponent<UILabel>().text =
                    StringTable.GetMent(StringTableType.offStuff, 0);
            }
            else
            {
                wearable = true;
                pt.UpdateUI(ItemState.wearable,
                    StringTable.GetMent(StringTableType.onStuff, 0));
                transform.GetChild(3).GetChild(0).GetComponent<UILabel>().text =
                    StringTable.GetMent(StringTableType.onStuff, 0);
            }
        }
        else if (tbl.setId == 24 || tbl.setId == 29)
        {
            transform.GetChild(3).GetChild(0).GetComponent<UILabel>().text =
                        StringTable.GetMent(StringTableType.premium, 0);
        }
        else
        {
            pt.UpdateUI(ItemState.buyable, tbl.priceValue);
        }

        // Set 24 shows children 1 and 3, set 29 shows only child 3, and any other set shows
        // children 1 and 2.
        if (tbl.setId == 24)
        {
            transform.GetChild(1).gameObject.SetActive(true);
            transform.GetChild(2).gameObject.SetActive(false);
            transform.GetChild(3).gameObject.SetActive(true);
        }
        else if (tbl.setId == 29)
        {
            transform.GetChild(1).gameObject.SetActive(false);
            transform.GetChild(2).gameObject.SetActive(false);
            transform.GetChild(3).gameObject.SetActive(true);
        }
        else
        {
            transform.GetChild(1).gameObject.SetActive(true);
            transform.GetChild(2).gameObject.SetActive(true);
            transform.GetChild(3).gameObject.SetActive(false);
        }

        // Owned and not worn uses box_item1, worn uses box_item2, and unowned uses box_item1.
        if (PDataBase.items.Contains(tbl.id))
        {
            GetComponent<UIButton>().normalSprite2D = wearable ?
                Resources.Load<Sprite>("image/0base/box_item1") :
                Resources.Load<Sprite>("image/0base/box_item2");
        }
        else
        {
            GetComponent<UIButton>().normalSprite2D = Resources.Load<Sprite>("image/0base/box_item1");
        }
    }

    public void UpdateBoyUI(BoyItemTable tbl)
    {
        this.tbl = tbl;

        // Same layout as the player version, but with the character atlas and an fp badge.
        sp.atlas = Resources.Load<UIAtlas>("image/item/boyItemAtlas");
        sp.spriteName = tbl.img;
        spPoint[0].sprite2D = Resources.Load<Sprite>("image/0base/point_s3");
        spPoint[0].GetComponentInChildren<UILabel>().text = "+" + tbl.fp;
        spPoint[1].GetComponentInChildren<UILabel>().text = "+" + tbl.gp;

        bool wearable = false;

        if (PDataBase.items.Contains(tbl.id))
        {
            // Type 2 is checked against slot 1 of that character's items, and any other type
            // against slot 0.
            if (PData.ChrItem[tbl.boyIdx][tbl.type == 2 ? 1 : 0] == tbl.id)
            {
                pt.UpdateUI(ItemState.wearing,
                    StringTable.GetMent(StringTableType.offStuff, 0));
            }
            else
            {
                wearable = true;
                pt.UpdateUI(ItemState.wearable,
                    StringTable.GetMent(StringTableType.onStuff, 0));
            }
        }
        else
        {
            pt.UpdateUI(ItemState.buyable, tbl.priceValue);
        }

        if (PDataBase.items.Contains(tbl.id))
        {
            GetComponent<UIButton>().normalSprite2D = wearable ?
                Resources.Load<Sprite>("image/0base/box_item1") :
                Resources.Load<Sprite>("image/0base/box_item2");
        }
        else
        {
            // There is no premium branch or child visibility step here, so children 1 to 3 keep
            // whatever state they already had.
            GetComponent<UIButton>().normalSprite2D = Resources.Load<Sprite>("image/0base/box_item1");
        }
    }
}
