/*
 * Passes the entity to GridObjectImpl and adds no behaviour of its own.
 */
using SolneDor.BusinessLogic;

namespace SolneDor.Media
{
    public class VideowallGridObject : GridObjectImpl
    {
        public VideowallGridObject(HeavyweightEntity entity) : base(entity){}
    }
}
