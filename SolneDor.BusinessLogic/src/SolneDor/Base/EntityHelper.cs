/*
 * Static helpers that find related entities through an installation's entity agent. One group
 * pairs complementary action entities under the same physical parent, such as high/low, on/off,
 * set/cleared, start/stop, activate/deactivate and enable/disable. The other group maps video
 * sources to device manager, MDB and failover IDs. Installations are looked up by Guid through
 * InstallationManager, and failures come back as Error or MethodResult values. The video-source
 * methods build on GetReIdsForVideoSources: its REID per source feeds both the MDB lookup in
 * GetMdbId and the failover lookup on CameraManagement.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;
using SolneDor.Base;
using System.Linq;

namespace SolneDor.Base
{
    public class EntityHelper
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(EntityHelper));

        /// <summary>
        /// Precondition: the installation must be known, because the result of GetInstallation is
        /// dereferenced without a check. The helpers below that call this method depend on the same
        /// condition.
        /// </summary>
        public static IEntityAgent GetEntityAgent(Guid installationID)
        {
            return InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent;
        }

        /// <summary>
        /// An unknown installation is logged and reported as UNKNOWN_ERROR. Otherwise the
        /// agent-based overload does the work.
        /// </summary>
        public static MethodResult<Dictionary<long, long>> GetCorrespondingEntities(Guid installationID, EntityType type)
        {
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
            if (installation == null)
            {
                Log.Info("GetCorrespondingEntities", "Installation unknown: " + installationID);
                return new MethodResult<Dictionary<long, long>>(new Error(ErrorCode.UNKNOWN_ERROR));
            }

            return GetCorrespondingEntities(installation.EntityAgent, type);
        }

        /// <summary>
        /// Only DIGITAL_INPUT_HIGH and DIGITAL_OUTPUT_HIGH get a visitor, and any other type
        /// returns UNKNOWN_ERROR. The chosen visitor decides which entities are searched and which
        /// type they are paired with.
        /// </summary>
        public static MethodResult<Dictionary<long, long>> GetCorrespondingEntities(IEntityAgent entityAgent, EntityType type)
        {
            if (entityAgent == null)
            {
                Log.Info("GetCorrespondingEntities", "No entityAgent given");
                return new MethodResult<Dictionary<long, long>>(new Error(ErrorCode.UNKNOWN_ERROR));
            }

            CorrespondingEntitiesVisitor originalVisitor = null;
            if (type == (EntityType)EntityType.DIGITAL_INPUT_HIGH)
                originalVisitor = new CorrespondingEntitiesVisitorDigitalInputHigh(entityAgent);
            if (type == (EntityType)EntityType.DIGITAL_OUTPUT_HIGH)
                originalVisitor = new CorrespondingEntitiesVisitorDigitalOutputHigh(entityAgent);

            if (originalVisitor == null)
            {
                Log.Info("GetCorrespondingEntities", "Not implemented for type: " + type);
                return new MethodResult<Dictionary<long, long>>(new Error(ErrorCode.UNKNOWN_ERROR));
            }
            return GetCorrespondingEntities(entityAgent, originalVisitor);
        }

        /// <summary>
        /// Pairs each entity from the visitor's first list with the first entity of the
        /// corresponding type that has the same physical parent and that the visitor accepts. The
        /// result maps the first ID to its partner's ID. Partners are not used up, so inputs 10 and
        /// 11 under parent 5, with partners 20 (parent 5) and 21 (parent 6), give {10→20, 11→20} if
        /// the visitor accepts both. Entities with no lightweight counterpart or no partner get no
        /// key.
        /// </summary>
        private static MethodResult<Dictionary<long, long>> GetCorrespondingEntities(IEntityAgent entityAgent, CorrespondingEntitiesVisitor visitor)
        {
            if (entityAgent == null)
            {
                Log.Info("GetCorrespondingEntities", "No entityAgent given");
                return new MethodResult<Dictionary<long, long>>(new Error(ErrorCode.UNKNOWN_ERROR));
            }
            if (visitor == null)
            {
                Log.Info("GetCorrespondingEntities", "No visitor given");
                return new MethodResult<Dictionary<long, long>>(new Error(ErrorCode.UNKNOWN_ERROR));    
            }

            // If either visitor call fails, the method returns that visitor's error before any
            // pairing starts.
            MethodResult<List<HeavyweightEntity>> getEntities = visitor.GetHeavyeightEntities();
            if (getEntities.Result != Error.OK)
            {
                Log.Info("GetCorrespondingEntities", "Error getting entities from visitor: " + visitor.GetType().Name + ", " + getEntities.Result);
                return new MethodResult<Dictionary<long, long>>(getEntities.Result);
            }

            MethodResult<List<HeavyweightEntity>> getTypeEntities = visitor.GetHeavyeightEntitiesOfCorrespondingType();
            if (getTypeEntities.Result != Error.OK)
            {
                Log.Info("GetCorrespondingEntities", "Error getting entities of corresponding type from visitor: " + visitor.GetType().Name + ", " + getTypeEntities.Result);
                return new MethodResult<Dictionary<long, long>>(getTypeEntities.Result);
            }

            Dictionary<long, long> directIDs = new Dictionary<long, long>();

            foreach (HeavyweightEntity findEntity in getEntities.ReturnValue)
            {
                LightweightEntity lightEntity = entityAgent.GetLightweightEntity(findEntity.ID);
                if (lightEntity != null)
                {
                    // Each pair that is tried costs one lightweight lookup, so the work grows with
                    // the product of the two list sizes.
                    foreach (HeavyweightEntity inputEntity in getTypeEntities.ReturnValue)
                    {
                        LightweightEntity inputLightEntity = entityAgent.GetLightweightEntity(inputEntity.ID);
                        if (inputLightEntity != null &&
                            lightEntity.PhysicalParentID == inputLightEntity.PhysicalParentID &&
                            visitor.CorrespondEntities(findEntity, inputEntity))
                        {
                            directIDs.Add(findEntity.ID, inputEntity.ID);
                            // The break keeps the first accepted partner. A later match under the
                            // same parent is ignored.
                            break;
                        }
                    }
                }
            }
            return new MethodResult<Dictionary<long, long>>(directIDs);
        }

        /// <summary>
        /// Finds the partner in two steps. The ID-based overload finds the partner ID, then the
        /// entity agent turns that ID into a lightweight entity. A partner ID with no lightweight
        /// entity gives OBJECT_NOT_FOUND, and both error paths return a null value with the error.
        /// The entity must not be null, because its InstallationID is read first.
        /// </summary>
        public static MethodResult<LightweightEntity> GetCorrespondingEntity(LightweightEntity entity)
        {
            long correspondingID;
            Error getCorresponding = GetCorrespondingEntity(entity.InstallationID, entity.ID, out correspondingID);
            if (getCorresponding != Error.OK)
                return new MethodResult<LightweightEntity>(getCorresponding, (LightweightEntity)null);

            LightweightEntity correspondingEntity = InstallationManager.GetInstance().GetInstallation(entity.InstallationID).EntityAgent.GetLightweightEntity(correspondingID);
            if (correspondingEntity == null)
                return new MethodResult<LightweightEntity>(new Error(ErrorCode.OBJECT_NOT_FOUND), (LightweightEntity)null);

            return new MethodResult<LightweightEntity>(Error.OK, correspondingEntity);
        }

        /// <summary>
        /// The input's type chooses the partner type and the number the partner must share. The
        /// partner is then searched among the direct children of a tree loaded from the input's
        /// physical parent. Example: a DIGITAL_INPUT_HIGH with InputNumber 3 gives partner type
        /// DIGITAL_INPUT_LOW and index 3, so the first DIGITAL_INPUT_LOW child with InputNumber 3
        /// is returned. outputID stays 0 unless Error.OK is returned.
        /// </summary>
        public static Error GetCorrespondingEntity(Guid installationID, long inputID, out long outputID)
        {
            IEntityAgent entityAgent = GetEntityAgent(installationID);

            outputID = 0;

            LightweightEntity inputLE = entityAgent.GetLightweightEntity(inputID);
            if (inputLE == null)
                return new Error(ErrorCode.INVALID_OBJECT);

            HeavyweightEntity inputHE;
            List<int> outputTypes;
            int outputIndex;

            // The outer switch checks the lightweight type, so only supported kinds load a
            // heavyweight entity. The inner switch checks the heavyweight type again, and that
            // type is what the casts rely on.
            switch ((EntityType)inputLE.Type)
            {
                case EntityType.DIGITAL_INPUT_HIGH:
                case EntityType.DIGITAL_INPUT_LOW:
                case EntityType.DIGITAL_OUTPUT_HIGH:
                case EntityType.DIGITAL_OUTPUT_LOW:
                case EntityType.INPUT_ON:
                case EntityType.INPUT_OFF:
                case EntityType.OUTPUT_ON:
                case EntityType.OUTPUT_OFF:
                case EntityType.SPCAREATRIGGER_CLEARED:
                case EntityType.SPCAREATRIGGER_SET:
                case EntityType.START_RECORDING:
                case EntityType.STOP_RECORDING:
                case EntityType.ACTIVATE_PROFILE:
                case EntityType.DEACTIVATE_PROFILE:
                case EntityType.ENABLE_ALARM:
                case EntityType.DISABLE_ALARM:
                    MethodResult<HeavyweightEntity> getInputHE = entityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(inputID);
                    if (getInputHE.Result != Error.OK)
                        return getInputHE.Result;

                    inputHE = getInputHE.ReturnValue;

                    // In each case, outputTypes[0] is the partner type. A second entry (LAYER,
                    // SPS_DEVICE or SPC_DEVICE) is only passed on to the tree query. outputIndex
                    // is the input, output or area number the partner must have too.
                    switch ((EntityType)inputHE.Type)
                    {
                        case EntityType.DIGITAL_INPUT_HIGH:
                            outputIndex = ((DigitalInputHigh)inputHE).InputNumber;
                            outputTypes = new List<int> { (int)EntityType.DIGITAL_INPUT_LOW, (int)EntityType.LAYER };
                            break;
                        case EntityType.DIGITAL_INPUT_LOW:
                            outputIndex = ((DigitalInputLow)inputHE).InputNumber;
                            outputTypes = new List<int> { (int)EntityType.DIGITAL_INPUT_HIGH, (int)EntityType.LAYER };
                            break;

                        case EntityType.DIGITAL_OUTPUT_HIGH:
                            outputIndex = ((DigitalOutputHigh)inputHE).OutputNumber;
                            outputTypes = new List<int> { (int)EntityType.DIGITAL_OUTPUT_LOW, (int)EntityType.LAYER };
                            break;
                        case EntityType.DIGITAL_OUTPUT_LOW:
                            outputIndex = ((DigitalOutputLow)inputHE).OutputNumber;
                            outputTypes = new List<int> { (int)EntityType.DIGITAL_OUTPUT_HIGH, (int)EntityType.LAYER };
                            break;

                        case EntityType.INPUT_ON:
                            outputIndex = ((SPSInputOn)inputHE).InputNumber;
                            outputTypes = new List<int> { (int)EntityType.INPUT_OFF, (int)EntityType.SPS_DEVICE };
                            break;
                        case EntityType.INPUT_OFF:
                            outputIndex = ((SPSInputOff)inputHE).InputNumber;
                            outputTypes = new List<int> { (int)EntityType.INPUT_ON, (int)EntityType.SPS_DEVICE };
                            break;

                        case EntityType.OUTPUT_ON:
                            outputIndex = ((SPSOutputOn)inputHE).OutputNumber;
                            outputTypes = new List<int> { (int)EntityType.OUTPUT_OFF, (int)EntityType.SPS_DEVICE };
                            break;
                        case EntityType.OUTPUT_OFF:
                            outputIndex = ((SPSOutputOff)inputHE).OutputNumber;
                            outputTypes = new List<int> { (int)EntityType.OUTPUT_ON, (int)EntityType.SPS_DEVICE };
                            break;

                        case EntityType.SPCAREATRIGGER_CLEARED:
                            outputIndex = ((SPCAreaTrigger)inputHE).AreaNumber;
                            outputTypes = new List<int> { (int)EntityType.SPCAREATRIGGER_SET, (int)EntityType.SPC_DEVICE };
                            break;
                        case EntityType.SPCAREATRIGGER_SET:
                            outputIndex = ((SPCAreaTrigger)inputHE).AreaNumber;
                            outputTypes = new List<int> { (int)EntityType.SPCAREATRIGGER_CLEARED, (int)EntityType.SPC_DEVICE };
                            break;

                        // Recording, profile and alarm actions have no number, so outputIndex is 0
                        // and the first child of the partner type is taken.
                        case EntityType.START_RECORDING:
                            outputIndex = 0;
                            outputTypes = new List<int> { (int)EntityType.STOP_RECORDING };
                            break;
                        case EntityType.STOP_RECORDING:
                            outputIndex = 0;
                            outputTypes = new List<int> { (int)EntityType.START_RECORDING };
                            break;

                        case EntityType.ACTIVATE_PROFILE:
                            outputIndex = 0;
                            outputTypes = new List<int> { (int)EntityType.DEACTIVATE_PROFILE };
                            break;
                        case EntityType.DEACTIVATE_PROFILE:
                            outputIndex = 0;
                            outputTypes = new List<int> { (int)EntityType.ACTIVATE_PROFILE };
                            break;

                        case EntityType.ENABLE_ALARM:
                            outputIndex = 0;
                            outputTypes = new List<int> { (int)EntityType.DISABLE_ALARM };
                            break;
                        case EntityType.DISABLE_ALARM:
                            outputIndex = 0;
                            outputTypes = new List<int> { (int)EntityType.ENABLE_ALARM };
                            break;

                        default:
                            return new Error(ErrorCode.INVALID_OBJECT);
                    }
                    break;

                default:
                    return new Error(ErrorCode.INVALID_OBJECT);
            }

            // The tree is rooted at the input's physical parent, so only a partner under the same
            // device can be found.
            long deviceManagementID = entityAgent.GetLightweightEntity(inputHE.ID).PhysicalParentID;

            // The tree is limited to outputTypes, and the loop below looks only at the root's
            // direct Children, not at deeper levels.
            MethodResult<HeavyweightEntity> getDigitalInputs = entityAgent.GetHeavyweightEntitiesAsTree(deviceManagementID, outputTypes, 2, VmsTimeout.Default);
            if (getDigitalInputs.Result != Error.OK)
                return getDigitalInputs.Result;

            foreach (HeavyweightEntity actionsNode in getDigitalInputs.ReturnValue.Children)
            {
                // Children of the second type in outputTypes fail this test and are skipped.
                if ((int)actionsNode.Type == outputTypes[0])
                {
                    switch ((EntityType)actionsNode.Type)
                    {
                        case EntityType.DIGITAL_INPUT_HIGH:
                            if (((DigitalInputHigh)actionsNode).InputNumber == outputIndex)
                            {
                                outputID = actionsNode.ID;
                                return Error.OK;
                            }
                            break;

                        case EntityType.DIGITAL_INPUT_LOW:
                            if (((DigitalInputLow)actionsNode).InputNumber == outputIndex)
                            {
                                outputID = actionsNode.ID;
                                return Error.OK;
                            }
                            break;

                        case EntityType.DIGITAL_OUTPUT_HIGH:
                            if (((DigitalOutputHigh)actionsNode).OutputNumber == outputIndex)
                            {
                                outputID = actionsNode.ID;
                                return Error.OK;
                            }
                            break;

                        case EntityType.DIGITAL_OUTPUT_LOW:
                            if (((DigitalOutputLow)actionsNode).OutputNumber == outputIndex)
                            {
                                outputID = actionsNode.ID;
                                return Error.OK;
                            }
                            break;

                        case EntityType.INPUT_ON:
                            if (((SPSInputOn)actionsNode).InputNumber == outputIndex)
                            {
                                outputID = actionsNode.ID;
                                return Error.OK;
                            }
                            break;
                        case EntityType.INPUT_OFF:
                            if (((SPSInputOff)actionsNode).InputNumber == outputIndex)
                            {
                                outputID = actionsNode.ID;
                                return Error.OK;
                            }
                            break;

                        case EntityType.OUTPUT_ON:
                            if (((SPSOutputOn)actionsNode).OutputNumber == outputIndex)
                            {
                                outputID = actionsNode.ID;
                                return Error.OK;
                            }
                            break;
                        case EntityType.OUTPUT_OFF:
                            if (((SPSOutputOff)actionsNode).OutputNumber == outputIndex)
                            {
                                outputID = actionsNode.ID;
                                return Error.OK;
                            }
                            break;

                        case EntityType.SPCAREATRIGGER_CLEARED:
                            if (((SPCAreaTrigger)actionsNode).AreaNumber == outputIndex)
                            {
                                outputID = actionsNode.ID;
                                return Error.OK;
                            }
                            break;
                        case EntityType.SPCAREATRIGGER_SET:
                            if (((SPCAreaTrigger)actionsNode).AreaNumber == outputIndex)
                            {
                                outputID = actionsNode.ID;
                                return Error.OK;
                            }
                            break;

                        // These kinds match on type alone, which fits the outputIndex of 0 set for
                        // them above.
                        case EntityType.START_RECORDING:
                        case EntityType.STOP_RECORDING:
                        case EntityType.ACTIVATE_PROFILE:
                        case EntityType.DEACTIVATE_PROFILE:
                        case EntityType.ENABLE_ALARM:
                        case EntityType.DISABLE_ALARM:
                            outputID = actionsNode.ID;
                            return Error.OK;

                        default:
                            break;
                    }
                }
            }

            // Reached when no direct child has both the partner type and the matching number.
            return new Error(ErrorCode.INVALID_OBJECT);
        }

        /// <summary>
        /// get string with serviceName and actionName
        /// </summary>
        public static string GetActionString(long serviceID, long actionID, Guid installationID)
        {
            string serviceName;
            string actionName;

            LightweightEntity serviceEntity = GetEntityAgent(installationID).GetLightweightEntity(serviceID);
            LightweightEntity actionEntity = GetEntityAgent(installationID).GetLightweightEntity(actionID);

            // A missing service only empties the name, but a missing action replaces the whole
            // result with the Common_NoAction text. Example: service "Cam A" with an action whose
            // localized name is "Start" gives "Cam A -> Start". With the service missing, the
            // result is " -> Start".
            if (serviceEntity != null)
                serviceName = serviceEntity.Name;
            else
                serviceName = ""; // service does not exist
                
            if (actionEntity != null)
                actionName = actionEntity.LocalizedName;
            else
                return Resource1.Common_NoAction; // this action does not exist

            return serviceName + " -> " + actionName;
        }

        /// <summary>
        /// Gets the MDB ids for video sources.
        /// The first Tuple item is MDB ID,  the second failover MDB ID
        /// </summary>
        /// <param name="videoSources">The video sources. Must be set, parentID, installationID</param>
        public static MethodResult<Dictionary<LightweightEntity, Tuple<long, long>>> GetMdbIdsForVideoSources(IEnumerable<LightweightEntity> videoSources)
        {
            // A failed REID lookup is passed straight through. Sources whose parent is not a video
            // server are left out of reIds, and so they are left out of this result too.
            var reIds = GetReIdsForVideoSources(videoSources);
            if (reIds.Result != Error.OK)
                return new MethodResult<Dictionary<LightweightEntity, Tuple<long, long>>>(reIds.Result);

            Dictionary<LightweightEntity, Tuple<long, long>> result = new Dictionary<LightweightEntity, Tuple<long, long>>();
            var sources = reIds.ReturnValue;
            foreach (var source in sources.Keys)
            {
                var reid = sources[source];
                var mdbLightweight = InstallationManager.GetLightweightEntity(source.InstallationID, reid);
                // mdbID is -1 when the device management has no MDB child. The failover is only
                // looked up for a positive mdbID, so such a source gets (-1, -1).
                long mdbID = GetMdbId(mdbLightweight);
                long failoverMdbId = -1;

                if (mdbID > 0)
                {
                    IEntityAgent entityAgent = InstallationManager.GetInstance().GetInstallation(source.InstallationID).EntityAgent;
                    if (entityAgent != null)
                    {
                        // The REID also serves as the ID of the CameraManagement entity. Its
                        // FailoverID names the failover device management, whose MDB is found with
                        // the same GetMdbId rule.
                        var cameraHeavyweight = entityAgent.GetHeavyweightEntityByID<CameraManagement>(reid);

                        if (cameraHeavyweight.Result == Error.OK && cameraHeavyweight.ReturnValue != null && cameraHeavyweight.ReturnValue.FailoverID > 0)
                        {
                            failoverMdbId = GetMdbId(InstallationManager.GetLightweightEntity(source.InstallationID, cameraHeavyweight.ReturnValue.FailoverID));
                        }
                        else
                        {
                            // This is logged whenever no positive FailoverID is found, and
                            // failoverMdbId then stays -1. mdbLightweight is not null here,
                            // because a positive mdbID means GetMdbId received an entity.
                            Log.Error("GetMdbIdsForVideoSources", "Could not load HeavyweightEntity for Failover DeviceManagement: " + mdbLightweight.Name + " with ID: " + reid);
                        }
                    }
                }
                result[source] = new Tuple<long, long>(mdbID, failoverMdbId);
            }

            return new MethodResult<Dictionary<LightweightEntity, Tuple<long, long>>>(result);
        }
        /// <summary>
        /// Gets the device manager (recording server) IDs for video sources.
        /// The first Tuple item is the device manager ID, the second its failover device manager ID
        /// (-1 when it has none).
        /// </summary>
        /// <param name="videoSources">The video sources. Must contain: InstallationID, PhysicalParentID, ID elements</param>
        public static MethodResult<Dictionary<LightweightEntity, Tuple<long, long>>> GetDmIdsWithFailoverForVideoSources(IEnumerable<LightweightEntity> videoSources)
        {
            // Unlike the MDB variant, the REID itself is reported as the device manager ID. The
            // failover ID is taken straight from CameraManagement, with no MDB lookup.
            var reIds = GetReIdsForVideoSources(videoSources);
            if (reIds.Result != Error.OK)
                return new MethodResult<Dictionary<LightweightEntity, Tuple<long, long>>>(reIds.Result);

            var result = new Dictionary<LightweightEntity, Tuple<long, long>>();
            foreach (var source in reIds.ReturnValue.Keys)
            {
                var reid = reIds.ReturnValue[source];
                long failoverDmId = -1;
                // The null-conditional calls turn a missing installation or agent into a -1
                // failover instead of an exception.
                IEntityAgent entityAgent = InstallationManager.GetInstance().GetInstallation(source.InstallationID)?.EntityAgent;
                var deviceManagement = entityAgent?.GetHeavyweightEntityByID<CameraManagement>(reid);
                if (deviceManagement != null && deviceManagement.Result == Error.OK && deviceManagement.ReturnValue != null && deviceManagement.ReturnValue.FailoverID > 0)
                {
                    failoverDmId = deviceManagement.ReturnValue.FailoverID;
                }
                // Example: REID 42 with FailoverID 43 gives (42, 43). With FailoverID 0 or no
                // loadable entity, it gives (42, -1).
                result[source] = new Tuple<long, long>(reid, failoverDmId);
            }

            return new MethodResult<Dictionary<LightweightEntity, Tuple<long, long>>>(result);
        }

        /// <summary>
        /// Returns the ID of the first logical child that is MDBMANAGEMENT or a subtype of it. It
        /// returns -1 for a null input, for an entity that is not DEVICE_MANAGEMENT, or when no
        /// such child exists. Callers compare the result against 0.
        /// </summary>
        private static long GetMdbId(LightweightEntity deviceManagementLightweightEntity)
        {
            if (deviceManagementLightweightEntity != null && deviceManagementLightweightEntity.Type == EntityType.DEVICE_MANAGEMENT)
            {
                foreach (LightweightEntity child in deviceManagementLightweightEntity.GetLogicalChildren())
                {
                    if (child.IsEqualOrSubtypeOf(EntityType.MDBMANAGEMENT))
                        return child.ID;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets the video reids for video sources. This operation can be slow
        /// </summary>
        /// <param name="videoSources">The video sources. Must contain: InstallationID, PhysicalParentID, ID elements</param>
        /// <returns>A Dictionary with videoSource (one of the function parameter) as key and their reid as value</returns>
        public static MethodResult<Dictionary<LightweightEntity, long>> GetReIdsForVideoSources(IEnumerable<LightweightEntity> videoSources)
        {
            // installationIDs is a deferred query: it runs once for the debug count and again for
            // the foreach. videoSources is filtered again for each installation, so the argument
            // must be enumerable more than once and must not change during the call.
            var installationIDs = videoSources.Select(e => e.InstallationID).Distinct();
            Log.Debug("GetReIdsForVideoSources", installationIDs.ToList().Count + " i");
            Dictionary<LightweightEntity, long> result = new Dictionary<LightweightEntity, long>();
            foreach (var installationID in installationIDs)
            {
                var installation = InstallationManager.GetInstance().GetInstallation(installationID);
                // Any unknown installation ends the whole call with Error.Unknown, and results
                // already gathered for other installations are dropped.
                if (installation == null)
                {
                    Log.Warn("GetReIdsForVideoSources", "Installation not available: " + installationID);
                    return new MethodResult<Dictionary<LightweightEntity, long>>(Error.Unknown);
                }

                Log.Debug("GetReIdsForVideoSources", "Working with installation " + installationID);
                var videoSourcesFromInstallation = videoSources.Where(e => e.InstallationID.Equals(installationID)).ToList();
                Log.Debug("GetReIdsForVideoSources", videoSourcesFromInstallation.Count() + " videosources: " + string.Join(",", videoSourcesFromInstallation));
                // Distinct parents are loaded in one batch per installation, so sources that share
                // a video server need only one fetch.
                var phyParentIDs = videoSourcesFromInstallation.Select(e => e.PhysicalParentID).Distinct().ToList();
                var videoServers = installation.EntityAgent.GetHeavyweightEntitiesByID(phyParentIDs);

                if (videoServers.Result != Error.OK)
                {
                    Log.Info("GetReIdsForVideoSources", "GetHeavyweightEntitiesByID returned " + videoServers.Result);
                    return new MethodResult<Dictionary<LightweightEntity, long>>(videoServers.Result);
                }
                foreach (var videoSource in videoSourcesFromInstallation)
                {
                    long vsParentID = videoSource.PhysicalParentID;
                    // Sources whose parent was not returned, or is not a VideoServerEntity, get no
                    // entry. Callers see them as missing keys, not as an error.
                    VideoServerEntity vsHeavyweight = videoServers.ReturnValue.Find(entity => { return (entity.ID == vsParentID); }) as VideoServerEntity;

                    //read out only required information, otherwise caching process could get confused by different LE within result and cached objects
                    //this hurts. do not copy the object. simple to re-correlate fail-over ids
                    if (vsHeavyweight != null)
                    {
                        result[videoSource] = vsHeavyweight.REID;
                    }
                }
            }
            return new MethodResult<Dictionary<LightweightEntity, long>>(result);
        }
    }
}
