/*
 * Adds the SpriteRenderer's color to the transform state as an object with r, g, b and a channels,
 * and restores it after the base class has set the active flag and transform.
 */
using PNetJson;
using UnityEngine;

/// <summary>
/// Stores and loads local position, rotation, scale and color of sprite renderer.
/// </summary>
[AddComponentMenu ("Saveable/Color Saveable State")]
[RequireComponent (typeof(SpriteRenderer))]
public class ColorSaveableState : TransformSaveableState
{
    public override JSONValue GetState ()
    {
        SpriteRenderer renderer = GetComponent<SpriteRenderer> ();
        JSONValue result = base.GetState ();
        result.Obj.Add ("color", new JSONObject (new JOPair [] {
            new JOPair ("r", renderer.color.r),
            new JOPair ("g", renderer.color.g),
            new JOPair ("b", renderer.color.b),
            new JOPair ("a", renderer.color.a),
        }));
        return result;
    }

    public override void SetState (JSONValue state)
    {
        base.SetState (state);
        SpriteRenderer renderer = GetComponent<SpriteRenderer> ();
        JSONValue color = state ["color"];
        // Each stored channel is cast to float for the Color constructor; a saved a of 0.5
        // restores half opacity.
        renderer.color = new UnityEngine.Color ((float)color ["r"], (float)color ["g"], (float)color ["b"], (float)color ["a"]);
    }
}
