/*
 * Kinds of change an export-changed notification can report.
 */
namespace Lanratra.Export.Advanced.Contract.Export.Enums
{
    public enum ExportChangedAction
    {
        SequenceAdded,
        SequenceRemoved,
        SequencesReordered,
        SequenceChanged,
        ExportLoaded
    }
}
