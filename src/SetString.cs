using UnityEngine;

public class SetString : MonoBehaviour {
	
	public Enums.StringTableType type;
	public int idx;
	
	/// <summary>
	/// if null then GetComponent<UILabel>()
	/// </summary>
	public UILabel lbl4AniEvent;
	
	// Use this for initialization
	void Start () {
		UpdateString();
	}
	
	/// <summary>
	/// Entry point for animation events: it sets idx, then refreshes the text.
	/// </summary>
	public void UpdateString4AniEvent(int idx)
	{
		this.idx = idx;
		UpdateString();
	}

	public void UpdateString()
	{
		// An assigned lbl4AniEvent takes priority over this object's own label.
		UILabel l = !lbl4AniEvent ? GetComponent<UILabel>() : lbl4AniEvent;
		l.text = XMLTable.StringTable.GetMent(type, idx);
		
	}
	
	
}
