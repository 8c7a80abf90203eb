/*
 * Registers offline sequences as archive entities grouped into MultiSequence entries in the static
 * MultiSequence.OfflineSequences dictionary. For each sequence, its comments are announced and an
 * exact duplicate is given a bumped ID and a " Backup" name. The sequence then either starts a new
 * multi-sequence, whose entity is added under the root entity, or joins an existing one, whose
 * entity is updated. Privacy masks of sequences in the same multi-sequence are merged through
 * PrivacyMaskListCombinator.
 */
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.DataAccess.OfflineMode;
using System.Collections.Generic;
using System.Linq;
using Microsoft.IdentityModel.Tokens;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.ViewerCore
{
    internal class SequenceHandler
    {
        /// <summary>
        /// Sequences are handled in order against the shared static dictionary, so a later sequence
        /// can join a multi-sequence created by an earlier one in the same call.
        /// </summary>
        internal void AddOfflineSequences(IEntityAgent entityAgent, IEventAgent eventAgent, IEnumerable<ISequence> sequences)
        {
            var root = entityAgent.GetRootEntity();

            foreach (var sequence in sequences)
            {
                sequence.Comments?.ForEach(eventAgent.Announce);

                // A sequence already registered with the same ID, first time and last time gets ID
                // + 1 and " Backup" appended to its name. It then forms or joins a multi-sequence
                // under that new ID.
                if (MultiSequence.OfflineSequences.Values.SelectMany(s => s.Sequences)
                    .Any(s => s.ID == sequence.ID
                              && s.FirstTime == sequence.FirstTime
                              && s.LastTime == sequence.LastTime))
                {
                    sequence.ID++;
                    sequence.ExportedEntity.Name += " Backup";
                }

                // check if a multi sequence for given sequence exists; create multi sequence (incl. VSE) if required
                var multiSequence = MultiSequence.OfflineSequences.Values.FirstOrDefault(s => s.ID == sequence.ID);
                if (multiSequence == null)
                {
                    // The dictionary key is read after CreateMultiSequence, which replaces a
                    // negative exported entity ID with the sequence ID.
                    multiSequence = CreateMultiSequence(sequence, sequence.ID);
                    MultiSequence.OfflineSequences[sequence.ExportedEntity.ID] = multiSequence;
                    entityAgent.AddEntity(sequence.ExportedEntity, root.ID, -1, root.ID, -1);
                }
                else
                {
                    AddSequenceToMultiSequence(multiSequence, sequence);
                    entityAgent.SetEntity(multiSequence.ExportedEntity);
                }
            }
        }

        /// <summary>
        /// Marks the exported entity as an archive, with OriginalID first set to its own ID. If
        /// that ID is negative, it is replaced by the new sequence ID and OriginalID becomes the
        /// sequence ID. In that case, a name already used by another offline multi-sequence gets
        /// the display time range appended to keep it distinct.
        /// </summary>
        private MultiSequence CreateMultiSequence(ISequence sequence, long newSequenceId)
        {
            var multiSequence = new MultiSequence();

            sequence.ExportedEntity.InstallationID = OfflineCoreServiceProxy.OfflineInstallationID;
            sequence.ExportedEntity.Type = EntityType.Archive;
            sequence.ExportedEntity.Archive.IsArchive = true;
            sequence.ExportedEntity.Archive.OriginalID = sequence.ExportedEntity.ID;
            sequence.ExportedEntity.Archive.OriginalType = sequence.SourceType;
            sequence.ExportedEntity.Archive.OriginalVideoServerType = sequence.ServerType;

            // property Id used to check association between MultiSequence and VSE; ID negative means archived and not yet associated
            if (sequence.ExportedEntity.ID < 0)
            {
                if (MultiSequence.OfflineSequences.Values.Any(s => s.ExportedEntity.Name == sequence.ExportedEntity.Name))
                {
                    sequence.ExportedEntity.Name += $": {TimeConversion.LongToDateTime(sequence.DisplayFirstTime)} - {TimeConversion.LongToDateTime(sequence.DisplayLastTime)}";
                }

                sequence.ExportedEntity.ID = newSequenceId;
                sequence.ExportedEntity.Archive.OriginalID = sequence.ID;
            }

            AddSequenceToMultiSequence(multiSequence, sequence);
            return multiSequence;
        }

        /// <summary>
        /// For the first sequence of a multi-sequence, masks that are disabled or missing are
        /// replaced by the sequence's own masks outside [FirstTime, LastTime] plus a disabled mask
        /// spanning that window; enabled masks are left as they are. Later sequences merge their
        /// masks into the multi-sequence entity's list. A sequence without an exported entity skips
        /// mask handling but is still added.
        /// </summary>
        private void AddSequenceToMultiSequence(MultiSequence multiSequence, ISequence newSequence)
        {
            if (newSequence.ExportedEntity != null)
            {
                var combinator = new PrivacyMaskListCombinator();
                var newMasks = new PrivacyMaskList(newSequence.ExportedEntity.PrivacyMasks, newSequence.FirstTime, newSequence.LastTime, newSequence.ExportedEntity.IncludePrivacyMasks);
                if (!multiSequence.Sequences.Any())
                {
                    if (!newSequence.ExportedEntity.IncludePrivacyMasks || newMasks.Masks.IsNullOrEmpty())
                    {
                        var combinedMasks = combinator.Combine(newSequence.ExportedEntity.PrivacyMasks, newMasks);
                        newSequence.ExportedEntity.PrivacyMasks = combinedMasks;
                    }
                }
                else
                {
                    var combinedMasks = combinator.Combine(multiSequence.ExportedEntity.PrivacyMasks, newMasks);
                    multiSequence.ExportedEntity.PrivacyMasks = combinedMasks;
                }

            }
            multiSequence.Sequences.Add(newSequence);
        }
    }
}
