/*
 * At start, swaps this object's texture or 2D sprite for the asset of the same name under the
 * current language's localization folder in Resources. When that asset doesn't exist,
 * Resources.Load returns null and the component is left without an image.
 */
using UnityEngine;

public class Sp2dLocalize : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		if(GetComponent<UITexture>())
            GetComponent<UITexture>().mainTexture = GetTexture(GetComponent<UITexture>().mainTexture.name);
		else if(GetComponent<UI2DSprite>())
		{
			GetComponent<UI2DSprite>().sprite2D = GetSp2D(GetComponent<UI2DSprite>().sprite2D.name);
			// Keeps the button's normal state in step so it shows the localized sprite too.
			if(GetComponent<UIButton>())
				GetComponent<UIButton>().normalSprite2D = GetComponent<UI2DSprite>().sprite2D;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public static T GetObject<T>(string name) where T : Object
	{
		return Resources.Load<T>("localization/"+Localization.language+"/"+name);
	}
	
	public static Sprite GetSp2D(string name) 
	{
		return Resources.Load<Sprite>("localization/"+Localization.language+"/"+name);
	}

    public static Texture GetTexture(string name)
    {
        return Resources.Load<Texture>("localization/" + Localization.language + "/" + name);
    }
}
