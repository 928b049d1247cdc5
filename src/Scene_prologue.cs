/*
 * Runs the prologue story scene on top of DialogManager. It loads the prologue story table, and
 * for each row NextStory starts _SetStory. That coroutine sets blocking flags, places or reuses
 * character objects in the goChr slots, and runs the entry animations, the row's direct action,
 * its voice and the after-animations. The flags that these coroutines set and clear gate the
 * "next" button in OnClick. OnClick also drives doors, mini cuts, full illustrations and the name
 * form, and EndStory marks the prologue cleared, saves and loads the lobby.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using FenbeNia;

using XMLTable;

using NAsoft_HTE;

public class Scene_prologue : DialogManager
{
	/// <summary>
	/// Indexed by character slot i of curTable.Chr; each entry is created on first use and then
	/// reused for later rows.
	/// </summary>
	private UI_Chr[] chr = new UI_Chr[2];
	/// <summary>
	/// One player object shared by every slot holding -1; it is created on first use and only moved
	/// between goChr slots after that.
	/// </summary>
	private UI_Player player;
	/// <summary>
	/// One object shared by every slot whose id falls into the final else branch, so two such slots
	/// on one row show the same object.
	/// </summary>
	private UI2DSprite npc2;
	private UI2DSprite[] npc = new UI2DSprite[2];
	
	/// <summary>
	/// Child index of narration that the next direct-0 row writes into; it starts at 1 and rises by
	/// one for each narration row.
	/// </summary>
	private int narrationNo = 1;
	
	public GameObject narration;
	public GameObject[] doors;
	public GameObject[] voiceBoys;
	public GameObject textBox;
	
	/// <summary>
	/// While any of these flags is true, the "next" click is ignored; each is set when an effect
	/// starts and cleared when it ends.
	/// </summary>
	private bool doorFlag = false;
	private bool typingFlag = false;
	private bool fileOpenFlag = false;
	private bool voicePlayFlag = false;
	private bool zoomFlag = false;
	/// <summary>
	/// Last narration child that was faded in, so the next narration row can fade it out.
	/// </summary>
	private GameObject prevNarrationObj;
	private GameObject fileObj;

	/// <summary>
	/// 1-based voiceBoys ids shown by voice animations since the last none animation, which keeps
	/// these visible, hides the others and clears the list.
	/// </summary>
	private List<int> voiceBoyArr = new List<int>();
	
	private void Start()
	{
		// Init loads the table and starts the first row through Next(0), then InitUI sets the back
		// label text.
		Init();
		InitUI();
	}
	
	private void Init()
	{
		// 스토리 테이블 세팅
		SetPrologueStory();
	}
	
	private void InitUI()
	{
		GameObject.Find("lblBack").GetComponent<UILabel>().text = StringTable.GetMent(Enums.StringTableType.prologue_title, 0);
	}
	
	private void SetPrologueStory()
	{
		// 프롤로그 테이블 세팅
		table = XMLTableManager.Load<StoryTable>("story/Prologue");

		Next(0);
	}
	
	protected override void NextStory()
	{
		// Each call starts a fresh _SetStory coroutine and does not stop one that is still
		// running.
		StartCoroutine(_SetStory());
	}

	#region OnNextStory
	private IEnumerator _SetStory()
	{
		// A voice of "-2" means the row has no voice; otherwise next stays blocked until
		// PlayVoice, or DirectAction case 4, clears the flag.
		if (curTable.voice != "-2")
		{
			voicePlayFlag = true;
		}

		// Direct 1 and 6 show or hide the doors; the flag is raised here so next is blocked until
		// DirectAction clears it.
		if (curTable.direct == 1 || curTable.direct == 6)
		{
			// 문있는경우
			doorFlag = true;
		}
		else
		{
			if (curTable.direct == 2 || curTable.direct == 7)
			{
				// Direct 2 hides the normal text box while the typing panel is used, and direct 7
				// shows it again.
				textBox.SetActive(curTable.direct != 2);
			}

		}

		PlaySound();
		
		yield return StartCoroutine(SetScene());

		// Checked only when curDialogIdx is above 0; if the row at curTable.idx - 1 opened a
		// choice, the saved background is restored.
		if (curDialogIdx > 0)
		{
			if (table[curTable.idx - 1].ani[0] == (int)StoryTable.AniType.choiceType0
				|| table[curTable.idx - 1].ani[0] == (int)StoryTable.AniType.choiceType1)
			{
				sp2dScene.sprite2D = spSceneTmp; // 선택지가 있는 스토리가 끝나면 다시 원래 배경으로
			}
		}
		
		// StartCoroutine runs StoryAni up to its first yield before returning, so camera input is
		// off only for that first synchronous part.
		UIManager.CameraInput(false);
		StartCoroutine(StoryAni());
		UIManager.CameraInput(true);

		#region chr
		
		// Clears the name and line before the slots are rebuilt.
		SetNameAndLine(null, null);

		// After each slot's branch, goChr[i] refers to that slot's object, and a different object
		// left in the slot from an earlier row is hidden first.
		for (int i = 0; i < curTable.Chr.Length; i++)
		{
			int chrIdx = curTable.Chr[i];

			if (chrIdx == -2) // 안보일때
			{
				if (goChr[i] != null)
				{
					goChr[i].SetActive(false);	
				}

				continue;
			}
			else if (chrIdx == -1) // 유저일때
			{
				if (!player)
				{
					player = NGUITools.AddChild(GameObject.Find("Panel_char"), UIManager.LoadAsset<GameObject>("prefab/char/", "player", false)).GetComponent<UI_Player>();	
				}
				
				if (goChr[i] != null && goChr[i] != player.gameObject)
				{
					goChr[i].SetActive(false);
				}
				
				// The same player object can sit in several slots; goChr only records which object
				// the slot currently uses.
				goChr[i] = player.gameObject;
				
				if (curTable.listener == i) // 말하는 사람일때 말까만하게
				{
					player.SetFace(0);
				}
				else
				{
					player.SetFace(curTable.Face);
				}
	
				goChr[i].SetActive(true);
			}
			else if (0 <= chrIdx && chrIdx <= 5) // 캐릭터일때
			{
				if (!chr[i])
				{
					chr[i] = NGUITools.AddChild(GameObject.Find("Panel_char"), Resources.Load<GameObject>("prefab/char/chr")).GetComponentInChildren<UI_Chr>();	
				}
				
				if (goChr[i] != null && goChr[i] != chr[i].transform.parent.gameObject)
				{
					goChr[i].SetActive(false);	
				}


				// Init runs on every row, so one slot object can switch to a different character
				// id between rows.
				chr[i].Init(curTable.Chr[i]);
				goChr[i] = chr[i].transform.parent.gameObject;

				if (curTable.listener == i) // 말하는 사람일때 말까만하게
				{
					chr[i].SetFace(0, 0);
				}
				else
				{
					chr[i].SetFace(curTable.Head, curTable.Face);
				}


				
					goChr[i].SetActive(true);
			}
			else if (chrIdx == 10 || chrIdx == 11) // NPC 일떄 [전체 몸]
			{
				if (!npc[i])
				{
					npc[i] = NGUITools.AddChild(GameObject.Find("Panel_char"), UIManager.LoadAsset<GameObject>("prefab/char/", "npc", false)).GetComponentInChildren<UI2DSprite>();	
				}
				
				if (goChr[i] != null && goChr[i] != npc[i].transform.parent.gameObject)
				{
					goChr[i].SetActive(false);	
				}
				
				// Id 10 uses n1 assets and row 0 of chrPartsPosTable, and id 11 uses n2 and row 1;
				// children 0, 1 and 2 receive the face, hair and eyebrow sprites.
				npc[i].sprite2D = UIManager.LoadAsset<Sprite>("image/char/n/", chrIdx == 10 ? "n1_body_1" : "n2_body_1", false);
				npc[i].MakePixelPerfect();
				npc[i].transform.GetChild(0).localPosition = Constants.chrPartsPosTable[chrIdx == 10 ? 0 : 1, 0];
				npc[i].transform.GetChild(1).localPosition = Constants.chrPartsPosTable[chrIdx == 10 ? 0 : 1, 1];
				npc[i].transform.GetChild(2).localPosition = Constants.chrPartsPosTable[chrIdx == 10 ? 0 : 1, 2];
				goChr[i] = npc[i].transform.parent.gameObject;
				
				// Single throws unless exactly one row matches. Face type 0 is used when the
				// listener is this slot or -2, otherwise curTable.Face; for example, with listener
				// 0 slot 1 gets Face and slot 0 gets 0.
				ChrFaceTable tmpChrData = TableBase.GetTable<ChrFaceTable>(Enums.Table.chrFace).Single((ChrFaceTable t) => { return t.chrType == curTable.Chr[i] && t.faceType == 0; });
				if (curTable.listener != i && curTable.listener != -2) // 얼굴값
				{
					tmpChrData = TableBase.GetTable<ChrFaceTable>(Enums.Table.chrFace).Single((ChrFaceTable t) => { return t.chrType == curTable.Chr[i] && t.faceType == curTable.Face; });
				}
				
				npc[i].transform.GetChild(0).GetComponent<UI2DSprite>().sprite2D = UIManager.LoadAsset<Sprite>("image/char/n/", tmpChrData.face0, false);
				npc[i].transform.GetChild(0).GetComponent<UI2DSprite>().MakePixelPerfect();
				npc[i].transform.GetChild(1).GetComponent<UI2DSprite>().sprite2D = UIManager.LoadAsset<Sprite>("image/char/n/", tmpChrData.hair0, false);
				npc[i].transform.GetChild(1).GetComponent<UI2DSprite>().MakePixelPerfect();
				npc[i].transform.GetChild(2).GetComponent<UI2DSprite>().sprite2D = UIManager.LoadAsset<Sprite>("image/char/n/", tmpChrData.eyebrow0, false);
				npc[i].transform.GetChild(2).GetComponent<UI2DSprite>().MakePixelPerfect();
				
				goChr[i].SetActive(true);
			}
			else // NPC 일떄 [s 몸]
			{
				if (!npc2)
				{
					npc2 = NGUITools.AddChild(GameObject.Find("Panel_char"), UIManager.LoadAsset<GameObject>("prefab/char/", "npc2", false)).GetComponentInChildren<UI2DSprite>();	
				}
				
				if (goChr[i] != null && goChr[i] != npc2.transform.parent.gameObject)
				{
					goChr[i].SetActive(false);	
				}
				
				// Any id not handled above lands here; for example, id 12 loads sprite "s_1".
				npc2.sprite2D = UIManager.LoadAsset<Sprite>("image/char/n/", "s_" + (chrIdx - 11), false);
				npc2.MakePixelPerfect();
				goChr[i] = npc2.transform.parent.gameObject;
				
				goChr[i].SetActive(true);
			}

			// The listener's slot is drawn 2.5 points smaller: the player at 0.975 instead of 1.0,
			// and other characters at 0.925 instead of 0.95.
			if (goChr[i].name.Equals("player(Clone)"))
			{
				goChr[i].transform.localScale = new Vector2(curTable.listener != i ? 1.0f : 0.975f, curTable.listener != i ? 1.0f : 0.975f);
			}
			else
			{
				goChr[i].transform.localScale = new Vector2(curTable.listener != i ? 0.95f : 0.925f, curTable.listener != i ? 0.95f : 0.925f);
			}
		}
		#endregion chr

		// SetPos runs only after every slot has its object and scale.
		SetPos();

		// DirectAction is not awaited, while PlayVoice is, so StoryAniAfter starts only after the
		// voice clip's length has passed.
		StartCoroutine(DirectAction());

		yield return StartCoroutine(PlayVoice());

		yield return StartCoroutine(StoryAniAfter());
	} // IEnumerator _SetStory()

	private IEnumerator PlayVoice(float delay = 0.0f)
	{
		// Direct 4 is skipped here because DirectAction case 4 plays the voice itself after a
		// one-second delay.
		if (curTable.voice != "-2" && curTable.direct != 4)
		{
			UIManager.Instance.AudioPlay(curTable.voice, delay);
			// The wait covers the clip length only; the delay argument is passed to AudioPlay but
			// not added to this wait.
			yield return new WaitForSeconds(UIManager.GetAudioItemLength(curTable.voice));

			voicePlayFlag = false;
		}
	} // IEnumerator PlayVoice()
	
	// 스토리 진행 중 캐릭터 이펙트, 배경 흔들기 등
	#region DIRECTACTION
	private IEnumerator StoryAniAfter()
	{
		// Reads the row's two animation entries, ani[0] and ani[1], in order.
		for (int i = 0; i < 2; i++)
		{
			StoryTable.AniType aniIdx = (StoryTable.AniType)curTable.ani[i];
			
			switch (aniIdx)
			{
				case StoryTable.AniType.zoomIn0:
				    // Each zoom holds zoomFlag for 0.25 seconds so next cannot advance mid-zoom.
				    zoomFlag = true;
					CameraZoom("Camera_Chr", 1);

					yield return new WaitForSeconds(0.25f);

				    zoomFlag = false;
				    break;
				case StoryTable.AniType.zoomIn1:
				    zoomFlag = true;
					CameraZoom("Camera_Chr", 2);

					yield return new WaitForSeconds(0.25f);

				    zoomFlag = false;
				    break;
				case StoryTable.AniType.zoomOut:
				    zoomFlag = true;
					CameraZoom("Camera_Chr", 0);

					yield return new WaitForSeconds(0.25f);

					zoomFlag = false;
				    break;
				case StoryTable.AniType.none:

				case StoryTable.AniType.fifo:
				
				case StoryTable.AniType.appearL:
				case StoryTable.AniType.appearR:
				case StoryTable.AniType.appearC:
				                    
				case StoryTable.AniType.choiceType0:
				case StoryTable.AniType.choiceType1:
				                        
				case StoryTable.AniType.illust0:
				case StoryTable.AniType.illust1:
				                
				case StoryTable.AniType.illust0end:
				case StoryTable.AniType.illust1end:
				                
				case StoryTable.AniType.inapp:
				case StoryTable.AniType.shake:
				case StoryTable.AniType.flashback:
				case StoryTable.AniType.minicut:
				case StoryTable.AniType.chDress: // S 캐릭터 의상변경 이펙트
				case StoryTable.AniType.voice:
				case StoryTable.AniType.whiteFifo:
					break;
				case StoryTable.AniType.choiceEnd:
					// 다회차 이슈로 인할 라인변경
					foreach (int lineDetail in curTable.LineDetail)
					{
						if (lineDetail != -2)
						{
							// Uses the last LineDetail entry that is not -2; for example, {-2, 15}
							// sets curDialogIdx to 14.
							curDialogIdx = (lineDetail - 1);
						}
					}
					break;
			}
		}
		
		yield return 0;
	}
	
	private IEnumerator DirectAction() // 스토리 진행 후 캐릭터 이펙트
	{
		switch (curTable.direct)
		{
			case 0:
				// Shows narration, waits 2 seconds, writes the line into child narrationNo,
				// cross-fades from the previous child over one second, then waits and advances by
				// itself, which is why the next click ignores direct 0.
				narration.SetActive(true);
				
				yield return new WaitForSeconds(2.0f);

				narration.transform.GetChild(narrationNo).GetChild(0).GetComponent<UILabel>().text = ReplaceString(curTable.Line[0]);

				if (prevNarrationObj != null)
				{
					TweenAlpha.Begin(prevNarrationObj, 1.0f, 0.0f).from = 1.0f;
				}
				TweenAlpha.Begin(narration.transform.GetChild(narrationNo).gameObject, 1.0f, 1.0f).from = 0.0f;
				
				Lumi.TweenResetStart(narration.transform.GetChild(narrationNo).gameObject);
				
				prevNarrationObj = narration.transform.GetChild(narrationNo).gameObject;

				narrationNo++;
				// For example, the first narration writes child 1 and waits 2 seconds, while the
				// fourth writes child 4, raises narrationNo to 5 and waits 4 seconds.
				yield return narrationNo >= 5 ? new WaitForSeconds(4.0f) : new WaitForSeconds(2.0f);
				
				Next();
				break;
			
			case 1:
				// 문 있을때
				for (int i = 0; i < doors.Length; i++)
				{
					// Doors appear and unblock next after one second, but the story moves on only
					// through the openDoor click.
					doors[i].SetActive(true);
				}
				
				yield return new WaitForSeconds(1.0f);
				
				doorFlag = false;
				break;
		    
			case 2:

				GameObject typingGo = UIManager.SetActiveChildReturn("Panel_textTyping", true);
				
				// The label is emptied first, and typingFlag blocks next until typing ends.
				typingGo.transform.GetChild(1).GetComponent<UILabel>().text = string.Empty;

				StartCoroutine(TypingCoroutine(typingGo.transform.GetChild(1).gameObject, curTable.Line[0]));
				break;
				
			case 3:
				fileOpenFlag = true;
				
				// fileObj is kept for the goFileNext handler; fileOpenFlag blocks next, so the
				// form is left only through goFileNext.
				fileObj = UIManager.SetActiveChildReturn("Panel_file", true);
				break;
			
			case 4:
				GameObject typingVoiceGo = UIManager.SetActiveChildReturn("Panel_textTypingVoice", true);
				
				// Shows the text in child 2, then plays the voice after one second and clears
				// voicePlayFlag once the clip length has passed.
				typingVoiceGo.transform.GetChild(2).GetComponent<UILabel>().text = curTable.Line[0];
				
				yield return new WaitForSeconds(1.0f);
				UIManager.Instance.AudioPlay(curTable.voice);
				yield return new WaitForSeconds(UIManager.GetAudioItemLength(curTable.voice));

				voicePlayFlag = false;
				break;

			case 5:
				narration.SetActive(false);
				break;

			case 6:
				// 문 있을때
				for (int i = 0; i < doors.Length; i++)
				{
					doors[i].SetActive(false);
				}
				
				doorFlag = false;
				break;
			
            // Direct 7, 8 and 9 close the typing, file and voice-typing panels that direct 2, 3
            // and 4 opened.
            case 7: UIManager.SetActiveChild("Panel_textTyping", false, 0); break;
            case 8:
				fileOpenFlag = false;
				UIManager.SetActiveChild("Panel_file", false, 0);
				break;
			case 9: UIManager.SetActiveChild("Panel_textTypingVoice", false, 0); break;
				
			default : break;
		}
		
		yield return 0;
	} // IEnumerator DirectAction()
	#endregion DIRECTACTION

	// 스토리 진행 중 캐릭터 이펙트, 배경 흔들기 등
	private IEnumerator StoryAni()
	{
		// The flashback overlay is reset at the start of each row, so it lasts one row unless the
		// row sets flashback again.
		if (GameObject.Find("flashback").transform.GetChild(0).gameObject.activeSelf)
		{
			GameObject.Find("flashback").transform.GetChild(0).gameObject.SetActive(false);
		}

		for (int i = 0; i < 2; i++)
		{
			StoryTable.AniType aniIdx = (StoryTable.AniType)curTable.ani[i];
			
			switch (aniIdx)
			{
				case StoryTable.AniType.none:
					for (int j = 0; j < voiceBoys.Length; j++)
					{
						if (!voiceBoyArr.Contains(j + 1))
						{
							voiceBoys[j].SetActive(false);
						}
					}
					
					voiceBoyArr.Clear();
					break;
				
				case StoryTable.AniType.fifo:
					// Uses the first constants row of type timeFadeIO and waits half of it, so
					// later steps resume mid-fade; for example, a value of 2 waits 1 second.
					int fifoTime = TableBase.GetTable<ConstantsTable>(Enums.Table.constants).Where((ConstantsTable tbl) => { return tbl.type == (int)ConstantsTable.Type.timeFadeIO; }).ElementAt(0).Value;
					UIFramework.Instance.AniFadeInOut(fifoTime);
					yield return new WaitForSeconds(fifoTime / 2f);
					break;
			    
				case StoryTable.AniType.appearL:
				case StoryTable.AniType.appearR:
				case StoryTable.AniType.appearC:
		                break;
		
				case StoryTable.AniType.choiceType0:
				case StoryTable.AniType.choiceType1:
		                break;
		
				// Not awaited; illustOpen keeps the illustFull click blocked for 5.5 seconds.
				case StoryTable.AniType.illust0: StartCoroutine(OpenIllustFull()); break;
				case StoryTable.AniType.illust1: StartCoroutine(OpenIllustFull()); break;
			        
				case StoryTable.AniType.illust0end:
				case StoryTable.AniType.illust1end:
					break;
			        
				case StoryTable.AniType.inapp:
					break;
				case StoryTable.AniType.shake:
			        UIManager.CameraShake("Camera");
		                break;
				case StoryTable.AniType.flashback:
					GameObject.Find("flashback").transform.GetChild(0).gameObject.SetActive(true);
					break;
				case StoryTable.AniType.minicut: StartCoroutine(OpenMiniCut()); break;
				case StoryTable.AniType.chDress:
					break;
				case StoryTable.AniType.voice:
					// VoiceImg ids are 1-based, and -2 entries are skipped. When voiceChr is set,
					// only the matching voice image animates and shows child 1, while the rest are
					// stilled; when voiceChr is -2, the animation state is left as it was.
					for (int j = 0; j < curTable.VoiceImg.Length; j++)
					{
						if (curTable.VoiceImg[j] != -2)
						{
							voiceBoys[curTable.VoiceImg[j] - 1].SetActive(true);
							voiceBoyArr.Add(curTable.VoiceImg[j]);

							if (curTable.voiceChr != -2)
							{
								if (curTable.VoiceImg[j] == curTable.voiceChr)
								{
									voiceBoys[curTable.voiceChr - 1].transform.GetChild(0).GetComponent<UI2DSpriteAnimation>().enabled = true;
									voiceBoys[curTable.voiceChr - 1].transform.GetChild(1).gameObject.SetActive(true);
								}
								else
								{
									voiceBoys[curTable.VoiceImg[j] - 1].transform.GetChild(0).GetComponent<UI2DSpriteAnimation>().enabled = false;
									voiceBoys[curTable.VoiceImg[j] - 1].transform.GetChild(1).gameObject.SetActive(false);
								}
							}
						}
					}
					break;
				case StoryTable.AniType.whiteFifo:
					// The white fade runs only when setSceneBgFlag is false.
					if (!setSceneBgFlag)
					{
						int whiteFifoTime = TableBase.GetTable<ConstantsTable>(Enums.Table.constants).Where((ConstantsTable tbl) => { return tbl.type == (int)ConstantsTable.Type.timeFadeIO; }).ElementAt(0).Value;
						UIFramework.Instance.WhiteAniFadeInOut(whiteFifoTime);
						yield return new WaitForSeconds(whiteFifoTime / 2f);
					}
					break;
				case StoryTable.AniType.choiceEnd: break;
				default:
					break;
			}
		}
		
		yield return 0;
	}
	
	private IEnumerator OpenDoorAction()
	{
		// Starts the rotation tween on the first door's child; after one second doorFlag clears
		// and the story advances.
		doors[0].transform.GetChild(0).GetComponent<TweenRotation>().enabled = true;
		
		yield return new WaitForSeconds(1.0f);
		
		doorFlag = false;
		Next();
	}

	private bool minicutOpen = false;

	private IEnumerator OpenMiniCut()
	{
		minicutOpen = true;

		GameObject go = UIManager.SetActiveChildReturn("Panel_illustMini", true);
		
		// Loads the row's image from the "minicut" bundle and records it in PDataBase the first
		// time it is seen.
		go.transform.GetChild(1).GetChild(0).GetComponent<UI2DSprite>().sprite2D = UIManager.LoadAsset<Sprite>(string.Empty, curTable.img, true, "minicut");
		
		if (!PDataBase.minicut.Contains(curTable.img))
		{
			PDataBase.SetMiniCut(curTable.img);
		}

		// For these 2.5 seconds both the next click and the minicut click are ignored.
		yield return new WaitForSeconds(2.5f);

		minicutOpen = false;
	}

	private bool illustOpen = false;

	private IEnumerator OpenIllustFull()
	{
		illustOpen = true;

		// Shakes the main camera and shows the illustration, then after 2 seconds shows child 1;
		// illustOpen clears 5.5 seconds after opening.
		UIManager.CameraShake("Camera_PrinoTo(Main)");
		
		GameObject go = UIManager.SetActiveChildReturn("Panel_illustFull", true);
		go.transform.GetChild(0).GetComponent<UI2DSprite>().sprite2D = UIManager.LoadAsset<Sprite>(string.Empty, curTable.img, true, "illust");
		
		yield return new WaitForSeconds(2.0f);
		
		go.transform.GetChild(1).gameObject.SetActive(true);
		
		yield return new WaitForSeconds(3.5f);
		
		illustOpen = false;
	}


	private IEnumerator TypingCoroutine(GameObject labelObj, string _text)
	{
		typingFlag = true;
		// Waits half a second, starts HTE typing with the text, then polls isPlaying at each frame
		// end before clearing typingFlag.
		yield return new WaitForSeconds(0.5f);
		labelObj.GetComponent<HTE_forInspector>().originString = _text;
		labelObj.GetComponent<HTE_forInspector>().Begin_Typing();
		
		while (labelObj.GetComponent<HTE_forInspector>().isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		
		typingFlag = false;
	}
	#endregion UI
	
	protected override void EndStory()
	{
		UIManager.SendFirstTimeExperience(0, 0, false, 0);
        // The clear flag is set before TryCloudSave is called, and the lobby then replaces this
        // scene.
        PDataBase.IsClearProlog = true;
        CloudDataManager.Instance.TryCloudSave();
		UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.lobby);
	}
	
	public void OnClick(GameObject gui)
	{
		// Buttons are told apart by their GameObject name, and an empty name is ignored.
		if (gui.name == string.Empty)
			return;
		
		#region BTN

		if (gui.name == "back")
		{
			UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_BACKKEY);
		}
        else if (gui.name == "next")
        {
			// Any running voice, minicut, typing, file form, door or zoom blocks going forward, and a
			// narration row (direct 0) moves on by itself.
			if (voicePlayFlag || minicutOpen || typingFlag || fileOpenFlag || doorFlag || zoomFlag || curTable.direct == 0)
				return;

			Next();
		}
		else if (gui.name == "openDoor")
		{
			// Blocks a second door tween while one is running or while the doors from direct 1 are
			// still appearing.
			if (doorFlag)
				return;
			
			doorFlag = true;
			StartCoroutine(OpenDoorAction());
		}
		else if (gui.name == "minicut")
		{
			if (minicutOpen)
				return;

			// The mini cut panel can be closed only after OpenMiniCut clears minicutOpen.
			UIManager.SetActiveChild("Panel_illustMini", false, 0);

			Next();
		}
		else if (gui.name == "illustFull")
		{
			if (illustOpen)
				return;

			UIManager.SetActiveChild("Panel_illustFull", false, 0);
			
			Next();
		}
		else if (gui.name == "goFileNext")
		{
			// Last and first names come from a fixed child path in the file panel; only newlines
			// are removed, so a value of spaces counts as filled.
			string lastName = fileObj.transform.GetChild(1).GetChild(1).GetChild(1).GetChild(1).GetComponent<UIInput>().value.Replace(Environment.NewLine, string.Empty);
			
			string firstName = fileObj.transform.GetChild(1).GetChild(1).GetChild(1).GetChild(2).GetComponent<UIInput>().value.Replace(Environment.NewLine, string.Empty);
			
			// Both name parts are required; if either is missing, a notice is shown and
			// the story stays on this row.
			if (string.Empty.Equals(lastName) || string.Empty.Equals(firstName))
			{
				UIFramework.Instance.SetNotice(StringTable.GetMent(Enums.StringTableType.main_puSetting_name_toast, 0));
			}
			else
			{
				// The names are stored before Next moves on to the following row.
				PDataBase.SetName(lastName, firstName);
				
				Next();
			}
		}
		
		#endregion BTN
	}
} // class Scene_prologue : DialogManager.cs
