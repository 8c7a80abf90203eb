/*
 * Selects whether a query targets license plates or container codes.
 */
namespace SolneDor.Controls
{
    public enum LprQueryMode
    {
        LincensePlates,
        Containercodes
    }
}
