using System.Windows.Controls;
using System.Windows;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// This interface defines which methods a camera class need to call to
    /// digitalize and to manage the digital control.
    /// </summary>
    public interface DigitalZoomCamera
    {
        // methods
        ZoomInfo GetZoomInfo();
        /// <summary>
        /// Applies the section described by a ZoomInfo, which is usually taken from GetZoomInfo, so
        /// a view can be saved and restored.
        /// </summary>
        void ZoomToMatrix(ZoomInfo info);

        /// <summary>
        /// Zooms to a stored digital preset. This overload takes its ID and the next one takes the
        /// entity itself.
        /// </summary>
        void ZoomToDigitalPreset(long id);

        void ZoomToDigitalPreset(DigitalPresetPositionEntity entity);

        /// <summary>
        /// Returns the current view position, which is used when the image is dewarped.
        /// </summary>
        DewarpingPosition GetDewarpingPosition();
    }
}
