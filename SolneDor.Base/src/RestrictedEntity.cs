/*
 * Camera access entity built from restricted ranges; it passes its id, ranges and optional time
 * service to the generic base.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.Base
{
    public class RestrictedEntity : CameraAccessEntity<RestrictedEntity>
    {
        public RestrictedEntity(long entityId, IEnumerable<Tuple<long, long>> restrictedRanges, ITimeService timeService = null) : base(entityId, restrictedRanges, timeService)
        {
        }
    }
}
