/*
 * Plays a scripted story one row at a time. Callers first record what to play through a static
 * SetStory overload. StartStory then picks the matching story-info row, loads that story's rows
 * into table, and starts at row 0 or replays earlier rows up to a saved index. Next and Skip move
 * curDialogIdx, hand each row to the subclass through NextStory, and call EndStory once past the
 * end. The protected helpers read curTable and treat "-2" as leave unchanged.
 */
#region using
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using FenbeNia;
#endregion using

public abstract class DialogManager : PrinoToSingletonNewGameObject<DialogManager>
{
	public XMLTable.StoryInfoTable storyInfoTable;
	/// <summary>
	/// Rows of the loaded story file, indexed by curDialogIdx; curTable is the row at that index
	/// and is what every helper reads.
	/// </summary>
	public XMLTable.StoryTable[] table;
	public XMLTable.StoryTable curTable;

	//스토리 타입
	public static XMLTable.StoryInfoTable.Type storyType;
	//여자친구	
	public static Enums.ChrList chrIdx;
	//타이틀에서 스토리 실행시
	public static Enums.ChrList[] chrIdx2;
	//보상엑스트라에서 스토리 실행시
	public static int episodeNo;
	//보상 일러스트번호나 가족음성같은거
	public static int typeIdx;  // 도입보상:0,1  중간보상:1,2  ,3단계부터 보상이없음
	//  엑스트라 화면을 들어갔을떈 담을곳이없음 .  ex)data/src/story/갈등/2_3_half.asset 
	public static string filePath;

	public int testStoryStartIdx;

	// 배경
	protected Sprite spSceneTmp = null;
	// 일러스트
	protected Sprite illustSpTmp = null;

	// 스토리 중간에 나오는 일러스트가 열려있는가?
	public bool illustOpen = false;
	public bool minicutOpen = false;

	// 스토리 중간에 서 끊김

	private bool nextStopflag = false;

	/// <summary> 이름붙은 GUI Sprite들 </summary>

	public UILabel lblName;
	public UILabel lblLine;
	public UILabel[] lblChoice;

	public UI2DSprite sp2dScene;
	public GameObject[] goChr;


	public bool setSceneBgFlag;

	protected int lastChoiceIdx = -1;

    void Start()
	{
		Init();
		InitUI();
	}

	void Update()
	{

	}

	void Init()
	{
	}

	/// <summary>
	/// Index of the row on screen; Next and Skip move it, and it can reach table.Length when the
	/// story ends.
	/// </summary>
	protected int curDialogIdx { get; set; }

	public static void SetStory(XMLTable.StoryInfoTable.Type _storyType, Enums.ChrList[] _chrIdx)
	{
		storyType = _storyType;
		chrIdx2 = _chrIdx;
	}

	public static void SetStory(XMLTable.StoryInfoTable.Type _storyType, Enums.ChrList _chrIdx = Enums.ChrList.김해성, int _typeIdx = 0, string _filePath = null)
	{
		storyType = _storyType;
		chrIdx = _chrIdx;
		typeIdx = _typeIdx;
		filePath = _filePath;
	}
	

	public static void SetStory(XMLTable.StoryInfoTable.Type _storyType, int _episodeNo, Enums.ChrList _chrIdx = Enums.ChrList.김해성)
	{
		storyType = _storyType;
		episodeNo = _episodeNo;
		chrIdx = _chrIdx;
	}

