namespace SolneDor.BusinessLogic.Joystick
{
    // kept for compatibility reasons
    public enum Source
    {
        UNDEFINED = 0,
        CAMERA,
        PREDEFINED_LAYER,
        TEMPORARY_LAYER,
        MAP,
        WEBPAGE,
        // The names the client's button sequence handler uses for the same sources.
        LAYER = PREDEFINED_LAYER,
        LAYERDEFINITION = TEMPORARY_LAYER
    }

    // kept for compatibility reasons
    public enum Target
    {
        UNDEFINED = 0,
        WINDOW,
        TILE,
        PREDEFINED_LAYER,
        TEMPORARY_LAYER,
        DISPLAY_AGENT,
        // The names the client's button sequence handler uses for the same targets.
        NONE = UNDEFINED,
        DISPLAYAGENT = DISPLAY_AGENT
    }
}
