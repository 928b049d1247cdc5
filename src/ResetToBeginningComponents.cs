using UnityEngine;

public class ResetToBeginningComponents : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnEnable()
	{
		Reset();
	}

	public void Reset()
	{
		// Every tweener on this object restarts from its start each time the object is enabled.
		foreach(UITweener tw in GetComponents<UITweener>())
		{
			tw.ResetToBeginning();
			tw.PlayForward();
		}
	}

}
