/*
 * Places a tutorial step over the UI. On creation it follows UiTargetPath from itself to a target
 * object and that object's first click handler, then shows the first of TextsIds. Clicks page
 * through the texts. After the last text, only a click whose raycast hits the target or its
 * children is passed on, and the overlay turns invisible. Once the menu reaches NextPhaseState, it
 * chains to NextPhase with the same action. Otherwise it waits for the menu to close, runs the
 * action and destroys itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TutorialOverlay : MonoBehaviour, IPointerClickHandler {
    /// <summary>
    /// Incremented in Initialize and decremented in OnDestroy, so TutorialExist reports whether
    /// overlays are alive.
    /// </summary>
    private static int _tutorialsCount = 0;

    public Text TutorialText;
    public string[] TextsIds;
    public string UiTargetPath;
    public IngameMenuLayer.IMLState NextPhaseState;
    public TutorialOverlay NextPhase;

    /// <summary>
    /// Index of the next text to show; it starts at 1 because Initialize already shows entry 0.
    /// </summary>
    private int _currentText = 1;
    private bool _waitClick = true;

    private CanvasGroup _canvasGroup;

    private IngameMenuLayer _iml;

    private IPointerClickHandler _target;
    private GameObject _targetGo;

    private System.Action _continueAction;

    public static bool TutorialExist { get { return _tutorialsCount > 0; } }

    private void OnDestroy() {
        _tutorialsCount--;
    }

    private void Initialize(System.Action continueAction) {
        _tutorialsCount++;

        _continueAction = continueAction;
        _canvasGroup = GetComponent<CanvasGroup>();

        _iml = LayersManager.GetLayer<IngameMenuLayer>();

        // Parts are child names, with ".." going to the parent; "../Header/Button" goes up one
        // level, then down two.
        var pathParts = UiTargetPath.Split('/');

        Transform t = transform;


        foreach (var part in pathParts) {
            if (part == "..")
                t = t.parent;
            else
                for (int i = 0; i < t.childCount; i++) {
                    var child = t.GetChild(i);
                    if (child.name == part) {
                        t = child;
                        break;
                    }
                }
        }

        // The first MonoBehaviour on the target that handles pointer clicks becomes the forward
        // target; if none does, _target stays null.
        var components = t.GetComponents<MonoBehaviour>();

        foreach (var component in components) {
            var pointerClick = component as IPointerClickHandler;
            if (pointerClick != null) {
                _target = pointerClick;
                _targetGo = component.gameObject;
                break;
            }
        }

        TutorialText.text = OwlLocalization.GetLocalizedText(TextsIds[0]);
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (_waitClick) {
            // With 3 text ids, the first two clicks show ids 1 and 2, and the third click starts
            // checking for the target.
            if (_currentText < TextsIds.Length) {
                TutorialText.text = OwlLocalization.GetLocalizedText(TextsIds[_currentText]);
                _currentText++;
            } else {
                var results = new System.Collections.Generic.List<RaycastResult>();
                // Raycasts every object under the pointer, not only the topmost, so the target is
                // found beneath this overlay.
                EventSystem.current.RaycastAll(eventData, results);
                foreach (var res in results) {
                    var t = res.gameObject.transform;
                    // Walks up from each hit object; the check stops before reaching the root,
                    // whose parent is null.
                    do {
                        if (t.gameObject == _targetGo) {
                            ProcessTrueClick(eventData);
                            return;
                        }
                        t = t.parent;
                    } while (t.parent != null);
                }
            }
        }
    }

    void ProcessTrueClick(PointerEventData eventData) {
        _waitClick = false;
        if (this != _target) // to avoid recursion when arrow called click event
            _target.OnPointerClick(eventData);
        // Hidden and made non-blocking rather than destroyed, so Update keeps running to move to
        // the next phase.
        _canvasGroup.alpha = 0;
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
    }

    public void OnArrowClick() {
        ProcessTrueClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
    }

    private void Update() {
        if (!_waitClick) {
            // A NextPhaseState of Closed means the next phase starts at once, without waiting for
            // the menu.
            if (_iml.State == NextPhaseState || NextPhaseState == IngameMenuLayer.IMLState.Closed) {
                if (NextPhase != null) {
                    InstantiateTutorial(NextPhase, _continueAction);
                    Destroy(gameObject);
                } else {
                    // The wait starts once: the action is handed to it and cleared here, so the
                    // continue action runs once, when the menu has closed.
                    if (_continueAction != null) {
                        StartCoroutine(WaitForMenuClosing(_continueAction));
                        _continueAction = null;
                    }
                }
            }
        }
    }

    System.Collections.IEnumerator WaitForMenuClosing(System.Action continueAction) {
        yield return new WaitWhile(() => _iml.State != IngameMenuLayer.IMLState.Closed);
        continueAction();
        Destroy(gameObject);
    }

    public static void InstantiateTutorial(TutorialOverlay overlayPrefab, System.Action continueAction) {
        var overlayObj = Instantiate(overlayPrefab).GetComponent<RectTransform>();
        overlayObj.SetParent(LayersManager.GetTutorRoot());
        overlayObj.localScale = Vector3.one;
        overlayObj.position = Vector3.zero;
        overlayObj.anchoredPosition = Vector3.zero;
        overlayObj.sizeDelta = Vector3.zero;
        // Initialize runs after reparenting, so UiTargetPath resolves from the overlay's place
        // under the tutorial root.
        overlayObj.GetComponent<TutorialOverlay>().Initialize(continueAction);
    }
}
