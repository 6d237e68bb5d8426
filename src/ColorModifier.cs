using UnityEngine;

/// <summary>
/// Exposes the color of the object's SpriteRenderer as IColorModified.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class ColorModifier : MonoBehaviour, IColorModified
{
    private SpriteRenderer _renderer;

    public Color Color
    {
        get { return _renderer.color; }
        set { _renderer.color = value; }
    }

    protected virtual void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
    }
}
