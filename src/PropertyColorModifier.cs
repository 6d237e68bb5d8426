/*
 * Copies the inspector ColorProperty onto the inherited Color, at Awake and whenever it changes.
 * Because the class also runs in edit mode, inspector edits apply without entering play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PropertyColorModifier : ColorModifier
{
    private Color _previousColorProperty;

    public Color ColorProperty = Color.white;

    protected override void Awake()
    {
        base.Awake();
        _previousColorProperty = ColorProperty;
        Color = ColorProperty;
    }

    /// <summary>
    /// Color is written only on change, so color set elsewhere is not overwritten every frame.
    /// </summary>
    private void Update()
    {
        if (ColorProperty != _previousColorProperty)
        {
            Color = ColorProperty;
            _previousColorProperty = ColorProperty;
        }
    }
}
