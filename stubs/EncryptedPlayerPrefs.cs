// Small replacement for EncryptedPlayerPrefs: values are kept plain in PlayerPrefs, each beside a
// check value made from the key, the value and the key list; a value whose check does not match
// reads as 0 or "". Nothing is encrypted or decoded.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
    public static string[] keys;

    static string Check(string key, string value)
    {
        string text = key + "\n" + value + "\n" + string.Join("\n", keys ?? new string[0]);
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
    }

    static bool Valid(string key, string value) { return PlayerPrefs.GetString(key + ".check") == Check(key, value); }

    public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.SetString(key + ".check", Check(key, value.ToString()));
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.SetString(key + ".check", Check(key, value));
    }

    public static int GetInt(string key)
    {
        int value = PlayerPrefs.GetInt(key);
        return Valid(key, value.ToString()) ? value : 0;
    }

    public static string GetString(string key)
    {
        string value = PlayerPrefs.GetString(key);
        return Valid(key, value) ? value : "";
    }
}
