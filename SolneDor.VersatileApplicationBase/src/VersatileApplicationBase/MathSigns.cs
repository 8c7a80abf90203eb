/*
 * Lists operator choices; PLUS has value 0 and NONE, the last, 4.
 */
namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Arithmetic operator
    /// </summary>
    public enum MathSigns
    {
        PLUS,
        MINUS,
        MULTIPLICATION,
        AND,
        NONE
    }
}
