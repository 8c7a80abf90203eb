/*
 * Audio source entity that combines standard and alarm recording settings with start, stop and
 * further command buttons. It defaults to ID -1, name AudioSource and MediaID 27. Commands is an
 * untyped ArrayList that XmlSerializer writes as repeated AudioCommandButton elements, so any
 * entry added to it must be an AudioCommandButton or serialization fails. GetName supplies a label
 * of the form AudioSourceEntity<name/id>.
 */
using SolneDor.Base;
using System.Collections;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class AudioSourceEntity : HeavyweightEntity
    {
        public const int MaxCommands = 1;
        private const string ClassName = "AudioSourceEntity";

        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(AudioSourceEntity));

        public AudioStandardRecording StandardRecording = new AudioStandardRecording();
        public AudioAlarmRecording AlarmRecording = new AudioAlarmRecording();

        [XmlElement(typeof(AudioCommandButton))]
        public ArrayList Commands = new ArrayList();

        public AudioCommandButton StartCommand = new AudioCommandButton();
        public AudioCommandButton StopCommand = new AudioCommandButton();

        protected override string GetName()
        {
            return ClassName + "<" + Name + "/" + ID + ">";
        }

        public AudioSourceEntity() : base(-1, "AudioSource", EntityType.AUDIO_SOURCE, 27)
        {
        }
    }
}
