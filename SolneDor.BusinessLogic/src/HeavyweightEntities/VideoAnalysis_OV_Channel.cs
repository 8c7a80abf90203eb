/*
 * Adds nothing to VideoAnalysis; instances inherit all its fields and defaults.
 */
using SolneDor.DataAccess;
using SolneDor.Base;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class VideoAnalysis_OV_Channel : VideoAnalysis
    {

    }
    
}
