#region Using directives

using System.Collections.Generic;
using SolneDor.TextResources;

#endregion

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    #region Public Class VideoClassification

    /// <summary>
    /// Represents one class in the video classification system, e.g in a SSD like classification the same scene appears differently in eg screenshot, live or playback resolution.
    /// </summary>
    public class VideoClassification
    {
        #region Public Member
        /// <summary>
        /// ID of the class
        /// </summary>
        public int ID = 0;

        /// <summary>
        /// Name of the class
        /// </summary>
        public string Name;

        /// <summary>
        /// Description stays null until set, and GetCopy carries it over.
        /// </summary>
        public string Description;

        /// <summary>
        /// When this is true, ToString shows localized text for IDs -1 and 1 to 5 instead of Name.
        /// </summary>
        public bool DefaultValue = false;
        #endregion

        #region Constructor

        /// <summary>
        /// Private constructor, used only to create the NoClassification instance.
        /// </summary>
        private VideoClassification(int id, bool isDefaultValue)
        {
            ID = id;
            DefaultValue = isDefaultValue;
        }

        /// <summary>
        /// The constructor for the VideoClassification object
        /// </summary>
        public VideoClassification()
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Compare objects of type <code>VideoClassification</code>
        /// 
        /// Two <code>VideoClassification</code> are the same if they share the same ID
        /// </summary>
        /// <returns>Result of the comparison</returns>
        public override bool Equals(object obj)
        {
            // Two classifications are equal when their IDs match; name and description are
            // ignored.
            VideoClassification comp = obj as VideoClassification;
            if (comp == null)
            {
                return false;
            }

            return (this.ID == comp.ID);
        }

        /// <summary>
        /// Calculates the HashCode
        /// </summary>
        /// <returns>HashCode</returns>
        public override int GetHashCode()
        {
            // Consistent with Equals: the hash code is the ID.
            return ID;
        }

        /// <summary>
        /// A shared instance with ID -1. Because it is a default, ToString shows the localized
        /// "none" text.
        /// </summary>
        public static readonly VideoClassification NoClassification = new VideoClassification(-1, true);

        public override string ToString()
        {
            string name = Name;
            // Only a default class gets localized text. A default class with any other ID falls
            // back to Name.
            if (DefaultValue)
            {
                switch (ID)
                {
                    case -1:
                        name = SolneDor.TextResources.Resource1.None;
                        break;
                    case 1:
                        name = SolneDor.TextResources.Resource1.VideoClassification_DefaultName_1;
                        break;
                    case 2:
                        name = SolneDor.TextResources.Resource1.VideoClassification_DefaultName_2;
                        break;
                    case 3:
                        name = SolneDor.TextResources.Resource1.VideoClassification_DefaultName_3;
                        break;
                    case 4:
                        name = SolneDor.TextResources.Resource1.VideoClassification_DefaultName_4;
                        break;
                    case 5:
                        name = SolneDor.TextResources.Resource1.VideoClassification_DefaultName_5;
                        break;
                }
            }
            return name;
        }
        #endregion

        #region internal Methods

        /// <summary>
        /// Copies only the four data fields. The result is a separate object, but its strings are
        /// shared.
        /// </summary>
        public VideoClassification GetCopy()
        {
            VideoClassification copy = new VideoClassification
            {
                ID = this.ID,
                Name = this.Name,
                Description = this.Description,
                DefaultValue = this.DefaultValue, //do not use whole copy method (not serializeable) just use the minimum
            };

            return copy;
        }

        #endregion
    }
    #endregion

    #region Public Class VideoClassifications

    /// <summary>
    /// Holds a list of classifications, used by the video classification system. 
    /// Instance of this class is part of VideoAnalytics Device entity (such as SSD or Dignostic Monitoring)
    /// </summary>
    public class VideoClassifications : HeavyweightEntity
    {
        /// <summary>
        /// Set to true by the constructor. While it stays true, every read of Classifications
        /// checks for class 5.
        /// </summary>
        public bool RestoreDefaultClassification
        {
            get;
            set;
        }
        public bool DefaultSecondStream
        {
            get;
            set;
        }

        #region Public members

        private List<VideoClassification> _classificationsProperty;
        /// <summary> Set of classes </summary>
        public List<VideoClassification> Classifications
        {
            get
            {
                // Reading the list can change it and can store the entity, which has side effects
                // during serialization too.
                if (RestoreDefaultClassification)
                    RestoreDefaultClassification5();

                return _classificationsProperty;
            }
            set { _classificationsProperty = value; }
        }


        private List<VideoClassificationBandwidthOptimization> _bandwidthOptimizationsProperty;
        /// <summary> This collection of class models the class describes the optimzation condition for a class channel </summary>
        public List<VideoClassificationBandwidthOptimization> BandwidthOptimizations
        {
            get { return _bandwidthOptimizationsProperty; }
            set { _bandwidthOptimizationsProperty = value; }
        }

        /// <summary> The next free ID </summary>
        public int NextID = 6;
        #endregion

        #region public constructor
        /// <summary>
        /// Creates an instance of VideoClassifications 
        /// </summary>
        public VideoClassifications()
        {
            // RestoreDefaultClassification is set before the list exists, so the first reads find
            // a null list and do nothing.
            this.RestoreDefaultClassification = true;
            this.Classifications = new List<VideoClassification>();
            this.BandwidthOptimizations = new List<VideoClassificationBandwidthOptimization>();
        }
        #endregion

        #region private methods
        /// <summary>
        /// Adds the default class 5 if it is missing, but only to a list that already has entries.
        /// A null or empty list is left alone.
        /// </summary>
        private void RestoreDefaultClassification5()
        {
            if (this._classificationsProperty != null)
            {
                // check if already contained
                for (int i = 0; i < _classificationsProperty.Count; i++)
			    {
                    // If ID 5 is already in the list, nothing is added, which prevents duplicates
                    // on repeated reads.
                    if(_classificationsProperty[i].ID == 5)
                        return;
			    }

                // add class if not found
                if (this._classificationsProperty.Count > 0)
                {
                    VideoClassification defaultClass5 = new VideoClassification();
                    defaultClass5.Description = "[Default_Description_5]";
                    defaultClass5.Name = "[Default_Classification_5]";
                    defaultClass5.ID = 5;
                    defaultClass5.DefaultValue = true;

                    // The class goes in at index 4 so it follows the first four classes. For
                    // example, with 6 entries it becomes the fifth entry. With 4 entries or fewer,
                    // it is added at the end.
                    if (this._classificationsProperty.Count > 4)
                    {
                        this._classificationsProperty.Insert(4, defaultClass5);
                    }
                    else
                    {
                        this._classificationsProperty.Add(defaultClass5);
                    }

                    // After adding the class, the entity is stored through its installation so the
                    // new class persists.
                    SolneDor.BusinessLogic.InstallationManager im = SolneDor.BusinessLogic.InstallationManager.GetInstance();
                    SolneDor.BusinessLogic.InstallationFacade facade = im.GetInstallation(this.InstallationID);
                    // If the installation is not found, the class stays in memory only and is not
                    // stored.
                    if (facade != null)
                        facade.EntityAgent.SetEntity(this);
                }
            }
        }

        #endregion
    }
    #endregion
}
