namespace Fungus
{
    /// <summary>
    /// Settings of one Effect call: target alpha, fade time, animation speed and whether the
    /// callback waits for the end.
    /// </summary>
    public class EffectOption
    {
        public float Alpha = 1f;
        public float FadeDuration;
        public float Speed = 1f;
        public bool WaitUntilFinished;
    }
}
