/*
 * Entity for one license plate recognition lane: it ties cameras, layers, plate group lists and an
 * image area to a role, and keeps trigger IDs, timing values and event deletion settings. Role
 * reaches XML only through the numeric RoleID, because the enum property is ignored by the
 * serializer. LayerID is a single-value view over the Layers list. EqualsLprLane compares the lane
 * with a lane from the analytics contract.
 */
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.TextResources;
using Lanratra.Analytics.Contract.DataClasses;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [XmlRoot("LprVcaLane")]
    public class LprVcaLane : HeavyweightEntity, ILprLane
    {
        public const string DEFAULT_NAME = "Lane 1";
        public const EntityType TYPE = EntityType.VcaLprLane;

        /// <summary>
        /// Event deletion starts active with a fixed cycle, and the type and media ID are set here
        /// for every new lane.
        /// </summary>
        public LprVcaLane()
        {
            EventDeletion = new SomeClass2();
            EventDeletion.Active = true;
            EventDeletion.Cycle = 2419200000L;
            Type = EntityType.VcaLprLane;
            MediaID = 10011;
        }

        /// <summary>
        /// Excluded from XML, so a deserialized lane has no Channel until one is assigned.
        /// </summary>
        [XmlIgnore]
        public LprVcaChannel Channel { get; set; }

        public string ThirdPartyID { get; set; } = string.Empty;

        /// <summary>
        /// Reads the first Layers entry, or -1 when the list is null or empty; setting it replaces
        /// Layers with a new one-element list and drops any other layers. Example: with Layers [7,
        /// 9] the getter gives 7, and setting 4 leaves [4].
        /// </summary>
        [XmlIgnore]
        public long LayerID
        {
            get
            {
                if ((Layers == null) || (Layers.Count == 0))
                    return -1;

                return Layers[0];
            }
            set
            {
                Layers = new List<long>();
                Layers.Add(value);
            }
        }

        public List<long> Cams { get; set; } = new List<long>();

        public System.Collections.Generic.List<long> Layers { get; set; } = new List<long>();

        public Rect Area { get; set; }

        public System.Collections.Generic.List<LicensePlateGroupList> Lists { get; set; } = new System.Collections.Generic.List<LicensePlateGroupList>();

        /// <summary>
        /// Numeric form of Role used for XML. The setter accepts only values defined in LPRLaneRole
        /// and throws ArgumentException otherwise; the long is cast to int before the check, so
        /// values outside the int range wrap first.
        /// </summary>
        public long RoleID
        {
            get { return (int)Role; }
            set
            {
                if (System.Enum.IsDefined(typeof(LPRLaneRole), (int)value) == true)
                {
                    Role = (LPRLaneRole)(int)value;
                }
                else
                {
                    throw new System.ArgumentException("The given value cannot be converted to LPRLaneRole : " + value.ToString());
                }
            }
        }

        [XmlIgnore]
        public LPRLaneRole Role { get; set; }

        public long TriggerIDUnknownLicensePlate { get; set; } = -1;

        public long TriggerIDUnknownLicensePlateCalibration { get; set; } = -1;

        public long TriggerIDWrongTime { get; set; } = -1;

        public long TriggerIDWrongTimeCalibration { get; set; } = -1;

        public long TriggerIDWrongLane { get; set; } = -1;

        public long TriggerIDWrongLaneCalibration { get; set; } = -1;

        public long DeadTimeLP { get; set; } = 5;

        public long NumberOfHitsNeeded { get; set; } = 1;

        public long PreTriggerTime { get; set; }

        public long PostTriggerTime { get; set; }

        public SomeClass2 EventDeletion { get; set; }

        /// <summary>
        /// Any role other than Entrance or Exit maps to the unspecified text.
        /// </summary>
        public static string LocalizedRoleName(LPRLaneRole role)
        {
            switch (role)
            {
                case LPRLaneRole.Entrance:
                    return Resource1.Lpr_LaneRole_Entrance;
                case LPRLaneRole.Exit:
                    return Resource1.Lpr_LaneRole_Exit;
                default:
                    return Resource1.Lpr_LaneRole_Unspecified;
            }
        }

        public long Offset { get; set; }

        public void AddChildEntity(HeavyweightEntity entity)
        {
            AddChild(entity);
        }

        /// <summary>
        /// Sets the base identity fields directly; the type argument overrides the VcaLprLane type
        /// set in the constructor.
        /// </summary>
        public void InitHeavyweightEntity(long id, System.Guid installationId, bool enabled, int status, EntityType type, string name, long mediaId)
        {
            //Initialize heavyweight entity
            ID = id;
            InstallationID = installationId;
            Enabled = enabled;
            Status = status;
            Type = type;
            Name = name;
            MediaID = mediaId;
        }

        /// <summary>
        /// Matches ThirdPartyID against the contract Id, plus name, area and enabled state;
        /// cameras, layers, role and lists are not compared, and a null argument throws
        /// NullReferenceException.
        /// </summary>
        public bool EqualsLprLane(LprLane lprLane)
        {
            return (ThirdPartyID == lprLane.Id) &&
                (Name == lprLane.Name) &&
                (Area == lprLane.Area) &&
                (Enabled == lprLane.Enabled);
        }
    }
}
