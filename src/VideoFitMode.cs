/// <summary>
/// Video fit choices: by height, by width or both.
/// </summary>
public enum VideoFitMode
{
    FitByHeight,
    FitByWidth,
    FitBoth
}
