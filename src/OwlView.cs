/*
 * Camera view whose size is recomputed from GraphicsManager.ViewOrtho every frame, with both
 * aspect ratios set to the project's base aspect ratio.
 */
using UnityEngine;
using Fungus;

public class OwlView : View
{
    public Sprite Icon;
	
    public bool ParallaxScale = true;

	[Range(0.01f, 1f)]
	[Tooltip(" Скалирование расчитанного View Size\n (запас для параллакса; 1 - без запаса)")]
	[Space(15)]
	public float ViewSizeScale = 1f;
	
    /// <summary>
    /// Hides the base Start with new, and sets the aspect ratios before the first view size is
    /// computed.
    /// </summary>
    new void Start()
    {
		// Set aspect ratios
		primaryAspectRatio = ImplicitSettings.Instance.BaseAspectRatio;
		secondaryAspectRatio = ImplicitSettings.Instance.BaseAspectRatio;

		viewSize = GraphicsManager.ViewOrtho(ParallaxScale);
    }
	
	protected override void Update()
	{
		base.Update();

        viewSize = GraphicsManager.ViewOrtho(ParallaxScale);
	}
}
