namespace SolneDor.DataAccess.Cameras
{
    /// <summary>
    /// Status value for a control lock: the client that holds it and its user.
    /// </summary>
    public class StatusControlLock
    {
        public StatusControlLock(long clientID, string user)
        {
            ClientID = clientID;
            User = user;
        }

        public long ClientID { get; }
        public string User { get; }
    }
}
