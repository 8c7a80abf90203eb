/*
 * Audio settings for one export sequence: codec, bitrate, sample rate, buffer size and archive
 * flag.
 */
using Lanratra.Media.Contract.Enums;

namespace Lanratra.Media.Contract.DataClasses
{
    public struct AudioDefinition
    {
        public short Bitrate;
        public Codec AudioCodec;
        public short AudioSourceFilterBufferSize;
        public bool IsArchiveAudio;
        public int SampleRate;
    }
}
