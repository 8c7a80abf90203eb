namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// What a user or group configured event reports as its ChangeType (the user query reads 0, 1 and 2 as added,
    /// changed and deleted).
    /// </summary>
    public enum ConfigMode
    {
        Created = 0,
        Edited = 1,
        Deleted = 2
    }
}
