/*
 * Holds the audio settings a device can or shall accept, serializable and cloneable. Equals and
 * Copy both walk the codec list: Equals relies on the value equality of AudioCodecDefinition, and
 * Copy clones each definition so the copy shares no codec objects with the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SolneDor.Base
{
    /// <summary>
    /// contains the Audiosettings that a device can or shall accept
    /// </summary>
    [Serializable()]
    public class AudioCapabilities : ICloneable
    {
        public bool CanAudio;
        public bool CanAudioOut;
        public int DefaultAudioCodecIndex;
        public int NumberOfPossibleAudioStreams;
        public List<AudioCodecDefinition> AudioCodecs = new List<AudioCodecDefinition>();

        public AudioCapabilities()
        {

        }

        /// <summary>
        /// The caller's list is stored itself, not copied, so later changes to it show up here;
        /// CanAudioOut is not set and stays false.
        /// </summary>
        public AudioCapabilities(bool canAudio, List<AudioCodecDefinition> audioCodecs, int defaultAudioCodecIndex, int numberOfPossibleAudioStreams)
        {
            AudioCodecs = audioCodecs;
            CanAudio = canAudio;
            DefaultAudioCodecIndex = defaultAudioCodecIndex;
            NumberOfPossibleAudioStreams = numberOfPossibleAudioStreams;
        }

        /// <summary>
        /// Both arguments must be non-null. Codec lists must match element by element in the same
        /// order, with each pair compared on codec and bitrate.
        /// </summary>
        public static bool Equals(AudioCapabilities audioCapabilities1, AudioCapabilities audioCapabilities2)
        {
            if (!audioCapabilities1.AudioCodecs.SequenceEqual(audioCapabilities2.AudioCodecs))
            {
                return false;
            }
            if (audioCapabilities1.CanAudio != audioCapabilities2.CanAudio)
            {
                return false;
            }
            if (audioCapabilities1.CanAudioOut != audioCapabilities2.CanAudioOut)
            {
                return false;
            }
            if (audioCapabilities1.DefaultAudioCodecIndex != audioCapabilities2.DefaultAudioCodecIndex)
            {
                return false;
            }
            if (audioCapabilities1.NumberOfPossibleAudioStreams != audioCapabilities2.NumberOfPossibleAudioStreams)
            {
                return false;
            }

            return true;
        }

        public AudioCapabilities Copy()
        {
            return new AudioCapabilities
            {
                CanAudio = CanAudio, 
                CanAudioOut = CanAudioOut, 
                DefaultAudioCodecIndex = DefaultAudioCodecIndex,
                NumberOfPossibleAudioStreams = NumberOfPossibleAudioStreams,
                AudioCodecs = AudioCodecs.Select(item => (AudioCodecDefinition)item.Clone()).ToList(),
            };
        }

        /// <summary>
        /// Excluded from XML, so only the index is stored. With an empty list it returns a new
        /// Unknown codec with bitrate 0. Otherwise DefaultAudioCodecIndex must lie between 0 and
        /// Count - 1, or the list indexer throws ArgumentOutOfRangeException.
        /// </summary>
        [XmlIgnore]
        public AudioCodecDefinition DefaultAudioCodec
        {
            get
            {
                if (AudioCodecs.Count > 0)
                    return AudioCodecs[DefaultAudioCodecIndex];
                return new AudioCodecDefinition(MediaCodec.Unknown, 0);
            }
        }

        /// <summary>
        /// ICloneable entry point that returns the same deep copy as Copy.
        /// </summary>
        public object Clone()
        {
            return Copy();
        }
    }
}
