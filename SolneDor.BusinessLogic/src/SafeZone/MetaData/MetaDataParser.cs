/*
 * Turns one XML analytics message into a DigitalBarriersMetaData object by walking the root
 * element. Root attributes fill the header fields, and each known child element is handed to its
 * own parser for timestamp, frame number, status, actors, alerts or alert zones. Each sub-parser
 * builds a fresh object and fills it attribute by attribute, logging unexpected names or counts
 * instead of failing, so partly filled objects are returned. Numeric text goes through int.Parse,
 * so a malformed number throws out of ParseMessage, while a bad timestamp falls back to the
 * current time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.SafeZone.MetaData
{
    /// <summary>
    ///     Format of pattern is:
    ///     yyyy-MM-dd'T'HH-mm-ss-SSS, e.g., "2014-02-25T09-23-25-100"
    /// </summary>
    public class MetaDataParser
    {
        /// <summary>
        /// 'T' and the hyphens are literals in .NET custom formats, and fff reads exactly three
        /// millisecond digits; the pattern is 23 characters long, which is the length
        /// ParseTimestamp truncates to.
        /// </summary>
        private const String TIME_FORMAT_PATTERN = "yyyy-MM-ddTHH-mm-ss-fff";

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (MetaDataParser));
        /// <summary>
        /// Passed to every log call so that errors can be traced to the parser instance that
        /// produced them.
        /// </summary>
        private readonly String _logIdentifier;

        public MetaDataParser(String logIdentifier)
        {
            _logIdentifier = logIdentifier;
        }

        /// <summary>
        /// Parses a single xml message into the corresponding data object.
        /// </summary>
        /// <param name="xmlDoc">The xml message.</param>
        /// <returns>Returns a DigitalBarriersMetaData object containing all parsed data. Returns an empty object if the message has no root node.</returns>
        public DigitalBarriersMetaData ParseMessage(XmlDocument xmlDoc)
        {
            // The document's first child is taken as the root, not DocumentElement, so a leading
            // XML declaration has to be detected and stripped below before the real element is
            // reached.
            var root = xmlDoc.FirstChild;
            if (root == null)
            {
                return new DigitalBarriersMetaData();
            }
            if (root.NodeType == XmlNodeType.XmlDeclaration)
            {
                // Removing the declaration changes the caller's XmlDocument, so a later parse of
                // the same document finds the element directly as the first child.
                xmlDoc.RemoveChild(root);
                root = xmlDoc.FirstChild;
            }
            // An empty root is only logged; parsing goes on and returns an object holding defaults
            // plus any root attributes.
            if (!root.HasChildNodes)
            {
                Log.Error("ParseMessage", _logIdentifier, "Empty message given to parser.");
            }

            var digitalBarriersMetaData = new DigitalBarriersMetaData();
            ParseRootNodeAttributes(root, ref digitalBarriersMetaData);

            // Children are handled in document order, and each case assigns rather than merges, so
            // with two ACTOR_LIST elements only the second list is kept.
            foreach (XmlNode child in root.ChildNodes)
            {
                switch (child.Name)
                {
                    case "TIMESTAMP":
                        digitalBarriersMetaData.Timestamp = ParseTimestamp(child.InnerText.Trim());
                        break;
                    case "FRAME_NUMBER":
                        // int.Parse throws FormatException or OverflowException on bad text, and
                        // nothing in this method catches it, so the whole ParseMessage call fails.
                        digitalBarriersMetaData.FrameNumber = int.Parse(child.InnerText.Trim());
                        break;
                    case "STATUS":
                        // Status text other than RUNNING or LEARNING maps to ParserError rather
                        // than throwing.
                        digitalBarriersMetaData.Status = ParsePluginStatusEnum(child.InnerText.Trim());
                        break;
                    case "ACTOR_LIST":
                        digitalBarriersMetaData.ActorList = ParseActorList(child);
                        break;
                    case "ALERT_LIST":
                        digitalBarriersMetaData.AlertList = ParseAlertList(child);
                        break;
                    case "ALERT_ZONE_LIST":
                        digitalBarriersMetaData.AlertZoneList = ParseAlertZoneList(child);
                        break;
                    case "FRAMERATE":
                        // optional, just ignore
                        break;
                    case "ERROR":
                        // optional, just ignore
                        break;
                    // An unrecognised child sets Status to ParserError, overriding a STATUS read
                    // earlier; a STATUS element that comes after it overwrites the error again.
                    default:
                        digitalBarriersMetaData.Status = DigitalBarriersChannelStatus.ParserError;
                        Log.Error("ParseMessage", _logIdentifier, "Unexpected child node for <NODE>: " + child.Name);
                        break;
                }
            }
            return digitalBarriersMetaData;
        }

        /// <summary>
        /// Copies the VERSION, NAME, SITE, OSD_SIZE and REFERENTIAL attributes of the root into
        /// result; any other attribute is logged and skipped.
        /// </summary>
        private void ParseRootNodeAttributes(XmlNode root, ref DigitalBarriersMetaData result)
        {
            // XmlNode.Attributes is null for non-element nodes such as text, so this guard avoids
            // enumerating null.
            if (root == null || root.Attributes == null)
            {
                return;
            }
            foreach (XmlAttribute attribute in root.Attributes)
            {
                switch (attribute.Name)
                {
                    case "VERSION":
                        result.Version = attribute.InnerText.Trim();
                        break;
                    case "NAME":
                        result.Name = attribute.InnerText.Trim();
                        break;
                    case "SITE":
                        result.Site = attribute.InnerText.Trim();
                        break;
                    case "OSD_SIZE":
                        var originalString = attribute.InnerText.Trim();
                        // OSD_SIZE is width x height: "704x576" splits into "704" and "576",
                        // giving OsdSizeX 704 and OsdSizeY 576. A value with no 'x', or with more
                        // than one, is logged and leaves both fields unset. The split is
                        // case-sensitive, so "704X576" counts as having no separator.
                        var osdSizes = originalString.Split('x');
                        if (osdSizes.Length != 2)
                        {
                            Log.Error("ParseRootNodeAttributes", _logIdentifier,
                                "Cannot parse OSD size: " + originalString);
                            break;
                        }
                        // The parts are not trimmed, but int.Parse with its default style accepts
                        // leading and trailing whitespace, so "704 x 576" still parses.
                        result.OsdSizeX = int.Parse(osdSizes[0]);
                        result.OsdSizeY = int.Parse(osdSizes[1]);
                        break;
                    case "REFERENTIAL":
                        result.Referential = int.Parse(attribute.InnerText.Trim());
                        break;
                    default:
                        Log.Error("ParseRootNodeAttributes", _logIdentifier,
                            "Unexpected attribute for <NODE> node: " + attribute.Name);
                        break;
                }
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "running" in lower case yields ParserError.
        /// </summary>
        private DigitalBarriersChannelStatus ParsePluginStatusEnum(String pluginStatus)
        {
            switch (pluginStatus)
            {
                case "RUNNING":
                    return DigitalBarriersChannelStatus.Running;
                case "LEARNING":
                    return DigitalBarriersChannelStatus.Learning;
                default:
                    return DigitalBarriersChannelStatus.ParserError;
            }
        }

        /// <summary>
        /// Enumerating an XmlNode yields its child nodes. Only ACTOR children are parsed; any other
        /// node is logged and skipped, and the result is empty when there are none.
        /// </summary>
        private List<Actor> ParseActorList(XmlNode actorListNode)
        {
            var actorList = new List<Actor>();
            foreach (XmlNode node in actorListNode)
            {
                if (node.Name.Equals("ACTOR"))
                {
                    var actor = ParseActor(node);
                    actorList.Add(actor);
                }
                else
                {
                    Log.Error("ParseActorList", _logIdentifier,
                        "Unexpected child node for <ACTOR_LIST>: " + node.Name);
                }
            }
            return actorList;
        }

        /// <summary>
        /// Builds an Actor from its ID, TYPE, TIMESTAMP and IS_MAINTAINED attributes and its
        /// _2D_BBOX child. A null node, or one without attributes, yields a default Actor.
        /// </summary>
        private Actor ParseActor(XmlNode actorNode)
        {
            var actor = new Actor();
            if (actorNode == null || actorNode.Attributes == null)
            {
                Log.Error("ParseActor", _logIdentifier, "<ACTOR> node is null or has no attributes");
                return actor;
            }
            // A wrong attribute count is only logged; the loop below still reads whichever known
            // attributes are present and leaves the others at their defaults.
            if (actorNode.Attributes.Count != 4)
            {
                Log.Error("ParseActor", _logIdentifier,
                    "Unexpected number of attributes for <ACTOR>: Got " + actorNode.Attributes.Count + ", expected 4.");
            }
            foreach (XmlAttribute attrib in actorNode.Attributes)
            {
                switch (attrib.Name)
                {
                    case "ID":
                        actor.Id = int.Parse(attrib.InnerText.Trim());
                        break;
                    case "TYPE":
                        actor.Type = ParseActorType(attrib.InnerText.Trim());
                        break;
                    case "TIMESTAMP":
                        actor.Timestamp = ParseTimestamp(attrib.InnerText.Trim());
                        break;
                    case "IS_MAINTAINED":
                        // Only the exact lower-case text "true" sets IsMaintained; "True" or "1"
                        // give false.
                        actor.IsMaintained = attrib.InnerText.Trim().Equals("true");
                        break;
                    default:
                        Log.Error("ParseActor", _logIdentifier,
                            "Unexpected attribute for <ACTOR> node: " + attrib.Name);
                        break;
                }
            }
            // Only _2D_BBOX is kept. The 3D position and size children are logged at debug level
            // and dropped, and any other name is logged as an error.
            foreach (XmlNode child in actorNode.ChildNodes)
            {
                switch (child.Name)
                {
                    case "_2D_BBOX":
                        actor.Bbox = ParseActorBoundingBox(child);
                        break;
                    case "_3D_POSITION":
                    case "_3D_SIZE":
                        Log.Debug("ParseActor", _logIdentifier,
                            "Ignored unused child node in <ACTOR> node: " + child.Name);
                        break;
                    default:
                        Log.Error("ParseActor", _logIdentifier,
                            "Unknown child node in <ACTOR> node: " + child.Name);
                        break;
                }
            }
            return actor;
        }

        /// <summary>
        /// Case-sensitive mapping; any unrecognised type string is logged and treated as UNKNOWN
        /// rather than rejected.
        /// </summary>
        private ActorTypeEnum ParseActorType(String actorTypeString)
        {
            switch (actorTypeString)
            {
                case "PERSON":
                    return ActorTypeEnum.PERSON;
                case "CAR":
                    return ActorTypeEnum.CAR;
                case "UNKNOWN":
                    return ActorTypeEnum.UNKNOWN;
                case "GROUP_OF_PERSONS":
                    return ActorTypeEnum.GROUP_OF_PERSONS;
                default:
                    Log.Error("ParseActorType", _logIdentifier, "Unknown actor type: " + actorTypeString);
                    return ActorTypeEnum.UNKNOWN;
            }
        }

        /// <summary>
        /// Each of XMIN, XMAX, YMIN and YMAX is copied as given. A missing one leaves its field at
        /// the default, and the min and max values are not compared.
        /// </summary>
        private BoundingBox ParseActorBoundingBox(XmlNode bboxNode)
        {
            var bbox = new BoundingBox();
            if (bboxNode.Attributes == null)
            {
                Log.Warn("ParseActorBoundingBox", _logIdentifier, "Empty bounding box given.");
                return bbox;
            }
            foreach (XmlAttribute attrib in bboxNode.Attributes)
            {
                switch (attrib.Name)
                {
                    case "XMIN":
                        bbox.Xmin = int.Parse(attrib.InnerText.Trim());
                        break;
                    case "XMAX":
                        bbox.Xmax = int.Parse(attrib.InnerText.Trim());
                        break;
                    case "YMIN":
                        bbox.Ymin = int.Parse(attrib.InnerText.Trim());
                        break;
                    case "YMAX":
                        bbox.Ymax = int.Parse(attrib.InnerText.Trim());
                        break;
                    default:
                        Log.Error("ParseActorBoundingBox", _logIdentifier,
                            "Unknown attribute in <_2D_BBOX> node: " + attrib.Name);
                        break;
                }
            }
            return bbox;
        }

        /// <summary>
        /// Same shape as ParseActorList: only ALERT children become alerts, others are logged, and
        /// an empty list comes back when there are none.
        /// </summary>
        private List<SingleAlert> ParseAlertList(XmlNode alertList)
        {
            var list = new List<SingleAlert>();
            foreach (XmlNode node in alertList)
            {
                if (node.Name.Equals("ALERT"))
                {
                    list.Add(ParseAlert(node));
                }
                else
                {
                    Log.Error("ParseAlertList", _logIdentifier,
                        "Unexpected child node for <ALERT_LIST>: " + node.Name);
                }
            }
            return list;
        }

        /// <summary>
        /// A null or attribute-less node still yields an empty SingleAlert through the single
        /// return at the end, which differs from ParseActor's early return.
        /// </summary>
        private SingleAlert ParseAlert(XmlNode alert)
        {
            var singleAlert = new SingleAlert();
            if (alert == null || alert.Attributes == null)
            {
                Log.Error("ParseAlert", _logIdentifier, "<ALERT> node is null or has no attributes");
            }
            else
            {
                // Seven attributes are expected, but a different count is only logged; known names
                // present are still read.
                if (alert.Attributes.Count != 7)
                {
                    Log.Error("ParseAlert", _logIdentifier,
                        "Unexpected number of attributes for <ALERT> node: Got " + alert.Attributes.Count +
                        ", expected 7.");
                }
                foreach (XmlAttribute att in alert.Attributes)
                {
                    switch (att.Name)
                    {
                        case "ID":
                            singleAlert.Id = int.Parse(att.InnerText.Trim());
                            break;
                        case "TYPE":
                            singleAlert.Type = ParseAlarmTypeEnum(att.InnerText.Trim());
                            break;
                        case "ZONE_NAMES":
                            singleAlert.ZoneNames = att.InnerText.Trim();
                            break;
                        case "SCENARIO_NAME":
                            singleAlert.ScenarioName = att.InnerText.Trim();
                            break;
                        // These two attribute names use hyphens while the others use underscores,
                        // and matching is exact, so BEGIN_TIMESTAMP would fall to the default
                        // branch.
                        case "BEGIN-TIMESTAMP":
                            singleAlert.BeginTimestamp = ParseTimestamp(att.InnerText.Trim());
                            break;
                        case "END-TIMESTAMP":
                            singleAlert.EndTimestamp = ParseTimestamp(att.InnerText.Trim());
                            break;
                        case "ACTOR_ID":
                            singleAlert.ActorId = int.Parse(att.InnerText.Trim());
                            break;
                        default:
                            Log.Error("ParseAlert", _logIdentifier,
                                "Unexpected child node for <ALERT>: " + alert.Name);
                            break;
                    }
                }
            }
            return singleAlert;
        }

        /// <summary>
        /// Unlike the other enum parsers, this one lowercases first, so "INTRUSION" and "Intrusion"
        /// both map to Intrusion; anything else becomes Unknown.
        /// </summary>
        private AlarmTypeEnum ParseAlarmTypeEnum(String typeString)
        {
            switch (typeString.ToLower())
            {
                case "intrusion":
                    return AlarmTypeEnum.Intrusion;
                case "presence":
                    return AlarmTypeEnum.Presence;
                case "passage":
                    return AlarmTypeEnum.Passage;
                case "conditional":
                    return AlarmTypeEnum.Conditional;
                default:
                    Log.Error("ParseAlarmTypeEnum", _logIdentifier,
                        "Unexpected TYPE for <KEENEO_MESSAGE> alarm type: " + typeString);
                    return AlarmTypeEnum.Unknown;
            }
        }

        /// <summary>
        /// Converts message time text into the long form produced by TimeConversion.DateTimeToLong,
        /// never throwing on bad format.
        /// </summary>
        private long ParseTimestamp(String time)
        {
            // Input longer than the 23-character pattern is cut to 23, so a value with six
            // fractional digits keeps only the first three and any trailing suffix is dropped.
            if (time.Length > 23)
            {
                time = time.Substring(0, 23);
            }
            // DateTime.Now is the value returned when parsing fails, so a bad timestamp becomes
            // the local time of parsing instead of an error.
            var timestamp = DateTime.Now;
            // The invariant culture keeps parsing independent of the machine's regional settings.
            var culture = CultureInfo.InvariantCulture;
            try
            {
                // ParseExact needs the exact layout, so a shorter string such as one missing the
                // milliseconds throws FormatException, which is caught just below.
                timestamp = DateTime.ParseExact(time, TIME_FORMAT_PATTERN, culture);
            }
            catch (FormatException)
            {
                Log.Error("ParseTimestamp", _logIdentifier, "Unexpected timestamp format, returning now-time: " + time);
            }
            return TimeConversion.DateTimeToLong(timestamp);
        }

        /// <summary>
        /// Only ZONE children become zones, in document order; other nodes are logged and skipped.
        /// </summary>
        private List<AlertZone> ParseAlertZoneList(XmlNode alertZoneList)
        {
            var list = new List<AlertZone>();
            foreach (XmlNode node in alertZoneList)
            {
                if (node.Name.Equals("ZONE"))
                {
                    list.Add(ParseZone(node));
                }
                else
                {
                    Log.Error("ParseAlertZoneList", _logIdentifier,
                        "Unexpected child node for <ALERT_ZONE_LIST>: " + node.Name);
                }
            }
            return list;
        }

        /// <summary>
        /// Builds a named zone from its single attribute and its POINT children; a null or
        /// attribute-less node yields an unnamed zone with no points.
        /// </summary>
        private AlertZone ParseZone(XmlNode zoneNode)
        {
            var zone = new AlertZone();
            if (zoneNode == null || zoneNode.Attributes == null)
            {
                Log.Error("ParseZone", _logIdentifier, "<ZONE> node is null or has no attributes");
            }
            else
            {
                if (zoneNode.Attributes.Count != 1)
                {
                    Log.Error("ParseZone", _logIdentifier,
                        "Unexpected number of attributes for <ZONE> node: Got " + zoneNode.Attributes.Count +
                        ", expected 1.");
                }
                // The name is taken from the first attribute by position, whatever that attribute
                // is called.
                zone.Name = zoneNode.Attributes[0].InnerText.Trim();

                // Points are appended in document order, so the polygon's vertex order follows the
                // XML rather than the NUMBER attribute.
                foreach (XmlNode child in zoneNode)
                {
                    if (child.Name.Equals("POINT"))
                    {
                        zone.Points.Add(ParsePoint(child));
                    }
                    else
                    {
                        Log.Error("ParseZone", _logIdentifier, "Unexpected child node for <ZONE>: " + child.Name);
                    }
                }
            }
            return zone;
        }

        /// <summary>
        /// Reads NUMBER, X2D and Y2D into the point; X3D, Y3D and Z3D are accepted but not stored,
        /// and any other attribute is logged.
        /// </summary>
        private SafeZonePoint ParsePoint(XmlNode pointNode)
        {
            var point = new SafeZonePoint();
            if (pointNode == null || pointNode.Attributes == null)
            {
                Log.Error("ParsePoint", _logIdentifier, "<POINT> node is null or has no attributes");
            }
            else
            {
                // Six attributes are expected (three 2D-related and three 3D), but a mismatch is
                // only logged.
                if (pointNode.Attributes.Count != 6)
                {
                    Log.Error("ParsePoint", _logIdentifier,
                        "Unexpected number of attributes for <POINT> node: Got " + pointNode.Attributes.Count +
                        ", expected 6.");
                }
                foreach (XmlAttribute att in pointNode.Attributes)
                {
                    switch (att.Name)
                    {
                        case "NUMBER":
                            point.Number = int.Parse(att.InnerText.Trim());
                            break;
                        case "X2D":
                            point.X = int.Parse(att.InnerText.Trim());
                            break;
                        case "Y2D":
                            point.Y = int.Parse(att.InnerText.Trim());
                            break;
                        case "X3D":
                        case "Y3D":
                        case "Z3D":
                            // ignore as of now
                            break;
                        default:
                            Log.Error("ParsePoint", _logIdentifier, "Unexpected attribute for <POINT>: " + att.Name);
                            break;
                    }
                }
            }
            return point;
        }
    }
}
