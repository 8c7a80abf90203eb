/*
 * Adds a scene change type to the rule base, starting as ANY_CHANGE (0x10).
 */
namespace SolneDor.Base
{
    /// <summary>Defines VcaRuleBaseSceneChange.</summary>
    public class VcaRuleBaseSceneChange : VcaRuleBase
    {
        public VcaSceneChangeTypes SceneChangeType = VcaSceneChangeTypes.ANY_CHANGE;
    }
}