	public void StartStory(string _filePath = null)
	{
		//storyId는 에피소드 번호로 사용된다.
		if (storyType == XMLTable.StoryInfoTable.Type.bcstStoryStart || storyType == XMLTable.StoryInfoTable.Type.normal)
		{
			// Broadcast and normal stories use the episode after the current one, e.g. CurEpisode
			// 3 loads the info row for episode 4; First throws if no row matches.
			storyInfoTable = XMLTable.StoryInfoTable.GetTable(PData.CurEpisode + 1).First();
		}
		else if (storyType == XMLTable.StoryInfoTable.Type.bcstStoryEnd)
		{
			storyInfoTable = XMLTable.StoryInfoTable.GetTable(PData.CurEpisode + 1, XMLTable.StoryInfoTable.Type.bcstStoryEnd).First();
		}
		else if (storyType == XMLTable.StoryInfoTable.Type.dateN || storyType == XMLTable.StoryInfoTable.Type.dateS)
		{
			// From the album, the episode stored by SetStory is replayed; otherwise the next
			// episode for the chosen character is used.
			if (Scene_story.entryType == Enums.StoryEntryType.album)
			{

				storyInfoTable = XMLTable.StoryInfoTable.GetTable(episodeNo, chrIdx).First();
			}
			else
			{
				storyInfoTable = XMLTable.StoryInfoTable.GetTable(PData.CurEpisode + 1, chrIdx).First();
			}
		}
		else if (storyType == XMLTable.StoryInfoTable.Type.room)
		{
			if (chrIdx2.Length > 2)
				storyInfoTable = XMLTable.StoryInfoTable.GetTable(XMLTable.StoryInfoTable.Type.room, chrIdx2[0], chrIdx2[1], chrIdx2[2]).First();
			else
				storyInfoTable = XMLTable.StoryInfoTable.GetTable(XMLTable.StoryInfoTable.Type.room, chrIdx2[0]).First();
		}
		else
		{
			// Other types take the rows of that type in table order and use chrIdx as a position,
			// e.g. a value of 1 picks the second matching row.
			storyInfoTable = XMLTable.TableBase.GetTable<XMLTable.StoryInfoTable>(Enums.Table.storyInfo)
				.Where(t => t.type == (int)storyType).ElementAt((int)chrIdx);
		}



		// 스토리 테이블
        if (_filePath == null)
            _filePath = storyInfoTable.filePath;

		// Precedence is static filePath, then the argument, then the info row; the static value is
		// cleared so it applies to one call only.
		if (filePath != null)
		{
			_filePath = filePath;
			filePath = null;
		}


		table = XMLTableManager.Load<XMLTable.StoryTable>("story/" + _filePath);

		bool storyStart = false;
		// Resume points apply only outside the album. The general key is checked first, so when it
		// exists it is used for every non-room story, even unityN and unityS.
		if (PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.storyStartIdx) && storyType != XMLTable.StoryInfoTable.Type.room && Scene_story.entryType != Enums.StoryEntryType.album)
		{
			storyStart = true;
			curDialogIdx = PDataBase.GetInteger(Enums.PDataIntegerKey.storyStartIdx);
		}
		else if (PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.unityNStoryStartIdx) && storyType == XMLTable.StoryInfoTable.Type.unityN && Scene_story.entryType != Enums.StoryEntryType.album)
		{
			storyStart = true;
			curDialogIdx = PDataBase.GetInteger(Enums.PDataIntegerKey.unityNStoryStartIdx);
		}
		else if (PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.unitySStoryStartIdx) && storyType == XMLTable.StoryInfoTable.Type.unityS && Scene_story.entryType != Enums.StoryEntryType.album)
		{
			storyStart = true;
			curDialogIdx = PDataBase.GetInteger(Enums.PDataIntegerKey.unitySStoryStartIdx);
		}
		// Replays the rows before the resume index without animation. The last bgm that is not
		// "-2" wins, and chDress rows reset outfits. Each SetScene(false) assigns its background
		// at once, so scenes "a","-2","b","-2" leave "b" showing.
		if (storyStart)
		{
			string nextBgm = string.Empty;
			for (int i = 0; i < curDialogIdx; i++)
			{
				curTable = table[i];
				if (curTable.bgm != "-2")
					nextBgm = curTable.bgm;

				for (int j = 0; j < 2; j++)
				{
					if (curTable.ani[j] == (int)XMLTable.StoryTable.AniType.chDress)  // 유니티 초기화
					{
						for (int k = 0; k < Constants.playerUnityWear.Length; k++)
							PData.Item.SetPartsItem(Constants.playerUnityWear[k]);
						for (int k = 0; k < Constants.boyUnityWear.Length; k++)
							PData.Item.SetChrItem(Constants.boyUnityWear[k]);
					}
				}
				StartCoroutine(SetScene(false));
			}
			if (!string.Empty.Equals(nextBgm))
				UIManager.Instance.AudioPlayMusic(nextBgm, true);
			Next(curDialogIdx);
		}
		else
			Next(0);
	}

	protected System.Collections.IEnumerator EndDialogAni()
	{
		UIFramework.Instance.AniFadeIn(false, 2.1f);

		yield return new WaitForSeconds(2.0f);
	}

	/// <summary>
	/// -1 advances one row; any other value jumps there. Returns false once the index passes the
	/// last row, after EndStory has run.
	/// </summary>
	public bool Next(int idx = -1)
	{
		if (idx == -1)
		{
			curDialogIdx++;
		}
		else
		{
			curDialogIdx = idx;
		}

		if (Lumi.IsDebugBuild())
			print("curDialogIdx : " + curDialogIdx + ", table.Length : " + table.Length);
		if (curDialogIdx >= table.Length)
		{
			EndStory();

			return false;
		}

		curTable = table[curDialogIdx];
        NextStory();

		return true;
	}

	/// <summary>
	/// Fast-forwards from the current row, applying background, music and outfit resets. It stops
	/// at the first row whose first slot is a choice, illust0end, inapp, appearC or choiceEnd, and
	/// shows that row normally through Next; with no such row the story ends.
	/// </summary>
	public void Skip()
	{
		string nextBgm = string.Empty;

		while (curDialogIdx < table.Length)
		{
			curTable = table[curDialogIdx];

			StartCoroutine(SetScene(false));

			if (curTable.bgm != "-2")
				nextBgm = curTable.bgm;

			for (int i = 0; i < 2; i++)
			{
				if (curTable.ani[i] == (int)XMLTable.StoryTable.AniType.chDress)  // 유니티 초기화
				{
					for (int j = 0; j < Constants.playerUnityWear.Length; j++)
						PData.Item.SetPartsItem(Constants.playerUnityWear[j]);
					for (int j = 0; j < Constants.boyUnityWear.Length; j++)
						PData.Item.SetChrItem(Constants.boyUnityWear[j]);
				}
			}

			if (curTable.ani[0] == (int)XMLTable.StoryTable.AniType.choiceType0 || curTable.ani[0] == (int)XMLTable.StoryTable.AniType.choiceType1 || curTable.ani[0] == (int)XMLTable.StoryTable.AniType.illust0end || curTable.ani[0] == (int)XMLTable.StoryTable.AniType.inapp || curTable.ani[0] == (int)XMLTable.StoryTable.AniType.appearC || curTable.ani[0] == (int)XMLTable.StoryTable.AniType.choiceEnd)
			{
				// curTable briefly points at the previous row so SetNameAndLine shows its name and
				// line, then is restored before Next.
				if (curDialogIdx > 0)
				{
					curTable = table[curDialogIdx - 1];
					SetNameAndLine(null);
					curTable = table[curDialogIdx];
				}
				if (!string.Empty.Equals(nextBgm))
					UIManager.Instance.AudioPlayMusic(nextBgm, true);

				Next(curDialogIdx);

				return;
			}
			curDialogIdx++;
		}
		EndStory();
	}

	void InitUI()
	{
	}

	void OnClick(GameObject gui)
	{
		Debug.Log("gui.name : "+gui.name);
		if (gui.name == string.Empty)
		{
		}
		else if (gui.name == string.Empty)
		{

		}
		else if (gui.name.Contains("asdf"))
		{

		}
	}


	/// <summary>
	/// Only a row with a scene loads a background. It waits half the timeFadeIO value in seconds
	/// before swapping, e.g. 2 gives 1 second. The first row, or ani false, swaps at once with no
	/// fade.
	/// </summary>
	protected System.Collections.IEnumerator SetScene(bool ani = true)
	{
		setSceneBgFlag = false;
        
		if (curTable.scene != "-2")
		{
			Sprite sp2d = UIManager.LoadAsset<Sprite>("AssetBundle/image/story/bg/", curTable.scene, true, "bg");
            

			if (curDialogIdx > 0 && ani != false)
			{
				for (int i = 0; i < 2; i++)
				{
					XMLTable.StoryTable.AniType aniType = (XMLTable.StoryTable.AniType)curTable.ani[i];
					switch (aniType)
					{
						case XMLTable.StoryTable.AniType.whiteFifo:
							setSceneBgFlag = true;
							break;
					}
				}



				int value = XMLTable.TableBase.GetTable<XMLTable.ConstantsTable>(Enums.Table.constants)
					.Where(tbl => tbl.type == (int)XMLTable.ConstantsTable.Type.timeFadeIO)
					.First().Value;
				if (setSceneBgFlag == false)
				{
					UIFramework.Instance.AniFadeInOut(value);
				}
				else
				{
					UIFramework.Instance.WhiteAniFadeInOut(value);
				}
				yield return new WaitForSeconds(value / 2.0f);
				sp2dScene.sprite2D = sp2d;
				yield return null;
			}
			else
			{
				sp2dScene.sprite2D = sp2d;
			}
		}
	}

	/// <summary>
	/// Returns null for "-2". "###" is replaced before "##" because the longer marker contains the
	/// shorter one; the other order would turn "###" into name[1] plus a stray "#". Literal
	/// backslash-n pairs become line breaks.
	/// </summary>
	public static string ReplaceString(string original)
	{
		if (original == "-2")
		{
			return null;
		}

		string oriStr = "###";

		string oriStr2 = "##";

		return original.Replace(oriStr, PDataBase.FullName).Replace(oriStr2, PDataBase.name[1]).Replace("\\n", "\n");
	}

	/// <summary>
	/// Null arguments fall back to curTable. Only a line taken from the table fades in over 0.5
	/// seconds; for gongySelectA/B rows the old line text stays while the fade still restarts.
	/// </summary>
	protected void SetNameAndLine(string name = null, string line = null)
	{
		if (name == null)
		{
			lblName.text = ReplaceString(curTable.name);
		}
		else
		{
			lblName.text = ReplaceString(name);
		}

		if (line == null)
		{
			if (curTable.ani[0] == (int)XMLTable.StoryTable.AniType.gongySelectA
			|| curTable.ani[0] == (int)XMLTable.StoryTable.AniType.gongySelectB)
			{

			}
			else
				lblLine.text = ReplaceString(curTable.Line[0]);

			TweenAlpha.Begin(lblLine.gameObject, 0.5f, 1.0f, 0f).from = 0f;
			Lumi.TweenResetStart(lblLine.gameObject, false, -1f, -1f);

		}
		else
		{
			lblLine.text = ReplaceString(line);
		}
	}

	/// <summary>
	/// With a second character, both are placed 150 units either side of centre; alone, the first
	/// goes to Pos times 150, e.g. Pos -1 gives -150. The y position is kept.
	/// </summary>
	protected void SetPos()
	{
		int MOVE_POS = 150;

		if (curTable.Chr[1] != -2)
		{
			if (goChr[0] != null)
			{
				goChr[0].transform.localPosition = new Vector2(-MOVE_POS, goChr[0].transform.localPosition.y);
			}
			if (goChr[1] != null)
			{
				goChr[1].transform.localPosition = new Vector2(MOVE_POS, goChr[1].transform.localPosition.y);
			}
		}
		else
		{
			if (goChr[0] != null)
			{
				goChr[0].transform.localPosition = new Vector2(curTable.Pos * MOVE_POS, goChr[0].transform.localPosition.y);
			}
		}
	}

    protected void SetChoice()
    {
        lblChoice[0].text = curTable.line0;
        lblChoice[1].text = curTable.line1;
        lblChoice[2].text = curTable.line2;
    }

	protected void PlaySound(float delay = 0.0f)
	{
		if (curTable.bgm != "-2")
		{
			UIManager.Instance.AudioPlayMusic(curTable.bgm, true);
		}
		if (curTable.sfx != "-2")
		{
			UIManager.Instance.AudioPlay(curTable.sfx, delay);
		}
	}

	protected abstract void NextStory();
	protected abstract void EndStory();

	protected bool isSkip { get; set; }

	/// <summary>
	/// Single throws unless exactly one enabled camera has this name; type is written to the
	/// Animator's integer parameter ani.
	/// </summary>
	protected void CameraZoom(string cameraName, int type = 0)
	{
		GameObject go = UnityEngine.Camera.allCameras.Where(c => c.name == cameraName).Single().gameObject;
		go.GetComponent<Animator>().SetInteger("ani", type);
	}
}
