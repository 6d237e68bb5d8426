/*
 * Invocation kinds: Static, or Dynamic with a boolean, integer, float or string.
 */
using UnityEngine;

namespace Fungus
{
public enum InvokeType
{
	Static,
	DynamicBoolean,
	DynamicInteger,
	DynamicFloat,
	DynamicString
}
}
