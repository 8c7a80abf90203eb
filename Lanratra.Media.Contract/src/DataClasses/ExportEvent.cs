using System;
using Lanratra.Media.Contract.Interfaces;

namespace Lanratra.Media.Contract.DataClasses
{
    public class ExportEvent : IExportEvent
    {
        public ExportEvent(ICameraIdentifier camera, DateTime start, DateTime stop, string filename)
        {
            Camera = camera;
            Start = start;
            Stop = stop;
            Filename = filename;
        }

        public ICameraIdentifier Camera { get; }
        public DateTime Start { get; }
        public DateTime Stop { get; }
        public string Filename { get; }
    }
}
