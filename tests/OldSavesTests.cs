/*
 * Checks reading of the old version's save slots from an all_prefs.pref file written into the
 * test's data folder. The file is an XML dictionary of typed values whose keys join a slot prefix
 * and a field name. The tests cover slot names, times, locations, script state, empty and
 * malformed entries, Clear, and a file that is not XML at all.
 */
using System;
using System.IO;
using System.Linq;
using OldSaves;
using Xunit;
using static OldSaves.GameSaveLoad;

public class OldSavesTests : SceneTest
{
    /// <summary>all_prefs.pref as the old version's file prefs wrote it.</summary>
    void WritePrefs(params (string key, object value)[] entries)
    {
        // Each entry becomes one item, typed int for int values and string for anything else.
        // Values are inserted as they are, so test values must not contain XML special characters.
        var items = string.Concat(entries.Select(e => string.Format(
            "<item><key><string>{0}</string></key><value><anyType i:type=\"d:{1}\">{2}</anyType></value></item>",
            e.key, e.value is int ? "int" : "string", e.value)));
        File.WriteAllText(Path.Combine(DataPath, "all_prefs.pref"), "<Dictionary xmlns:d=\"http://www.w3.org/2001/XMLSchema\" " +
            "xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">" + items + "</Dictionary>");
    }

    /// <summary>Slot names, times, locations, episode, script index, flags and counters read from all_prefs.pref.</summary>
    [Fact]
    public void ReadsOldSlots()
    {
        WritePrefs(("manu2_save_name", "Mine"), ("manu2_save_time", "12.03.2016 10:20"), ("manu2_location_name", "Forest"),
            ("manu2_current_episode", 2), ("manu2_script_index", 40), ("manu2_script_flags", "met,left"),
            ("manu2_script_counters", "a:3,b:-1,c:5"), ("exitsave_name", "On exit"));
        // Manual slot 2 uses the manu2_ prefix. An Auto slot with no keys has no name and reads
        // its location name as "empty".
        Assert.True(HaveOldSaves());
        Assert.Equal("Mine", GetSaveStateName(SaveSlotType.Manual, 2));
        Assert.Equal("12.03.2016 10:20", GetSaveStateTime(SaveSlotType.Manual, 2));
        Assert.Equal("Forest", GetSaveStateLocationName(SaveSlotType.Manual, 2));
        Assert.Equal("On exit", GetSaveStateName(SaveSlotType.OnExit, 0));
        Assert.Equal("", GetSaveStateName(SaveSlotType.Auto, 2));
        Assert.Equal("empty", GetSaveStateLocationName(SaveSlotType.Auto, 2));

        var data = LoadScriptPartState(SaveSlotType.Manual, 2);
        Assert.Equal(2, data.Episode);
        Assert.Equal(40, data.ScriptId);
        Assert.Equal(new[] { "met", "left" }, data.Flags);
        // Three counters are written, but only a and b are expected back.
        Assert.Equal(new[] { "a=3", "b=-1" }, data.Counters.Select(c => c.name + "=" + c.value));
    }

    /// <summary>An exit slot alone is no old save; empty slots, bad counters, Clear and a damaged file.</summary>
    [Fact]
    public void OldSavesEdgeCases()
    {
        // An exit slot alone does not count as an old save. A counter with no name, or the empty
        // entry after a trailing comma, is dropped, while a non-numeric value throws
        // FormatException.
        WritePrefs(("exitsave_name", "On exit"), ("auto1_script_counters", "a:1,:2,"), ("auto3_script_counters", "a:x,"));
        Assert.False(HaveOldSaves());
        var empty = LoadScriptPartState(SaveSlotType.Auto, 0);
        Assert.Equal(0, empty.Episode + empty.ScriptId + empty.Flags.Count + empty.Counters.Count);
        Assert.Equal(new[] { "a" }, LoadScriptPartState(SaveSlotType.Auto, 1).Counters.Select(c => c.name));
        Assert.Throws<FormatException>(() => LoadScriptPartState(SaveSlotType.Auto, 3));

        WritePrefs(("auto0_save_name", "Auto"));
        Assert.True(HaveOldSaves());
        // Clear is expected to keep the file as all_prefs.pref.bak, after which no old saves are
        // seen. A file that is not XML also reads as having none, without throwing.
        Clear();
        Assert.True(File.Exists(Path.Combine(DataPath, "all_prefs.pref.bak")));
        Assert.False(HaveOldSaves());
        File.WriteAllText(Path.Combine(DataPath, "all_prefs.pref"), "damaged");
        Assert.False(HaveOldSaves());
    }
}
