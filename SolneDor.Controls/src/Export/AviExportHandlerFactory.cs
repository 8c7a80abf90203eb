/*
 * Builds AVI export handlers after the sequence parser has rewritten the settings' export
 * sequences. The default parser is SequenceParser over ArchiveMediaInfoProvider.
 */
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Export.Avi;
using Lanratra.Export.Contract.Interfaces;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Media.Adapter.Export;
using SolneDor.Media.Adapter.Helper;
using SolneDor.Media;

namespace SolneDor.Controls.Export
{
	public class AviExportHandlerFactory : IAviExportHandlerFactory
	{
		private ISequenceParser _sequenceParser;

		public AviExportHandlerFactory(ISequenceParser sequenceParser = null)
		{
			_sequenceParser = sequenceParser ?? new SequenceParser(new ArchiveMediaInfoProvider());
		}

		public IExportHandler Create(IExportSettings exportSettings)
		{
			// Parse replaces exportSettings.ExportSequences in place, so it must run before the
			// handler is built from the same settings.
			_sequenceParser.Parse(exportSettings);

			return new AviExportHandler(
				new ExportRenderFacadeFactory(),
				new ExportCameraGridObjectFactory(),
				new MediaFrameParserWrapper(),
				exportSettings,
				new ExportEventAgent());
		}
	}
}
