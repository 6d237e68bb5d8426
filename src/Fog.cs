/*
 * Arranges 16 cloud sprites around the edge of the camera's view and keeps them fitted to it. Show
 * picks the sprite for a FogVisual, parents the object under the main camera's EffectLocation
 * child, and then enables or hides all clouds. Start assigns the material and the first layout.
 * While the visual is not None, Update rescales and repositions the clouds every frame, in the
 * editor too because of ExecuteInEditMode. The state is saved as the visual's enum name and
 * restored through Show.
 */
using System;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class Fog : MonoBehaviour, IHasState
{
    [Serializable]
    public class FogSpriteData
    {
        public FogVisual Visual;
        public Sprite FogSprite;
    }

    /// <summary>
    /// SetPositions fills 16 slots (5 top, 5 bottom, 3 right, 3 left), so _renderers must hold at
    /// least this many entries.
    /// </summary>
    public const int CloudsCount = 16;

    public static Fog CurrentFog;
    public Material FogMaterial;
    public Vector2 CloudScale;
    public float Offset;

    public FogSpriteData[] FogSprites;

    [SerializeField]
    private SpriteRenderer[] _renderers;

    private FogVisual _currentVisual;

    private void Start ()
    {
        SetPositions();
        SetMaterial();
    }
	
	// Update is called once per frame
	private void Update ()
	{
	    if (_currentVisual == FogVisual.None)
	        return;

        SetScale();
        SetPositions();
	}

    protected void OnEnable()
    {
        CurrentFog = this;
    }

    public void Show(FogVisual visual)
    {
        _currentVisual = visual;

        var t = Camera.main.transform.Find("EffectLocation");
        if (t == null)
        {
            Debug.Log("EffectLocation not found!");
        }

        transform.SetParent(t);
        transform.localPosition = Vector3.zero;

        foreach (var r in _renderers)
        {
            // Each cloud is turned a random 0, 90, 180 or 270 degrees, because the integer
            // overload of Random.Range excludes 4.
            r.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0, 4) * 90, Vector3.forward);
        }

        Sprite sprite = null;
        var first = FogSprites.FirstOrDefault(q => q.Visual == visual);
        if (first != null)
        {
            sprite = first.FogSprite;
        }

        // A visual with no entry, or with an entry that has no sprite, hides every cloud.
        // _currentVisual is still updated, so Update keeps laying the clouds out unless the visual
        // is None.
        if (sprite == null)
        {
            for (int i = 0; i < CloudsCount; i++)
            {
                _renderers[i].enabled = false;
            }

            return;
        }

        for (int i = 0; i < CloudsCount; i++)
        {
            _renderers[i].enabled = true;
            _renderers[i].sprite = sprite;
        }
    }

    private void SetPositions()
    {
        var cam = Camera.main;
        float ppu = ImplicitSettings.Instance.PixelsPerUnit;

        float baseRatio = ImplicitSettings.Instance.BaseScreenSize.x / ImplicitSettings.Instance.BaseScreenSize.y;
        float ratio = 1f * Screen.width / Screen.height;

        float h;
        float w;
        // Fits a box of the base aspect ratio inside the view. For example, orthographic size 5, a
        // 16:9 base and a 4:3 screen give w = 10 * 1.333 = 13.33 and h = 13.33 / 1.778 = 7.5.
        if (ratio >= baseRatio)
        {
            h = cam.orthographicSize * 2f;
            w = h * baseRatio;
        }
        else
        {
            w = cam.orthographicSize * 2f * ratio;
            h = w / baseRatio;
        }
		
        float extra = h * Offset;
        w = w + extra;
        h = h + extra;

        float xOffset = w / 10f;
        float yOffset = h / 6f;

        // With xOffset = w/10, clouds 0-4 (top) and 5-9 (bottom) sit at x = -0.4w, -0.2w, 0, 0.2w
        // and 0.4w.
        for (int i = 0; i < 5; i++)
        {
            _renderers[i].transform.localPosition = new Vector3(-w / 2f + xOffset * (1 + 2 * i), h / 2f, 0);
            _renderers[i + 5].transform.localPosition = new Vector3(-w / 2f + xOffset * (1 + 2 * i), -h / 2f, 0);
        }

        // With yOffset = h/6, clouds 10-12 sit on the right edge at y = -h/3, 0 and h/3, and
        // clouds 13-15 sit on the left edge at the same heights.
        for (int i = 10; i < 13; i++)
        {
            _renderers[i].transform.localPosition = new Vector3(w / 2f, -h / 2f + yOffset * (1 + 2 * (i - 10)), 0);
            _renderers[i + 3].transform.localPosition = new Vector3(-w / 2f, -h / 2f + yOffset * (1 + 2 * (i - 10)), 0);
        }
    }

    private void SetScale()
    {
        // Cloud size grows in proportion to the orthographic size. The Vector2 result becomes a
        // Vector3 with a z scale of 0.
        Vector3 scale = CloudScale / GraphicsManager.ViewOrtho(true) * Camera.main.orthographicSize;

        for (int i = 0; i < CloudsCount; i++)
        {
            if (_renderers[i] != null)
            {
                _renderers[i].transform.localScale = scale;
            }
        }
    }

    private void SetMaterial()
    {
        for (int i = 0; i < CloudsCount; i++)
        {
            if (_renderers[i] != null)
            {
                _renderers[i].material = FogMaterial;
            }
        }
    }

    public PNetJson.JSONValue GetState()
    {
        return _currentVisual.ToString();
    }

    public void SetState(PNetJson.JSONValue state)
    {
        // Enum.Parse throws when the saved name is not a FogVisual member.
        Show((FogVisual) Enum.Parse(typeof (FogVisual), state));
    }
}
