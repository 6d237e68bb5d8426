/*
 * Serves as the base for list panels: it finds the child ScrollRect in Awake and gives subclasses
 * its content as the parent for slots. It also clears those slots.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ScrollRectPanel : MonoBehaviour {
    
    protected ScrollRect _scrollRect;
    protected RectTransform _viewport;
    protected RectTransform _content;

    protected virtual void Awake() {
        if (_scrollRect == null)
            _scrollRect = GetComponentInChildren<ScrollRect>();
        _viewport = _scrollRect.viewport;
        _content = _scrollRect.content;
    }

    void Update() {
        _scrollRect.verticalScrollbar.size = 0;
    }

    /// <summary>
    /// Only active children are destroyed, so an inactive template kept under the content survives.
    /// </summary>
    public void RemoveSlots() {
        foreach (Transform obj in _content)
            if (obj.gameObject.activeSelf)
                Destroy(obj.gameObject);
    }
}
