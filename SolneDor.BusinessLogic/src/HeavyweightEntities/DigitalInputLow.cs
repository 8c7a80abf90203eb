/*
 * Two-state input trigger that reports triggered while its inherited IsLow is true, with an input
 * number, dead time and optional ONVIF event type. The shorter constructors fall back to ID -1,
 * "unnamed" and media ID 86.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{   
     public class DigitalInputLow : TwoStateInputTrigger
     {
        public int InputNumber = 1;
         public long DeadTime = 1000;
        public string OnvifEventType = null;

         public DigitalInputLow() : this(-1, "unnamed")
         {
         }

         public DigitalInputLow(long id, string name) : this(id, name, 86)
         {
         }

         public DigitalInputLow(long id, string name, long mediaID) : base(id, name, EntityType.DigitalInputLow, mediaID)
         {
         }

         public override bool IsTriggered { get { return IsLow; } }
     }
}
