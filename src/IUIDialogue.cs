/// <summary>
/// A UI dialogue that exposes only Close.
/// </summary>
public interface IUIDialogue
{
    void Close();
}
