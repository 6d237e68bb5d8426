/*
 * Parallax sensitivity presets with fixed numbers: Custom 0, then Background 1, Midground 2 and
 * Foreground 3.
 */
using UnityEngine;

[System.Serializable]
public enum ParallaxSensivityPreset
{
    Custom = 0,
    Background = 1,
    Midground = 2,
    Foreground = 3
}
