namespace SolneDor.DataAccess.Cameras
{
    /// <summary>
    /// Status value naming the user who currently drives the PTZ.
    /// </summary>
    public class StatusControlPtzUser
    {
        public StatusControlPtzUser(string username)
        {
            Username = username;
        }

        public string Username { get; }
    }
}
