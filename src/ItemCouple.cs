/*
 * Shows one of the lobby character's two couple items with its image, name and price tag. The tag
 * and button sprite reflect whether the item is unowned, owned, or worn in slot 0. OnEnable picks
 * the item from the object's name unless it already shows the lobby character's item or is a
 * clone. Cloned copies are filled through UpdateUI and can be made inert with DisableBtn.
 */
using static Enums;
using System.Linq;
using UnityEngine;
using XMLTable;
using FenbeNia;

public class ItemCouple : MonoBehaviour
{
    public UI2DSprite sp2d;
    public UILabel lbl;
    public UI_PriceTag pt;

    public BoyItemTable tbl;

    public void OnEnable()
    {
        // && binds tighter than ||, so this skips when the item already belongs to the lobby
        // character, or whenever the object is a clone.
        if (tbl != null && tbl.boyIdx == PData.LobbyIdx || name.Contains("Clone"))
        {
            return;
        }

        // A name suffix of 0 picks couple0; any other number picks couple1. Single throws unless
        // exactly one row matches.
        int idx = name.StringRemove0UptoWord("itemCouple");
        UpdateUI(
            TableBase.GetTable<BoyItemTable>(Table.boyItem).Single(t => t.boyIdx == PData.LobbyIdx &&
                t.type == (idx == 0 ? (int)BoyItemType.couple0 : (int)BoyItemType.couple1)));
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Passing null redraws the item already stored in tbl.
    /// </summary>
    public void UpdateUI(BoyItemTable _tbl = null)
    {
        if (_tbl != null)
        {
            tbl = _tbl;
        }

        sp2d.sprite2D = Resources.Load<Sprite>("image/item/" + tbl.img);
        lbl.text = tbl.name;

        bool wearable = false;
        if (PDataBase.items.Contains(tbl.id))
        {
            // An item counts as worn only when it sits in slot 0 of that character's items.
            if (PData.ChrItem[tbl.boyIdx][0] == tbl.id)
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
            pt.UpdateUI(ItemState.buyable,
                tbl.priceValue);
        }

        // Owned but not worn shows box_couple1, worn shows box_couple2, and unowned shows
        // box_couple1.
        if (PDataBase.items.Contains(tbl.id))
        {
            GetComponent<UIButton>().normalSprite = wearable ? "box_couple1" : "box_couple2";
        }
        else
        {
            GetComponent<UIButton>().normalSprite = "box_couple1";
        }
    }

    public void DisableBtn()
    {
        GetComponent<UIButton>().enabled = false;
        GetComponent<BoxCollider>().enabled = false;
    }
}
