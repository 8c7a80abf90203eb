using System;
using System.Collections.Generic;
using Lanratra.Media.Contract.Interfaces;

namespace Lanratra.Media.Contract.DataClasses
{
    /// <summary>
    /// One camera's time range of an export, with the image processors for its frames.
    /// </summary>
    public class ExportSequence : IExportSequence
    {
        public ExportSequence(ICameraIdentifier camera, IExportRange range, bool suppressPrivacyMask = false)
        {
            Camera = camera;
            StartTime = range.Start;
            StopTime = range.Stop;
            SuppressPrivacyMask = suppressPrivacyMask;
        }

        public Guid SequenceId { get; } = Guid.NewGuid();
        public ICameraIdentifier Camera { get; set; }
        public long StartTime { get; set; }
        public long StopTime { get; set; }
        public VideoDefinition VideoDefinition { get; set; }
        public AudioDefinition AudioDefinition { get; set; }
        public long Duration => StopTime - StartTime;
        public List<IImageProcessor> ImageProcessors { get; } = new List<IImageProcessor>();
        public bool SuppressPrivacyMask { get; }

        /// <summary>
        /// The returned sequence covers the given range, with this one's camera and processors;
        /// this sequence keeps what follows the range.
        /// </summary>
        public IExportSequence Split(IExportRange exportRange)
        {
            var prior = new ExportSequence(Camera, exportRange, SuppressPrivacyMask)
            {
                VideoDefinition = VideoDefinition,
                AudioDefinition = AudioDefinition
            };
            prior.ImageProcessors.AddRange(ImageProcessors);
            StartTime = exportRange.Stop;
            return prior;
        }
    }
}
