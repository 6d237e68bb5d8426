using System;
using System.Collections.Generic;
using Ideafixxxer.CsvParser;
using UnityEngine;

/// <summary>
/// Texts by key for the active language, read once from the localization CSV in Resources:
/// columns key, description, then one per language, "ru" being the standard one.
/// </summary>
public static class OwlLocalization
{
    public const string StandardLanguage = "ru";

    const string CsvPath = "localization";

    static string[] _languages;
    static Dictionary<string, string[]> _rows;

    /// <summary>
    /// The language kept in GameSettings.Language; the standard one until a language is set.
    /// </summary>
    public static string ActiveLanguage
    {
        get
        {
            var lang = GameSettings.Language;
            return string.IsNullOrEmpty(lang) ? StandardLanguage : lang;
        }
    }

    public static void SetActiveLanguage(string lang)
    {
        GameSettings.Language = lang;
    }

    /// <summary>
    /// The key's text in the active language, the standard text where that is empty, the key
    /// itself for an unknown key.
    /// </summary>
    public static string GetLocalizedText(string key)
    {
        if (_rows == null)
            LoadTexts();

        string[] row;
        if (!_rows.TryGetValue(key, out row))
            return key;

        var text = GetCell(row, ActiveLanguage);
        return string.IsNullOrEmpty(text) ? GetCell(row, StandardLanguage) : text;
    }

    static string GetCell(string[] row, string lang)
    {
        var column = Array.IndexOf(_languages, lang);
        return column >= 2 && column < row.Length ? row[column] : string.Empty;
    }

    static void LoadTexts()
    {
        var data = new CsvParser().Parse(Resources.Load<TextAsset>(CsvPath).text);
        _languages = data[0];
        _rows = new Dictionary<string, string[]>();
        for (var i = 1; i < data.Length; i++)
            _rows[data[i][0]] = data[i];
    }
}
