/*
 * Edits a transcoding engine's general settings: name, maximum channel count, RTSP port range, the
 * device managements it uses and an optional failover engine. Init fills the failover choices and
 * the licence flag. UpdateViewModel then loads values from the RuntimeTranscondingGateway entity
 * and selects the matching list entries, so Init must run first for the failover selection to be
 * found. DataValid checks the name and that the port range holds at least one port per channel.
 * UpdateEntity writes values back and immediately adds or deletes channel child entities through
 * the entity agent, so that their number matches the new maximum.
 */
namespace SolneDor.ConfigurationUI.ViewModels.Server
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::System.Windows;
    using Base;

    using BusinessLogic;
    using BusinessLogic.HeavyweightEntities;

    using Controls;
    using Controls.ViewModels.Configuration;
    using Controls.ViewModels.ListViewModels;

    using SolneDor.ConfigurationUI.ViewModels.LPR;
    using SolneDor.TextResources;

    public class TranscodingEngineConfigPageViewModel : HostInfoConfigPageViewModel
    {
        /// <summary>
        /// The name and the channel and port values are routed through OnPagePropertyChanged when
        /// changed.
        /// </summary>
        public static readonly DependencyProperty EntityNameProperty = DependencyProperty.Register("EntityName", typeof(string), typeof(TranscodingEngineConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty MaxNumberOfChannelsProperty = DependencyProperty.Register("MaxNumberOfChannels", typeof(long), typeof(TranscodingEngineConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty MinPortForChannelsProperty = DependencyProperty.Register("MinPortForChannels", typeof(long), typeof(TranscodingEngineConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty MaxPortOfChannelsProperty = DependencyProperty.Register("MaxPortOfChannels", typeof(long), typeof(TranscodingEngineConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Defaults to true and has no change callback, so it never marks the page as modified;
        /// InitFailover overwrites it from the licence.
        /// </summary>
        public static readonly DependencyProperty FailoverAvailableProperty =
                DependencyProperty.Register(
                "FailoverAvailable",
                typeof(bool),
                typeof(TranscodingEngineConfigPageViewModel),
                new UIPropertyMetadata(true));

        public string EntityName
        {
            get
            {
                return (string)GetValue(EntityNameProperty);
            }
            set
            {
                SetValue(EntityNameProperty, value);
            }
        }

        
        public long MaxNumberOfChannels
        {
            get
            {
                return (long)GetValue(MaxNumberOfChannelsProperty);
            }
            set
            {
                SetValue(MaxNumberOfChannelsProperty, value);
            }
        }

        public long MinPortForChannels
        {
            get
            {
                return (long)GetValue(MinPortForChannelsProperty);
            }
            set
            {
                SetValue(MinPortForChannelsProperty, value);
            }
        }

        public long MaxPortOfChannels
        {
            get
            {
                return (long)GetValue(MaxPortOfChannelsProperty);
            }
            set
            {
                SetValue(MaxPortOfChannelsProperty, value);
            }
        }

        private EntitySelectionListViewModel _deviceManagements;
        /// <summary>
        /// The private setter raises PropertyChanged only when a different list instance is
        /// assigned; UpdateViewModel assigns a new one on every call.
        /// </summary>
        public EntitySelectionListViewModel DeviceManagements
        {
            get
            {
                return _deviceManagements;
            }
            private set
            {
                if (Equals(_deviceManagements, value))
                {
                    return;
                }
                _deviceManagements = value;
                RaisePropertyChanged("DeviceManagements");
            }
        }
        public bool FailoverAvailable
        {
            get
            {
                return (bool)GetValue(FailoverAvailableProperty);
            }

            set
            {
                this.SetValue(FailoverAvailableProperty, value);
            }
        }
        /// <summary>
        /// Holds a "no failover" entry with ID -1 followed by the other transcoding engines in the
        /// branch; any selection change marks the page as modified.
        /// </summary>
        public GenericListViewModel<LightweightEntity> AvailableFailoverREs { get; }

        public TranscodingEngineConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;

            AvailableFailoverREs = new GenericListViewModel<LightweightEntity>();
            AvailableFailoverREs.SelectionChanged += AvailableFailoverREs_SelectionChanged;

            IgnoreModified = false;
        }
        private void AvailableFailoverREs_SelectionChanged(LightweightEntity obj)
        {
            this.Modified(this, new EventArgs());
        }
        /// <summary>
        /// Init only prepares the failover list and licence flag, and it always reports OK with an
        /// already completed task.
        /// </summary>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            IgnoreModified = true;
            InitFailover();
            IgnoreModified = false;

            error = Error.OK;
            return Task.CompletedTask;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);
            
            EntityName = LayerHeavyweightEntity.Name;

            // The device management list is rebuilt for DEVMG_RUNTIME entities from the layer
            // entity's branch, with global branch selection, and each selection change marks the
            // page as modified.
            DeviceManagements = new EntitySelectionListViewModel(
                    entityAgent,
                    this.LayerLightweightEntity.GetBranchID(),
                    EntitySelectionBranches.Global,
                    new List<EntityType> { EntityType.DEVMG_RUNTIME },
                    p => false,
                    p => true,
                    false,
                    OnDeviceManagementsSelectionChanged,
                    false);

            // A direct cast, so a layer entity of any other type throws InvalidCastException here.
            var re = (RuntimeTranscondingGateway)LayerHeavyweightEntity;

            this.MaxNumberOfChannels = re.MaxChannelCount;
            this.MaxPortOfChannels = re.RTSPMaximumPort;
            this.MinPortForChannels = re.RTSPMinimumPort;

            // A device management is preselected when its ID is listed in the engine's CMsToUse.
            foreach (var ds in this.DeviceManagements.Elements)
            {
                if (re.CMsToUse.Contains(ds.ID))
                {
                    ds.IsSelected = true;
                }
            }

            // Find returns null when FailoverID matches no entry, leaving nothing selected; a
            // FailoverID of -1 selects the "no failover" placeholder.
            this.AvailableFailoverREs.SelectedItem = this.AvailableFailoverREs.Elements.Find(item => item.ID == re.FailoverID);
            IgnoreModified = false;
        }
        public void OnDeviceManagementsSelectionChanged()
        {
            this.Modified(this, new EventArgs());
        }

        public override DataValidResult DataValid()
        {
            DataValidResult nameValid = NameValid(EntityName);
            if (!nameValid.IsValid)
            {
                bool isAdmintoolName = (nameValid.Message == null || nameValid.Message.Equals(string.Empty));
                string message = string.Format(Resource1.AddEntityNameNotUniqueDefault, EntityName);
                string errorMessage = isAdmintoolName ? message : nameValid.Message;

                return new DataValidResult(false, errorMessage);
            }

            // The range is inclusive: for example, min 8000 and max 8009 give 10 ports, so 12
            // channels fail and 10 pass. Any exception raised during the check is reported as the
            // same port range error.
            try
            {
                var minPort = (int)MinPortForChannels;
                var maxPorts = (int)MaxPortOfChannels;
                var portCount = maxPorts - minPort + 1;
                if (portCount < MaxNumberOfChannels)
                {
                    return new DataValidResult(false, Resource1.TranscodingEngine_Port_Range_Error);
                }
            }
            catch
            {
                return new DataValidResult(false, Resource1.TranscodingEngine_Port_Range_Error);
            }
            return base.DataValid();
        }

        /// <summary>
        /// This page reports no reasonableness warnings.
        /// </summary>
        public override List<DataValidResult> DataReasonable()
        {
            return new List<DataValidResult>();
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            LayerHeavyweightEntity.Name = EntityName;

            // When the entity is not a RuntimeTranscondingGateway, only the name is written.
            var re = LayerHeavyweightEntity as RuntimeTranscondingGateway;
            if (re != null)
            {
                re.MaxChannelCount = MaxNumberOfChannels;

                // Runs right after MaxChannelCount is set, because the reconciliation reads that
                // value from the entity; its changes go through the entity agent at once.
                CheckAndChangeChannelNumber();

                // CMsToUse is rebuilt from scratch, holding exactly the IDs of the currently
                // selected device managements.
                re.CMsToUse.Clear();

                foreach (var ds in this.DeviceManagements.Elements)
                {
                    if (ds.IsSelected)
                    {
                        re.CMsToUse.Add(ds.ID);
                    }
                }

                re.RTSPMinimumPort = MinPortForChannels;
                re.RTSPMaximumPort = MaxPortOfChannels;

                // With no selection the previous FailoverID is kept; choosing the placeholder
                // stores -1.
                re.FailoverID = AvailableFailoverREs.SelectedItem?.ID ?? re.FailoverID;
            }
        }

        /// <summary>
        /// Collects the IDs of the engine's direct children of the channel type, loads each as a
        /// heavyweight entity and compares their number with MaxChannelCount.
        /// </summary>
        public void CheckAndChangeChannelNumber()
        {
            var childEntityTypes = new List<long>();
            var transcodingChannelList = new List<TransCodingGatewayChannelSolneDorEntity>();

            var entityAgent = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent;

            foreach (var child in entityAgent.GetHeavyweightEntitiesAsTree(this.LayerHeavyweightEntity.ID).ReturnValue.Children)
            {
                if (child.Type == EntityType.CS_RUNTIME_TRANSCONDING_GATEWAY_CHANNEL)
                {
                    childEntityTypes.Add(child.ID);
                }
            }

            foreach (var channelID in childEntityTypes)
            {
                var transcodingchannel = entityAgent.GetHeavyweightEntityByID<TransCodingGatewayChannelSolneDorEntity>(channelID);
                transcodingChannelList.Add(transcodingchannel.ReturnValue);
            }

            var maxChannelCount = (int)((RuntimeTranscondingGateway)this.LayerHeavyweightEntity).MaxChannelCount;

            // Example: 5 channels with a maximum of 3 give 2, so the first two listed channels are
            // deleted; with a maximum of 7 it gives -2, so two channels are added; equal counts
            // change nothing.
            var extraChannel = transcodingChannelList.Count - maxChannelCount;

            // Before surplus channels are deleted, the engine is disabled and every channel is
            // reset and stored, then the engine's enabled state is restored.
            if (extraChannel > 0) //change max channel not equal to currently created channels -> delete surplus channels
            {
                // The enabled state is saved so that it can be restored after the surplus channels
                // are deleted.
                var wasEnabled = ((RuntimeTranscondingGateway)this.LayerHeavyweightEntity).Enabled;
               ((RuntimeTranscondingGateway)this.LayerHeavyweightEntity).Enabled = false;
                ((RuntimeTranscondingGateway)this.LayerHeavyweightEntity).CurrentChannelCount = 0;
                entityAgent.SetEntity(this.LayerHeavyweightEntity);

                 foreach (var transcodingChannel in transcodingChannelList)
                 {
                     transcodingChannel.ChannelEnabled = false;
                     transcodingChannel.TranscodingState = 0;
                     transcodingChannel.AllocatorID = -1;

                     entityAgent.SetEntity(transcodingChannel);
                 }

                // The surplus is taken from the start of the list, in the order the children came
                // from the tree.
                for (int i = 0; i < extraChannel; i++)
                {
                    entityAgent.DeleteEntity(transcodingChannelList[i].ID);
                }

                ((RuntimeTranscondingGateway)this.LayerHeavyweightEntity).Enabled = wasEnabled;
                entityAgent.SetEntity(this.LayerHeavyweightEntity);
            }

            if (extraChannel < 0) //change max channel not equal to currently created channels -> add new channels
            {
                for (int i = 0; i < -extraChannel; i++)
                {
                    AddTranscodingChannel();
                }
            }
        }

        /// <summary>
        /// Creates a channel with the agent's next ID and the engine's ID as REID, enabled but with
        /// its channel switched off and allocator -1. The channel is added in the engine's branch
        /// without a physical parent, and only when that add returns OK is it placed under the
        /// engine in the hardware tree.
        /// </summary>
        private void AddTranscodingChannel()
        {
            var entityAgent = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent;

            var transcodingChannel = new TransCodingGatewayChannelSolneDorEntity()
            {
                ID = entityAgent.NextId,
                Name = "Transcoding-Gateway-Channel",
                REID = this.LayerHeavyweightEntity.ID,
                Enabled = true,
                ChannelEnabled = false,
                AllocatorID = -1
            };

            var er = entityAgent.AddEntityWithoutPhysicalParent(transcodingChannel, this.LayerLightweightEntity.GetBranchID());
            if (er == Error.OK)
            {
                entityAgent.SetTreeLocation(TreeType.HardwareTree, transcodingChannel.ID, this.LayerHeavyweightEntity.ID, -1);
            }
        }

        /// <summary>
        /// Builds the failover choices and sets the licence flag.
        /// </summary>
        private void InitFailover()
        {
            // Load failover records from database
            var branchId = this.LayerLightweightEntity.GetBranchID();

            var replicationEngines =
                this.EntityAgent.GetLightweightEntitiesByTypeInBranch(
                    EntityType.TranscodingEngine,
                    branchId);

            // The placeholder goes at index 0 with ID -1 and a localised "no failover" name, so
            // that a FailoverID of -1 maps to it.
            replicationEngines.Insert(
                0,
                new LightweightEntity(
                    this.LayerLightweightEntity.InstallationID,
                    -1,
                    Resource1.Configuration_DeviceManagement_NoFailoverServer,
                    EntityType.DEVMG_RUNTIME,
                    -1,
                    true));

            // Remove ourselves from the list of failover options.
            replicationEngines.RemoveAll(entity => entity.ID == this.LayerLightweightEntity.ID);

            // Replaces the list's previous contents rather than appending to them.
            this.AvailableFailoverREs.Elements.ClearAndAddRange(replicationEngines);

            // Is redundant recording active (aka: is it licensed)?
            var license =
                InstallationManager.GetInstance()
                    .GetInstallation(this.LayerLightweightEntity.InstallationID)
                    .LicenseAgent.CurrentLicense;
            // Failover is offered only when a current licence exists and enables redundant
            // recording.
            this.FailoverAvailable = license != null && license.EnableRedundantRecording;
        }

    }
}
