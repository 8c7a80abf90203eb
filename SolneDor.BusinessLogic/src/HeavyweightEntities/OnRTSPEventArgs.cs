using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// This EventArgs contains the result and the playback arguments of an RTSP event.
    /// </summary>
    public class OnRTSPEventArgs : EventArgs
    {
        private Error _error;
        private bool _pauseProperty;
        private bool _goToProperty;
        private long _archiveStartTime;
        private long _userID;

        /// <summary>
        /// Constructor of OnRTSPEventArgs
        /// <param name="error">Error message</param>
        /// <param name="pause">true: The current stream should be paused</param>
        /// <param name="goTo">true: The current stream should be jumped to a new location defined by the parameter archivTime</param>
        /// <param name="archiveTime">Used for jumping to a specific location.</param>
        /// <param name="userID">The userID of the server client</param>
        /// </summary>
        public OnRTSPEventArgs(Error error, bool pause, bool goTo, long archiveTime, long userID)
        {
            this._error = error;
            this._pauseProperty = pause;
            this._goToProperty = goTo;
            this._archiveStartTime = archiveTime;
            this._userID = userID;
        }

        /// <summary>
        /// The result of the RTSP event
        /// </summary>
        /// <value>Error</value>
        public Error Result { get { return this._error; } }

        /// <summary>
        /// Whether playback should be paused
        /// </summary>
        /// <value>Is true if playback should be paused</value>
        public bool Pause { get { return this._pauseProperty; } }

        /// <summary>
        /// Whether playback should jump to another position
        /// </summary>
        /// <value>Is true if playback should be jumped to the position defined in <see cref="ArchiveTime"/></value>
        public bool GoTo { get { return this._goToProperty; } }

        /// <summary>
        /// The archive time to jump to
        /// </summary>
        /// <value>local or UTC time</value>
        public long ArchiveTime { get { return this._archiveStartTime; } }

        /// <summary>
        /// The user of the RTSP client
        /// </summary>
        /// <value>The user ID of the RTSP client</value>
        public long UserID { get { return this._userID; } }
    }
}
