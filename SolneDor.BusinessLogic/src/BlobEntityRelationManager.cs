/*
 * Keeps images linked to source IDs per installation. Images are stored as blobs through the
 * installation's entity agent. One BlobEntityRelation entity, loaded by a fixed entity ID, maps
 * each source ID and relation type to blob IDs with a media time. Every call loads the relation
 * fresh through the installation repository, changes blobs first, edits the relation list in
 * memory, and then writes the whole relation back with SetEntity. If the entity agent or the
 * relation cannot be loaded, write methods return without doing anything and read methods return
 * empty values.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
	using System.Drawing;
	using DataAccess;

	public class BlobEntityRelationManager
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(BlobEntityRelationManager));

		private readonly IInstallationRepository _installationRepository;

		public BlobEntityRelationManager(IInstallationRepository installationRepository)
		{
			_installationRepository = installationRepository;
		}

		public void ReplaceReferences(Guid installationID, long sourceID, BlobEntityRelationType type, Image img, long mediaTime)
		{
			var entityAgent = GetEntityAgent(installationID);
			var blobEntityRelation = GetBlobEntityRelation(installationID);
			var doUpdate = false;
			if (entityAgent == null || blobEntityRelation == null)
			{
				return;
			}

			// With existing entries, the first keeps its blob ID and gets the new image and media
			// time, and every further entry's blob is deleted. For example, three entries for a
			// source end as one entry pointing at the first blob ID.
			var entries = blobEntityRelation.GetItemsForSourceID(sourceID, type);
			if (entries.Count > 0)
			{
				for (int i = 0; i < entries.Count; i++)
				{
					var entry = entries[i];
					if (i == 0)
					{
						var blob = new SingleImageBlob { InstallationID = installationID, ID = entry.BlobID };
						blob.SetImage(img);
						var setResult = entityAgent.SetBlob(blob);
						// The relation entry is swapped only after the blob write succeeds, so a
						// failed write leaves the old entry in place.
						if (setResult == Error.OK)
						{
							//replace relation
							blobEntityRelation.DeleteItemFromList(entry);
							blobEntityRelation.Add(new BlobEntityRelationEntry(type, sourceID, blob.ID){ MediaTime = mediaTime });
							doUpdate = true;
						}
					}
					else
					{
						// An entry whose blob cannot be deleted stays in the relation.
						if (entityAgent.DeleteBlob(entry.BlobID) == Error.OK)
						{
							blobEntityRelation.DeleteItemFromList(entry);
							doUpdate = true;
						}
					}
				}
			}
			else
			{ //create new relation
				// When no entry exists yet, a new blob gets the agent's next ID, and an entry is
				// added only if the blob is stored.
				var blob = new SingleImageBlob { InstallationID = installationID, ID = entityAgent.NextId };
				blob.SetImage(img);
				var setResult = entityAgent.SetBlob(blob);
				if (setResult == Error.OK)
				{
					var newEntry = new BlobEntityRelationEntry(type, sourceID, blob.ID){ MediaTime = mediaTime };
					blobEntityRelation.Add(newEntry);
					doUpdate = true;
				}
			}
			// The relation is written back only when at least one change happened.
			if (doUpdate)
				entityAgent.SetEntity(blobEntityRelation);
		}
		public void ClearReferences(Guid installationID, long sourceID, BlobEntityRelationType type)
		{
			var entityAgent = GetEntityAgent(installationID);
			var blobEntityRelation = GetBlobEntityRelation(installationID);
			if (entityAgent == null || blobEntityRelation == null)
			{
				return;
			}
            var entries = blobEntityRelation.GetItemsForSourceID(sourceID, type);
            if (entries.Count > 0)
            {
                // Blobs are deleted without checking the result, every matching entry is removed
                // from the relation, and the relation is then saved once.
                foreach (var entry in entries)
                {
                    entityAgent.DeleteBlob(entry.BlobID);
                    blobEntityRelation.DeleteItemFromList(entry);
                }
                entityAgent.SetEntity(blobEntityRelation);
            }
		}
		public void AddReference(Guid installationID, long sourceID, BlobEntityRelationType type, Image img, long mediaTime)
		{
			var entityAgent = GetEntityAgent(installationID);
			var blobEntityRelation = GetBlobEntityRelation(installationID);

			if (entityAgent == null || blobEntityRelation == null)
			{
				return;
			}

			//create new relation
			var blob = new SingleImageBlob { InstallationID = installationID, ID = entityAgent.NextId };
			blob.SetImage(img);
			var setResult = entityAgent.SetBlob(blob);
			if (setResult == Error.OK)
			{
				var newEntry = new BlobEntityRelationEntry(type, sourceID, blob.ID){ MediaTime = mediaTime };
				blobEntityRelation.Add(newEntry);
				entityAgent.SetEntity(blobEntityRelation);
			}
		}

		public bool HasReference(Guid installationID, long sourceID, BlobEntityRelationType type)
		{
			var blobEntityRelation = GetBlobEntityRelation(installationID);
			if (blobEntityRelation == null)
			{
				return false;
			}

			var hasRelation = false;
			try
			{
				// Any exception from the lookup is logged and treated as no relation.
				hasRelation = blobEntityRelation.HasBlobRelation(sourceID, type);
			}
			catch (Exception e)
			{
				Log.Info(nameof(HasReference), e.GetType().Name + " occureded in blobEntityRelation.HasBlobRelation, returning false. " + e.Message);
			}

			return hasRelation;
		}

		public long GetFirstBlobID(Guid installationID, long sourceID, BlobEntityRelationType type)
		{
			var entry = GetFirstBlobEntityRelationEntry(installationID, sourceID, type);
			// -1 means no entry exists for this source and type.
			if (entry == null) return -1;

			return entry.BlobID;
		}

		private long GetFirstBlobMediaTime(Guid installationID, long sourceID, BlobEntityRelationType type)
		{
			var entry = GetFirstBlobEntityRelationEntry(installationID, sourceID, type);
			if (entry == null) return -1;

			// A negative media time falls back to the entry's creation date.
			if (entry.MediaTime >= 0)
				return entry.MediaTime;

			return entry.CreationDate;
		}

		internal BlobEntityRelationEntry GetFirstBlobEntityRelationEntry(Guid installationID, long sourceID, BlobEntityRelationType type)
		{
			var blobEntityRelation = GetBlobEntityRelation(installationID);
			if (blobEntityRelation == null)
			{
				return null;
			}

			var entries = blobEntityRelation.GetItemsForSourceID(sourceID, type);
			if (entries == null || entries.Count == 0) return null;

			// The first entry in the order GetItemsForSourceID returns.
			return entries[0];
		}

		public MethodResult<Tuple<Image, long>> GetFirstImage(Guid installationID, long sourceID, BlobEntityRelationType type)
		{

			// Starts as success with no image and -1, which the caller gets when there is no blob
			// or no usable media time. Only a missing entity agent (Error.Unknown) or a failed
			// blob read becomes an error.
			var methodResult = new MethodResult<Tuple<Image, long>>(Error.OK)
			                   {
			                   	ReturnValue = new Tuple<Image, long>(null, -1)
			                   };

			var entityAgent = GetEntityAgent(installationID);
			if (entityAgent == null)
			{
				methodResult.Result = Error.Unknown;
				return methodResult;
			}
			// GetFirstBlobID and GetFirstBlobMediaTime each load the relation entity again on
			// their own.
			var blobID = GetFirstBlobID(installationID, sourceID, type);
			if (blobID < 0)
			{
				return methodResult;
			}
			var mediaTime = GetFirstBlobMediaTime(installationID, sourceID, type);
			if (mediaTime < 0)
			{
				return methodResult;
			}

			var getResult = entityAgent.GetBlob(blobID);
			if (getResult.Result != Error.OK)
			{
				methodResult.Result = getResult.Result;
				return methodResult;
			}

			var blob = getResult.ReturnValue;
			// Wraps the fetched blob so its data can be read back as an Image.
			var img = new SingleImageBlob(blob);

			methodResult.ReturnValue = new Tuple<Image, long>(img.GetImage(), mediaTime);
			return methodResult;
		}

		private IEntityAgent GetEntityAgent(Guid installationID)
		{
			return _installationRepository.GetInstallationFacade(installationID)?.EntityAgent;
		}

		private BlobEntityRelation GetBlobEntityRelation(Guid installationID)
		{
			var entityAgent = GetEntityAgent(installationID);
			if (entityAgent == null)
			{
				return null;
			}
			// Any load error gives null, which callers treat like a missing installation.
			var getResult = entityAgent.GetHeavyweightEntityByID<BlobEntityRelation>((long)EntityID.BlobEntityRelation);
			if (getResult.Result != Error.OK)
			{
				return null;
			}
			return getResult.ReturnValue;
		}
	}
}
