using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    /// <summary>The entity types of the video wall screens the screen page tells apart.</summary>
    public enum DC_VIDEOWALLSCREEN_VALUES : long
    {
        EYEVIS = EntityType.VideowallScreenEyevis,
        SOLNEDOR = EntityType.VideowallScreenSolneDor
    }

    /// <summary>The entity types the screen page gives the modules it creates, after the screen's type.</summary>
    public enum DC_VIDEOWALLSCREENMODULE_VALUES : long
    {
        GENERIC = EntityType.VideowallScreenModule,
        EYEVIS = EntityType.VideowallScreenModuleEyevis,
        SOLNEDOR = EntityType.VideowallScreenModuleSolneDor
    }

    /// <summary>The picture the screen page gives the modules it creates: the screen module's own.</summary>
    public enum DC_SUBSTREAMS_VALUES : long
    {
        SIXTEEN_BY_NINE_EYEVIS = 37
    }
}
