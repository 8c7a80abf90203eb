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
        WEBPAGE
    }

    // kept for compatibility reasons
    public enum Target
    {
        UNDEFINED = 0,
        WINDOW,
        TILE,
        PREDEFINED_LAYER,
        TEMPORARY_LAYER,
        DISPLAY_AGENT
    }
}
