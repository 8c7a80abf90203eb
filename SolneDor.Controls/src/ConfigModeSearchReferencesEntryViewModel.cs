/*
 * Builds one row of a configuration reference search. The row shows which entity was searched for,
 * where it was found, which entity refers to it and what kind of reference it is. The referring
 * entity is also kept as an object, so it can be opened later. The parameterless constructor
 * leaves every property null.
 */
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class ConfigModeSearchReferencesEntryViewModel
    {

        #region ViewModel Properties

        public string SearchEntity { get; private set; }
        public string FoundEntity { get; private set; }
        public string ReferenceEntity { get; private set; }
        public string ReferenceDescription { get; private set; }

        public string OpenConfiguration { get; private set; }
        public LightweightEntity ReferenceLightweightEntity { get; private set; }

        #endregion ViewModel Properties

        public ConfigModeSearchReferencesEntryViewModel(){}

        public ConfigModeSearchReferencesEntryViewModel(LightweightEntity searchEntity, EntityReferenceSearchResult result)
        {
            this.SearchEntity = searchEntity.LocalizedName;
            // The found entity is always labelled "Parent -> Name", even when the parent is a
            // branch. This differs from the integrity check rows.
            this.FoundEntity = result.FoundEntity.GetLogicalParent().LocalizedName + " -> " + result.FoundEntity.LocalizedName;
            this.ReferenceEntity = result.ReferenceEntity.LocalizedName;
            // Kept next to the name string so that a caller can act on the referring entity
            // itself.
            this.ReferenceLightweightEntity = result.ReferenceEntity;

            // The same resource text is used for every row, whatever the result type.
            this.OpenConfiguration = Resource1.ControlSearchPropertyType;

            // Each result type maps to its own resource text. A type with no case leaves
            // ReferenceDescription null.
            switch (result.ResultType)
            {
                case EntityReferenceSearchResultType.Alarm:
                    this.ReferenceDescription = Resource1.ConfigurationSearchReferenceTypeAlarm;
                    break;
                case EntityReferenceSearchResultType.GridLayer:
                    this.ReferenceDescription = Resource1.ConfigurationSearchReferenceTypeGridLayer;
                    break;
                case EntityReferenceSearchResultType.Map:
                    this.ReferenceDescription = Resource1.ConfigurationSearchReferenceTypeMap;
                    break;
                case EntityReferenceSearchResultType.Patrol:
                    this.ReferenceDescription = Resource1.ConfigurationSearchReferenceTypePatrol;
                    break;
                case EntityReferenceSearchResultType.Sequence:
                    this.ReferenceDescription = Resource1.ConfigurationSearchReferenceTypeSequence;
                    break;
                case EntityReferenceSearchResultType.UserButton:
                    this.ReferenceDescription = Resource1.ConfigurationSearchReferenceTypeButton;
                    break;
                case EntityReferenceSearchResultType.VideoServer:
                    this.ReferenceDescription = Resource1.ConfigurationSearchReferenceTypeVideoServer;
                    break;
                case EntityReferenceSearchResultType.VideoSource:
                    this.ReferenceDescription = Resource1.ConfigurationSearchReferenceTypeVideoSource;
                    break;
                case EntityReferenceSearchResultType.DM:
                    this.ReferenceDescription = Resource1.ConfigurationSearchReferenceTypeDM;
                    break;
                case EntityReferenceSearchResultType.VA:
                    this.ReferenceDescription = Resource1.ConfigurationSearchReferenceTypeVA;
                    break;
            }
        }
    }
}
