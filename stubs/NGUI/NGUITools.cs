// Stand-in for the NGUI UI toolkit (Tasharen): NGUITools (child helpers) and Localization (texts by key
// from the CSV file Resources/Localization.txt, first line "KEY,<language>,<language>...").
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUITools
{
    // Instantiates the prefab under the parent with a zero local position and rotation and a unit scale.
    // A null prefab adds an empty child.
    public static GameObject AddChild(this GameObject parent, GameObject prefab)
    {
        GameObject go = prefab != null ? Object.Instantiate(prefab) : new GameObject("New Game Object");
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
        return go;
    }

    // Detaches every child and destroys it (at the end of the frame).
    public static void DestroyChildren(this Transform t)
    {
        while (t.childCount > 0)
        {
            Transform child = t.GetChild(0);
            child.parent = null;
            Object.Destroy(child.gameObject);
        }
    }
}

public static class Localization
{
    const string LanguageKey = "Language";

    static string[] sLanguages;
    static Dictionary<string, string[]> sTexts;

    // The current language, kept in PlayerPrefs; at first the file's first language.
    public static string language
    {
        get
        {
            Load();
            string fallback = sLanguages != null && sLanguages.Length > 0 ? sLanguages[0] : "";
            return PlayerPrefs.GetString(LanguageKey, fallback);
        }
        set
        {
            PlayerPrefs.SetString(LanguageKey, value);
        }
    }

    // The text for the key in the current language (the first language if the file lacks that one);
    // the key itself if the file has no such key or is not there.
    public static string Get(string key)
    {
        if (!Load() || key == null)
            return key;
        string[] values;
        if (!sTexts.TryGetValue(key, out values))
            return key;
        int index = System.Array.IndexOf(sLanguages, language);
        if (index < 0)
            index = 0;
        return index < values.Length ? values[index] : "";
    }

    static bool Load()
    {
        if (sTexts != null)
            return true;
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        if (asset == null || string.IsNullOrEmpty(asset.text))
            return false;

        List<List<string>> rows = ReadCsv(asset.text);
        if (rows.Count == 0 || rows[0].Count < 2)
            return false;
        sLanguages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
        sTexts = new Dictionary<string, string[]>();
        for (int i = 1; i < rows.Count; ++i)
        {
            List<string> row = rows[i];
            if (row.Count == 0 || row[0].Length == 0)
                continue;
            string[] values = new string[sLanguages.Length];
            for (int j = 0; j < values.Length; ++j)
                values[j] = j + 1 < row.Count ? row[j + 1].Replace("\\n", "\n") : "";
            sTexts[row[0]] = values;
        }
        return true;
    }

    // Comma-separated rows; a field in double quotes may hold commas, line breaks and "" for a quote.
    static List<List<string>> ReadCsv(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; ++i)
        {
            char c = text[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                {
                    field.Append('"');
                    ++i;
                }
                else if (c == '"')
                {
                    quoted = false;
                }
                else
                {
                    field.Append(c);
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',')
            {
                row.Add(field.ToString());
                field.Clear();
            }
            else if (c == '\n' || c == '\r')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    ++i;
                row.Add(field.ToString());
                field.Clear();
                if (row.Count > 1 || row[0].Length > 0)
                    rows.Add(row);
                row = new List<string>();
            }
            else if (c != '\uFEFF')
            {
                field.Append(c);
            }
        }
        row.Add(field.ToString());
        if (row.Count > 1 || row[0].Length > 0)
            rows.Add(row);
        return rows;
    }
}
