/*
 * Both buttons, matched by object name, call UIManager.ClosePu; the confirm button then calls
 * ReviewDel(null).
 */
using UnityEngine;

public class Scene_lobbyClickEvent : EventManager
{
	public override void OnClick(GameObject gui)
	{
		if (gui.name == "reviewClose")
		{
			UIManager.ClosePu();
		}
		else if (gui.name == "puReviewOk")
		{
			UIManager.ClosePu();
			UIManager.Instance.ReviewDel(null);
		}
	}
}
