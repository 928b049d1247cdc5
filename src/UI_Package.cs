/*
 * Each time it is enabled, reads a package index from the object's name through
 * Lumi.StringRemove0UptoWord with "pkg" and runs CheckPkg.
 */
using UnityEngine;

public class UI_Package : MonoBehaviour {
    private int idx;
	// Use this for initialization
	void OnEnable () {
        idx = FenbeNia.Lumi.StringRemove0UptoWord(gameObject.name, "pkg");

        CheckPkg();
	}
    void Start () {
        
	}
	void Update () {
	
	}
    public void CheckPkg() {
    }

    /// <summary>
    /// Gives the first child's button a finished look: children 0 and 1 are hidden, child 2 is
    /// shown, and its collider and button state are disabled.
    /// </summary>
    void UpdateBtn() {
        transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
        transform.GetChild(0).GetChild(2).gameObject.SetActive(true);
        transform.GetChild(0).GetComponent<BoxCollider>().enabled = false;
    
        transform.GetChild(0).GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
    
    }
}
