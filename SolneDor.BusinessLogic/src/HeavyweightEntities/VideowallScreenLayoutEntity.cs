using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// This type of entity is for sending the displaying model of videowall screens
    /// the displaying model of a videowall screen is describing the way the screen is drawn out of cameras 
    /// and other objects
    /// </summary>
    /// <remarks>
    /// This entity behaves similar to the mapentity and as such should contain MapEntitys as a property, 
    /// but does not contain any mapentities, because for its puropose they are not needed
    /// </remarks>
    [Serializable]
    public class VideowallScreenLayoutEntity : MapEntity
    {
        public VideowallScreenLayoutEntity(SingleImageBlob singleImageBlob) : base(EntityType.TypeVideowallScreenLayoutEntity, singleImageBlob)
        {
            // Used for derivating from ScreenEntity
            MediaID = ResourceID.DefaultVideowallImageImageIndex;
        }

        public VideowallScreenLayoutEntity() : base(EntityType.TypeVideowallScreenLayoutEntity)
        {
            // used for derivating from ScreenEntity
            MediaID = ResourceID.DefaultVideowallImageImageIndex;

        }
    }
}
