namespace SolneDor.Controls
{
    /// <summary>
    /// What the operator did with the alarm a comment in the archive details belongs to.
    /// </summary>
    public enum ArchiveDetailsCommentActionType
    {
        None,
        ManualRecording,
        Confirmed,
        Rejected,
        Deferred
    }
}
