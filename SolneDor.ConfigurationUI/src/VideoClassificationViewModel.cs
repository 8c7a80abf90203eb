using System;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// One video classification of a VideoClassificationListViewModel; ticking it is passed to onChange.
    /// </summary>
    public class VideoClassificationViewModel : AbstractViewModel
    {
        private readonly Action _onChange;

        public VideoClassification VideoClassification { get; }

        /// <summary>
        /// The classification's ID, by which the profile image page selects it (the classification holds it in a field).
        /// </summary>
        public int ID => VideoClassification.ID;

        public VideoClassificationViewModel(VideoClassification videoClassification, bool isSelected, Action onChange)
        {
            VideoClassification = videoClassification;
            Text = videoClassification.ToString();
            IsSelected = isSelected;
            IsSelectedEnabled = true;
            // Set last, so that filling the list reports no change.
            _onChange = onChange;
        }

        protected override void OnChange()
        {
            _onChange?.Invoke();
        }
    }
}
