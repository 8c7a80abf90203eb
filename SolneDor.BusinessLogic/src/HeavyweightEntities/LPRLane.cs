using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    ///     Represents a physical lane, with its params and attached LPR lists.
    /// </summary>
    public class LPRLane : AnalyticsDevice, ILprLane
    {
        [XmlIgnore]
        public LPRLaneRole Role;
        public long PreTriggerTime;
        public long PostTriggerTime;
        public SomeClass2 EventDeletion;
        public bool TestExport;

        /// <summary>
        ///     Identify the list of cameras. Part of the
        ///     observerlist architecture.
        /// </summary>
        public List<long> Cams { get; set; } = new List<long>();

        public List<long> Layers { get; set; } = new List<long>();

        public LPRMode Mode = LPRMode.Triggered;

        public List<LicensePlateGroupList> Lists { get; set; } = new List<LicensePlateGroupList>();

        /// <summary>
        ///     Identifies the trigger ID that fires when a vehicle license plate is not
        ///     found in any of the enabled lists, but the plate is
        ///     recognised as being a real license plate and the
        ///     time and Lane restrictions are satisfied.
        /// </summary>
        public long TriggerIDUnknownLicensePlate { get; set; } = -1;

        /// <summary>
        /// Identifies the trigger ID that fires when a vehicle license plate is not
        /// found in any of the enabled lists, but the plate is recognised as being a real
        /// license plate and the restrictions are satisfied. Used for lets to calibrate
        /// </summary>
        public long TriggerIDUnknownLicensePlateCalibration { get; set; } = -1;

        /// <summary>
        ///     Identifies the trigger ID that fires when a vehicle license plate is found
        ///     in any of the enabled lists, but the time restrictions are not satisfied.
        /// </summary>
        public long TriggerIDWrongTime { get; set; } = -1;

        /// <summary>
        ///     Identifies the trigger ID that fires when a vehicle license plate is found
        ///     in any of the enabled lists, but the time restrictions are not satisfied. Used for lets to calibrate
        /// </summary>
        public long TriggerIDWrongTimeCalibration { get; set; } = -1;

        /// <summary>
        ///     Identifies the trigger ID that fires when a vehicle license plate is found
        ///     in any of the enabled lists, but the Lane restrictions are not satisfied.
        /// </summary>
        public long TriggerIDWrongLane { get; set; } = -1;

        /// <summary>
        ///     Identifies the trigger ID that fires when a vehicle license plate is found
        ///     in any of the enabled lists, but the Lane restrictions are not satisfied. Used for lets to calibrate
        /// </summary>
        public long TriggerIDWrongLaneCalibration { get; set; } = -1;

        /// <summary>
        ///     The interval of time for which, after receiving and
        ///     recognizing the data of a vehicle, the analytics
        ///     system will ignore the other license plate
        ///     occurrences.
        /// </summary>
        public long DeadTimeLP = 5;

        /// <summary>
        /// How often a license plate must me recognized to be triggererd and recorded.
        /// </summary>
        public long NumberOfHitsNeeded = 1;

        /// <summary>
        ///     Every LPR lane can have its ROI. Format is
        ///     every group of Points is a separate area!
        /// </summary>
        public List<List<Point>> ROIPointList = new List<List<Point>>();

        public LPRLane()
        {
            EventDeletion = new SomeClass2();
            EventDeletion.Active = true;
            EventDeletion.Cycle = 2419200000;
        }

        public long EntityID => ID;

        /// <summary>
        ///     The layer to which the entity belongs.
        /// </summary>
        [XmlIgnore]
        public long LayerID
        {
            get
            {
                if (Layers == null || Layers.Count == 0)
                    return -1;
                return Layers[0];
            }
            set
            {
                Layers = new List<long>();
                Layers.Add(value);
            }
        }

        /// <summary>
        ///     The Role of the LPRLane: Entrance, Exit, Generic/Unspecified
        /// </summary>
        public long RoleID
        {
            get => (int)Role;
            set
            {
                var v = (int)value;
                //If value is not in enum, ie Undefined
                if (Enum.IsDefined(typeof(LPRLaneRole), v))
                    Role = (LPRLaneRole)(int)value;
                else
                    throw new ArgumentException("The given value cannot be converted to LPRLaneRole : " + value);
            }
        }

        public static string LocalizedRoleName(LPRLaneRole role)
        {
            switch (role)
            {
                case LPRLaneRole.Entrance:
                    return Resource1.Lpr_LaneRole_Entrance;
                case LPRLaneRole.Exit:
                    return Resource1.Lpr_LaneRole_Exit;
                default:
                    Debug.Assert(role == LPRLaneRole.Unspecified);
                    return Resource1.Lpr_LaneRole_Unspecified;
            }
        }

        // Implementation of ILprLane:
        public void InitHeavyweightEntity(long id, Guid installationId, bool enabled, int status, EntityType type, string name, long mediaId)
        {
            ID = id;
            InstallationID = installationId;
            Enabled = enabled;
            Status = status;
            Type = type;
            Name = name;
            MediaID = mediaId;
        }

        public void AddChildEntity(HeavyweightEntity entity)
        {
            AddChild(entity);
        }

        /// <summary>
        ///     Offset between  offset of the lane start and the gate signal
        /// </summary>
        public long Offset
        {
            get;
        }
    }
}
