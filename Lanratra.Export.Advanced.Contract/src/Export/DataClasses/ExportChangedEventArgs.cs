/*
 * Event payload naming the affected sequence, the kind of change and the property involved;
 * IExportController raises it through its Action<ExportChangedEventArgs> event.
 */
using Lanratra.Export.Advanced.Contract.Export.Enums;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;

namespace Lanratra.Export.Advanced.Contract.Export.DataClasses
{
    public class ExportChangedEventArgs
    {
        public ExportChangedEventArgs(ISequence sequence, ExportChangedAction action, string propertyName)
        {
            Sequence = sequence;
            Action = action;
            PropertyName = propertyName;
        }

        public ISequence Sequence { get; set; }

        public ExportChangedAction Action { get; set; }

        public string PropertyName { get; set; }
    }
}
