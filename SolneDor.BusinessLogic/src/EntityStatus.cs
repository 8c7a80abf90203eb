namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Status values the configuration writes on entities (a status is otherwise the code of the entity's last error).
    /// Ok is no error; CouldNotBeDisabled marks the stream start and stop actions of a camera that allows disabling,
    /// a value that no error code has.
    /// </summary>
    public enum EntityStatus
    {
        Ok = 0,
        CouldNotBeDisabled = 1,
    }
}
