/*
 * Builds an AVI export handler from the given export settings.
 */
using Lanratra.Export.Contract.Interfaces;
using Lanratra.Media.Contract.Interfaces;

namespace Lanratra.Export.Advanced.Contract.Export.Interfaces
{
    public interface IAviExportHandlerFactory
    {
        IExportHandler Create(IExportSettings exportSettings);
    }
}
