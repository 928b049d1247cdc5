/*
 * Fills this object's label from the charge table, choosing the field by the object's name and the
 * row as the idx-th entry whose chargeType matches type.
 */
using UnityEngine;
using System.Linq;
using FenbeNia;
using XMLTable;

public class SetCharge : MonoBehaviour
{
	public WealthInfo.Type type;
	public int idx;
	
	void Start ()
	{
		// Price fields are parsed as integers and shown with group separators, so 12000 becomes
		// 12,000 in an English culture; an idx past the matching rows or a non-numeric value
		// throws.
		if(name == "price")
			GetComponent<UILabel>().text = int.Parse(XMLTableManager.chargeTable.Where(t=>t.chargeType == (int)type).ElementAt(idx).priceValue).ToString("n0");
		if (name == "priceDisplay")
			GetComponent<UILabel>().text = int.Parse(XMLTableManager.chargeTable.Where(t => t.chargeType == (int)type).ElementAt(idx).priceDisplay).ToString("n0");
		else if(name == "value")
			GetComponent<UILabel>().text = XMLTableManager.chargeTable.Where(t=>t.chargeType == (int)type).ElementAt(idx).chargeDisplay;
		else if(name == "desc")
			GetComponent<UILabel>().text = XMLTableManager.chargeTable.Where(t=>t.chargeType == (int)type).ElementAt(idx).desc0;
		else if(name == "desc1")
			GetComponent<UILabel>().text = XMLTableManager.chargeTable.Where(t=>t.chargeType == (int)type).ElementAt(idx).Desc[1];
	}

	void Update()
	{
	}
}
