/*
 * Contract for objects with a settable Color and a Transform.
 */
using UnityEngine;

public interface IColorModified
{
    Color Color { get; set; }

    Transform transform { get; }
}
