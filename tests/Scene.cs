using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty scene with its own persistentDataPath, and builds the few objects
/// its job needs, as a scene would hold them.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string DataPath;

    protected SceneTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "scene-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Application.persistentDataPath = DataPath;
        EngineLoop.Reset();
        // The engine's loaded bundles went with the reset; the game's record of them goes too.
        typeof(AssetBundleManager).GetField("_loaded", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new Dictionary<string, AssetBundle>());
        SaveLoadManager.RegisterObjects();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    /// <summary>A new object holding a component of type T, under the given parent.</summary>
    internal static T Make<T>(string name = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name, typeof(RectTransform));
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }
}
