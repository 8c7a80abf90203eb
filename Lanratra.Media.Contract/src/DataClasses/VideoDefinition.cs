using Lanratra.Media.Contract.Enums;

namespace Lanratra.Media.Contract.DataClasses
{
    public struct VideoDefinition
    {
        public int SampleWidth;
        public int SampleHeight;
        public Padding Padding;
        public Codec VideoCodec;
    }
}
