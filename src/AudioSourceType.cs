/*
 * Names two kinds of audio source: Music and Sound.
 */
using UnityEngine;

public enum AudioSourceType
{
    Music,
    Sound
}
