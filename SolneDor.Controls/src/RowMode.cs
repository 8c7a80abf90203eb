namespace SolneDor.Controls
{
    /// <summary>
    /// How the alarm window lays out the cameras of the alarms: one row per alarm, all cameras in
    /// turn, or as the alarms' own actions place them.
    /// </summary>
    public enum RowMode
    {
        Row,
        NonRow,
        CustomMode
    }
}
