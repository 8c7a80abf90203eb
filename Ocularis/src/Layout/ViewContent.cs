using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ocularis
{
    /// <summary>
    /// What a pane shows. The adapter's subclass keeps its own stored form up to date in
    /// UpdateSettings.
    /// </summary>
    public abstract class ViewContent
    {
        public event EventHandler Changed;

        protected void OnChanged(EventArgs e)
        {
            if (Changed != null)
            {
                Changed(this, e);
            }
        }

        /// <summary>
        /// The editor for this content, or null where it has none.
        /// </summary>
        public abstract Control GetConfigControl();

        protected abstract void UpdateSettings();
    }

    /// <summary>
    /// Video in a pane: one camera, or a carousel of cameras each shown for its dwell time.
    /// </summary>
    public abstract class VideoContent : ViewContent
    {
        protected int m_iQuality = 100;
        protected int m_iFrameRate = 0;
        protected bool m_bKeepAspect = true;
        protected bool m_bKeepQuality = false;
        protected bool m_bIsHotspot = false;
        protected TimeSpan m_defaultDwell = TimeSpan.Zero;
        protected List<CarouselEntry> m_carousel = new List<CarouselEntry>();

        /// <summary>
        /// Each setter stores the content again and raises Changed.
        /// </summary>
        public int Quality
        {
            get { return m_iQuality; }
            set { m_iQuality = value; Store(); }
        }

        public int FrameRate
        {
            get { return m_iFrameRate; }
            set { m_iFrameRate = value; Store(); }
        }

        public bool KeepAspect
        {
            get { return m_bKeepAspect; }
            set { m_bKeepAspect = value; Store(); }
        }

        public bool KeepQuality
        {
            get { return m_bKeepQuality; }
            set { m_bKeepQuality = value; Store(); }
        }

        public bool HotSpot { get { return m_bIsHotspot; } }

        /// <summary>
        /// Used for a carousel entry whose own dwell is zero.
        /// </summary>
        public TimeSpan DefaultDwell
        {
            get { return m_defaultDwell; }
            set { m_defaultDwell = value; Store(); }
        }

        public List<CarouselEntry> Carousel { get { return m_carousel; } }

        /// <summary>
        /// Adds the entry, follows its changes and stores the content again.
        /// </summary>
        protected void AddCarouselEntry(CarouselEntry entry)
        {
            entry.PropertyChanged += entry_PropertyChanged;
            m_carousel.Add(entry);
            Store();
        }

        protected void entry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Store();
        }

        private void Store()
        {
            UpdateSettings();
            OnChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// A pane that shows what another station pushes to it; windows are numbered from 1.
    /// </summary>
    public abstract class PushVideoContent : VideoContent
    {
        protected int m_iPushSequenceID;

        public int SequenceID
        {
            get { return m_iPushSequenceID; }
            set { m_iPushSequenceID = value; }
        }
    }

    /// <summary>
    /// A pane that stays black until an alarm puts video in it.
    /// </summary>
    public abstract class BlackScreenVideoContent : VideoContent
    {
        public bool Acknowledgement { get; protected set; }
        public int DwellTime { get; protected set; }
        public bool AudioAlert { get; protected set; }
    }

    /// <summary>
    /// A web page in a pane.
    /// </summary>
    public abstract class WebContent : ViewContent
    {
        protected string m_strUrl = "";

        public string Url { get { return m_strUrl; } }
    }

    /// <summary>
    /// One camera of a carousel and how long it is shown; a zero dwell means the pane's default.
    /// </summary>
    public class CarouselEntry : INotifyPropertyChanged
    {
        private ICamera m_camera;
        private TimeSpan m_dwell;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every caller passes -1 as the last argument, and nothing reads it back.
        /// </summary>
        public void Create(ICamera camera, TimeSpan dwell, int preset)
        {
            m_camera = camera;
            m_dwell = dwell;
        }

        public ICamera Camera { get { return m_camera; } }

        public TimeSpan Dwell
        {
            get { return m_dwell; }
            set
            {
                m_dwell = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Dwell"));
                }
            }
        }
    }
}
