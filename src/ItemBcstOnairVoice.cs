/*
 * Shows one character's broadcast-story voice item for the current episode, marked owned or
 * buyable. Start reads the character index from the object's name and sets the name label.
 * UpdateUi then picks the voice that matches the episode and sets the price tag.
 */
using static Enums;
using System.Linq;
using UnityEngine;
using XMLTable;
using FenbeNia;

public class ItemBcstOnairVoice : MonoBehaviour
{
    int idx = 0;

    public UI_PriceTag pt;

    void Start()
    {
        idx = name.StringRemove0UptoWord("bcstOnairVoiceItem");
        transform.Find("lblName").GetComponent<UILabel>().text = PData.boy[idx].tbl.nameKo;
        UpdateUi();
    }

    public void UpdateUi()
    {
        var allList = TableBase.GetTable<VoiceTable>(Table.voice)
            .Where(t => t.type == (int)VoiceTable.Type.bcstStory && t.boyIdx == idx);
        // GetArrayIdx maps the current episode to a position in this array. That position selects
        // which of the character's bcstStory voices, in table order, this item shows.
        int[] chIdx = { 1, 4, 8, 13, 18, 22 };
        var tbl = allList.ElementAt(chIdx.GetArrayIdx(PData.CurEpisode));

        // Both branches show the price from item table entry 0 of type bcstStory. Owning the voice
        // also hides child 0 and shows the price tag's child 1.
        if (PDataBase.items.Contains(tbl.id))
        {
            transform.GetChild(0).gameObject.SetActive(false);
            pt.UpdateUI(ItemState.holding, XMLTable.ItemTable.GetItemInfo(ItemTable.Type.bcstStory, 0).priceValue);
            pt.transform.GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            pt.UpdateUI(ItemState.buyable, XMLTable.ItemTable.GetItemInfo(ItemTable.Type.bcstStory, 0).priceValue);
        }
    }
}
