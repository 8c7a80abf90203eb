namespace SolneDor.Controls
{
    /// <summary>
    /// The tiles of the detailed alarm view's 2x2 layer by their layout position (rows from the
    /// top left): live, previous alarm, next alarm and the triggering alarm.
    /// </summary>
    public enum MediaSourcePosition : long
    {
        UpperLeft = 0,
        UpperRight = 1,
        BottomLeft = 2,
        BottomRight = 3
    }
}
