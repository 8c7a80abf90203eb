/*
 * Holds per-entity audio volume, mute and a non-persisted permanent-on flag, raising
 * AudioChangedEvent from each setter only when the value really changes. GetSettings finds the
 * entry for an ID in the configuration's camera audio list, or creates and registers one, so
 * repeated calls for the same ID return the same instance.
 */
using System;
using System.Xml.Serialization;

namespace SolneDor.Base.Configuration
{
    [Serializable]
    public class AudioSettings
    {
        public long ID;
        private int _volumeProperty = 50;
        private bool _muteProperty = false;
        public string OutputDevice = "";
        [XmlIgnore]
        private bool _permanentOnProperty = false;

        public int Volume
        {
            get { return _volumeProperty; }
            set
            {
                if (_volumeProperty != value)
                {
                    _volumeProperty = value;
                    FireAudioChanged();
                }
            }
        }

        public bool Mute
        {
            get { return _muteProperty; }
            set
            {
                if (_muteProperty != value)
                {
                    _muteProperty = value;
                    FireAudioChanged();
                }
            }
        }

        /// <summary>
        /// XmlIgnore keeps this flag out of XML serialization; it starts as false on each new
        /// instance.
        /// </summary>
        [XmlIgnore]
        public bool PermanentOn
        {
            get { return _permanentOnProperty; }
            set
            {
                if (_permanentOnProperty != value)
                {
                    _permanentOnProperty = value;
                    FireAudioChanged();
                }
            }
        }

        public event Action AudioChangedEvent;

        private void FireAudioChanged()
        {
            if (AudioChangedEvent != null)
            {
                AudioChangedEvent();
            }
        }

        public static AudioSettings GetSettings(long entityID)
        {
            AudioSettings settings = null;

            try
            {
                // Linear search by ID; the first entry with a matching ID wins.
                foreach (var item in ConfigurationManager.Conf.CameraSpecificAudioSettings)
                {
                    if (item.ID == entityID)
                    {
                        settings = item;
                        break;
                    }
                }
                if (settings == null)
                {
                    // New entries start at Volume 100 rather than the field default of 50, and are
                    // added to the list so later calls find them.
                    settings = new AudioSettings {ID = entityID, Mute = false, Volume = 100};
                    ConfigurationManager.Conf.CameraSpecificAudioSettings.Add(settings);
                }
            }
            catch (Exception) //Can happen on initialization, catch it here, so the result isn't cached and can be requested again later.
            {
                // This fallback is not added to the list and keeps the field defaults: volume 50,
                // not muted.
                settings = new AudioSettings {ID = entityID};
            }


            return settings;
        }
    }
}
