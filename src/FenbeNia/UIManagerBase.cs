using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using XMLTable;

namespace FenbeNia
{
    /// <summary>
    /// Base of UIManager: panel switches found by name, sound through AudioController, camera
    /// helpers and the server time.
    /// </summary>
    public class UIManagerBase<T> : PrinoToSingletonNewGameObject<T> where T : PrinoToSingletonGameObject<T>
    {
        /// <summary>
        /// fName of every voice-table row; these items belong to the voice category.
        /// </summary>
        static HashSet<string> voiceItems;

        protected override void Awake()
        {
            base.Awake();

            // The voice table gives the clip lengths ("00:02:30"); the waits on voices use them.
            foreach (VoiceTable row in TableBase.GetTable<VoiceTable>(Enums.Table.voice))
            {
                TimeSpan length;
                if (TimeSpan.TryParse(row.length, CultureInfo.InvariantCulture, out length))
                    AudioController.SetItemLength(row.fName, (float)length.TotalSeconds);
            }
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }

        #region Panels

        /// <summary>
        /// Shows or hides child idx of the panel named so. Panels stay active and switch their
        /// children, because GameObject.Find only finds active objects.
        /// </summary>
        public static void SetActiveChild(string name, bool active, int idx = 0)
        {
            GameObject panel = GameObject.Find(name);
            if (panel != null)
                panel.transform.GetChild(idx).gameObject.SetActive(active);
        }

        /// <summary>
        /// SetActiveChild on child 0, returning that child (null if no panel is named so). The
        /// callers pass flag true for popups; the switch is the same.
        /// </summary>
        public static GameObject SetActiveChildReturn(string name, bool active, bool flag = false)
        {
            GameObject panel = GameObject.Find(name);
            if (panel == null)
                return null;

            GameObject child = panel.transform.GetChild(0).gameObject;
            child.SetActive(active);
            return child;
        }

        /// <summary>
        /// Whether child idx of the panel named so is shown; false when no such panel is active.
        /// </summary>
        public static bool IsActiveChild(string name, int idx = 0)
        {
            GameObject panel = GameObject.Find(name);
            if (panel == null)
                return false;

            return panel.transform.GetChild(idx).gameObject.activeSelf;
        }

        /// <summary>
        /// Shows or hides the parent of the object named so.
        /// </summary>
        public static void SetActiveParent(string name, bool active)
        {
            GameObject go = GameObject.Find(name);
            if (go != null)
                go.transform.parent.gameObject.SetActive(active);
        }

        /// <summary>
        /// Adds count copies of prefab to the grid, one per step; Current is the array of the
        /// children made so far, element i being made at step i.
        /// </summary>
        public static IEnumerator AddGridChild(UIGrid grid, GameObject prefab, int count)
        {
            GameObject[] children = new GameObject[count];

            for (int i = 0; i < count; i++)
            {
                children[i] = NGUITools.AddChild(grid.gameObject, prefab);
                grid.Reposition();
                yield return children;
            }
        }

        #endregion

        #region Audio

        /// <summary>
        /// Plays a sound effect, after delay seconds. Voices (flag true, or a voice-table file)
        /// play in the voice category, the rest in the sound category.
        /// </summary>
        public void AudioPlay(string audioId, float delay = 0, bool flag = false)
        {
            Enums.AudioCategory category = (flag || IsVoiceItem(audioId)) ? Enums.AudioCategory.voice : Enums.AudioCategory.sound;
            AudioController.Play(audioId, category.ToString(), delay);
        }

        /// <summary>
        /// Plays the item as the music, in place of the music playing. With flag true, music that
        /// already plays this item goes on undisturbed. A voice-table file stays a voice item, so
        /// pausing or stopping the voice category reaches it.
        /// </summary>
        public void AudioPlayMusic(string audioId, bool flag = false)
        {
            if (flag && AudioController.IsPlaying(audioId))
                return;

            if (IsVoiceItem(audioId))
            {
                AudioController.StopMusic();
                AudioController.Play(audioId, Enums.AudioCategory.voice.ToString());
            }
            else
                AudioController.PlayMusic(audioId);
        }

        public static void AudioStopMusic(float fadeOut)
        {
            AudioController.StopMusic(fadeOut);
        }

        public static void AudioStopCategory(Enums.AudioCategory category)
        {
            AudioController.StopCategory(category.ToString());
        }

        /// <summary>
        /// Clip length in seconds.
        /// </summary>
        public static float GetAudioItemLength(string audioId)
        {
            return AudioController.GetItemLength(audioId);
        }

        /// <summary>
        /// Seconds the item has played.
        /// </summary>
        public static float GetPlayingAudioObjectTime(string audioId)
        {
            return AudioController.GetPlayingTime(audioId);
        }

        /// <summary>
        /// Seconds left to play.
        /// </summary>
        public static float GetPlayingAudioObjectTimeEnd(string audioId)
        {
            return AudioController.GetRemainingTime(audioId);
        }

        /// <summary>
        /// Volume 0 to 1.
        /// </summary>
        public static void SetAudioVolume(Enums.AudioCategory category, float volume)
        {
            AudioController.SetCategoryVolume(category.ToString(), volume);
        }

        public static void SetMusic(bool on)
        {
            AudioController.MuteCategory(Enums.AudioCategory.music.ToString(), !on);
        }

        /// <summary>
        /// Everything but the music: effects and voices.
        /// </summary>
        public static void SetSound(bool on)
        {
            AudioController.MuteCategory(Enums.AudioCategory.sound.ToString(), !on);
            AudioController.MuteCategory(Enums.AudioCategory.voice.ToString(), !on);
        }

        static bool IsVoiceItem(string audioId)
        {
            if (voiceItems == null)
            {
                voiceItems = new HashSet<string>();
                foreach (VoiceTable row in TableBase.GetTable<VoiceTable>(Enums.Table.voice))
                    voiceItems.Add(row.fName);
            }

            return voiceItems.Contains(audioId);
        }

        #endregion

        #region Camera

        /// <summary>
        /// Lets the cameras take touches or not, by switching the Camera behaviours.
        /// </summary>
        public static void CameraInput(bool enable = true)
        {
            foreach (Camera cam in FindObjectsOfType<Camera>())
                cam.enabled = enable;
        }

        /// <summary>
        /// Shakes the camera named so for half a second.
        /// </summary>
        public static void CameraShake(string cameraName)
        {
            GameObject cam = GameObject.Find(cameraName);
            if (cam != null)
                Instance.StartCoroutine(Shake(cam.transform));
        }

        static IEnumerator Shake(Transform cam)
        {
            Vector3 origin = cam.localPosition;
            float end = Time.time + 0.5f;

            while (Time.time < end)
            {
                cam.localPosition = origin + new Vector3(UnityEngine.Random.Range(-0.02f, 0.02f), UnityEngine.Random.Range(-0.02f, 0.02f), 0f);
                yield return null;
            }

            cam.localPosition = origin;
        }

        #endregion

        /// <summary>
        /// Asks the server for its time and keeps it in PDataBase.serverTime, which the daily
        /// reward, daily missions and daily package wait for.
        /// </summary>
        public void GetServerTimer()
        {
            StartCoroutine(_GetServerTimer());
        }

        IEnumerator _GetServerTimer()
        {
            WWW www = new WWW(Constants.urlTimer);
            yield return www;

            if (www.error != null)
            {
                Debug.LogError(www.error);
                yield break;
            }

            JSONObject data = new JSONObject(www.text);
            PDataBase.serverTime = DateTime.Parse(data["Item"][0]["servertime"].str);
        }
    }
}
