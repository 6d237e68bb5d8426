/*
 * Holds designer-tuned screen and parallax constants in a ScriptableObject asset, which is loaded
 * lazily from Resources at "Settings/implicit" and cached in a static field. ParallaxSettings maps
 * each ParallaxSensivityPreset to a sensitivity value through a serializable list, so the table
 * can be edited in the inspector.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ImplicitSettings : ScriptableObject
{
    [Space(20f)]
    public Vector2 BaseScreenSize = new Vector2(2048, 1152);
    public Vector2 BaseAspectRatio = new Vector2(16, 9);

    public float PixelsPerUnit = 100f;

    [Space(20f)]
    public ParallaxSettings Parallax;

    protected static ImplicitSettings _instance;
    public static ImplicitSettings Instance
    {
        get
        {
            // If the asset is missing, an error is logged and null is returned; the field stays
            // null, so each later access retries the load.
            if (_instance == null)
            {
                _instance = Resources.Load<ImplicitSettings>("Settings/implicit");
                if (_instance == null)
                {
                    Debug.LogError("graphics.asset with settings isn't finded!");
                }
            }
            return _instance;
        }
    }

    [System.Serializable]
    public class ParallaxSettings
    {
        public float Smooth = 1.2f;
        public float Power = 1.0f;
        public float AccelerationSens = 10f;
        public List<ParallaxSensivityPair> SensivityMap = new List<ParallaxSensivityPair>()
        {
            new ParallaxSensivityPair(ParallaxSensivityPreset.Background, 0.23f),
            new ParallaxSensivityPair(ParallaxSensivityPreset.Midground, 0.17f),
            new ParallaxSensivityPair(ParallaxSensivityPreset.Foreground, 0.12f)
        };


        public float Get(ParallaxSensivityPreset key)
        {
            // Takes the first matching entry; a preset with no entry yields 0.
            var pair = SensivityMap.FirstOrDefault(p => p.Key == key);
            return pair != null ? pair.Value : 0;
        }

        public float GetMax()
        {
            // Throws InvalidOperationException if the list is empty; with the default entries it
            // returns 0.23.
            return SensivityMap.Max(p => p.Value);
        }

        [System.Serializable]
        public class ParallaxSensivityPair
        {
            public ParallaxSensivityPreset Key;
            public float Value;

            public ParallaxSensivityPair(ParallaxSensivityPreset k, float v)
            {
                Key = k;
                Value = v;
            }
        }
    }
}
