/*
 * Keeps entity caches for license plate groups, LPR lanes, VCA lanes and VCA channels, all filled
 * through one entity agent, offers lookups by ID into them and passes heavyweight events on to
 * each cache. Init must run before lookups return anything; until then, and for any cache it did
 * not create, lookups return null.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic;

internal class RecognitionAgentCache : IDisposable
{
	private EntityCacheForType<LicensePlateGroup>? _lprGroupCache;

	private EntityCacheForType<LPRLane>? _lprLaneCache;

	private EntityCacheForType<LprVcaLane>? _lprVcaLaneCache;

	private EntityCacheForType<LprVcaChannel>? _lprVcaDeviceCache;

	internal Error Init(IEntityAgent agent)
	{
		_lprGroupCache = new EntityCacheForType<LicensePlateGroup>(agent);
		// Each cache is bound to its entity type right after creation; a failure returns at once
		// and leaves the later caches null.
		Error error = _lprGroupCache.SetEntityType(EntityType.LPRGroup);
		if (error != Error.OK)
		{
			return error;
		}

		_lprLaneCache = new EntityCacheForType<LPRLane>(agent);
		error = _lprLaneCache.SetEntityType(EntityType.LPRLane);
		if (error != Error.OK)
		{
			return error;
		}

		_lprVcaLaneCache = new EntityCacheForType<LprVcaLane>(agent);
		error = _lprVcaLaneCache.SetEntityType(EntityType.VCALane);
		if (error != Error.OK)
		{
			return error;
		}

		_lprVcaDeviceCache = new EntityCacheForType<LprVcaChannel>(agent);
		error = _lprVcaDeviceCache.SetEntityType(EntityType.VCAChannel);
		return error;
	}

	public void Dispose()
	{
		// Null-conditional calls let this run after a partial Init or none at all.
		_lprGroupCache?.Dispose();
		_lprLaneCache?.Dispose();
		_lprVcaLaneCache?.Dispose();
		_lprVcaDeviceCache?.Dispose();
	}

	internal LPRLane? GetLprLane(long id)
	{
		return _lprLaneCache?.Get(id);
	}

	internal LprVcaLane? GetLprVcaLane(long id)
	{
		return _lprVcaLaneCache?.Get(id);
	}

	internal LprVcaChannel? GetLprVcaChannel(long id)
	{
		return _lprVcaDeviceCache?.Get(id);
	}

	internal LicensePlateGroup? GetLprGroup(long id)
	{
		return _lprGroupCache?.Get(id);
	}

	internal void OnHeavyweightEvent(HeavyweightEvent evt)
	{
		// Every event is passed to all caches that were created.
		_lprGroupCache?.OnHeavyweightEvent(evt);
		_lprLaneCache?.OnHeavyweightEvent(evt);
		_lprVcaLaneCache?.OnHeavyweightEvent(evt);
		_lprVcaDeviceCache?.OnHeavyweightEvent(evt);
	}
}
