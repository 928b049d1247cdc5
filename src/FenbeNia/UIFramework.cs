/*
 * Runs the game's shared overlay UI from one singleton object: a modal popup with one- or
 * two-button layouts, queued toasts and top notices, a loading bar, full-screen fade overlays, and
 * debug-only buttons that change player data. OpenPopup and the three fade methods all store their
 * callback in the same act field. ClosePopup runs that callback with the stored argument, and
 * AniFadeAction runs it with null; each clears it afterwards, so it fires at most once. OnClick
 * sets ok before ending the popup layer, and ClosePopup reads ok and puType to decide whether the
 * callback runs. Update passes queued messages, one per frame, to SetToast and SetNotice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FenbeNia {
    /// <summary>
    /// UIFW.
    /// </summary>
    public class UIFramework : PrinoToSingletonGameObject<UIFramework> {
        Vector2 scrollViewVector = Vector2.zero;

		/// <summary>
		/// A single callback slot shared by the popup and the fade methods; a later OpenPopup, or a
		/// fade call that has a callback, replaces whatever is pending.
		/// </summary>
		System.Action<object> act = null;
		/// <summary>
		/// The argument ClosePopup hands to act; AniFadeAction ignores it and passes null.
		/// </summary>
		object arg = null;

        /// <summary>
        /// 팝업버튼 타입.
        /// </summary>
        public enum ButtonType {
            one,
            two,
        }

        /// <summary>
        /// The layout of the open popup (0 or 1), kept so ClosePopup knows which button array to
        /// inspect.
        /// </summary>
        byte puType = 0;
        /// <summary>
        /// Set only by an OK click, and reset by OpenPopup and after a callback runs; it lets a
        /// two-button popup run its callback only when confirmed.
        /// </summary>
        bool ok = false;
        public void OnClick(GameObject gui) {
            print("[ PrinoTo F/W Log ] " + System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType + " " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " : " + gui.name);

            if (gui.name == "")
                return;

            // OK marks the popup as confirmed before ending its layer, whereas the cancel buttons
            // end it with ok still false.
            if (gui.name == "PRINOTO_PopupOk") {
                ok = true;
                FindObjectOfType<Layer_PrinotoPopup>().EndLayer();
            } else if (gui.name == "PRINOTO_PopupCancel") {
                FindObjectOfType<Layer_PrinotoPopup>().EndLayer();
            } else if (gui.name == "PRINOTO_PopupChargeCancel") {
                FindObjectOfType<Layer_PrinotoChargePopup>().EndLayer();
            }
        }

        void OnGUI() {
            // In debug builds only, a column of buttons at the right screen edge changes player
            // data directly, by one step per press.
            if (Lumi.IsDebugBuild())
            {
                // Wealth indexes 0, 1 and 2 are used in the same order as WealthInfo.Type gacha,
                // voice and cash.
                if (GUI.Button(new Rect(Screen.width - 200.0f, 0, 200, 100), WealthInfo.Type.gacha.ToString()))
                {
                    PDataBase.wealth[0].AddValue(1);
                }
                if (GUI.Button(new Rect(Screen.width - 200.0f, 100, 200, 100), WealthInfo.Type.voice.ToString()))
                {
                    PDataBase.wealth[1].AddValue(1);
                }

                // This button's caption is the current cash amount; each press adds 100000 and
                // requests a cloud save.
                if (GUI.Button(new Rect(Screen.width - 200.0f, 200, 200, 100), PDataBase.wealth[2].Value.ToString()))
                {
                    PDataBase.wealth[2].AddValue(100000);
                    CloudDataManager.Instance.TryCloudSave();
                }

                if (GUI.Button(new Rect(Screen.width - 200.0f, 300, 200, 100), "호감도+100"))
                {
                    PData.boy[0].Fp += 100;
                    PData.boy[1].Fp += 100;
                    PData.boy[2].Fp += 100;
                    PData.boy[3].Fp += 100;
                    PData.boy[4].Fp += 100;
                    PData.boy[5].Fp += 100;
                }

                if (GUI.Button(new Rect(Screen.width - 400.0f, 0, 200, 100), "프롤로그 스킵"))
                {
                    PDataBase.IsClearProlog = true;
                }

                if (GUI.Button (new Rect (Screen.width - 400.0f, 100, 200, 100), "에피소드 +"))
				{
					PData.CurEpisode++;
                    Debug.LogError(PData.CurEpisode);
				}

                if (GUI.Button(new Rect(Screen.width - 400.0f, 200, 200, 100), "성장포인트 +50"))
                {
                    PData.GP += 50;
                }
            }
        }

        public GameObject popup = null;
        public GameObject[] popupType;
        public GameObject chargeInducePopup = null;
        public UILabel title = null;
        public UISprite popupSprite = null;
        public GameObject[] label;
        public GameObject[] btn1;
        public GameObject[] btn2;
        public GameObject litRotAni = null;

        public GameObject toast = null;
        Queue<string> toastQueue = new Queue<string>();
        public GameObject notice = null;
        Queue<string> noticeQueue = new Queue<string>();

        public UIProgressBar loading = null;
        public GameObject loadingSprite = null;

        public GameObject[] bgBlackFade;

        /// <summary>
        /// 토스트 팝업 이벤트 발생시 실행됨.
        /// </summary>
        void Update() {
            // At most one toast and one notice are taken per frame, and only while that object is
            // inactive, so queued messages appear one after another instead of replacing a message
            // still on screen.
            if (toastQueue.Count > 0 && !toast.activeSelf) {
                SetToast(toastQueue.Dequeue());
            }

            if (noticeQueue.Count > 0 && !notice.activeSelf) {
                SetNotice(noticeQueue.Dequeue());
            }
        }

        public void OpenChargeInducePopup(bool flag)
        {
            chargeInducePopup.SetActive(flag);
        }

        /// <summary>
        /// 일반 팝업 오픈.
        /// </summary>
        /// <param name="text">텍스트.</param>
        /// <param name="title">타이틀.</param>
        /// <param name="type">버튼타입.</param>
        /// <param name="act">팝업 닫힐때 실행 아규먼트.</param>
        public void OpenPopup(string text, string title = "NOTICE", ButtonType type = ButtonType.one, System.Action<object> act = null, object arg = null, byte puType = 0, string spriteName = null, bool ani = false) {
            // Clears any OK left from a previous popup, so the new one starts unconfirmed.
            ok = false;

            // Overwrites any pending callback, including one stored by a fade method.
            this.act = act;
            this.arg = arg;
            this.puType = puType;

            popup.SetActive(true);
            popupType[puType].SetActive(true);
            // XOR with 1 picks the other layout: puType 0 shows index 0 and hides 1, and puType 1
            // shows 1 and hides 0.
            popupType[puType ^ 1].SetActive(false);
            this.title.text = title;

            popupSprite.spriteName = spriteName;

            label[puType].GetComponent<UILabel>().text = text;

            if (puType == 0)
            {
                // All buttons of the layout are hidden first, then the one whose index is the
                // ButtonType value is shown: one is index 0, two is index 1.
                foreach (GameObject g in btn1)
                {
                    g.SetActive(false);
                }
                btn1[(int)type].SetActive(true);
            }
            else if (puType == 1)
            {
                foreach (GameObject g in btn2)
                {
                    g.SetActive(false);
                }
                btn2[(int)type].SetActive(true);
            }

            if (ani)
                litRotAni.SetActive (true);

            PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay(Constants.mainSFXPu);
        }

        /// <summary>
        /// 일반 팝업 닫기.
        /// </summary>
        public void ClosePopup() {
            popup.SetActive(false);

            if (litRotAni && litRotAni.activeSelf)
                litRotAni.SetActive (false);

            // A callback runs when the one-button variant was shown (btn1[0] active) or OK was
            // pressed. For example, a ButtonType.two popup closed by cancel leaves btn1[0]
            // inactive and ok false, so its callback is dropped.
            if (puType == 0 && act != null)
            {
                if (btn1[0].activeSelf || ok)
                {
                    act(arg);
                    act = null;
                    ok = false;
                }
                else
                {
                    // A cancel drops the callback, so a later AniFadeAction cannot run it.
                    act = null;
                }
            }

            if (puType == 1 && act != null)
            {
                // The same rule for the second layout, checked against btn2.
                if (btn2[0].activeSelf || ok)
                {
                    act(arg);
                    act = null;
                    ok = false;
                }
                else
                {
                    // A cancel drops the callback, so a later AniFadeAction cannot run it.
                    act = null;
                }
            }
        }

        public bool isPopup() {
            return popup.activeSelf;
        }

        /// <summary>
        /// 토스트 팝업 실행.
        /// </summary>
        /// <param name="text">텍스트.</param>
        public void SetToast(string text) {
            // Deactivating and then reactivating makes Unity call OnDisable and OnEnable again,
            // which restarts the toast even if it was already showing; the text is wrapped in NGUI
            // colour markup.
            toast.SetActive(false);
            toast.SetActive(true);
            toast.GetComponentInChildren<UILabel>().text = string.Format("[85daec]{0}[-]", text);
        }

        /// <summary>
        /// 토스트 팝업 이벤트 발생시 큐에 저장.
        /// </summary>
        /// <param name="text">텍스트.</param>
        public void SetToastQueue(string text) {
            toastQueue.Enqueue(text);
        }

        /// <summary>
        /// 상단 공지 실행.
        /// </summary>
        /// <param name="text">텍스트.</param>
        public void SetNotice(string text) {
            // The same restart as SetToast, but the text is shown without colour markup.
            notice.SetActive(false);
            notice.SetActive(true);
            notice.GetComponentInChildren<UILabel>().text = text;
        }

        public void SetNoticeQueue(string text) {
            noticeQueue.Enqueue(text);
        }

        /// <summary>
        /// Must run as a coroutine for the hiding step to happen. It shows the bar's parent and
        /// sets the progress, then hides the parent after a short wait only when setInactive is
        /// true and value is exactly 1; Loading(0.5f, true) leaves the bar visible at half.
        /// </summary>
        public IEnumerator Loading(float value, bool setInactive = false) {
            GameObject loadingParent = loading.transform.parent.gameObject;
            if (loadingParent.activeSelf == false) {
                loadingParent.SetActive(true);
            }

            loading.value = value;

            if (setInactive && loading.value == 1.0f) {
                yield return new WaitForSeconds(0.001f);
                loadingParent.SetActive(false);
            }
        }

        public float AniFadeIn(bool forward = true, float duration = -1, System.Action<object> act = null) {
            // A duration of -1 means use the timeFadeIO constant from the constants table; any
            // other value, including 0, is used as given.
            duration = (duration != -1 ? duration : XMLTableManager.constantsTable[(int)XMLTable.ConstantsTable.Type.timeFadeIO].Value);

            bgBlackFade[0].SetActive(true);
            // Forward fades the overlay from alpha 1 to 0, otherwise from 0 to 1; the third
            // argument is the target alpha, and from sets the start.
            if (forward)
            {
                TweenAlpha.Begin(bgBlackFade[0], duration, 0.0f, 0.0f).from = 1.0f;
            }
            else
            {
                TweenAlpha.Begin(bgBlackFade[0], duration, 1.0f, 0.0f).from = 0.0f;
            }

            // A null callback leaves any pending one in place instead of clearing it.
            if (act != null)
            {
                this.act = act;
            }

            // The duration is returned so callers can wait that long before acting.
            return duration;
        }

        public float AniFadeInOut(float duration = -1, System.Action<object> act = null) {
            duration = (duration != -1 ? duration : XMLTableManager.constantsTable[(int)XMLTable.ConstantsTable.Type.timeFadeIO].Value);

            bgBlackFade[1].SetActive(true);
            // This overlay's tween is set up on the object itself; only its duration is changed
            // here.
            bgBlackFade[1].GetComponent<TweenAlpha>().duration = duration;
            if ( act != null )
            {
                this.act = act;
            }

            return duration;
        }

        public float WhiteAniFadeInOut(float duration = -1, System.Action<object> act = null) {
            duration = (duration != -1 ? duration : XMLTableManager.constantsTable[(int)XMLTable.ConstantsTable.Type.timeFadeIO].Value);

            bgBlackFade[2].SetActive(true);
            bgBlackFade[2].GetComponent<TweenAlpha>().duration = duration;
            if (act != null) {
                this.act = act;
            }

            return duration;
        }

        public void AniFadeAction() {
            // Runs the pending callback with a null argument, then clears it; if a popup's
            // callback is pending, this runs that one instead.
            if (act != null) {
                act(null);
                act = null;
            }
        }

        public void SetActiveBanner(bool active) {
            // Looks up the direct child named bgBanner by name.
            transform.Find("bgBanner").gameObject.SetActive(active);
        }
    }
}
