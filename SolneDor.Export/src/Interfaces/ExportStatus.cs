namespace SolneDor.Export.Interfaces
{
    public enum ExportStatus
    {
        Running,
        Finished,
        Failed,
        Canceled
    }
}
