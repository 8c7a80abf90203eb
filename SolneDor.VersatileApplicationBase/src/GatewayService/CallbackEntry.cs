namespace SolneDor.GatewayService
{
    // Holds all information for one callback
    public class CallbackEntry
    {
        /* 
         * Used to reset a callback entry penalty when the response from the instance was a success
         * After this value, 5 consecutive response failures will result in the callback entry get deleted.
         */
        public const int START_PENALTY = 5;

        internal string UserSessionID;

        internal long UserID;

        internal string Uri;

        internal string Host;

        internal int Port;

        internal bool Https;

        internal long Lease;

        internal bool ToDelete;

        internal string BaseURL
        {
            get
            {
                string baseUrl = string.Empty;

                if (Https)
                {
                    baseUrl += "https://";
                }
                else
                {
                    baseUrl += "http://";
                }

                baseUrl += Host;

                if (Port != 80)
                {
                    baseUrl = baseUrl + ":" + Port;
                }

                return baseUrl;
            }
        }

        /// <summary>
        /// Counts down on each failed callback and is reset on success; at zero the entry is marked
        /// for deletion.
        /// </summary>
        internal int Penalty = START_PENALTY;

        
        public CallbackEntry(SessionContext context, long lease, string host, int port, string uri, bool https)
        {
            UserSessionID = context.SessionID;
            UserID = context.GetUserID();
            Lease = lease;
            Uri = uri;
            Host = host;
            Port = port;
            Https = https;
        }

        /// <summary>
        /// A new lease revives an entry even if it was marked for deletion.
        /// </summary>
        public void Refresh(long newLease)
        {
            Lease = newLease;
            ToDelete = false;
        }
    }
}
