using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Media.GridObjects
{
    /// <summary>
    /// Both kinds are backed by CameraGridObjectImpl, with the last two constructor arguments null.
    /// </summary>
    public class CameraGridObjectFactory : ICameraGridObjectFactory
    {
        /// <summary>
        /// Virtual Camera Grid Object with decode handling for all frames.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="streamMode">The stream mode.</param>
        /// <returns></returns>
        public ICameraGridObject CreateCameraGridObject(HeavyweightEntity entity, StreamMode streamMode, PrivacyWarmup privacyWarmup = null)
        {
            return new CameraGridObjectImpl(entity, streamMode, privacyWarmup, null);
        }

        /// <summary>
        /// Virtual Camera Grid Object with decode handling for audio frames only.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="streamMode">The stream mode.</param>
        /// <returns></returns>
        public IAudioOnlyGridObject CreateAudioOnlyGridObject(HeavyweightEntity entity, StreamMode streamMode)
        {
            return new CameraGridObjectImpl(entity, streamMode, null, null);
        }
    }
}
