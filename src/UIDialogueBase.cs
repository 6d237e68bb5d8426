using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for prefab-driven dialogues. T is the concrete subclass, so Open can return the typed
/// instance.
/// </summary>
public class UIDialogueBase<T> : MonoBehaviour, IUIDialogue where T : UIDialogueBase<T> {

    private UIDialogueBase<T> prefab;

    protected virtual void Awake() { }
    protected virtual void OnEnable() { }
    protected virtual void Start() { }
    protected virtual void Update() { }
    protected virtual void OnDisable() { }
    protected virtual void OnDestroy() { }
    
    /// <summary>
    /// Only a prefab, with a null prefab field, can spawn a copy. Calling Open on a spawned copy
    /// returns null. Callers get the new instance back.
    /// </summary>
    public virtual T Open() {
        if (prefab != null)
            return null;
        UIDialogueBase<T> inst = Instantiate(this);
        inst.prefab = this;
        DialogueManager.Instance.PushDialogue(inst);
        return inst as T;
    }

    public virtual void Close() {
        Destroy(gameObject);
    }
}
