/*
 * Bridges cloud-save events to in-game popups and packs locally stored player data into a single
 * string for upload. OnEnable hooks handlers onto CloudSaveManager's static events. A successful
 * login triggers Load, and the load result opens a popup. settingPopupFlag picks which popup and
 * lets a load run again after LoginFlag is already 1. TryCloudSave coalesces calls through a
 * counter and a coroutine, then uploads only when LoginFlag is 1 and the user is logged in.
 * GetCloudAllData and SetCloudAllData convert between PlayerPrefs and the save string, position by
 * position in the order GetFields returns DataKey's fields.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FenbeNia;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace FenbeNia
{
public class CloudDataManager : SA.Common.Pattern.Singleton<CloudDataManager>
{
    
	/// <summary>
	/// The events are static, so OnDisable must remove exactly these handlers, or a disabled
	/// instance would keep receiving callbacks.
	/// </summary>
	void OnEnable ()
    {
		
		CloudSaveManager.ActionLogin += OnLogin;

		CloudSaveManager.ActionGameLoadSuccess += OnLoad;
		CloudSaveManager.ActionGameLoadFail += OnLoadFailed;
		CloudSaveManager.ActionGameLoadEmpty += OnEmptyData;
	}

    void OnDisable()
    {
        CloudSaveManager.ActionLogin -= OnLogin;

        CloudSaveManager.ActionGameLoadSuccess -= OnLoad;
        CloudSaveManager.ActionGameLoadFail -= OnLoadFailed;
        CloudSaveManager.ActionGameLoadEmpty -= OnEmptyData;
    }

    /// <summary>
    /// Static and public so other screens can request a load. When true, a login loads even with
    /// LoginFlag already 1, and the result opens the later-load popup; it is cleared after that
    /// popup, on login failure and on load failure.
    /// </summary>
    public static bool settingPopupFlag = false;    
    private void OnLogin(bool result)
    {
        Debug.Log("OnLogin");
        if (result) 
        {
			// LoginFlag 1 marks that a cloud result was already handled, so the load is not
			// repeated unless the settings ask for it.
			if(PDataBase.LoginFlag != 1 || settingPopupFlag)
				CloudSaveManager.Instance.Load();
        }
        else 
        {
            // Clears the settings request so a later login does not open the later-load popup.
            settingPopupFlag = false;
         
            var stringData = XMLTable.StringTable.GetMent(Enums.StringTableType.main_login_fail);

            var popup = (UIManager.OpenPu("prefab/Panel_puCloudOk", null, 1).transform.GetChild(0).gameObject);
            popup.transform.GetChild(1).GetChild(1).GetComponent<UILabel>().text = stringData;
            // Renames the object at child path 1, 2, 0 of the popup to loginFail, which is the
            // only change from the plain failure popup in OnLoadFailed.
            popup.transform.GetChild(1).GetChild(2).GetChild(0).gameObject.name = "loginFail";
            PrinoToSingletonNewGameObject<UIManager>.Instance.ShowLoadingProgress(false);
        }
    }
    /// <summary>
    /// In both branches the raw save string is handed to PuCloudLoad for later use, and Description
    /// fills the {0} slot of the string-table text.
    /// </summary>
    void OnLoad(string stringData, string Description, long LastModifiedTimestamp)
    {
        Debug.Log("OnLoad");
        if (!settingPopupFlag) 
        {
            
            var popup = (UIManager.OpenPu("prefab/Panel_puCloudLoad", null, 1).transform.GetChild(0).gameObject);
            popup.GetComponent<PuCloudLoad>().SetStringData(stringData);
            popup.transform.GetChild(1).GetChild(1).GetComponent<UILabel>().text = string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.main_login_data), Description);                    
        }
        else 
        {
            settingPopupFlag = false;
            var popup = (UIManager.OpenPu("prefab/Panel_puLaterCloudLoad", null, 1).transform.GetChild(0).gameObject);
            popup.GetComponent<PuCloudLoad>().SetStringData( stringData);
            popup.transform.GetChild(1).GetChild(1).GetComponent<UILabel>().text = string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.main_login_later), Description);
        }

        PrinoToSingletonNewGameObject<UIManager>.Instance.ShowLoadingProgress(false);
    }
    void OnLoadFailed()
    {
        Debug.Log("OnLoadFailed");
        settingPopupFlag = false;
        var popup = (UIManager.OpenPu("prefab/Panel_puCloudOk", null, 1).transform.GetChild(0).gameObject);
        popup.transform.GetChild(1).GetChild(1).GetComponent<UILabel>().text = XMLTable.StringTable.GetMent(Enums.StringTableType.main_login_fail);        
        PrinoToSingletonNewGameObject<UIManager>.Instance.ShowLoadingProgress(false);
	}

    /// <summary>
    /// Nothing was stored in the cloud, so LoginFlag becomes 1, which lets CloudSaveAllData upload
    /// from now on. If intro is the last scene, it is replaced by main.
    /// </summary>
    void OnEmptyData()
	{
        Debug.LogError("OnEmptyData");
        PDataBase.LoginFlag = 1;
        PrinoToSingletonNewGameObject<UIManager>.Instance.ShowLoadingProgress(false);
        if (UIManager.IsSceneAtLastIdx(UIManager.Scene.intro))
         {
            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.main);
        }
        
    }
    public void TryCloudSave()
	{
		// Each call restarts a one-second wait; saves are coalesced by DelayNum rather than by
		// cancelling earlier coroutines.
		StartCoroutine(DelayForCloudSave(1));
	}
    int DelayNum=0;
    IEnumerator DelayForCloudSave(float waitTime)
    {
        // Only the coroutine that brings the counter back to 0 saves. For example, calls at 0 s
        // and 0.5 s finish at 1.0 s with the counter at 1 (no save) and at 1.5 s with the counter
        // at 0 (one save).
        DelayNum++;
        yield return new WaitForSeconds(waitTime);
        DelayNum--;

        if (DelayNum == 0)
        {
            CloudSaveAllData();
        }
    }

    
    

    const string dataToken1 ="#dt1#";
    /// <summary>
    /// Separates entries in the save string; Regex.Split uses it as a pattern, and it holds no
    /// regex metacharacters, so it matches literally.
    /// </summary>
    const string dataToken2 ="#dt2#";
    /// <summary>
    /// Marks a DataKey whose PlayerPrefs entry is absent, so positions stay aligned on restore.
    /// </summary>
    const string nullStr = "#null#";
    private void CloudSaveAllData()
    {

        if (PDataBase.LoginFlag == 1)                              
		{
			Debug.LogError(CloudSaveManager.Instance.IsLogin());
            if (CloudSaveManager.Instance.IsLogin())
			{
                CloudSaveManager.Instance.Save( GetCloudAllData() );
            }
        }
    }

    public string GetCloudAllData()
    {
        // Instance reads of public fields on a fresh DataKey give each PlayerPrefs key name. The
        // field order here must match the order used in SetCloudAllData.
        var tags = typeof(PDataBase.DataKey).GetFields();
        var key =  new PDataBase.DataKey();
        StringBuilder sb = new StringBuilder();
        Debug.LogError("GetCloudAllData " + tags.Length);
        for (int i=0;i<tags.Length;i++)
        {
            var tag = tags[i].GetValue(key).ToString();
            // A separator goes before every entry except the first. Three fields with values a,
            // missing and c give a#dt2##null##dt2#c.
            if(i > 0)
                sb.Append(dataToken2);

            if (PlayerPrefs.HasKey(tag) == true)
            {
                var data = PlayerPrefs.GetString(tag);
				sb.Append(data);
            }
            else
            {
                sb.Append(nullStr);
            }
        }

        return sb.ToString();
    }
    /// <summary>
    /// Every DataKey entry is deleted first, so keys marked #null# or lying past the end of the
    /// data stay absent; an empty string simply clears them all.
    /// </summary>
    public void SetCloudAllData(string dataStr)
    {
        var tags = typeof(PDataBase.DataKey).GetFields();
        var key = new PDataBase.DataKey();
        for (int i=0;i<tags.Length;i++)
        {
           
            var tag = tags[i].GetValue(key).ToString();
            
            if (PlayerPrefs.HasKey(tag))
            {
                PlayerPrefs.DeleteKey(tag);
            }
        }


        if (dataStr != string.Empty)
        {
            String[] strArray = Regex.Split(dataStr,dataToken2);
			for (int i=0; i< strArray.Length ; i++) {

				// Entry i is written to field i, matching the order produced by GetCloudAllData.
				var tag = tags [i].GetValue (key).ToString ();
				if (strArray [i] != nullStr) {
                    PlayerPrefs.SetString(tag , strArray[i]) ; 
                }
            }
        }
        Debug.LogError("SetCloudAllData End!!");
		// Cases 0 to 2 map wealth slots to their ES2 keys; a stored value is parsed as ulong into
		// the in-memory wealth entry.
		for( int i=0; i<PDataBase.wealth.Length; i++ ) {
			var key0 = string.Empty;
			switch( i ) {
			case 0:key0 = PDataBase.DataKey.ES2ID_wealthInfo_value_0; break;
			case 1:key0 = PDataBase.DataKey.ES2ID_wealthInfo_value_1; break;
			case 2:key0 = PDataBase.DataKey.ES2ID_wealthInfo_value_2; break;
			}

			if( ES2.Exists( key0 ) ) {
				var val = ES2.Load<string>( key0 );
				PDataBase.wealth[i].SetValue( ulong.Parse(val) );
			}
		}


		// Rebuilds runtime state from the restored stores, then re-applies ad-free status.
		PDataBase.Init ();
		PData.InitES2 ();
		if( PDataBase.IsADFree ) 
			Day7ADLib.Instance.SetAdFree ();

    }
}
}
