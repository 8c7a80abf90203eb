/*
 * Fetches the first blob-entity relation entry matching an installation, a source ID and a
 * relation type.
 */
using System;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    public interface IBlobEntityRelationManager
    {
        BlobEntityRelationEntry GetFirstBlobEntityRelationEntry(Guid installationID, long sourceID, BlobEntityRelationType type);
    }
}
