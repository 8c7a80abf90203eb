using SolneDor.Base;
using System;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class BlobEntityRelation : HeavyweightEntity
    {
        /// <summary>
        /// the list of relations
        /// </summary>
        public List<BlobEntityRelationEntry> Items = new List<BlobEntityRelationEntry>();

        /// <summary>
        /// default constructor
        /// </summary>
        public BlobEntityRelation()
        {
            // Only Type is set here; ID, name and media id keep whatever the base parameterless
            // constructor gives.
            this.Type = EntityType.BLOBENTITYRELATION;
        }

        /// <summary>
        /// adds an relation item
        /// </summary>
        /// <param name="Item">the item to add</param>
        public void Add(BlobEntityRelationEntry Item)
        {
            Items.Add(Item);
        }

        /// <summary>
        /// gets if a blob is ralated to an (specific typed) entity
        /// </summary>
        /// <param name="sourceID">the source id (entity id) to check</param>
        /// <param name="type">the relation type</param>
        /// <returns></returns>
        public bool HasBlobRelation(long sourceID, BlobEntityRelationType type)
        {
            // Stops at the first match; on an empty list the result is false.
            bool ret = false;
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].SourceID == sourceID && Items[i].MyType == type)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Delete the given BlobEntityRelationEntry from list 
        /// e.g.: after TFP recording, we delete this media blob link,
        /// bacause the BLOB is now only linked to the TFP and not to the Alarm anymore.
        /// </summary>
        /// <param name="Item">the item to be deleted</param>
        public void DeleteItemFromList(BlobEntityRelationEntry Item)
        {
            // Matches on SourceID and BlobID only, so entries of any MyType for that pair are
            // removed. All duplicates go, not just the first one.
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].SourceID == Item.SourceID && Items[i].BlobID == Item.BlobID)
                {
                    Items.RemoveAt(i);
                    // Step back so the element shifted into slot i after RemoveAt is not skipped.
                    i--;
                }
            }
        }

        /// <summary>
        /// gets all items for a ralation type and a sourceid
        /// </summary>
        /// <param name="sourceID">the source id (entity id) to check</param>
        /// <param name="type">the type of relation</param>
        /// <returns></returns>
        public List<BlobEntityRelationEntry> GetItemsForSourceID(long sourceID, BlobEntityRelationType type)
        {
            // A new list is built on each call, but its entries are the same objects held in
            // Items. Changing one changes the stored relation.
            List<BlobEntityRelationEntry> rel = new List<BlobEntityRelationEntry>();
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].SourceID == sourceID && Items[i].MyType == type)
                {
                    rel.Add(Items[i]);
                }
            }
            return rel;
        }

        /// <summary>
        /// gets all relations for one type (no matter to what sources this is related)
        /// </summary>
        /// <param name="type">the relation type</param>
        /// <returns></returns>
        public List<BlobEntityRelationEntry> GetItemsByRelationType(BlobEntityRelationType type)
        {
            // Never returns null; an empty list means no relation of that type.
            List<BlobEntityRelationEntry> rel = new List<BlobEntityRelationEntry>();
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].MyType == type)
                {
                    rel.Add(Items[i]);
                }
            }
            return rel;
        }
    }
}
