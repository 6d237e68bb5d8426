/*
 * Flashes a sprite like lightning in a repeating four-phase cycle driven by unscaled real time.
 * The phases are: dark for a random delay, a rise to BrightnessToStrike, full brightness, then a
 * fade to transparent. Update moves on by one phase once the current phase's end time has passed.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class LightingLighter : MonoBehaviour
{
    SpriteRenderer _sprite;

    public float BrightnessToStrike = 0.3f;
    public float Phase1Length = 0.4f;
    public float Phase2Length = 0.2f;
    public float Phase3Length = 0.4f;
    public float MinDelay = 3;
    public float MaxDelay = 6;

    float _start;
    float _end;
    /// <summary>
    /// Starting at -1 with _end at 0 makes the first Update enter phase 0 at once.
    /// </summary>
    int _phase = -1;

    void Awake()
    {
        _sprite = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        var t = Time.realtimeSinceStartup;
        if (_end < t)
        {
            _phase++;
            if (_phase > 3)
            {
                _phase = 0;
            }
            _start = t;
            switch (_phase)
            {
                case 0:
                    _end = _start + Random.Range(MinDelay, MaxDelay);
                    break;
                case 1:
                    _end = _start + Phase1Length;
                    break;
                case 2:
                    _end = _start + Phase2Length;
                    break;
                case 3:
                    _end = _start + Phase3Length;
                    break;
            }
        }

        // Fraction of the current phase already elapsed. For example, 0.2 s into a 0.4 s phase 1
        // gives a = 0.5, so alpha is 0.15 with the default strike brightness.
        var a = (t - _start) / (_end - _start);

        switch (_phase)
        {
            case 0:
                _sprite.color = new Color(1, 1, 1, 0);
                break;
            case 1:
                _sprite.color = new Color(1, 1, 1, a * BrightnessToStrike);
                break;
            case 2:
                _sprite.color = new Color(1, 1, 1, 1);
                break;
            case 3:
                _sprite.color = new Color(1, 1, 1, 1 - a);
                break;

        }
    }
}
