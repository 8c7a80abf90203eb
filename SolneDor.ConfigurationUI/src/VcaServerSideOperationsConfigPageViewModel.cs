/*
 * Drives the server-side operations page that chooses a VCA module and a classification profile
 * for a set of cameras. On each UpdateViewModel it first makes sure every camera has a
 * server-based motion detection channel and that each channel's four triggers exist as entities,
 * creating missing ones through EntityAgent, then loads the module and profile bindings from
 * MultipleVideoSources; UpdateEntity writes them back. New channels get a module from
 * SelectAppropriateModule, which prefers a module on the same host as the camera's video server.
 * DataValid requires both selections while any server-side feature is enabled, and DataReasonable
 * warns when the chosen runtime pipeline sits on another host than a camera's video server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using System.Windows;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;
using SolneDor.DataAccess;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Page view model for the Server Side Operations configuration. Used to configure the VCA for server side motion detection.
    /// </summary>
    public class VcaServerSideOperationsConfigPageViewModel : VSConfigPageViewModel
    {
        #region Fields

        /// <summary>
        /// Registered without property metadata, so no change callback runs when the binding object
        /// is replaced.
        /// </summary>
        public static readonly DependencyProperty VcaModulesBindingProperty =
            DependencyProperty.Register("VcaModulesBinding", typeof(MultiConfigViewModel<LightweightEntity>),
                typeof(VcaServerBasedMotionDetectionConfigPageViewModel));

        public static readonly DependencyProperty ClassificationTypesBindingProperty =
            DependencyProperty.Register("ClassificationTypesBinding", typeof(MultiConfigViewModel<VideoClassification>),
                typeof(VcaServerBasedMotionDetectionConfigPageViewModel));

        /// <summary>
        /// Shared configuration for the cameras on this page; it must be assigned before
        /// UpdateViewModel, which dereferences it, and its channel and original lists are extended
        /// whenever a channel is created.
        /// </summary>
        public IMultiVideoSourceConfiguration MultipleVideoSources;

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(VcaServerSideOperationsConfigPageViewModel));

        /// <summary>
        /// Property containing the selected VCA module
        /// </summary>
        public MultiConfigViewModel<LightweightEntity> VcaModulesBinding
        {
            get { return (MultiConfigViewModel<LightweightEntity>)GetValue(VcaModulesBindingProperty); }
            set { SetValue(VcaModulesBindingProperty, value); }
        }

        public MultiConfigViewModel<VideoClassification> ClassificationTypesBinding
        {
            get { return (MultiConfigViewModel<VideoClassification>)GetValue(ClassificationTypesBindingProperty); }
            set { SetValue(ClassificationTypesBindingProperty, value); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The caption comes from the group name and is set while IgnoreModified is true.
        /// </summary>
        public VcaServerSideOperationsConfigPageViewModel(string groupName)
        {
            IgnoreModified = true;

            PageCaption = groupName;
            IgnoreModified = false;
        }

        #endregion

        #region Overrides
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            //ignore because we dont data to save
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);
            // The module binding has to exist before the channel generation below, because
            // SelectAppropriateModule reads its SupportedValues for each new channel (it would
            // also create the binding itself if null).
            if (VcaModulesBinding == null)
            {
                VcaModulesBinding = new MultiConfigViewModel<LightweightEntity>(MultipleVideoSources.ServerBasedMotionDetectionSelectedModule);
            }

            // Runs on every refresh but only creates what is absent, so once each camera has its
            // channel and triggers, repeated calls add nothing.
            GenerateMissingServerBasedMotionDetectionChannelsAndTriggers();

            VcaModulesBinding.UpdateViewModel(MultipleVideoSources.ServerBasedMotionDetectionSelectedModule);
            // Assignment rather than +=, so refreshes never stack handlers.
            VcaModulesBinding.ValueChanged = OnMultiConfigValueChanged;

            if (ClassificationTypesBinding == null)
            {
                ClassificationTypesBinding = new MultiConfigViewModel<VideoClassification>(MultipleVideoSources.ServerBasedMotionDetectionSelectedProfile);
            }

            ClassificationTypesBinding.UpdateViewModel(MultipleVideoSources.ServerBasedMotionDetectionSelectedProfile);
            ClassificationTypesBinding.ValueChanged = OnMultiConfigValueChanged;
            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Needs a prior UpdateViewModel; both bindings are null before it and GetMultiConfig
            // would throw.
            base.UpdateEntity(entityAgent);

            MultipleVideoSources.ServerBasedMotionDetectionSelectedModule = VcaModulesBinding.GetMultiConfig();
            MultipleVideoSources.ServerBasedMotionDetectionSelectedProfile = ClassificationTypesBinding.GetMultiConfig();
        }
        #endregion

        #region automatic missed entity creation methods
        /// <summary>
        /// Builds a disabled channel for one camera, named after the camera ID, and fills its four
        /// trigger IDs: for each trigger kind the first existing child of that type on the camera
        /// is reused, otherwise a fresh EntityAgent.NextId is reserved. Only IDs are set here; the
        /// trigger entities themselves are created later by the AddMissing methods. On an AddEntity
        /// failure the error is returned and no list is touched.
        /// </summary>
        private Error CreateServerBasedMotionDetectionChannel(HeavyweightEntity videoSource)
        {
            VideoAnalysisMotionDetectionChannel newMotionDetectionChannel = new VideoAnalysisMotionDetectionChannel();
            // The channel's own ID comes from the installation's ID sequence, while the trigger
            // IDs below come from EntityAgent.NextId.
            newMotionDetectionChannel.ID = InstallationManager.GetNextId(videoSource.InstallationID);

            newMotionDetectionChannel.InstallationID = videoSource.InstallationID;
            newMotionDetectionChannel.Enabled = false;
            newMotionDetectionChannel.CameraID = videoSource.ID;
            newMotionDetectionChannel.CameraName = videoSource.Name;

            // Give unique name
            newMotionDetectionChannel.Name = "MotionDetectionChannel_" + videoSource.ID;

            // This is the channel that we want to instantiate
            VideoAnalysisMotionDetectionChannel newMotionDetectionChannelCopy = newMotionDetectionChannel;

            // -1 marks that no trigger of this kind was found yet; the same scan-then-reserve
            // pattern repeats for the tampering, reference image check and restored triggers.
            long triggerFullFrameId = -1;
            foreach (HeavyweightEntity childEntity in videoSource.Children)
            {
                if (childEntity.Type == EntityType.MotionDetectionServerSideTrigger)
                {
                    triggerFullFrameId = childEntity.ID;
                    break;
                }
            }

            if (triggerFullFrameId == -1)
            {
                triggerFullFrameId = this.EntityAgent.NextId;
            }

            newMotionDetectionChannelCopy.FullFrame.TriggerId = triggerFullFrameId;

            long triggerTamperingCompleteId = -1;
            foreach (HeavyweightEntity childEntity in videoSource.Children)
            {
                if (childEntity.Type == EntityType.VideoAnalyticsServerSideTriggerTampering)
                {
                    triggerTamperingCompleteId = childEntity.ID;
                    break;
                }
            }

            if (triggerTamperingCompleteId == -1)
            {
                triggerTamperingCompleteId = this.EntityAgent.NextId;
            }

            newMotionDetectionChannelCopy.TriggerTampering = triggerTamperingCompleteId;

            // The camera-checked child type feeds TriggerID and the camera-fail type feeds
            // TriggerRestoredID of the reference image comparison.
            long triggerRefImgCompareID = -1;
            foreach (HeavyweightEntity childEntity in videoSource.Children)
            {
                if (childEntity.Type == EntityType.VideoAnalyticsServerSideTriggerCameraChecked)
                {
                    triggerRefImgCompareID = childEntity.ID;
                    break;
                }
            }

            if (triggerRefImgCompareID == -1)
            {
                triggerRefImgCompareID = this.EntityAgent.NextId;
            }

            newMotionDetectionChannelCopy.VARefImageCompareProperties.TriggerID = triggerRefImgCompareID;

            long triggerRefImgCompareRestoredID = -1;
            foreach (HeavyweightEntity childEntity in videoSource.Children)
            {
                if (childEntity.Type == EntityType.VideoAnalyticsServerSideTriggerCameraFail)
                {
                    triggerRefImgCompareRestoredID = childEntity.ID;
                    break;
                }
            }

            if (triggerRefImgCompareRestoredID == -1)
            {
                triggerRefImgCompareRestoredID = this.EntityAgent.NextId;
            }

            newMotionDetectionChannelCopy.VARefImageCompareProperties.TriggerRestoredID = triggerRefImgCompareRestoredID;
            // Picks the VCA module for the channel; the result is -1 when no module is supported.
            newMotionDetectionChannelCopy.REID = SelectAppropriateModule(videoSource);


            // The camera ID is passed for both parent arguments, with -1 for the other two.
            Error methodResult = EntityAgent.AddEntity(newMotionDetectionChannelCopy, videoSource.ID,-1,videoSource.ID,-1);
            if (methodResult != Error.OK)
            {
                Log.Debug("CreateServerBasedMotionDetectionChannel", string.Format("Error adding new VideoAnalysisMotionDetectionChannel: {0}", methodResult));
                return methodResult;
            }
            // After a successful add, the channel is registered in four places: the camera's
            // children, the matching entry in OriginalVideoSources (as its Copy), and both the
            // current and original channel lists, so current and original state both contain it.
            videoSource.Children.Add(newMotionDetectionChannelCopy);

            VideoSourceEntity sourceToCompare = this.MultipleVideoSources.OriginalVideoSources.Find(item => item.ID == videoSource.ID);
            // A camera absent from OriginalVideoSources is skipped here; the two channel lists are
            // still updated.
            if (sourceToCompare!=null)
            {
                sourceToCompare.Children.Add(newMotionDetectionChannelCopy.Copy);
            }


            this.MultipleVideoSources.ServerBasedMotionDetectionChannels.Add(newMotionDetectionChannelCopy);
            this.MultipleVideoSources.OriginalServerBasedMotionDetectionChannels.Add(newMotionDetectionChannelCopy.Copy);


            return Error.OK;
        }

        /// <summary>
        /// Two passes: first, each camera without a server-based motion detection child gets one,
        /// and creation failures are logged while the loop moves on. Then every channel in
        /// ServerBasedMotionDetectionChannels, including those just added, has any -1 trigger ID
        /// replaced by EntityAgent.NextId and the matching trigger entities created if absent.
        /// </summary>
        public void GenerateMissingServerBasedMotionDetectionChannelsAndTriggers()
        {
            //create missing serverside measuments
            foreach (VideoSourceEntity videoSource in this.MultipleVideoSources.VideoSources)
            {
                if (videoSource.Children.Find(
                    item => item.Type == EntityType.VideoAnalyticsMotiondetectionServerBased) == null)
                {
                    Error res = CreateServerBasedMotionDetectionChannel(videoSource);
                    if (res != Error.OK)
                    {
                        // Shouldn't happen, but let's not crash.
                        Log.Warn("GenerateMissingServerBasedMotionDetectionChannel", "Failed to create entity!");
                    }
                }
            }

            //create missing triggers

            foreach (VideoAnalysisMotionDetectionChannel channel in this.MultipleVideoSources.ServerBasedMotionDetectionChannels)
            {
                if (channel.VARefImageCompareProperties.TriggerID == -1)
                {
                    channel.VARefImageCompareProperties.TriggerID = EntityAgent.NextId;
                }
                if (channel.VARefImageCompareProperties.TriggerRestoredID == -1)
                {
                    channel.VARefImageCompareProperties.TriggerRestoredID = EntityAgent.NextId;
                }
                if (channel.TriggerTampering == -1)
                {
                    channel.TriggerTampering = EntityAgent.NextId;
                }

                // Called for every channel, not only new ones; the callee skips triggers whose ID
                // already resolves to an entity.
                this.AddMissingReferenceImageCompareTriggger(channel.VARefImageCompareProperties.TriggerID, channel.VARefImageCompareProperties.TriggerRestoredID, channel.CameraID);
                this.AddMissingTamperingServerSideTriggerTrigger(channel.TriggerTampering, channel.CameraID);
            }
        }

        /// <summary>
        /// Creates the camera-checked and camera-fail triggers under the camera given by parentID,
        /// owned by the server service ID, each only if EntityAgent cannot resolve its ID. If the
        /// first add fails the method returns, so the restored trigger is not attempted in that
        /// call; a null EntityAgent stops both.
        /// </summary>
        private void AddMissingReferenceImageCompareTriggger(long triggerID, long triggerRestoredID, long parentID)
        {
            if (EntityAgent == null)
            {
                Log.Warn("AddReferenceImageCompareTrigggerTrigger", "the Entity Agent instance is null. Unable to set the trigger");
                return;
            }

            if (EntityAgent.GetLightweightEntity(triggerID) == null)
            {
                var newTrigger = new TriggerEntity(triggerID, Resource1.ReferenceImageCompareTriggger, EntityType.VideoAnalyticsServerSideTriggerCameraChecked, (long)InstallationSpecialIDs.ServerService);

                var result = this.EntityAgent.AddEntity(newTrigger, parentID, -1, parentID, -1);
                if (result != Error.OK)
                {
                    Log.Warn("AddReferenceImageCompareTrigggerTrigger", string.Format("Failed to add trigger for region with name: {0}", Resource1.ReferenceImageCompareTriggger));
                    return;
                }
            }

            if (EntityAgent.GetLightweightEntity(triggerRestoredID) == null)
            {
                var newTrigger = new TriggerEntity(triggerRestoredID, Resource1.ReferenceImageCompareTrigggerRestored, EntityType.VideoAnalyticsServerSideTriggerCameraFail, (long)InstallationSpecialIDs.ServerService);

                Error result = this.EntityAgent.AddEntity(newTrigger,parentID,-1,parentID,-1);
                if (result != Error.OK)
                {
                    Log.Warn("AddReferenceImageCompareTrigggerTrigger", string.Format("Failed to add trigger for region with name: {0}", Resource1.ReferenceImageCompareTrigggerRestored));
                }
            }
        }

        /// <summary>
        /// Same pattern for the single tampering trigger: it is created only when its ID does not
        /// resolve, and a failed add is just logged.
        /// </summary>
        private void AddMissingTamperingServerSideTriggerTrigger(long triggerID, long parentID)
        {
            if (EntityAgent == null)
            {
                Log.Warn("AddMissingTamperingServerSideTriggerTrigger", "the Entity Agent instance is null. Unable to set the trigger");
                return;
            }

            if (EntityAgent.GetLightweightEntity(triggerID) == null)
            {
                var newTrigger = new TriggerEntity(triggerID, Resource1.TamperingServerSideTrigger, EntityType.VideoAnalyticsServerSideTriggerTampering, (long)InstallationSpecialIDs.ServerService);

                Error result = this.EntityAgent.AddEntity(newTrigger, parentID, -1, parentID, -1);
                if (result != Error.OK)
                {
                    Log.Warn("AddMissingTamperingServerSideTriggerTrigger", "Failed to add trigger for region with name: ");
                }
            }
        }
        #endregion

        /// <summary>
        /// Adds at most one module warning. When the selected module resolves to a
        /// RuntimeVcaPipeline, each camera that has a channel performing motion detection,
        /// reference image check or tampering is checked: its video server is located, and the
        /// first host that differs from the pipeline's LastIP adds the warning and ends the loop.
        /// Failed lookups, or a module that cannot be resolved, skip silently without a warning.
        /// </summary>
        public override List<DataValidResult> DataReasonable()
        {
            List<DataValidResult> reasons = base.DataReasonable();

            if (VcaModulesBinding.Value != null)
            {
                // prepare some values for later use
                MethodResult<HeavyweightEntity> selectedVcaResult = this.EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(VcaModulesBinding.Value.ID);

                if (selectedVcaResult == null || selectedVcaResult.Result != Error.OK || selectedVcaResult.ReturnValue == null)
                {
                    return reasons;
                }

                // Entities of any other type skip the host comparison entirely.
                RuntimeVcaPipeline runtimeVca = selectedVcaResult.ReturnValue as RuntimeVcaPipeline;
                if (runtimeVca != null)
                {

                    for (int i = 0; i < MultipleVideoSources.VideoSources.Count; i++)
                    {
                        // skip the module-to-camera comparison for those cams with server based motion detection turned off
                        if (!MultipleVideoSources.VideoSources[i].Children.OfType<VideoAnalysisMotionDetectionChannel>()
                            .Any(c => c.PerformMotiondetection || c.PerformAutomaticReferenceImageCheck || c.PerformTampering))
                        {
                            continue;
                        }
                        // VideoServers is read at the same index i as VideoSources, so the two
                        // lists are expected to line up camera by camera.
                        MethodResult<LocateServiceResult> locateModuleResult =
                            EntityAgent.LocateService(MultipleVideoSources.VideoServers[i].REID);

                        if (locateModuleResult == null ||
                            locateModuleResult.Result != Error.OK ||
                            locateModuleResult.ReturnValue == null)
                        {
                            continue;
                        }
                        
                        // A plain string comparison: e.g. LastIP "hostA" against ServiceHost
                        // "hostB" adds the warning, while equal strings let the loop continue.
                        if (runtimeVca.LastIP != locateModuleResult.ReturnValue.ServiceHost)
                        {
                            reasons.Add(new DataValidResult(false, Resource1.VSDmModuleWarning));
                            break;
                        }
                    }
                }
            }

            return reasons;
        }

        /// <summary>
        /// Selections are checked only while at least one of auto reference image comparison,
        /// server-based motion detection or server-side tampering is enabled. The VCA module is
        /// checked before the classification profile, so only the first failure is reported; with
        /// MultipleVideoSources null the base check alone decides.
        /// </summary>
        public override DataValidResult DataValid()
        {
            if (MultipleVideoSources != null)
            {
                if (MultipleVideoSources.EnablePerformAutoRefImageComparison.Value == true ||
                    MultipleVideoSources.EnablePerformServerBasedMotionDetection.Value == true ||
                    MultipleVideoSources.EnablePerformServerSideTampering.Value == true)
                {
                    if (VcaModulesBinding != null && VcaModulesBinding.IsDataValid == false)
                    {
                        return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_ServerSideOperation_VcaNotSelected));
                    }

                    if (ClassificationTypesBinding != null && ClassificationTypesBinding.IsDataValid == false)
                    {
                        return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.Configuration_ServerSideOperation_ClassificationNotSelected));
                    }
                }
            }
            return base.DataValid();
        }

        /// <summary>
        /// Selects a VCA module that runs on the same host as the video server of the given camera; falls back to the first available module.
        /// </summary>
        public long SelectAppropriateModule(HeavyweightEntity videoSource)
        {
            // -1 means nothing chosen yet, and it is also the result when no module is supported.
            long selectedModule = -1;
            // Channel creation can call this before UpdateViewModel has built the binding, so it
            // is created here if needed.
            if (VcaModulesBinding == null)
            {
                VcaModulesBinding = new MultiConfigViewModel<LightweightEntity>(
                    MultipleVideoSources.ServerBasedMotionDetectionSelectedModule);
            }

            MethodResult<VideoServerEntity> camVideoServerResult = videoSource.GetHeavyweightParent<VideoServerEntity>();
            if (camVideoServerResult.Result == Error.OK)
            {
                VideoServerEntity camVideoServer = camVideoServerResult.ReturnValue;
                MethodResult<LocateServiceResult> camVideoServerLocateServiceResult =
                    EntityAgent.LocateService(camVideoServer.REID);
                if (camVideoServerLocateServiceResult.Result == Error.OK)
                {
                    // Scans all supported modules; each one on the same host as the camera's video
                    // server overwrites selectedModule, and after each match a fresh Random value
                    // of 0 or 1 decides whether to stop there or keep scanning. E.g. with matches
                    // A then B, a 1 at A keeps A, while a 0 lets B replace it.
                    foreach (var availableVca in VcaModulesBinding.SupportedValues)
                    {
                        MethodResult<LocateServiceResult> vcaLocateServiceResult =
                            EntityAgent.LocateService(availableVca.ID);

                        // A module whose location lookup fails is skipped rather than ending the
                        // scan.
                        if (vcaLocateServiceResult.Result == Error.OK &&
                            camVideoServerLocateServiceResult.ReturnValue.ServiceHost.Equals(
                                vcaLocateServiceResult.ReturnValue.ServiceHost))
                        {
                            selectedModule = availableVca.ID;

                            // select a different module to create equilibrium
                            if (new Random(DateTime.Now.Millisecond).Next(0, 2) == 1)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    Log.Warn("SelectAppropriateModule",
                        string.Format(
                            "Failed to retrieve LocateServiceResult for videoserver with name '{0}' and ID '{1}'.",
                            camVideoServer.Name, camVideoServer.ID));
                }
            }
            else
            {
                Log.Warn("SelectAppropriateModule",
                    string.Format("Failed to retrieve video server for cam with name '{0}' and ID '{1}'.",
                        videoSource.Name, videoSource.ID));
            }

            // Used whenever no co-hosted module was found, including when the video server or its
            // host could not be resolved; e.g. supported IDs [7, 9] with no host match return 7.
            if (selectedModule == -1 && VcaModulesBinding.SupportedValues.Count > 0)
            {
                // fall back to the first available module
                selectedModule = VcaModulesBinding.SupportedValues[0].ID;
            }

            // The result is -1 only when SupportedValues is empty.
            return selectedModule;
        }
    }
}
