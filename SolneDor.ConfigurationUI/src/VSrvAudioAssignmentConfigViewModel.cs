/*
 * Edits a video server's audio assignment: the audio source camera, the audio codec and the
 * audio-out flag of one video source. UpdateViewModel loads the three MultiConfigViewModel fields
 * from MultiVideoServer and MultiVideoSource and attaches change handlers to them. UpdateEntity
 * writes them back, and the inherited change cycle calls it on each edit. A codec change first
 * passes through a comparison with the last codec seen, which can show a warning. The three public
 * configuration fields must be set before UpdateViewModel or UpdateEntity runs, because both
 * dereference them.
 */
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
	public class VSrvAudioAssignmentConfigViewModel : VSConfigPageViewModel
	{
		#region data
		/// <summary>
		/// The codec as last loaded or changed; OnAudioEnabledValueChanged compares new selections
		/// against it.
		/// </summary>
		private MediaCodec _currentSelectedAudioCodec = MediaCodec.Unknown;

		private static readonly DependencyProperty CameraProperty = DependencyProperty.Register("Camera", typeof(MultiConfigViewModel<LightweightEntity>), typeof(VSrvAudioAssignmentConfigViewModel),
			new UIPropertyMetadata(OnPagePropertyChanged));
		private static readonly DependencyProperty AudioChannelProperty = DependencyProperty.Register("AudioChannel", typeof(string), typeof(VSrvAudioAssignmentConfigViewModel),
			new UIPropertyMetadata(OnPagePropertyChanged));
		private static readonly DependencyProperty CodecProperty = DependencyProperty.Register("Codec", typeof(MultiConfigViewModel<AudioCodecDefinition>), typeof(VSrvAudioAssignmentConfigViewModel),
			new UIPropertyMetadata(OnPagePropertyChanged));
		private static readonly DependencyProperty AudioOutEnabledProperty = DependencyProperty.Register("AudioOutEnabled", typeof(MultiConfigViewModel<bool>), typeof(VSrvAudioAssignmentConfigViewModel),
			new UIPropertyMetadata(OnPagePropertyChanged));

		public string AudioChannel
		{
			get { return (string)GetValue(AudioChannelProperty); }
			set { SetValue(AudioChannelProperty, value); }
		}
		public MultiConfigViewModel<LightweightEntity> Camera
		{
			get { return (MultiConfigViewModel<LightweightEntity>)GetValue(CameraProperty); }
			set { SetValue(CameraProperty, value); }
		}

		public MultiConfigViewModel<AudioCodecDefinition> Codec
		{
			get { return (MultiConfigViewModel<AudioCodecDefinition>)GetValue(CodecProperty); }
			set { SetValue(CodecProperty, value); }
		}

		public MultiConfigViewModel<bool> AudioOutEnabled
		{
			get { return (MultiConfigViewModel<bool>)GetValue(AudioOutEnabledProperty); }
			set { SetValue(AudioOutEnabledProperty, value); }
		}


		/// <summary>
		/// Source of the camera and codec values; its VideoServerType decides whether the codec
		/// warning may appear.
		/// </summary>
		public MultiVideoServerConfiguration MultiVideoServer;
		/// <summary>
		/// Only IsAudioActivated reads this list.
		/// </summary>
		public System.Collections.Generic.List<IMultiVideoSourceConfiguration> MultiVideoSources;
		public IMultiVideoSourceConfiguration MultiVideoSource;
		#endregion
		#region topic PageModel
		public VSrvAudioAssignmentConfigViewModel()
		{
			PageCaption = Resource1.Configuration_AudioAssignment;
		}

		public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
		{
			base.UpdateViewModel(entityAgent, ignoreModified);
			// Keeps handlers fired by the refresh below from writing back into the entity and
			// starting another reload.
			IgnoreModified = true;

			// Each view model is created once; later calls only refresh its value.
			if (Camera == null)
			{
				Camera = new MultiConfigViewModel<LightweightEntity>(MultiVideoServer.AudioSource);
			}
			Camera.UpdateViewModel(MultiVideoServer.AudioSource);

			if (Codec == null)
			{
				Codec = new MultiConfigViewModel<AudioCodecDefinition>(MultiVideoServer.AudioCodec);
			}
			Codec.UpdateViewModel(MultiVideoServer.AudioCodec);
			// Codec changes go through the comparison handler, while the other two fields go
			// straight to the write-back cycle.
			Codec.ValueChanged = OnAudioEnabledValueChanged;

			Camera.ValueChanged = OnMultiConfigValueChanged;

			// Each reload resets the baseline. A missing codec value resets it to Unknown, so the
			// next real codec choice counts as a change.
			if (Codec != null && Codec.Value != null)
			{
				_currentSelectedAudioCodec = Codec.Value.AudioCodec;
			}
			else
			{
				_currentSelectedAudioCodec = MediaCodec.Unknown;
			}

			if (AudioOutEnabled == null)
			{
				AudioOutEnabled = new MultiConfigViewModel<bool>(MultiVideoSource.AudioOutEnabled);
			}
			AudioOutEnabled.UpdateViewModel(MultiVideoSource.AudioOutEnabled);
			AudioOutEnabled.ValueChanged = OnMultiConfigValueChanged;


			IgnoreModified = false;
		}

		protected virtual void OnAudioEnabledValueChanged()
		{

			MediaCodec oldAudioCodec = _currentSelectedAudioCodec;

			// A cleared codec returns early and leaves the baseline unchanged.
			if (Codec == null || Codec.Value == null)
			{
				return;
			}

			MediaCodec newAudioCodec = Codec.Value.AudioCodec;

			// Choosing the codec already held does nothing. Choosing a different one updates the
			// baseline and writes it back, even when no warning is shown.
			if (oldAudioCodec != newAudioCodec)
			{
				_currentSelectedAudioCodec = newAudioCodec;

                EntityType type = MultiVideoServer.VideoServerType.Value;

                // The warning needs both conditions: audio is on in at least one source, and the
                // server is of that virtual-device type.
                if (IsAudioActivated() && type == EntityType.SevmsVirtualDeviceSolnedorONVIF) 
                {
                    string message = Resource1.VideoSource_ChangeAudioEnabledWarning;

                    ShowInfo(message, "");
                }
                OnMultiConfigValueChanged();
			}
		}

        /// <summary>
        /// Looks only at the first profile of each source and returns on the first enabled one. An
        /// empty MultiVideoSources list gives false.
        /// </summary>
        private bool IsAudioActivated()
        {
            foreach (var item in MultiVideoSources)
            {
                if (item.AllVideoProfiles[0].AudioEnabled.Value == true)
                {
                    return true;
                }               
            }
            return false;
        }
	
		/// <summary>
		/// The base implementation is empty. Each field's GetMultiConfig result replaces the
		/// configuration object it was loaded from.
		/// </summary>
		public override void UpdateEntity(IEntityAgent entityAgent)
		{
			base.UpdateEntity(entityAgent);
			MultiVideoServer.AudioSource = Camera.GetMultiConfig();
			MultiVideoServer.AudioCodec = Codec.GetMultiConfig();
			MultiVideoSource.AudioOutEnabled = AudioOutEnabled.GetMultiConfig();
		}

		/// <summary>
		/// Fields are checked in order: camera, codec, then audio out. The first invalid one
		/// decides the message, and base.DataValid is consulted only when all three pass.
		/// </summary>
		public override Controls.DataValidResult DataValid()
		{
			if (!Camera.IsDataValid)
			{
				return new Controls.DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_AudioAssignmentCam));
			}
			if (!Codec.IsDataValid)
			{
				return new Controls.DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Common_AudioCodec));
			}
			if (!AudioOutEnabled.IsDataValid)
			{
				return new Controls.DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_AudioOutEnabled));
			}

			return base.DataValid();
		}

		#endregion
	}
}
