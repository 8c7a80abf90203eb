/*
 * Two enums list possible sources and targets.
 */
namespace SolneDor.BusinessLogic
{
    public enum Source
    {
        /// <summary>
        /// Value 0, so any unset Source field reads as UNDEFINED.
        /// </summary>
        UNDEFINED,
        CAMERA,
        PREDEFINED_LAYER,
        TEMPORARY_LAYER,
        MAP,
        WEBPAGE
    }

    public enum Target
    {
        UNDEFINED,
        WINDOW,
        TILE,
        PREDEFINED_LAYER,
        TEMPORARY_LAYER,
        DISPLAY_AGENT
    }
}
