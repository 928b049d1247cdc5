/*
 * Keeps the top panel's social-event buttons current. On enable and on app resume it hides the
 * badge (child 0) of each event already cleared. On enable it also shows children 1 to 4.
 */
using UnityEngine;

public class PanelTopUI : MonoBehaviour 
{
	void Start () 
	{
	}

	void OnEnable()
	{
		UpdateBtnUI();
		AdViewChange(true);
	}

	/// <summary>
	/// Runs when the app resumes, so events cleared while paused are reflected.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(!pause)
		{
			UpdateBtnUI();
		}
	}

	void AdViewChange(bool flag)
	{
		transform.GetChild(1).gameObject.SetActive(flag);
		transform.GetChild(2).gameObject.SetActive(flag);
		transform.GetChild(3).gameObject.SetActive(flag);
		transform.GetChild(4).gameObject.SetActive(flag);
	}

	public GameObject[] goClearEvent;
	public void UpdateBtnUI()
	{
		// Slots 0 to 3 map to the YouTube, Instagram, Twitter and Facebook events; any later slot
		// keeps idx 0.
		for(int i=0;i<goClearEvent.Length;i++)
		{
			int idx =0;
			switch(i)
			{
				case 0:
				idx = (int)Enums.WealthEvent.sub_youtube;
				break;
				case 1:
				idx = (int)Enums.WealthEvent.sub_instagram;
				break;
				case 2:
				idx = (int)Enums.WealthEvent.sub_twitter;
				break;
				case 3:
				idx = (int)Enums.WealthEvent.sub_facebook;
				break;
			}
			if(PDataBase.isClearWealthEvent[idx])
			{
				// Only hides the badge and never shows it again, so a cleared state stays visible
				// until the object is rebuilt.
				goClearEvent[i].transform.GetChild(0).gameObject.SetActive(false);
			}
		}
	}
}
