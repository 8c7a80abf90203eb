using System.Runtime.InteropServices;

namespace Ocularis
{
    /// <summary>
    /// Failover support with failovers being specified in the adapter.
    /// </summary>
    [ComVisible(true)]
    public interface ICameraFailover
    {
        /// <summary>
        /// Return list of camera failover guids
        /// </summary>
        /// <returns>List of camera failover guids</returns>
        string GetFailoverCameras();
    }
}
