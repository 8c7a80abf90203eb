using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The video classifications of an installation to tick, for the video profile and profile image pages. Ticking one
    /// is passed to onChange.
    /// </summary>
    public class VideoClassificationListViewModel : AbstractListViewModel<VideoClassificationViewModel>
    {
        public VideoClassificationListViewModel(Guid installationID, Predicate<VideoClassification> isSelected, Action onChange)
        {
            MethodResult<VideoClassifications> classifications = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent
                .GetHeavyweightEntityByID<VideoClassifications>((long)EntityID.VideoClassifications);
            if (classifications.Result == Error.OK && classifications.ReturnValue != null)
            {
                foreach (VideoClassification classification in classifications.ReturnValue.Classifications)
                {
                    Elements.Add(new VideoClassificationViewModel(classification, isSelected(classification), onChange));
                }
            }
        }

        /// <summary>
        /// The classifications whose IDs are in selectedIDs are ticked.
        /// </summary>
        public VideoClassificationListViewModel(Guid installationID, Action onChange, List<int> selectedIDs)
            : this(installationID, classification => selectedIDs != null && selectedIDs.Contains(classification.ID), onChange)
        {
        }

        /// <summary>
        /// The IDs of the ticked classifications.
        /// </summary>
        public List<int> SelectedVideoClassifications
        {
            get { return Elements.Where(e => e.IsSelected).Select(e => e.VideoClassification.ID).ToList(); }
        }
    }
}
