namespace SolneDor.GatewayService {
    /// <summary>
    /// MobileCamInfo: Informations of mobile camera-thread
    /// Contains the HOSTNAME of the client running the mobile cam and a timer to kill the thread.
    /// </summary>
    public class MobileCamInfo {
        
        public string Host;
        public string UniqueDeviceID;
        public string VideosessionID;
        public string SessionID;
        public TimerWithID Timer;

        /// <summary>
        /// The timer starts as soon as the object is built, so the one-minute countdown begins at
        /// construction.
        /// </summary>
        public MobileCamInfo(string host, string uniqueDeviceID, string videoSessionID, string sessionID) {
            this.Host = host;
            this.UniqueDeviceID = uniqueDeviceID;
            this.VideosessionID = videoSessionID;
            this.SessionID = sessionID;
            this.Timer = new TimerWithID();
            // It fires only once, and nothing here restarts it.
            this.Timer.AutoReset = false;
            this.Timer.Interval = 60000; // 1 minute
            this.Timer.Enabled = true;
            // The ID ties the Elapsed event back to this video session.
            this.Timer.ID = this.VideosessionID;
            this.Timer.Start();
        }

    }

}
