/*
 * Captures an Animator's parameter values, the GameObject's active flag and the name of the clip
 * playing on layer 0 as one JSON object, and writes them back in SetState. SaveableObject finds
 * this component through IHasState and forwards its state calls here.
 */
using UnityEngine;
using System.Linq;
using PNetJson;

/// <summary>
/// Saveable state for animator component.
/// Parameters must have unique names.
/// </summary>
[AddComponentMenu ("Saveable/Animator Saveable State")]
[RequireComponent (typeof(SaveableObject))]
public class AnimatorSaveableState : MonoBehaviour, IHasState
{
    public JSONValue GetState ()
    {
        Animator anim = GetComponent<Animator> ();
        // Each parameter becomes a pair keyed by its name, holding its type name and, for Bool,
        // Float and Int, its value; a Trigger parameter gets only its type.
        JSONObject animValues = new JSONObject (anim.parameters.Select (v =>
        {
            JOPair pair = new JOPair (v.name, new JSONObject ());
            pair.Value.Obj.Add ("type", v.type.ToString ());
            switch (v.type) {
            case AnimatorControllerParameterType.Bool: pair.Value.Obj.Add ("value", anim.GetBool (v.name)); break;
            case AnimatorControllerParameterType.Float: pair.Value.Obj.Add ("value", anim.GetFloat (v.name)); break;
            case AnimatorControllerParameterType.Int: pair.Value.Obj.Add ("value", anim.GetInteger (v.name)); break;
            }
            return pair;
        }));
        JSONObject result = new JSONObject (new JOPair [] {
            new JOPair ("active", gameObject.activeSelf),
            new JOPair ("anim_vals", animValues),
        });
        // Only layer 0 is checked, and current_clip is left out when no clip name matches the
        // current state.
        foreach (AnimationClip cl in anim.runtimeAnimatorController.animationClips) {
            if (anim.GetCurrentAnimatorStateInfo (0).IsName (cl.name)) {
                result.Add ("current_clip", cl.name);
            }
        }
        return result;
    }

    public void SetState (JSONValue state)
    {
        gameObject.SetActive (state ["active"]);
        Animator anim = GetComponent<Animator> ();
        if (state.Obj.ContainsKey ("current_clip")) {
            anim.Play (state ["current_clip"].Str);
        }
        foreach (var kv in state ["anim_vals"].Obj) {
            // These strings are the enum names that ToString wrote in GetState; a Trigger entry
            // matches no case and is skipped.
            switch (kv.Value ["type"].Str) {
            case "Bool": anim.SetBool (kv.Key, kv.Value ["value"]); break;
            case "Float": anim.SetFloat (kv.Key, kv.Value ["value"]); break;
            case "Int": anim.SetInteger (kv.Key, kv.Value ["value"]); break;
            }
        }

    }
}
