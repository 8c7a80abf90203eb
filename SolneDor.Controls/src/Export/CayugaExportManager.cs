/*
 * Export manager that picks image processors for each export and maps video source properties to
 * camera identifiers. A shape processor is added only when some sequence has shapes, and a time
 * code processor only when DrawTimeCode is set. Shapes come before the time code in list order.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Export.Advanced.Export;
using Lanratra.Export.Advanced.Processors;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Media.Adapter.Helper;
using SolneDor.Media;
using VMS.Contract.Controller;

namespace SolneDor.Controls.Export
{
	public class CayugaExportManager : ExportManager
	{
		public CayugaExportManager(IAviExportHandlerFactory aviExportHandlerFactory, IFileSystem fileSystem = null) : base(aviExportHandlerFactory, fileSystem)
		{
		}

		protected override void AddImageProcessors(ref IExportSettings exportSettings, IBasicExport export)
		{
			var imageProcessors = new List<IImageProcessor>();

			// One sequence with a single shape is enough to enable shape processing for the whole
			// export.
			if (export.Sequences.Any(s => s.Shapes.Any()))
			{
				imageProcessors.Add(new CayugaAviExportImageProcessor(new ShapeImageProcessor(), export,
					new ImageProcessingWrapper()));
			}

			if (export.DrawTimeCode)
			{
				// Stamp format: four-digit year, month and day joined by hyphens, then 24-hour
				// time with milliseconds.
				imageProcessors.Add(new Media.ImageProcessor.DrawTimeCodeImageProcessor("yyyy'-'MM'-'dd HH:mm:ss.fff"));
			}

			// Appends to any processors already in the settings; the ref parameter itself is never
			// reassigned.
			exportSettings.ImageProcessors.AddRange(imageProcessors);
		}

		protected override ICameraIdentifier CreateCameraIdentifier(IVideoSourceProperties videoSourceProperties)
		{
			// Only SolneDorCayugaVideoSourceProperties is accepted. Any other type throws.
			if (videoSourceProperties is ViewModels.Export.SolneDorCayugaVideoSourceProperties cayugaVideoSourceProperties)
				return new CameraIdentifier(cayugaVideoSourceProperties.Id, cayugaVideoSourceProperties.Name, cayugaVideoSourceProperties.InstallationId);
			throw new Exception("Exception in CayugaExportManager.CreateCameraIdentifier! videoSourceProperties must be a CayugaVideoSourceProperties instance!");
		}
	}
}
