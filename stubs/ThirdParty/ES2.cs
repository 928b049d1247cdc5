// Stand-in for Easy Save 2 (Moodkie), configured to save into PlayerPrefs: each value is kept as one
// PlayerPrefs string (JSON text) under the very key it is saved with. Classes are saved by their public
// fields and their auto-implemented properties (computed properties are left out). Multi-dimensional arrays
// are kept as their dimensions plus the values in row-major order.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

public class ES2
{
    static readonly JsonSerializerOptions Options = CreateOptions();

    static JsonSerializerOptions CreateOptions()
    {
        DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
        resolver.Modifiers.Add(KeepStoredMembers);
        return new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            TypeInfoResolver = resolver,
        };
    }

    // Drops properties that have no backing field of their own (computed ones, or ones whose setter does more).
    static void KeepStoredMembers(JsonTypeInfo info)
    {
        if (info.Kind != JsonTypeInfoKind.Object)
            return;
        for (int i = info.Properties.Count - 1; i >= 0; --i)
        {
            PropertyInfo property = info.Properties[i].AttributeProvider as PropertyInfo;
            if (property == null)
                continue;
            FieldInfo backing = property.DeclaringType.GetField("<" + property.Name + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
            if (backing == null)
                info.Properties.RemoveAt(i);
        }
    }

    // The shape kept for T[,] and T[,,].
    class MultiArray<T>
    {
        public int[] dims { get; set; }
        public T[] values { get; set; }
    }

    public static bool Exists(string identifier)
    {
        return PlayerPrefs.HasKey(identifier);
    }

    public static void Delete(string identifier)
    {
        PlayerPrefs.DeleteKey(identifier);
    }

    /// <summary>
    /// Any type System.Text.Json can handle is saved here by its fields and auto-properties,
    /// whereas Easy Save 2 saves only the types it supports or that have an ES2Type added for them.
    /// </summary>
    static void Write<T>(T value, string identifier)
    {
        PlayerPrefs.SetString(identifier, JsonSerializer.Serialize(value, Options));
    }

    static T Read<T>(string identifier)
    {
        if (!PlayerPrefs.HasKey(identifier))
            throw new InvalidOperationException("ES2: nothing is saved under \"" + identifier + "\"");
        return JsonSerializer.Deserialize<T>(PlayerPrefs.GetString(identifier), Options);
    }

    public static void Save<T>(T param, string identifier)
    {
        Write(param, identifier);
    }

    public static void Save<T>(T[] param, string identifier)
    {
        Write(param, identifier);
    }

    public static void Save<T>(T[,] param, string identifier)
    {
        Write(Flatten<T>(param), identifier);
    }

    public static void Save<T>(T[,,] param, string identifier)
    {
        Write(Flatten<T>(param), identifier);
    }

    public static void Save<T>(List<T> param, string identifier)
    {
        Write(param, identifier);
    }

    public static void Save<T>(HashSet<T> param, string identifier)
    {
        Write(param, identifier);
    }

    public static void Save<TKey, TValue>(Dictionary<TKey, TValue> param, string identifier)
    {
        Write(param, identifier);
    }

    public static T Load<T>(string identifier)
    {
        return Read<T>(identifier);
    }

    public static T[] LoadArray<T>(string identifier)
    {
        return Read<T[]>(identifier);
    }

    public static T[,] Load2DArray<T>(string identifier)
    {
        return (T[,])Unflatten(Read<MultiArray<T>>(identifier));
    }

    public static T[,,] Load3DArray<T>(string identifier)
    {
        return (T[,,])Unflatten(Read<MultiArray<T>>(identifier));
    }

    public static List<T> LoadList<T>(string identifier)
    {
        return Read<List<T>>(identifier);
    }

    public static HashSet<T> LoadHashSet<T>(string identifier)
    {
        return Read<HashSet<T>>(identifier);
    }

    public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string identifier)
    {
        return Read<Dictionary<TKey, TValue>>(identifier);
    }

    static MultiArray<T> Flatten<T>(Array array)
    {
        MultiArray<T> m = new MultiArray<T>();
        m.dims = new int[array.Rank];
        for (int i = 0; i < array.Rank; ++i)
            m.dims[i] = array.GetLength(i);
        m.values = new T[array.Length];
        int n = 0;
        foreach (T v in array)
            m.values[n++] = v;
        return m;
    }

    static Array Unflatten<T>(MultiArray<T> m)
    {
        Array array = Array.CreateInstance(typeof(T), m.dims);
        int[] index = new int[m.dims.Length];
        for (int n = 0; n < m.values.Length; ++n)
        {
            array.SetValue(m.values[n], index);
            // Next index in row-major order: the last dimension runs fastest.
            for (int d = index.Length - 1; d >= 0; --d)
            {
                if (++index[d] < m.dims[d])
                    break;
                index[d] = 0;
            }
        }
        return array;
    }
}
