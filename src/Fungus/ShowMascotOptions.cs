namespace Fungus
{
    /// <summary>
    /// What MascotLocation.Show and Hide do with a mascot: pose, facing, height mark, move or
    /// teleport, and timings.
    /// </summary>
    public class ShowMascotOptions
    {
        public Mascot Mascot;
        public MascotPose Pose;
        public FacingDirection Facing;
        public MascotHeightMark Mark;
        public bool Move;
        public float MoveDuration;
        public float FadeDuration;
        public bool WaitUntilFinished;
        public bool UseDefaultSettings;
    }
}
