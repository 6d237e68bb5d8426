/*
 * Marks a GameObject for the save system and routes its state through the first component on it
 * that implements IHasState, falling back to the object's active flag when there is none. That
 * component is looked up only while GetSaveableObjects enumerates the object, so until then
 * GetState and SetState use the active flag.
 */
using System.Collections.Generic;
using System.Linq;
using PNetJson;
using UnityEngine;

/// <summary>
/// Component for saveable objects.
/// If forcedId set to non-empty string, SaveLoadManager
/// would not find new id for this component.
/// You must manage this id by yourself instead.
/// </summary>
[AddComponentMenu ("Saveable/Saveable Object")]
public class SaveableObject : MonoBehaviour
{
    IHasState _stateObject;

    [SerializeField]
    bool _useForcedId;

    [SerializeField]
    string _forcedId = string.Empty;

    public string ID { get { return _forcedId; } }

    public bool IsIdForced { get { return _useForcedId; } }

    public static IEnumerable<SaveableObject> GetSaveableObjects ()
    {
        // Objects from the current-scene helper are merged with those FindObjectsOfType returns,
        // and Distinct drops any found by both.
        foreach (var obj in UnityExtensions.GetAllObjectsOfTypeInCurrentScene<SaveableObject>().Union(FindObjectsOfType<SaveableObject>()).Distinct()) {
            obj.RegisterStateObject ();
            yield return obj;
        }
    }

    protected virtual void RegisterStateObject ()
    {
        MonoBehaviour [] objects = GetComponents<MonoBehaviour> ();
        // The first IHasState in GetComponents order wins; any later ones are ignored.
        foreach (MonoBehaviour item in objects) {
            if (item is IHasState) {
                _stateObject = (IHasState)item;
                return;
            }
        }
    }

    public virtual JSONValue GetState ()
    {
        if (_stateObject != null)
            return _stateObject.GetState ();
        return gameObject.activeSelf;
    }

    public virtual void SetState (JSONValue state)
    {
        if (_stateObject != null)
            _stateObject.SetState (state);
        else
            gameObject.SetActive (state);
    }
}
