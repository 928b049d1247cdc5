/*
 * A popup that loads cloud save data or starts a new game. SetStringData must supply the data
 * before the buttons are used. OnDisable clears it. The load and new-game buttons set LoginFlag to
 * 1 and replace the scene with main. The "Later" buttons apply or overwrite the save and close
 * popup layer 1 without changing scene.
 */
using UnityEngine;

using SA.Common.Pattern;
using FenbeNia;

public class PuCloudLoad : MonoBehaviour
{
	private string stringData;

	void OnDisable()
	{
		stringData = null;
	}
	public void SetStringData(string stringData)
	{
		this.stringData = stringData;
	}

	public void GoNewGame()
	{
		PDataBase.LoginFlag = 1;
		UIManager.LoadLevel (BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.main, UIManager.Scene.none, null);
	}

	public void CloudLoadData()
	{
		if (stringData == null)
		{
			// With no data, a failure popup is opened and its label is set to the login-fail text.
			// No scene change happens.
			GameObject g = UIManager.OpenPu("prefab/Panel_puCloudOk",null,1).transform.GetChild(0).gameObject;
			
			g.transform.GetChild(1).GetChild(1).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.main_login_fail,0);
		}
		else
		{
			Singleton<CloudDataManager>.Instance.SetCloudAllData(stringData);
			PDataBase.LoginFlag = 1;
			UIManager.LoadLevel (BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.main, UIManager.Scene.none, null);
		}
	}

	public void LaterCloudLoadData()
	{
		Singleton<CloudDataManager>.Instance.SetCloudAllData(stringData);
		PDataBase.LoginFlag = 1;
		UIManager.ClosePu(1);
	}

	public void LaterCloudOverwriteData()
	{
		// Here the cloud save is triggered instead of applying stringData.
		Singleton<CloudDataManager>.Instance.TryCloudSave();
		PDataBase.LoginFlag = 1;
		UIManager.ClosePu(1);
	}

	public void CloseThisPopup()
	{
		UIManager.ClosePu(1);
	}
}
