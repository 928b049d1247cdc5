/*
 * Shows only the daily video counter, refreshed on every enable. Once today's count reaches the
 * limit in row 1 of dailyMissionDatas, the play button (child 3) is swapped for child 4.
 */
using UnityEngine;

public class PuChargeInduce : MonoBehaviour
{
	void OnEnable()
	{
		UpdateUI();
	}

	public void UpdateUI()
	{
		UpdateVideoAD();
    }

	#region 무료충전소 비디오보기
	public void UpdateVideoAD()
	{
		// The NGUI color tag wraps only the current count. For example, 2 of 5 reads "Play (2/5)",
		// with the 2 colored.
		transform.GetChild(1).GetChild(2).GetChild(3).GetChild(1).GetComponent<UILabel>().text = string.Format("Play ([81E6CD]{0}[-]/{1})",PDataBase.dailyMission[Enums.DailyMissionType.video],Constants.dailyMissionDatas[1,1]);
		// Same check as PuCharge.UpdateVideoAD, including parsing the limit as an int.
		if(PDataBase.dailyMission[Enums.DailyMissionType.video] >= int.Parse(Constants.dailyMissionDatas[1,1]))
		{
			transform.GetChild(1).GetChild(2).GetChild(3).gameObject.SetActive(false);
			transform.GetChild(1).GetChild(2).GetChild(4).gameObject.SetActive(true);
		}
		else
		{
			transform.GetChild(1).GetChild(2).GetChild(3).gameObject.SetActive(true);
			transform.GetChild(1).GetChild(2).GetChild(4).gameObject.SetActive(false);
		}
	}
	#endregion
}
