// Stand-in for the game's coupon server client (CouponManager) and its reward type (CouponServerData).
// Coupons come from StubData/coupons.json; codes this player has redeemed are kept in a file under
// Application.persistentDataPath. The answer arrives on the next frame through OnReward or OnFailed.
// Error codes (as PuCoupon maps them): IC = not of the XXXX-XXXX-... form, NUC = unknown code,
// CEA = expired, CUA = single-use code already redeemed, CUBU = code already redeemed by this player,
// N = the coupon list could not be read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;

public class CouponServerData
{
    public class Reward
    {
        public int compIdx;
        public int compCnt;
    }
}

public class CouponManager : MonoBehaviour
{
    public event Action<CouponServerData.Reward[]> OnReward;
    public event Action<string, string> OnFailed;

    // One row of coupons.json.
    class Coupon
    {
        public string code;
        public CouponServerData.Reward[] rewards;
        public string expires;
        public bool singleUse;
    }

    public static string CouponFilePath
    {
        get { return Path.Combine(AppContext.BaseDirectory, "StubData", "coupons.json"); }
    }

    public static string UsedFilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "coupons_used.txt"); }
    }

    public void CouponCheck(string couponNumber)
    {
        Debug.Log("[CouponManager] CouponCheck " + couponNumber);
        StartCoroutine(Answer(couponNumber));
    }

    IEnumerator Answer(string code)
    {
        yield return null;

        if (!Regex.IsMatch(code, "^[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]+$"))
        {
            Fail("IC", "Invalid coupon code");
            yield break;
        }

        Coupon[] coupons;
        try
        {
            coupons = JsonSerializer.Deserialize<Coupon[]>(File.ReadAllText(CouponFilePath),
                new JsonSerializerOptions { IncludeFields = true });
        }
        catch (Exception e)
        {
            Fail("N", "Coupon list unavailable: " + e.Message);
            yield break;
        }

        Coupon coupon = Array.Find(coupons, c => c.code == code);
        if (coupon == null)
        {
            Fail("NUC", "Unknown coupon");
            yield break;
        }

        if (DateTime.Now > DateTime.Parse(coupon.expires, CultureInfo.InvariantCulture))
        {
            Fail("CEA", "Coupon expired");
            yield break;
        }

        List<string> used = File.Exists(UsedFilePath)
            ? new List<string>(File.ReadAllLines(UsedFilePath))
            : new List<string>();
        if (used.Contains(code))
        {
            if (coupon.singleUse)
                Fail("CUA", "Coupon already used");
            else
                Fail("CUBU", "Coupon already used by this player");
            yield break;
        }

        File.AppendAllLines(UsedFilePath, new[] { code });
        if (OnReward != null)
            OnReward(coupon.rewards);
    }

    void Fail(string errorCode, string errorMessage)
    {
        Debug.Log("[CouponManager] " + errorCode + ": " + errorMessage);
        if (OnFailed != null)
            OnFailed(errorCode, errorMessage);
    }
}
