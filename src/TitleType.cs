/// <summary>
/// Title entry kinds: Mascot, Names or Text.
/// </summary>
public enum TitleType
{
    Mascot,
    Names,
    Text
}
