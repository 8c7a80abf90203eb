using System.Collections.Generic;
using Lanratra.Media.Contract.DataClasses;

namespace Lanratra.Media.Contract.Interfaces
{
    public interface IExportSequence : IUniqueSequence
    {
        long StartTime { get; set; }
        long StopTime { get; set; }
        VideoDefinition VideoDefinition { get; set; }
        AudioDefinition AudioDefinition { get; set; }
        /// <summary>
        /// Read-only; StartTime and StopTime are the values to set.
        /// </summary>
        long Duration { get; }
        /// <summary>
        /// Applied to this sequence's frames only, after the export's own processors.
        /// </summary>
        List<IImageProcessor> ImageProcessors { get; }
        bool SuppressPrivacyMask { get; }

        /// <summary>
        /// Splits this sequence such that it represents the given export range, while
        /// returning everything prior in the returned sequence.
        /// </summary>
        /// <param name="exportRange">The export range to split out.</param>
        IExportSequence Split(IExportRange exportRange);
    }
}
