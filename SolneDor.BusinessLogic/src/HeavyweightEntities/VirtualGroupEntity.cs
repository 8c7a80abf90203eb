/*
 * Extends Group with its own VirtualRights, created empty for each instance.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class VirtualGroupEntity : Group
    {
        public VirtualRights VirtualRights = new VirtualRights();
    }
}
