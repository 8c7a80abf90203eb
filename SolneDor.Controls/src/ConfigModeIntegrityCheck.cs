/*
 * Scans the configuration held by an IEntityAgent for two kinds of integrity problems and returns
 * them as a list of ConfigModeIntegrityCheckResult without changing anything. First it groups
 * CoreServiceSlave entities by branch and reports any branch that holds more than one. Then, only
 * when more than one Branch entity exists, it splits the logical entity tree into per-branch ID
 * lists and asks EntityReferenceSearch for the references of each list across the heavyweight
 * tree. It then flags references that cross branch boundaries. For branch 0 the type-specific
 * ...ContainsIllegalReference helpers decide by loading the heavyweight entity and testing each ID
 * it holds with IsEntityIDInBranch; for other branches, fixed rules based on entity type and
 * branch 0 apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Helper;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls
{
    /// <summary>
    /// Has no fields: all data comes from the agent passed to Check, so one instance can be reused
    /// for several checks.
    /// </summary>
    public class ConfigModeIntegrityCheck
    {
        #region Public Methods

        /// <summary>
        /// Returns an empty list when nothing is found. Core-slave results come before reference
        /// results, and within each pass they follow the order in which the agent and the search
        /// return entities. A failed tree query or a failed reference search for one branch is not
        /// reported; that part of the check is simply skipped.
        /// </summary>
        public List<ConfigModeIntegrityCheckResult> Check(IEntityAgent agent)
        {
            List<ConfigModeIntegrityCheckResult> results = new List<ConfigModeIntegrityCheckResult>();

            // check if an entity has more than one core slave
            List<LightweightEntity> coreSlaves = agent.GetLightweightEntitiesByType(EntityType.CoreServiceSlave).ToList();
            // Holds the branch IDs already evaluated, so each branch yields at most one
            // TwoCoreServiceSlaves result. Example: slaves A and B both on branch 3 give one
            // result when A is visited; B is then skipped by the Contains check.
            List<long> branchIdsHandled = new List<long>();
            // FindAll runs once per distinct branch, because later slaves on a branch already
            // handled are skipped before it.
            foreach (LightweightEntity coreSlave in coreSlaves)
            {
                if (branchIdsHandled.Contains(coreSlave.GetBranchID()))
                {
                    continue;// the entities on this branch have been already handled. so no need to do it again...
                }

                // Collects every slave on the current slave's branch, including the current slave
                // itself, so a count above one means the branch has a second slave.
                List<LightweightEntity> coreSlavesFromSameBranch = coreSlaves.FindAll(entity =>
                {
                    return coreSlave.GetBranchID() == entity.GetBranchID();
                });
                if (coreSlavesFromSameBranch.Count > 1)
                {
                    // Only the first two slaves in list order are reported, even when a branch has
                    // three or more.
                    results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.TwoCoreServiceSlaves, coreSlavesFromSameBranch[0], coreSlavesFromSameBranch[1]));
                }
                // The branch is marked after its check, so the next slave on the same branch hits
                // the continue above.
                branchIdsHandled.Add(coreSlave.GetBranchID());

            }
            #region Check reference if more than one branch is used
            // check if entities are referenced from another branch that should not be
            if (agent.GetLightweightEntitiesByType(EntityType.Branch).Count() > 1)
            {
                // The full heavyweight tree is loaded once and reused for every branch search and
                // every FindEntity lookup below; if this query fails, the reference pass adds no
                // results.
                MethodResult<HeavyweightEntity> queryResult = agent.GetHeavyweightEntitiesAsTree();
                if(queryResult.Result == Error.OK)
                {
                    EntityReferenceSearch erSearch = new EntityReferenceSearch();
                    // Maps each branch ID to the IDs of all entities reachable on the logical tree
                    // from entity 0; each entry becomes one search set below.
                    Dictionary<long, List<long>> entitiesPerBranch = DivideEntitiesIntoBranches(agent);
                    foreach (long branchID in entitiesPerBranch.Keys)
                    {
                        // Searches the whole heavyweight tree for references involving this
                        // branch's entity IDs; a failed search drops only this branch, and the
                        // loop goes on with the next one.
                        MethodResult<List<EntityReferenceSearchResult>> erSearchResult = erSearch.GetReferences(queryResult.ReturnValue, entitiesPerBranch[branchID].ToArray());
                        if (erSearchResult.Result == Error.OK)
                        {
                            // Branch 0 gets a per-type review: a cross-branch reference is
                            // reported only if the other entity itself points outside its own
                            // branch, or if its type matches none of the entries below. All other
                            // branches use the fixed rules in the else part.
                            if (branchID == 0)
                            {
                                foreach (EntityReferenceSearchResult result in erSearchResult.ReturnValue)
                                {
                                    // References whose entity is also on branch 0 are never
                                    // reported.
                                    if (result.ReferenceEntity.GetBranchID() != branchID)
                                    {
                                        // The else-if chain is tested top to bottom and the first
                                        // IsEqualOrSubtypeOf match wins, so a type that also
                                        // matches an earlier entry is handled by that earlier
                                        // entry.
                                        if (result.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.VideoServer))
                                        {
                                            // The found entity is a normal video server, check its audio source.

                                            VideoServerEntity videoServer = FindEntity(queryResult.ReturnValue, result.ReferenceEntity.ID) as VideoServerEntity;
                                            // FindEntity returns null when the ID is not in the
                                            // tree, and the as-cast gives null when the
                                            // heavyweight entity is of another class; in both
                                            // cases no result is added for this reference.
                                            if (videoServer != null)
                                            {
                                                if (VideoServerContainsIllegalReference(agent, videoServer))
                                                {
                                                    results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                                }
                                            }
                                        }
                                        else if (result.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.View))
                                        {
                                            // The found entity is a view, check the entity it references.
                                            GenericAccessControl accessControl = FindEntity(queryResult.ReturnValue, result.ReferenceEntity.ID) as GenericAccessControl;
                                            // As with the video server, a missing or differently
                                            // typed entity adds no result.
                                            if (accessControl != null)
                                            {
                                                if (AccessControlContainsIllegalReference(agent, accessControl))
                                                {
                                                    results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                                }
                                            }
                                        }
                                        else if (result.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.Access))
                                        {
                                            // The found entity is a access-point, check its camera and layer.
                                            GenericAccessPoint accessPoint = FindEntity(queryResult.ReturnValue, result.ReferenceEntity.ID) as GenericAccessPoint;
                                            if (accessPoint != null)
                                            {
                                                if (AccessPointContainsIllegalReference(agent, accessPoint))
                                                {
                                                    results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                                }
                                            }
                                        }
                                        else if (result.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.AudioServer))
                                        {
                                            // The found entity is an audio server

                                            AudioServerEntity audioServer = FindEntity(queryResult.ReturnValue, result.ReferenceEntity.ID) as AudioServerEntity;
                                            if (audioServer != null)
                                            {
                                                // The audio server helper always returns false, so
                                                // this branch never adds a result.
                                                if (AudioServerContainsIllegalReference(agent, audioServer))
                                                {
                                                    results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                                }
                                            }
                                        }
                                        else if (result.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.RuntimeTranscodingGateway))
                                        {
                                            // The found entity is a transcoding gateway

                                            RuntimeTranscondingGateway transcoding = FindEntity(queryResult.ReturnValue, result.ReferenceEntity.ID) as RuntimeTranscondingGateway;
                                            if (transcoding != null)
                                            {
                                                // The transcoding helper always returns false, so a
                                                // gateway on another branch is never reported by
                                                // this pass.
                                                if (TranscodingContainsIllegalReference(agent, transcoding))
                                                {
                                                    results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                                }
                                            }
                                        }
                                        else if (result.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.LPRLane))
                                        {
                                            // The found entity is a LPR lane
                                            LPRLane lane = FindEntity(queryResult.ReturnValue, result.ReferenceEntity.ID) as LPRLane;
                                            if (lane != null)
                                            {
                                                if (LPRLaneContainsIllegalReference(agent, lane))
                                                {
                                                    results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                                }
                                            }
                                        }
                                        else if (result.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.RuntimeVideoAnalyticsChannel))
                                        {
                                            // The found entity is a analytics channel
                                            VideoAnalysis channel = FindEntity(queryResult.ReturnValue, result.ReferenceEntity.ID) as VideoAnalysis;
                                            if (channel != null)
                                            {
                                                if (AnalyticsChannelContainsIllegalReference(agent, channel))
                                                {
                                                    results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                                }
                                            }
                                        }
                                        else if (result.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.RuntimeVcaApiChannel))
                                        {
                                            // The found entity is a analytics channel
                                            VcaApiChannelEntity channel = FindEntity(queryResult.ReturnValue, result.ReferenceEntity.ID) as VcaApiChannelEntity;
                                            if (channel != null)
                                            {
                                                if (VcaApiChannelContainsIllegalReference(agent, channel))
                                                {
                                                    results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                                }
                                            }
                                        }

                                        else if (result.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.NetworkIO))
                                        {
                                            // The found entity is a network IO device
                                            GNDEntity gnd = FindEntity(queryResult.ReturnValue, result.ReferenceEntity.ID) as GNDEntity;
                                            if (gnd != null)
                                            {
                                                // Like the SPS and SPC helpers, this one always
                                                // returns false, so the network IO entry only
                                                // ensures such entities are not sent to the
                                                // catch-all else.
                                                if (NetworkIOContainsIllegalReference(agent, gnd))
                                                {
                                                    results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                                }
                                            }
                                        }
                                        else if (result.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.Intrusion))
                                        {
                                            // The found entity is an intrusion device
                                            SPS sps = FindEntity(queryResult.ReturnValue, result.ReferenceEntity.ID) as SPS;
                                            if (sps != null)
                                            {
                                                if (SPSContainsIllegalReference(agent, sps))
                                                {
                                                    results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                                }
                                            }
                                        }
                                        else if (result.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.SPC))
                                        {
                                            // The found entity is a SPC device
                                            SPCDevice spcDevice = FindEntity(queryResult.ReturnValue, result.ReferenceEntity.ID) as SPCDevice;
                                            if (spcDevice != null)
                                            {
                                                if (SPCContainsIllegalReference(agent, spcDevice))
                                                {
                                                    results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                                }
                                            }
                                        }
                                        else if (result.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.Alarm))
                                        {
                                            // The found entity is a alarm
                                            Alarm alarm = FindEntity(queryResult.ReturnValue, result.ReferenceEntity.ID) as Alarm;
                                            if (alarm != null)
                                            {
                                                if (AlarmContainsIllegalReference(agent, alarm))
                                                {
                                                    results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The found entity is something else -> illegal reference!
                                            results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For branches other than 0, every search result is checked,
                                // whatever the type of the entity that found it.
                                foreach (EntityReferenceSearchResult result in erSearchResult.ReturnValue)
                                {
                                    // Cameras must sit on exactly the searched branch; a camera on
                                    // branch 0 referenced while searching branch 5 is reported.
                                    if (result.ReferenceEntity.IsEqualOrSubtypeOf(EntityType.Camera))
                                    {
                                        if (result.ReferenceEntity.GetBranchID() != branchID)
                                        {
                                            results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                        }
                                    }
                                    else if (IsRuntimeVA(result.ReferenceEntity))
                                    {
                                        // Runtime analytics channels, as listed in IsRuntimeVA,
                                        // follow the same strict rule as cameras, with no
                                        // exception for branch 0.
                                        if (result.ReferenceEntity.GetBranchID() != branchID)
                                        {
                                            results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                        }
                                    }
                                    else
                                    {
                                        // Any other entity may sit on the searched branch or on
                                        // branch 0. Example: searching branch 2, a reference
                                        // entity on branch 0 passes and one on branch 3 is
                                        // reported.
                                        if (result.ReferenceEntity.GetBranchID() != branchID && result.ReferenceEntity.GetBranchID() != 0)
                                        {
                                            results.Add(new ConfigModeIntegrityCheckResult(ConfigModeIntegrityCheckResultType.IllegalReference, result.ReferenceEntity, result.FoundEntity));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            return results;
        }

        /// <summary>
        /// True when the entity equals or derives from any of the listed runtime channel types;
        /// used only by the rules for branches other than 0 in Check.
        /// </summary>
        private bool IsRuntimeVA(LightweightEntity entity)
        {
            return entity.IsEqualOrSubtypeOf(EntityType.RuntimeVideoAnalyticsChannel)|| entity.IsEqualOrSubtypeOf(EntityType.RuntimeMotionSensorChannel)
                || entity.IsEqualOrSubtypeOf(EntityType.RuntimeObjectCountingChannel)|| entity.IsEqualOrSubtypeOf(EntityType.RuntimeOcclusionSensorChannel)
                || entity.IsEqualOrSubtypeOf(EntityType.RuntimeSceneChangeChannel) || entity.IsEqualOrSubtypeOf(EntityType.RuntimeStopSensorChannel)
                || entity.IsEqualOrSubtypeOf(EntityType.RuntimeTamperingSensorChannel) || entity.IsEqualOrSubtypeOf(EntityType.RuntimeUnauthorizedAccessChannel)
                || entity.IsEqualOrSubtypeOf(EntityType.RuntimeVcaApiChannel);
        }

        /// <summary>
        /// Iterative depth-first search over HeavyweightEntity.Children from root, returning the
        /// first entity whose ID matches, or null when none does. Children are pushed in order and
        /// popped in reverse, so later siblings are visited first; with duplicate IDs, that order
        /// decides which entity is returned. Using an explicit stack instead of recursion means
        /// tree depth does not use call-stack frames.
        /// </summary>
        private HeavyweightEntity FindEntity(HeavyweightEntity root, long id)
        {
            System.Collections.Generic.Stack<HeavyweightEntity> stack = new System.Collections.Generic.Stack<HeavyweightEntity>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                HeavyweightEntity entity = stack.Pop();
                if(entity.ID == id)
                {
                    return entity;
                }
                foreach (HeavyweightEntity child in entity.Children)
                {
                    stack.Push(child);
                }
            }
            return null;
        }

        /// <summary>
        /// The branch comes from the agent's lightweight entity for the access point, and the
        /// heavyweight object supplies only the referenced IDs.
        /// </summary>
        private bool AccessPointContainsIllegalReference(IEntityAgent agent, GenericAccessPoint accessPoint)
        {
            long branchID = GetBranchID(agent, accessPoint.ID);

            // Illegal when either the camera or the layer lies outside the access point's
            // branch.
            if (!IsEntityIDInBranch(agent, accessPoint.CameraID, branchID) || !IsEntityIDInBranch(agent, accessPoint.LayerID, branchID))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only the REID field is compared with the branch of the access control entity.
        /// </summary>
        private bool AccessControlContainsIllegalReference(IEntityAgent agent, GenericAccessControl accessControl)
        {
            long branchID = GetBranchID(agent, accessControl.ID);

            if (!IsEntityIDInBranch(agent, accessControl.REID, branchID))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only AudioSourceID is compared with the video server's branch; its other properties are
        /// not examined.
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
        /// Always false, so Check never reports a transcoding gateway through this helper.
        /// </summary>
        private bool TranscodingContainsIllegalReference(IEntityAgent agent, RuntimeTranscondingGateway transcoding)
        {
            // never contains other ids externally
            return false;
        }
        /// <summary>
        /// Always false, so an audio server on another branch never produces a result in the
        /// branch-0 pass.
        /// </summary>
        private bool AudioServerContainsIllegalReference(IEntityAgent agent, AudioServerEntity audioServer)
        {
            // never contains other ids externally
            return false;
        }
        /// <summary>
        /// Checks the main CameraID, then each ID in Cams, then LayerID, and returns true at the
        /// first one outside the lane's branch; an empty Cams list just skips that loop.
        /// </summary>
        private bool LPRLaneContainsIllegalReference(IEntityAgent agent, LPRLane lane)
        {
            long branchID = GetBranchID(agent, lane.ID);

            if (!IsEntityIDInBranch(agent, lane.CameraID, branchID))
            {
                return true;
            }
            
            foreach(long camId in lane.Cams)
            {
                if(!IsEntityIDInBranch(agent, camId, branchID))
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
        /// Only CameraID is compared with the channel's branch.
        /// </summary>
        private bool AnalyticsChannelContainsIllegalReference(IEntityAgent agent, VideoAnalysis channel)
        {
            long branchID = GetBranchID(agent, channel.ID);

            if (!IsEntityIDInBranch(agent, channel.CameraID, branchID))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Applies the same single CameraID test as AnalyticsChannelContainsIllegalReference, here
        /// for VCA API channels.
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
        /// Always false, so the branch-0 pass never flags an SPC device.
        /// </summary>
        private bool SPCContainsIllegalReference(IEntityAgent agent, SPCDevice device)
        {
            // Theoretically a SPCDevice could reference an alarm from any branch
            // cut all reference in RemoveExternalReferencedObjectsForBranches
            return false;
        }

        /// <summary>
        /// Always false, so an SPS device found on another branch never adds a result.
        /// </summary>
        private bool SPSContainsIllegalReference(IEntityAgent agent, SPS device)
        {
            // Theoretically a SPS could reference an alarm from any branch
            // cut all reference in RemoveExternalReferencedObjectsForBranches
            return false;
        }

        /// <summary>
        /// Always false, so a network IO device on another branch never adds a result.
        /// </summary>
        private bool NetworkIOContainsIllegalReference(IEntityAgent agent, GNDEntity gnd)
        {
            // Theoretically a GND could reference an alarm from any branch
            // cut all reference in RemoveExternalReferencedObjectsForBranches
            return false;

        }
        /// <summary>
        /// Walks the IDs an alarm holds in a fixed order (time, triggers, end triggers, start and
        /// end service actions, client actions, client layer actions, profiles) and returns true at
        /// the first one whose entity lies outside the alarm's branch.
        /// </summary>
        private bool AlarmContainsIllegalReference(IEntityAgent agent, Alarm alarm)
        {
            long branchID = GetBranchID(agent, alarm.ID);

            if (!IsEntityIDInBranch(agent, alarm.TimeID, branchID))
            {
                return true;
            }

            // UseComplexTriggers selects the trigger source: the plain StartTriggerIDs list, or
            // the preconditions and trigger groups of ComplexTriggerInfo. The source not selected
            // is not examined.
            if (!alarm.UseComplexTriggers)
            {
                foreach (long id in alarm.StartTriggerIDs)
                {
                    if (!IsEntityIDInBranch(agent, id, branchID))
                    {
                        return true;
                    }
                }
            }
            else
            {
                // Preconditions are tested by their EntityID before any trigger group is looked
                // at.
                foreach (StatusPreCondition condition in alarm.ComplexTriggerInfo.PreConditions)
                {
                    if(!IsEntityIDInBranch(agent, condition.EntityID, branchID))
                    {
                        return true;
                    }
                }
                foreach (TriggerGroup group in alarm.ComplexTriggerInfo.TriggerGroups)
                {
                    foreach (long id in group.Triggers)
                    {
                        if (!IsEntityIDInBranch(agent, id, branchID))
                        {
                            return true;
                        }
                    }
                }
            }


            // End triggers are checked in both trigger modes.
            foreach (long id in alarm.EndTriggerIDs)
            {
                if (!IsEntityIDInBranch(agent, id, branchID))
                {
                    return true;
                }
            }

            foreach (ServiceAction action in alarm.StartServiceActions)
            {
                // Service actions whose ServiceID is 1053 are left out of the branch test; any
                // other ServiceID is looked up like an entity ID.
                if (action.ServiceID != 1053)
                {
                    if (!IsEntityIDInBranch(agent, action.ServiceID, branchID))
                    {
                        return true;
                    }
                }
            }

            foreach (ServiceAction action in alarm.EndServiceActions)
            {
                if (action.ServiceID != 1053)
                {
                    if (!IsEntityIDInBranch(agent, action.ServiceID, branchID))
                    {
                        return true;
                    }
                }
            }

            // Each client action contributes only its Cam ID.
            foreach (ClientAction action in alarm.ClientActions)
            {
                if (!IsEntityIDInBranch(agent, action.Cam, branchID))
                {
                    return true;
                }
            }

            // Each layer action must have both its camera and its layer in the alarm's branch; the
            // camera is tested first.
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

            // Profiles are the last IDs tested.
            foreach (long id in alarm.ProfileIDs)
            {
                if (!IsEntityIDInBranch(agent, id, branchID))
                {
                    return true;
                }
            }

            // Reached only when every referenced ID is either in the alarm's branch or unknown to
            // the agent.
            return false;
        }

        /// <summary>
        /// Returns -1 when the agent has no entity with this ID. With -1 as the owner branch,
        /// IsEntityIDInBranch rejects every known referenced entity whose branch is not -1, so an
        /// unknown owner is flagged at its first known reference.
        /// </summary>
        private long GetBranchID(IEntityAgent agent, long entityID)
        {
            LightweightEntity entity = agent.GetLightweightEntity(entityID);
            if (entity != null)
            {
                return entity.GetBranchID();
            }
            return -1;
        }

        /// <summary>
        /// Treats an ID as in the branch unless the agent knows the entity and its branch differs.
        /// Example: an ID the agent returns null for passes, and an entity on branch 4 tested
        /// against branch 2 fails.
        /// </summary>
        private bool IsEntityIDInBranch(IEntityAgent agent, long entityID, long branchID)
        {
            LightweightEntity entity = agent.GetLightweightEntity(entityID);
            if (entity != null && entity.GetBranchID() != branchID)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Depth-first walk of the logical tree that groups each visited entity's ID under its
        /// branch ID. A key is created the first time a branch is seen, so only branches with at
        /// least one reachable entity are searched in Check.
        /// </summary>
        private Dictionary<long, List<long>> DivideEntitiesIntoBranches(IEntityAgent agent)
        {
            Stack<LightweightEntity> stack = new Stack<LightweightEntity>();
            Dictionary<long, List<long>> entitiesPerBranch = new Dictionary<long, List<long>>();
            
            // The walk starts at the entity with ID 0 and follows GetLogicalChildren; an entity
            // not reachable from it appears in no list.
            stack.Push(agent.GetLightweightEntity(0));

            while (stack.Count > 0)
            {
                LightweightEntity entity = stack.Pop();
                long branchID = entity.GetBranchID();
                if(!entitiesPerBranch.ContainsKey(branchID))
                {
                    entitiesPerBranch.Add(branchID, new List<long>());
                }
                entitiesPerBranch[branchID].Add(entity.ID);

                foreach (LightweightEntity child in entity.GetLogicalChildren())
                {
                    stack.Push(child);
                }
            }

            return entitiesPerBranch;
        }

        #endregion Public Methods
    }
}
