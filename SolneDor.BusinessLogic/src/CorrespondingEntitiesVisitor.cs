/*
 * Internal contract that supplies two lists of heavyweight entities, each in a MethodResult, and a
 * predicate telling whether two entities correspond.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	internal interface CorrespondingEntitiesVisitor
	{
		MethodResult<List<HeavyweightEntity>> GetHeavyeightEntities();
		MethodResult<List<HeavyweightEntity>> GetHeavyeightEntitiesOfCorrespondingType();
		bool CorrespondEntities(HeavyweightEntity e1, HeavyweightEntity e2);
	}
}
