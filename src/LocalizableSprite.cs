/*
 * Swaps a SpriteRenderer's sprite by language through ILocalizable. The default is "ru", and each
 * sprite is identified as SPRITE plus its index. Unlike LocalizableImage, a matching entry with no
 * sprite clears the renderer instead of hiding the object.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class LocalizableSprite : MonoBehaviour, Fungus.ILocalizable
{
    [System.Serializable]
    public class LocalizedSpriteData
    {
        public string Language;
        public Sprite Sprite;
    }

    public LocalizedSpriteData[] Sprites =
        new LocalizedSpriteData[] {
                new LocalizedSpriteData() { Language = "ru" },
                new LocalizedSpriteData() { Language = "en" }
        };

    private SpriteRenderer _renderer;

    [UnityEngine.SerializeField][ReadOnly] private int _index;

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
        return "SPRITE." + _index;
    }

    public void SetStandardText(string standardText)
    {
        foreach (var data in Sprites)
        {
            // Codes match case-insensitively, and the first matching entry wins. An unmatched code
            // leaves the current sprite in place.
            if (data.Language.ToLowerInvariant() == standardText.ToLowerInvariant())
            {
                // The renderer is fetched here too, because this method may run before Awake.
                if (_renderer == null)
                {
                    _renderer = GetComponent<SpriteRenderer>();
                }
                _renderer.sprite = data.Sprite;
                return;
            }
        }
    }
    #endregion

    private void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
    }
}
