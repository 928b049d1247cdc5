// Stand-in for ClockStone Audio Toolkit's AudioController: plays audio items by ID in categories
// ("music", "sound", "voice"). There is no sound: an item "plays" for its clip length in game time
// (UnityEngine.Time.time). Item lengths come from SetItemLength, else a placeholder clip of 1 second.
// The playing state lives on one AudioController object (found, or created and kept across scene loads).
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    const float PlaceholderLength = 1f;

    static readonly Dictionary<string, float> sLengths = new Dictionary<string, float>();
    static AudioController sInstance;

    class PlayingItem
    {
        public string id;
        public string category;
        public float length;
        // Game time at which the item starts (after its delay); while paused, the seconds played so far.
        public float startTime;
        public bool paused;
        public float pausedAt;

        public float Played(float now)
        {
            float played = paused ? pausedAt : now - startTime;
            return played < 0f ? 0f : played;
        }
    }

    class CategoryState
    {
        public float volume = 1f;
        public bool muted;
    }

    readonly List<PlayingItem> mPlaying = new List<PlayingItem>();
    readonly Dictionary<string, CategoryState> mCategories = new Dictionary<string, CategoryState>();

    static AudioController Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = FindObjectOfType<AudioController>();
                if (sInstance == null)
                {
                    GameObject go = new GameObject("AudioController");
                    sInstance = go.AddComponent<AudioController>();
                    DontDestroyOnLoad(go);
                }
            }
            return sInstance;
        }
    }

    // The items still playing or paused; finished ones are dropped.
    static List<PlayingItem> Items()
    {
        List<PlayingItem> items = Instance.mPlaying;
        float now = Time.time;
        items.RemoveAll(p => !p.paused && now - p.startTime >= p.length);
        return items;
    }

    CategoryState Category(string category)
    {
        CategoryState state;
        if (!mCategories.TryGetValue(category ?? "", out state))
        {
            state = new CategoryState();
            mCategories[category ?? ""] = state;
        }
        return state;
    }

    // Starts the item in the category after `delay` seconds; a delayed item counts as playing from now.
    public static void Play(string audioID, string category, float delay = 0f)
    {
        PlayingItem item = new PlayingItem();
        item.id = audioID;
        item.category = category;
        item.length = GetItemLength(audioID);
        item.startTime = Time.time + (delay > 0f ? delay : 0f);
        Items().Add(item);
    }

    // Plays the item as the music, in place of whatever music plays.
    public static void PlayMusic(string audioID)
    {
        StopCategory("music");
        Play(audioID, "music");
    }

    public static void StopMusic()
    {
        StopCategory("music");
    }

    // Music playing fades out over fadeOut seconds and stops then; paused music stops at once.
    public static void StopMusic(float fadeOut)
    {
        if (fadeOut <= 0f)
        {
            StopCategory("music");
            return;
        }
        float now = Time.time;
        List<PlayingItem> items = Items();
        for (int i = items.Count - 1; i >= 0; --i)
        {
            PlayingItem p = items[i];
            if (p.category != "music")
                continue;
            if (p.paused)
                items.RemoveAt(i);
            else if (p.startTime + p.length > now + fadeOut)
                p.length = now + fadeOut - p.startTime;
        }
    }

    public static void StopCategory(string category)
    {
        Items().RemoveAll(p => p.category == category);
    }

    public static void PauseCategory(string category)
    {
        float now = Time.time;
        foreach (PlayingItem p in Items())
        {
            if (p.category == category && !p.paused)
            {
                p.pausedAt = p.Played(now);
                p.paused = true;
            }
        }
    }

    public static void UnpauseCategory(string category)
    {
        float now = Time.time;
        foreach (PlayingItem p in Items())
        {
            if (p.category == category && p.paused)
            {
                p.startTime = now - p.pausedAt;
                p.paused = false;
            }
        }
    }

    public static void UnpauseAll()
    {
        float now = Time.time;
        foreach (PlayingItem p in Items())
        {
            if (p.paused)
            {
                p.startTime = now - p.pausedAt;
                p.paused = false;
            }
        }
    }

    // True while the item plays (not paused); string.Empty asks about any item.
    public static bool IsPlaying(string audioID)
    {
        return Current(audioID) != null;
    }

    // The most recently started unpaused instance of the item (any item for string.Empty).
    static PlayingItem Current(string audioID)
    {
        List<PlayingItem> items = Items();
        for (int i = items.Count - 1; i >= 0; --i)
        {
            PlayingItem p = items[i];
            if (!p.paused && (string.IsNullOrEmpty(audioID) || p.id == audioID))
                return p;
        }
        return null;
    }

    public static float GetItemLength(string audioID)
    {
        float length;
        if (audioID != null && sLengths.TryGetValue(audioID, out length))
            return length;
        return PlaceholderLength;
    }

    public static void SetItemLength(string audioID, float seconds)
    {
        sLengths[audioID] = seconds;
    }

    // Seconds the item has played; 0 if it is not playing.
    public static float GetPlayingTime(string audioID)
    {
        PlayingItem p = Current(audioID);
        return p != null ? p.Played(Time.time) : 0f;
    }

    // Seconds left to play; 0 if it is not playing.
    public static float GetRemainingTime(string audioID)
    {
        PlayingItem p = Current(audioID);
        return p != null ? p.length - p.Played(Time.time) : 0f;
    }

    public static void SetCategoryVolume(string category, float volume)
    {
        Instance.Category(category).volume = volume;
    }

    public static float GetCategoryVolume(string category)
    {
        return Instance.Category(category).volume;
    }

    public static void MuteCategory(string category, bool mute)
    {
        Instance.Category(category).muted = mute;
    }

    public static bool IsCategoryMuted(string category)
    {
        return Instance.Category(category).muted;
    }
}
