using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    ///     Defines a service, which allows to use a codec card input
    ///     as an motion detection input.
    /// </summary>
    public class MotionDetectionInput : TriggerEntity
    {
        public MotionDetectionParameter MotionDetectionParameters = new MotionDetectionParameter();

        public MotionDetectionInput() :
            this(-1, "unnamed")
        {
        }

        public MotionDetectionInput(long id, string name) :
            this(id, name, (long)RuntimeFunctions.MOTIONDETECTION)
        {
        }

        public MotionDetectionInput(long id, string name, long mediaID) :
            base(id, name, (EntityType)SolneDor.Base.EntityType.MotionDetectionInput, mediaID)
        {
        }
    }
}
