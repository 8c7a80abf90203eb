using System;
using System.Linq;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Controls.ViewModels.Export;
using IShapeImageProcessor = Lanratra.Export.Advanced.Contract.Processors.Interfaces.IImageProcessor;

namespace SolneDor.Controls.Export
{
    /// <summary>
    /// Lets the AVI export draw the shapes of the designer's export: each frame of an export sequence goes,
    /// as a bitmap, through the shape processor with the designer's sequence of the same camera that holds
    /// the frame's time.
    /// </summary>
    public class CayugaAviExportImageProcessor : IImageProcessor
    {
        private readonly IShapeImageProcessor _shapeImageProcessor;
        private readonly IBasicExport _export;
        private readonly IImageProcessingWrapper _imageProcessing;

        public CayugaAviExportImageProcessor(IShapeImageProcessor shapeImageProcessor, IBasicExport export, IImageProcessingWrapper imageProcessing)
        {
            _shapeImageProcessor = shapeImageProcessor;
            _export = export;
            _imageProcessing = imageProcessing;
        }

        public bool ApplyOnCanvas => _shapeImageProcessor.ApplyOnCanvas;

        public void ProcessImage(IUniqueSequence currentExportSequence, ref byte[] tempSample, int length, int width, int height, int videoStride, DateTime frameTime)
        {
            var sequence = FindSequence(currentExportSequence, frameTime);
            if (sequence == null || !sequence.Shapes.Any())
            {
                return;
            }
            using (var image = _imageProcessing.ConvertBgrbyteArrayToImage(tempSample, false, width, height))
            {
                _shapeImageProcessor.ProcessImage(image, frameTime, sequence);
                _imageProcessing.ConvertBitmapToBgrByteArray(image, ref tempSample);
            }
        }

        public Padding GetPaddingForFrame(IUniqueSequence currentExportSequence, int width, int height, DateTime frameTime)
        {
            var sequence = FindSequence(currentExportSequence, frameTime);
            return sequence == null ? new Padding() : _shapeImageProcessor.GetPaddingForFrame(sequence, frameTime, width, height);
        }

        private ISequence FindSequence(IUniqueSequence exportSequence, DateTime frameTime)
        {
            return _export.Sequences.FirstOrDefault(s => s.Camera is SolneDorCayugaVideoSourceProperties camera
                && camera.Id == exportSequence.Camera.CameraId && camera.InstallationId == exportSequence.Camera.InstallationId
                && s.From <= frameTime && frameTime <= s.To);
        }
    }
}
