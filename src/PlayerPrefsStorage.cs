/*
 * Implements IPrefsStorage directly on Unity's PlayerPrefs, so Load has nothing to read and
 * ignores its file name. Booleans are stored as the ints 1 and 0, and DateTime values as
 * tick-count strings. Each setter reads the current value first and returns whether the write
 * changed it.
 */
using System;
using UnityEngine;

public class PlayerPrefsStorage : IPrefsStorage
{

    public void Save()
    {
        PlayerPrefs.Save();
    }
    public void Load(string filename)
    {
    }
    public void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }
    public void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }
    public bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }
    public bool GetBool(string key, bool def = false)
    {
        // Any stored int other than 1 reads as false.
        return PlayerPrefs.GetInt(key, def ? 1 : 0) == 1;
    }
    public int GetInt(string key, int def = 0)
    {
        return PlayerPrefs.GetInt(key, def);
    }
    public float GetFloat(string key, float def = 0)
    {
        return PlayerPrefs.GetFloat(key, def);
    }
    public string GetString(string key, string def = "")
    {
        return PlayerPrefs.GetString(key, def);
    }
    public DateTime GetTime(string key)
    {
        return new DateTime(long.Parse(PlayerPrefs.GetString(key, "0")));
    }
    public bool SetBool(string key, bool val)
    {
        // A missing key reads as 0, so the first SetBool(key, false) on an unset key returns
        // false.
        var orgVal = PlayerPrefs.GetInt(key) == 1;
        PlayerPrefs.SetInt(key, val ? 1 : 0);
        return orgVal != val;
    }
    public bool SetInt(string key, int val)
    {
        var orgVal = PlayerPrefs.GetInt(key);
        PlayerPrefs.SetInt(key, val);
        return orgVal != val;
    }
    public bool SetFloat(string key, float val)
    {
        var orgVal = PlayerPrefs.GetFloat(key);
        PlayerPrefs.SetFloat(key, val);
        // The floats are compared exactly, so any difference at all, even from rounding, counts as
        // a change.
        return orgVal != val;
    }
    public bool SetString(string key, string val)
    {
        var orgVal = PlayerPrefs.GetString(key);
        PlayerPrefs.SetString(key, val);
        return orgVal != val;
    }
    public void SetTime(string key, DateTime time)
    {
        PlayerPrefs.SetString(key, time.Ticks.ToString());
    }
}
