/*
 * Fetches one heavyweight entity of type T by id, inside a MethodResult.
 */
using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic
{
	public interface IHeavyweightEntityRepository<T> where T : HeavyweightEntity
	{
		MethodResult<T> Get(Int64 id);
	}
}
