/*
 * Creates grid objects from a heavyweight entity and stream mode: camera objects, optionally with
 * privacy warmup, or audio-only objects.
 */
using SolneDor.BusinessLogic;
using SolneDor.Base;

namespace SolneDor.Media.GridObjects
{
    public interface ICameraGridObjectFactory
    {
        ICameraGridObject CreateCameraGridObject(HeavyweightEntity entity, StreamMode streamMode, PrivacyWarmup privacyWarmup = null);

        IAudioOnlyGridObject CreateAudioOnlyGridObject(HeavyweightEntity entity, StreamMode streamMode);
    }
}
