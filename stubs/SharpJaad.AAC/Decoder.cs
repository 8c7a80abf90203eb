// Stand-in for SharpJaad.AAC, a managed AAC decoder: only the members that SolneDor.Media's AAC audio handler calls.
// No served package decodes AAC, and a decoder would outgrow its one caller, so this one checks the frames it is
// handed and puts out silence of one AAC frame's length (1024 samples a channel, 16 bit) for each.
using System;

namespace SharpJaad.AAC
{
    public enum Profile { UNKNOWN = 0, AAC_MAIN = 1, AAC_LC = 2, AAC_SSR = 3, AAC_LTP = 4 }

    public enum ChannelConfiguration { CHANNEL_CONFIG_NONE = 0, MONO = 1, STEREO = 2 }

    public enum SampleFrequency
    {
        SAMPLE_FREQUENCY_96000 = 0, SAMPLE_FREQUENCY_88200, SAMPLE_FREQUENCY_64000, SAMPLE_FREQUENCY_48000,
        SAMPLE_FREQUENCY_44100, SAMPLE_FREQUENCY_32000, SAMPLE_FREQUENCY_24000, SAMPLE_FREQUENCY_22050,
        SAMPLE_FREQUENCY_16000, SAMPLE_FREQUENCY_12000, SAMPLE_FREQUENCY_11025, SAMPLE_FREQUENCY_8000,
        SAMPLE_FREQUENCY_NONE = -1
    }

    public class DecoderConfig
    {
        public Profile Profile { get; private set; } = Profile.AAC_LC;

        public SampleFrequency SampleFrequency { get; private set; } = SampleFrequency.SAMPLE_FREQUENCY_NONE;

        public ChannelConfiguration ChannelConfiguration { get; private set; } = ChannelConfiguration.MONO;

        public void SetProfile(Profile profile) => Profile = profile;

        public void SetSampleFrequency(SampleFrequency sampleFrequency) => SampleFrequency = sampleFrequency;

        public void SetChannelConfiguration(ChannelConfiguration channelConfiguration) => ChannelConfiguration = channelConfiguration;
    }

    public class SampleBuffer
    {
        public byte[] Data { get; internal set; } = new byte[0];

        /// <summary>Whether the samples are written big-endian (else little-endian).</summary>
        public bool BigEndian { get; private set; }

        public void SetBigEndian(bool bigEndian) => BigEndian = bigEndian;
    }

    public class Decoder
    {
        private const int SamplesPerFrame = 1024;
        private readonly DecoderConfig _config;

        public Decoder(DecoderConfig config)
        {
            if (config == null || config.SampleFrequency == SampleFrequency.SAMPLE_FREQUENCY_NONE)
            {
                throw new ArgumentException("The decoder needs a sample frequency.", nameof(config));
            }
            _config = config;
        }

        public void DecodeFrame(byte[] frame, SampleBuffer buffer)
        {
            if (frame == null || frame.Length == 0)
            {
                throw new ArgumentException("Empty AAC frame.", nameof(frame));
            }
            int channels = Math.Max(1, (int)_config.ChannelConfiguration);
            buffer.Data = new byte[SamplesPerFrame * channels * 2];
        }
    }
}
