namespace SolneDor.Base
{
    /// <summary>Defines VcaRuleBaseAppears.</summary>
    public class VcaRuleBaseAppears : VcaRuleBase
    {
    }
}
