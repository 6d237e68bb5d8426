/*
 * Scroll item whose Position is its local y coordinate; Distance is how far y has moved since the
 * value captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class VerticalScrollItem : ScrollItem
{
    void Awake()
    {
        _startPosition = Position;
    }

    public override float Position
    {
        get { return transform.localPosition.y; }
        set
        {
            Vector3 p = transform.localPosition;
            // Only y changes, and x and z are kept.
            transform.localPosition = new Vector3(p.x, value, p.z);
        }
    }

    public override float Distance
    {
        get { return Position - _startPosition; }
    }
}
