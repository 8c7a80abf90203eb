using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Pairs each high digital output with a low digital output that has the same OutputNumber.
    /// </summary>
    internal class CorrespondingEntitiesVisitorDigitalOutputHigh : CorrespondingEntitiesVisitor
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(CorrespondingEntitiesVisitorDigitalOutputHigh));

        private IEntityAgent _agent;

        public CorrespondingEntitiesVisitorDigitalOutputHigh(IEntityAgent agent)
        {
            _agent = agent;
        }

        /// <summary>
        /// Get all high digitial output entities.
        /// </summary>
        /// <returns>All high digitial output entities.</returns>
        public MethodResult<List<HeavyweightEntity>> GetHeavyeightEntities()
        {
            var getHeavyweightEntitiesResult = _agent.GetHeavyweightEntitiesByType<DigitalOutputHigh>(EntityType.DigitalOutputHigh);
            if (getHeavyweightEntitiesResult.Result != Error.OK)
            {
                Log.Info("GetHeavyeightEntities", "Error getting entities from server: " + EntityType.DigitalOutputHigh + ", " + getHeavyweightEntitiesResult.Result);
                return new MethodResult<List<HeavyweightEntity>>(getHeavyweightEntitiesResult.Result);
            }

            // Returns a new list typed as the base class, since List<T> cannot be cast.
            return new MethodResult<List<HeavyweightEntity>>(getHeavyweightEntitiesResult.ReturnValue.ConvertAll<HeavyweightEntity>(e => e));
        }

        /// <summary>
        /// Get all low digitial output entities.
        /// </summary>
        /// <returns>All low digitial output entities.</returns>
        public MethodResult<List<HeavyweightEntity>> GetHeavyeightEntitiesOfCorrespondingType()
        {
            var getHeavyweightEntitiesResult = _agent.GetHeavyweightEntitiesByType<DigitalOutputLow>(EntityType.DigitalOutputLow);
            if (getHeavyweightEntitiesResult.Result != Error.OK)
            {
                Log.Info("GetHeavyeightEntitiesOfCorrespondingType", "Error getting entities from server: " + EntityType.DigitalOutputLow + ", " + getHeavyweightEntitiesResult.Result);
                return new MethodResult<List<HeavyweightEntity>>(getHeavyweightEntitiesResult.Result);
            }

            return new MethodResult<List<HeavyweightEntity>>(getHeavyweightEntitiesResult.ReturnValue.ConvertAll<HeavyweightEntity> (e => e));
        }

        /// <summary>
        /// Checks if the two entities could possibly be a matching pair.
        /// </summary>
        /// <param name="e1">The high digital output.</param>
        /// <param name="e2">The low digital output.</param>
        /// <returns>True if the entities are a matching pair.</returns>
        public bool CorrespondEntities(HeavyweightEntity e1, HeavyweightEntity e2)
        {
            var entity1 = e1 as DigitalOutputHigh;
            var entity2 = e2 as DigitalOutputLow;
            if (entity1 == null || entity2 == null)
            {
                return false;
            }

            return entity1.OutputNumber == entity2.OutputNumber;
        }
    }
}
