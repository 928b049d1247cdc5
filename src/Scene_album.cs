/*
 * Drives an album screen that shows one character's profile and illustration thumbnails, a minicut
 * grid, and full-size illustration and minicut panels. Start runs Init, which selects the
 * character tab from the static tabBoyNo, and then InitUI, which fills the top buttons, the
 * thumbnails and the minicut grid. OnClick routes button presses by the clicked object's name, and
 * the Escape handler in Update repeats the same close and back actions in a fixed priority. Shared
 * bool flags record which panel is open and whether an opening or view-change coroutine is still
 * running; the coroutines clear them after fixed waits, and until then the close and back actions
 * are ignored.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FenbeNia;

public class Scene_album : MonoBehaviour {

	Scene_album.State state;

	private int _idx;

	/// <summary>
	/// Index of the character shown. It is used as the tab index, the ElementAt index into the boy
	/// table, the row of Constants.boyDateDayNo, and is cast to Enums.ChrList.
	/// </summary>
	int boyIdx;

	/// <summary>
	/// True after a forward view change has finished and false after a rewind. It is passed to
	/// PlayViewChange, so the same button alternates between the two animations.
	/// </summary>
	bool minicutBtnFlag;
	/// <summary>
	/// True during the 2-second view animation. While it is set, the back button and Escape do
	/// nothing.
	/// </summary>
	bool viewChangeFlag;

	/// <summary>
	/// The *Open fields are true only during the opening wait, so the panel cannot be closed
	/// mid-animation. The *OpenFlag fields stay true until the panel is closed.
	/// </summary>
	bool minicutOpen;
	bool minicutOpenFlag;

	bool illustOpen;
	bool illustOpenFlag;

	/// <summary>
	/// Set by PuOpenMent. The next Escape ends the Layer_PrinotoPopup instead of leaving the scene.
	/// </summary>
	bool openPuFlag;

	#region Var Manager

	/// <summary>
	/// Static, so the selected tab survives a push to the story scene and back. BackKeyAction
	/// resets it to 0 when leaving the album.
	/// </summary>
	public static int tabBoyNo;

	public UILabel minicutLabel;

	public GameObject chr;
	public UILabel boyName; // 보이명
	public UILabel boyNameEn; // 보이명(영문)
	public UILabel cvName; // 성우이름
	public UILabel profile; // 프로필

	public GameObject minicutObj;

	public GameObject[] miniIllust;

	public GameObject normalEndingObj;
	public GameObject unityObj;

	public UIToggle[] tabs;

	#endregion

	void Start () {
		Init();
		InitUI();
	}


	void Update () {

		// Escape checks in this order: full illustration, minicut panel, ending popup, notice
		// popup, then the back action. A panel still in its opening wait swallows the key.
		if(Input.GetKeyDown(KeyCode.Escape)) {

			if(illustOpenFlag) {
				// 일러스트 공개 상태라서 꺼지지 않는다.
				if(illustOpen) {
					return;
				}
				illustOpenFlag = false;
				UIManager.SetActiveChild("Panel_illust", false);
			}
			else if(minicutOpenFlag) {
				// 미니컷 공개 상태에서 꺼지지 않는다.
				if(minicutOpen) {
					return;
				}
				minicutOpenFlag = false;
				UIManager.SetActiveChild("Panel_illustMini", false);
			}
			else {

				if(UIManager.IsPuContains("Panel_puEndingN")) {
					UIManager.ClosePu();
				}
				else {
					if(openPuFlag) {
						openPuFlag = false;
						GameObject.FindObjectOfType<Layer_PrinotoPopup>().EndLayer();
						return;
					}

					// 카메라 중일때는 못나간다.
					if(viewChangeFlag) {
						return;
					}
					BackKeyAction();
				}
			}

		}
	}

	#region Init

	void Init() {
		UIManager.Instance.AudioPlayMusic("bg_album", true);

		// Exactly one tab, the one at boyIdx, is switched on and all the others are switched off.
		boyIdx = tabBoyNo;
		for(int i=0; i < tabs.Length; i++) {
			if(i == boyIdx) {
				tabs[i].Set(true, true);
			}
			else {
				tabs[i].Set(false, true);
			}
		}
	}

	void InitUI() {
		CheckTopBtn();
		ViewIllustData();
		ViewMiniCutData();
	}

	#endregion Init

	#region Back Key

	void BackKeyAction() {

		// While the minicut view object is active, back runs the view change instead of leaving.
		// With minicutBtnFlag true, this plays the rewind animation.
		if( minicutObj.activeSelf ) {
			StartCoroutine( PlayViewChange(minicutBtnFlag) );
			return;
		}

		tabBoyNo = 0;
		UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POP, UIManager.Scene.none, UIManager.Scene.none, null);
	}

	#endregion Back Key

	#region Button Event

	public void PuOpenMent(GameObject gui) {
		openPuFlag = true;

		// The popup message index is chosen by the parent's name: 0 for normalEnding and 1 for
		// unity. Any other parent still sets openPuFlag but opens nothing.
		if("normalEnding".Equals(gui.transform.parent.name)) {
			UIFramework.Instance.OpenPopup(XMLTable.StringTable.GetMent(Enums.StringTableType.album_top_menu_puMent, 0), "NOTICE", UIFramework.ButtonType.one, null, null, 0, null, false);
		}
		else if("unity".Equals(gui.transform.parent.name)) {
			UIFramework.Instance.OpenPopup(XMLTable.StringTable.GetMent(Enums.StringTableType.album_top_menu_puMent, 1), "NOTICE", UIFramework.ButtonType.one, null, null, 0, null, false);
		}
	}
	#endregion

	/// <summary>
	/// 알버음 상단 버튼 체크
	/// </summary>
	void CheckTopBtn() {
		// When a top button is unlocked, its second child is hidden. Otherwise its collider and
		// UIButton are disabled so it cannot be clicked.
		if(PDataBase.IsNormalEnding) {
			normalEndingObj.transform.GetChild(1).gameObject.SetActive(false);
		} else {
			normalEndingObj.GetComponent<BoxCollider>().enabled = false;
			normalEndingObj.GetComponent<UIButton>().enabled = false;
		}

		if(PDataBase.IsUnityIllust) {
			unityObj.transform.GetChild(1).gameObject.SetActive(false);
		} else {
			unityObj.GetComponent<BoxCollider>().enabled = false;
			unityObj.GetComponent<UIButton>().enabled = false;
		}
	}

	#region 일러스트

	public void OnClick(GameObject gui) {
		if(gui.name == string.Empty) {
		} else if(gui.name == "back") {
			if(viewChangeFlag) {
				return;
			}
			BackKeyAction();
		}
		else if(gui.name == "minicut" || gui.name == "highlight") {
			StartCoroutine( PlayViewChange(minicutBtnFlag) );
		}
		else if(gui.name == "closeMinicut") {
			if(minicutOpen) {
				return;
			}
			minicutOpenFlag = false;
			UIManager.SetActiveChild("Panel_illustMini", false);
		}
		else if(gui.name == "closeIllust") {
			illustOpenFlag = false;
			UIManager.SetActiveChild("Panel_illust", false);
		}

		// 노말엔딩
		else if(gui.name == "normalEnding") {
			UIManager.OpenPu("Panel_puEndingN");
		}
		else if(gui.name == "goEndingN") {
			DialogManager.SetStory(XMLTable.StoryInfoTable.Type.endingN, Enums.ChrList.김해성);
			Scene_story.entryType = Enums.StoryEntryType.album;
			UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.story, UIManager.Scene.none, null);
		}

		// 유니티
		else if(gui.name == "unity") {
			StartCoroutine(OpenIllustFull());
		}

		// time line 이동
		else if(gui.name.Contains("goStory_")) {
			// readIdx is what Lumi.StringRemove0UptoWord returns for the name and "goStory_".
			// Values 0 to 3 read the day number from Constants.boyDateDayNo and take the first
			// story entry for that day and character. Value 4 plays the character's endingH, and 5
			// is the name given by the parameterless OpenIllustFull. Any other value sets no story
			// but still loads the story scene.
			int readIdx = Lumi.StringRemove0UptoWord(gui.name, "goStory_");

			// 1~4 까지는 process 데이터 사용해서 데이터 선별함.
			if(readIdx < 4) {
				XMLTable.StoryInfoTable rEntry = XMLTable.StoryInfoTable.GetTable(Constants.boyDateDayNo[boyIdx, readIdx], (Enums.ChrList)boyIdx).First();
				DialogManager.SetStory((XMLTable.StoryInfoTable.Type)rEntry.type, Constants.boyDateDayNo[boyIdx, readIdx], (Enums.ChrList)rEntry.chr0);
			}
			else if(readIdx == 4){
				DialogManager.SetStory(XMLTable.StoryInfoTable.Type.endingH, (Enums.ChrList)(boyIdx));
			}
			else if(readIdx == 5) {
				DialogManager.SetStory(XMLTable.StoryInfoTable.Type.unityS, Enums.ChrList.김해성, 0, "Story_4_special");
			}

			// album 이라는 tag 전송 / 해당 tag 가 album 에서 전송됬을 경우 story 중 뒤로가기 script event 호출시 album 씬으로 이동
			Scene_story.entryType = Enums.StoryEntryType.album;
			UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, UIManager.Scene.story, UIManager.Scene.none, null);
		}

		// 토글 버튼 여캐
		else if(gui.name.Contains("boy_")) {
			// Updates both the instance and the static index, then refreshes only the character
			// view. The minicut grid does not depend on the character.
			boyIdx = Lumi.StringRemove0UptoWord(gui.name, "boy_");
			tabBoyNo = boyIdx;
			ViewIllustData();
		}
		else if(gui.name.Contains("mini_illust_")) {
			StartCoroutine(OpenIllustFull(gui));
		}
		else if(gui.name.Contains("ep_mini_")) {
			StartCoroutine(OpenMiniCut(gui.name));
		}
		else if(gui.name.Contains("asdf")) {
		}
	}

	void ViewIllustData() {
		// Relies on the boy table order matching the tab order. ElementAt throws if boyIdx is past
		// the end of the table.
		XMLTable.BoyTable boyInfo = FenbeNia.XMLTableManager.table[Enums.Table.boy].OfType<XMLTable.BoyTable>().ElementAt(boyIdx);

		/// chr
		chr.GetComponent<UI_Chr>().Init(boyIdx);

		/// 텍스트
		boyName.text = boyInfo.nameKo;
		boyNameEn.text = boyInfo.nameEn;
		cvName.text = string.Format("CV.{0}", boyInfo.cvName);
		profile.text = boyInfo.profile;

		/// 일러스트
		for(int i=0; i < miniIllust.Length; i++) {
			string spriteName = "";
			if(PDataBase.illust.Contains(boyInfo.Illust[i])) {
				spriteName = boyInfo.Illust[i];
				miniIllust[i].GetComponent<BoxCollider>().enabled = true;
				miniIllust[i].GetComponent<UIButton>().enabled = true;

			} else {
				spriteName = string.Format("{0}{1}", boyInfo.Illust[i], "_lock");
				miniIllust[i].GetComponent<BoxCollider>().enabled = false;
				miniIllust[i].GetComponent<UIButton>().enabled = false;
			}

			miniIllust[i].GetComponent<UIButton>().normalSprite2D = UIManager.LoadAsset<Sprite>(string.Empty, spriteName, true, "album");
		}
	}

	/// <summary>
	/// 미니컷 데이터 보기
	/// </summary>
	void ViewMiniCutData() {
		// Reaches the grid through a fixed child path, so the minicutObj hierarchy must keep this
		// exact shape.
		GameObject grid = minicutObj.transform.GetChild(0).GetChild(1).GetChild(0).GetChild(0).gameObject;
		int readLockSprite = 0;

		for(int i = 0; i < grid.transform.childCount; i++) {
			// The counter is incremented before formatting and reset after reaching 6, so the lock
			// sprites cycle 1 to 6. For example, children 0 to 6 get lock1 through lock6 and then
			// lock1 again.
			readLockSprite++;
			string spriteName = string.Format("minicut_lock{0}", readLockSprite);
			if(readLockSprite >= 6) {
				readLockSprite = 0;
			}
			grid.transform.GetChild(i).GetComponent<UIButton>().normalSprite2D = UIManager.LoadAsset<Sprite>(string.Empty, spriteName, true, "album");
		}

		// Overwrites the first minicut.Count children, in PDataBase order, with the unlocked art.
		// The child is renamed to the sprite name, which OnClick later passes to OpenMiniCut. The
		// grid needs at least that many children.
		for(int i = 0; i < PDataBase.minicut.Count; i++) {
			grid.transform.GetChild(i).GetComponent<UIButton>().normalSprite2D = UIManager.LoadAsset<Sprite>(string.Empty, PDataBase.minicut.ElementAt(i), true, "minicut");
			grid.transform.GetChild(i).name = PDataBase.minicut.ElementAt(i);
			grid.transform.GetChild(i).GetChild(0).gameObject.SetActive(true);
		}
	}


	#region Func

	/// <summary>
	/// 알버음 뷰 변경
	/// </summary>
	/// <returns>The view change.</returns>
	/// <param name="rewindFlag">되감기 여부</param>
	IEnumerator PlayViewChange(bool rewindFlag) {

		// After the 2-second wait, the label takes string index 0 for a rewind and 3 for a forward
		// change. minicutBtnFlag then flips so the next call plays the opposite animation.
		viewChangeFlag = true;

		string aniName = "albumAnimation";
		if(rewindFlag) {
			aniName = "albumRewindAnimation";
		}
		gameObject.transform.parent.GetComponent<Animation>().Play(aniName);
		yield return new WaitForSeconds(2f);
		if(rewindFlag) {
			minicutLabel.text = XMLTable.StringTable.GetMent(Enums.StringTableType.album_top_menu, 0);
		}
		else {
			minicutLabel.text = XMLTable.StringTable.GetMent(Enums.StringTableType.album_top_menu, 3);
		}
		viewChangeFlag = false;

		if(rewindFlag) {
			minicutBtnFlag = false;
		}
		else {
			minicutBtnFlag = true;
		}

	}

	/// <summary>
	/// 미니컷 열기
	/// </summary>
	/// <returns>The mini cut.</returns>
	/// <param name="imgName">이미지명</param>
	IEnumerator OpenMiniCut(string imgName) {
		minicutOpenFlag = true;
		minicutOpen = true;

		// The panel stays locked against closing for 2.5 seconds after it opens.
		GameObject obj = UIManager.SetActiveChildReturn("Panel_illustMini", true);
		obj.transform.GetChild(1).GetChild(0).GetComponent<UI2DSprite>().sprite2D = UIManager.LoadAsset<Sprite>(string.Empty, imgName, true, "minicut");
		yield return new WaitForSeconds(2.5f);
		minicutOpen = false;
	}

	// 액자 클릭시
	IEnumerator OpenIllustFull(GameObject gui) {
		illustOpenFlag = true;
		illustOpen = true;

		// 연출
		int durationTime = XMLTable.TableBase.GetTable<XMLTable.ConstantsTable>(Enums.Table.constants).Where(tbl => tbl.type == (int)XMLTable.ConstantsTable.Type.timeFadeIO).ElementAt(0).Value;
		UIFramework.Instance.WhiteAniFadeInOut(durationTime);
		yield return new WaitForSeconds(durationTime / 2f);

		GameObject obj = UIManager.SetActiveChildReturn("Panel_illust", true);
		// Loads the full art from "illust" under the thumbnail sprite's name.
		obj.GetComponent<UI2DSprite>().sprite2D = UIManager.LoadAsset<Sprite>(string.Empty, gui.GetComponent<UI2DSprite>().sprite2D.name, true, "illust");
		// Renames a fixed child button in the panel to goStory_ plus the thumbnail's number, so
		// OnClick sends it to the story branch.
		obj.transform.GetChild(0).GetChild(0).GetChild(1).GetChild(1).gameObject.name = string.Format("goStory_{0}", Lumi.StringRemove0UptoWord(gui.name, "mini_illust_"));

		yield return new WaitForSeconds(1f);

		illustOpen = false;
	}

	// 액자 클릭시
	IEnumerator OpenIllustFull() {
		illustOpenFlag = true;
		illustOpen = true;

		// 연출
		int durationTime = XMLTable.TableBase.GetTable<XMLTable.ConstantsTable>(Enums.Table.constants).Where(tbl => tbl.type == (int)XMLTable.ConstantsTable.Type.timeFadeIO).ElementAt(0).Value;
		UIFramework.Instance.WhiteAniFadeInOut(durationTime);
		yield return new WaitForSeconds(durationTime / 2f);

		GameObject obj = UIManager.SetActiveChildReturn("Panel_illust", true);
		// The unity illustration always uses the fixed image and goStory_5, which selects the
		// special story in OnClick.
		obj.GetComponent<UI2DSprite>().sprite2D = UIManager.LoadAsset<Sprite>(string.Empty, "ep_ending_0", true, "illust");
		obj.transform.GetChild(0).GetChild(0).GetChild(1).GetChild(1).gameObject.name = "goStory_5";

		yield return new WaitForSeconds(1f);

		illustOpen = false;
	}

	/// <summary>
	/// Only logs the name of the object dragged over.
	/// </summary>
	void OnDragOver(GameObject gui) {
		Debug.Log("gui.name : " + gui.name);
		/// 미니컷
		if(gui.name == string.Empty) {
		}
	}

	#endregion Func
	#endregion


	#region state

	/// <summary>
	/// Values run from None = -1 through InfoTop = 0 and BtnBottom = 1, with Max = 2 as the count.
	/// </summary>
	public enum State {
		None = -1,

		InfoTop,
		BtnBottom,

		Max
	}

	#endregion state
}
