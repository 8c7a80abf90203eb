/*
 * Values 1, 2, 4 and 8 occupy separate bits beside NONE as 0, though the enum has no Flags
 * attribute.
 */
namespace SolneDor.Base.VCA
{
    public enum VcaRuleBaseType
    {
        NONE = 0,
        TRIPWIRE = 1,
        AOI = 2,
        MISC = 4,
        SCENE_CHANGE = 8,
    }
}
