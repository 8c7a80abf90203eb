/*
 * Two-state input trigger that reports triggered while its inherited IsHigh is true. It carries an
 * input number, a dead time and an optional ONVIF event type, and the shorter constructors fill in
 * ID -1, "unnamed" and media ID 85.
 */
using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class DigitalInputHigh : TwoStateInputTrigger
    {
        public int InputNumber = 1;
         public long DeadTime = 1000;
         public string OnvifEventType = null;

       

        public DigitalInputHigh() : this(-1, "unnamed")
        {
        }

        public DigitalInputHigh(long id, string name) : this(id, name, 85)
        {
        }

        public DigitalInputHigh(long id, string name, long mediaID) : base(id, name, EntityType.DigitalInputHigh, mediaID)
        {
        }

        public override bool IsTriggered
        {
            get { return IsHigh; }
        }
    }
}
