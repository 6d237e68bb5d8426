using UnityEngine;

/// <summary>
/// A library item model; its ID is the asset name.
/// </summary>
public class Item : ScriptableObject
{
    public Sprite Icon;

    public string ID
    {
        get { return name; }
    }
}
