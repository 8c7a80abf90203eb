/*
 * Audio server device entity that adds a SIP address. It defaults to ID -1, name AudioServer and
 * MediaID 27, and GetName gives labels like AudioServerEntity<name/id>.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class AudioServerEntity : DeviceEntity
    {
        private const string ClassName = "AudioServerEntity";

        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(AudioServerEntity));

        public string SIPAddress = "";

        protected override string GetName()
        {
            return ClassName + "<" + Name + "/" + ID + ">";
        }

        public AudioServerEntity() : base(-1, "AudioServer", EntityType.AUDIO_SERVER, 27)
        {
        }
    }
}
