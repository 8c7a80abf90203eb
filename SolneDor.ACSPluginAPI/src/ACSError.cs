namespace SolneDor.ACSPluginAPI
{
    /// <summary>
    /// Enumeration of all types of errors that can occur during 
    /// controlling a door.
    /// </summary>
    public enum ACSError  // do not change unless you're implementing a major API version.
    {
        /// <summary>
        /// OK must stay 0; the members that follow take 1, 2 and so on in order, so inserting one
        /// shifts all later numeric values.
        /// </summary>
        OK = 0,
        UNKNOWN,
        USERNAME_OR_PASSWORD_WRONG,
        DEVICE_NOT_REACHABLE,
        INVALID_CONTROL,
        CONNECTION_CLOSED_BY_SERVER,
        NOT_SUPPORTED,
        // Errors a plug-in reports when the controller refused the uploaded data or a changed setting.
        EXPORT_FAILED,
        UPDATE_FAILED
    }
}
