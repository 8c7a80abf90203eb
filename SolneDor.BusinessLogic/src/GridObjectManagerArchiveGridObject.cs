namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// A tile playing archive video, as the GridObjectManager keeps it registered and selected.
    /// </summary>
    public interface ArchiveGridObject
    {
    }
}
