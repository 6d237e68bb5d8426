/*
 * Extends the camera's transform state with its orthographic size and the ID of the current Fungus
 * view, and on load restores both, switching to the saved view at once.
 */
using PNetJson;
using UnityEngine;
using Fungus;
/// <summary>
/// Store and load local position, rotation and scale of object.
/// </summary>
[AddComponentMenu ("Saveable/Camera Saveable State")]
[RequireComponent (typeof(Camera))]
public class CameraSaveableState : TransformSaveableState
{
    public override JSONValue GetState ()
    {
        Camera c = GetComponent<Camera> ();
        JSONValue result = base.GetState ();
        result.Obj.Add ("camera_size", c.orthographicSize);
        View currentView = FungusManager.Instance.CameraManager.GetView ();
        // Stores the view's SaveableObject ID, or the text none when the camera manager reports no
        // view.
        result.Obj.Add ("view", currentView == null ? "none" : currentView.GetComponent<SaveableObject> ().ID);
        return result;
    }

    public override void SetState (JSONValue state)
    {
        base.SetState (state);
        Camera c = GetComponent<Camera> ();
        c.orthographicSize = state ["camera_size"];
        SaveableObject viewObject = SaveLoadManager.GetObjectById (state ["view"]);
        if (viewObject != null) {
            // A fade time of zero switches to the view without a transition.
            FungusManager.Instance.CameraManager.FadeToView (c, viewObject.GetComponent<View> (), 0.0f);
        }
    }
}
