using System;

namespace Lanratra.Media.Contract.Interfaces
{
    public interface IExportEventAgent
    {
        /// <summary>
        /// Takes one export event per announcement.
        /// </summary>
        void AnnounceExportStart(IExportEvent exportEvent);
        void AnnounceExportComplete(IExportEvent exportEvent);
        /// <summary>
        /// The error code is the host's own enumeration (SolneDor.Base.ErrorCode), which this contract cannot name.
        /// </summary>
        void AnnounceExportFailure(IExportEvent exportEvent, Enum errorCode);
    }
}
