using UnityEngine;

/// <summary>
/// What a layer does to the layers below it while it is in the stack.
/// </summary>
public enum HidingType
{
    Default,
    /// <summary>Hides every layer below, except the NeverHiding ones.</summary>
    HideAll
}

/// <summary>
/// Whether a layer may be hidden by a HideAll layer above it.
/// </summary>
public enum VisibilityType
{
    Default,
    NeverHiding
}

/// <summary>
/// The screen borders a layer wants while it is the top layer. NoMatter leaves them as they are.
/// </summary>
public enum BordersType
{
    None,
    Show,
    Remove,
    NoMatter
}

/// <summary>
/// A UI layer made and stacked by LayersManager.
/// </summary>
public class LayerBase : MonoBehaviour
{
    public virtual HidingType Hiding { get { return HidingType.Default; } }
    public virtual VisibilityType Visibility { get { return VisibilityType.Default; } }
    public virtual BordersType NeedBorders { get { return BordersType.NoMatter; } }

    /// <summary>
    /// When true the layer is destroyed when a scene loads, and made again when next asked for.
    /// </summary>
    public virtual bool DestroyOnLoad { get { return false; } }

    /// <summary>
    /// LayersManager calls this once when it makes the layer.
    /// </summary>
    public void Instantiate()
    {
        OnInstantiate();
    }

    protected virtual void OnInstantiate()
    {
    }

    /// <summary>
    /// Called when the layer comes on top of the stack.
    /// </summary>
    internal virtual void OnFloatUp()
    {
    }

    /// <summary>
    /// Back: closes what the layer has open; false when there was nothing to close.
    /// </summary>
    public virtual bool Hide()
    {
        return false;
    }

    public virtual void OnQuit()
    {
    }
}
