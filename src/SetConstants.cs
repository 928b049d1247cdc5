/*
 * Shows the first constant of the chosen reward type on this label, prefixed with a plus sign.
 */
using UnityEngine;
using FenbeNia;
using XMLTable;

public class SetConstants : MonoBehaviour
{
	public XMLTable.ConstantsTable.Type reward;

	void Start ()
	{
		GetComponent<UILabel>().text = string.Format("+{0}", ConstantsTable.GetTable(reward, 0).valueDisplay);
	}

	void Update()
	{
	}
}
