/*
 * Restarts the sprite animation on this object whenever it is enabled and, if delay is non-zero,
 * keeps restarting it from Start.
 */
using UnityEngine;
using System.Collections;

public class ResetToBeginningComponentSpAni : MonoBehaviour
{
	public int delay = 0;
	
	// Use this for initialization
	void Start () {
		if(delay != 0)
			StartCoroutine(Blink());
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnEnable()
	{
		ResetToBeginning();
	}
	
	private void ResetToBeginning()
	{
		if(GetComponent<UISpriteAnimation>())
			GetComponent<UISpriteAnimation>().ResetToBeginning();
		else if(GetComponent<UI2DSpriteAnimation>())
			GetComponent<UI2DSpriteAnimation>().ResetToBeginning();
	}
	
	private IEnumerator Blink()
	{
		while(true)
		{
			ResetToBeginning();
			if(GetComponent<UI2DSpriteAnimation>())
				GetComponent<UI2DSpriteAnimation>().enabled = true;
			// A delay of -1 waits a random whole 1 to 6 seconds, since the integer Random.Range
			// excludes its maximum.
			yield return new WaitForSeconds(delay != -1 ? delay : Random.Range(1, 7));
		}
	}
}
