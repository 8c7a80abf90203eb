using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The alarm's cameras to tick, for the e-mail and FTP page. Ticking one is passed to onChange.
    /// </summary>
    public class VideoSourceListViewModel : AbstractListViewModel<VideoSourceViewModel>
    {
        private readonly Action _onChange;
        private List<LightweightEntity> _videoSources;

        public VideoSourceListViewModel(List<LightweightEntity> videoSources, Predicate<LightweightEntity> isSelected, Action onChange)
        {
            _onChange = onChange;
            Fill(videoSources, isSelected);
        }

        /// <summary>
        /// The cameras the list offers; another set keeps the ticks of the cameras that stay.
        /// </summary>
        public List<LightweightEntity> VideoSources
        {
            get { return _videoSources; }
            set
            {
                HashSet<long> selected = new HashSet<long>(Elements.Where(e => e.IsSelected).Select(e => e.VideoSource.ID));
                Elements.Clear();
                Fill(value, videoSource => selected.Contains(videoSource.ID));
            }
        }

        private void Fill(List<LightweightEntity> videoSources, Predicate<LightweightEntity> isSelected)
        {
            _videoSources = videoSources;
            foreach (LightweightEntity videoSource in videoSources)
            {
                Elements.Add(new VideoSourceViewModel(videoSource, isSelected(videoSource), _onChange));
            }
        }
    }
}
