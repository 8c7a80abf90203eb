/*
 * Declares announcements of a manual export's start, completion and failure; a failure also
 * carries an error code.
 */
using SolneDor.Base;
#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    public interface IManualExportEventAgent
    {
        void AnnounceExportStart(ManualExportEvent exportEvent);

        void AnnounceExportComplete(ManualExportEvent exportEvent);

        void AnnounceExportFailure(ManualExportEvent exportEvent, ErrorCode errorCode);
    }
}
