using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace FenbeNia
{
    /// <summary>
    /// Small helpers for strings, tables and NGUI objects.
    /// </summary>
    public static class Lumi
    {
        /// <summary>
        /// Drops everything up to and including word and reads the rest as a number, e.g.
        /// "bcstVoiceItem3" with "bcstVoiceItem" gives 3.
        /// </summary>
        public static int StringRemove0UptoWord(this string s, string word)
        {
            return int.Parse(s.Remove(0, s.IndexOf(word) + word.Length));
        }

        /// <summary>
        /// Reads "x,y" into a Vector2. The callers always pass flag false; it changes nothing.
        /// </summary>
        public static Vector2 StringToVector2(this string s, char separator, bool flag = false)
        {
            string[] parts = s.Split(separator);
            return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Index of the bracket holding value: the last i with thresholds[i] <= value, 0 below the
        /// first. {1,4,8} with 5 gives 1.
        /// </summary>
        public static int GetArrayIdx(this int[] thresholds, int value)
        {
            int idx = 0;
            for (int i = 0; i < thresholds.Length; i++)
            {
                if (thresholds[i] <= value)
                    idx = i;
            }
            return idx;
        }

        /// <summary>
        /// One element picked at random.
        /// </summary>
        public static T GetRndValue<T>(IEnumerable<T> values)
        {
            return values.ElementAt(UnityEngine.Random.Range(0, values.Count()));
        }

        /// <summary>
        /// "RRGGBB" or "RRGGBBAA"; only the first six or eight characters are read.
        /// </summary>
        public static Color HexToColor(string hex)
        {
            int alpha = 255;
            if (hex.Length >= 8)
                alpha = int.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);

            return HexToColor(hex, alpha);
        }

        /// <summary>
        /// "RRGGBB" with the alpha given apart, 0 to 255.
        /// </summary>
        public static Color HexToColor(string hex, int alpha)
        {
            int r = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            int g = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            int b = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);

            return new Color(r / 255f, g / 255f, b / 255f, alpha / 255f);
        }

        /// <summary>
        /// Called from the table row constructors: every string column starts as "-2", the mark
        /// the callers test for a cell the XML leaves out.
        /// </summary>
        public static void InitTableStringProperty<T>(T obj)
        {
            foreach (PropertyInfo p in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.PropertyType == typeof(string) && p.CanWrite)
                    p.SetValue(obj, "-2");
            }
        }

        /// <summary>
        /// Debug build when the GAME_DEBUG environment variable is "1" or "true".
        /// </summary>
        public static bool IsDebugBuild()
        {
            string value = Environment.GetEnvironmentVariable("GAME_DEBUG");
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        public static void SetTextUILabel(string goName, string text)
        {
            GameObject.Find(goName).GetComponent<UILabel>().text = text;
        }

        public static void SetSpriteNameUISprite(string goName, string spriteName)
        {
            GameObject.Find(goName).GetComponent<UISprite>().spriteName = spriteName;
        }

        public static void SetSprite2DUI2DSprite(string goName, Sprite sprite)
        {
            GameObject.Find(goName).GetComponent<UI2DSprite>().sprite2D = sprite;
        }

        public static void SetNormalSpriteUIButton(string goName, string spriteName)
        {
            GameObject.Find(goName).GetComponent<UIButton>().normalSprite = spriteName;
        }

        /// <summary>
        /// Restarts the object's tweens from the beginning, with its children's when children is
        /// true. A duration or delay of -1 keeps the tween's own.
        /// </summary>
        public static void TweenResetStart(this GameObject go, bool children = true, float duration = -1, float delay = -1)
        {
            UITweener[] tweens = children ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();

            foreach (UITweener tw in tweens)
            {
                if (duration != -1)
                    tw.duration = duration;
                if (delay != -1)
                    tw.delay = delay;

                tw.ResetToBeginning();
                tw.PlayForward();
            }
        }
    }
}
