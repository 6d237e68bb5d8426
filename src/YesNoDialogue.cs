/*
 * Shows a yes/no dialogue. Awake wires both buttons to report their result to the callback that
 * Open stores, and OnDestroy removes those listeners. A press only calls the callback and does not
 * close the dialogue.
 */
using UnityEngine;
using UnityEngine.UI;

public class YesNoDialogue : UIDialogueBase<YesNoDialogue> {
    public enum DialogueResult {
        Yes,
        No
    }

    public delegate void InitDelegate(string title, System.Action<DialogueResult> callback);

    public Button BtnYes;
    public Button BtnNo;

    public Text TxtTitle;

    protected System.Action<DialogueResult> _completeCallback;

    /// <summary>
    /// Shows the title and keeps the callback that the buttons report to.
    /// </summary>
    public virtual void Open(string title, System.Action<DialogueResult> complete) {
        TxtTitle.text = title;
        _completeCallback = complete;
    }
    protected override void Awake() {
        base.Awake();
        // Listeners are added once per instance; the lambdas read _completeCallback at press time,
        // so a later Open still takes effect.
        BtnYes.onClick.AddListener(() => BtnCallback(DialogueResult.Yes));
        BtnNo.onClick.AddListener(() => BtnCallback(DialogueResult.No));
    }

    protected override void OnDestroy() {
        BtnYes.onClick.RemoveAllListeners();
        BtnNo.onClick.RemoveAllListeners();
        base.OnDestroy();
    }

    private void BtnCallback(DialogueResult type) {
        // With no callback set, a press does nothing.
        if (_completeCallback != null)
            _completeCallback(type);
    }
}
