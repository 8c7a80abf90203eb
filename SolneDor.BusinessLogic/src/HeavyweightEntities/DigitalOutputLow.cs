/*
 * Action entity of type DigitalOutputLow holding an output number and a hold time that defaults to
 * 0. The shorter constructors use ID -1, "unnamed" and media ID 87.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class DigitalOutputLow : ActionEntity
    {
        public int OutputNumber = 1;
        public long HoldTime = 0;

        public DigitalOutputLow() : this(-1, "unnamed")
        {
        }

        public DigitalOutputLow(long id, string name) : this(id, name, 87)
        {
        }

        public DigitalOutputLow(long id, string name, long mediaID) : base(id, name, EntityType.DigitalOutputLow, mediaID)
        {
        }
    }
}
