/// <summary>
/// Which tutorials the player has completed, kept in PlayerPrefs by tutorial id.
/// </summary>
public static class TutorialManager
{
    static readonly IPrefsStorage _prefs = new PlayerPrefsStorage();

    public static bool GetTutorCompleted(string id)
    {
        return _prefs.GetBool(id);
    }

    public static void SetTutorCompleted(string id)
    {
        _prefs.SetBool(id, true);
        _prefs.Save();
    }
}
