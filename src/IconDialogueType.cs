/// <summary>
/// Icon dialogue kinds: achievement or item.
/// </summary>
public enum IconDialogueType
{
    Achievment,
    Item
}
