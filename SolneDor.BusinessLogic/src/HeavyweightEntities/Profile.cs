using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    ///     Assigns an user different map and/or patrols.
    /// </summary>
    public class Profile : HeavyweightEntity
    {
        public Profile() :
            this(false)
        {
        }

        public ArrayList LayerIDs { get; } = new ArrayList();
        public ArrayList PatrolIDs { get; } = new ArrayList();

        public int VideoClassificationNormal { get; set; } = -1;
        public int VideoClassificationSelected { get; set; } = -1;
        public int VideoClassificationAlarm { get; set; } = -1;

        public int VideoClassificationNormalMedium { get; set; } = -2;
        public int VideoClassificationSelectedMedium { get; set; } = -2;
        public int VideoClassificationAlarmMedium { get; set; } = -2;
        public int VideoClassificationNormalLarge { get; set; } = -2;
        public int VideoClassificationSelectedLarge { get; set; } = -2;
        public int VideoClassificationAlarmLarge { get; set; } = -2;

        public int FpsNormal { get; set; } = 2000;
        public int FpsSelected { get; set; } = 25000;
        public int FpsAlarm { get; set; } = 25000;

        public RenderModeType RmNormal { get; set; } = RenderModeType.Auto;
        public StreamingMode StreamingModeNormal { get; set; }
        public StreamingMode StreamingModeSelected { get; set; }
        public StreamingMode StreamingModeAlarm { get; set; }
        public RenderModeType RmSelected { get; set; }
        public RenderModeType RmAlarm { get; set; }

        public long InactivityTimeout { get; set; } = 30 * 60 * 1000;

        public long PTZLockTimeout { get; set; } = 120000;
        public int ClientFeatureSet { get; set; } = -1;

        [XmlIgnore]
        public bool UserProfile { get; set; } = true;

        public bool BlockUIChanges { get; set; }

        public bool NeedPasswordForLogoff { get; set; }

        public bool AskWhenClose { get; set; }
        public bool EnforceDefaultPassword { get; set; } // relevant for NC only
        public bool EnforceDefaultClientSideExportPath { get; set; }

        public string DefaultClientSideExportPath { get; set; }
        public bool InactivityLogoff { get; set; }

        public Profile(bool copyOldVideoClassificationsToNewVideoClassifications)
        {
            if (copyOldVideoClassificationsToNewVideoClassifications)
            {
                this.VideoClassificationNormalMedium = this.VideoClassificationNormal;
                this.VideoClassificationNormalLarge = this.VideoClassificationNormal;
                this.VideoClassificationSelectedMedium = this.VideoClassificationSelected;
                this.VideoClassificationSelectedLarge = this.VideoClassificationSelected;
                this.VideoClassificationAlarmMedium = this.VideoClassificationAlarm;
                this.VideoClassificationAlarmLarge = this.VideoClassificationAlarm;
            }
        }

        /// <summary>
        ///     Describes under which camera a focus tile should be open for a camera. If a camera is not in the list, the focus
        ///     tile open under the camera itself.
        /// </summary>
        [XmlElement(typeof(DisplayMapping))]
        public List<DisplayMapping> DisplayMappings { get; set; }
        public DisplayMapping DefaultDisplayMapping { get; } = new DisplayMapping(-1, -1);

        public long PTZPriority { get; set; }

        public long PTZPriorityTimeout { get; set; }

        public override bool IsAffectedBy (long entityID)
        {
            if (base.IsAffectedBy(entityID))
                return true;

            return LayerIDs.Contains(entityID) || PatrolIDs.Contains(entityID);
        }
    }
}
