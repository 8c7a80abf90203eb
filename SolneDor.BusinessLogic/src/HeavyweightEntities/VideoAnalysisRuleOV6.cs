/*
 * Extends a video analysis rule with count and shape-direction flags, a type number and three size
 * filters, each created with the object so a new rule starts with non-null filters.
 */
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public class VideoAnalysisRuleOV6 : VideoAnalysisRule
  {
    public bool IsCountEvent;

    public bool UseShapeDirectionFilter;

    public uint OVType;

    public VcaMinMaxFilter MaximumFilter = new VcaMinMaxFilter();

    public VcaMinMaxFilter MinimumFilter = new VcaMinMaxFilter();

    public VcaMaximumSizeChangeFilter MaxSizeChangeFilter = new VcaMaximumSizeChangeFilter();
  }
}
