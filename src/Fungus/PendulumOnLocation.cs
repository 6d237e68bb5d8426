/*
 * Owns one pendulum made from a prefab. Show places it under the main camera's EffectLocation
 * child and applies its position, speed and fog; Hide deactivates it. The last settings are kept
 * so GetState and SetState can save and restore them as JSON. The static CurrentPendulum points to
 * the most recently awakened instance.
 */
using System;
using PNetJson;
using UnityEngine;

namespace Fungus
{
    public class PendulumOnLocation : MonoBehaviour, IHasState
    {
        public static PendulumOnLocation CurrentPendulum;

        public Transform CenterPosition;
        public Transform WorkingPosition;
        public PendulumController PendulumPrefab;
        public float Speed = 10f;

        private PendulumController _pendulum;
        private PendulumSettings _lastSettings;

        /// <summary>
        /// The pendulum is created at once but inactive, parented here and placed at the center, so
        /// Show only has to activate and configure it.
        /// </summary>
        public void Awake()
        {
            CurrentPendulum = this;
            _pendulum = Instantiate(PendulumPrefab.gameObject).GetComponent<PendulumController>();
            _pendulum.gameObject.SetActive(false);
            _pendulum.transform.SetParent(transform);
            _pendulum.transform.position = CenterPosition.position;
        }

        /// <summary>
        /// The settings are stored first so GetState reports them. Passing false to SetParent keeps
        /// this object's local transform, so it lands at its own offset under the camera's
        /// EffectLocation.
        /// </summary>
        public void Show(PendulumSettings settings)
        {
            _lastSettings = settings;
            Transform effectLocation = Camera.main.transform.Find("EffectLocation");
            transform.SetParent(effectLocation, false);
            if (!_pendulum.gameObject.activeSelf)
            {
                _pendulum.gameObject.SetActive(true);
            }
            _pendulum.transform.position = settings.Position == PendulumPosition.Working ? WorkingPosition.position : CenterPosition.position;
            _pendulum.SetSpeed(settings.Speed);
            _pendulum.ActiveFog(settings.Fog);
        }

        public void Hide()
        {
            _lastSettings = null;
            _pendulum.gameObject.SetActive(false);
        }

        public enum PendulumPosition
        {
            Center,
            Working
        }

        public class PendulumSettings
        {
            public PendulumPosition Position;
            public float Speed;
            public bool Fog;
        }
        /// <summary>
        /// A false boolean stands for hidden. Otherwise an object holds the position enum name,
        /// speed and fog.
        /// </summary>
        public JSONValue GetState()
        {
            return _lastSettings == null ? new JSONValue(false) : new JSONValue(new JSONObject(new[]
            {
                new JOPair("position", _lastSettings.Position.ToString()),
                new JOPair("speed", _lastSettings.Speed),
                new JOPair("fog", _lastSettings.Fog),
            }));
        }

        /// <summary>
        /// Any boolean state hides the pendulum. Otherwise the position is parsed back from the
        /// enum name that GetState wrote.
        /// </summary>
        public void SetState(JSONValue state)
        {
            if (state.Type == JSONValueType.Boolean)
            {
                Hide();
            }
            else
            {
                Show(new PendulumSettings()
                {
                    Position = (PendulumPosition) Enum.Parse(typeof(PendulumPosition),(string) state["position"]),
                    Speed = (float)state["speed"],
                    Fog = (bool)state["fog"]
                });
            }
        }
    }
}
