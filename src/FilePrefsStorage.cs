/*
 * Keeps preference values in an in-memory XmlSerializableDictionary keyed by string and persists
 * it as XML in a file under Application.persistentDataPath. Load must run first: it records the
 * file name that Save and DeleteAll later reuse, and it replaces the map with the file's contents.
 * The typed Get and Set helpers all route through GetValue and SetValue, which box values into the
 * shared map. SetTime and GetTime store a DateTime as its tick count in string form.
 */
using System;
using System.IO;
using UnityEngine;
using System.Xml.Serialization;

public class FilePrefsStorage : IPrefsStorage
{

    private string _filename;
    public XmlSerializableDictionary<string, object> DataMap = new XmlSerializableDictionary<string, object>();

    /// <summary>
    /// Returns true only when an existing key's value differs by object.Equals; a key seen for the
    /// first time is added and returns false.
    /// </summary>
    public bool SetValue<T>(string key, T val)
    {
        if (DataMap.ContainsKey(key))
        {
            var orgVal = DataMap[key];
            DataMap[key] = val;
            return !Equals(orgVal, val);
        }
        else
        {
            DataMap.Add(key, val);
            return false;
        }
    }

    /// <summary>
    /// The cast unboxes, so the stored value must be exactly T: a value saved by SetInt and read
    /// through GetFloat throws InvalidCastException instead of returning def.
    /// </summary>
    public T GetValue<T>(string key, T def)
    {
        return DataMap.ContainsKey(key) ? (T)DataMap[key] : def;
    }

    public void Save()
    {
        string path = Path.Combine(Application.persistentDataPath, _filename);
        Debug.Log(path);
        var saveSerializer = new XmlSerializer(typeof(XmlSerializableDictionary<string, object>));
        // FileMode.Create truncates any existing file, so each save rewrites the whole map.
        using (FileStream saveFileStream = new FileStream(path, FileMode.Create))
        {
            using (StreamWriter saveWriter = new StreamWriter(saveFileStream))
            {
                saveSerializer.Serialize(saveWriter, DataMap);
                saveWriter.Close();
            }
            saveFileStream.Close();
        }
    }
    public void Load(string filename)
    {
        _filename = filename;
        string path = Path.Combine(Application.persistentDataPath, filename);
        Debug.Log(path);
        var loadSerializer = new XmlSerializer(typeof(XmlSerializableDictionary<string, object>));
        // OpenOrCreate makes an empty file when none exists. Deserializing that file then throws,
        // and the catch keeps the current map, so a first run starts from whatever DataMap already
        // held.
        using (FileStream loadFileStream = new FileStream(path, FileMode.OpenOrCreate))
        {
            using (StreamReader loadReader = new StreamReader(loadFileStream))
            {
                try
                {
                    DataMap = (XmlSerializableDictionary<string, object>)loadSerializer.Deserialize(loadReader);
                }
                catch (Exception)
                {
                    if (DataMap == null)
                    {
                        DataMap = new XmlSerializableDictionary<string, object>();
                    }
                }
                loadReader.Close();
            }
            loadFileStream.Close();
        }
    }
    public void DeleteKey(string key)
    {
        if (DataMap.ContainsKey(key))
            DataMap.Remove(key);
    }
    public void DeleteAll()
    {

        // Clears the in-memory map and moves the saved file to its name plus .bak. Any older
        // backup is deleted first because File.Move fails if the target exists, and an empty file
        // is created beforehand so the move has a source.
        DataMap = new XmlSerializableDictionary<string, object>();

        string fileName = Path.Combine(Application.persistentDataPath, _filename);
        string backupFileName = Path.Combine(Application.persistentDataPath, _filename + ".bak");

        if (!File.Exists(fileName))
        {
            using (File.Create(fileName))
            {
            }
        }

        if (File.Exists(backupFileName))
        {
            File.Delete(backupFileName);
        }

        File.Move(fileName, backupFileName);
    }
    public bool HasKey(string key)
    {
        return DataMap.ContainsKey(key);
    }
    public bool GetBool(string key, bool def = false)
    {
        return GetValue(key, def);
    }
    public int GetInt(string key, int def = 0)
    {
        return GetValue(key, def);
    }
    public float GetFloat(string key, float def = 0)
    {
        return GetValue(key, def);
    }
    public string GetString(string key, string def = "")
    {
        return GetValue(key, def);
    }
    public DateTime GetTime(string key)
    {
        // A missing key yields the string "0", which is zero ticks and so DateTime.MinValue.
        return new DateTime(long.Parse(GetValue(key, "0")));
    }
    public bool SetBool(string key, bool val)
    {
        return SetValue(key, val);
    }
    public bool SetInt(string key, int val)
    {
        return SetValue(key, val);
    }
    public bool SetFloat(string key, float val)
    {
        return SetValue(key, val);
    }
    public bool SetString(string key, string val)
    {
        return SetValue(key, val);
    }
    public void SetTime(string key, DateTime time)
    {
        SetValue(key, time.Ticks.ToString());
    }
}
