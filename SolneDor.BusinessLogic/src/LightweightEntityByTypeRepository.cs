/*
 * Narrows a general entity repository to one entity type fixed at construction; each Get call
 * delegates to GetLightweightEntitiesByType with that type.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic;

public class LightweightEntityByTypeRepository : ILightweightEntityRepository
{
	private readonly EntityType _type;

	private readonly IEntityRepository _entityRepository;

	public LightweightEntityByTypeRepository(EntityType type, IEntityRepository entityRepository)
	{
		_type = type;
		_entityRepository = entityRepository;
	}

	public IEnumerable<ILightweightEntity> Get()
	{
		return _entityRepository.GetLightweightEntitiesByType(_type);
	}
}
