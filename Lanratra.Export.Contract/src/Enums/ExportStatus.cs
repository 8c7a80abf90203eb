/*
 * Export states for summaries: running, cancelled, finished or error.
 */
namespace Lanratra.Export.Contract.Enums
{
    public enum ExportStatus
    {
        RUNNING,
        CANCELLED,
        FINISHED,
        ERROR
    }
}
