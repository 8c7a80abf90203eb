namespace SolneDor.Base
{
    /// <summary>The vca rule base type.</summary>
    public enum VcaRuleBaseType
    {
        /// <summary>The none.</summary>
        NONE = 0b_0000_0000,

        /// <summary>The tripwire.</summary>
        TRIPWIRE = 0b_0000_0001,

        /// <summary>The area of interest.</summary>
        AOI = 0b_0000_0010,

        /// <summary>The misc.</summary>
        MISC = 0b_0000_0100,

        /// <summary>The scene change.</summary>
        SCENE_CHANGE = 0b_0000_1000
    }
}
