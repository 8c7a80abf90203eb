/*
 * Action entity of type DigitalOutputHigh holding an output number and a hold time that defaults
 * to 0. The shorter constructors use ID -1, "unnamed" and media ID 88.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class DigitalOutputHigh : ActionEntity
    {
        public int OutputNumber = 1;
        public long HoldTime = 0;

        public DigitalOutputHigh() : this(-1, "unnamed")
        {
        }

        public DigitalOutputHigh(long id, string name) : this(id, name, 88)
        {
        }

        public DigitalOutputHigh(long id, string name, long mediaID) : base(id, name, EntityType.DigitalOutputHigh, mediaID)
        {
        }
    }
}
