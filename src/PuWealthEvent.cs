using UnityEngine;

public class PuWealthEvent : MonoBehaviour {

	public GameObject[] goClearEvent;

	/// <summary>
	/// UpdateUI runs again on resume because event state may change while the app is in the
	/// background.
	/// </summary>
	void OnEnable(){
		UpdateUI();
	}

	void OnApplicationPause (bool pause)
	{
		if( !pause )
			UpdateUI();
	}

	/// <summary>
	/// Slot i maps to a WealthEvent index: 0 to rec_twitter, 1 to kkoYellow, 2 to sub_kkoStory. Any
	/// extra slot falls back to index 0, rec_kkoTalk.
	/// </summary>
	public void UpdateUI()
	{
		for(int i=0 ; i < goClearEvent.Length; ++i)
		{
			int eventIdx = 0;
			switch(i)
			{
			case 0:
				eventIdx = (int)Enums.WealthEvent.rec_twitter;
				break;
			case 1:
				eventIdx = (int)Enums.WealthEvent.kkoYellow;
				break;
			case 2:
				eventIdx = (int)Enums.WealthEvent.sub_kkoStory;
				break;
			}
			if( PDataBase.isClearWealthEvent[eventIdx] )
			{	
				goClearEvent[i].SetActive(true);
				// Hides the parent's fourth child (index 3); the parent must have at least four
				// children. Nothing here shows the marker again.
				goClearEvent[i].transform.parent.GetChild(3).gameObject.SetActive(false);
			}
		}
	}
}
