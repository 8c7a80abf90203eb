using System;

namespace SolneDor.Base
{
    /// <summary>
    /// Describes the usage of cameras by an user.
    /// </summary>
    public class CameraUsageInfo
    {
        /// <summary>
        /// Creates the object instance from a GObject.
        /// </summary>
        public static CameraUsageInfo CreateFromGObject(GObject generalObj)
        {
            // Child order is fixed: entity ID, user ID, user name, start, stop.
            var res = new CameraUsageInfo();
            try
            {
                res.EntityID = generalObj.GetChildAt(0).AsInt8;
                res.UserID = generalObj.GetChildAt(1).AsInt8;
                res.UserName = generalObj.GetChildAt(2).AsString;
                res.StartAsLong = generalObj.GetChildAt(3).AsInt8;
                res.StopAsLong = generalObj.GetChildAt(4).AsInt8;
            }
            catch (Exception)
            {
                // Any failure while reading, such as a missing child or a wrong type, returns null
                // instead of a partial object.
                res = null;
            }
            return res;
        }

        /// <summary>
        /// The ID of the camera entity.
        /// </summary>
        public long EntityID { get; internal set; }

        /// <summary>
        /// The ID of the user entity.
        /// </summary>
        public long UserID { get; internal set; }

        /// <summary>
        /// The name of the user.
        /// </summary>
        public string UserName { get; internal set; }

        /// <summary>
        /// The start of the usage timespan.
        /// </summary>
        public long StartAsLong { get; internal set; }

        /// <summary>
        /// The start of the usage timespan.
        /// </summary>
        public DateTime Start { get { return TimeConversion.LongToDateTime(StartAsLong); } }

        /// <summary>
        /// The end of the usage timespan.
        /// </summary>
        public long StopAsLong { get; internal set; }

        /// <summary>
        /// The end of the usage timespan.
        /// </summary>
        public DateTime Stop { get { return TimeConversion.LongToDateTime(StopAsLong); } }

        /// <summary>
        /// Returns a debug string.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} Camera {1}, User {2}/{3}, Duration: {4} -> {5}", this.GetType().Name, EntityID, UserName, UserID, Start, Stop);
        }
    }
}
