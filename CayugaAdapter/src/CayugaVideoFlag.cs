/*
 * Adapts a user comment into a video flag: Load stores the comment and every getter reads from it,
 * so Load must run before any getter is called.
 */
using System;
using Ocularis;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace CayugaAdapter
{
    public class CayugaVideoFlag : IVideoFlag
    {
        private UserComment _flagDetails;

        internal void Load(UserComment usercomment)
        {
            _flagDetails = usercomment;
        }
        #region IVideoFlag
        public DateTime GetTimeStamp()
        {
            return _flagDetails.Time;
        }

        public string GetDesciption()
        {
            return _flagDetails.Comment;
        }
        #endregion

        #region IDevice
        public string GetID()
        {
            return _flagDetails.EventID.ToString();
        }

        public string GetDisplayName()
        {
            return _flagDetails.Name;
        }

        public long GetFlagID() 
        {
            return _flagDetails.EventID;
        }

        public long GetFlagTimeStamp()
        {
            // The DateTime-to-DateTimeOffset cast treats a Utc time as UTC and any other kind as
            // local time, so an unspecified-kind time is converted using the machine's local
            // offset.
            return ((DateTimeOffset)_flagDetails.Time).ToUnixTimeMilliseconds();
        }

        #endregion
    }
}
