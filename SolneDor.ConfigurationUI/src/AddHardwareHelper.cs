/*
 * Builds, copies and stores device entity trees for the configuration UI, working against the
 * installation currently in config mode. CreateDevice and CopyDevice choose a type-specific
 * builder by testing the requested type against a fixed list of base types. Each builder returns
 * an unsaved entity tree plus TreeLocation entries that place its entities in the physical and
 * logical trees. StoreDevice then flattens that tree, pairs each entity with its locations, adds
 * everything in one bulk call and deletes what it can when the add fails. Entity IDs all come from
 * NextID, and the agent and branch IDs are read from the application view model on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Windows;
using SolneDor.DataAccess;
using SolneDor.TextResources;
using System.Net.NetworkInformation;
using System.ServiceModel;

namespace SolneDor.ConfigurationUI
{
    public partial class AddHardwareHelper
    {
        #region Member

        /// <summary>
        /// Shared logger for the whole partial class; the video server builders log their failures
        /// through it.
        /// </summary>
        private static SolneDor.Base.Logger Log = SolneDor.Base.LoggerFactory.GetLogger(typeof(AddHardwareHelper));

        #endregion

        #region Property

        /// <summary>
        /// Resolved again on every access from the installation whose ID the view model holds as
        /// the config-mode installation, so changing that ID changes which agent every method here
        /// talks to. The property is virtual, so a derived class can supply another agent.
        /// </summary>
        protected virtual IEntityAgent ConfigModeEntityAgent
        {
            get
            {
                return InstallationManager.GetInstance().GetInstallation(Controls.ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent;
            }
        }

        /// <summary>
        /// ID of path in module tree below which devices are created
        /// </summary>
        protected virtual long BranchDevicesID
        {
            get
            {
                // Scans the physical children of the current config-mode branch and returns the ID
                // of the first whose type value is 3010. With no such child it falls back to 101.
                // Every builder places its new device root under this ID.
                foreach (LightweightEntity entityMDB in ConfigModeEntityAgent.GetLightweightEntity(Controls.ApplicationViewModel.ViewModel.ConfigModeBranchID).GetPhysicalChildren())
                {
                    // find first DevicePath child branch of DevicesBranch
                    if ((long)entityMDB.Type == 3010)
                        return entityMDB.ID;
                }
                // if nothing found return the default branch id for system devices
                return 101;
            }
        }

        /// <summary>
        /// ID of path in module tree below which devices are created
        /// </summary>
        protected virtual long BranchPathID
        {
            get
            {
                // Returns the same value as the view model's config-mode branch. Video and audio
                // sources use it as their logical parent, while the device root goes under
                // BranchDevicesID.
                return Controls.ApplicationViewModel.ViewModel.ConfigModeBranchID;
            }
        }

        /// <summary>
        /// Next entity id
        /// </summary>
        protected virtual long NextID
        {
            get
            {
                // Each read asks the agent for an ID. The builders treat every read as a fresh ID
                // and read it once per entity they create, so adding or removing a read shifts
                // which numbers later entities get.
                return ConfigModeEntityAgent.NextId;
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Sets the installation id of an entity and all it's children
        /// because of a bug it was possible to have different installation id's within one tree
        /// so this function can be used to enforce the 'within one tree the same installation' rule
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="installationID"></param>
        public void SetInstallationID(HeavyweightEntity entity, Guid installationID)
        {
            // A null entity is accepted so that CreateDevice can call this even after no builder
            // produced a device.
            if (entity == null)
                return;

            // The list serves as a stack: the last entry is taken, stamped, removed, and its
            // children are pushed, so the tree is walked depth-first without recursion. Example: a
            // root with children A and B, where A has child C, is visited as root, B, A, C.
            List<HeavyweightEntity> queue = new List<HeavyweightEntity>();
            queue.Add(entity);

            while (queue.Count > 0)
            {
                HeavyweightEntity entry = queue[queue.Count - 1];
                entry.InstallationID = installationID;
                queue.RemoveAt(queue.Count - 1);
                queue.AddRange(entry.Children);
            }
        }

        internal bool IsNameUnique(string name, out string message, out string description)
        {
            // Asks the agent whether the name is unused among entities of the DEVICE type, passing
            // -1 as the entity ID argument. On success both out strings are empty. Otherwise the
            // message embeds the name through the resource format string and the description gives
            // the fixed explanation text.
            if (ConfigModeEntityAgent.CheckNameIsUniqueForEntityType(name, Definitions.DEVICE, -1))
            {
                message = string.Empty;
                description = string.Empty;
                return true;
            }

            message = String.Format(Resource1.AddEntityNameNotUniqueDefault, name);
            description = Resource1.AddEntityNameNotUniqueDescription;
            return false;
        }

        internal virtual Error CreateDevice(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            // The result starts as Unknown and both outs start as null, so an unmatched type
            // returns Unknown with no device and no locations.
            Error result = Error.Unknown;

            newDevice = null;
            treeLocations = null;

            // The tests run top to bottom, and the first base type that equals or is an ancestor
            // of the requested type wins. A type derived from two listed bases is therefore built
            // by the earlier branch, and reordering branches changes which builder handles such
            // types.
            if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.VIDEO_SERVER, createInfo.Type))
            {
                result = CreateVideoServer(createInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.MICROSOFT_ANALYTICS_3D, createInfo.Type))
            {
                result = CreateAnalyticsServer3DDevice(createInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.VIDEO_ANALYSIS_OV_CHANNEL, createInfo.Type))
            {
                result = CreateVideoAnalysis(createInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.EXT_TDSI_DEVICE, createInfo.Type))
            {
                result = CreateTDSI(createInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.EXT_SIPASS_DEVICE, createInfo.Type))
            {
                result = CreateSiPass(createInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.EXT_SPC_DEVICE, createInfo.Type))
            {
                result = CreateSPC(createInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.EXT_ATS_DEVICE, createInfo.Type))
            {
                result = CreateATS(createInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.EXT_SCHNEIDER_DEVICE, createInfo.Type))
            {
                result = CreateSchneiderIntercom(createInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.AUDIO_SERVER, createInfo.Type))
            {
                result = CreateAudioServer(createInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.EXT_SPS_SERVER, createInfo.Type))
            {
                result = CreateSPS(createInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.GENERIC_NETWORK_DEVICE, createInfo.Type))
            {
                result = CreateGenericNetworkDevice(createInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.ACCESS_CONTROL, createInfo.Type))
            {
                result = CreateAccessControlDevice(createInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.ANALYTICS_LPR, createInfo.Type))
            {
                result = CreateLPRLane(createInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.VCA_API_CHANNEL, createInfo.Type))
            {
                result = CreateApiChannel(createInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.DISPLAY_VIDEOWALL, createInfo.Type))
            {
                result = CreateVideowallScreen(createInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.DISPLAY_BARCO, createInfo.Type))
            {
                result = CreateBarcoScreenScrapingSource(createInfo, out newDevice, out treeLocations);
            }
            else
            {
                // hardware not supported by SolneDor configuration application
                result = Error.Unknown;
            }

            // Runs for every outcome. When no builder matched or a builder returned early,
            // newDevice is null and the call does nothing. Otherwise the whole new tree, including
            // every child the builder attached, gets the agent's installation ID.
            SetInstallationID(newDevice, ConfigModeEntityAgent.InstallationID);

            return result;
        }

        internal Error CopyDevice(CopyDeviceInfo copyInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;

            newDevice = null;
            treeLocations = null;

            // Loads the original device from the agent as a heavyweight tree, passing 2 as the
            // last argument. If the load fails, Unknown is returned and both outs stay null.
            // Otherwise the loaded tree goes to the overload below, which reworks that tree into
            // the copy.
            MethodResult<HeavyweightEntity> copyEntValue = ConfigModeEntityAgent.GetHeavyweightEntitiesAsTree(copyInfo.OriginalDeviceID, null, 2);
            if (copyEntValue.Result != Error.OK)
            {
                return result;
            }

            return CopyDevice(copyInfo, copyEntValue.ReturnValue, out newDevice, out treeLocations);
        }

        internal Error CopyDevice(CopyDeviceInfo copyInfo, HeavyweightEntity entity, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;

            newDevice = null;
            treeLocations = null;

            // A null tree returns Unknown with both outs null.
            if (entity == null)
                return result;

            // Video servers get the dedicated copy, which renumbers channels and resets options
            // according to CopyDeviceInfo. The listed device families share the generic copy,
            // which only renames and renumbers. Every other type yields Unknown. Unlike
            // CreateDevice, this path does not restamp installation IDs, so the copy keeps those
            // of the loaded tree.
            if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.VIDEO_SERVER, entity.Type))
            {
                result = CopyVideoServer((VideoServerEntity)entity, copyInfo, out newDevice, out treeLocations);
            }
            else if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.EXT_TDSI_DEVICE, entity.Type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.EXT_SPC_DEVICE, entity.Type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.EXT_ATS_DEVICE, entity.Type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.EXT_SCHNEIDER_DEVICE, entity.Type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.GENERIC_NETWORK_DEVICE, entity.Type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.EXT_SPS_SERVER, entity.Type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.DISPLAY_BARCO, entity.Type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.DISPLAY_VIDEOWALL, entity.Type))
            {
                result = CopyDeviceGeneric((DeviceEntity)entity, copyInfo, out newDevice, out treeLocations);
            }

            else
            {
                // hardware not supported by SolneDor configuration application
                result = Error.Unknown;
            }

            return result;
        }

        internal bool CanCopy(EntityType type)
        {
            // Only single element support
            if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.VIDEO_ANALYSIS_OV_CHANNEL, type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.ANALYTICS_LPR, type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)2704, type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)2701, type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)260, type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)2702, type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.VCA_API_CHANNEL, type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.AUDIO_SERVER, type))
            {
                return false;
            }

            return true;
        }

        public SolneDor.Base.Error StoreDevice(SolneDor.BusinessLogic.HeavyweightEntity device,
            IEnumerable<TreeLocation> treeLocations)
        {
            // The queue drives a breadth-first walk. locations is a searchable copy of the
            // caller's entries. schedulerIDs collects children that must be removed again if the
            // add fails.
            SolneDor.Base.Error result = SolneDor.Base.Error.Unknown;
            Queue<HeavyweightEntity> queue = new Queue<HeavyweightEntity>();
            List<TreeLocation> locations = new List<TreeLocation>(treeLocations);
            List<long> schedulerIDs = new List<long>();

            // The caller's Enabled flag is kept here and written back with a separate SetEntity
            // call, but only after the bulk add succeeded.
            bool isEnabled = device.Enabled;
            device.Enabled = false; // disable device in case we have to delete it later

            List<Tuple<HeavyweightEntity, long, long, long, long>> entities = new List<Tuple<HeavyweightEntity, long, long, long, long>>();
            queue.Enqueue(device);
            // Each entity becomes one tuple of (entity, physical parent, physical index, logical
            // parent, logical index), taken from the treeLocations entries with its ID and the
            // matching tree type. Because the walk is breadth-first, parents come before their
            // children in the list sent to AddEntities.
            while (queue.Count > 0)
            {
                HeavyweightEntity currentEntity = queue.Dequeue();
                TreeLocation logicalLoc = locations.Find(loc => loc.EntityID == currentEntity.ID && loc.TreeType == TreeType.LogicalTree);
                TreeLocation physicalLoc = locations.Find(loc => loc.EntityID == currentEntity.ID && loc.TreeType == TreeType.PhysicalTree);
                entities.Add(new Tuple<HeavyweightEntity, long, long, long, long>(
                    currentEntity,
                    physicalLoc.ParentID, physicalLoc.Index,
                    logicalLoc.ParentID, logicalLoc.Index));

                foreach (HeavyweightEntity child in currentEntity.Children)
                {
                    queue.Enqueue(child);
                    // Only children are tested, never the device root itself. Scheduler-type
                    // children are remembered so they can be deleted explicitly on failure.
                    if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.SCHEDULER, child.Type))
                    {
                        schedulerIDs.Add(child.ID);
                    }
                }
            }

            // One bulk call adds every collected entity. The call's own result and the per-entity
            // results inside ReturnValue are both checked below.
            var bulkResult = ConfigModeEntityAgent.AddEntities(entities);

            result = bulkResult.Result;
            // A call that succeeded overall can still carry per-entity errors, and any one of them
            // turns the whole store into a failure.
            if (result == SolneDor.Base.Error.OK && bulkResult.ReturnValue.ContainsError())
            {
                result = bulkResult.ReturnValue.GetAnyError();
            }

            if (result != SolneDor.Base.Error.OK)
            {
                // Delete all sch entities that were not added.
                // So the configurationUI can add scheduler after all modules have performed there
                // post actions
                foreach (var id in schedulerIDs)
                {
                    // Each remembered scheduler is deleted by ID before the device root.
                    ConfigModeEntityAgent.DeleteEntity(id);
                }

                // The device root is deleted by its ID after the schedulers.
                ConfigModeEntityAgent.DeleteEntity(device.ID);
                // Return the most fitting error code (single>bulk)
                if (bulkResult.Result != SolneDor.Base.Error.OK)
                {
                    result = bulkResult.Result;
                }
                else
                {
                    result = bulkResult.ReturnValue.GetAnyError();
                }
            }
            else if (isEnabled)
            {
                device.Enabled = true;
                result = ConfigModeEntityAgent.SetEntity(device);
            }
            return result;
        }

        #endregion
    }
}
