namespace SolneDor.Base
{
    /// <summary>Defines VcaRuleBaseExits.</summary>
    public class VcaRuleBaseExits : VcaRuleBase
    {
    }
}
