namespace SolneDor.Base
{
    /// <summary>Defines VcaRuleBaseInside.</summary>
    public class VcaRuleBaseInside : VcaRuleBase
    {
    }
}
