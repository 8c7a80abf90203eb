namespace Lanratra.Media.Contract.Interfaces
{
    /// <summary>
    /// Immutable export range
    /// </summary>
    public interface IExportRange
    {
        /// <summary>
        /// Start, Stop and Duration are fixed once the range is built.
        /// </summary>
        long Start { get; }
        long Stop { get; }
        long Duration { get; }
    }
}
