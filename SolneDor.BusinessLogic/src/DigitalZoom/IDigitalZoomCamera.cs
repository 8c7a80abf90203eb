/*
 * Declares digital zoom: read or apply a ZoomInfo, go to a digital preset by ID or entity, and
 * read the dewarping position.
 */
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.DigitalZoom
{
    public interface IDigitalZoomCamera
    {
        ZoomInfo GetZoomInfo();
        void ZoomToMatrix(ZoomInfo info);
        void ZoomToDigitalPreset(long id);
        void ZoomToDigitalPreset(DigitalPresetPositionEntity entity);
        DewarpingPosition GetDewarpingPosition();
    }
}
