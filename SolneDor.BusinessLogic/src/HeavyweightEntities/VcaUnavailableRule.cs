/*
 * Pairs a video analysis rule with the timestamp since which it has been unavailable.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class VcaUnavailableRule
    {
        public long UnavaibleSinceTimeStamp { get; set; }
        public VideoAnalysisRuleGeneric Rule { get; set; }
    }
}
