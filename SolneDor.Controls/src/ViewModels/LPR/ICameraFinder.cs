/*
 * Looks up the camera lightweight entity assigned to a lane ID.
 */
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.LPR
{
    internal interface ICameraFinder
    {
        LightweightEntity GetCameraForLane(long laneId);
    }
}
