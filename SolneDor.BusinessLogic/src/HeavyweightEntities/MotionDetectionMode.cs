/*
 * Value type for the motion detection choice; Name and ToString give the localized text for fast
 * mode or for quality mode.
 */
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public struct MotionDetectionMode
    {
        public bool FastMode;

        public MotionDetectionMode(bool fastmode)
        {
            this.FastMode = fastmode;
        }

        public string Name
        {
            get
            {
                // A default struct value has FastMode false, so it reads as quality mode.
                if (FastMode)
                    return Resource1.Configuration_MotionDetectionMode_Fast;
                else
                    return Resource1.Configuration_MotionDetectionMode_Quality;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
