// Stand-in for the controller contracts of Lanratra's export designer (Lanratra.Export.Advanced.UI): the check of a
// user's rights on a camera, which 061's ExportAccessController answers.
using VMS.Contract.Controller;

namespace Lanratra.Export.Advanced.UI.Controller
{
    public interface IExportAccessController
    {
        bool HasAccess(IVideoSourceProperties videoSource, AccessRights right);
    }
}
