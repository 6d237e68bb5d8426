using UnityEngine.UI;

/// <summary>
/// Shows a library item as a book: its name ("&lt;ID&gt;.name") and text ("&lt;ID&gt;.text").
/// </summary>
public class ReadBookLayer : LayerBase
{
    public Text Title;
    public Text Content;

    public void ShowBook(string itemId)
    {
        Title.text = OwlLocalization.GetLocalizedText(itemId + ".name");
        Content.text = OwlLocalization.GetLocalizedText(itemId + ".text");
    }
}
