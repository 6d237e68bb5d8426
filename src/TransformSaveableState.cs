/*
 * Saves an object's active flag and local position, rotation and scale into a JSON object and
 * writes them back in SetState. SaveableObject reaches it through IHasState, and
 * CameraSaveableState and ColorSaveableState override both methods, calling these and adding their
 * own keys to the returned object.
 */
using PNetJson;
using UnityEngine;

/// <summary>
/// Stores and loads local position, rotation, scale of object.
/// </summary>
[AddComponentMenu ("Saveable/Transform Saveable State")]
[RequireComponent (typeof(SaveableObject))]
public class TransformSaveableState : MonoBehaviour, IHasState
{
    public virtual JSONValue GetState ()
    {
        Transform trans = GetComponent<Transform> ();
        // Rotation is stored as the four raw quaternion components rather than Euler angles, so
        // SetState rebuilds the same quaternion without any conversion.
        return new JSONObject (new JOPair [] {
            new JOPair ("active", gameObject.activeSelf),
            new JOPair ("position", new JSONObject (new JOPair[] {
                new JOPair ("x", trans.localPosition.x),
                new JOPair ("y", trans.localPosition.y),
                new JOPair ("z", trans.localPosition.z)
            })),
            new JOPair ("rotation", new JSONObject (new JOPair[] {
                new JOPair ("x", trans.localRotation.x),
                new JOPair ("y", trans.localRotation.y),
                new JOPair ("z", trans.localRotation.z),
                new JOPair ("w", trans.localRotation.w)
            })),
            new JOPair ("scale", new JSONObject (new JOPair[] {
                new JOPair ("x", trans.localScale.x),
                new JOPair ("y", trans.localScale.y),
                new JOPair ("z", trans.localScale.z)
            }))
        });
    }

    public virtual void SetState (JSONValue state)
    {
        // The active flag is applied before the transform, and the key names read below must match
        // those written by GetState, so an overriding GetState has to keep them.
        gameObject.SetActive (state ["active"]);

        Transform trans = GetComponent<Transform> ();
        trans.localPosition = new Vector3 (
            (float)state ["position"] ["x"],
            (float)state ["position"] ["y"],
            (float)state ["position"] ["z"]);
        trans.localRotation = new Quaternion (
            (float)state ["rotation"] ["x"],
            (float)state ["rotation"] ["y"],
            (float)state ["rotation"] ["z"],
            (float)state ["rotation"] ["w"]);
        trans.localScale = new Vector3 (
            (float)state ["scale"] ["x"],
            (float)state ["scale"] ["y"],
            (float)state ["scale"] ["z"]);
    }


}
