using System;
using SolneDor.BusinessLogic;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// One camera of a VideoSourceListViewModel, shown by its name; ticking it is passed to onChange.
    /// </summary>
    public class VideoSourceViewModel : AbstractViewModel
    {
        private readonly Action _onChange;

        public LightweightEntity VideoSource { get; }

        public VideoSourceViewModel(LightweightEntity videoSource, bool isSelected, Action onChange)
        {
            VideoSource = videoSource;
            Text = videoSource.LocalizedName;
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
