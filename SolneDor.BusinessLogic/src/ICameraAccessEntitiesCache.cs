/*
 * Disposable service agent that returns the camera access entities for a token inside a
 * MethodResult. The self-referencing constraint fixes TEntity as a CameraAccessEntity of itself.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic
{
	public interface ICameraAccessEntitiesCache<TEntity> : IDisposable, IServiceAgent where TEntity: CameraAccessEntity<TEntity>
	{
		MethodResult<List<TEntity>> GetCameraAccessEntities(IToken token);
	}
}
