/*
 * Carries the media agent rights resulting from an authorization change; the value is fixed at
 * construction.
 */
namespace SolneDor.BusinessLogic.Camera
{
    public class AuthChanged
    {
        public AuthChanged(MediaAgentRights accessRights)
        {
            Result = accessRights;
        }

        public MediaAgentRights Result { get; }
    }
}
