/*
 * Exposes the dewarping settings (type, orientation, lens) and the inactivity and network-failure
 * settings for a group of video sources configured together. Each getter builds a MultiConfigEx
 * from the first entry of VideoSources. The dewarping getters pick the offered choices from that
 * source's dewarping manufacturer or type, and the failure-action getters mark the value undefined
 * when the sources disagree. Each setter writes the chosen value to every source when
 * ChangeOnMultiConfig is set; otherwise it copies each source's value back from
 * OriginalVideoSources at the same index. The type and orientation getters depend on
 * DewarpingEnabled, and the lens setter is what turns dewarping on or off.
 */
namespace SolneDor.ConfigurationUI.ViewModels.Video
{
	#region Using Directives

	using global::System;
	using global::System.Collections.Generic;

	using SolneDor.Base;
	using SolneDor.BusinessLogic;
	using SolneDor.BusinessLogic.HeavyweightEntities;

	using SolneDor.TextResources;

	using DewarpingTypes = SolneDor.BusinessLogic.HeavyweightEntities.DewarpingType;
	using DewarpingOrientations = SolneDor.BusinessLogic.HeavyweightEntities.DewarpingOrientation;

	#endregion

	public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, IMultiVideoSourceConfiguration
	{
		#region Dewarping
		/// <summary>
		/// Dewarping type for all sources, with the types valid for the first source's dewarping
		/// manufacturer as supported values.
		/// </summary>
		public MultiConfigEx<DewarpingTypeElement> DewarpingType
		{
			get
			{
				// DewarpingEnabled is read once and both its availability and its value are
				// required, so a disabled dewarping yields a value with no supported choices.
				var check = DewarpingEnabled;
				var enabled = check.IsAvailable && check.Value;

				// The current value is seeded from the first source only, and the second argument
				// carries the enabled state.
				MultiConfigEx<DewarpingTypeElement> returnvalue = new MultiConfigEx<DewarpingTypeElement>(IsMultiConfig, enabled, new DewarpingTypeElement(VideoSources[0].Dewarping.DewarpingType));
				returnvalue.SupportedValues = new List<DewarpingTypeElement>();
				if (enabled)
				{
                    // Grandeye is matched on either the dewarping manufacturer or the camera
                    // definition's manufacturer; every other branch looks only at the dewarping
                    // manufacturer.
                    if (VideoSources[0].Dewarping.Manufacturer == "Grandeye" || VideoCameraDefinitions[0].Manufacturer == "Grandeye")
                    {
                        returnvalue.SupportedValues.Add(new DewarpingTypeElement(DewarpingTypes.GrandeyeOpenMP));
                        returnvalue.SupportedValues.Add(new DewarpingTypeElement(DewarpingTypes.GrandeyePtz));
                    }
					else if (VideoSources[0].Dewarping.Manufacturer == "Vivotek")
					{
                        // Because && binds tighter than ||, the null check guards only the
                        // capture-mode part: a source in the FishEyeViVoTek group qualifies
                        // without any capture mode, and otherwise the display resolution must
                        // contain "Fisheye".
                        if (this.DeviceDefinitions[0].IsMemberOfDeviceGroup(DeviceGroups.FishEyeViVoTek) || VideoServers[0].CaptureModeResolution != null && VideoServers[0].CaptureModeResolution.DisplayResolution.Contains("Fisheye"))
						{
							returnvalue.SupportedValues.Add( new DewarpingTypeElement( DewarpingTypes.VivotekCenterAndPanorama));
							returnvalue.SupportedValues.Add( new DewarpingTypeElement( DewarpingTypes.VivotekDualPanorama));
						}
                        else
						{
							// A non-fisheye Vivotek source makes the setting unavailable and
							// returns early with an empty list, skipping the fallback to the first
							// supported value below.
							returnvalue.IsAvailable = false;
							return returnvalue;
						}
					}
					else if (VideoSources[0].Dewarping.Manufacturer == "D-Link")
					{
						returnvalue.SupportedValues.Add( new DewarpingTypeElement( DewarpingTypes.DlinkOndeskWallCeiling));
						returnvalue.SupportedValues.Add(new DewarpingTypeElement(DewarpingTypes.DlinkCenterAndPanorama));
						returnvalue.SupportedValues.Add( new DewarpingTypeElement( DewarpingTypes.SentryCeiling));
						returnvalue.SupportedValues.Add(new DewarpingTypeElement(DewarpingTypes.DlinkSingleViewMode));
					}
					else if (VideoSources[0].Dewarping.Manufacturer == "Sentry360")
					{
						returnvalue.SupportedValues.Add( new DewarpingTypeElement( DewarpingTypes.Sentry360_Single));
						returnvalue.SupportedValues.Add( new DewarpingTypeElement( DewarpingTypes.Sentry360_AllViews));
					}
					else if (VideoSources[0].Dewarping.Manufacturer == "Samsung")
					{
						returnvalue.SupportedValues.Add( new DewarpingTypeElement( DewarpingTypes.SamsungPanoramaDewarpingMode));
						returnvalue.SupportedValues.Add( new DewarpingTypeElement( DewarpingTypes.SamsungQuadViewMode));
					}
					else if (VideoSources[0].Dewarping.Manufacturer == "Axis")
					{
						returnvalue.SupportedValues.Add(new DewarpingTypeElement(DewarpingTypes.AxisPanorama));
					}
					else if (VideoSources[0].Dewarping.Manufacturer == "Bosch/VCS")
					{
						returnvalue.SupportedValues.Add(new DewarpingTypeElement(DewarpingTypes.SDKVCSFisheye));
						returnvalue.SupportedValues.Add(new DewarpingTypeElement(DewarpingTypes.SDKVCSPanorama));
					}
					else
					{
						// Any manufacturer not matched above falls back to the ImmerVision types.
						returnvalue.SupportedValues.Add( new DewarpingTypeElement( DewarpingTypes.ImmerVisionOpenMP));
						returnvalue.SupportedValues.Add( new DewarpingTypeElement( DewarpingTypes.ImmerVisionPTZ));
					}

                    // List.Contains uses Equals, so this depends on how DewarpingTypeElement
                    // compares. For example, a Samsung source storing AxisPanorama is shown as
                    // SamsungPanoramaDewarpingMode. The substitution reaches the sources only if
                    // the value is later passed to the setter.
                    if (returnvalue.SupportedValues.Contains(returnvalue.Value) == false)
                    {
                        returnvalue.Value = returnvalue.SupportedValues[0];
                    }
				}
				return returnvalue;
			}
			set
			{
				// An unavailable or undefined value leaves every source untouched.
				if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					foreach (VideoSourceEntity entity in this.VideoSources)
					{
						entity.Dewarping.DewarpingType = value.Value.DewarpingType;
                    }
                }
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					// The index walks OriginalVideoSources in step with VideoSources, so that list
					// must hold at least as many entries, in the same order.
					int i=0;

					foreach (VideoSourceEntity entity in this.VideoSources)
					{
						entity.Dewarping.DewarpingType = this.OriginalVideoSources[i].Dewarping.DewarpingType;
						i++;
					}
				}
			}
		}

		/// <summary>
		/// Mounting orientation for all sources, built the same way as DewarpingType but with
		/// orientation lists per manufacturer.
		/// </summary>
		public MultiConfigEx<DewarpingOrientionElement> DewarpingOrientation
		{
			get
			{
				var check = DewarpingEnabled;
				var enabled = check.IsAvailable && check.Value;

				MultiConfigEx<DewarpingOrientionElement> returnvalue = new MultiConfigEx<DewarpingOrientionElement>(IsMultiConfig, enabled, new DewarpingOrientionElement(VideoSources[0].Dewarping.DewarpingOrientation));
				returnvalue.SupportedValues = new List<DewarpingOrientionElement>();
				if (enabled)
				{
                    if (VideoSources[0].Dewarping.Manufacturer == "Grandeye" || VideoCameraDefinitions[0].Manufacturer == "Grandeye")
                    {
                        returnvalue.SupportedValues.Add(new DewarpingOrientionElement(DewarpingOrientations.Grandeye_CeilingMount));
                        returnvalue.SupportedValues.Add(new DewarpingOrientionElement(DewarpingOrientations.Grandeye_WindowCling));
                        returnvalue.SupportedValues.Add(new DewarpingOrientionElement(DewarpingOrientations.Grandeye_WallMount));
                        returnvalue.SupportedValues.Add(new DewarpingOrientionElement(DewarpingOrientations.GrandeyeInvite_Desktop));
                    }
					else if (VideoSources[0].Dewarping.Manufacturer == "Vivotek")
					{
                        // Same Vivotek fisheye test as for the type: group membership, or a
                        // non-null capture mode whose display resolution contains "Fisheye".
                        if(this.DeviceDefinitions[0].IsMemberOfDeviceGroup(DeviceGroups.FishEyeViVoTek) || VideoServers[0].CaptureModeResolution != null && VideoServers[0].CaptureModeResolution.DisplayResolution.Contains("Fisheye"))
                        {
                            returnvalue.SupportedValues.Add( new DewarpingOrientionElement( DewarpingOrientations.VivotekCeilingMount));
                            returnvalue.SupportedValues.Add( new DewarpingOrientionElement( DewarpingOrientations.VivotekDesktop));
                            returnvalue.SupportedValues.Add( new DewarpingOrientionElement( DewarpingOrientations.VivotekWallMount));
                        }
                        else
						{
							// Non-fisheye Vivotek sources get an unavailable value with no
							// choices, and no fallback is applied.
							returnvalue.IsAvailable = false;
							return returnvalue;
						}
					}
					else if (VideoSources[0].Dewarping.Manufacturer == "D-Link")
					{
						returnvalue.SupportedValues.Add( new DewarpingOrientionElement( DewarpingOrientations.DlinkOndeskWall));
						returnvalue.SupportedValues.Add( new DewarpingOrientionElement( DewarpingOrientations.DlinkWallMount));
						returnvalue.SupportedValues.Add( new DewarpingOrientionElement( DewarpingOrientations.DlinkCeilingMount));
					}
					else if (VideoSources[0].Dewarping.Manufacturer == "Sentry360")
					{
						returnvalue.SupportedValues.Add( new DewarpingOrientionElement( DewarpingOrientations.Sentry360_CeilingMount));
						returnvalue.SupportedValues.Add( new DewarpingOrientionElement( DewarpingOrientations.Sentry360_WallMount));
					}
					else if (VideoSources[0].Dewarping.Manufacturer == "Samsung")
					{
						returnvalue.SupportedValues.Add(new DewarpingOrientionElement(DewarpingOrientations.SamsungCeilingMountNormal));
						returnvalue.SupportedValues.Add(new DewarpingOrientionElement(DewarpingOrientations.SamsungCeilingMountFlipped));
                        returnvalue.SupportedValues.Add(new DewarpingOrientionElement(DewarpingOrientations.SamsungWallMountTilted180));
					}
					else if (VideoSources[0].Dewarping.Manufacturer == "Axis")
					{
						returnvalue.SupportedValues.Add( new DewarpingOrientionElement( DewarpingOrientations.AxisCeilingMount));
						returnvalue.SupportedValues.Add( new DewarpingOrientionElement( DewarpingOrientations.AxisDesktop));
						returnvalue.SupportedValues.Add( new DewarpingOrientionElement( DewarpingOrientations.AxisWallMount));
					}
					else if (VideoSources[0].Dewarping.Manufacturer == "Bosch/VCS")
					{
						returnvalue.SupportedValues.Add(new DewarpingOrientionElement(DewarpingOrientations.VCSCeilingMount));
						returnvalue.SupportedValues.Add(new DewarpingOrientionElement(DewarpingOrientations.VCSDesktop));
						returnvalue.SupportedValues.Add(new DewarpingOrientionElement(DewarpingOrientations.VCSWallMount));
					}
					else
					{
						returnvalue.SupportedValues.Add( new DewarpingOrientionElement( DewarpingOrientations.ImmerVisionDesktop));
						returnvalue.SupportedValues.Add( new DewarpingOrientionElement( DewarpingOrientations.ImmerVisionWallMount));
						returnvalue.SupportedValues.Add( new DewarpingOrientionElement( DewarpingOrientations.ImmerVisionCeilingMount));
					}

                    // A stored orientation outside the list is replaced by the first entry. For
                    // example, a D-Link source storing AxisDesktop is shown as DlinkOndeskWall.
                    if (returnvalue.SupportedValues.Contains(returnvalue.Value) == false)
                    {
                        returnvalue.Value = returnvalue.SupportedValues[0];
                    }
				}
				return returnvalue;
			}
			set
			{
				// Same write rules as the type setter: apply to all sources, restore originals, or
				// do nothing when unavailable or undefined.
				if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					foreach (VideoSourceEntity entity in this.VideoSources)
					{
						entity.Dewarping.DewarpingOrientation = value.Value.DewarpingOrientation;
					}
				}
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					int i=0;

					foreach (VideoSourceEntity entity in this.VideoSources)
					{
						entity.Dewarping.DewarpingOrientation = this.OriginalVideoSources[i].Dewarping.DewarpingOrientation;
						i++;
					}
				}
			}
		}



		/// <summary>
		/// Lens choice, which also acts as the dewarping on/off switch: a lens with an empty
		/// manufacturer means no dewarping.
		/// </summary>
		public MultiConfigEx<DewarpingLense> DewarpingLense
		{
			get
			{
				var check = DewarpingEnabled;

				// Availability follows only DewarpingEnabled.IsAvailable, not its value, so a lens
				// can be picked while dewarping is off. The default is the "No" lens with an empty
				// manufacturer.
				MultiConfigEx<DewarpingLense> returnvalue = new MultiConfigEx<DewarpingLense>(IsMultiConfig, check.IsAvailable, new DewarpingLense("", Resource1.No, null));
				returnvalue.SupportedValues = new List<DewarpingLense>();
				if (check.IsAvailable)
				{
					// While this stays true, the ImmerVision and Bosch/VCS lenses are appended
					// after the manufacturer-specific ones.
					bool appendCommonLenses = true;
					if (VideoSources[0].Dewarping.Manufacturer == "Grandeye" || VideoCameraDefinitions[0].Manufacturer == "Grandeye")
					{
						// Grandeye and D-Link force their fisheye lens as the value whatever lens
						// is stored.
						returnvalue.Value = new DewarpingLense("Grandeye", "Fisheye", null);
						returnvalue.SupportedValues.Add(new DewarpingLense("Grandeye", "Fisheye", null));
					}
					else if (VideoSources[0].Dewarping.Manufacturer == "Vivotek")
					{
						if(this.DeviceDefinitions[0].IsMemberOfDeviceGroup(DeviceGroups.FishEyeViVoTek) || VideoServers[0].CaptureModeResolution != null && VideoServers[0].CaptureModeResolution.DisplayResolution.Contains("Fisheye"))
						{
							returnvalue.Value = new DewarpingLense("Vivotek", "Fisheye", null);
							returnvalue.SupportedValues.Add(new DewarpingLense("Vivotek", "Fisheye", null));
						}
                        else
						{
							// A non-fisheye Vivotek source offers only the "No" lens and
							// suppresses the common lenses, so dewarping can only be turned off.
							returnvalue.SupportedValues.Add( new DewarpingLense("", Resource1.No, null));
							returnvalue.Value = returnvalue.SupportedValues[0];
							appendCommonLenses = false;
						}
					}
					else if (VideoSources[0].Dewarping.Manufacturer == "D-Link")
					{
						returnvalue.Value = new DewarpingLense("D-Link", "Fisheye", null);
						returnvalue.SupportedValues.Add(new DewarpingLense("D-Link", "Fisheye", null));
					}
					else if (VideoSources[0].Dewarping.Manufacturer == "Sentry360")
					{
						// The stored lens is used only when the first source has dewarping
						// enabled; otherwise the "No" default remains.
						returnvalue.SupportedValues.Add( new DewarpingLense("", Resource1.No, null));
						returnvalue.SupportedValues.Add(new DewarpingLense("Sentry360", "Fisheye", null));
						if (VideoSources[0].Dewarping.Enabled)
						{
							returnvalue.Value = VideoSources[0].Dewarping.DewarpingLense;
						}
					}
					else if (VideoSources[0].Dewarping.Manufacturer == "Samsung" && this.AreAllDevicesMemberOfDeviceGroup(DeviceGroups.FishEyeSamsung) == false)
					{
						// Reached only when the manufacturer is Samsung and not every device is in
						// the FishEyeSamsung group; otherwise a Samsung source falls through to
						// the checks below. There is no "No" option here and no common lenses.
						returnvalue.SupportedValues.Add(new DewarpingLense("Samsung", "Fisheye", null));
						appendCommonLenses = false;
						if (VideoSources[0].Dewarping.Enabled)
						{
							returnvalue.Value = VideoSources[0].Dewarping.DewarpingLense;
						}
					}
					else if (((IEntityRepository)this.ConfigModeEntityAgent).IsEqualOrSubtypeOf( EntityType.VideoSourceAxisFisheye, VideoSources[0].Type) ||
							 ((IEntityRepository)this.ConfigModeEntityAgent).IsEqualOrSubtypeOf( EntityType.VideoSourceAxisFisheyePanorama, VideoSources[0].Type))
					{
						// Axis fisheye sources are recognised by entity type, including subtypes,
						// rather than by the manufacturer string.
						returnvalue.SupportedValues.Add( new DewarpingLense("", Resource1.No, null));
						returnvalue.SupportedValues.Add(new DewarpingLense("Axis", "Fisheye", null));
						if (VideoSources[0].Dewarping.Enabled)
						{
							returnvalue.Value = VideoSources[0].Dewarping.DewarpingLense;
						}
					}
					else if (VideoSources[0].Dewarping.Manufacturer == "Bosch/VCS")
					{
						returnvalue.SupportedValues.Add( new DewarpingLense("", Resource1.No, null));
						// Bosch/VCS offers "No" plus its three lenses, and the stored lens is used
						// when dewarping is enabled.
						GetBoschLenses(returnvalue);
						if (VideoSources[0].Dewarping.Enabled)
						{
							returnvalue.Value = VideoSources[0].Dewarping.DewarpingLense;
						}
					}
					else
					{
						returnvalue.SupportedValues.Add( new DewarpingLense("", Resource1.No, null));
						// Fallback for every other source: "No" followed by the ImmerVision
						// lenses.
						returnvalue.SupportedValues.AddRange(ImmerVisionLenses);
						// append the fisheye lenses of the other manufacturers on an Axis Q360x or Argos camera.
						if (((IEntityRepository)this.ConfigModeEntityAgent).IsEqualOrSubtypeOf(EntityType.VideoSourceAxisQ360x, VideoSources[0].Type)  ||
							((IEntityRepository)this.ConfigModeEntityAgent).IsEqualOrSubtypeOf(EntityType.VideoSourceAxisArgos400x400, VideoSources[0].Type))
						{
							// Q360x and Argos sources (or subtypes) can also use the fisheye
							// lenses of the other manufacturers listed here.
							returnvalue.SupportedValues.Add(new DewarpingLense("Axis", "Axis Fisheye", null));
							returnvalue.SupportedValues.Add(new DewarpingLense("Samsung", "Samsung Fisheye", null));
							returnvalue.SupportedValues.Add(new DewarpingLense("Sentry360", "Sentry360 Fisheye", null));
							returnvalue.SupportedValues.Add(new DewarpingLense("Vivotek", "Vivotek Fisheye", null));
							returnvalue.SupportedValues.Add(new DewarpingLense("Grandeye", "Grandeye Fisheye", null));
							if (VideoSources[0].Dewarping.Enabled)
							{
								returnvalue.Value = VideoSources[0].Dewarping.DewarpingLense;
							}
						}
						// An exact type comparison, so subtypes of VideoSourceSentry360_Ceiling360
						// do not get the extra Samsung lens.
						if (VideoSources[0].Type == EntityType.VideoSourceSentry360_Ceiling360)
						{
							returnvalue.SupportedValues.Add(new DewarpingLense("Samsung", "Fisheye", null));
						}
						// When dewarping is enabled without a stored lens manufacturer, the first
						// ImmerVision lens is chosen, which needs ImmerVisionLenses to be
						// non-empty. This check runs after the Q360x/Argos branch and decides the
						// final value.
						if (VideoSources[0].Dewarping.Enabled)
						{
							if (VideoSources[0].Dewarping.DewarpingLense.Manufacturer == string.Empty)
							{
								returnvalue.Value = ImmerVisionLenses[0];
							}
							else
							{
								returnvalue.Value = VideoSources[0].Dewarping.DewarpingLense;
							}
						}
					}
					if (appendCommonLenses)
					{
						returnvalue.SupportedValues.AddRange(ImmerVisionLenses);
						GetBoschLenses(returnvalue);
					}

					// The Count guard avoids indexing an empty list. A substituted lens sets
					// ModifiedOnLoad. For example, a Sentry360 source whose stored lens is in
					// neither list is shown with the "No" lens.
					if (returnvalue.SupportedValues.Contains(returnvalue.Value) == false && returnvalue.SupportedValues.Count > 0)
					{
						returnvalue.Value = returnvalue.SupportedValues[0];
						ModifiedOnLoad = true;
					}
				}
				return returnvalue;
			}
			set
			{
				// An empty manufacturer only clears Enabled and keeps the stored lens and
				// manufacturer. Any other lens enables dewarping and copies the lens's
				// manufacturer, which decides the branches the type and orientation getters take
				// on their next read.
				if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					foreach (VideoSourceEntity entity in this.VideoSources)
					{
						if (value.Value.Manufacturer == string.Empty)
						{
							entity.Dewarping.Enabled = false;
						}
						else
						{
							entity.Dewarping.Enabled = true;
							entity.Dewarping.DewarpingLense = value.Value;
							entity.Dewarping.Manufacturer = value.Value.Manufacturer;
						}
					}
				}
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					int i=0;

					foreach (VideoSourceEntity entity in this.VideoSources)
					{
						// Enabled, lens and manufacturer are restored together so they stay
						// consistent with the original source.
						entity.Dewarping.Enabled         = this.OriginalVideoSources[i].Dewarping.Enabled;
						entity.Dewarping.DewarpingLense  = this.OriginalVideoSources[i].Dewarping.DewarpingLense;
						entity.Dewarping.Manufacturer    = this.OriginalVideoSources[i].Dewarping.Manufacturer;

						i++;
					}
				}
			}
		}
		#endregion

		#region Coneiguration Impl
		/// <summary>
		/// Appends the three Bosch/VCS lenses to the given value's supported list without checking
		/// for entries already there.
		/// </summary>
		private static void GetBoschLenses(MultiConfigEx<DewarpingLense> returnvalue)
		{
			returnvalue.SupportedValues.Add(new DewarpingLense("Bosch/VCS", "Fisheye_5000", null));
			returnvalue.SupportedValues.Add(new DewarpingLense("Bosch/VCS", "Fisheye_7000_180", null));
			returnvalue.SupportedValues.Add(new DewarpingLense("Bosch/VCS", "Fisheye_7000_360", null));
		}

		/// <summary>
		/// Inactivity action shared by all sources, compared field by field against the first
		/// source's action.
		/// </summary>
		public MultiConfigEx<VsInactivityAction> InactivityAction
		{
			get
			{
				// Starts as available. The early undefined returns below keep it that way, and
				// only the path where all sources agree recomputes it.
				var returnvalue = new MultiConfigEx<VsInactivityAction>(IsMultiConfig, true, VideoSources[0].InactivityAction);

				foreach (VideoSourceEntity entity in this.VideoSources)
				{
					if (returnvalue.Value == null)
					{
						// A null action on the first source makes the whole value undefined, and
						// this is detected on the first iteration.
						returnvalue.IsUndefined = true;
						return returnvalue;
					}
					else if (entity.InactivityAction.ActionID     != returnvalue.Value.ActionID ||
						 entity.InactivityAction.Enabled      != returnvalue.Value.Enabled   ||
						 entity.InactivityAction.ServiceID    != returnvalue.Value.ServiceID ||
						 entity.InactivityAction.Timeout      != returnvalue.Value.Timeout )
					{
						// A source differing in ActionID, Enabled, ServiceID or Timeout clears the
						// value, so the UI shows it as mixed.
						returnvalue.Value       = null;
						returnvalue.IsUndefined = true;
						return returnvalue;
					}
				}
				// Available only when SingleInstallationID is not Guid.Empty and SingleBranchID is
				// not -1.
				returnvalue.IsAvailable = !((this.SingleInstallationID == Guid.Empty) || (this.SingleBranchID == -1));
				return returnvalue;
			}
			set
			{
				// The same action value is assigned to each source when changed; otherwise each
				// source gets back its original action by index.
				if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					foreach (VideoSourceEntity entity in this.VideoSources)
					{
						entity.InactivityAction = value.Value;
					}
				}
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					int i=0;

					foreach (VideoSourceEntity entity in this.VideoSources)
					{
						entity.InactivityAction = this.OriginalVideoSources[i].InactivityAction;
						i++;
					}
				}
			}
		}

		/// <summary>
		/// Network failure action shared by all sources, with the same comparison as
		/// InactivityAction plus a null check on each source.
		/// </summary>
		public MultiConfigEx<VsNetworkFailureAction> NetworkFailureAction
		{
			get
			{
				var returnvalue = new MultiConfigEx<VsNetworkFailureAction>(IsMultiConfig, true, VideoSources[0].NetworkFailureAction);

				foreach (VideoSourceEntity entity in this.VideoSources)
				{
					// A null network failure action on any source makes the whole value undefined.
					if (returnvalue.Value == null || entity.NetworkFailureAction == null)
					{
						returnvalue.Value       = null;
						returnvalue.IsUndefined = true;
						return returnvalue;
					}
					// Equality is judged on the same four fields as the inactivity action; other
					// fields of the action are not compared.
					if (entity.NetworkFailureAction.ActionID   != returnvalue.Value.ActionID ||
							entity.NetworkFailureAction.Enabled    != returnvalue.Value.Enabled   ||
							entity.NetworkFailureAction.ServiceID  != returnvalue.Value.ServiceID ||
							entity.NetworkFailureAction.Timeout    != returnvalue.Value.Timeout )
					{
						returnvalue.Value       = null;
						returnvalue.IsUndefined = true;
						return returnvalue;
					}
				}
				// Same availability rule as InactivityAction, applied only when all sources agree.
				returnvalue.IsAvailable = !((this.SingleInstallationID == Guid.Empty) || (this.SingleBranchID == -1));
				return returnvalue;
			}
			set
			{
				// Writes the chosen action to every source, or restores each from
				// OriginalVideoSources when ChangeOnMultiConfig is false.
				if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					foreach (VideoSourceEntity entity in this.VideoSources)
					{
						entity.NetworkFailureAction = value.Value;
					}
				}
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					int i=0;

					foreach (VideoSourceEntity entity in this.VideoSources)
					{
						entity.NetworkFailureAction = this.OriginalVideoSources[i].NetworkFailureAction;
						i++;
					}
				}
			}
		}

		/// <summary>
		/// Dead time for the network failure action, valid from 1000 up to long.MaxValue.
		/// </summary>
		public MultiConfigEx<long> NetworkFailureActionDeadTime
		{
			get
			{
				var returnvalue = new MultiConfigEx<long>(IsMultiConfig, true, VideoSources[0].NetworkFailureActionDeadtime);
				returnvalue.MinValue = 1000;
				returnvalue.MaxValue = long.MaxValue;
				foreach (VideoSourceEntity entity in this.VideoSources)
				{
					// Any source differing from the first gives an undefined value of 3600000. For
					// example, sources holding 5000 and 10000 report 3600000 with IsUndefined set.
					if (entity.NetworkFailureActionDeadtime != returnvalue.Value)
					{
						returnvalue.Value = 3600000;
						returnvalue.IsUndefined = true;
						return returnvalue;
					}
				}
				// Availability is evaluated only when all sources agree, by the same installation
				// and branch rule as the actions.
				returnvalue.IsAvailable = !((this.SingleInstallationID == Guid.Empty) || (this.SingleBranchID == -1));
				return returnvalue;
			}
			set
			{
				// An undefined value is never written, so the 3600000 placeholder reaches the
				// sources only after the user supplies a defined value.
				if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
				{
					foreach (VideoSourceEntity entity in this.VideoSources)
					{
						entity.NetworkFailureActionDeadtime = value.Value;
					}
				}
				else if(value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
				{
					int i=0;

					foreach (VideoSourceEntity entity in this.VideoSources)
					{
						entity.NetworkFailureActionDeadtime = this.OriginalVideoSources[i].NetworkFailureActionDeadtime;
						i++;
					}
				}
			}
		}
        #endregion
    }
}
