/*
 * Backs the configuration page for the digital inputs of the video servers held in VideoServer.
 * UpdateViewModel first brings each server's DigitalInputHigh and DigitalInputLow child entities
 * in line with the input count of its device definition, creating missing ones and deleting
 * surplus ones. It then mirrors VideoServer.MultiDigitalInputItems into ItemList and routes every
 * item change to OnItemPropertyChanged. UpdateEntity writes ItemList back, so UpdateViewModel must
 * have run first, and VideoServer must be set before either call. VideoServers,
 * OriginalVideoServers and DeviceDefinitions are read as parallel lists sharing one index per
 * server.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public partial class VSrvDigitalInputConfigPageViewModel : VSConfigPageViewModel
    {
        #region static members

        /// <summary>
        /// Only Name carries the page change callback. ShowOnvif and IsMultiConfig are registered
        /// without one, so setting them does not go through OnPagePropertyChanged.
        /// </summary>
        private static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(MultiConfigViewModel<string>), typeof(VSrvDigitalInputConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));

        private static readonly DependencyProperty ShowOnvifProperty =
          DependencyProperty.Register("ShowOnvif", typeof(bool), typeof(VSrvDigitalInputConfigPageViewModel));

        private static readonly DependencyProperty IsMultiConfigProperty =
            DependencyProperty.Register("IsMultiConfig", typeof(bool), typeof(VSrvDigitalInputConfigPageViewModel));

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(VSrvDigitalInputConfigPageViewModel));

        #endregion

        #region member

        /// <summary>
        /// Both UpdateViewModel and UpdateEntity dereference this field without a null check.
        /// </summary>
        public MultiVideoServerConfiguration VideoServer;

        public ObservableCollection<MultiConfigViewModel<MultiDigitalInputItem>> ItemList { get; set; }

        public bool ShowOnvif
        {
            get { return (bool)GetValue(ShowOnvifProperty); }
            set { SetValue(ShowOnvifProperty, value); }
        }

        public MultiConfigViewModel<string> Name
        {
            get { return (MultiConfigViewModel<string>)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public bool IsMultiConfig
        {
            get { return (bool)GetValue(IsMultiConfigProperty); }
            set { SetValue(IsMultiConfigProperty, value); }
        }
        #endregion

        public VSrvDigitalInputConfigPageViewModel()
        {
            PageCaption = Resource1.ConfigurationMenuSec1Con3;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // Stays true for the whole refresh, including the base update and the item updates
            // below, and is cleared only as the last step.
            IgnoreModified = true;

            // update viewmodel
            base.UpdateViewModel((entityAgent), ignoreModified);

            IsMultiConfig = VideoServer.IsMultiConfig;

            // generate input entities if the amount of already existing entities is to low
            GenerateMissingInputs();

            // delete redundant inputs only if we are are not in the middle of
            // a LowToHigh Conversion, as the DeviceDefinition might not have been
            // updated yet.
            if (!ConversionInProgress)
            {
                DeleteRedundantInputs();
            }

            // initialize
            if (ItemList == null)
            {
                ItemList = new ObservableCollection<MultiConfigViewModel<MultiDigitalInputItem>>();
            }

            // ItemList is rebuilt only when its length differs from the source list. With equal
            // lengths the existing wrappers are kept and refreshed in place by index, so both
            // lists must keep the same order.
            if (ItemList.Count != VideoServer.MultiDigitalInputItems.Count)
            {
                ItemList.Clear();
                foreach (MultiConfigEx<MultiDigitalInputItem> item in VideoServer.MultiDigitalInputItems)
                {
                    ItemList.Add(new MultiConfigViewModel<MultiDigitalInputItem>(item));
                }
            }

            bool showOnvifInputs = false;
            // update the items in the itemlist
            for (int i = 0; i < VideoServer.MultiDigitalInputItems.Count; i++)
            {
                ItemList[i].UpdateViewModel(VideoServer.MultiDigitalInputItems[i]);
                // Handlers are assigned with =, not added, so repeated refreshes never stack
                // duplicate subscriptions. Both the wrapper's hook and the item's own hook end in
                // OnItemPropertyChanged.
                ItemList[i].ValueChanged = OnItemPropertyChanged;
                ItemList[i].Value.PropertyChangedEvent = OnItemPropertyChanged;
                // ShowOnvif becomes true if any item offers at least one type. For example, items
                // with 0, 2 and 0 types give true.
                if (VideoServer.MultiDigitalInputItems[i].Value.OnvifTypes.Count > 0)
                {
                    showOnvifInputs = true;
                }
            }

            ShowOnvif = showOnvifInputs;
            IgnoreModified = false;
        }

        /// <summary>
        /// Checks if there are redundant inputs that have to be deleted and delete them.
        /// In case the device does not support the input anymore it will also be deleted.
        /// </summary>
        private void DeleteRedundantInputs()
        {
            // go in all videoserver entities and count the amount of existing inputs with 
            // type DigitalInputLow and High
            int serverIndex = 0;
            foreach (VideoServerEntity server in VideoServer.VideoServers)
            {
                int highEntityCount = 0;
                // Counts go by EntityType alone; InputNumber is not looked at here.
                foreach (HeavyweightEntity highEntity in server.Children)
                {
                    if (highEntity.Type == EntityType.DigitalInputHigh)
                    {
                        highEntityCount++;
                    }
                }

                int lowEntityCount = 0;
                foreach (HeavyweightEntity lowEntity in server.Children)
                {
                    if (lowEntity.Type == EntityType.DigitalInputLow)
                    {
                        lowEntityCount++;
                    }
                }

                // serverIndex advances in step with the foreach, so VideoServers[i] is paired with
                // DeviceDefinitions[i].
                int noOfInputs = VideoServer.DeviceDefinitions[serverIndex].NoOfInputs;

                // Surplus inputs are removed for any device outside the eCore group. For eCore
                // devices they are removed only when the server entity carries its own
                // DeviceDefinition, so an eCore server without one keeps all its inputs.
                if (!VideoServer.DeviceDefinitions[serverIndex].IsMemberOfDeviceGroup(DeviceGroups.eCore)
                    || VideoServer.VideoServers[serverIndex].DeviceDefinition != null)
                {
                    // Example: NoOfInputs 4 and six high entities give fromNr 5, so every high
                    // entity with InputNumber 5 or more is deleted. The trigger compares counts
                    // but deletion selects by number, so entities numbered 1 to 4 stay even when
                    // they share a number.
                    if (highEntityCount > noOfInputs)
                    {
                        Error err = DeleteHighEntities(serverIndex, noOfInputs + 1);
                        if (err != Error.OK)
                        {
                            Log.Warn("DeleteRedundantInputs", "DeleteHighEntities failed. " + err);
                            // Returning ends the whole scan, so servers after the failing one are
                            // not checked in this refresh, while deletions already made stay in
                            // effect.
                            return;
                        }
                    }

                    if (lowEntityCount > noOfInputs)
                    {
                        Error err = DeleteLowEntities(serverIndex, noOfInputs + 1);
                        if (err != Error.OK)
                        {
                            Log.Warn("DeleteRedundantInputs", "DeleteLowEntities failed. " + err);
                            return;
                        }
                    }
                }

                serverIndex++;
            }
        }

        /// <summary>
        /// Deletes all low entities from a certain number on
        /// </summary>
        private Error DeleteLowEntities(int serverIndex, int fromNr)
        {
            VideoServerEntity videoServerEntity = VideoServer.VideoServers[serverIndex];
            VideoServerEntity originalEntity = VideoServer.OriginalVideoServers[serverIndex];

            // Iterating a copy of Children lets the loop remove entries without breaking the
            // enumerator. Input numbers are treated as 1-based, with fromNr the first number to
            // go.
            foreach (HeavyweightEntity entity in new List<HeavyweightEntity>(videoServerEntity.Children))
            {
                if (entity is DigitalInputLow lowEntity && lowEntity.InputNumber >= fromNr)
                {
                    // The entity agent deletes first. On failure the method returns at once,
                    // keeping earlier deletions and leaving the original snapshot untouched.
                    Error err = EntityAgent.DeleteEntity(lowEntity.ID, VmsTimeout.Default);
                    if (err != Error.OK)
                    {
                        return err;
                    }

                    Log.Warn("DeleteLowEntities", lowEntity + " deleted because it is a duplicate or no longer supported by this device");
                    // The local list drops only entities whose delete the agent confirmed.
                    videoServerEntity.Children.Remove(entity);
                }
            }

            // The same inputs leave the original snapshot without a second agent call, so it no
            // longer holds the entities just deleted.
            foreach (HeavyweightEntity entity in new List<HeavyweightEntity>(originalEntity.Children))
            {
                if (entity is DigitalInputLow lowEntity && lowEntity.InputNumber >= fromNr)
                {
                    originalEntity.Children.Remove(entity);
                }
            }

            return Error.OK;
        }

        /// <summary>
        /// Deletes all higher entities from a certain Number on
        /// </summary>
        private Error DeleteHighEntities(int serverIndex, int fromNr)
        {
            // Follows the same steps as DeleteLowEntities, applied to DigitalInputHigh children.
            VideoServerEntity videoServerEntity = VideoServer.VideoServers[serverIndex];
            VideoServerEntity originalEntity = VideoServer.OriginalVideoServers[serverIndex];

            foreach (HeavyweightEntity entity in new List<HeavyweightEntity>(videoServerEntity.Children))
            {
                if (entity is DigitalInputHigh highEntity && highEntity.InputNumber >= fromNr)
                {
                    Error err = EntityAgent.DeleteEntity(highEntity.ID, VmsTimeout.Default);
                    if (err != Error.OK)
                    {
                        return err;
                    }

                    Log.Warn("DeleteHighEntities", highEntity + " deleted because it is a duplicate or no longer supported by this device");
                    videoServerEntity.Children.Remove(entity);
                }
            }

            foreach (HeavyweightEntity entity in new List<HeavyweightEntity>(originalEntity.Children))
            {
                if (entity is DigitalInputHigh highEntity && highEntity.InputNumber >= fromNr)
                {
                    originalEntity.Children.Remove(entity);
                }
            }

            return Error.OK;
        }

        /// <summary>
        /// Checks for missing entities and creates them.
        /// </summary>
        private void GenerateMissingInputs()
        {
            // go in all videoserver entities and count the amount of existing inputs with 
            // type DigitalInputLow and High
            int serverIndex = 0;
            // Unlike the deletion pass, creation runs for every server, with no device group check
            // and no ConversionInProgress check.
            foreach (VideoServerEntity server in VideoServer.VideoServers)
            {
                int highEntityCount = 0;
                foreach (HeavyweightEntity highEntity in server.Children)
                {
                    if (highEntity.Type == EntityType.DigitalInputHigh)
                    {
                        highEntityCount++;
                    }
                }

                int lowEntityCount = 0;
                foreach (HeavyweightEntity lowEntity in server.Children)
                {
                    if (lowEntity.Type == EntityType.DigitalInputLow)
                    {
                        lowEntityCount++;
                    }
                }

                // Example: NoOfInputs 5 with two high entities calls
                // CreateInputHighEntities(serverIndex, 3, 5). Starting at count+1 presumes the
                // existing inputs occupy numbers 1 to count.
                int currentNoOfInputs = VideoServer.DeviceDefinitions[serverIndex].NoOfInputs;


                // now compare those values with device definition
                if (currentNoOfInputs > highEntityCount)
                {
                    // create not existing digital input high entities now
                    Error err = CreateInputHighEntities(serverIndex, highEntityCount + 1, currentNoOfInputs);
                    if (err != Error.OK)
                    {
                        Log.Warn("GenerateMissingInputs", "CreateInputHighEntities failed. " + err);
                        // As in the deletion pass, a failure ends the whole loop, leaving later
                        // servers unfilled.
                        return;
                    }
                }

                if (currentNoOfInputs > lowEntityCount)
                {
                    // create not existing digital input low entities now
                    Error err = CreateInputLowEntities(serverIndex, lowEntityCount + 1, currentNoOfInputs);
                    if (err != Error.OK)
                    {
                        Log.Warn("GenerateMissingInputs", "CreateInputLowEntities failed. " + err);
                        return;
                    }
                }

                serverIndex++;
            }
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);
            // Rebuilds the source list from ItemList in display order. The foreach throws a
            // NullReferenceException if ItemList is still null, that is, before any
            // UpdateViewModel.
            List<MultiConfigEx<MultiDigitalInputItem>> test = new List<MultiConfigEx<MultiDigitalInputItem>>();

            foreach (MultiConfigViewModel<MultiDigitalInputItem> entity in ItemList)
            {
                test.Add(entity.GetMultiConfig());
            }

            // The list is replaced rather than updated in place, so an earlier reference to
            // MultiDigitalInputItems still holds the old items.
            VideoServer.MultiDigitalInputItems = test;
        }

        /// <summary>
        /// Single sink for item changes from both hooks set in UpdateViewModel, forwarded to the
        /// base multi-config change handling.
        /// </summary>
        public void OnItemPropertyChanged()
        {
            OnMultiConfigValueChanged();
        }
    }
}
