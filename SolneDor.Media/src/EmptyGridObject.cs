/*
 * Grid object that adds nothing to GridObjectImpl and only passes its entity to the base.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Media
{
    public class EmptyGridObject : GridObjectImpl
    {
        public EmptyGridObject(HeavyweightEntity entity) : base(entity)
        {
        }
    }
}
