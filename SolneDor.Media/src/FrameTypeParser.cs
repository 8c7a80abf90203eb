using System;
using SolneDor.Base;

namespace SolneDor.Media
{
    /// <summary>
    /// Reads the NAL units of an H.264 or H.265 sample in Annex B form (each unit after a 00 00 01 or 00 00 00 01 start
    /// code) and tells what kind of frame it is. The parameter sets it meets are kept, start code included, so that
    /// they can be sent before the next key frame.
    /// </summary>
    public class FrameTypeParser
    {
        private const int H264Slice = 1;
        private const int H264IdrSlice = 5;
        private const int H264Sei = 6;
        private const int H264Sps = 7;
        private const int H264Pps = 8;
        private const int H265FirstIrap = 16;
        private const int H265LastIrap = 23;
        private const int H265Vps = 32;
        private const int H265Sps = 33;
        private const int H265Pps = 34;

        public byte[] VideoParameterSet { get; private set; }

        public byte[] SequenceParameterSet { get; private set; }

        public byte[] PictureParameterSet { get; private set; }

        /// <summary>
        /// Makes a frame of the sample: a key frame when it holds an IDR/IRAP picture, else a predicted frame, or the
        /// parameter set or SEI that it holds alone.
        /// </summary>
        public MediaFrame ParseMPEGContent(ArraySegment<byte> sample, long timestamp, MediaCodec codec, bool continues)
        {
            bool h265 = codec == MediaCodec.H265;
            FrameType frameType = FrameType.NAL;
            bool picture = false;

            int start = FindStartCode(sample.Array, sample.Offset, sample.Offset + sample.Count, out int payload);
            while (start >= 0)
            {
                int next = FindStartCode(sample.Array, payload, sample.Offset + sample.Count, out int nextPayload);
                int end = next >= 0 ? next : sample.Offset + sample.Count;
                if (payload < end)
                {
                    int type = h265 ? (sample.Array[payload] >> 1) & 0x3F : sample.Array[payload] & 0x1F;
                    var unit = new byte[end - start];
                    Array.Copy(sample.Array, start, unit, 0, unit.Length);
                    if (h265)
                    {
                        ClassifyH265(type, unit, ref frameType, ref picture);
                    }
                    else
                    {
                        ClassifyH264(type, unit, ref frameType, ref picture);
                    }
                }
                start = next;
                payload = nextPayload;
            }

            return new MediaFrame(sample.Array, timestamp, frameType, Error.OK, continues)
            {
                MediaCodec = codec,
                MediaFrameDataArraySegment = sample
            };
        }

        /// <summary>The type of the first NAL unit of an H.265 sample, or -1 when it holds none.</summary>
        public int ParseH265NalUnitType(ArraySegment<byte> sample)
        {
            if (sample.Array == null || FindStartCode(sample.Array, sample.Offset, sample.Offset + sample.Count, out int payload) < 0
                || payload >= sample.Offset + sample.Count)
            {
                return -1;
            }
            return (sample.Array[payload] >> 1) & 0x3F;
        }

        private void ClassifyH264(int type, byte[] unit, ref FrameType frameType, ref bool picture)
        {
            switch (type)
            {
                case H264IdrSlice:
                    frameType = FrameType.FIFRAME;
                    picture = true;
                    break;
                case H264Slice:
                    if (!picture)
                    {
                        frameType = FrameType.FPFRAME;
                        picture = true;
                    }
                    break;
                case H264Sps:
                    SequenceParameterSet = unit;
                    break;
                case H264Pps:
                    PictureParameterSet = unit;
                    break;
                case H264Sei:
                    if (!picture)
                    {
                        frameType = FrameType.SEI;
                    }
                    break;
            }
        }

        private void ClassifyH265(int type, byte[] unit, ref FrameType frameType, ref bool picture)
        {
            if (type >= H265FirstIrap && type <= H265LastIrap)
            {
                frameType = FrameType.H265_IKeyframe;
                picture = true;
                return;
            }
            if (type < H265FirstIrap)
            {
                if (!picture)
                {
                    frameType = FrameType.H265_PKeyframe;
                    picture = true;
                }
                return;
            }
            switch (type)
            {
                case H265Vps:
                    VideoParameterSet = unit;
                    SetParameterSetType(FrameType.H265_VPS, ref frameType, picture);
                    break;
                case H265Sps:
                    SequenceParameterSet = unit;
                    SetParameterSetType(FrameType.H265_SPS, ref frameType, picture);
                    break;
                case H265Pps:
                    PictureParameterSet = unit;
                    SetParameterSetType(FrameType.H265_PPS, ref frameType, picture);
                    break;
            }
        }

        private static void SetParameterSetType(FrameType parameterSet, ref FrameType frameType, bool picture)
        {
            if (!picture)
            {
                frameType = parameterSet;
            }
        }

        /// <summary>The index of the next start code in [from, to), with the index of the unit after it; -1 when there is none.</summary>
        internal static int FindStartCode(byte[] data, int from, int to, out int payload)
        {
            payload = to;
            if (data == null)
            {
                return -1;
            }
            for (int i = from; i + 2 < to; i++)
            {
                if (data[i] == 0 && data[i + 1] == 0)
                {
                    if (data[i + 2] == 1)
                    {
                        payload = i + 3;
                        return i;
                    }
                    if (i + 3 < to && data[i + 2] == 0 && data[i + 3] == 1)
                    {
                        payload = i + 4;
                        return i;
                    }
                }
            }
            return -1;
        }
    }
}
