/*
 * Key-value preferences store loaded from a named file and written out by Save. Typed getters take
 * a default value, and typed setters return a bool.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

public interface IPrefsStorage
{
    void Save();
    void Load(string filename);

    void DeleteKey(string key);
    void DeleteAll();

    bool HasKey(string key);

    int GetInt(string key, int def);

    string GetString(string key, string def = "");

    float GetFloat(string key, float def);

    bool GetBool(string key, bool def = false);

    /// <summary>
    /// Unlike the other getters, GetTime takes no default value.
    /// </summary>
    DateTime GetTime(string key);


    bool SetInt(string key, int val);

    bool SetString(string key, string val);

    bool SetFloat(string key, float val);

    bool SetBool(string key, bool val);

    void SetTime(string key, DateTime time);
}
