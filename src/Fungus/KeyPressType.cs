/*
 * Key events to react to: KeyDown, KeyUp or KeyRepeat.
 */
using UnityEngine;

namespace Fungus
{
public enum KeyPressType
{
	KeyDown,
	KeyUp,
	KeyRepeat
}
}
