/*
 * Flip-book animation that keeps one of the Frames objects active at a time. It advances on
 * unscaled real time, stretches each frame's length at random, and adds Delay each time frame 0
 * comes back.
 */
using UnityEngine;

public class FrameAnimation : MonoBehaviour
{
    public SpriteRenderer[] Frames;
    public float FrameDuration = 1;
    public float Delay = 1;
    public bool Cyclic = true;
    [Range(0f, 1f)]
    public float Distortion = 0.1f;
    float _realTime;
    float _nextTime;
    int _frame;
    int _step = -1;
    
    public void Awake()
    {
        foreach (SpriteRenderer v in Frames)
        {
            v.gameObject.SetActive(false);
        }
        Frames[0].gameObject.SetActive(true);

        // The first switch happens once real time since startup passes FrameDuration. Frames must
        // not be empty, because frame 0 is shown unconditionally.
        _nextTime = FrameDuration;
    }

    public void FixedUpdate()
    {
        _realTime = Time.realtimeSinceStartup;
        if (_realTime >= _nextTime)
        {
            Frames[_frame].gameObject.SetActive(false);
            NextFrame();
            Frames[_frame].gameObject.SetActive(true);
            // The duration varies by up to ±Distortion. For example, FrameDuration 1 and
            // Distortion 0.1 give a value between 0.9 and 1.1 seconds.
            float dur = Random.Range(FrameDuration*(1-Distortion), FrameDuration*(1+Distortion));
            _nextTime = _realTime + dur;
            if (_frame <= 0)
            {
                _nextTime += Delay;
            }
        }
    }

    private void NextFrame()
    {
        if (Cyclic)
        {
            // In ping-pong order, the step reverses at either end, so 3 frames play 0, 1, 2, 1, 0,
            // 1, and so on.
            if(_frame <= 0 || _frame >= Frames.Length - 1)
            {
                _step = -_step;
            }
            // A single frame stays at 0.
            _frame = Mathf.Clamp(_frame + _step, 0, Frames.Length - 1);
        }
        else
        {
            _frame++;
            if(_frame >= Frames.Length)
            {
                _frame = 0;
            }
        }
    }
}
