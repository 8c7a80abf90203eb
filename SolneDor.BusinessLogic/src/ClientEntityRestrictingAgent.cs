/*
 * Adapts the generic camera-access agent to restricted entities. Each override forwards to the
 * matching restricted-entity method on Proxy and adds no logic of its own.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;
using System;

namespace SolneDor.BusinessLogic
{
	public class ClientEntityRestrictingAgent : ClientEntityCameraAccessAgent<RestrictedEntity>
	{
		public ClientEntityRestrictingAgent(Func<IToken> getToken) : base(getToken)
		{
		}

		protected override MethodResult<GetCameraAccessEntitiesResult<RestrictedEntity>> GetEntitiesFromServerInternal()
		{
			// If the token getter returns null, the null-conditional sends a null serialized token
			// instead of throwing. The default timeout is used because this method takes no
			// timeout.
			return Proxy.GetRestrictedEntities(TokenFunc.Invoke()?.SerializedToken, VmsTimeout.Default);
		}

		public override MethodResult<CreateCameraAccessEntitiesResult<RestrictedEntity>> CreateEntities(System.Collections.Generic.IEnumerable<long> entities, System.Collections.Generic.IEnumerable<long> receivers, long startAt, long stopAt, VmsTimeout timeout)
		{
			// Unlike the two getters, this call passes no token, only the caller's arguments.
			return Proxy.CreateRestrictedEntities(entities, receivers, startAt, stopAt, timeout);
		}

		public override MethodResult<GetCameraAccessEntitiesByResult<RestrictedEntity>> GetEntitiesByFromServer()
		{
			return Proxy.GetRestrictedEntitiesBy(TokenFunc.Invoke()?.SerializedToken, VmsTimeout.Default);
		}

		public override Error EditEntity(long @for, long id, long startAt, long stopAt, VmsTimeout timeout)
		{
			return Proxy.EditRestrictedEntity(@for, id, startAt, stopAt, timeout);
		}
	}
}
