using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.Media.GridObjects
{
    // check privacy user right and adjust privacy according to videosource and configuration
    // return vsprivacymask of the right privacy behaviour
    // video panel always uses latest privacy mask

    internal class PrivacyMaskCheck
    {
        private readonly ICameraGridObject _cameraGridObject;

        internal PrivacyMaskCheck(ICameraGridObject cameraGridObject)
        {
           _cameraGridObject = cameraGridObject;
        }

        internal VsPrivacyMask CheckPrivacyRight(VideoSourceEntity videoSourceEntity, bool hasPrivacyRights)
        {
            // With IgnoreUserRights, masks are always suppressed and HasPrivacyRight is left
            // unchanged.
            if (_cameraGridObject.IgnoreUserRights)
            {
                //in case ignoreUserRights = true do not set privacyRights = false, suppress privacy masking
                _cameraGridObject.SuppressPrivacyMask = true;
            }
            else
            { //ignoreUserRights = false 
                // For this source type the source's own setting decides: masks are suppressed
                // unless IncludePrivacyMasks is set, whatever the user's rights.
                if (videoSourceEntity != null && videoSourceEntity.Type == EntityType.ExfoVideoSource)
                {
                    _cameraGridObject.SuppressPrivacyMask = !videoSourceEntity.IncludePrivacyMasks;
                    _cameraGridObject.HasPrivacyRight = false;
                }
                else if (hasPrivacyRights)
                {
                    _cameraGridObject.SuppressPrivacyMask = true;
                    _cameraGridObject.HasPrivacyRight = true;
                }
                else
                {
                    //hasPrivacyRights = false, videoSourceEntity.Type != EntityType.ExfoVideoSource
                    _cameraGridObject.HasPrivacyRight = false;
                    _cameraGridObject.SuppressPrivacyMask = false;
                }
            }

            return GetPrivacyMask(videoSourceEntity);
        }

        internal VsPrivacyMask GetPrivacyMask(VideoSourceEntity videoSourceEntity, long timestamp = -1)
        {
            VsPrivacyMask privacyMask;
            // An empty mask, not null, is returned when masking is off or there is no source; a
            // timestamp of -1 selects the newest mask.
            if (_cameraGridObject.SuppressPrivacyMask || videoSourceEntity == null || !videoSourceEntity.IncludePrivacyMasks)
            {
                privacyMask = new VsPrivacyMask();
            }
            else
            {
                // attention, privacyMask is needed for initial grid object creation, thus no time stamp
                privacyMask = timestamp != -1 ? videoSourceEntity.GetPrivacyMask(timestamp) : videoSourceEntity.GetNewestPrivacyMask();
            }

            return privacyMask;
        }
    }
}
