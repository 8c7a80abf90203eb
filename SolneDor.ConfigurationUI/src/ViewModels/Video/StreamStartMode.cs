/*
 * A fixed set of four stream start modes, each with an integer Id. The private constructor
 * prevents other instances, so modes compare by reference.
 */
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Video
{
    public class StreamStartMode
    {
        public static readonly StreamStartMode Unknown = new StreamStartMode(0);
        public static readonly StreamStartMode Always = new StreamStartMode(1);
        public static readonly StreamStartMode OnDemand = new StreamStartMode(2);
        public static readonly StreamStartMode OnDemandQuickStart = new StreamStartMode(3);
        public readonly int Id;

        private StreamStartMode(int id)
        {
            Id = id;
        }

        /// <summary>
        /// Maps the Id to localized display text; Id 0, and any Id not listed, gives the unknown
        /// text.
        /// </summary>
        public override string ToString()
        {
            string result = Resource1.Unknown;
            switch (Id)
            {
                case 1:
                    result = Resource1.StreamStartMode_Always;
                    break;

                case 2:
                    result = Resource1.StreamStartMode_OnDemand;
                    break;

                case 3:
                    result = Resource1.StreamStartMode_OnDemandQuickStart;
                    break;
            }

            return result;
        }
    }
}
