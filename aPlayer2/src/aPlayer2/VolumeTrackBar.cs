namespace aPlayer2
{
    /// <summary>
    /// The volume slider: the project's TrackBar, whose Position is its Value.
    /// </summary>
    public class VolumeTrackBar : TrackBar
    {
        public int Position
        {
            get { return Value; }
            set { Value = value; }
        }
    }
}
