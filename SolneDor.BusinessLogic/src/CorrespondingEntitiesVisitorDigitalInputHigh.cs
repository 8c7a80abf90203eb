/*
 * Pairs high and low digital input entities: one method fetches every DigitalInputHigh through the
 * agent, another every DigitalInputLow, and CorrespondEntities decides whether one of each belongs
 * together by equal InputNumber. A failed fetch is logged at info level and returns a result
 * carrying only the error, so callers must check Result before reading the list.
 */
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    internal class CorrespondingEntitiesVisitorDigitalInputHigh : CorrespondingEntitiesVisitor
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(CorrespondingEntitiesVisitorDigitalInputHigh));

        /// <summary>
        /// Set once by the constructor; both fetch methods query it.
        /// </summary>
        private IEntityAgent _agent;

        public CorrespondingEntitiesVisitorDigitalInputHigh(IEntityAgent agent)
        {
            _agent = agent;
        }

        public MethodResult<List<HeavyweightEntity>> GetHeavyeightEntities()
        {
            var getHeavyweightEntitiesResult = _agent.GetHeavyweightEntitiesByType<DigitalInputHigh>(EntityType.DigitalInputHigh);
            if (getHeavyweightEntitiesResult.Result != Error.OK)
            {
                Log.Info("GetHeavyeightEntities", "Error getting entities from server: " + EntityType.DigitalInputHigh + ", " + getHeavyweightEntitiesResult.Result);
                return new MethodResult<List<HeavyweightEntity>>(getHeavyweightEntitiesResult.Result);
            }

            // ConvertAll with an identity lambda builds a new list typed as the base class,
            // because a List of DigitalInputHigh cannot be returned as a List of HeavyweightEntity
            // directly.
            return new MethodResult<List<HeavyweightEntity>>(getHeavyweightEntitiesResult.ReturnValue.ConvertAll<HeavyweightEntity>(e => e));
        }

        public MethodResult<List<HeavyweightEntity>> GetHeavyeightEntitiesOfCorrespondingType()
        {
            var getHeavyweightEntitiesResult = _agent.GetHeavyweightEntitiesByType<DigitalInputLow>(EntityType.DigitalInputLow);
            if (getHeavyweightEntitiesResult.Result != Error.OK)
            {
                Log.Info("GetHeavyeightEntitiesOfCorrespondingType", "Error getting entities from server: " + EntityType.DigitalInputLow + ", " + getHeavyweightEntitiesResult.Result);
                return new MethodResult<List<HeavyweightEntity>>(getHeavyweightEntitiesResult.Result);
            }

            return new MethodResult<List<HeavyweightEntity>>(getHeavyweightEntitiesResult.ReturnValue.ConvertAll<HeavyweightEntity> (e => e));
        }

        /// <summary>
        /// Argument order matters: e1 must be the high input and e2 the low one. A high with
        /// InputNumber 3 and a low with InputNumber 3 match, but passing them swapped returns
        /// false.
        /// </summary>
        public bool CorrespondEntities(HeavyweightEntity e1, HeavyweightEntity e2)
        {
            var entity1 = e1 as DigitalInputHigh;
            var entity2 = e2 as DigitalInputLow;
            if (entity1 == null || entity2 == null)
            {
                return false;
            }

            return entity1.InputNumber == entity2.InputNumber;
        }
    }
}
