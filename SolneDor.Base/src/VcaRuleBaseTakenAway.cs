namespace SolneDor.Base
{
    /// <summary>Defines VcaRuleBaseTakenAway.</summary>
    public class VcaRuleBaseTakenAway : VcaRuleBase
    {
    }
}
