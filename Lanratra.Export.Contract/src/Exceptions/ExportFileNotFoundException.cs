/*
 * Export error whose Message comes from the caller: a get-only override set once in the
 * constructor.
 */
using Lanratra.Media.Contract.Exception;

namespace Lanratra.Export.Contract.Exceptions
{
    public class ExportFileNotFoundException : ExportException
    {
        public ExportFileNotFoundException(string msg)
        {
            this.Message = msg;
        }

        public override string Message { get; }
    }
}
