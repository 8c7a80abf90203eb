using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    ///     The status of mobile cams
    /// </summary>
    [System.Serializable]
    public class MobileCamStatusEntity : HeavyweightEntity
    {
        private const string ClassName = "MobileCamStatusEntity";

        public MobileCamStatusEntity()
        {
            Type = SolneDor.Base.EntityType.MobileCam;
        }

        protected override string GetName()
        {
            return "MobileCamStatusEntity<" + Name + "/" + ID + ">";
        }

        /// <summary>
        ///     List of cams, which have an mobile agent is attached.
        /// </summary>
        public List<long> CamsOnline = new List<long>();

        /// <summary>
        ///     Sets the status of the entity.
        /// </summary>
        /// <param name="online">True if entity is online</param>
        /// <param name="entityID">The id of the entity</param>
        public void SetStatus(bool online, long entityID)
        {
            if (online)
            {
                if (!CamsOnline.Contains(entityID))
                {
                    CamsOnline.Add(entityID);
                }
            }
            else
            {
                if (CamsOnline.Contains(entityID))
                {
                    CamsOnline.Remove(entityID);
                }
            }
        }
        /// <summary>
        ///     Gets the status of the entity.
        /// </summary>
        /// <param name="entityID">The id of the entity</param>
        /// <returns>True if status is online</returns>
        public bool IsOnline(long entityID)
        {
            if (CamsOnline.Contains(entityID))
            {
                return true;
            }
            else { return false; }

        }
        /// <summary>
        ///     Gets the status of the entity.
        /// </summary>
        /// <param name="entityID">The id of the entity</param>
        /// <returns>True if status is offline</returns>
        public bool IsOffline(long entityID)
        {
            return !IsOnline(entityID);

        }
    }
}
