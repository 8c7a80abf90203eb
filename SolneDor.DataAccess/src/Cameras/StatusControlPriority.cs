namespace SolneDor.DataAccess.Cameras
{
    /// <summary>
    /// Status value naming the entity that has control priority.
    /// </summary>
    public class StatusControlPriority
    {
        public StatusControlPriority(long entityID)
        {
            EntityID = entityID;
        }

        public long EntityID { get; }
    }
}
