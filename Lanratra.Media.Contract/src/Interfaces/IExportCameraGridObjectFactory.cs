/*
 * Builds a camera grid object asynchronously from the export settings and one sequence.
 */
using System.Threading.Tasks;

namespace Lanratra.Media.Contract.Interfaces
{
    public interface IExportCameraGridObjectFactory
    {
        Task<IExportCameraGridObject> CreateAsync(IExportSettings settings, IExportSequence cameraSettings);
    }
}
