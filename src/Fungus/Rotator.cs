/*
 * Rotates the object about Z, either spinning steadily at Speed degrees per second or swaying like
 * a sine wave whose amplitude and period are drawn again at random for each cycle.
 */
using UnityEngine;

namespace Fungus
{
    public class Rotator : MonoBehaviour
    {
        public bool useRandom = true;
        public float AmplitudeDegreesMax = 10;
        public float AmplitudeDegreesMin = 5;

        public float PeriodMax = 12;
        public float PeriodMin = 8;

        public float Speed = 10;

        private float _amplitudeDegrees;

        private float _periodRotation;

        private float _lastTime;

        private void Update()
        {
            if (useRandom)
            {
                this.RandomRotate();
            }
            else
            {    
                this.Rotate();
            }
        }

        /// <summary>
        /// Uses real time, so time scale has no effect. The first call starts a cycle, because the
        /// last time and the period both start at zero. For example, with amplitude 8 and period
        /// 10, at t = 2.5 s p is 0.25, sin(pi/2) is 1 and the angle is 8 degrees.
        /// </summary>
        public void RandomRotate()
        {
            var realTime = Time.realtimeSinceStartup;
            if (realTime >= _lastTime + _periodRotation)
            {
                _amplitudeDegrees = Random.Range(AmplitudeDegreesMin, AmplitudeDegreesMax);
                _periodRotation = Random.Range(PeriodMin, PeriodMax);
                _lastTime = realTime;
            }
            var t = realTime - _lastTime;
            var p = t / _periodRotation;
            var angleSin = Mathf.Sin(p * 2 * Mathf.PI) * _amplitudeDegrees;
            transform.eulerAngles = new Vector3(0, 0, angleSin);
        }

        /// <summary>
        /// Scaled by deltaTime, so the speed does not depend on frame rate; it does follow the
        /// game's time scale.
        /// </summary>
        public void Rotate()
        {
            transform.Rotate(0,0,Time.deltaTime* Speed);
        }
    }
}
