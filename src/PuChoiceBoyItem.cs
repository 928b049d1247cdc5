/*
 * Switches the button's normal sprite between two names as its toggle is turned on or off.
 */
using UnityEngine;

public class PuChoiceBoyItem : MonoBehaviour
{
	public void OnValueChange()
	{
		GetComponent<UIButton>().normalSprite = !UIToggle.current.value ? "box_p6_1_1" : "box_p6_1_2"; 
	}
}
