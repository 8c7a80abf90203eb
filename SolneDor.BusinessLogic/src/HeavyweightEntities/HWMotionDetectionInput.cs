/*
 * Trigger entity for hardware motion detection, with an input number (default 1), a dead time
 * (default 15000) and an ONVIF event type. Constructors fill in ID -1, the name "unnamed" and a
 * default icon.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// [DB-ENTITY]
    /// </summary>
    public class HWMotionDetectionInput : TriggerEntity
    {
        public int InputNumber = 1;
        public long DeadTime = 15000;
        public string OnvifEventType;

        public HWMotionDetectionInput()
            : this(-1, "unnamed")
        {
        }

        public HWMotionDetectionInput(long id, string name)
            : this(id, name, (long)MIKS.iCons.SkinObjIns.iconsKeyBevel)
        {
        }

        public HWMotionDetectionInput(long id, string name, long mediaID)
            : base(id, name, EntityType.HWMotionDetection, mediaID)
        {
        }
    }
}
