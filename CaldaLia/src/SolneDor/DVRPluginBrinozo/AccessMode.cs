/*
 * Access modes: none, live or archive, with fixed numeric values.
 */
namespace SolneDor.DVRPluginBrinozo
{
    public enum AccessMode
    {
        NONE = 0,
        LIVE= 1,
        ARCHIVE = 2
    }

}
