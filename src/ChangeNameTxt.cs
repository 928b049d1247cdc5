/*
 * Sets this object's UILabel from string table entry 17, first with two blanks on enable, then
 * through ChangeText with the values typed into two nearby UIInput fields.
 */
using static Enums;
using UnityEngine;
using XMLTable;

public class ChangeNameTxt : MonoBehaviour 
{
	void OnEnable()
	{
		gameObject.GetComponent<UILabel>().text = string.Format(StringTable.GetMent(StringTableType.pu_prologue_file,17), string.Empty, string.Empty);
	}

	public void ChangeText()
	{
		// Both inputs are reached by fixed child positions (1/1/1 and 1/1/2 under the
		// grandparent), so reordering the prefab hierarchy breaks these lookups.
		string szLastName = gameObject.transform.parent.parent.GetChild(1).GetChild(1).GetChild(1).GetComponent<UIInput>().value;
		string szFirstName = gameObject.transform.parent.parent.GetChild(1).GetChild(1).GetChild(2).GetComponent<UIInput>().value;

		gameObject.GetComponent<UILabel>().text = string.Format(StringTable.GetMent(StringTableType.pu_prologue_file,17),szLastName,szFirstName);
	}
}
