namespace Lanratra.Media.Contract.Exception
{
    /// <summary>
    /// Base of the errors that an export raises.
    /// </summary>
    public class ExportException : System.Exception
    {
        public ExportException()
        {
        }

        public ExportException(string message) : base(message)
        {
        }
    }
}
