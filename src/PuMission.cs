/*
 * Fills a mission popup each time it is enabled, using PDataBase progress and the target and
 * reward rows in Constants. It sets a tip label, a grid of regular missions and a grid of daily
 * missions. Grid child i reads row i of its table and is cast to the matching enum. Every label is
 * found by child index, so reordering the children under child 1 breaks the lookups. Both Update
 * methods are public and can be called again while the popup stays open.
 */
using UnityEngine;
using static Enums;

using XMLTable;


public class PuMission : MonoBehaviour 
{
    public GameObject adFreeObj;		// 광고 제거, 광고 보기 오브젝트

    void OnEnable()
	{
        transform.GetChild(1).GetChild(1).GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.lobby_puMission_tip);

        UpdateMissionData();
        UpdateDailyMissionData();

        AdViewChange(true);
    }

    private void AdViewChange(bool flag)
    {
        adFreeObj.SetActive(flag); 
    }

    public void UpdateMissionData()
    {
        GameObject grid = transform.GetChild(1).GetChild(2).gameObject;

        int clearCnt = 0;

        for (int i = 0; i < grid.transform.childCount; i++)
        {
            grid.transform.GetChild(i).GetChild(1).GetComponent<UILabel>().text = string.Format("+{0}", Constants.missionDatas[i, 2]);

            string str = string.Empty;

            // Rows 1 and 5 show only their title, with no current/target progress text.
            if (i == 1 || i == 5)
            {
                str = Constants.missionDatas[i, 0];
            }
            else
            {
                str = string.Format("{0}\n({1}/{2})", Constants.missionDatas[i, 0], PDataBase.mission[(Enums.MissionType)i], Constants.missionDatas[i, 1]);
            }

            grid.transform.GetChild(i).GetChild(2).GetComponent<UILabel>().text = str;

            // Column 1 holds the target as a string and is parsed on every pass. For example,
            // progress 3 against "5" stays uncleared, while 5 or more shows the clear mark at
            // child 3. Marks are only switched on here, never off.
            if (PDataBase.mission[(Enums.MissionType)i] >= int.Parse(Constants.missionDatas[i, 1]))
            {
                clearCnt++;
                grid.transform.GetChild(i).GetChild(3).gameObject.SetActive(true);
            }
        }

        // With nine or more cleared rows, child 3 of the panel is shown.
        if (clearCnt >= 9)
        {
            transform.GetChild(1).GetChild(3).gameObject.SetActive(true);
        }
    }

    public void UpdateDailyMissionData()
    {
        GameObject grid = transform.GetChild(1).GetChild(4).gameObject;

        for (int i = 0; i < grid.transform.childCount; i++)
        {
            // The format gives the current daily count its own NGUI color tag, e.g. "title (2/3)"
            // with the 2 colored.
            grid.transform.GetChild(i).GetChild(2).GetComponent<UILabel>().text = string.Format("{0} ([81e6cd]{1}[-]/{2})", Constants.dailyMissionDatas[i, 0], PDataBase.dailyMission[(Enums.DailyMissionType)i], Constants.dailyMissionDatas[i, 1]);
            grid.transform.GetChild(i).GetChild(1).GetChild(1).GetComponent<UILabel>().text = string.Format("+{0}", Constants.dailyMissionDatas[i, 2]);

            // Completed daily rows hide the reward (child 1) and the text (child 2) and show child
            // 3. Other rows get the opposite state, so each row ends in a definite state whichever
            // way it was before.
            if (PDataBase.dailyMission[(Enums.DailyMissionType)i] >= int.Parse(Constants.dailyMissionDatas[i, 1]))
            {
                grid.transform.GetChild(i).GetChild(1).gameObject.SetActive(false);
                grid.transform.GetChild(i).GetChild(2).gameObject.SetActive(false);
                grid.transform.GetChild(i).GetChild(3).gameObject.SetActive(true);
            }
            else
            {
                grid.transform.GetChild(i).GetChild(1).gameObject.SetActive(true);
                grid.transform.GetChild(i).GetChild(2).gameObject.SetActive(true);
                grid.transform.GetChild(i).GetChild(3).gameObject.SetActive(false);
            }
        }
    }
}
