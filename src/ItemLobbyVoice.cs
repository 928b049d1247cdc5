/*
 * Lists one character voice line as a row that can be played and, once owned, ticked for
 * selection. InitUi colors the text and sets the check, lock and equalizer parts by ownership.
 * ToggleVoice adds or removes the voice in the character's selected set. PlayVoice stops other
 * voices, plays this one, and runs a coroutine that highlights the row for the clip's length
 * before StopVoice restores it.
 */
using System.Collections;
using UnityEngine;
using static Enums;
using XMLTable;
using FenbeNia;

public class ItemLobbyVoice : MonoBehaviour 
{
    public VoiceTable tbl;

    Coroutine routine;

    /// <summary>
    /// Mirrors the enabled state so PlayVoice only starts a coroutine while the object is active,
    /// since Unity will not start one on an inactive object.
    /// </summary>
    bool activeFlag;

    void OnEnable()
    {
        activeFlag = true;
    }

    void OnDisable()
    {
        activeFlag = false;
    }

    public void InitUi(VoiceTable _tbl)
    {
        tbl = _tbl;
        string szColor = string.Empty;
        string szMent = string.Empty;
        
        // Owned lines use the NGUI color code [ffffff], and locked lines use the grey [707070].
        if (PDataBase.items.Contains(tbl.id))
        {
            szColor = "[ffffff]";

            szMent = string.Format("{0}{1}", szColor, tbl.text);
        }
        else
        {
            szColor = "[707070]";

            szMent = string.Format("{0}{1}", szColor, tbl.text);
        }

        GetComponentInChildren<UILabel>().text = szMent;
        transform.Find("check").GetComponent<UISprite>().spriteName =
            !PData.boy[tbl.boyIdx].selectedVoice.Contains(tbl.id) ? "voice_check1_off" : "voice_check1_on";
        
        // The check button only accepts clicks for owned voices, and the lock and equalizer icons
        // switch on the same test.
        transform.Find("check").GetComponent<BoxCollider>().enabled = PDataBase.items.Contains(tbl.id);
        transform.GetChild(1).Find("lock").gameObject.SetActive(!PDataBase.items.Contains(tbl.id));
        transform.GetChild(1).Find("eq").gameObject.SetActive(PDataBase.items.Contains(tbl.id));
    }

    public void ToggleVoice()
    {
        // Edits the character's selectedVoice set in place, then sets the check sprite to match
        // the new state.
        var list = PData.boy[tbl.boyIdx].selectedVoice;
        if (list.Contains(tbl.id))
        {
            list.Remove(tbl.id);
            transform.Find("check").GetComponent<UIButton>().normalSprite = "voice_check1_off";
        }
        else
        {
            list.Add(tbl.id);
            transform.Find("check").GetComponent<UIButton>().normalSprite = "voice_check1_on";
        }
    }

    public void PlayVoice()
    {
        // For a locked voice, shows the table's cond text as a notice instead of playing.
        if (!PDataBase.items.Contains(tbl.id))
        {
            PrinoToSingletonGameObject<UIFramework>.Instance.SetNotice(tbl.cond);
            return;
        }

        // Stops the whole voice category first, so only one voice is heard at a time.
        UIManagerBase<UIManager>.AudioStopCategory(AudioCategory.voice);

        PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay(tbl.fName);
        if (activeFlag)
        {
            // StartCoroutine runs _PlayVoice up to its first yield before this assignment, so
            // inside it routine still holds the previous run.
            routine = StartCoroutine(_PlayVoice());
        }
    }

    IEnumerator _PlayVoice()
    {
        string audioId = tbl.fName;
        // Stops the earlier highlight coroutine, if any, so a replay restarts the timer.
        if (routine != null)
            StopCoroutine(routine);

        // Swaps the white color code for the highlight color [85daec] and starts the equalizer
        // animation.
        GetComponentInChildren<UILabel>().text =
            string.Format("[85daec]{0}", GetComponentInChildren<UILabel>().text.Replace("[ffffff]", string.Empty));
        GetComponentInChildren<UISpriteAnimation>().enabled = true;
        // Waits the clip's length, looked up by file name, then restores the row.
        yield return new WaitForSeconds(UIManagerBase<UIManager>.GetAudioItemLength(audioId));
        StopVoice();
    }

    public void StopVoice()
    {
        StopCoroutine(routine);
        // Puts back the white code and shows the static equalizer sprite.
        GetComponentInChildren<UILabel>().text = string.Format("[ffffff]{0}",GetComponentInChildren<UILabel>().text.Replace("[85daec]", string.Empty)); 
        GetComponentInChildren<UISpriteAnimation>().enabled = false;
        GetComponentInChildren<UISpriteAnimation>().GetComponent<UISprite>().spriteName = "equalizeroff";
    }

    public bool IsPlaying()
    {
        // Asks the audio controller about this voice's file name, not the coroutine's state.
        return AudioController.IsPlaying(tbl.fName);
    }
}
