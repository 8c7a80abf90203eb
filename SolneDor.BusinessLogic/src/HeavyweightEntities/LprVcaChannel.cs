/*
 * Video analytics channel entity for license plate recognition, in triggered mode by default,
 * which opens the protected child adding and the base field setup to outside callers.
 */
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [XmlRoot("LprVcaChannel")]
    public class LprVcaChannel : VcaApiChannelEntity
    {
        public LPRMode Mode { get; set; } = LPRMode.Triggered;


        public LprVcaChannel()
        {
            Type = EntityType.VcaLprChannel;
        }

        public void AddChildEntity(HeavyweightEntity entity)
        {
            AddChild(entity);
        }

        /// <summary>
        /// Assigns the base identity fields in one call; the type argument overrides the
        /// VcaLprChannel type set by the constructor.
        /// </summary>
        public void InitHeavyweightEntity(long id, System.Guid installationId, bool enabled, int status, EntityType type, string name, long mediaId)
        {
            //Initialize heavyweight entity
            ID = id;
            InstallationID = installationId;
            Enabled = enabled;
            Status = status;
            Type = type;
            Name = name;
            MediaID = mediaId;
        }
    }
}
