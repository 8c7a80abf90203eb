namespace SolneDor.Base
{
    /// <summary>Defines VcaRuleBaseEnters.</summary>
    public class VcaRuleBaseEnters : VcaRuleBase
    {
    }
}
