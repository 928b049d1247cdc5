/*
 * A slider picks one of six singers. OnValueChange maps the slider value to an index, highlights
 * that singer's sprite, sets the profile image and the name and frequency labels, and stores the
 * index. OnEnable hides one child when the lobby is the last scene.
 */
using UnityEngine;

public class PuChoiceBcst : MonoBehaviour
{
	public GameObject profileImg;
	public UISlider slider;

	public UILabel[] lbl;
	public UISprite[] boy;

	public static int boyIdx;	//부른 가수들의 index
	void OnEnable()
	{
		if(UIManager.IsSceneAtLastIdx(UIManager.Scene.lobby))
			transform.GetChild(0).GetChild(3).gameObject.SetActive(false);
	}

	public void OnValueChange()
	{
		if(UIProgressBar.current != null)
        {
			// Upper slider limits for the six singers: the first limit above the value wins, and the
			// last band includes 1.0.
			float[] c = new float[]{0.19f, 0.345f, 0.5f, 0.65f, 0.81f, 1.0f};
			bool flag = false;
			// Every sprite is reset to gray, and only the first matching band is applied. Example:
			// 0.4 fails 0.19 and 0.345 and passes 0.5, so i = 2 and the sprite is "profile_b3".
			// boy, PData.boy and lbl must cover these indices.
			for (int i = 0; i < c.Length; ++i) {
				boy[i].color = Color.gray;
				if(flag == false && (UIProgressBar.current.value < c[i] || i == c.Length - 1))
				{
					// The choice goes to Scene_bcst.boyIdx unless bcst is the last scene, in which
					// case it goes to this class's own static.
					if(!UIManager.IsSceneAtLastIdx(UIManager.Scene.bcst))
						Scene_bcst.boyIdx = i;
					else boyIdx = i;
					
					profileImg.GetComponent<UISprite>().spriteName = string.Format("profile_b{0}",i + 1);
					boy[i].color = Color.white;
					lbl[0].text = Constants.colorPreset[3] + PData.boy[i].tbl.nameKo;
					lbl[1].text = Constants.colorPreset[2] + "FM " + PData.boy[i].tbl.freq;
					flag = true;
				}
            }
        }
	}
}
