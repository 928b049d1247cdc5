/*
 * Shows one character as a selectable choice entry, and swaps the button sprite when its toggle
 * changes.
 */
using static Enums;
using UnityEngine;
using XMLTable;
using FenbeNia;

public class ItemBoyChoice : MonoBehaviour 
{
    public int idx;
    public UI2DSprite sp2d;
    public UILabel[] lbl;

    void Start()
    {
    }

    void Update()
    {
    }

    public void UpdateUI(BoyTable tbl)
    {
        idx = tbl.idx;
        sp2d.sprite2D = Resources.Load<Sprite>("image/char/" + tbl.imgBustLobby);
        lbl[0].text = tbl.nameKo;
        lbl[1].text = StringTable.GetMent(StringTableType.lobby_puBoyChoice, 0);
    }

    public void OnValueChange()
    {
        // UIToggle.current is the toggle whose change fired this call: on shows box_p6_1_2, off
        // shows box_p6_1_1.
        GetComponent<UIButton>().normalSprite = UIToggle.current.value ?
            "box_p6_1_2" : "box_p6_1_1";
    }
}
