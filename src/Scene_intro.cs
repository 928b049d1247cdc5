/*
 * Plays a random intro voice, then either shows the login panel or goes straight to the main
 * scene. The choice depends on PDataBase.LoginFlag. The guest button opens a confirmation panel.
 * Each of the two provider buttons signs in through CloudSaveManager. Confirming guest play stores
 * a guest flag and loads the main scene.
 */
using System.Collections;
using UnityEngine;
using FenbeNia;

public class Scene_intro : MonoBehaviour
{
    public GameObject loginPanel;
    public GameObject guestAlertPanel;
    public GameObject[] loginBtns;

    // Use this for initialization
    void Start()
    {
        Init();
        InitUI();
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void Init()
    {
    }
    void InitUI()
    {
        StartCoroutine(DelayView());
    }

    IEnumerator DelayView() {
        // The 1 s wait before the voice and the 1 s wait after it frame the voice line, whose own
        // length comes from UIManager.GetAudioItemLength.
        yield return new WaitForSeconds(1.0f);

        int[] arr = new int[6] { 1,2,3,4,5,6 };
        // Builds a clip name of the form "intro_voice_N" from the value Lumi.GetRndValue returns
        // for arr.
        string voiceName = string.Format("intro_voice_{0}", Lumi.GetRndValue(arr));
        PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay(voiceName, 0.0f, true);
        yield return new WaitForSeconds(UIManager.GetAudioItemLength(voiceName));


        yield return new WaitForSeconds(1.0f);
        // Only a flag of 0 shows the login panel; any other stored value skips it and replaces the
        // scene with main.
        if (PDataBase.LoginFlag == 0)
        {
            loginPanel.SetActive(true);
            guestAlertPanel.SetActive(false);
            loginBtns[0].SetActive(true);
            loginBtns[1].SetActive(false);
        }
        else
        {
            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.main, UIManager.Scene.none);
        }
    }

    public void OnClick(GameObject gui)
    {
        if (gui == null)
        {
            return;
        }
        else if (gui.name == "")
        {
        }
        else if (gui.name == "guest")
        {
            loginPanel.SetActive(false);
            guestAlertPanel.SetActive(true);
            // Turns on the object at child 2, then child 1, inside the guest alert panel.
            guestAlertPanel.transform.GetChild(2).GetChild(1).gameObject.SetActive(true);
        }
        else if (gui.name == "google")
        {
            // Any existing session is logged out first, so each provider button starts a new
            // login.
            if (Singleton<CloudSaveManager>.Instance.IsLogin())
            {
                Singleton<CloudSaveManager>.Instance.Logout();
            }
            CloudDataManager.settingPopupFlag = false;
            Singleton<CloudSaveManager>.Instance.Login();
            PrinoToSingletonNewGameObject<UIManager>.Instance.ShowLoadingProgress(true);
        } else if (gui.name == "apple") {
            if (Singleton<CloudSaveManager>.Instance.IsLogin())
            {
                Singleton<CloudSaveManager>.Instance.Logout();
            }
            CloudDataManager.settingPopupFlag = false;
            Singleton<CloudSaveManager>.Instance.Login();
            PrinoToSingletonNewGameObject<UIManager>.Instance.ShowLoadingProgress(true);
        }
        else if (gui.name == "goGuest")
        {
            // Storing 2 makes the flag non-zero, so the next intro goes straight to the main
            // scene.
            PDataBase.LoginFlag = 2;
            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.main, UIManager.Scene.none);
        }
    }
}
