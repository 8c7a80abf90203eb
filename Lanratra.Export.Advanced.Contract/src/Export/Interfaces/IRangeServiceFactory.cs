/*
 * Creates a range service bound to the given camera.
 */
using VMS.Contract.Controller;
using VMS.Contract.Controller.Ranges;

namespace Lanratra.Export.Advanced.Contract.Export.Interfaces
{
    public interface IRangeServiceFactory
    {
        IRangeService Create(IVideoSourceProperties camera);
    }
}
