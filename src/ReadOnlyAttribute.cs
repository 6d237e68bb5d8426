using UnityEngine;

/// <summary>
/// Specifies, that a serialized field appears read-only.
/// It cannot be edited in the Property inspector.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute { }
