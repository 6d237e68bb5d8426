/// <summary>
/// Layer shown while the story is skipped; LoadingLayer destroys it before a scene loads.
/// </summary>
public class SkipLayer : LayerBase
{
}
