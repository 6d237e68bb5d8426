/*
 * Drives a header menu that slides horizontally between a closed and an opened x position, by
 * click or by drag. Update moves it at a fixed speed while Opening or Closing and clamps it at
 * both ends. At each end it settles the state, updates IngameMenuLayer's state and swaps cursor
 * visibility. It also fades the overlay with the position. While the header is not closed, it
 * keeps the menu layer on top.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

public class HeaderPanel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, IFungusInputAllower, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler {

    public enum OpeningState {
        Closed,
        Opening,
        Opened,
        Closing
    }

    /// <summary>
    /// Closed x of anchoredPosition; the opened x is this plus HeaderCollapseOffsetX, so -1849 +
    /// 825 = -1024 with the defaults.
    /// </summary>
    public float HeaderClosedPosition = -1849;
    public float HeaderCollapseOffsetX = 825;
    /// <summary>
    /// Seconds for a full slide; the speed is HeaderCollapseOffsetX / CollapseTime, which is 825
    /// units per second with the defaults.
    /// </summary>
    public float CollapseTime = 1;

    public Image Overlay;

    public LayerBase[] AllowedTopLayers;

    public UnityEngine.Events.UnityEvent OnCloseHandler;

    /// <summary>
    /// Direction of the last drag movement, applied when the drag ends; it starts as Opening, so a
    /// drag with no horizontal change opens.
    /// </summary>
    private OpeningState _tempState = OpeningState.Opening;
    private bool _isClickAllowed = true;
    /// <summary>
    /// Cursor visibility saved when the header finishes opening and restored when it finishes
    /// closing.
    /// </summary>
    private bool _cursorSavedState = true;

    private RectTransform _transform;

    /// <summary>
    /// A click counts only while the pointer is not over the header and the header is fully closed.
    /// </summary>
    public bool IsClickAllowed {
        get { return _isClickAllowed && IsSubmitAllowed; }
        private set { _isClickAllowed = value; }
    }

    public bool IsSubmitAllowed {
        get { return _state == OpeningState.Closed; }
    }

    /// <summary>
    /// Starts as Closed, the enum's zero value; the first Update clamps it to match the real
    /// position.
    /// </summary>
    private OpeningState _state;

    void Awake() {
        _transform = transform as RectTransform;
        IngameMenuLayer.AddAllowObject(this);
    }

    private float _dragOffset;
    private float _prevDragPos;

    void Update() {
        switch (_state) {
            case OpeningState.Opening:
                // No target is set here; the motion stops only through the clamps below.
                _transform.anchoredPosition += new Vector2(HeaderCollapseOffsetX / CollapseTime * Time.deltaTime, 0);
                break;
            case OpeningState.Closing:
                _transform.anchoredPosition -= new Vector2(HeaderCollapseOffsetX / CollapseTime * Time.deltaTime, 0);
                break;
        }

        // Reaching or passing the closed end snaps the header there; the layer state and cursor
        // change only on the first frame of arrival.
        if (_transform.anchoredPosition.x <= HeaderClosedPosition) {
            _transform.anchoredPosition = new Vector2(HeaderClosedPosition, _transform.anchoredPosition.y);
            if (_state != OpeningState.Closed) {
                LayersManager.GetLayer<IngameMenuLayer>().State = IngameMenuLayer.IMLState.Closed;
                GraphicsManager.CursorVisible = _cursorSavedState;
            }
            _state = OpeningState.Closed;
        }

        if (_transform.anchoredPosition.x >= HeaderClosedPosition + HeaderCollapseOffsetX) {
            _transform.anchoredPosition = new Vector2(HeaderClosedPosition + HeaderCollapseOffsetX, _transform.anchoredPosition.y);
            // CheckTutorials runs on every frame the header rests at the opened end, not only on
            // arrival.
            LayersManager.GetLayer<IngameMenuLayer>().CheckTutorials();
            if (_state != OpeningState.Opened) {
                LayersManager.GetLayer<IngameMenuLayer>().State = IngameMenuLayer.IMLState.Opened;
                _cursorSavedState = GraphicsManager.CursorVisible;
                GraphicsManager.CursorVisible = true;
            }
            _state = OpeningState.Opened;
        }

        // Alpha runs from 0 when closed to 0.5 when fully open; halfway, 412.5 / 825 / 2 gives
        // 0.25.
        Overlay.color = new Color(0, 0, 0, (_transform.anchoredPosition.x - HeaderClosedPosition) / HeaderCollapseOffsetX / 2);
        Overlay.enabled = _state != OpeningState.Closed;

        if (_state != OpeningState.Closed) {
            if (LayersManager.TopLayer.GetType() != typeof(IngameMenuLayer)) {
                // Any top layer other than the menu is allowed only if its type matches one of
                // AllowedTopLayers; otherwise the menu layer is raised again.
                if (AllowedTopLayers.Where(l => l.GetType() == LayersManager.TopLayer.GetType()).Count() == 0) {
                    LayersManager.Top<IngameMenuLayer>();
                }
            }
        }
    }

    public void Close() {
        _state = OpeningState.Closing;
        IsClickAllowed = true;
        OnCloseHandler.Invoke();
    }

    public void Open() {
        _state = OpeningState.Opening;
        LayersManager.GetLayer<IngameMenuLayer>().State = IngameMenuLayer.IMLState.Opening;
    }

    /// <summary>
    /// Clicks during Opening or Closing are ignored.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        switch (_state) {
            case OpeningState.Closed:
                Open();
                break;
            case OpeningState.Opened:
                Close();
                break;
        }
    }

    public void OnBeginDrag(PointerEventData eventData) {
        // Gap between the pointer and the header, kept so the header does not jump under the
        // pointer while it is dragged.
        _dragOffset = (eventData.position.x - transform.position.x);
        OnCloseHandler.Invoke();
    }

    /// <summary>
    /// Resumes sliding in the last direction of movement; Update then clamps the header and settles
    /// the state.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData) {
        switch (_tempState) {
            case OpeningState.Opening:
                _state = OpeningState.Opening;
                break;
            case OpeningState.Closing:
                _state = OpeningState.Closing;
                break;
        }
    }

    public void OnDrag(PointerEventData eventData) {
        _prevDragPos = transform.position.x;
        // Only x follows the pointer; y and z stay as they were.
        transform.position = new Vector3(eventData.position.x - _dragOffset, transform.position.y, transform.position.z);
        // A frame with no change in x keeps the previous direction.
        if (_prevDragPos < transform.position.x)
            _tempState = OpeningState.Opening;
        if (_prevDragPos > transform.position.x)
            _tempState = OpeningState.Closing;
    }

    /// <summary>
    /// Hovering disables clicks; pointer up or exit enables them again.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) {
        IsClickAllowed = false;
    }

    public void OnPointerUp(PointerEventData eventData) {
        IsClickAllowed = true;
    }

    public void OnPointerExit(PointerEventData eventData) {
        IsClickAllowed = true;
    }
}
