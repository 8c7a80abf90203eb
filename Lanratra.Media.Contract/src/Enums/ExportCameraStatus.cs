/*
 * Reports whether a camera grid object initialised for export.
 */
namespace Lanratra.Media.Contract.Enums
{
    public enum ExportCameraStatus
    {
        Error,
        Ok,
        /// <summary>
        /// Shares Error's value, so the two cannot be told apart.
        /// </summary>
        InitializationFailed = Error
    }
}
