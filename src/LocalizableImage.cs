/*
 * Swaps a UI Image's sprite by language through ILocalizable. The default language is "ru", and
 * each image is identified as UI.IMAGE plus its index. SetStandardText receives a language code,
 * shows the first matching entry's sprite, and hides the object when that entry has no sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class LocalizableImage : MonoBehaviour, Fungus.ILocalizable
{
    [System.Serializable]
    public class LocalizedImageData
    {
        public string Language;
        public Sprite Sprite;
    }

    public LocalizedImageData[] Images =
        new LocalizedImageData[] {
                new LocalizedImageData() { Language = "ru" },
                new LocalizedImageData() { Language = "en" }
        };

    private Image _image;

    [UnityEngine.SerializeField][ReadOnly] private int _index;

    private void Awake()
    {
        _image = GetComponent<Image>();
        // An image with no starting sprite stays hidden until a language with a sprite is applied.
        if (_image.sprite == null)
        {
            _image.gameObject.SetActive(false);
        }
    }

    #region ILocalizable implementation

    public string GetDescription()
    {
        return string.Empty;
    }

    public string GetStandardText()
    {
        return "ru";
    }

    public string GetStringId()
    {
        return "UI.IMAGE." + _index;
    }

    public void SetStandardText(string standardText)
    {
        foreach (var data in Images)
        {
            // Codes match case-insensitively, and the first matching entry wins. An unmatched code
            // changes nothing.
            if (data.Language.ToLowerInvariant() == standardText.ToLowerInvariant())
            {
                // SetStandardText may run before Awake, so the Image is fetched here if needed.
                if (_image == null)
                {
                    _image = GetComponent<Image>();
                }
                if (data.Sprite != null)
                {
                    _image.gameObject.SetActive(true);
                    _image.sprite = data.Sprite;
                }
                else
                {
                    _image.gameObject.SetActive(false);
                }
                return;
            }
        }
    }
    #endregion
}
