// Stand-in for the Unity engine's UI widgets (UnityEngine.UI), events (UnityEngine.Events) and event
// system (UnityEngine.EventSystems). Widgets keep their values and raise their events when a test
// or the host acts as the player would; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }
        public void Invoke() { foreach (var l in _listeners.ToList()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }
        public void Invoke(T0 arg) { foreach (var l in _listeners.ToList()) l(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is dropped here. Unity keeps it, and the data's selected
        /// object is read and written through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
        public bool used { get; private set; }
        public void Use() { used = true; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public Vector2 screenPosition { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>RaycastAll gives the active raycast-target graphics whose world rect holds the pointer, topmost first.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get { return Object.FindObjectOfType<EventSystem>(); } }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> results)
        {
            results.Clear();
            var corners = new Vector3[4];
            foreach (var rt in Object.FindObjectsOfType<RectTransform>().Reverse())
            {
                var graphic = rt.GetComponent<UnityEngine.UI.Graphic>();
                // Only raycastTarget is checked, so a disabled Graphic is still hit here. Unity's
                // graphic raycaster skips graphics that are not active and enabled.
                if (graphic == null || !graphic.raycastTarget)
                    continue;
                // Only the nearest CanvasGroup is looked at here. Unity walks up through every
                // group until one with ignoreParentGroups, and any group on that path with
                // blocksRaycasts off stops the hit.
                var group = rt.GetComponentInParent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts)
                    continue;
                rt.GetWorldCorners(corners);
                var p = eventData.position;
                if (p.x >= corners[0].x && p.x <= corners[2].x && p.y >= corners[0].y && p.y <= corners[2].y)
                    results.Add(new RaycastResult { gameObject = rt.gameObject, screenPosition = p });
            }
        }

    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                fontSize = fontSize, lineSpacing = lineSpacing, generationExtents = extents,
                verticalOverflow = verticalOverflow, horizontalOverflow = horizontalOverflow
            };
        }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        /// <summary>
        /// Does nothing here, while Unity makes this object the event system's selected object.
        /// </summary>
        public virtual void Select() { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>
        /// Any pointer button clicks here, while Unity's Button ignores clicks that are not made
        /// with the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable)
                onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public virtual string text { get; set; } = "";
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool _isOn;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                    return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
        /// <summary>
        /// As with Button, any pointer button flips the toggle here, while Unity's Toggle reacts
        /// only to the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable)
                isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float _value;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public float value
        {
            get { return _value; }
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == _value)
                    return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        float _value;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float size { get; set; } = 0.2f;
        public float value
        {
            get { return _value; }
            set { var v = Mathf.Clamp01(value); if (v != _value) { _value = v; onValueChanged.Invoke(v); } }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }

    /// <summary>The vertices of a graphic's mesh, for effects to read and recolour.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> _vertices = new List<UIVertex>();
        public int currentVertCount { get { return _vertices.Count; } }
        public void AddVert(UIVertex v) { _vertices.Add(v); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { _vertices.Add(new UIVertex { position = position, color = color, uv0 = uv0 }); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = _vertices[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { _vertices[i] = vertex; }
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(_vertices); }
        public void Clear() { _vertices.Clear(); }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }
}
