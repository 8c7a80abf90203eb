/*
 * Holds one camera's audio volume, mute and permanent-on state, and raises AudioChangedEvent
 * whenever a setter actually changes a value. GetSettings finds the entry with a matching ID in
 * the configuration's camera-specific list. If none matches, it creates one (unmuted, volume 100)
 * and appends it, so later calls return the same object. PermanentOn is left out of XML
 * serialization.
 */
using System;
using System.Xml.Serialization;
using SolneDor.Base.Configuration;

namespace SolneDor.Base
{
	[Serializable]
	public class AudioSettings
	{
		public long ID = 0;

		public int Volume
		{
			get
			{
				return VolumeProperty;
			}
			set
			{
				// Assigning the current value again fires nothing.
				if (VolumeProperty != value)
				{
					VolumeProperty = value;
					FireAudioChanged();
				}
			}
		}

		public bool Mute
		{
			get
			{
				return MuteProperty;
			}
			set
			{
				if (MuteProperty != value)
				{
					MuteProperty = value;
					FireAudioChanged();
				}
			}
		}

		[XmlIgnore]
		public bool PermanentOn
		{
			get
			{
				return PermanentOnProperty;
			}
			set
			{
				if (PermanentOnProperty != value)
				{
					PermanentOnProperty = value;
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

		private int VolumeProperty = 50;

		private bool MuteProperty = false;

		public string OutputDevice = "";

		[XmlIgnore]
		private bool PermanentOnProperty = false;

		public AudioSettings() {
		}

		public static AudioSettings GetSettings(long entityID)
		{
			AudioSettings settings = null;
			try
			{
				foreach (AudioSettings audio in SolneDor.Base.Configuration.ConfigurationManager.Conf.CameraSpecificAudioSettings)
				{
					if (audio.ID == entityID)
					{
						settings = audio;
						break;
					}
				}

				if (settings == null)
				{
					settings = new AudioSettings();
					settings.ID = entityID;
					settings.Mute = false;
					settings.Volume = 100;
					SolneDor.Base.Configuration.ConfigurationManager.Conf.CameraSpecificAudioSettings.Add(settings);
				}
			} catch(Exception)
			{
				// If reading or adding to the configuration throws, a default (volume 50, unmuted)
				// is returned without being added to the list.
				settings = new AudioSettings();
				settings.ID = entityID;
			}
			return settings;
		}
	}
}
