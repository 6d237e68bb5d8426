/*
 * Tests the settings front end and its two stores. GameSettings is checked for first-use defaults,
 * change events and persistence through PlayerPrefs. FilePrefsStorage and PlayerPrefsStorage are
 * checked for round trips, change reports and typed reads. The file store is also checked for
 * DeleteAll backups and damaged files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

public class PrefsTests : SceneTest
{
    /// <summary>Defaults written on first use, values kept in PlayerPrefs, events only on a real change.</summary>
    [Fact]
    public void GameSettingsDefaultsPersistAndChangeEvents()
    {
        // Vibration is marked unsupported before the defaults are written, and the vibration
        // default below is expected to be 0.
        SystemInfo.supportsVibration = false;
        // GameSettings' static constructor has already run once. This method is owned by
        // GameSettings and skips visibility checks, and it calls the type initializer again so the
        // first-use defaults are written into this test's PlayerPrefs.
        var firstUse = new DynamicMethod("FirstUse", null, Type.EmptyTypes, typeof(GameSettings), true);
        firstUse.GetILGenerator().Emit(OpCodes.Call, typeof(GameSettings).TypeInitializer);
        firstUse.GetILGenerator().Emit(OpCodes.Ret);
        firstUse.Invoke(null, null);
        Assert.Equal(1f, PlayerPrefs.GetFloat("music_volume", -1));
        Assert.Equal(1f, PlayerPrefs.GetFloat("sound_volume", -1));
        Assert.Equal(new[] { 0, 1, 1, 0 }, Array.ConvertAll(new[] { "fullscreen", "text_typing", "parallax", "vibration" },
            k => PlayerPrefs.GetInt(k, -1)));
        Assert.Equal("", PlayerPrefs.GetString("language", null));

        var got = new List<object>();
        GameSettings.MusicVolumeChanged = v => got.Add(v);
        GameSettings.SoundVolumeChanged = v => got.Add(-v);
        GameSettings.FullscreenChanged = v => got.Add("full " + v);
        GameSettings.TextTypingChanged = v => got.Add("typing " + v);
        GameSettings.ParallaxChanged = v => got.Add("parallax " + v);
        GameSettings.VibrationChanged = v => got.Add("vibration " + v);
        Action<string> lang = l => got.Add(l);
        GameSettings.LanguageChanged += lang;
        try
        {
            // Each of these assignments equals the default just written, so no event may fire.
            GameSettings.MusicVolume = 1f;
            GameSettings.Fullscreen = false;
            GameSettings.TextTyping = true;
            GameSettings.Vibration = false;
            GameSettings.Language = "";
            Assert.Empty(got);
            // Every setting changes once, and the sound handler negates its value to tell it from
            // music. Setting Language to en twice yields a single event, and
            // LanguageManualSelected has no handler here, so exactly seven entries are expected,
            // in this order.
            GameSettings.MusicVolume = 0.25f;
            GameSettings.SoundVolume = 0.5f;
            GameSettings.Fullscreen = true;
            GameSettings.TextTyping = false;
            GameSettings.Parallax = false;
            GameSettings.Vibration = true;
            GameSettings.Language = "en";
            GameSettings.Language = "en";
            GameSettings.LanguageManualSelected = true;
            Assert.Equal(new object[] { 0.25f, -0.5f, "full True", "typing False", "parallax False", "vibration True", "en" }, got);
        }
        finally
        {
            // The handlers are static, and clearing them keeps later tests from writing into this
            // list.
            GameSettings.LanguageChanged -= lang;
            GameSettings.MusicVolumeChanged = GameSettings.SoundVolumeChanged = null;
            GameSettings.FullscreenChanged = GameSettings.TextTypingChanged = null;
            GameSettings.ParallaxChanged = GameSettings.VibrationChanged = null;
        }

        // After the reset the values must come back from PlayerPrefs.
        EngineLoop.Reset();
        Assert.Equal(0.25f, GameSettings.MusicVolume);
        Assert.Equal(0.5f, GameSettings.SoundVolume);
        Assert.True(GameSettings.Fullscreen && GameSettings.Vibration && GameSettings.LanguageManualSelected);
        Assert.False(GameSettings.TextTyping || GameSettings.Parallax);
        Assert.Equal("en", GameSettings.Language);
    }

    /// <summary>Values round-trip through the XML file and PlayerPrefs; DeleteAll leaves a .bak; a damaged file keeps the map.</summary>
    [Fact]
    public void FilePrefsRoundTripBackupAndDamagedFile()
    {
        var path = Path.Combine(DataPath, "test.pref");
        var time = new DateTime(2020, 1, 2, 3, 4, 5);
        var prefs = new FilePrefsStorage();
        prefs.Load("test.pref");
        prefs.SetInt("i", 7);
        prefs.SetFloat("f", 0.5f);
        prefs.SetBool("b", true);
        prefs.SetString("s", "text");
        prefs.SetTime("t", time);
        // Save writes the file, and a second storage loading the same name must read every type
        // back.
        prefs.Save();

        var again = new FilePrefsStorage();
        again.Load("test.pref");
        Assert.Equal(7, again.GetInt("i"));
        Assert.Equal(0.5f, again.GetFloat("f"));
        Assert.True(again.GetBool("b"));
        Assert.Equal("text", again.GetString("s"));
        Assert.Equal(time, again.GetTime("t"));

        // A file cut off in mid-XML fails to load and the earlier map is kept, so i still reads 7.
        File.WriteAllText(path, "<Dictionary><item><key>broken");
        again.Load("test.pref");
        Assert.Equal(7, again.GetInt("i"));
        // DeleteAll empties the map, removes the file and leaves its old text in test.pref.bak. A
        // second DeleteAll, with no file present, leaves an empty .bak.
        again.DeleteAll();
        Assert.False(again.HasKey("i"));
        Assert.False(File.Exists(path));
        Assert.Equal("<Dictionary><item><key>broken", File.ReadAllText(path + ".bak"));
        again.DeleteAll();
        Assert.Equal("", File.ReadAllText(path + ".bak"));

        // PlayerPrefsStorage ignores the name given to Load and keeps its values across the reset.
        var player = new PlayerPrefsStorage();
        player.Load("ignored");
        player.SetInt("n", 3);
        player.SetFloat("f", 1.5f);
        player.SetBool("b", true);
        player.SetString("s", "x");
        player.SetTime("t", time);
        player.Save();
        EngineLoop.Reset();
        Assert.Equal(new object[] { 3, 1.5f, true, "x", time },
            new object[] { player.GetInt("n"), player.GetFloat("f"), player.GetBool("b"), player.GetString("s"), player.GetTime("t") });
        player.DeleteAll();
        Assert.False(player.HasKey("n"));
    }

    /// <summary>Which sets report a change, wrong-type reads, missing times, and an empty file against a damaged one.</summary>
    [Fact]
    public void PrefsChangeReportsAndReadRules()
    {
        var file = new FilePrefsStorage();
        file.Load("rules.pref");
        // The file store reports false for a new key and for an equal value. It reports true only
        // when an existing value changes.
        Assert.False(file.SetInt("k", 1));
        Assert.False(file.SetInt("k", 1));
        Assert.True(file.SetInt("k", 2));
        // Reading an int key as a float throws InvalidCastException. A missing key gives the
        // default passed in, and a missing time gives zero ticks.
        Assert.Throws<InvalidCastException>(() => file.GetFloat("k"));
        Assert.Equal(9f, file.GetFloat("none", 9f));
        Assert.Equal(0, file.GetTime("none").Ticks);
        file.DeleteKey("k");
        Assert.False(file.HasKey("k"));
        file.SetString("s", "v");
        // A valid but empty dictionary does replace the map, unlike the damaged file above.
        File.WriteAllText(Path.Combine(DataPath, "rules.pref"), "<Dictionary />");
        file.Load("rules.pref");
        Assert.False(file.HasKey("s"));

        var player = new PlayerPrefsStorage();
        // PlayerPrefsStorage compares a new key with its default: setting false or 0f reports no
        // change, while true or "a" does.
        Assert.False(player.SetBool("nb", false));
        Assert.True(player.SetBool("nb", true));
        Assert.False(player.SetFloat("nf", 0f));
        Assert.True(player.SetString("ns", "a"));
        // An int stored as 2 reads as false even with a default of true, and the default applies
        // only to a missing key.
        PlayerPrefs.SetInt("odd", 2);
        Assert.False(player.GetBool("odd", true));
        Assert.True(player.GetBool("missing", true));
    }
}
