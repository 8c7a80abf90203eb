/*
 * Base type for a time line that belongs to one entity ID and rebuilds its state from a list of
 * change events.
 */
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.LPR
{
    public abstract class AbstractTimeLine
    {
        public long EntityID
        {
            get { return _entityIDProperty; }
        }

        public AbstractTimeLine( long entityID )
        {
            _entityIDProperty = entityID;
        }

        public abstract void ParseEvents( IList<ChangeEvent> events );

        private long _entityIDProperty = 0;
    }
}
