/*
 * Two fade modes that a fade can use: Alpha or Color.
 */
using UnityEngine;

namespace Fungus
{
public enum FadeMode
{
	Alpha,
	Color
}
}
