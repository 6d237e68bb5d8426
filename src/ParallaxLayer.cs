using UnityEngine;

/// <summary>
/// An object shifted by GraphicsManager with the device tilt; it is registered while enabled.
/// </summary>
public class ParallaxLayer : MonoBehaviour
{
    /// <summary>
    /// Rest position the offsets are added to; taken from the scene placement on Awake.
    /// </summary>
    public Vector3 StartPosition;
    public Vector3 ParallaxScale = Vector3.one;
    public ParallaxSensivityPreset Mode = ParallaxSensivityPreset.Background;
    /// <summary>
    /// Used instead of the preset's value when Mode is Custom.
    /// </summary>
    public float Sensitivity = 0.1f;

    private void Awake()
    {
        StartPosition = transform.position;
    }

    private void OnEnable()
    {
        GraphicsManager.RegisterParallaxObject(this);
    }

    private void OnDisable()
    {
        GraphicsManager.UnregisterParallaxObject(this);
    }
}
