/*
 * Presents the settings of one or several selected video sources as MultiConfigEx values, so that
 * a single form can edit them together. Each getter starts from the first video source and first
 * device definition, marks the value not available when the device definitions disagree on a
 * needed capability, and marks it undefined, with a placeholder value, when the sources hold
 * different values. Each setter does nothing unless the value is available and defined. It then
 * either writes the value to every source when ChangeOnMultiConfig is set, or copies each source's
 * value back from OriginalVideoSources by position. VideoSources, DeviceDefinitions and
 * OriginalVideoSources are read with the same index, so they must have matching order and length.
 * Several getters read other getters (Title reads UseTitle; SwitchArrowButtons, CameraAngle and
 * PTZMode read PTZEnabled), so each read re-evaluates those properties in full.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Video
{
	public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, IMultiVideoSourceConfiguration
	{
		private readonly MultiConfigHelper _multiConfigHelper;
		/// <summary>
		/// List with Guid of all Installations that are affected by the change
		/// </summary>
		public List<Guid> AffectedInstallationIDs
		{
			get
			{
				// Builds a new list on every read, holding each distinct installation in the order
				// it is first seen among VideoServers; for servers in installations A, B, A the
				// result is [A, B].
				var installationIDs = new List<Guid>();
				foreach(VideoServerEntity videoServerEntity in VideoServers)
				{
					var id = videoServerEntity.InstallationID;

					if(!installationIDs.Contains(id))
						installationIDs.Add(id);
				}
				return installationIDs;
			}
		}

		/// <summary>
		/// If Sourcefile are only from One Instalation, returns Guid of this installation, otherwise Guid.Empty
		/// </summary>
		public Guid SingleInstallationID
		{
			get
			{
				// Guid.Empty covers both the case of no video servers and the case of servers
				// spread over two or more installations.
				var installationIds = AffectedInstallationIDs;
				return installationIds.Count == 1 ? installationIds[0] : Guid.Empty;
			}
		}
		/// <summary>
		/// Filled on the first read of AffectedBranchIDs; every later read returns this same list
		/// instead of walking VideoSources again.
		/// </summary>
		private List<long> _affectedBranchIDsCache;

		/// <summary>
		/// List with IDs of all Branches that are affected by the change
		/// </summary>
		public List<long> AffectedBranchIDs
		{
			get
			{
				if(_affectedBranchIDsCache != null)
					return _affectedBranchIDsCache;
				List<long> branchIDs = new List<long>();
				foreach(VideoSourceEntity videoSourceEntity in VideoSources)
				{
					// Each source's branch is found through its own installation's entity agent
					// and that source's lightweight entity, so sources from different
					// installations are resolved separately.
					long id = InstallationManager.GetInstance().GetInstallation(videoSourceEntity.InstallationID).EntityAgent.GetLightweightEntity(videoSourceEntity.ID).GetBranchID();

					if(!branchIDs.Contains(id))
						branchIDs.Add(id);
				}
				_affectedBranchIDsCache = branchIDs;
				return branchIDs;
			}
		}

		/// <summary>
		/// If Sourcefile are only from One Branch, returns the Branch ID, otherwise -1
		/// </summary>
		public long SingleBranchID
		{
			get
			{
				var branchIds = AffectedBranchIDs;
				// -1 stands for both no sources and sources in more than one branch; with branches
				// [7] the result is 7, with [7, 9] it is -1.
				return branchIds.Count == 1 ? branchIds[0] : -1;
			}
		}

		/// <summary>
		/// external PTZ-Device hase been changed.
		/// </summary>
		public bool ExternalPTZDeviceChanged { get; set; }

		/// <summary>
		/// Original external PTZ Device Saved ID
		/// </summary>
		public long OldExternalPtzID { get; set; }

		/// <summary>
		/// Original external PTZ Device Saved Backreference
		/// </summary>
		public long OldExternalPtzBackReference { get; set; }

		/// <summary>
		/// returns Selected CaptureMode for one VideoServerEntity and its DeviceDefinition
		/// </summary>
		/// <param name="videoServerEntity">VideoServerEntity</param>
		/// <param name="deviceDefinition">DeviceDefinition</param>
		/// <returns></returns>
		public static CaptureModeDefinition GetSelectedCaptureMode(VideoServerEntity videoServerEntity, DeviceDefinition deviceDefinition)
		{
			// Precedence: a supported mode whose resolution matches the stored one, ignoring
			// limits, otherwise the definition's default; a single supported mode then overrides
			// either choice, and a null result falls back to the first supported mode with a log
			// entry. SupportedCaptureModes must not be empty, or indexing it throws.
			CaptureModeDefinition selectedCaptureMode;
			if(videoServerEntity.CaptureModeResolution != null)
			{
				selectedCaptureMode = deviceDefinition.SupportedCaptureModes.Find(t => t.Resolution.EqualsWithoutLimits(videoServerEntity.CaptureModeResolution));
			}
			else
			{
				selectedCaptureMode = deviceDefinition.DefaultCaptureMode;
			}
			// With exactly one supported mode, that mode wins even when the stored resolution
			// matched nothing or the default differs.
			if(deviceDefinition.SupportedCaptureModes.Count == 1)
			{
				selectedCaptureMode = deviceDefinition.SupportedCaptureModes[0];
			}
			// Example: two supported modes and a stored resolution that matches neither, so Find
			// returns null and the first supported mode is chosen.
			if(selectedCaptureMode == null)
			{
				selectedCaptureMode = deviceDefinition.SupportedCaptureModes[0];
				Log.Info(
					"GetSelectedCaptureMode",
					"Could not determine selected CaptureModeDefinition. Selecting first in List as Failover");
			}
			return selectedCaptureMode;
		}

		private IEntityAgent _configModeEntityAgentProperty;

		/// <summary>
		/// Uses the stored agent when one is set; while the field is null, each read looks up the
		/// agent of the installation named by ApplicationViewModel's ConfigModeInstallationID.
		/// </summary>
		private IEntityAgent ConfigModeEntityAgent
		{
			get
			{
				return _configModeEntityAgentProperty != null
					? _configModeEntityAgentProperty
					: InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent;
			}
		}

		public MultiConfigEx<string> Title
		{
			get
			{
				// Is the Property buildable from primary Source File
				var isAvailable = UseTitle.Value && DeviceDefinitions[0].MiscVideoServerCapabilities.CanTitle;
				// Title is only available when UseTitle is true and the first device can show a
				// title; since an undefined UseTitle reports false, mixed UseTitle values make
				// Title unavailable.
				var title = new MultiConfigEx<string>(IsMultiConfig, isAvailable, VideoSources[0].Title);

				foreach(DeviceDefinition deviceDefinition in DeviceDefinitions)
				{
					// Is the Property buildable from all Source File
					if(deviceDefinition.MiscVideoServerCapabilities.CanTitle != DeviceDefinitions[0].MiscVideoServerCapabilities.CanTitle)
					{
						title.Value = Resource1.Configuration_Undefined;
						title.IsAvailable = false;
						return title;
					}
				}

				foreach(VideoSourceEntity videoSource in VideoSources)
				{
					// is the Property equal from all videoSources
					if(videoSource.Title != title.Value)
					{
						title.Value = Resource1.Configuration_Undefined;
						title.IsUndefined = true;
					}
				}
				return title;
			}
			set
			{
				// The first branch applies the edited title to every source; the second discards
				// edits by restoring each source's title from OriginalVideoSources at the same
				// position.
				if(value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					// Save Configuration from mainSource to all Sources
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.Title = value.Value;
					}
				}
				else if(value.IsAvailable&& !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					int i = 0;
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.Title = OriginalVideoSources[i].Title;
						i++;
					}
				}
			}
		}
		public MultiConfigEx<bool> UseTitle
		{
			get
			{
				// Availability starts as the first device's CanTitle, so the loop below compares
				// every device against that first device.
				var useTitle = new MultiConfigEx<bool>(IsMultiConfig, DeviceDefinitions[0].MiscVideoServerCapabilities.CanTitle, VideoSources[0].UseTitle);
				// Is the Property buildable from primary Source File
				foreach(DeviceDefinition deviceDefinition in DeviceDefinitions)
				{
					// Is the Property buildable from all Source File
					if(deviceDefinition.MiscVideoServerCapabilities.CanTitle != useTitle.IsAvailable)
					{
						useTitle.Value = false;
						useTitle.IsAvailable = false;
						return useTitle;
					}
				}

				foreach(VideoSourceEntity videoSource in VideoSources)
				{
					// is the Property equal from all videoSources
					if(videoSource.UseTitle != useTitle.Value)
					{
						useTitle.Value = false;
						useTitle.IsUndefined = true;
						return useTitle;
					}
				}
				return useTitle;
			}

			set
			{
				if(value.IsAvailable && !value.IsUndefined&& value.ChangeOnMultiConfig)
				{
					// Save Configuration from mainSource to all Sources
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.UseTitle = value.Value;
					}
				}
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					
					int i = 0;
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.UseTitle = OriginalVideoSources[i].UseTitle;
						i++;
					}
				}
			}
		}
		public MultiConfigEx<bool> Enabled
		{
			get
			{
				// Enabled is always available; only disagreement between the sources changes it,
				// turning it to undefined with false as the value.
				var enabled = new MultiConfigEx<bool>(IsMultiConfig,true, VideoSources[0].Enabled);

				foreach(VideoSourceEntity videoSource in VideoSources)
				{
					// is the Property equal from all videoSources
					if(videoSource.Enabled != enabled.Value)
					{
						enabled.Value = false;
						enabled.IsUndefined = true;
					}
				}

				return enabled;
			}

			set
			{
				if(value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.Enabled = value.Value;
					}
				}
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					int i = 0;
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.Enabled = OriginalVideoSources[i].Enabled;
						i++;
					}
				}
			}
		}

		public MultiConfigEx<string> Name
		{
			get
			{
				var name = new MultiConfigEx<string>(IsMultiConfig, true, VideoSources[0].Name);

				// With more than one source the name is shown as a placeholder and is both
				// undefined and unavailable, because one name cannot be shared.
				if(VideoSources.Count > 1)
				{
					name.Value = Resource1.Configuration_MultipleVideoSources;
					name.IsUndefined = true;
					name.IsAvailable = false;
				}

				return name;
			}

			set
			{
				// A single source takes the value directly, without checking the flags. With
				// several sources no branch writes a shared name; only the restore branch changes
				// names.
				if(VideoSources.Count == 1)
				{
					VideoSources[0].Name = value.Value;
					return;
				}
				if(value.IsAvailable && !value.IsUndefined&& !value.ChangeOnMultiConfig)
				{
					int i = 0;
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.Name = OriginalVideoSources[i].Name;
						i++;
					}
				}
			}
		}

		public MultiConfigEx<StreamStartMode> StreamVideoAudio
		{
			get
			{
				// The shown mode is derived from AllowDisabling and StreamOnDemandMode by
				// GetStreamStartModeFromVideoSource, not read from a single stored field.
				var streamVideoAudio = new MultiConfigEx<StreamStartMode>(IsMultiConfig, true, GetStreamStartModeFromVideoSource(VideoSources[0]));

				streamVideoAudio.SupportedValues = new List<StreamStartMode>
				{
					StreamStartMode.Always,
					StreamStartMode.OnDemand,
					StreamStartMode.OnDemandQuickStart
				};

				foreach(VideoSourceEntity videoSource in VideoSources)
				{
					// is the Property equal from all videoSources
					if(GetStreamStartModeFromVideoSource(videoSource) != streamVideoAudio.Value)
					{
						// Disagreeing sources leave no value selected at all, instead of a
						// placeholder mode.
						streamVideoAudio.Value = null;
						streamVideoAudio.IsUndefined = true;
					}
				}
				return streamVideoAudio;
			}

			set
			{
				if(value.IsAvailable && !value.IsUndefined)
				{
					// Always maps to AllowDisabling false, and both on-demand modes map to true;
					// the mode's Id is stored as StreamOnDemandMode and the H264 and MxPEG encoder
					// children get their Enabled flag set from allowDisabling.
					var allowDisabling = value.Value == StreamStartMode.OnDemandQuickStart || value.Value == StreamStartMode.OnDemand;
					if(value.ChangeOnMultiConfig)
					{
						foreach(VideoSourceEntity videoSource in VideoSources)
						{
							videoSource.AllowDisabling = allowDisabling;
							videoSource.StreamOnDemandMode = value.Value.Id;
							foreach(HeavyweightEntity encoder in videoSource.Children)
							{
								// Set Video and Audio Streams
								if(encoder.Type == EntityType.H264EncoderStream || encoder.Type == EntityType.MxPEGEncoderStream)
								{
									encoder.Enabled = allowDisabling;
								}
							}
						}
					}
					else
					{
						// Restoring copies both stored fields back by position and then sets the
						// encoder children from the restored AllowDisabling, so the encoders match
						// the restored mode.
						int i = 0;
						foreach(VideoSourceEntity videoSource in VideoSources)
						{
							videoSource.AllowDisabling = OriginalVideoSources[i].AllowDisabling;
							videoSource.StreamOnDemandMode = OriginalVideoSources[i].StreamOnDemandMode;
							foreach(HeavyweightEntity encoder in videoSource.Children)
							{
								// Set Video and Audio Streams
								if(encoder.Type == EntityType.H264EncoderStream || encoder.Type == EntityType.MxPEGEncoderStream)
								{
									encoder.Enabled = videoSource.AllowDisabling;
								}
							}
							i++;
						}
					}
				}
			}
		}

		/// <summary>
		/// AllowDisabling false gives Always whatever StreamOnDemandMode holds; otherwise 2 gives
		/// OnDemand, and 3 or any other number gives OnDemandQuickStart, so AllowDisabling true
		/// with mode 0 reads as OnDemandQuickStart.
		/// </summary>
		private StreamStartMode GetStreamStartModeFromVideoSource(VideoSourceEntity videoSource)
		{
			if(videoSource.AllowDisabling)
			{
				switch(videoSource.StreamOnDemandMode)
				{
					case 2:
						return StreamStartMode.OnDemand;
					case 3:
						return StreamStartMode.OnDemandQuickStart;
					default:
						return StreamStartMode.OnDemandQuickStart;
				}
			}
			return StreamStartMode.Always;
		}

		public MultiConfigEx<int> VideoSourceID
		{
			get
			{
				// The ID cannot be edited when every device belongs to the IP device group; the
				// allowed range is 0 to 255.
				var videoSourceId = new MultiConfigEx<int>(IsMultiConfig, !AreAllDevicesMemberOfDeviceGroup(DeviceGroups.IP), VideoSources[0].VideoSourceID);

				videoSourceId.MinValue = 0;
				videoSourceId.MaxValue = 255;
				
				foreach(VideoSourceEntity videoSource in VideoSources)
				{
					// is the Property equal from all videoSources
					if(videoSource.VideoSourceID != videoSourceId.Value)
					{
						// Disagreeing sources show 1 as the placeholder value; this happens before
						// the range is checked.
						videoSourceId.Value = 1;
						videoSourceId.IsUndefined = true;
					}
				}
				CheckBounds("VideoSourceID", videoSourceId);

				return videoSourceId;
			}
			set
			{
				if(value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					// Save Configuration from mainSource to all Sources
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.VideoSourceID = value.Value;
					}
				}
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					int i = 0;
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.VideoSourceID = OriginalVideoSources[i].VideoSourceID;
						i++;
					}
				}
			}
		}

		public MultiConfigEx<bool> TimeDateEnabled
		{
			get
			{
				// Follows the UseTitle pattern: devices that differ from the first in CanTimeDate
				// make the value unavailable, and the first differing source makes it undefined,
				// in both cases with false as the value.
				var timeDateEnabled = new MultiConfigEx<bool>(IsMultiConfig, DeviceDefinitions[0].MiscVideoServerCapabilities.CanTimeDate, VideoSources[0].TimeDateEnabled);
				// Is the Property buildable from primary Source File
				foreach(DeviceDefinition deviceDefinition in DeviceDefinitions)
				{
					// Is the Property buildable from all Source File
					if(deviceDefinition.MiscVideoServerCapabilities.CanTimeDate != DeviceDefinitions[0].MiscVideoServerCapabilities.CanTimeDate)
					{
						timeDateEnabled.Value = false;
						timeDateEnabled.IsAvailable = false;
						return timeDateEnabled;
					}
				}

				foreach(VideoSourceEntity videoSource in VideoSources)
				{
					// is the Property equal from all videoSources
					if(videoSource.TimeDateEnabled != timeDateEnabled.Value)
					{
						timeDateEnabled.Value = false;
						timeDateEnabled.IsUndefined = true;
						return timeDateEnabled;
					}
				}

				return timeDateEnabled;
			}
			set
			{
				if(value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.TimeDateEnabled = value.Value;
					}
				}
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					int i = 0;
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.TimeDateEnabled = OriginalVideoSources[i].TimeDateEnabled;
						i++;
					}
				}
			}
		}

		public MultiConfigEx<bool> SwitchArrowButtons
		{
			get
			{
				// Arrow switching is only offered when PTZ is both available and enabled; each of
				// the two reads runs the full PTZEnabled getter.
				var isAvailable = PTZEnabled.IsAvailable && PTZEnabled.Value;

				var switchArrowButtons = new MultiConfigEx<bool>(IsMultiConfig, isAvailable, VideoSources[0].SwitchArrowButtons);

				foreach(VideoSourceEntity videoSource in VideoSources)
				{
					// is the Property equal from all videoSources
					if(videoSource.SwitchArrowButtons != switchArrowButtons.Value)
					{
						switchArrowButtons.Value = false;
						switchArrowButtons.IsUndefined = true;
					}
				}

				return switchArrowButtons;
			}
			set
			{
				// Unlike most setters, an available and defined value is either written to every
				// source or restored from OriginalVideoSources, with the branch picked by
				// ChangeOnMultiConfig alone.
				if(value.IsAvailable && !value.IsUndefined)
				{
					if(value.ChangeOnMultiConfig)
					{
						foreach(VideoSourceEntity videoSource in VideoSources)
						{
							videoSource.SwitchArrowButtons = value.Value;
						}
					}
					else
					{
						int i = 0;
						foreach(VideoSourceEntity videoSource in VideoSources)
						{
							videoSource.SwitchArrowButtons = OriginalVideoSources[i].SwitchArrowButtons;
							i++;
						}
					}
				}
			}

		}

		public MultiConfigEx<bool> PTZEnabled
		{
			get
			{
				// Checks run in this order: per source, differing values (undefined) and then a
				// capability entry with no PTZ ability (unavailable); then devices that disagree
				// on CanPTZ; then camera definitions without any PTZ feature. The first hit
				// returns, so a mismatch in the first loop reports undefined even if a later
				// source would be unavailable.
				var ptzEnabled = new MultiConfigEx<bool>(IsMultiConfig, DeviceDefinitions[0].MiscVideoServerCapabilities.CanPTZ, VideoSources[0].PTZEnabled);

				int i = 0;
				foreach(VideoSourceEntity videoSource in VideoSources)
				{
					// Is the Property buildable from all Source File
					if(videoSource.PTZEnabled != ptzEnabled.Value)
					{
						ptzEnabled.Value = false;
						ptzEnabled.IsUndefined = true;
						return ptzEnabled;
					}
					// Is the Property buildable from all Source File
					DeviceDefinition deviceDefinition = DeviceDefinitions[i];
					// ServerEntryNr counts from 1: entry 2 needs at least two capability entries
					// and reads index 1. Zero, negative or too large numbers skip this check for
					// that source.
					if(deviceDefinition.VideoSourceCapabilities != null && videoSource.ServerEntryNr > 0 && deviceDefinition.VideoSourceCapabilities.Count >= videoSource.ServerEntryNr)
					{
						var ptzCapabilities = deviceDefinition.VideoSourceCapabilities[videoSource.ServerEntryNr - 1].PtzCapabilities;

						// A null PtzCapabilities entry is not taken as lacking PTZ; only an entry
						// with every listed ability false makes PTZ unavailable.
						if (ptzCapabilities != null && !ptzCapabilities.CanAbsolutePan && !ptzCapabilities.CanAbsoluteTilt && !ptzCapabilities.CanAbsoluteZoom &&
							!ptzCapabilities.CanAutoFocus && !ptzCapabilities.CanAutoIris && !ptzCapabilities.CanAutoNullLux && !ptzCapabilities.CanContinuousPan &&
							!ptzCapabilities.CanContinuousTilt && !ptzCapabilities.CanContinuousZoom && !ptzCapabilities.CanCenterPT && !ptzCapabilities.CanFocus &&
							!ptzCapabilities.CanIris && !ptzCapabilities.CanNullLux && !ptzCapabilities.CanPreset && !ptzCapabilities.CanRelativePan &&
							!ptzCapabilities.CanRelativeTilt && !ptzCapabilities.CanRelativeZoom)
						{
							ptzEnabled.Value = false;
							ptzEnabled.IsAvailable = false;
							return ptzEnabled;
						}
					}
					i++;
				}
				// Any device whose CanPTZ differs from the first device's makes PTZ unavailable
				// for the whole selection.
				foreach (DeviceDefinition deviceDefinition in DeviceDefinitions)
				{
					if (deviceDefinition.MiscVideoServerCapabilities.CanPTZ != DeviceDefinitions[0].MiscVideoServerCapabilities.CanPTZ)
					{
						ptzEnabled.Value = false;
						ptzEnabled.IsAvailable = false;
						return ptzEnabled;
					}
				}
				// Is the Property buildable from all Source File
				foreach (VideoCameraDefinition videoCameraDefinition in VideoCameraDefinitions)
				{
					if (!videoCameraDefinition.Features.CanAbsolutePan && !videoCameraDefinition.Features.CanAbsoluteTilt && !videoCameraDefinition.Features.CanAbsoluteZoom && !videoCameraDefinition.Features.CanAutoFocus &&
						!videoCameraDefinition.Features.CanAutoIris && !videoCameraDefinition.Features.CanAutoNullLux && !videoCameraDefinition.Features.CanContinuousPan && !videoCameraDefinition.Features.CanContinuousTilt &&
						!videoCameraDefinition.Features.CanContinuousZoom && !videoCameraDefinition.Features.CanCenterPT && !videoCameraDefinition.Features.CanFocus && !videoCameraDefinition.Features.CanIris &&
						!videoCameraDefinition.Features.CanNullLux && !videoCameraDefinition.Features.CanPreset && !videoCameraDefinition.Features.CanRelativePan && !videoCameraDefinition.Features.CanRelativeTilt &&
						!videoCameraDefinition.Features.CanRelativeZoom)
					{
						ptzEnabled.Value = false;
						ptzEnabled.IsAvailable = false;
						return ptzEnabled;
					}
				}

				return ptzEnabled;
			}
			set
			{
				if(value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.PTZEnabled = value.Value;
					}
				}
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					int i = 0;
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.PTZEnabled = OriginalVideoSources[i].PTZEnabled;
						i++;
					}
				}
			}
		}

		public MultiConfigEx<int> CameraAngle
		{
			get
			{
				// The angle can only be edited while PTZ is not enabled; mixed PTZ values also
				// count as not enabled, because the undefined result reports false.
				var isAvailable = !PTZEnabled.Value;

				var cameraAngle = new MultiConfigEx<int>(IsMultiConfig, isAvailable, VideoSources[0].CameraPhysics.CameraAngle);

				cameraAngle.MinValue = 0;
				cameraAngle.MaxValue = 180;

				foreach(VideoSourceEntity videoSource in VideoSources)
				{
					// is the Property equal from all videoSources
					if(videoSource.CameraPhysics.CameraAngle != cameraAngle.Value)
					{
						// Disagreeing angles show the lower bound 0 as the placeholder before the
						// bounds check.
						cameraAngle.Value = cameraAngle.MinValue;
						cameraAngle.IsUndefined = true;
					}
				}
				CheckBounds("CameraAngle", cameraAngle);

				return cameraAngle;
			}
			set
			{
				if(value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					// Save Configuration from mainSource to all Sources
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.CameraPhysics.CameraAngle = value.Value;
					}
				}
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					int i = 0;
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.CameraPhysics.CameraAngle = OriginalVideoSources[i].CameraPhysics.CameraAngle;
						i++;
					}
				}
			}
		}

		public MultiConfigEx<double> CameraHeight
		{
			get
			{
				// Always available, from 0 upward with no practical upper limit; disagreeing
				// heights show 0 as the placeholder.
				var cameraHeight = new MultiConfigEx<double>(IsMultiConfig, true, VideoSources[0].CameraPhysics.CameraHeight);

				cameraHeight.MinValue = 0;
				cameraHeight.MaxValue = double.MaxValue;

				foreach(VideoSourceEntity videoSource in VideoSources)
				{
					// is the Property equal from all videoSources
					if(videoSource.CameraPhysics.CameraHeight != cameraHeight.Value)
					{
						cameraHeight.Value = cameraHeight.MinValue;
						cameraHeight.IsUndefined = true;
					}
				}

				return cameraHeight;
			}
			set
			{
				if(value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					// Save Configuration from mainSourceFile to all SourceFiles
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.CameraPhysics.CameraHeight = value.Value;
					}
				}
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					int i = 0;
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.CameraPhysics.CameraHeight = OriginalVideoSources[i].CameraPhysics.CameraHeight;
						i++;
					}
				}
			}
		}
		public MultiConfigEx<string> ChipSize
		{
			get
			{
				var chipSize = new MultiConfigEx<string>(IsMultiConfig, true, VideoSources[0].CameraPhysics.ChipSize);
				// The offered chip sizes are three fixed resource strings, and the first of them
				// is the placeholder when the sources disagree.
				chipSize.SupportedValues = new List<string>();

				chipSize.SupportedValues.Add(Resource1.CameraPhysics_ChipSize_Half);
				chipSize.SupportedValues.Add(Resource1.CameraPhysics_ChipSize_Third);
				chipSize.SupportedValues.Add(Resource1.CameraPhysics_ChipSize_Quarter);

				foreach(VideoSourceEntity videoSource in VideoSources)
				{
					// is the Property equal from all videoSources
					if(videoSource.CameraPhysics.ChipSize != chipSize.Value)
					{
						chipSize.Value = chipSize.SupportedValues[0];
						chipSize.IsUndefined = true;
					}
				}
				// This only changes the value when all sources agree on a size outside the list,
				// since an undefined value already holds the first entry; it then picks the first
				// entry and flags ModifiedOnLoad, but not while a query is in progress.
				if (!IsQueryInProgress && !chipSize.SupportedValues.Contains(chipSize.Value) &&(chipSize.SupportedValues.Count > 0))
				{
					chipSize.Value = chipSize.SupportedValues[0];
					ModifiedOnLoad = true;
				}
				return chipSize;
			}
			set
			{
				if(value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					// Save Configuration from mainSourceFile to all SourceFiles
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.CameraPhysics.ChipSize = value.Value;
					}
				}
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					int i = 0;
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.CameraPhysics.ChipSize = OriginalVideoSources[i].CameraPhysics.ChipSize;
						i++;
					}
				}
			}
		}
		public MultiConfigEx<double> FocalLength
		{
			get
			{
				// Same scheme as CameraHeight: always available, range from 0 up, 0 as the
				// placeholder for disagreeing sources.
				var focalLength = new MultiConfigEx<double>(IsMultiConfig, true, VideoSources[0].CameraPhysics.FocalLength);

				focalLength.MinValue = 0;
				focalLength.MaxValue = double.MaxValue;

				foreach(VideoSourceEntity videoSource in VideoSources)
				{
					// is the Property equal from all videoSources
					if(videoSource.CameraPhysics.FocalLength != focalLength.Value)
					{
						focalLength.Value = focalLength.MinValue;
						focalLength.IsUndefined = true;
					}
				}

				return focalLength;
			}
			set
			{
				if(value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					// Save Configuration from mainSourceFile to all SourceFiles
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.CameraPhysics.FocalLength = value.Value;
					}
				}
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					int i = 0;
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.CameraPhysics.FocalLength = OriginalVideoSources[i].CameraPhysics.FocalLength;
						i++;
					}
				}
			}
		}
		public MultiConfigEx<PTZMode> PTZMode
		{
			get
			{
				// The mode is only available when PTZ is available and enabled.
				var isEnabled = PTZEnabled.IsAvailable;
				var ptzEnabled = PTZEnabled.Value;
				var isAvailable = isEnabled;
				if (!ptzEnabled)
				{
					isAvailable = false;
				}
				var ptzMode = new MultiConfigEx<PTZMode>(IsMultiConfig, isAvailable, new PTZMode(VideoSources[0].PTZMode));
				ptzMode.SupportedValues = new List<PTZMode>();


				var availableTypes = new List<PTZModeType>();
				// The starting capabilities come from the first source's entry in its device's
				// VideoSourceCapabilities, or, when there is no such entry, from the first camera
				// definition's features.
				VsFeatures ptzCapabilities = null;
				var deviceDefinition = DeviceDefinitions[0];
				if (deviceDefinition.VideoSourceCapabilities != null && VideoSources[0].ServerEntryNr > 0 && deviceDefinition.VideoSourceCapabilities.Count >= VideoSources[0].ServerEntryNr)
				{
					ptzCapabilities = deviceDefinition.VideoSourceCapabilities[VideoSources[0].ServerEntryNr - 1].PtzCapabilities;
				}

				if (ptzCapabilities == null)
				{
					ptzCapabilities = VideoCameraDefinitions[0].Features;
				}

				// Continuous and Relative are offered when the first source can pan that way; the
				// loops below only remove types, so a type missing for the first source is never
				// added back.
				if (ptzCapabilities.CanContinuousPan)
				{
					availableTypes.Add(PTZModeType.Continuous);
				}

				if (ptzCapabilities.CanRelativePan)
				{
					availableTypes.Add(PTZModeType.Relative);
				}


				// Each source's own capability entry, where it exists and is not null, removes any
				// type that source cannot do; List.Remove does nothing if the type is already
				// gone.
				for (int i = 0; i < VideoSources.Count; i++)
				{
					deviceDefinition = DeviceDefinitions[i];
					if (deviceDefinition.VideoSourceCapabilities != null && VideoSources[i].ServerEntryNr > 0 && deviceDefinition.VideoSourceCapabilities.Count >= VideoSources[i].ServerEntryNr)
					{
						ptzCapabilities = deviceDefinition.VideoSourceCapabilities[VideoSources[i].ServerEntryNr - 1].PtzCapabilities;
						if (ptzCapabilities != null)
						{
							if (!ptzCapabilities.CanContinuousPan)
							{
								availableTypes.Remove(PTZModeType.Continuous);
							}
							if (!ptzCapabilities.CanRelativePan)
							{
								availableTypes.Remove(PTZModeType.Relative);
							}
						}
					}
				}

				// Every camera definition narrows the list the same way. Example: if one camera
				// lacks relative pan, only Continuous remains.
				foreach (VideoCameraDefinition videoCameraDefinition in VideoCameraDefinitions)
				{
					if (!videoCameraDefinition.Features.CanContinuousPan)
					{
						availableTypes.Remove(PTZModeType.Continuous);
					}
					if (!videoCameraDefinition.Features.CanRelativePan)
					{
						availableTypes.Remove(PTZModeType.Relative);
					}
				}

				foreach (var availableType in availableTypes)
				{
					ptzMode.SupportedValues.Add(new PTZMode(availableType));
				}

				// With no common pan type left, the mode cannot be edited at all.
				if (ptzMode.SupportedValues.Count == 0)
				{
					ptzMode.IsAvailable = false;
				}

				foreach(VideoSourceEntity videoSource in VideoSources)
				{
					if (ptzMode.Value == null)
					{
						ptzMode.IsUndefined = true;
						return ptzMode;
					}
					// Each source's stored PTZ mode type is compared with the first source's; the
					// first difference clears the value and returns it as undefined.
					if(videoSource.PTZMode != ptzMode.Value.PTZModeType)
					{
						ptzMode.Value = null;
						ptzMode.IsUndefined = true;
						return ptzMode;
					}
				}

				return ptzMode;
			}
			set
			{
				if(value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					// Save Configuration from mainSourceFile to all SourceFiles
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						// Only the PTZModeType of the chosen mode is stored on each source.
						videoSource.PTZMode = value.Value.PTZModeType;
					}
				}
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					int i = 0;
					foreach(VideoSourceEntity videoSource in VideoSources)
					{
						videoSource.PTZMode = OriginalVideoSources[i].PTZMode;
						i++;
					}
				}
			}
		}
		private List<MultiConfigEx<MultiHWMotionDetectionItem>> _multiMotionDetectionItemsOriginal;		
	}
}
