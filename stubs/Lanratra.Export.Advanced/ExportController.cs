// Stand-in for ExportController of Lanratra's advanced export library: it keeps the export that the designer edits,
// so that it outlives the designer window, and tells its listeners of each change. A loaded export keeps only the
// sequences whose camera the given validator accepts.
using System;
using System.Collections.Generic;
using System.Linq;
using Lanratra.Export.Advanced.Contract;
using Lanratra.Export.Advanced.Contract.Export.DataClasses;
using Lanratra.Export.Advanced.Contract.Export.Enums;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Interfaces;
using VMS.Contract.Controller;

namespace Lanratra.Export.Advanced.Export
{
    public class ExportController : IExportController
    {
        private readonly ICameraValidator _cameraValidator;

        public ExportController(ICameraValidator cameraValidator)
        {
            _cameraValidator = cameraValidator ?? throw new ArgumentNullException(nameof(cameraValidator));
        }

        public event Action<ExportChangedEventArgs> ExportChanged;

        public IBasicExport CurrentExport { get; private set; }

        public ISequence CreateSequence(IVideoSourceProperties camera, DateTime fromTime, DateTime toTime)
        {
            TryCreateNewOrKeepExport();
            var sequence = new Sequence { SequenceId = Guid.NewGuid(), Camera = camera, From = fromTime, To = toTime };
            CurrentExport.Sequences.Add(sequence);
            OnExportChanged(sequence, ExportChangedAction.SequenceAdded);
            return sequence;
        }

        public void RemoveSequenceAtTimestamp(IVideoSourceProperties camera, DateTime timestamp)
        {
            foreach (var sequence in SequencesOf(camera).Where(s => s.From <= timestamp && timestamp <= s.To).ToList())
            {
                CurrentExport.Sequences.Remove(sequence);
                OnExportChanged(sequence, ExportChangedAction.SequenceRemoved);
            }
        }

        public void ChangeSequence(IVideoSourceProperties camera, DateTime oldStart, DateTime oldStop, DateTime newStart,
            DateTime newStop)
        {
            var sequence = SequencesOf(camera).FirstOrDefault(s => s.From == oldStart && s.To == oldStop);
            if (sequence == null)
                return;
            sequence.From = newStart;
            sequence.To = newStop;
            OnExportChanged(sequence, ExportChangedAction.SequenceChanged);
        }

        public void ReplaceSequence(ISequence oldSequence, ISequence sequence)
        {
            var index = CurrentExport?.Sequences.IndexOf(oldSequence) ?? -1;
            if (index < 0)
                return;
            CurrentExport.Sequences[index] = sequence;
            OnExportChanged(sequence, ExportChangedAction.SequenceChanged);
        }

        /// <summary>
        /// Keeps the current export; only without one a new export is created, and then true is returned.
        /// </summary>
        public bool TryCreateNewOrKeepExport()
        {
            if (CurrentExport != null)
                return false;
            CreateNewExport();
            return true;
        }

        public bool ContainsCamera(IVideoSourceProperties camera) => SequencesOf(camera).Any();

        public bool IsExportConfigured() => CurrentExport != null && CurrentExport.Sequences.Any();

        public List<IExportRange> GetExportRangesForCamera(IVideoSourceProperties camera)
        {
            return SequencesOf(camera)
                .Select(s => (IExportRange)new ExportRange(ExportTime.ToLong(s.From), ExportTime.ToLong(s.To)))
                .ToList();
        }

        public void CreateNewExport()
        {
            CurrentExport = new BasicExport();
            OnExportChanged(null, ExportChangedAction.ExportLoaded);
        }

        public void LoadExport(IBasicExport export)
        {
            foreach (var sequence in export.Sequences.Where(s => !_cameraValidator.CheckCamera(s.Camera)).ToList())
                export.Sequences.Remove(sequence);
            CurrentExport = export;
            OnExportChanged(null, ExportChangedAction.ExportLoaded);
        }

        public bool DiscardCurrentExport()
        {
            if (CurrentExport == null)
                return false;
            CurrentExport = null;
            OnExportChanged(null, ExportChangedAction.ExportLoaded);
            return true;
        }

        public void Dispose()
        {
            ExportChanged = null;
        }

        private IEnumerable<ISequence> SequencesOf(IVideoSourceProperties camera)
        {
            return CurrentExport?.Sequences.Where(s => s.Camera?.Identifier == camera.Identifier) ?? Enumerable.Empty<ISequence>();
        }

        private void OnExportChanged(ISequence sequence, ExportChangedAction action)
        {
            ExportChanged?.Invoke(new ExportChangedEventArgs(sequence, action, null));
        }
    }
}
