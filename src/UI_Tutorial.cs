/*
 * Walks through the rows of XMLTableManager.tutorialTable with the static idx. Each NextTutorial
 * call advances idx by one and waits on the previous row's ment_delay when it holds a number.
 * Then, by row type, it shows the speech popup, the next arrow under trStepParent, or both. The
 * static arrowIdx tracks the one visible arrow. Both indices are static, so they outlive this
 * component.
 */
using System.Collections;
using UnityEngine;
using FenbeNia;

public partial class UI_Tutorial : MonoBehaviour
{
    /// <summary>
    /// Starts at -1 so the first NextTutorial shows row 0.
    /// </summary>
    public static int idx = -1;
    private static int arrowIdx = -1;
    private State state = State.init;

    public static bool flag4toggle = false;

    public Sprite[] puTutorial_sp;
    public GameObject puTutorial_go;
    public UI2DSprite puTutorial_sp2d;
    public UILabel puTutorial_lbl;

    public Transform trStepParent;
    // Use this for initialization
    void Start()
    {
        Init();
        InitUI();
    }
    void Init()
    {
        
    }
    void InitUI()
    {
        NextTutorial();
    }
    
    public void NextTutorial() {
        StartCoroutine(_NextTutorial());
    }
    IEnumerator _NextTutorial() {
        // The current arrow is hidden before moving on, so at most one arrow is visible.
        if (arrowIdx > -1) trStepParent.GetChild(arrowIdx).gameObject.SetActive(false);
        ++idx;
        
        float delay;
        // The same ment_delay field is the popup text in OpenMentPu; the wait happens only when
        // the previous row's value parses as a float, for example "2.5" waits 2.5 s.
        if(idx >= 1 && XMLTableManager.tutorialTable != null && float.TryParse(XMLTableManager.tutorialTable[idx - 1].ment_delay, out delay)){
            yield return new WaitForSeconds(delay);   
        }
        // Fixed extra pauses: at row 28 the popup is hidden for 1 s, and row 55 waits 4 s.
        if (idx == 28) {
            puTutorial_go.SetActive(false);
            yield return new WaitForSeconds(1.0f);
        }
        else if (idx == 55) {
            yield return new WaitForSeconds(4.0f);
        }
        // A missing table ends the step here, after the waits.
        if (XMLTableManager.tutorialTable == null) yield break;
		switch (XMLTableManager.tutorialTable[idx].type)
        {
            // 멘트
            case 0:
                OpenMentPu();
                break;
            // 스탭 화살표 스탭매니저에서 자동 호출
            case 1:
                NextStep();
                break;
            // 멘트 + 스탭 화살표
            case 2:
                NextStep();
                OpenMentPu();
                break;
        }
    }
    void NextStep() {
        puTutorial_go.SetActive(false);
        // Arrows are activated in child order, so the rows of types 1 and 2 must line up with the
        // children of trStepParent.
        trStepParent.GetChild(++arrowIdx).gameObject.SetActive(true);
    }
    void OpenMentPu() {
        puTutorial_go.SetActive(true);
        // The popup's child 1 keeps x at 20 and takes its height from posY.
        puTutorial_go.transform.GetChild(1).localPosition = new Vector2(20, XMLTableManager.tutorialTable[idx].posY);
        // chr_btnName must parse as an integer index into puTutorial_sp; int.Parse throws
        // otherwise.
        puTutorial_sp2d.sprite2D = puTutorial_sp[int.Parse(XMLTableManager.tutorialTable[idx].chr_btnName)];
        puTutorial_lbl.text = XMLTableManager.tutorialTable[idx].ment_delay;
        // Fades the text from alpha 0 to 1 over 0.5 s.
        TweenAlpha.Begin(puTutorial_lbl.gameObject, 0.5f, 1, 0).from = 0;
        puTutorial_lbl.gameObject.TweenResetStart(false);
    }

    public void PrevTutorial() {
        if (arrowIdx > -1) trStepParent.GetChild(arrowIdx).gameObject.SetActive(false);
        // Going back two lets the increment in NextTutorial land one row earlier: idx 5 becomes 3,
        // then 4. arrowIdx drops by two for the same reason when the new row runs NextStep.
        idx -= 2;
        arrowIdx -= 2;
        NextTutorial();
    }
    public void EndTutorialDel(object o) {
        trStepParent.gameObject.SetActive(false);
        puTutorial_go.SetActive(false);
        // Sends a new object named "clearTutorial" through the same click handler as real buttons.
        OnClick(new GameObject("clearTutorial"));
    }

    void OnClick(GameObject gui)
    {
        if (gui.name == "")
        {
            return;
        }
        else
        {
            if (gui.name == "nextTutorial")
            {
                // The last row ends the tutorial: with 60 rows, a click at idx 59 calls
                // EndTutorialDel instead of advancing.
                if (idx >= XMLTableManager.tutorialTable.GetLength(0) - 1)
                {
                    this.EndTutorialDel(null);
                }
                else
                {
                    NextTutorial();
                }
                return;
            }
            else
            {
                if (gui.name == "clearTutorial")
                {
                    
                }
                else if (gui.name == "skipTutorial")
                {
                    EndTutorialDel(null);
                }
                else
                {
                    if (gui.name == "")
                    {
                    }
                    else
                    {
                        if (gui.name.Contains("asdf"))
                        {
                            return;
                        }
                    }
                }
            }
        }
    }
    void OnDragOver(GameObject gui)
    {
        print("gui.name : " + gui.name);
        if (gui.name == "")
        {

        }
        else
        {
        }
    }

}
