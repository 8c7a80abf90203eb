using System;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace SolneDor.BusinessLogic.SafeZone.MetaData
{
    /// <summary>
    /// Each value is written to XML as its digit string, so reordering the members does not change
    /// the serialized form.
    /// </summary>
    public enum ActorTypeEnum
    {
        [XmlEnum("0")]
        PERSON,

        [XmlEnum("1")]
        CAR,

        [XmlEnum("2")]
        UNKNOWN,

        [XmlEnum("3")]
        GROUP_OF_PERSONS,

        // Names that the tracking data of an analytics device reads: Person is PERSON, the others take values of no member.
        [XmlEnum("4")]
        Logo,

        [XmlEnum("5")]
        TransferedPerson,

        Person = PERSON
    }

    /// <summary>
    /// Values are explicit and may be exchanged as numbers, so existing values must not be
    /// renumbered; Unknown is -1 and lies outside the defined range.
    /// </summary>
    public enum AlarmTypeEnum
    {
        Unknown = -1,

        /**
          * \brief An object entered a safety zone
          */
        Intrusion = 0,

        /**
          * \brief An object entered and remained within a safety zone
          * for a specified time span.
          */
        Presence = 1,

        /**
          * \brief An object is passing through a safety zone in a specified
          * moving direction
          */
        Passage = 2,

        /**
          * \brief A message for dry contact/sensor or I/O trigger/input.
          * Uses Actor property 'Label' to pass on actual configured Action.
          * Properties for Polygon, Direction, Velocity, TimeSpan are generally undefined.
          */
        Conditional = 3
    };

    /// <summary>
    /// Negative values mark states that are not real channel states, either a parse failure or a
    /// status not yet known.
    /// </summary>
    public enum DigitalBarriersChannelStatus
    {
        /**
          * \brief Error parsing channel status
          */
        ParserError = -2,

        /**
          * \brief Channel status not known/not defined yet
          */
        Unknown = -1,

        /**
          * \brief The analytics module for the specified channel is learning.
          * Either the timeout for the learning-period has not been reached or a learning-period
          * has been activated externally.
          */
        Learning = 0,

        /**
          * \brief The analytics module is not learning but actually running and ready for
          * analyzing incoming images.
          */
        Running = 1
    };
}
