namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// The ChangeType of a UserConfigured or GroupConfigured event, as the user report reads it: 0 added, 1 changed,
    /// 2 deleted.
    /// </summary>
    public static class EventModificationType
    {
        public const int CREATE = 0;
        public const int MODIFY = 1;
        public const int DELETE = 2;
    }
}
