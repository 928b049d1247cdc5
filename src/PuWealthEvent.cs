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
	/// Slot i maps to a WealthEvent index: 0 to kkoYellow, 1 to sub_youtube, 2 to sub_facebook. Any
	/// extra slot falls back to index 0, rec_kkoTalk.
	/// </summary>
	public void UpdateUI()
	{
		for(int i=0 ; i < goClearEvent.Length; ++i)
		{
			int temp = 0;
			switch(i)
			{
			case 0:
				temp = 3;
				break;
			case 1:
				temp = 7;
				break;
			case 2:
				temp = 4;
				break;
			}
			if( PDataBase.isClearWealthEvent[temp] )
			{	
				goClearEvent[i].SetActive(true);
				// Hides the parent's fourth child (index 3); the parent must have at least four
				// children. Nothing here shows the marker again.
				goClearEvent[i].transform.parent.GetChild(3).gameObject.SetActive(false);
			}
		}
	}
}
