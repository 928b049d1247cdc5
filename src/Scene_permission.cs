/*
 * Runs the permission screen: the agreement popup is shown on request, NextScene requests the
 * permission and, after half a second, always moves to the intro scene. GoPrivacy opens the terms
 * page in the system language.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FenbeNia;

public class Scene_permission : MonoBehaviour {

    public GameObject agreementObj;

    public void OpenPopup(){
        this.agreementObj.SetActive(true);
    }

    public void NextScene(){
        StartCoroutine(DelayNextScene());
    }

    IEnumerator DelayNextScene(){
        Day7AdPlugin.AndroidInterface.requestPermission();
        yield return new WaitForSeconds(0.5f);
        // This line runs whatever the result of the permission request.
        UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.intro, UIManager.Scene.none);
    }
	
	public void GoPrivacy(){
		string lang = Day7ADLib.Instance.GetLanguageCode(Application.systemLanguage);
		Application.OpenURL("http://admin.adprovider.example/provision/provision.php?lang="+lang);
	}

}
