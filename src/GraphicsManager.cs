/*
 * Sets the mouse cursor, computes the camera's orthographic size, and moves registered parallax
 * layers each frame from device acceleration. Layers enter and leave the list through the static
 * register methods, and Update drives UpdateParallax except while a video plays. When parallax is
 * turned off, _parallaxChanged makes the layers snap back to their start positions once.
 */
using UnityEngine;
using System.Collections.Generic;

public class GraphicsManager : BaseManager<GraphicsManager>
{
	public Texture2D CursorTexture;
	public CursorMode CursorMode = CursorMode.ForceSoftware;
	public Vector2 CursorPoint = new Vector2 ();
	public List<ParallaxLayer> ParallaxLayers = new List<ParallaxLayer> ();
	private bool _parallaxChanged = false;
	private Vector3 _lastAcc;

	protected override void Initialize ()
	{
		base.Initialize ();
	
		SetCursor (CursorTexture);
	}

	void Update ()
	{
		if (VideoManager.Instance.IsPlaying) {
			return;
		}
		UpdateParallax ();
	}

	public static float ParallaxScale {
		// With parallax on, a maximum preset of 0.5 and a Power of 0.1 give 1 - 0.05 = 0.95; with
		// it off the scale is 1.
		get { return GameSettings.Parallax ? 1f - Mathf.Abs (ImplicitSettings.Instance.Parallax.GetMax() * ImplicitSettings.Instance.Parallax.Power) : 1.0f; }
	}

	/// <summary>
	/// Returns current view ortho size (according to screen resolution aspect and pixel per unit)
	/// </summary>
	/// <returns>The ortho size.</returns>
	public static float ViewOrtho (bool parallax = true)
	{
		ImplicitSettings settings = ImplicitSettings.Instance;
		
		float _pixelsPerUnit = settings.PixelsPerUnit;
		Vector2 _configSizeInPixels = settings.BaseScreenSize;
		float _aspect = 1f * Screen.width / Screen.height;
		// When the screen is wider than the base aspect, the base height sets the size; otherwise
		// the base width is fitted. Example: a 1920x1080 base at 100 pixels per unit on a 4:3
		// screen gives 19.2 / 2 / 1.333 = 7.2.
		float _ortho = (_aspect > settings.BaseScreenSize.x / settings.BaseScreenSize.y ? _configSizeInPixels.y / _pixelsPerUnit / 2f : _configSizeInPixels.x / _pixelsPerUnit / 2f / _aspect);
		return (parallax) ? _ortho * ParallaxScale : _ortho;
	}

	public static bool CursorVisible {
		get { return Cursor.visible; }
		set { Cursor.visible = value; }
	}

	public void SetCursor (Texture2D curTex)
	{
		// A null texture, or a mobile device outside the editor, leaves the current cursor
		// unchanged.
		if (curTex == null || (!Application.isEditor && Application.isMobilePlatform))
			return;
		
		CursorTexture = curTex;
		Cursor.SetCursor (CursorTexture, CursorPoint, CursorMode);
	}

	/// <summary>
	/// Registers the parallax object.
	/// </summary>
	/// <param name="layer">Layer.</param>
	public static void RegisterParallaxObject (ParallaxLayer layer)
	{
		if (layer == null) {
			return;
		}
		if (Instance.ParallaxLayers.Contains (layer)) {
			Debug.LogError ("Parallax already registered!");
			return;
		}
		Instance.ParallaxLayers.Add (layer);
	}

	/// <summary>
	/// Unregisters the parallax object.
	/// </summary>
	/// <param name="layer">Layer.</param>
	public static void UnregisterParallaxObject (ParallaxLayer layer)
	{
		// Returns quietly when no manager instance exists.
		if (_instance == null) {
			return;
		}
		// The cast to object compares the plain reference, so a destroyed layer that is still
		// listed can be removed.
		if ((object)layer == null) {
			return;
		}
		Instance.ParallaxLayers.Remove (layer);
	}
	
	public static void UnregisterAllParallaxObjects ()
	{
		while (Instance.ParallaxLayers.Count > 0) {
			UnregisterParallaxObject (Instance.ParallaxLayers [0]);
		}
	}

	/// <summary>
	/// Updates the parallax.
	/// </summary>
	public void UpdateParallax ()
	{
		if (Input.GetKeyDown (KeyCode.F1))
			GameSettings.Parallax = !GameSettings.Parallax;
		if (GameSettings.Parallax) {
			Vector2 _maxParallaxPositionOffset = new Vector2 (ImplicitSettings.Instance.BaseScreenSize.x, ImplicitSettings.Instance.BaseScreenSize.y) / ImplicitSettings.Instance.PixelsPerUnit / 2.0f;
			Vector3 acc = Input.acceleration * ImplicitSettings.Instance.Parallax.AccelerationSens;
			// _lastAcc trails the live acceleration, so dAcc holds only the recent change and a
			// held tilt decays toward zero offset.
			_lastAcc = Vector3.Lerp (_lastAcc, acc, Time.deltaTime);
			Vector3 dAcc = acc - _lastAcc;
			// The offset runs opposite to the change and is scaled by half the base screen in
			// units. It is clamped to that range, and z is zeroed so layers keep their depth.
			Vector3 _parallaxPositionOffset = -Vector3.Scale (dAcc, (Vector3)_maxParallaxPositionOffset);
			_parallaxPositionOffset.x = Mathf.Clamp (_parallaxPositionOffset.x, -_maxParallaxPositionOffset.x, _maxParallaxPositionOffset.x);
			_parallaxPositionOffset.y = Mathf.Clamp (_parallaxPositionOffset.y, -_maxParallaxPositionOffset.y, _maxParallaxPositionOffset.y);
			_parallaxPositionOffset.z = 0f;

			foreach (ParallaxLayer _layer in ParallaxLayers) {
				if (_layer == null || !_layer.gameObject.activeInHierarchy)
					continue;
				Vector3 _positionOffset = Vector3.Scale (_parallaxPositionOffset, _layer.ParallaxScale * ImplicitSettings.Instance.Parallax.Power) / 2f;
				if (_layer == null || !_layer.gameObject.activeInHierarchy) {
					continue;
				}

				// Custom layers use their own Sensitivity; every other mode takes its preset
				// factor from the settings.
				Vector3 _requiredPosition = _layer.StartPosition + _positionOffset * ((_layer.Mode == ParallaxSensivityPreset.Custom) ? _layer.Sensitivity : ImplicitSettings.Instance.Parallax.Get (_layer.Mode));
				// Lerping by deltaTime over Smooth eases each layer toward its target instead of
				// jumping.
				_layer.transform.position = Vector3.Lerp (_layer.transform.position, _requiredPosition, Time.deltaTime / ImplicitSettings.Instance.Parallax.Smooth);
			}
			_parallaxChanged = true;
		} else if (_parallaxChanged) {
			ResetParallax ();
			_parallaxChanged = false;
		}
	}

	/// <summary>
	/// Resets the parallax.
	/// </summary>
	public static void ResetParallax ()
	{
		foreach (ParallaxLayer _layer in Instance.ParallaxLayers) {
			if (_layer != null)
				_layer.transform.position = _layer.StartPosition;
		}
	}
}
