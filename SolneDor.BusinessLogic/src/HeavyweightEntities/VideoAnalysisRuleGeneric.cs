/*
 * Adds a third-party identifier, empty by default, to a video analysis rule.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class VideoAnalysisRuleGeneric : VideoAnalysisRule
    {
        public string ThirdPartyID = String.Empty;
    }
}
