// Stand-in for the publisher Day7's ad SDK (Day7ADLib): banner, front, middle and main-icon ads.
// No ads are shown here: Init reports success, the ad calls only log, and ad-free mode is remembered.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Day7ADLib : SA.Common.Pattern.Singleton<Day7ADLib>
{
    public enum Brand
    {
        _ALSAVIO = 0
    }

    public enum Orientation
    {
        Portrait = 0
    }

    public enum AniType
    {
        scale = 0
    }

    // Raised by Init with the result of the SDK start-up.
    public static event Action<bool> InitAdComplete;

    public bool isInitSuccess { get; private set; }

    // True once SetAdFree has been called; the host can read it.
    public bool IsAdFree { get; private set; }

    // Unity SystemLanguage names mapped to ISO 639-1 codes; any other language gives "en".
    static readonly Dictionary<string, string> languageCodes = new Dictionary<string, string>
    {
        { "Korean", "ko" },
        { "English", "en" },
        { "Japanese", "ja" },
        { "Chinese", "zh" },
        { "ChineseSimplified", "zh" },
        { "ChineseTraditional", "zh" },
        { "German", "de" },
        { "French", "fr" },
        { "Spanish", "es" },
        { "Italian", "it" },
        { "Portuguese", "pt" },
        { "Russian", "ru" },
        { "Thai", "th" },
        { "Vietnamese", "vi" },
        { "Indonesian", "id" }
    };

    public void Init(Brand brand, Orientation o, Vector2 resolution, SystemLanguage lang)
    {
        Debug.Log("[Day7ADLib] Init " + brand + " " + o + " " + resolution.x + "x" + resolution.y + " " + lang);
        isInitSuccess = true;
        if (InitAdComplete != null)
            InitAdComplete(true);
    }

    public void SetAdFree()
    {
        Debug.Log("[Day7ADLib] SetAdFree");
        IsAdFree = true;
    }

    public void ShowADFront(AniType t)
    {
        Debug.Log("[Day7ADLib] ShowADFront " + t + (IsAdFree ? " (ad-free, skipped)" : ""));
    }

    public void ShowADMid(AniType t)
    {
        Debug.Log("[Day7ADLib] ShowADMid " + t + (IsAdFree ? " (ad-free, skipped)" : ""));
    }

    public void ShowADMainIcon()
    {
        Debug.Log("[Day7ADLib] ShowADMainIcon" + (IsAdFree ? " (ad-free, skipped)" : ""));
    }

    public void HideADMainIcon()
    {
        Debug.Log("[Day7ADLib] HideADMainIcon");
    }

    public string GetLanguageCode(SystemLanguage lang)
    {
        string code;
        if (languageCodes.TryGetValue(lang.ToString(), out code))
            return code;
        return "en";
    }
}
