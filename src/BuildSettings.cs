/// <summary>
/// Holds the current build type; it starts as None and only this class sets it.
/// </summary>
public static class BuildSettings {
  static BuildSettings() {
    CurrentBuild = BuildType.None;
  }
  public static BuildType CurrentBuild { get; private set; }
}
