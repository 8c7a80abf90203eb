/*
 * Holds render resource limits; RenderFacadeMaxMemory defaults to 1800.
 */
namespace SolneDor.Base.Configuration
{
    public class ResourceChecks
    {
        public bool RenderFacadeUseMaxNumberOfVideoWindows;

        public long RenderFacadeMaxMemory = 1800;
    }
}
