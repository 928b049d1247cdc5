/*
 * Fills each item of the grid at child 2, child 1 with pu_content_txt entry i and the same
 * GoldEventReward amount, on every enable.
 */
using UnityEngine;

public class PuEvent : MonoBehaviour
{
	void OnEnable()
	{
		UpdateUI();
	}

	public void UpdateUI()
	{
		ViewEventData();
    }
	void ViewEventData()
	{
		UIGrid goldGrid = gameObject.transform.GetChild(2).GetChild(1).GetComponent<UIGrid>();
		for (int i=0; i<goldGrid.transform.childCount; i++)
		{
			// The grid's child count decides how many pu_content_txt entries are read.
			goldGrid.transform.GetChild(i).GetChild(1).GetComponent<UILabel>().text = string.Format("{0}{1}",Constants.colorPreset[3],
			                                                                                        XMLTable.StringTable.GetMent(Enums.StringTableType.pu_content_txt,i));
			goldGrid.transform.GetChild(i).GetChild(2).GetChild(1).GetComponent<UILabel>().text = string.Format("+{0}",Constants.GoldEventReward);
		}
	}
}
