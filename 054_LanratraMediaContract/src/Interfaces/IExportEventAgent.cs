namespace Lanratra.Media.Contract.Interfaces
{
    public interface IExportEventAgent
    {
        /// <summary>
        /// Takes one export event per announcement.
        /// </summary>
        void AnnounceExport(IExportEvent exportEvent);
    }
}
