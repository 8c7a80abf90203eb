/*
 * Represents a password change for a user. It carries the user ID and two password strings, each
 * serialized under a short element name.
 */
using SolneDor.Base;



namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class PasswordChanged : HeavyweightEvent
    {
        #region Constructors

        public PasswordChanged()
            : base(EventType.PasswordChanged)
        {
        }

        public PasswordChanged(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.PasswordChanged, sourceID, causeID, time)
        {
        }
        #endregion
        /// <summary>
        /// Serialized as UserID.
        /// </summary>
        [System.Xml.Serialization.XmlElement("UserID")]
        public long UserId { get; set; }

        /// <summary>
        /// FirstPassword and SecondPassword are serialized as Pass1 and Pass2. This class does not
        /// compare or check them.
        /// </summary>
        [System.Xml.Serialization.XmlElement("Pass1")]
        public string FirstPassword { get; set; }

        [System.Xml.Serialization.XmlElement("Pass2")]
        public string SecondPassword { get; set; }
    }
}
