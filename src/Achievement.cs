using UnityEngine;

/// <summary>
/// An achievement model; its ID is the asset name.
/// </summary>
public class Achievement : ScriptableObject
{
    public Sprite Icon;

    public string ID
    {
        get { return name; }
    }
}
