/// <summary>
/// An achievement exposes just a read-only ID and a Title.
/// </summary>
public interface IAchievement
{
    string ID { get; }
    string Title { get; }
}
