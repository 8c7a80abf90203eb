/*
 * Scans the configuration for two kinds of cross-branch inconsistency and returns one result per
 * finding. It first groups sub-core services by branch ID and reports any branch that holds more
 * than one. Only when more than one Global entity exists does it then load the full heavyweight
 * tree and sort every entity reachable from entity 0 into buckets by branch. It then runs a
 * reference search for each bucket. Each found reference is judged by rules that depend on whether
 * the bucket is branch 0 and on the referenced entity's type. Some types are handed to per-type
 * helpers, which test the entity's own ID fields through IsEntityIDInBranch.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls.ViewModels.Configuration
{
    /// <summary>
    /// Holds no state besides the constant, so one instance can run Check any number of times.
    /// </summary>
    public class ConfigModeIntegrityCheck
    {
        /// <summary>
        /// Start and end service actions whose ServiceID equals this value are skipped by the alarm
        /// check instead of being resolved to a branch.
        /// </summary>
        private const long NoServiceID = 1053L;

        /// <summary>
        /// checks the database on references to entities in other branches
        /// </summary>
        /// <returns>not empty list if inconsistencies were found, empty list if everything ok</returns>
        public List<ConfigModeIntegrityCheckResult> Check(IEntityAgent agent)
        {
            // Results accumulate in discovery order: sub-core duplicates first, then reference
            // findings bucket by bucket.
            List<ConfigModeIntegrityCheckResult> results = new List<ConfigModeIntegrityCheckResult>();

            List<LightweightEntity> subCoreServices = agent.GetLightweightEntitiesByType(EntityType.SubCoreService);
            List<long> branchIDs = new List<long>();
            foreach (LightweightEntity subCore in subCoreServices)
            {
                if (!branchIDs.Contains(subCore.GetBranchID()))
                {
                    // Collects every sub-core service sharing this branch. Example: services A, B
                    // and C in branch 4 and D in branch 7 give one result for branch 4 naming A
                    // and B, the first two FindAll returned, and none for branch 7; C is never
                    // named.
                    List<LightweightEntity> subCoreServicesInBranch = subCoreServices.FindAll(entity => subCore.GetBranchID() == entity.GetBranchID());
                    if (subCoreServicesInBranch.Count > 1)
                    {
                        results.Add(new ConfigModeIntegrityCheckResult(
                            ConfigModeIntegrityCheckResultType.TwoSubCoreServices,
                            subCoreServicesInBranch[0], subCoreServicesInBranch[1]));
                    }

                    // The branch is recorded whether or not a duplicate was found, so each branch
                    // is examined once however many sub-core services it holds.
                    branchIDs.Add(subCore.GetBranchID());
                }
            }

            // The reference scan runs only when more than one Global entity exists; with one or
            // none, only sub-core duplicates can be reported.
            if (agent.GetLightweightEntitiesByType(EntityType.Global).Count > 1)
            {
                // Loads the heavyweight tree from entity 0 with an empty list argument; FindEntity
                // later walks this tree to get the typed entity behind a reference. If the load
                // does not return OK, the whole reference scan is skipped and no result is added
                // for it.
                MethodResult<HeavyweightEntity> globalGroupTree = agent.GetHeavyweightEntitiesAsTree(0, new List<int>());
                if (globalGroupTree.Result == Error.OK)
                {
                    EntityReferenceSearch referenceSearch = new EntityReferenceSearch();
                    // Maps each branch ID to the IDs of entities reachable from entity 0 through
                    // logical children, so entities outside that hierarchy are never searched.
                    Dictionary<long, List<long>> entitiesInBranches = DivideEntitiesIntoBranches(agent);
                    foreach(long entityBranchID in entitiesInBranches.Keys) {
                        // Searches the tree for references involving this bucket's entity IDs; a
                        // bucket whose search does not return OK is skipped silently.
                        MethodResult<List<EntityReferenceSearchResult>> resultSearchReferences = referenceSearch.GetReferences(globalGroupTree.ReturnValue, entitiesInBranches[entityBranchID].ToArray());
                        if (resultSearchReferences.Result == Error.OK)
                        {
                            // Branch 0 and every other branch follow different rules, handled by
                            // the two loops below.
                            if(entityBranchID == 0)
                            {
                                foreach(var reference in resultSearchReferences.ReturnValue)
                                {
                                    // Only references whose ReferenceEntity lies outside branch 0
                                    // are examined here; same-branch references are never
                                    // reported.
                                    if(reference.ReferenceEntity.GetBranchID() != entityBranchID)
                                    {
                                        // The else-if chain is tested in order, so an entity
                                        // matching several of these types is judged by the first.
                                        // A type with a helper is reported only when the helper
                                        // finds one of the entity's own referenced IDs outside its
                                        // branch. If the tree holds no entity of that ID, or one
                                        // of another class, nothing is reported.
                                        if (reference.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.VideoServer))
                                        {
                                            // FindEntity walks the whole tree again for each such
                                            // reference, so cost grows with tree size times the
                                            // number of matching references.
                                            VideoServerEntity videoServer = FindEntity(globalGroupTree.ReturnValue, reference.ReferenceEntity.ID) as VideoServerEntity;
                                            if (videoServer != null && VideoServerContainsIllegalReference(agent, videoServer))
                                            {
                                                results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference,
                                                    reference.ReferenceEntity, reference.FoundEntity));
                                            }
                                        }
                                        else if (reference.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.GenericAccessControl))
                                        {
                                            GenericAccessControl accessControl = FindEntity(globalGroupTree.ReturnValue, reference.ReferenceEntity.ID) as GenericAccessControl;
                                            if (accessControl != null && AccessControlContainsIllegalReference(agent, accessControl))
                                            {
                                                results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference,
                                                    reference.ReferenceEntity, reference.FoundEntity));
                                            }
                                        }
                                        else if (reference.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.GenericAccessPoint))
                                        {
                                            GenericAccessPoint accessPoint = FindEntity(globalGroupTree.ReturnValue, reference.ReferenceEntity.ID) as GenericAccessPoint;
                                            if (accessPoint != null && AccessPointContainsIllegalReference(agent, accessPoint))
                                            {
                                                results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference,  
                                                    reference.ReferenceEntity, reference.FoundEntity));
                                            }
                                        }
                                        else if (reference.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.AccessPointDevice))
                                        {
                                            // Access point devices and doors outside branch 0 are
                                            // accepted without any further check.
                                            continue;
                                        }
                                        else if (reference.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.AccessPointDoor))
                                        {
                                            continue;
                                        }
                                        else if (reference.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.LPRLane))
                                        {
                                            LPRLane lprLane = FindEntity(globalGroupTree.ReturnValue, reference.ReferenceEntity.ID) as LPRLane;
                                            if (lprLane != null && LPRLaneContainsIllegalReference(agent, lprLane))
                                            {
                                                results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference,
                                                    reference.ReferenceEntity, reference.FoundEntity));
                                            }
                                        }
                                        else if (reference.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.VcaApiChannel))
                                        {
                                            VcaApiChannelEntity vcaApiChannel = FindEntity(globalGroupTree.ReturnValue, reference.ReferenceEntity.ID) as VcaApiChannelEntity;
                                            if (vcaApiChannel != null && VcaApiChannelContainsIllegalReference(agent, vcaApiChannel))
                                            {
                                                results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference,
                                                    reference.ReferenceEntity, reference.FoundEntity));
                                            }
                                        }
                                        else if (reference.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.Schedule))
                                        {
                                            // Schedules, statuses and status timers are likewise
                                            // accepted from any branch.
                                            continue;
                                        }
                                        else if (reference.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.Status))
                                        {
                                            continue;
                                        }
                                        else if (reference.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.StatusTimer))
                                        {
                                            continue;
                                        }
                                        else if (reference.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.Alarm))
                                        {
                                            Alarm alarm = FindEntity(globalGroupTree.ReturnValue, reference.ReferenceEntity.ID) as Alarm;
                                            if (alarm != null && AlarmContainsIllegalReference(agent, alarm))
                                            {
                                                results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference,
                                                    reference.ReferenceEntity, reference.FoundEntity));
                                            }
                                        }
                                        else
                                        {
                                            // Any other type outside branch 0 is reported
                                            // directly, with no per-type inspection.
                                            results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference,
                                                reference.ReferenceEntity, reference.FoundEntity));
                                        }
                                    }
                                }                               
                            }
                            else
                            {
                                foreach(var reference in resultSearchReferences.ReturnValue)
                                {                                  
                                    // Outside branch 0, stream profiles and the types IsRuntimeVA
                                    // accepts must share the bucket's branch exactly, so even a
                                    // reference into branch 0 is reported.
                                    if (reference.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.GeneralStreamProfile))
                                    {
                                        if (reference.ReferenceEntity.GetBranchID() != entityBranchID)
                                        {
                                            results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference,
                                                reference.ReferenceEntity, reference.FoundEntity));
                                        }
                                    }
                                    else if (IsRuntimeVA(reference.ReferenceEntity))
                                    {
                                        if (reference.ReferenceEntity.GetBranchID() != entityBranchID)
                                        {
                                            results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference,
                                                reference.ReferenceEntity, reference.FoundEntity));
                                        }
                                    }
                                    else
                                    {
                                        // references to the common branch are allowed
                                        if(reference.ReferenceEntity.GetBranchID() != entityBranchID && reference.ReferenceEntity.GetBranchID() != 0)
                                        {
                                            // Example: a bucket in branch 3 referencing an entity
                                            // in branch 0 or 3 passes; one in branch 5 reaches
                                            // this line.
                                            results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference,
                                                reference.ReferenceEntity, reference.FoundEntity));
                                        }
                                    }
                                }
                            }
                        }
                    }  
                }
            }
            return results;
        }

        /// <summary>
        /// True when the entity is one of the listed runtime types or a subtype of one; Check holds
        /// these to the strict same-branch rule used for stream profiles.
        /// </summary>
        private bool IsRuntimeVA(LightweightEntity entity)
        {
            return entity.IsEqualOrSubtypeOf(EntityType.RuntimeColourTracking) ||
                entity.IsEqualOrSubtypeOf(EntityType.RuntimeLoitering) ||
                entity.IsEqualOrSubtypeOf(EntityType.RuntimeSceneDelta) ||
                entity.IsEqualOrSubtypeOf(EntityType.RuntimeStopDetection) ||
                entity.IsEqualOrSubtypeOf(EntityType.RuntimeTamperDetection) ||
                entity.IsEqualOrSubtypeOf(EntityType.RuntimeCrossingDetection) ||
                entity.IsEqualOrSubtypeOf(EntityType.RuntimeStabilization) ||
                entity.IsEqualOrSubtypeOf(EntityType.RuntimeStabilization);
        }

        /// <summary>
        /// depth-first search
        /// </summary>
        private HeavyweightEntity FindEntity(HeavyweightEntity root, long id)
        {
            // Uses an explicit stack instead of recursion, so a deep tree does not consume call
            // stack; children are pushed in order and therefore popped last-first.
            Stack<HeavyweightEntity> stack = new Stack<HeavyweightEntity>();
            stack.Push(root);

            while(stack.Count > 0)
            {
                HeavyweightEntity curentEntity = stack.Pop();
                if (curentEntity.ID == id)
                {
                    // Returns the first match met; any later entity with the same ID is not
                    // visited.
                    return curentEntity;
                }
                else
                {
                    foreach(HeavyweightEntity child in curentEntity.Children)
                    {
                        stack.Push(child);
                    }
                }
            }

            // Null when no entity in the tree has the ID; Check then adds nothing for that
            // reference.
            return null;
        }

       /// <summary>
       /// True when the camera or the layer ID resolves to an entity in a different branch from the
       /// access point itself; IDs the agent cannot resolve count as in the branch.
       /// </summary>
       private bool AccessPointContainsIllegalReference(IEntityAgent agent, GenericAccessPoint accessPoint)
        {
            long branchID = GetBranchID(agent, accessPoint.ID);
            if (!IsEntityIDInBranch(agent, accessPoint.CameraID, branchID))
            {
                return true;
            }

            if (!IsEntityIDInBranch(agent, accessPoint.LayerID, branchID))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the REID field is compared with the access control's own branch.
        /// </summary>
        private bool AccessControlContainsIllegalReference(IEntityAgent agent, GenericAccessControl accessControl)
        {
            long branchID = GetBranchID(agent, accessControl.ID);
            if(!IsEntityIDInBranch(agent, accessControl.REID, branchID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the audio source ID is compared with the video server's own branch.
        /// </summary>
        private bool VideoServerContainsIllegalReference(IEntityAgent agent, VideoServerEntity videoServer)
        {
            long branchID = GetBranchID(agent, videoServer.ID);
            if (!IsEntityIDInBranch(agent, videoServer.AudioSourceID, branchID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the lane's camera, then each ID in Cams, then the layer, and stops at the first
        /// one outside the lane's branch.
        /// </summary>
        private bool LPRLaneContainsIllegalReference(IEntityAgent agent, LPRLane lane)
        {
            long branchID = GetBranchID(agent, lane.ID);
            if (!IsEntityIDInBranch(agent, lane.CameraID, branchID))
            {
                return true;
            }
            foreach(long camID in lane.Cams)
            {
                if (!IsEntityIDInBranch(agent, camID, branchID))
                {
                    return true;
                }
            }
            if (!IsEntityIDInBranch(agent, lane.LayerID, branchID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the channel's camera ID is compared with the channel's own branch.
        /// </summary>
        private bool VcaApiChannelContainsIllegalReference(IEntityAgent agent, VcaApiChannelEntity channel)
        {
            long branchID = GetBranchID(agent, channel.ID);
            if (!IsEntityIDInBranch(agent, channel.CameraID, branchID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares every ID the alarm refers to with the alarm's branch and returns true at the
        /// first mismatch, so the order of the loops affects only how much work is done, not the
        /// answer.
        /// </summary>
        private bool AlarmContainsIllegalReference(IEntityAgent agent, Alarm alarm)
        {
            long branchID = GetBranchID(agent, alarm.ID);
            // Start triggers come either from StartTriggerIDs or, with complex triggers on, from
            // the preconditions and trigger groups; the set not in use is not inspected.
            if (!alarm.UseComplexTriggers)
            {
                foreach(long triggerID in alarm.StartTriggerIDs)
                {
                    if(!IsEntityIDInBranch(agent, triggerID, branchID))
                    {
                        return true;
                    }
                }
            }
            else
            {
                foreach(StatusPreCondition preCondition in alarm.ComplexTriggerInfo.PreConditions)
                {
                    if(!IsEntityIDInBranch(agent, preCondition.EntityID, branchID))
                    {
                        return true;
                    }
                }
                foreach(TriggerGroup group in alarm.ComplexTriggerInfo.TriggerGroups)
                {
                    foreach(long triggerID in group.Triggers)
                    {
                        if (!IsEntityIDInBranch(agent, triggerID, branchID))
                        {
                            return true;
                        }
                    }
                }
            }
            // End triggers are checked in both trigger modes.
            foreach(long triggerID in alarm.EndTriggerIDs)
            {
                if(!IsEntityIDInBranch(agent, triggerID, branchID))
                {
                    return true;
                }
            }
            foreach(ServiceAction action in alarm.StartServiceActions)
            {
                // Service actions carrying NoServiceID are skipped before any lookup.
                if(action.ServiceID != NoServiceID && !IsEntityIDInBranch(agent, action.ServiceID, branchID))
                {
                    return true;
                }
            }
            foreach (ServiceAction action in alarm.EndServiceActions)
            {
                if (action.ServiceID != NoServiceID && !IsEntityIDInBranch(agent, action.ServiceID, branchID))
                {
                    return true;
                }
            }
            foreach(ClientAction action in alarm.ClientActions)
            {
                if(!IsEntityIDInBranch(agent, action.Cam, branchID))
                {
                    return true;
                }
            }
            foreach (ClientLayerAction action in alarm.ClientLayerActions)
            {
                if (!IsEntityIDInBranch(agent, action.CameraID, branchID))
                {
                    return true;
                }
                if (!IsEntityIDInBranch(agent, action.LayerID, branchID))
                {
                    return true;
                }
            }
            // Profiles may sit in branch 0 or in the alarm's branch. Example: an alarm in branch 3
            // with a profile in branch 0 passes the first test; a profile in branch 5 fails both
            // tests and is reported.
            foreach (long profileID in alarm.ProfileIDs)
            {
                if (!IsEntityIDInBranch(agent, profileID, 0) && !IsEntityIDInBranch(agent, profileID, branchID))
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Resolves the owning entity's branch. When the result is -1, any resolvable referenced
        /// entity then counts as out of branch unless its own branch ID is also -1.
        /// </summary>
        private long GetBranchID(IEntityAgent agent, long entityID)
        {
            LightweightEntity entity = agent.GetLightweightEntity(entityID);
            if (entity != null)
            {
                return entity.GetBranchID();
            }
            else
            {
                //entity was not found, so reference would not be branch specific
                return -1;
            }
        }

        /// <summary>
        /// Returns false only when the ID resolves and its branch differs. An ID the agent cannot
        /// resolve returns true, so it is never reported.
        /// </summary>
        private bool IsEntityIDInBranch(IEntityAgent agent, long entityID, long branchID)
        {
            LightweightEntity entity = agent.GetLightweightEntity(entityID);
            if(entity != null)
            {
                if (entity.GetBranchID() != branchID)
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// build dictionary with key = branch id and value a list of entity ids which are in this branch
        /// </summary>
        private Dictionary<long, List<long>> DivideEntitiesIntoBranches(IEntityAgent agent)
        {
            Dictionary<long, List<long>> entitiesInBranches = new Dictionary<long, List<long>>();

            Stack<LightweightEntity> stack = new Stack<LightweightEntity>();
            // The walk starts at entity 0, which is bucketed itself, and continues through
            // GetLogicalChildren with an explicit stack.
            stack.Push(agent.GetLightweightEntity(0));

            while(stack.Count > 0)
            {
                LightweightEntity entity = stack.Pop();

                long branchID = entity.GetBranchID();
                // A bucket is created on the first sight of a branch ID, so the keys are exactly
                // the branches present in the hierarchy.
                if (!entitiesInBranches.ContainsKey(branchID))
                {
                    entitiesInBranches.Add(branchID, new List<long>());
                }
                entitiesInBranches[branchID].Add(entity.ID);

                foreach (var child in entity.GetLogicalChildren())
                {
                    stack.Push(child);
                }
            }

            return entitiesInBranches;
        }
    }
}
