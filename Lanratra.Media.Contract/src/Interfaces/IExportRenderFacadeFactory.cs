/*
 * Creates render facades from export settings and raises status changes through an event.
 */
using System;
using Lanratra.Media.Contract.Enums;

namespace Lanratra.Media.Contract.Interfaces
{
    public interface IExportRenderFacadeFactory
    {
        event EventHandler<RenderFacadeStatus> StatusChanged;
        IExportRenderFacade Create(IExportSettings exportVideoSetupData);
    }
}
