/*
 * Distinguishes SolneDor sequences from generic ones; ISequence exposes it as SequenceType.
 */
namespace SolneDor.BusinessLogic.ViewerCore
{
    public enum ISequenceType
    {
        SolneDorSequence,
        GenericSequence
    }
}
