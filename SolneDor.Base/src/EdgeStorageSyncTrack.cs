namespace SolneDor.Base
{
    /// <summary>
    /// The recording track of a camera's edge storage that gaps are filled into, as a choice of the edge storage page:
    /// the track number an EdgeStorage holds, or UndefinedTrack where the edited cameras differ.
    /// </summary>
    public struct EdgeStorageSyncTrack
    {
        public static readonly EdgeStorageSyncTrack UndefinedTrack = new EdgeStorageSyncTrack(-1);

        public EdgeStorageSyncTrack(int value)
        {
            Value = value;
        }

        public int Value;

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
