/*
 * Export error with no message or fields; callers tell it apart only by type.
 */
using Lanratra.Media.Contract.Exception;


namespace Lanratra.Export.Contract.Exceptions
{
    public class ExportMetaDataTamperedException : ExportException
    {
        public ExportMetaDataTamperedException()
        {

        }
    }
}
