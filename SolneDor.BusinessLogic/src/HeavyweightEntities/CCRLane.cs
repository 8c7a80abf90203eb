/*
 * Holds the settings of a container code recognition lane: the camera and layer IDs it uses, the
 * trigger mode, the pre and post trigger times, the container ID check triggers, the hit count,
 * the dead time and the event deletion policy. A copy is made in two steps: CreateCopy returns a
 * blank CCRLane, then DoCopy fills in the lane's fields and calls the base copy. Role is left out
 * of XML and is saved through the integer RoleID. LayerID is a single-layer view onto Layers.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.TextResources;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class CCRLane : AnalyticsDevice
    {
        private const string ClassName = "ContainerCodeRecognition";
        private ILogger Log = LoggerFactory.GetLogger(typeof(CCRLane));

        public List<long> Cams = new List<long>();
        public List<long> Layers = new List<long>();

        [XmlIgnore]
        public CCRLaneRole Role;

        // mode
        public CCRMode Mode = CCRMode.Triggered;

        public long PreTriggerTime;

        public long PostTriggerTime;

        // Container ID Check
        public long TriggerIDCorrectCode = -1;
        public long TriggerIDCodeFailedCheck = -1;

        public long DeadTimeCC = 5;
        public long NumberOfHitsNeeded = 1;

        public SomeClass2 EventDeletion;
        public bool TestExport;
        public CCRLane()
        {
            EventDeletion = new SomeClass2();
            EventDeletion.Active = true;
            // The 4L makes the whole product a long. The value, 2,419,200,000, is larger than
            // int.MaxValue, so a product of ints alone would not fit.
            EventDeletion.Cycle = 4L*7*24*60*60*1000; // 28 Tage
        }
        [XmlIgnore]
        public long LayerID
        {
            // Returns -1 when Layers is null or empty, and otherwise only the first layer. The
            // setter replaces the whole list with the single value, so any other layers are
            // dropped.
            get
            {
                if (Layers == null || Layers.Count == 0)
                    return -1;
                else
                    return Layers[0];
            }
            set
            {
                Layers = new List<long>();
                Layers.Add(value);
            }
        }

        public int RoleID
        {
            get
            {
                return (int)this.Role;
            }
            set
            {
                // Enum.IsDefined turns away numbers that no CCRLaneRole has, such as 99, with an
                // ArgumentException. Because Role itself is ignored by XML, an unknown role cannot
                // come in through deserialization either.
                if (Enum.IsDefined(typeof(CCRLaneRole), value))
                    this.Role = (CCRLaneRole)value;
                else
                    throw new ArgumentException("The given value cannot be converted to CCRLaneRole : " + value);
            }
        }

        protected override HeavyweightEntity CreateCopy() { return new CCRLane(); }
        /// <summary>
        /// EventDeletion gets a new object so the copy and the source do not share one instance.
        /// TestExport is not copied here.
        /// </summary>
        protected override void DoCopy(ref HeavyweightEntity copy)
        {
            CCRLane cc = copy as CCRLane;

            // The fields are copied only when the copy really is a CCRLane, and base.DoCopy runs
            // only in that case, after the lane fields.
            if (cc != null)
            {
                cc.REID = REID;
                cc.CameraID = CameraID;
                cc.CameraName = CameraName;
                cc.Mode = this.Mode;
                cc.CameraFPS = CameraFPS;
                cc.PreTriggerTime = PreTriggerTime;
                cc.PostTriggerTime = PostTriggerTime;
                cc.EventDeletion = new SomeClass2();
                cc.EventDeletion.Active = EventDeletion.Active;
                cc.EventDeletion.Cycle = EventDeletion.Cycle;
                cc.TriggerIDCodeFailedCheck = this.TriggerIDCodeFailedCheck;
                cc.TriggerIDCorrectCode = this.TriggerIDCorrectCode;
                // New lists keep later edits on one lane from reaching the other. A null list
                // stays null.
                cc.Cams = Cams == null ? null : new List<long>(Cams);
                cc.Layers = Layers == null ? null : new List<long>(Layers);
                cc.Role = this.Role;
                cc.DeadTimeCC = this.DeadTimeCC;
                cc.NumberOfHitsNeeded = this.NumberOfHitsNeeded;
                base.DoCopy(ref copy);
            }
        }

        public static string LocalizedRoleName(CCRLaneRole role)
        {
            switch (role)
            {
                case CCRLaneRole.Entrance:
                    return Resource1.CCRLaneRole_Entrance;
                case CCRLaneRole.Exit:
                    return Resource1.CCRLaneRole_Exit;
                // Any other value, including an undefined number cast to CCRLaneRole, gives the
                // unspecified text.
                default:
                    return Resource1.CCRLaneRole_Unspecified;
            }
        }

        protected override string GetName()
        {
            // Example: a lane named Gate with ID 7 is named ContainerCodeRecognition<Gate/7>.
            return ClassName + "<" + Name + "/" + ID + ">";
        }
    }
}
