/*
 * Lists the export file formats; each Description holds the lowercase format name.
 */
using System.ComponentModel;

namespace Lanratra.Media.Contract.Enums
{
    /// <summary>
    /// All available export file formats.
    /// </summary>
    public enum ExportFormat
    {
        [Description("")]
        NONE,
        [Description("avi")]
        AVI,
        [Description("jpeg")]
        JPEG,
        [Description("mxg")]
        MXG,
        [Description("ogg")]
        OGG,
        /// <summary>
        /// SecureJPEG equals JPEG (2), so it reads "jpeg" and compares equal to it.
        /// </summary>
        [Description("jpeg")]
        SecureJPEG = JPEG,
        [Description("")]
        NotSet = NONE,
    }
}
