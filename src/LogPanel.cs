/*
 * Widens the log on each enable, on the right or on the left, by the style of the first active
 * SayDialog under the dialogs layer.
 */
using UnityEngine;
using UnityEngine.UI;
using Fungus;

public class LogPanel : MonoBehaviour {

    public RectTransform LogTransform;

    public float BorderOffset = 175;

    /// <summary>
    /// Edge offsets captured once in Awake, so each enable starts from the originals instead of
    /// adding shift on shift.
    /// </summary>
    private float _defaultLeft;
    private float _defaultRight;


    protected void Awake() {
        _defaultLeft = LogTransform.offsetMin.x;
        _defaultRight = LogTransform.offsetMax.x;
    }

    protected void OnEnable() {
        var dialogLayer = LayersManager.GetLayer<DialogsLayer>();
        // With no dialogs layer or no active SayDialog, the edges stay as they were.
        if (dialogLayer == null) return;

        SayDialog[] sayDialogs = dialogLayer.GetComponentsInChildren<SayDialog>(false);
        if (sayDialogs == null || sayDialogs.Length == 0) return;

        // Comic style moves the right edge out by BorderOffset and other styles move the left edge
        // out; with a left offset of -10, a non-comic dialog gives -185.
        if (sayDialogs[0].DialogType == SayDialog.StyleType.Comic) {
            LogTransform.offsetMin = new Vector2(_defaultLeft, LogTransform.offsetMin.y);
            LogTransform.offsetMax = new Vector2(_defaultRight + BorderOffset, LogTransform.offsetMax.y);
        } else {
            LogTransform.offsetMin = new Vector2(_defaultLeft - BorderOffset, LogTransform.offsetMin.y);            
            LogTransform.offsetMax = new Vector2(_defaultRight, LogTransform.offsetMax.y);            
        }
    }
}
