using System;
using System.Collections.Generic;
using Lanratra.Export.Advanced.Contract.Export.DataClasses;
using Lanratra.Export.Advanced.Contract.Export.Enums;
using Lanratra.Media.Contract.Interfaces;
using VMS.Contract.Controller;

namespace Lanratra.Export.Advanced.Contract.Export.Interfaces
{
    /// <summary>
    /// Holds the current export and raises ExportChanged when its sequences change or an export is
    /// loaded.
    /// </summary>
    public interface IExportController : IDisposable
    {
        event Action<ExportChangedEventArgs> ExportChanged;

        IBasicExport CurrentExport { get; }

        /// <summary>
        ///     Creates a new sequence for the specified camera and time span
        /// </summary>
        ISequence CreateSequence(IVideoSourceProperties camera, DateTime fromTime, DateTime toTime);

        /// <summary>
        ///     Remove at timestamp.
        ///     Consider the time range which covers this timestamp, that means also: startTimestamp &lt;= timestamp &lt;= endTimestamp
        /// </summary>
        void RemoveSequenceAtTimestamp(IVideoSourceProperties camera, DateTime timestamp);

        /// <summary>
        ///     Change a time range - replace the oldStart with the newStart and the oldStop with the newStop.
        /// </summary>
        void ChangeSequence(IVideoSourceProperties camera, DateTime oldStart, DateTime oldStop, DateTime newStart,
            DateTime newStop);

        /// <summary>
        /// Swaps one sequence object for another, unlike ChangeSequence, which finds the range by
        /// camera and start and stop times.
        /// </summary>
        void ReplaceSequence(ISequence oldSequence, ISequence sequence);

        /// <summary>
        /// Returns a bool, so a caller has to check whether a new or kept export is now in place.
        /// </summary>
        bool TryCreateNewOrKeepExport();

        /// <summary>
        ///     Determine wether the currentExport holds the specified camera.
        /// </summary>
        /// <param name="camera"> Camera </param>
        bool ContainsCamera(IVideoSourceProperties camera);

        /// <summary>
        /// Reports whether the current export is set up enough to run.
        /// </summary>
        bool IsExportConfigured();

        /// <summary>
        /// Returns the export ranges held for one camera as a new list.
        /// </summary>
        List<IExportRange> GetExportRangesForCamera(IVideoSourceProperties camera);

        /// <summary>
        ///     Create a new Export
        /// </summary>
        void CreateNewExport();

        /// <summary>
        ///     Loads the passed export.
        /// </summary>
        /// <param name="export"> The export to load </param>
        void LoadExport(IBasicExport export);

        /// <summary>
        ///     If it's necessary discard the current Export.
        /// </summary>
        bool DiscardCurrentExport();
    }
}
