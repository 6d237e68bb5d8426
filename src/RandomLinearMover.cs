/*
 * Moves the object along local X or Y around its starting position, by up to Length. Each cycle
 * lasts a random time between DurationMin and DurationMax. By default it swings back and forth on
 * a sine wave; with OneDirection it slides from the start to start plus Length and then jumps back
 * when the next cycle begins.
 */
using UnityEngine;

public class RandomLinearMover : MonoBehaviour {

    const float TIME_MAX = 25.0f;
    const float TIME_MIN = 20.0f;

    //Сколько работать
    public float DurationMax = TIME_MAX;
    public float DurationMin = TIME_MIN;

    //Работать горизонтально или вертикально
    public bool Horizontal = true;
    //Длина пути
    public float Length = 1.0f;
    //Работать в одну сторону
    public bool OneDirection = false;

    private float _realTime;
    private float _lastTime;
    private float _duration;

    private Vector3 _localStart;
    private Vector3 _direction;

	// Use this for initialization
	void Start () {
        Initialize();
	}

    /// <summary>
    /// Records the current local position as the origin. OnValidate also calls this, so editing
    /// values during play resets the origin to wherever the object is at that moment.
    /// </summary>
    private void Initialize()
    {
        _localStart = transform.localPosition;
        if (Horizontal)
            _direction = new Vector3(1, 0, 0);
        else
            _direction = new Vector3( 0, 1, 0);

        _direction *= Length;
    }

    /// <summary>
    /// Uses real time, so time scale has no effect. The first call starts a cycle, since the
    /// duration starts at zero. For example, with Length 1 horizontally at p = 0.25, sin is 1 and x
    /// is start.x + 1. With OneDirection, p = 0.25 gives start.x + 0.25.
    /// </summary>
    void FixedUpdate()
    {
        _realTime = Time.realtimeSinceStartup;
        if (_realTime >= _lastTime + _duration)
        {
            _duration = Random.Range(DurationMin, DurationMax);
            _lastTime = _realTime;

        }
        float t = _realTime - _lastTime;
        float p = t / _duration;
        float sin = 0;
        if (!OneDirection)
            sin = Mathf.Sin(p * 2 * Mathf.PI);

        else
            sin = p;

        // Only the chosen axis is written, so the other coordinates can be changed by other code.
        Vector3 pos = transform.localPosition;
        if (Horizontal)
            pos.x = (_direction * sin + _localStart).x;
        else
            pos.y = (_direction * sin + _localStart).y;
        transform.localPosition = pos;
    }

    void OnValidate()
    {
        Initialize();
    }

}
