using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class BlobEntityRelationEntry
    {
        /// <summary>
        /// the relation type of the item
        /// </summary>
        public BlobEntityRelationType MyType;

        /// <summary>
        /// the creation time (server time)
        /// </summary>
        public long CreationDate = -1;

        /// <summary>
        /// the server id
        /// </summary>
        public long SourceID = -1;

        /// <summary>
        /// the business blob id
        /// </summary>
        public long BlobID = -1;

        /// <summary>
        /// the time correlation
        /// </summary>
        public long MediaTime = -1;

        /// <summary>
        /// default constructor
        /// </summary>
        /// <param name="type">the relation type of the entry</param>
        /// <param name="sourceID">the source (entity) id of the relation</param>
        /// <param name="blobID">the blob id of the relation</param>
        public BlobEntityRelationEntry(BlobEntityRelationType type, long sourceID, long blobID)
        {
            // CreationDate is stamped with the current time only in this constructor.
            MyType = type;
            SourceID = sourceID;
            BlobID = blobID;
            CreationDate = TimeConversion.NowAsLong;
        }

        /// <summary>
        /// default constructor
        /// </summary>
        public BlobEntityRelationEntry()
        {
        }
    }
}
