using System;
using UnityEngine.UI;

/// <summary>
/// Asks the name of a save. The save button closes the popup and hands the name on.
/// </summary>
public class PopupSaveLayer : LayerBase
{
    public InputField NameField;

    private Action<string> _onSave;

    public void Initialize(Action<string> onSave)
    {
        _onSave = onSave;
        NameField.text = string.Empty;
    }

    public void SaveButtonClick()
    {
        LayersManager.Pop(this);
        _onSave(NameField.text);
    }
}
