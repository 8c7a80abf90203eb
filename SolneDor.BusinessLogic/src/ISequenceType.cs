namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// This enum describes the type of sequence.
    /// </summary>
    public enum ISequenceType
    {
        /// <summary>
        /// The first member is the default value when an ISequenceType is left unset.
        /// </summary>
        SolneDorSequence,
        GenericSequence
    }
}
