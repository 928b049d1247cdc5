/*
 * Runs the logo screen: Start calls Init, which starts GoMain to show go, play a voice clip and
 * then replace this scene with the permission scene if the permission check fails, or with the
 * intro scene otherwise. A second chain, BrandCoverAni then LoadIntro then IntroAni then LoadMain,
 * starts each coroutine when the one before it finishes and ends by fading in and setting up the
 * main scene.
 */
using UnityEngine;
using System.Collections;

public class Scene_logo : MonoBehaviour
{
    private enum State
    {
        Main,
        Map,
    }

    State state;
    int idx = 0;

    public GameObject pnlBrandCover;
    public GameObject go;

    void Start()
    {
        Init();
        InitUI();
    }

    private void Init()
    {
        StartCoroutine(GoMain());
    }

    IEnumerator BrandCoverAni()
    {
        yield return new WaitForSeconds(4f);
        StartCoroutine(LoadIntro());
    }

    IEnumerator LoadIntro()
    {
        yield return null; // 인트로가 없는 버전
        StartCoroutine(IntroAni());
    }

    IEnumerator IntroAni()
    {
        yield return new WaitForSeconds(4f);
        StartCoroutine(LoadMain());
    }

    IEnumerator LoadMain()
    {
        // The wait is the value AniFadeIn returns minus 0.1 seconds, so go is hidden just before
        // the fade ends; a return of 2 gives 1.9 seconds.
        yield return new WaitForSeconds(FenbeNia.UIFramework.Instance.AniFadeIn(false, 2f) - 0.1f);
        go.SetActive(false);
        UIManager.Instance.InitSceneMain();
    }

    IEnumerator GoMain()
    {
        yield return new WaitForSeconds(1f);
        go.SetActive(true);

        int[] arr = { 1, 2, 3, 4, 5, 6 };
        // The clip name uses the value GetRndValue gives for the array 1 to 6; a value of 3 gives
        // basic_voice_3.
        UIManager.Instance.AudioPlay(string.Format("basic_voice_{0}", FenbeNia.Lumi.GetRndValue(arr)),0);

        yield return new WaitForSeconds(3f);

        // This runs about four seconds after Start, after the one-second and three-second waits.
        if (!Day7AdPlugin.AndroidInterface.checkPermission()){
			UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.permission, UIManager.Scene.none);
		}else{
			UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.intro, UIManager.Scene.none);
		};
	}

    void InitUI()
    {

    }

    void OnClick(GameObject gui)
    {
        Debug.Log("gui.name : " + gui.name);

        if (gui.name == string.Empty)
            return;

        if (gui.name == "brandCover")
        {
            
        }
        else if (gui.name == "intro")
        {
            UIManager.Instance.InitSceneMain();
        }
        else if (gui.name == string.Empty)
        {

        }
        else if (gui.name.Contains("asdf"))
        {
   
        }
    }

    void OnDragOver(GameObject gui)
    {
        Debug.Log("gui.name : " + gui.name);
        if (gui.name == string.Empty)
        {

        }
    }
}
