using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fungus;
using GalveLia;
using PNetJson;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Save slots: "A" auto, "M" manual and "E" slots filed under their arc. A slot file under
/// persistentDataPath holds the save's name and time, the scene and its episode, the story
/// variables and the state of every SaveableObject by its id.
/// </summary>
public static class SaveLoadManager
{
    /// <summary>
    /// The Fungus message a scene loaded from a slot gets instead of its SceneLoaded handlers.
    /// </summary>
    const string SlotLoadedMessage = "SlotLoaded";

    /// <summary>
    /// 4 auto slots A1-A4, 16 manual slots M1-M16, and 4 slots for each of 5 arcs, E1_1-E5_4.
    /// </summary>
    public static readonly string[] Slots = Enumerable.Range(1, 4).Select(i => "A" + i)
        .Concat(Enumerable.Range(1, 16).Select(i => "M" + i))
        .Concat(Enumerable.Range(0, 20).Select(i => "E" + (i / 4 + 1) + "_" + (i % 4 + 1)))
        .ToArray();

    static Dictionary<string, SaveableObject> _objects = new Dictionary<string, SaveableObject>();

    public static string GetSlotType(string id)
    {
        return id.Substring(0, 1);
    }

    /// <summary>
    /// The index of an "E" slot's arc, from 0.
    /// </summary>
    public static int GetArc(string id)
    {
        return int.Parse(id.Substring(1, id.IndexOf('_') - 1)) - 1;
    }

    public static string GetFilePath(string id)
    {
        return Path.Combine(Application.persistentDataPath, "save_" + id + ".json");
    }

    /// <summary>
    /// The saved episode; an empty "E" slot gives its arc's episode, another empty slot 0.
    /// </summary>
    public static int GetEpisodeNum(string id)
    {
        var slot = ReadSlot(id);
        if (slot != null)
            return slot["episode"];
        return GetSlotType(id) == "E" ? GetArc(id) + 1 : 0;
    }

    /// <summary>
    /// A slot loads when its episode's chapter is on the device (Installed) or needs no download
    /// (Locked); episode 0 is the game's own scenes.
    /// </summary>
    public static bool CanLoad(string id)
    {
        var episode = GetEpisodeNum(id);
        if (episode == 0)
            return true;
        var status = DLCManager.GetStatus(episode);
        return status == DLCStatus.Installed || status == DLCStatus.Locked;
    }

    /// <summary>
    /// The episode's picture, Resources "SaveIcons/ep&lt;episode&gt;".
    /// </summary>
    public static Sprite GetSlotIcon(string id)
    {
        return Resources.Load<Sprite>("SaveIcons/ep" + GetEpisodeNum(id));
    }

    /// <summary>
    /// The save's name and time; an empty "E" slot shows its arc's title, another empty slot
    /// nothing.
    /// </summary>
    public static string GetSlotInfo(string id)
    {
        var slot = ReadSlot(id);
        if (slot == null)
            return GetSlotType(id) == "E" ? OwlLocalization.GetLocalizedText("save.arc_" + (GetArc(id) + 1)) : string.Empty;
        return (string)slot["name"] + "\n" + GetTime(slot).ToString("dd.MM.yyyy HH:mm");
    }

    /// <summary>
    /// The slot saved last, null when no slot is saved.
    /// </summary>
    public static string GetLastSavedSlot()
    {
        return Slots.Where(id => File.Exists(GetFilePath(id)))
            .OrderByDescending(id => GetTime(ReadSlot(id)))
            .FirstOrDefault();
    }

    /// <summary>
    /// Saves the objects registered at the scene's load, as they are.
    /// </summary>
    public static void SaveToSlot(string id, string name)
    {
        var scene = SceneManager.GetActiveScene().name;
        var slot = new JSONObject(
            new JOPair("name", name),
            // Ticks as text: a JSON number would round them.
            new JOPair("time", DateTime.Now.Ticks.ToString()),
            new JOPair("scene", scene),
            new JOPair("episode", GetSceneEpisode(scene)),
            new JOPair("variables", new JSONObject(VariablesManager.Instance.Values.Select(v => new JOPair(v.Key, v.Value)))),
            new JOPair("objects", new JSONObject(_objects.Select(o => new JOPair(o.Key, o.Value.GetState())))));
        File.WriteAllText(GetFilePath(id), slot.ToString());
    }

    /// <summary>
    /// Loads the saved scene through the loading layer, which registers the new scene's objects
    /// before the saved variables and states are applied.
    /// </summary>
    public static void LoadFromSlot(string id)
    {
        var slot = ReadSlot(id);
        LayersManager.GetLayer<LoadingLayer>().Instantiate(slot["scene"],
            () => ApplyState(slot),
            () => Flowchart.BroadcastFungusMessage(SlotLoadedMessage));
    }

    /// <summary>
    /// Gives every SaveableObject of the scene its id: the forced one, else its path in the
    /// hierarchy, with "#2", "#3"... for further objects of the same path.
    /// </summary>
    public static void RegisterObjects()
    {
        _objects = new Dictionary<string, SaveableObject>();
        foreach (var obj in SaveableObject.GetSaveableObjects())
        {
            var baseId = obj.IsIdForced ? obj.ID : obj.GetPath();
            var id = baseId;
            for (var n = 2; _objects.ContainsKey(id); n++)
                id = baseId + "#" + n;
            _objects.Add(id, obj);
        }
    }

    /// <summary>
    /// The registered object with this id, or null.
    /// </summary>
    public static SaveableObject GetObjectById(string id)
    {
        SaveableObject obj;
        return _objects.TryGetValue(id, out obj) ? obj : null;
    }

    static JSONValue ReadSlot(string id)
    {
        var path = GetFilePath(id);
        return File.Exists(path) ? JSONValue.Parse(File.ReadAllText(path)) : null;
    }

    static DateTime GetTime(JSONValue slot)
    {
        return new DateTime(long.Parse((string)slot["time"]));
    }

    /// <summary>
    /// The episode whose bundle holds the scene, by the bundles manifest; 0 for a scene of the
    /// build.
    /// </summary>
    static int GetSceneEpisode(string scene)
    {
        var asset = Resources.Load<TextAsset>(Path.GetFileNameWithoutExtension(BundlesManifest.Filename));
        var manifest = new BundlesManifest(JSONValue.Parse(asset.text));
        return manifest.ContainsScene(scene) ? manifest.GetDataByScene(scene).Episode : 0;
    }

    /// <summary>
    /// Restores the saved variables, then each saved state on the object of the same id; states
    /// without an object in the scene are skipped.
    /// </summary>
    static void ApplyState(JSONValue slot)
    {
        VariablesManager.Clear();
        foreach (var variable in slot["variables"].Obj)
            VariablesManager.Instance.SetValue(variable.Key, variable.Value);

        foreach (var state in slot["objects"].Obj)
        {
            var obj = GetObjectById(state.Key);
            if (obj != null)
                obj.SetState(state.Value);
        }
    }
}
