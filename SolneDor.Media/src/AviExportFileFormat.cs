/*
 * Numbered choices for the export file type and the encoder.
 */
namespace SolneDor.Media
{
    public enum AviExportFileFormat
    {
        JPG = 0,
        MXG = 1,
        AVI = 2
    }

    public enum AviExportEncoder
    {
        SourceFormat = 0,
        Uncompressed = 1
    }
}
