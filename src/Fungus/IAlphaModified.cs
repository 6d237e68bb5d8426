/*
 * Contract for objects with their own Alpha and AlphaMaster values plus a Transform.
 */
using UnityEngine;

namespace Fungus
{
public interface IAlphaModified
{
	float Alpha { get; set; }
	float AlphaMaster { get; set; }
	Transform transform { get; }
}
}
