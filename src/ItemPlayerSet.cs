/*
 * Fills a player item-set card with its icon, name, point text and current and before-discount
 * prices, and chooses between two child objects.
 */
using UnityEngine;

public class ItemPlayerSet : MonoBehaviour 
{
    public UISprite[] sp;
    public UILabel[] lbl;

    public UI_PriceTag pt;

    public void UpdateUI(XMLTable.PlayerPartsTable tbl)
    {
        sp[0].spriteName = tbl.img;
        lbl[0].text = tbl.name;
        lbl[1].text = tbl.CpGpDisplay;

        pt.lbl[0].text = tbl.priceValue;
        pt.lbl[1].text = tbl.priceValueBeforeDown;

        // Id 24 or type 5 shows child 5 instead of child 4. This checks tbl.id, while ItemLobby
        // checks setId.
        if (tbl.id == 24 || tbl.type == 5)
        {
            transform.GetChild(4).gameObject.SetActive(false);
            transform.GetChild(5).gameObject.SetActive(true);
        }
        else
        {
            transform.GetChild(4).gameObject.SetActive(true);
            transform.GetChild(5).gameObject.SetActive(false);
        }
    }
}
