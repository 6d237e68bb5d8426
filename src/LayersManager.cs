using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The stack of UI layers. A layer is made once, as a copy of its object in LayersRoot.Layers, and
/// kept; the last layer in the stack is the top one.
/// </summary>
public static class LayersManager
{
    private static LayersRoot _root;
    private static readonly List<LayerBase> _layers = new List<LayerBase>();
    private static readonly List<LayerBase> _stack = new List<LayerBase>();

    public static LayerBase TopLayer
    {
        get { return _stack.Count == 0 ? null : _stack[_stack.Count - 1]; }
    }

    internal static void SetRoot(LayersRoot root)
    {
        if (_root != null)
        {
            Object.Destroy(root.gameObject);
            return;
        }

        _root = root;
        _layers.Clear();
        _stack.Clear();
        Object.DontDestroyOnLoad(root.gameObject);
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// The made layer of type T, made now (hidden) if it is not yet; null when the root has no such
    /// layer object.
    /// </summary>
    public static T GetLayer<T>() where T : LayerBase
    {
        var layer = _layers.OfType<T>().FirstOrDefault();
        if (layer == null)
        {
            var original = _root.Layers.OfType<T>().FirstOrDefault();
            if (original == null)
                return null;
            layer = Object.Instantiate(original, _root.transform);
            layer.gameObject.SetActive(true);
            _layers.Add(layer);
            layer.Instantiate();
            layer.gameObject.SetActive(false);
        }
        return layer;
    }

    public static bool HaveLayer<T>() where T : LayerBase
    {
        return _layers.OfType<T>().Any();
    }

    public static void DestroyLayer(LayerBase layer)
    {
        var oldTop = TopLayer;
        _stack.Remove(layer);
        _layers.Remove(layer);
        Object.Destroy(layer.gameObject);
        Refresh(oldTop);
    }

    /// <summary>
    /// Puts the layer on top, moving it there if it is already in the stack.
    /// </summary>
    public static T Push<T>() where T : LayerBase
    {
        var layer = GetLayer<T>();
        var oldTop = TopLayer;
        _stack.Remove(layer);
        _stack.Add(layer);
        layer.transform.SetAsLastSibling();
        Refresh(oldTop);
        return layer;
    }

    public static T Top<T>() where T : LayerBase
    {
        return Push<T>();
    }

    /// <summary>
    /// Takes the layer of type T out of the stack; does nothing when it is not there.
    /// </summary>
    public static void Pop<T>() where T : LayerBase
    {
        var layer = _stack.OfType<T>().LastOrDefault();
        if (layer != null)
            Pop(layer);
    }

    public static void Pop(LayerBase layer)
    {
        var oldTop = TopLayer;
        _stack.Remove(layer);
        layer.gameObject.SetActive(false);
        Refresh(oldTop);
    }

    public static bool Contains<T>() where T : LayerBase
    {
        return _stack.OfType<T>().Any();
    }

    /// <summary>
    /// The top layer decides the borders: Show shows them, None and Remove hide them, NoMatter
    /// leaves them as they are.
    /// </summary>
    public static void UpdateBorders()
    {
        var top = TopLayer;
        if (top == null || top.NeedBorders == BordersType.NoMatter || _root.Borders == null)
            return;
        _root.Borders.SetActive(top.NeedBorders == BordersType.Show);
    }

    /// <summary>
    /// Tutorial overlays go into the in-game menu, so their target paths reach its controls.
    /// </summary>
    public static Transform GetTutorRoot()
    {
        return GetLayer<IngameMenuLayer>().TutorialPlace;
    }

    /// <summary>
    /// Shows the stack from the top down: below a HideAll layer only NeverHiding layers stay
    /// shown. A new top layer gets OnFloatUp.
    /// </summary>
    private static void Refresh(LayerBase oldTop)
    {
        var hidden = false;
        for (int i = _stack.Count - 1; i >= 0; i--)
        {
            var layer = _stack[i];
            layer.gameObject.SetActive(!hidden || layer.Visibility == VisibilityType.NeverHiding);
            if (layer.Hiding == HidingType.HideAll)
                hidden = true;
        }

        UpdateBorders();

        var top = TopLayer;
        if (top != null && top != oldTop)
            top.OnFloatUp();
    }

    private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        foreach (var layer in _layers.Where(l => l.DestroyOnLoad).ToList())
            DestroyLayer(layer);
    }
}
