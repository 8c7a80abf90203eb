namespace SolneDor.Controls.Archive
{
    /// <summary>
    /// What the alarm list of archive mode is sorted by.
    /// </summary>
    public enum AlarmViewModelComparerMode
    {
        NAME,
        PRIORITY,
        TIME
    }
}
