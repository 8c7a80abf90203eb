namespace Ocularis
{
    /// <summary>
    /// Ids of the status alerts that adapters make for each server; an alert's id is the server's
    /// id, a colon and one of these.
    /// </summary>
    public static class OcularisGuids
    {
        public const string GOT_STATUS_CONNECTION = "85750F5B-62F3-4ADD-A21D-917C22414196";
        public const string LOST_STATUS_CONNECTION = "6C22983A-B27E-4BB5-BFD6-B33E5B9DF1C3";
        public const string OUT_OF_DISKSPACE_GUID = "F98A4781-F75C-4606-A2D7-FE793C1D8EF9";
    }
}
