/*
 * Exposes the game's user settings as static properties backed by a PlayerPrefsStorage, and seeds
 * defaults for any key not yet stored the first time the class is touched. Each setter writes
 * through the storage and raises the matching change callback only when the storage reports that
 * the value actually changed. Every set also saves. SerializableDictionary alongside it is a
 * Dictionary that reads and writes itself as XML in item, key and value elements, using one
 * XmlSerializer per key type and one per value type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Xml.Serialization;
using System.Xml;
using Fungus;
using UnityEngine.SocialPlatforms;
using UnityEngine.Purchasing;


/// <summary>
/// Written as a dictionary element holding item elements, each with a key and a value child, and
/// each key and value serialized with the default XmlSerializer for its type.
/// </summary>
[XmlRoot("dictionary")]
public class SerializableDictionary<TKey, TValue>
: Dictionary<TKey, TValue>, IXmlSerializable
{
    #region IXmlSerializable Members
    public System.Xml.Schema.XmlSchema GetSchema()
    {
        return null;
    }

    public void ReadXml(System.Xml.XmlReader reader)
    {
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

        // IsEmptyElement must be read before Read moves past the start tag; an empty dictionary
        // element has no end tag, so returning here avoids a ReadEndElement with nothing to close.
        bool wasEmpty = reader.IsEmptyElement;
        reader.Read();

        if (wasEmpty)
            return;

        // Loops until the dictionary's closing tag; MoveToContent skips whitespace between items
        // so NodeType reflects the next element.
        while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
        {
            reader.ReadStartElement("item");

            reader.ReadStartElement("key");
            TKey key = (TKey)keySerializer.Deserialize(reader);
            reader.ReadEndElement();

            reader.ReadStartElement("value");
            TValue value = (TValue)valueSerializer.Deserialize(reader);
            reader.ReadEndElement();

            // Add throws ArgumentException if the XML repeats a key.
            this.Add(key, value);

            reader.ReadEndElement();
            reader.MoveToContent();
        }
        // Consumes the closing tag of the dictionary element itself.
        reader.ReadEndElement();
    }

    public void WriteXml(System.Xml.XmlWriter writer)
    {
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

        // The outer element is written by the caller, so only item elements are emitted here.
        foreach (TKey key in this.Keys)
        {
            writer.WriteStartElement("item");

            writer.WriteStartElement("key");
            keySerializer.Serialize(writer, key);
            writer.WriteEndElement();

            writer.WriteStartElement("value");
            TValue value = this[key];
            valueSerializer.Serialize(writer, value);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
    }
    #endregion
}
public static class GameSettings
{
    /// <summary>
    /// Assigned once in the static constructor; every property reads and writes through it.
    /// </summary>
    private static IPrefsStorage _playerStorage;

    public static Action<float> MusicVolumeChanged;
    public static Action<float> SoundVolumeChanged;
    public static Action<bool> FullscreenChanged;
    public static Action<bool> TextTypingChanged;
    public static Action<bool> ParallaxChanged;
    public static Action<bool> VibrationChanged;

    /// <summary>
    /// Runs once before first use. Only missing keys are seeded, so values a player already saved
    /// are kept: a stored music_volume of 0.4 stays 0.4, while a fresh install gets 1.0.
    /// </summary>
    static GameSettings()
    {
        _playerStorage = new PlayerPrefsStorage();
        if (!_playerStorage.HasKey("music_volume"))
        {
            _playerStorage.SetFloat("music_volume", 1.0f);
        }

        if (!_playerStorage.HasKey("sound_volume"))
        {
            _playerStorage.SetFloat("sound_volume", 1.0f);
        }

        if (!_playerStorage.HasKey("fullscreen"))
        {
            _playerStorage.SetBool("fullscreen", false);
        }

        if (!_playerStorage.HasKey("text_typing"))
        {
            _playerStorage.SetBool("text_typing", true);
        }

        if (!_playerStorage.HasKey("parallax"))
        {
            _playerStorage.SetBool("parallax", true);
        }

        if (!_playerStorage.HasKey("vibration"))
        {
            // Defaults to whether the device reports vibration support.
            _playerStorage.SetBool("vibration", SystemInfo.supportsVibration);
        }
        if(!_playerStorage.HasKey("language"))
        {
            _playerStorage.SetString("language", string.Empty);
        }
    }

    public static float MusicVolume
    {
        get { return _playerStorage.GetFloat("music_volume", 1.0f); }
        // The callback fires only when SetFloat reports a change, so setting 0.5 twice raises
        // MusicVolumeChanged once; Save is called either way.
        set
        {
            if (_playerStorage.SetFloat("music_volume", value))
            {
                if (MusicVolumeChanged != null)
                    MusicVolumeChanged(value);
            }
            _playerStorage.Save();
        }
    }

    public static float SoundVolume
    {
        get { return _playerStorage.GetFloat("sound_volume", 1.0f); }
        set
        {
            if (_playerStorage.SetFloat("sound_volume", value))
            {
                if (SoundVolumeChanged != null)
                    SoundVolumeChanged(value);
            }
            _playerStorage.Save();
        }
    }

    public static bool Fullscreen
    {
        get { return _playerStorage.GetBool("fullscreen"); }
        set
        {
            if (_playerStorage.SetBool("fullscreen", value))
            {
                if (FullscreenChanged != null)
                    FullscreenChanged(value);
            }
            _playerStorage.Save();
        }
    }

    public static bool TextTyping
    {
        get { return _playerStorage.GetBool("text_typing", true); }
        set
        {
            if (_playerStorage.SetBool("text_typing", value))
            {
                if (TextTypingChanged != null)
                    TextTypingChanged(value);
            }
            _playerStorage.Save();
        }
    }

    public static bool Parallax
    {
        get { return _playerStorage.GetBool("parallax", true); }
        set
        {
            if (_playerStorage.SetBool("parallax", value))
            {
                if (ParallaxChanged != null)
                    ParallaxChanged(value);
            }
            _playerStorage.Save();
        }
    }

    public static bool Vibration
    {
        get { return _playerStorage.GetBool("vibration", true); }
        set
        {
            if (_playerStorage.SetBool("vibration", value))
            {
                if (VibrationChanged != null)
                    VibrationChanged(value);
            }
            _playerStorage.Save();
        }
    }

    /// <summary>
    /// Unlike the other notifications this one is an event, so outside code can only subscribe or
    /// unsubscribe, not assign or invoke it.
    /// </summary>
    public static event Action<string> LanguageChanged;
    public static string Language
    {
        // Returns an empty string when the key is unset, matching the value seeded in the static
        // constructor.
        get { return _playerStorage.GetString("language"); }
        set
        {
            if (_playerStorage.SetString("language", value))
            {
                if (LanguageChanged != null)
                    LanguageChanged(value);
            }
            _playerStorage.Save();
        }
    }

    /// <summary>
    /// Has no change callback; it only stores the flag and saves.
    /// </summary>
    public static bool LanguageManualSelected
    {
        get { return _playerStorage.GetBool("languageManualSelected"); }
        set
        {
            _playerStorage.SetBool("languageManualSelected", value);
            _playerStorage.Save();
        }
    }
}
