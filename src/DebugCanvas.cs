/// <summary>
/// Whether the debug controls (menu test button, debug panel) are shown.
/// </summary>
public static class DebugCanvas
{
    public static bool IsShow;
}
