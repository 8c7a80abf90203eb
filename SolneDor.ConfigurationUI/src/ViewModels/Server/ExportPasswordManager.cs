/*
 * Copies the backup and manual export passwords of one multimedia database onto other multimedia
 * databases, either in that database's branch and below or across the whole system. Both public
 * methods take the same path: collect lightweight entities, fetch their heavyweight forms in one
 * call, drop the current database, then hand the rest to SavePasswordsToEntities. That method sets
 * the passwords in memory and writes every entity back in one bulk SetEntities call. Results come
 * back as pairs of entity ID and Error, so the caller can report the outcome for each database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.ViewModels.Server
{
    // Manages the setting of export passwords in one single MultimediaDatabase as per branch
    public class ExportPasswordManager
    {
        /// <summary>
        /// Supplies the entity agent that is used for every read and the bulk write; it is set once
        /// in the constructor.
        /// </summary>
        private readonly IInstallationFacade _installationFacade;
        public ExportPasswordManager(IInstallationFacade installationFacade)
        {
            _installationFacade = installationFacade;
        }

        public IEnumerable<Tuple<long, Error>> ApplyExportPasswordsToBranch(
            string backupPassword, string manualPassword, MultimediaDatabase currentEntity)
        {
            var facade = _installationFacade.EntityAgent;

            // The branch comes from the lightweight form of the current database, so the search
            // covers that branch and every branch below it.
            var branchId = facade.GetLightweightEntity(currentEntity.ID).GetBranchID();
            // This set includes the current database itself; it is removed only after the
            // heavyweight fetch.
            var existingMultimediaDatabases = facade.GetLightweightEntitiesByTypeInBranchAndBelow(EntityType.MultimediaDatabase, branchId);

            var getResult = facade
                .GetHeavyweightEntitiesByID(existingMultimediaDatabases.Select(l => l.ID).ToList());
            // If the fetch fails, nothing is changed and each found ID, including the current
            // database's, is paired with the same fetch error.
            if (getResult.Result != Error.OK)
            {
                return existingMultimediaDatabases
                    .Select(e => new Tuple<long, Error>(e.ID, getResult.Result));
            }

            var existingMultimediaDatabaseEntities = getResult.ReturnValue;
            // Removing the current database means the bulk save covers only the other databases in
            // the branch.
            existingMultimediaDatabaseEntities.RemoveAll(e => e.ID == currentEntity.ID);

            return SavePasswordsToEntities(backupPassword, manualPassword, existingMultimediaDatabaseEntities);
        }

        public IEnumerable<Tuple<long, Error>> ApplyExportPasswordsToSystem(
            string backupPassword, string manualPassword, MultimediaDatabase currentEntity)
        {
            var facade = _installationFacade.EntityAgent;

            var existingMultimediaDatabases = facade
                .GetLightweightEntitiesByType(EntityType.MultimediaDatabase);
            // For the system-wide variant, only databases on which the current user holds the
            // manager write right are kept.
            existingMultimediaDatabases.RemoveAll(e => !e.CurrentUserHasRight(RightType.VsmMngrWrite));

            var getResult = facade
                .GetHeavyweightEntitiesByID(existingMultimediaDatabases.Select(l => l.ID).ToList());
            if (getResult.Result != Error.OK)
            {
                return existingMultimediaDatabases
                    .Select(e => new Tuple<long, Error>(e.ID, getResult.Result));
            }

            var existingMultimediaDatabaseEntities = getResult.ReturnValue;
            existingMultimediaDatabaseEntities.RemoveAll(e => e.ID == currentEntity.ID);

            return SavePasswordsToEntities(backupPassword, manualPassword, existingMultimediaDatabaseEntities);
        }

        /// <summary>
        /// Sets the passwords on each entity in memory, then saves them together. Result pairs are
        /// built from one of three cases: the whole call failed, some items failed, or all
        /// succeeded.
        /// </summary>
        private IEnumerable<Tuple<long, Error>> SavePasswordsToEntities(
            string backupPassword, string manualPassword, List<HeavyweightEntity> entities)
        {
            SetPasswords(backupPassword, manualPassword, entities);
            // Starting with OK lets an empty list skip SetEntities and return an empty sequence.
            var setEntitiesResult = new MethodResult<BulkSetEntityResult>(Error.OK);
            if (entities.Count != 0)
            {
                setEntitiesResult = _installationFacade.EntityAgent
                    .SetEntities(entities, VmsTimeout.Default);
                // A failure of the whole bulk call is reported as that same error for every entity
                // in the list.
                if (setEntitiesResult.Result != Error.OK)
                {
                    return entities
                        .Select(e => new Tuple<long, Error>(e.ID, setEntitiesResult.Result));
                }
                // When the bulk call succeeds but some items failed, the per-item results are
                // returned instead, with each item's second value wrapped in a new Error.
                if (setEntitiesResult.ReturnValue.ContainsError())
                {
                    return setEntitiesResult.ReturnValue.Results
                        .Select(t => new Tuple<long, Error>(t.Item1, new Error(t.Item2)));
                }
            }
            // On full success each entity is paired with OK.
            return entities.Select(e => new Tuple<long, Error>(e.ID, setEntitiesResult.Result));
        }

        private static void SetPasswords(string backupPassword, string manualPassword,
            IEnumerable<HeavyweightEntity> entities)
        {
            foreach (var heavyweightEntity in entities)
            {
                // Entities that are not MultimediaDatabase objects are skipped without error and
                // still saved unchanged by the bulk call.
                var heavyweightMultimediaDatabaseEntity = heavyweightEntity as MultimediaDatabase;
                if (heavyweightMultimediaDatabaseEntity != null)
                {
                    // set both passwords together in case they are dependent from each other
                    heavyweightMultimediaDatabaseEntity.SetManualExportPass(manualPassword);
                    heavyweightMultimediaDatabaseEntity.SetBackupPass(backupPassword);
                    // The flag is set after both passwords, on every database that gets new
                    // passwords.
                    heavyweightMultimediaDatabaseEntity.AreAesPasswords = true;
                }
            }
        }
    }
}
