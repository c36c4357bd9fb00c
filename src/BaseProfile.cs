using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Typed values and arrays kept in PlayerPrefs. bool and int go in as PlayerPrefs ints (bool as 0
/// or 1), anything else as an invariant-culture string. An array is its length
/// under key + ".Length" and each element under key + "." + index.
/// </summary>
public static class BaseProfile
{
    public static void StoreValue<T>(T value, string key)
    {
        Write(value, key);
        PlayerPrefs.Save();
    }

    public static T ResolveValue<T>(string key, T defaultValue)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return defaultValue;
        }

        if (typeof(T) == typeof(bool))
        {
            return (T)(object)(PlayerPrefs.GetInt(key) != 0);
        }

        if (typeof(T) == typeof(int))
        {
            return (T)(object)PlayerPrefs.GetInt(key);
        }

        return (T)Convert.ChangeType(PlayerPrefs.GetString(key), typeof(T), CultureInfo.InvariantCulture);
    }

    public static void ClearValue(string key)
    {
        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.Save();
    }

    public static void StoreArray<T>(T[] array, string key)
    {
        // Elements of a longer array stored before must not outlive it.
        DeleteArray(key);

        PlayerPrefs.SetInt(key + ".Length", array.Length);
        for (int i = 0; i < array.Length; i++)
        {
            Write(array[i], key + "." + i);
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Null when no array is stored under key.
    /// </summary>
    public static T[] ResolveArray<T>(string key)
    {
        if (!PlayerPrefs.HasKey(key + ".Length"))
        {
            return null;
        }

        T[] array = new T[PlayerPrefs.GetInt(key + ".Length")];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = ResolveValue(key + "." + i, default(T));
        }

        return array;
    }

    public static void ClearArray<T>(string key)
    {
        DeleteArray(key);
        PlayerPrefs.Save();
    }

    private static void Write<T>(T value, string key)
    {
        object obj = value;
        if (obj is bool)
        {
            PlayerPrefs.SetInt(key, (bool)obj ? 1 : 0);
        }
        else if (obj is int)
        {
            PlayerPrefs.SetInt(key, (int)obj);
        }
        else
        {
            PlayerPrefs.SetString(key, Convert.ToString(obj, CultureInfo.InvariantCulture));
        }
    }

    private static void DeleteArray(string key)
    {
        int length = PlayerPrefs.GetInt(key + ".Length", 0);
        for (int i = 0; i < length; i++)
        {
            PlayerPrefs.DeleteKey(key + "." + i);
        }

        PlayerPrefs.DeleteKey(key + ".Length");
    }
}
