using System.Runtime.InteropServices;

namespace Ocularis
{
    /// <summary>
    /// Camera interface for camera that supports dewarping.
    /// </summary>
    [ComVisible(true)]
    public interface ICameraDewarping : Ocularis.IDewarpingType
    {
        /// <summary>
        /// Get the dewarping layout of this camera.
        /// </summary>
        int GetDewarpingLayout();

        /// <summary>
        /// Get the current orientation set on this camera.
        /// </summary>
        /// <returns>Current orientation of this camera.</returns>
        int GetDewarpingOrientation();

        /// <summary>
        /// Get the supported layouts for this camera.
        /// </summary>
        /// <returns>Supported layouts from Ocularis.Layout</returns>
        int GetSupportedDewarpingLayouts();

        /// <summary>
        /// Provides name-value pair configuration that can provide calibration factors into the dewarping
        /// </summary>
        /// <returns> DewarpPluginManager will return value of GetDewarpingReference in case VE required calibration and this call failed。
        /// EG:'return dm.GetDewarpingReference()'. Value must be a URL encoded string as in arg1=value1&arg2=value2 where arg1 and arg2 are valid known arguments.</returns>
        string GetDewarpingCalibrationParams();
    }
}
