/*
 * Holds one finding of the configuration integrity check: the kind of problem and the two entities
 * it involves.
 */
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    public class ConfigModeIntegrityCheckResult
    {
        public ConfigModeIntegrityCheckResultType ResultType { get; set; }

        public LightweightEntity EntityA { get; set; }

        public LightweightEntity EntityB { get; set; }

        public ConfigModeIntegrityCheckResult()
        {
        }

        public ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType type, LightweightEntity entityA, LightweightEntity entityB)
        {
            this.ResultType = type;
            this.EntityA = entityA;
            this.EntityB = entityB;
        }
    }
}
