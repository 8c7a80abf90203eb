/*
 * Sharing-entity variant of the camera-access agent that forwards each read, create and edit call
 * to the matching sharing method on the base class Proxy.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic
{
    public class ClientEntitySharingAgent : ClientEntityCameraAccessAgent<SharingEntity>
        {
                public ClientEntitySharingAgent(Func<IToken> getToken) : base(getToken)
                {
                }

			protected override MethodResult<GetCameraAccessEntitiesResult<SharingEntity>> GetEntitiesFromServerInternal()
                {
				// Reads pass the serialized token from TokenFunc, or null when it yields no token,
				// with the default timeout.
				return Proxy.GetSharingEntities(TokenFunc()?.SerializedToken, VmsTimeout.Default);
			}

		public override MethodResult<CreateCameraAccessEntitiesResult<SharingEntity>> CreateEntities(IEnumerable<long> entities, IEnumerable<long> receivers, long startAt,
			long stopAt, VmsTimeout timeout)
                {
			// Create and edit use the caller's timeout and pass no token.
			return Proxy.CreateSharingEntities(entities, receivers, startAt, stopAt, timeout);
                }

		public override MethodResult<GetCameraAccessEntitiesByResult<SharingEntity>> GetEntitiesByFromServer()
                {
			return Proxy.GetSharingEntitiesBy(TokenFunc()?.SerializedToken, VmsTimeout.Default);
                }

		public override Error EditEntity(long @for, long id, long startAt, long stopAt, VmsTimeout timeout)
                {
			return Proxy.EditSharingEntity(@for, id, startAt, stopAt, timeout);
                }
        }
    }
