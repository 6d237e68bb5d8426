using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with a header, a text, an optional icon and one button per setting. A button closes
/// the message, then runs its event and the close callback.
/// </summary>
public class MessageLayer : LayerBase
{
    public Text Header;
    public Text Message;
    public Image Icon;
    public GameObject Overlay;
    public Transform ButtonsRoot;
    public Button ButtonPrefab;

    private readonly List<Button> _buttons = new List<Button>();

    /// <summary>
    /// With localize true, header and text are localization keys. Button labels are always keys.
    /// </summary>
    public void Initialize(string header, string text, Sprite icon, bool localize, Fungus.ShowMessage.ButtonSetting[] buttons, Action onClose, bool overlay)
    {
        Header.text = localize ? OwlLocalization.GetLocalizedText(header) : header;
        Message.text = localize ? OwlLocalization.GetLocalizedText(text) : text;
        Icon.sprite = icon;
        Icon.gameObject.SetActive(icon != null);
        Overlay.SetActive(overlay);

        foreach (var old in _buttons)
            Destroy(old.gameObject);
        _buttons.Clear();

        foreach (var setting in buttons)
        {
            var button = Instantiate(ButtonPrefab, ButtonsRoot);
            button.gameObject.SetActive(true);
            button.GetComponentInChildren<Text>().text = OwlLocalization.GetLocalizedText(setting.TextId);
            // Popped first, so an event that shows another message keeps it.
            button.onClick.AddListener(() =>
            {
                LayersManager.Pop(this);
                setting.Event.Invoke();
                if (onClose != null)
                    onClose();
            });
            _buttons.Add(button);
        }
    }
}
