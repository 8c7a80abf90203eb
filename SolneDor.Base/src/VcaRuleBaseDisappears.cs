namespace SolneDor.Base
{
    /// <summary>Defines VcaRuleBaseDisappears.</summary>
    public class VcaRuleBaseDisappears : VcaRuleBase
    {
    }
}
