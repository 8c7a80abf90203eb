/*
 * Specializes the camera-access agent base for SharingEntity and adds no members.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    public class ServiceEntitySharingAgent : ServiceEntityCameraAccessAgent<SharingEntity>
    {
        public ServiceEntitySharingAgent() : base() { }

    }
}
