using System;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Time window and client of one loop calibration. The parameterless constructor keeps
    /// StartTime, EndTime and ClientID at -1, which marks them as not set. It also leaves Enabled
    /// false and VideoSessionID zero.
    /// </summary>
    public class LoopCalibration
    {

        /// <summary>
        /// Specifies if calibration is activ
        /// </summary>
        public bool Enabled;

        /// <summary>
        /// Calibration starttime, unix time
        /// </summary>
        public long StartTime = -1;

        /// <summary>
        /// Calibration endtime, unix tiem
        /// </summary>
        public long EndTime = -1;

        /// <summary>
        /// Client ID for calibration purpose
        /// </summary>
        public long ClientID = -1;

        /// <summary>
        /// VideoSessionID, which is part label
        /// </summary>
        public ulong VideoSessionID;


        /// <summary>
        /// Constructor for loop calibration
        /// </summary>
        /// <param name="Enabled">Calibration state</param>
        /// <param name="startTime">Startime of calibration, Unix time</param>
        /// <param name="endTime">Endtime of calibration, Unix time</param>
        /// <param name="clientID">Client ID of calibration</param>
        /// <param name="videoSessionID">VideoSession ID</param>
        public LoopCalibration(bool Enabled, long startTime, long endTime, long clientID, UInt64 videoSessionID)
        {
            // The parameter shadows the Enabled field, so "this." is required here. Without it the
            // parameter would be assigned to itself and the field would stay false.
            this.Enabled = Enabled;
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.ClientID = clientID;
            this.VideoSessionID = videoSessionID;
        }

        /// <summary>
        /// Constructor for loop calibration
        /// </summary>
        public LoopCalibration()
        {

        }
    }
}
