namespace SolneDor.Media
{
    /// <summary>
    /// An object to lock on that records which thread holds it (0 when none), so that a log can tell who blocks.
    /// </summary>
    public class LockObject
    {
        public int ThreadID { get; set; }
    }
}
