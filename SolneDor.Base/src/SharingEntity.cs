/*
 * Camera access entity built from shared ranges, passed with its id and optional time service to
 * the generic base.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.Base
{
	public class SharingEntity : CameraAccessEntity<SharingEntity>
	{
		public SharingEntity(long entityId, IEnumerable<Tuple<long, long>> sharedRanges, ITimeService timeService = null) : base(entityId, sharedRanges, timeService)
		{
		}
	}
}
