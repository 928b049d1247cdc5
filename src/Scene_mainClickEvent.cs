/*
 * Routes clicks by object name to UIManager.ClosePu or to puCoupon.CheckCoupon.
 */
using UnityEngine;

public class Scene_mainClickEvent : EventManager
{
	public PuCoupon puCoupon;

	public override void OnClick(GameObject gui)
	{
		if (gui.name == "closeCoupon")
		{
			UIManager.ClosePu();
		}
		else if (gui.name == "coupon")
		{
			puCoupon.CheckCoupon();
		}
	}
}
