using UnityEngine;

/// <summary>
/// The scene object that hands LayersManager its layer objects. The first one kept across scenes;
/// later copies (the scene loaded again) remove themselves.
/// </summary>
public class LayersRoot : MonoBehaviour
{
    /// <summary>
    /// One object per layer type; LayersManager makes its layer as a copy under this object.
    /// </summary>
    public LayerBase[] Layers;

    /// <summary>
    /// Shown or hidden by LayersManager.UpdateBorders.
    /// </summary>
    public GameObject Borders;

    void Awake()
    {
        LayersManager.SetRoot(this);
    }
}
