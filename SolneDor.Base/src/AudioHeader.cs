/*
 * Carries caller, callee and time information for an audio frame and converts it to and from XML
 * bytes with XmlSerializer. Neither conversion throws: a failed load gives a default header and a
 * failed save gives a one-byte array.
 */
using System.IO;
using System.Xml.Serialization;

namespace SolneDor.Base
{
    public class AudioHeader
    {
        public const uint AudioHeaderBegin = 0xA0B0C0D0;

        public enum AUDIO_FRAME_SUB_TYPE : byte
        {
            BYTES_ULAW_16 = 0,
            BYTES_ULAW_16_ZIP = 1,
            AVI_PCM_16 = 2,
            AVI_GSM_610 = 3,
            // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
            Audio = 4,
            AUDIO_STREAM = 5,
            AUDIO_WAV = 6,
            AudioEnd = 7,
            AudioStart = 8,
            MP3_AUDIO = 9,
            MP3_INFOS = 10,
            PCM_AUDIO = 11,
            PCM_AUDIO_8000 = 12,
            RoomTone = 13,
        }

        [XmlIgnore]
        public bool Initialized;
        public AUDIO_FRAME_SUB_TYPE AudioType;
        public string CallerID;
        public string CallerDisplayName;
        public long CallerEntityID;
        public string CalleeID;
        public string CalleeDisplayName;
        public long CalleeEntityID;
        public long Time;

        /// <summary>
        /// XmlSerializer builds objects through this constructor, so elements missing from the XML
        /// keep these defaults, including AVI_GSM_610 and empty strings instead of null.
        /// </summary>
        public AudioHeader()
        {
            Initialized = false;
            AudioType = AUDIO_FRAME_SUB_TYPE.AVI_GSM_610;
            CallerID = "";
            CallerDisplayName = "";
            CallerEntityID = 0;
            CalleeID = "";
            CalleeDisplayName = "";
            CalleeEntityID = 0;
            Time = 0;
        }

        public static AudioHeader LoadFromByteArray(byte[] xmlData)
        {
            try
            {
                Stream byteStreamer = new MemoryStream(xmlData);
                XmlSerializer reader = new XmlSerializer(typeof(AudioHeader));
                AudioHeader ah = (AudioHeader)reader.Deserialize(byteStreamer);
                byteStreamer.Close();
                ah.Initialized = true;
                return ah;
            }
            catch
            {
                // Any failure, such as null input, malformed XML or a wrong root element, yields a
                // fresh header whose Initialized is false.
                return new AudioHeader();
            }
        }

        public byte[] SaveToByteArray()
        {
            try
            {
                MemoryStream byteStreamer = new MemoryStream();
                XmlSerializer writer = new XmlSerializer(typeof(AudioHeader));
                writer.Serialize(byteStreamer, this);
                byte[] xmlData = byteStreamer.ToArray();
                byteStreamer.Close();
                return xmlData;
            }
            catch
            {
                // Passing this one-byte result back into LoadFromByteArray fails to parse and
                // gives the default header.
                return new byte[1] { 0 };
            }
        }
    }
}
