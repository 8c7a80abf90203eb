namespace SolneDor.Base
{
    /// <summary>
    /// Format applied to a range of spreadsheet cells. A negative Width or Height leaves that
    /// dimension unchanged.
    /// </summary>
    public class ExcelFormatSettings
    {
        public double Width { get; set; } = -1;
        public double Height { get; set; } = -1;
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Wraptext { get; set; }
    }
}
