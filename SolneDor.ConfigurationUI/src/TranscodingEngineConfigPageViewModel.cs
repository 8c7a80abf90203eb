/*
 * Edits a transcoding gateway entity: its name, its maximum channel count, its RTSP port range,
 * the CMS entries it uses and a failover engine. Init fills the failover list. UpdateViewModel
 * copies the gateway's values into the dependency properties and preselects both lists, and
 * UpdateEntity writes them back. Selection changes in the CMS and failover lists call Modified
 * directly. IgnoreModified is set around each programmatic fill, and it is cleared again once the
 * values are loaded. Saving also adds or deletes the gateway's channel child entities through the
 * installation's entity agent at once, so the stored channel count follows MaxChannelCount.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess.DataQueries;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using SolneDor.TextResources;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.Controls;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Viewmodel for the config page of a transcoding engine
    /// </summary>
    public class TranscodingEngineConfigPageViewModel : HostInfoConfigPageViewModel
    {
        #region Public Fields

        /// <summary>
        /// Registers OnPagePropertyChanged as the change callback, as do the channel and port
        /// properties below.
        /// </summary>
        public static readonly DependencyProperty EntityNameProperty =
            DependencyProperty.Register(
                "EntityName",
                typeof(string),
                typeof(TranscodingEngineConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty MaxNumberOfChannelsProperty =
            DependencyProperty.Register(
                "MaxNumberOfChannels",
                typeof(long),
                typeof(TranscodingEngineConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty MinPortForChannelsProperty =
            DependencyProperty.Register(
                "MinPortForChannels",
                typeof(long),
                typeof(TranscodingEngineConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty MaxPortOfChannelsProperty =
            DependencyProperty.Register(
                "MaxPortOfChannels",
                typeof(long),
                typeof(TranscodingEngineConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty FailoverAvailableProperty =
            DependencyProperty.Register("FailoverAvailable",
            typeof(bool), typeof(TranscodingEngineConfigPageViewModel), new UIPropertyMetadata(true));
        #endregion Public Fields

        #region Private Fields

        /// <summary>
        /// Built anew on each UpdateViewModel call; it holds the CMS entities of the layer's branch
        /// with their selection state.
        /// </summary>
        EntitySelectionListViewModel _deviceManagements;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Creates the failover list and hooks SelectionChanged so that a new failover choice calls
        /// Modified. IgnoreModified is set for the duration of setup.
        /// </summary>
        public TranscodingEngineConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;

            AvailableFailoverREs = new GenericListViewModel<LightweightEntity>();
            AvailableFailoverREs.SelectionChanged += new System.Action<LightweightEntity>(AvailableFailoverREs_SelectionChanged);

            IgnoreModified = false;
        }

        private void AvailableFailoverREs_SelectionChanged(LightweightEntity obj)
        {
            Modified(this, new System.EventArgs());
        }

        #endregion Public Constructors

        #region Public Properties
        public string EntityName
        {
            get { return (string)GetValue(EntityNameProperty); }
            set { SetValue(EntityNameProperty, value); }
        }

        public long MaxNumberOfChannels
        {
            get { return (long)GetValue(MaxNumberOfChannelsProperty); }
            set { SetValue(MaxNumberOfChannelsProperty, value); }
        }

        public long MinPortForChannels
        {
            get { return (long)GetValue(MinPortForChannelsProperty); }
            set { SetValue(MinPortForChannelsProperty, value); }
        }

        public long MaxPortOfChannels
        {
            get { return (long)GetValue(MaxPortOfChannelsProperty); }
            set { SetValue(MaxPortOfChannelsProperty, value); }
        }

        /// <summary>
        /// The private setter raises PropertyChanged only when a different instance is assigned, so
        /// bindings refresh each time UpdateViewModel builds a new list.
        /// </summary>
        public EntitySelectionListViewModel DeviceManagements
        {
            get { return _deviceManagements; }
            private set
            {
                if (Equals(_deviceManagements, value))
                    return;
                _deviceManagements = value;
                RaisePropertyChanged("DeviceManagements");
            }
        }

        public bool FailoverAvailable
        {
            get { return (bool)GetValue(LPRModuleConfigPageViewModel.FailoverAvailableProperty); }
            set { SetValue(LPRModuleConfigPageViewModel.FailoverAvailableProperty, value); }
        }

        /// <summary>
        /// Candidate failover engines, filled by InitFailover with a "no failover" entry of ID -1
        /// first; UpdateEntity stores the ID of the selected item.
        /// </summary>
        public GenericListViewModel<LightweightEntity> AvailableFailoverREs { get; private set; }
        #endregion Public Properties

        #region Public Methods


        /// <summary>
        /// Only fills the failover choices and reports Error.OK; it finishes synchronously and
        /// returns an already completed task.
        /// </summary>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            IgnoreModified = true;
            InitFailover();
            IgnoreModified = false;
            error = Error.OK;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Loads the gateway into the page with IgnoreModified set. The direct cast to
        /// RuntimeTranscondingGateway throws if the layer entity is of another type.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;
            base.UpdateViewModel(entityAgent, ignoreModified);

            EntityName = LayerHeavyweightEntity.Name;
            // A fresh CMS selection list for the layer's branch, limited to CMS entities; its
            // selection callback calls Modified.
            DeviceManagements =
                new EntitySelectionListViewModel(
                    entityAgent,
                    LayerLightweightEntity.GetBranchID(),
                    EntitySelectionBranches.ServerCmsBranch,
                    new List<EntityType> { EntityType.EntityTypeCMS },
                    p => { return false; },
                    p => { return true; },
                    false,
                    OnDeviceManagementsSelectionChanged,
                    false);

            var re = (RuntimeTranscondingGateway)LayerHeavyweightEntity;

            MaxNumberOfChannels = re.MaxChannelCount;
            MaxPortOfChannels = re.RTSPMaximumPort;
            MinPortForChannels = re.RTSPMinimumPort;

            // select cms on start
            foreach (var cms in DeviceManagements.Elements)
            {
                // An element is selected only if its ID is in the gateway's CMsToUse; the others
                // keep the state the new list gave them.
                if (re.CMsToUse.Contains(cms.ID))
                {
                    cms.IsSelected = true;
                }
            }

            // Matches the stored FailoverID against the list filled by InitFailover. A stored -1
            // selects the "no failover" placeholder, so the list must already be filled for any
            // entry to be found.
            AvailableFailoverREs.SelectedItem = AvailableFailoverREs.Elements.Find(item => item.ID == re.FailoverID);

            IgnoreModified = false;

        }

        public void OnDeviceManagementsSelectionChanged()
        {
            Modified(this, new System.EventArgs());
        }

        /// <summary>
        /// Checks the name first and returns its failure before the port range is examined. When
        /// NameValid gives no message, the not-unique text with the entered name is used instead.
        /// </summary>
        public override DataValidResult DataValid()
        {
            var nameValid = NameValid(EntityName);

            if (!nameValid.IsValid)
            {
                var empty = nameValid.Message == null || nameValid.Message.Equals(string.Empty);
                string msg = string.Format(Resource1.AddEntityNameNotUniqueDefault, EntityName);
                string message = empty ? msg : nameValid.Message;
                return new DataValidResult(false, message);
            }

            try
            {
                int minimumPort = (int)MinPortForChannels;
                // The range holds max - min + 1 ports and needs one port per channel. For example,
                // min 5000 and max 5009 give 10 ports, so 10 channels pass and 12 fail.
                if (((int)MaxPortOfChannels - minimumPort + 1) < MaxNumberOfChannels)
                {
                    return new DataValidResult(false, Resource1.TranscodingEngine_Port_Range_Error);
                }
            }
            catch
            {
                // Any exception thrown while checking the range is reported as the same port range
                // error.
                return new DataValidResult(false, Resource1.TranscodingEngine_Port_Range_Error);
            }
            // The base check runs only when both the name and the port range pass.
            return base.DataValid();
        }

        /// <summary>
        /// This page produces no plausibility warnings.
        /// </summary>
        public override List<DataValidResult> DataReasonable()
        {
            return new List<DataValidResult>();
        }

        /// <summary>
        /// Runs the base update and then sets the name. The gateway fields are written only when
        /// the entity is a RuntimeTranscondingGateway; otherwise they are skipped without an error.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);
            LayerHeavyweightEntity.Name = EntityName;
            var re = LayerHeavyweightEntity as RuntimeTranscondingGateway;

            if (re != null)
            {
                re.MaxChannelCount = MaxNumberOfChannels;

                // Order matters here. CheckAndChangeChannelNumber reads the MaxChannelCount set
                // just above from the entity, and it changes the stored channel entities
                // immediately rather than with the later save of the gateway.
                CheckAndChangeChannelNumber();


                // The CMS list is rebuilt from scratch, so a deselected entry is dropped and no
                // entry is added twice.
                re.CMsToUse.Clear();
                foreach (var cms in DeviceManagements.Elements)
                {
                    if (cms.IsSelected)
                    {
                        re.CMsToUse.Add(cms.ID);
                    }
                }

                re.RTSPMinimumPort = MinPortForChannels;
                re.RTSPMaximumPort = MaxPortOfChannels;
                // Without a selected failover item, -1 ("no failover server") is stored.
                re.FailoverID = AvailableFailoverREs.SelectedItem != null ? AvailableFailoverREs.SelectedItem.ID : -1;
            }
        }

        /// <summary>
        /// Brings the number of channel child entities in line with MaxChannelCount. Child IDs come
        /// from the gateway's entity tree, filtered to the transcoding channel type, and each
        /// channel is then loaded by its ID.
        /// </summary>
        public void CheckAndChangeChannelNumber()
        {
            List<long> transcodingChannelIDs = new List<long>();
            List<TransCodingGatewayChannelSolneDorEntity> transcodingsChannels = null;
           var entityAgent = InstallationManager.GetInstance().GetInstallation(this.LayerLightweightEntity.InstallationID).EntityAgent;

            transcodingsChannels = new List<TransCodingGatewayChannelSolneDorEntity>();
            var reTreeMeth = entityAgent.GetHeavyweightEntitiesAsTree(this.LayerHeavyweightEntity.ID, new List<int>());

            for (int i = 0; i < reTreeMeth.ReturnValue.Children.Count; i++)
            {
                if (reTreeMeth.ReturnValue.Children[i].Type == EntityType.EntityTypeTranscondingGatewayTranscodingChannel)
                {
                    transcodingChannelIDs.Add(reTreeMeth.ReturnValue.Children[i].ID);
                }
            }

            foreach (var transcodID in transcodingChannelIDs)
            {
                var meth = entityAgent.GetHeavyweightEntityByID<TransCodingGatewayChannelSolneDorEntity>(transcodID);
                transcodingsChannels.Add(meth.ReturnValue);
            }

            var actRTSPCount = ((RuntimeTranscondingGateway)this.LayerHeavyweightEntity).MaxChannelCount;

            // A positive diff means surplus channels and a negative one means missing channels.
            // With 5 channels and a maximum of 3, the diff is 2 and two channels are deleted. With
            // a maximum of 8, it is -3 and three are added. Equal counts change nothing.
            var diff = transcodingsChannels.Count - actRTSPCount;

            if (diff > 0)
            {
                //Disable GW while deleting transcodingschannels to prevent errors
                var wasEnabled = ((RuntimeTranscondingGateway)this.LayerHeavyweightEntity).Enabled;
                ((RuntimeTranscondingGateway)this.LayerHeavyweightEntity).Enabled = false;
                ((RuntimeTranscondingGateway)this.LayerHeavyweightEntity).CurrentChannelCount = 0;
                // The gateway is stored disabled, with CurrentChannelCount 0, before any channel
                // is touched.
                entityAgent.SetEntity(this.LayerHeavyweightEntity);

                // Every channel, not only the ones about to be deleted, is reset to disabled,
                // state 0 and allocator -1, and then saved.
                foreach (var transChannel in transcodingsChannels)
                {
                    transChannel.ChannelEnabled = false;
                    transChannel.TranscodingState = 0;
                    transChannel.AllocatorID = -1;
                    entityAgent.SetEntity(transChannel);
                }

                // The first diff channels, in the order the tree returned them, are deleted; the
                // rest stay.
                for (int i = 0; i < diff; i++)
                {
                    entityAgent.DeleteEntity(transcodingsChannels[i].ID);
                }

                ((RuntimeTranscondingGateway)this.LayerHeavyweightEntity).Enabled = wasEnabled;
                // Saves the gateway again with its earlier Enabled value; CurrentChannelCount
                // stays 0.
                entityAgent.SetEntity(this.LayerHeavyweightEntity);
            }
            if (diff < 0)
            {

                for (int i = 0; i < -diff; i++)
                {
                    this.AddTranscodingChannel();
                }
            }
        }

        /// <summary>
        /// Creates one channel under the gateway with the next free ID. It is enabled as an entity,
        /// but ChannelEnabled is false and it has no allocator (-1).
        /// </summary>
        private void AddTranscodingChannel()
        {
           var entityAgent = InstallationManager.GetInstance().GetInstallation(this.LayerLightweightEntity.InstallationID).EntityAgent;

            TransCodingGatewayChannelSolneDorEntity transcodingChannel = new TransCodingGatewayChannelSolneDorEntity();
            transcodingChannel.ID = entityAgent.NextId;
            transcodingChannel.Name = "Transcoding-Gateway-Channel";
            transcodingChannel.REID = this.LayerHeavyweightEntity.ID;
            transcodingChannel.Enabled = true;
            transcodingChannel.ChannelEnabled = false;
            transcodingChannel.AllocatorID = -1;

            // The tree location under the gateway is set only when adding returned Error.OK; a
            // failed add is not reported.
            if (entityAgent.AddEntityWithoutPhysicalParent(transcodingChannel, this.LayerLightweightEntity.GetBranchID(), -1) ==
                Error.OK)
            {
                entityAgent.SetTreeLocation(TreeType.EntityTypeTree, transcodingChannel.ID, this.LayerHeavyweightEntity.ID, -1);
            }
        }

       
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Failover candidates are the transcoding engines in the layer's branch, headed by a
        /// placeholder with ID -1 and the no-failover text.
        /// </summary>
        void InitFailover()
        {
            long branchID = this.LayerLightweightEntity.GetBranchID();
            var reEntities = this.EntityAgent.GetLightweightEntitiesByTypeInBranch(EntityType.TranscodingEngine, branchID);
            reEntities.Insert(0, new LightweightEntity(this.LayerLightweightEntity.InstallationID, -1, Resource1.Configuration_DeviceManagement_NoFailoverServer, EntityType.EntityTypeCMS, -1, true, 0));
            // The layer's own entity is removed so an engine cannot be chosen as its own failover.
            reEntities.RemoveAll(entity => entity.ID == this.LayerLightweightEntity.ID);
            AvailableFailoverREs.Elements.ClearAndAddRange(reEntities);

            var license = InstallationManager.GetInstance().GetInstallation(this.LayerLightweightEntity.InstallationID).LicenseAgent.CurrentLicense;
            // Failover is offered only when a license is present and it enables redundant
            // recording.
            this.FailoverAvailable = license != null && license.EnableRedundantRecording;
        }

        #endregion Private Methods
    }
}
