/// <summary>
/// Enumerates fog looks, with None first as the zero default value.
/// </summary>
public enum FogVisual
{
    None,
    Standard,
    Weak,
    Red,
    Blue,
}
