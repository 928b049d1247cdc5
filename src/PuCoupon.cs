/*
 * A coupon entry popup. It listens to CouponManager only while enabled. CheckCoupon normalizes the
 * typed code and sends it. Each reward returned is passed to UIManager, and known error codes
 * become localized notices.
 */
using UnityEngine;

using SA.Common.Pattern;
using FenbeNia;

public class PuCoupon : MonoBehaviour
{
	public UIInput mInputText;

	void OnEnable()
	{
		// Paired with the removals in OnDisable, so a hidden popup gets no callbacks and
		// re-enabling does not add the handlers twice.
		Singleton<CouponManager>.Instance.OnReward += CouponReward;
		Singleton<CouponManager>.Instance.OnFailed += CouponFail;
		
		mInputText.value = string.Empty;
		mInputText.RemoveFocus();
	}
	
	void OnDisable()
	{
		Singleton<CouponManager>.Instance.OnReward -= CouponReward;
		Singleton<CouponManager>.Instance.OnFailed -= CouponFail;
	}
	
	void CouponReward(CouponServerData.Reward[] rewards)
	{
		mInputText.value = string.Empty;
		mInputText.RemoveFocus();
		for(int i = 0 ; i < rewards.Length ; ++i)
		{
			UIManager.CouponReward(rewards[i]);
		}
	}
	
	void CouponFail(string errorCode, string errorMessage)
	{
		string failMessage = string.Empty;
		// Known codes map to message indices 0 to 5. "CTBU" and any unknown code leave failMessage
		// empty, so no notice is shown.
		if("NUC".Equals(errorCode))
		{
			failMessage = XMLTable.StringTable.GetMent(Enums.StringTableType.coupon_fail_message, 0);
		}
		else if("CUBU".Equals(errorCode))
		{
			failMessage = XMLTable.StringTable.GetMent(Enums.StringTableType.coupon_fail_message, 1);
		}
		else if("CUA".Equals(errorCode))
		{
			failMessage = XMLTable.StringTable.GetMent(Enums.StringTableType.coupon_fail_message, 2);
		}
		else if("CTBU".Equals(errorCode))
		{
		}
		else if("CEA".Equals(errorCode))
		{
			failMessage = XMLTable.StringTable.GetMent(Enums.StringTableType.coupon_fail_message, 3);
		}
		else if("IC".Equals(errorCode))
		{
			failMessage = XMLTable.StringTable.GetMent(Enums.StringTableType.coupon_fail_message, 4);
		}
		else if("N".Equals(errorCode))
		{
			failMessage = XMLTable.StringTable.GetMent(Enums.StringTableType.coupon_fail_message, 5);
		}
		
		if(false == string.Empty.Equals(failMessage))
		{
			PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(failMessage);
		}
	}
	
	public void CheckCoupon()
	{
		if(false == string.Empty.Equals(mInputText.value))
		{
			// The code is uppercased and stripped of dashes, then dashes are put back after the
			// first two groups of four. Example: "abcd-efgh-ij12" becomes "ABCD-EFGH-IJ12" and
			// "abc12" becomes "ABC1-2". Everything past eight characters stays in the third group.
			string code = mInputText.value.ToUpper().Replace("-", string.Empty);
			string couponNumber = string.Empty;
			if(code.Length > 8)
			{
				couponNumber = code.Substring(0, 4) + "-" + code.Substring(4, 4) + "-" + code.Substring(8, code.Length - 8);
			}
			else if(code.Length > 4)
			{
				couponNumber = code.Substring(0, 4) + "-" + code.Substring(4, code.Length - 4);
			}
			else
			{
				couponNumber = code;
			}
			
			Singleton<CouponManager>.Instance.CouponCheck(couponNumber);
		}
		else
		{
			// Empty input is not sent. It shows message 6 instead.
			PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(XMLTable.StringTable.GetMent(Enums.StringTableType.coupon_fail_message, 6));
		}
	}
}
