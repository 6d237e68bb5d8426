/// <summary>
/// Objects whose state can be read and restored as a PNetJson value.
/// </summary>
public interface IHasState
{
    PNetJson.JSONValue GetState();
    void SetState(PNetJson.JSONValue state);
}
