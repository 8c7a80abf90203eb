/*
 * Pairs an audio codec with a bitrate and adds value equality, cloning and editor-facing wrapper
 * properties. XML serialization writes the public fields. The two XmlIgnore properties expose the
 * same data under display names and a category for a property editor.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Lanratra.Media.Contract.Enums;

namespace SolneDor.Base
{
    public class AudioCodecDefinition : IEquatable<AudioCodecDefinition>, ICloneable
    {
        public MediaCodec AudioCodec;
        public int Bitrate;

        [XmlIgnore]
        [DisplayName("AudioCodec"), Category("Settings")]
        public Codec AudioCodecProperty
        {
            // Converts between MediaCodec and the Codec enum through the numeric Value, so the
            // editor shows the Codec member that has the same number.
            get { return (Codec)Enum.ToObject(typeof(Codec), AudioCodec.Value); }
            set { AudioCodec = MediaCodec.Parse(value); }
        }

        [XmlIgnore]
        [DisplayName("Bitrate"), Category("Settings"), DefaultValue(typeof(int), "64000")]
        public int BitrateProperty
        {
            get { return Bitrate; }
            set { Bitrate = value; }
        }

        public AudioCodecDefinition()
        {
            // The DefaultValue attribute on BitrateProperty names the same 64000, so an editor
            // treats this starting value as unchanged.
            Bitrate = 64000; //default bitrate for any audio codec
        }

        public AudioCodecDefinition(MediaCodec audioCodec, int bitrate)
        {
            AudioCodec = audioCodec;
            Bitrate = bitrate;
        }

        public object Clone()
        {
            return new AudioCodecDefinition(AudioCodec, Bitrate);
        }

        public override string ToString()
        {
            return AudioCodec.ToString();
        }

        public bool Equals(AudioCodecDefinition other)
        {
            if (other == null)
                return false;
            if (AudioCodec != other.AudioCodec)
                return false;
            if (Bitrate != other.Bitrate)
                return false;

            return true;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AudioCodecDefinition);
        }

        /// <summary>
        /// Equal definitions share codec Value and bitrate, so their sums match as the hash
        /// contract requires.
        /// </summary>
        public override int GetHashCode()
        {
            return Bitrate + AudioCodec.Value;
        }
    }
}
