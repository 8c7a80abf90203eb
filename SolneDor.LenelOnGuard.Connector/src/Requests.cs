namespace SolneDor.LenelOnGuard.Connector
{
    /// <summary>
    /// Request bodies of the REST calls; no DataContract, so the snake_case member names are the
    /// JSON keys.
    /// </summary>
    public class AddAuthenticationRequest
    {
        public string application_id { get; set; }
        public string user_name { get; set; }
        public string password { get; set; }
        public string directory_id { get; set; }
    }

    public class DeleteAuthenticationRequest
    {
        public string application_id { get; set; }
        public string session_token { get; set; }
    }

    public class AddEventSubscriptionRequest
    {
        public string application_id { get; set; }
        public string session_token { get; set; }
        public string description { get; set; }
        public string filter { get; set; }
        public bool is_durable { get; set; }
    }
}
