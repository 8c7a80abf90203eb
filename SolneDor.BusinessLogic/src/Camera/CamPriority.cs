/*
 * Decides whether the current holder of a camera outranks the caller by comparing the PTZ
 * priorities of two entities in one installation. The priorities, and the holder's name and type
 * label, are fetched lazily on first read through the installation's entity agent and cached in
 * nullable or null fields. A failed lookup leaves the cache empty, so the next read tries again.
 * An id of -1 stands for a permission rather than an entity: it skips every lookup and reads as
 * priority 0 with an empty name and type.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.LightweightEntities;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.Camera
{
	public class CamPriority
	{
		public Guid InstallationID { get; private set; }
		public long EntityID { get; private set; }
		public long MyEntityID { get; private set; }      

		private long?	 _myPriorityProperty;
		public long MyPriority
		{
			get
			{
            if (!_myPriorityProperty.HasValue
					  && (MyEntityID != -1)			/* Permission has priority 0 */)
				{
					InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(InstallationID);
					if (installation != null)
					{
						IEntityAgent agent = installation.EntityAgent;
						if (agent != null)
						{
							MethodResult<HeavyweightEntity> entityResult = agent.GetHeavyweightEntityByID<HeavyweightEntity>(MyEntityID);
							// Any result other than OK skips the cast and leaves the cache unset,
							// so the getter returns 0.
							if (((Error) (entityResult.Result)) == Error.OK)
							{
								// Only a Profile supplies the caller's priority; any other entity
								// type leaves it at 0.
								Profile profile = entityResult.ReturnValue as Profile;
								if (profile != null)
								{
									_myPriorityProperty = profile.PTZPriority;
								}
							}
						}
					}
				}
				return _myPriorityProperty ?? 0;
			}
		}

		public long LockingEntityID { get; private set; }      
		private long?	 _lockingPriorityProperty;
		public long LockingPriority
		{
			get
			{
            if (!_lockingPriorityProperty.HasValue
					  && (LockingEntityID != -1)	/* Permission has priority 0 */)
				{
					InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(InstallationID);
					if (installation != null)
					{
						IEntityAgent agent = installation.EntityAgent;
						if (agent != null)
						{
							MethodResult<HeavyweightEntity> entityResult = agent.GetHeavyweightEntityByID<HeavyweightEntity>(LockingEntityID);
							if (((Error) (entityResult.Result)) == Error.OK)
							{
								HeavyweightEntity entity = entityResult.ReturnValue;
								// The holder may be a Profile, Alarm or Tour, tried in that order;
								// any other type leaves its priority at 0.
								Profile profile = entity as Profile;
								if (profile != null)
								{
									_lockingPriorityProperty = profile.PTZPriority;
								}
								else
								{
									Alarm alarm = entity as Alarm;
									if (alarm != null)
									{
										_lockingPriorityProperty = alarm.PTZPriority;
									}
									else
									{
										Tour tour = entity as Tour;
										if (tour != null)
										{
											_lockingPriorityProperty = tour.PTZPriority;
										}
									}
								}
							}
						}
					}
				}
				return _lockingPriorityProperty ?? 0;
			}
		}

		private string	 _lockingEntityNameProperty;
		public string	 LockingEntityName
		{
			get
			{
				if (_lockingEntityNameProperty == null
						&& (LockingEntityID != -1)	/* Permission has no name */)
				{
					InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(InstallationID);
					if (installation != null)
					{
						IEntityAgent agent = installation.EntityAgent;
						if (agent != null)
						{
							// The name needs only the lightweight entity, unlike the priority
							// lookups, which load the heavyweight one.
							LightweightEntity entity = agent.GetLightweightEntity(LockingEntityID);
							if (entity != null)
							{
								_lockingEntityNameProperty = entity.LocalizedName;
							}
						}
					}
				}
				// A missing name becomes an empty string so callers never receive null.
				if (_lockingEntityNameProperty == null)
				{
					return String.Empty;
				}
				return _lockingEntityNameProperty;
			}
		}
		private string	 _lockingEntityTypeProperty;
		public string	 LockingEntityType
		{
			get
			{
				if (_lockingEntityTypeProperty == null
						&& (LockingEntityID != -1)	/* Permission has no name */)
				{
					InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(InstallationID);
					if (installation != null)
					{
						IEntityAgent agent = installation.EntityAgent;
						if (agent != null)
						{
							LightweightEntity entity = agent.GetLightweightEntity(LockingEntityID);
							if (entity != null)
							{
                        // Profile and Role share the Profile label. Types not listed here stay
                        // uncached and read as empty.
                        switch (entity.Type)
								{
									case EntityType.User:
										_lockingEntityTypeProperty = Resource1.User;
										break;
									case EntityType.Group:
										_lockingEntityTypeProperty = Resource1.Group;
										break;
									case EntityType.Profile:
									case EntityType.Role:
										_lockingEntityTypeProperty = Resource1.Profile;
										break;
									case EntityType.Alarm:
										_lockingEntityTypeProperty = Resource1.Alarm;
										break;
									case EntityType.Sequence:
										_lockingEntityTypeProperty = Resource1.Sequence;
										break;
								}
							}
						}
					}
				}
				if (_lockingEntityTypeProperty == null)
				{
					return String.Empty;
				}
				return _lockingEntityTypeProperty;
			}
		}

		public bool IsLocked
		{
			get
			{
				// There is no lock when the holder id is -1 or the holder is the caller. Otherwise
				// the camera is locked if the caller has no positive priority while the holder
				// does, or if the holder's number is not greater than the caller's. For example,
				// holder 2 against caller 5 locks, holder 5 against caller 2 does not, and 3
				// against 3 locks.
				return LockingEntityID != -1 && LockingEntityID != MyEntityID && 
						((MyPriority <= 0 && LockingPriority > 0 ) ||
						  LockingPriority <= MyPriority);
			}
		}

		public CamPriority(Guid installationID, long entityID, long myEntityID,  long lockingEntityID)
		{ 
			InstallationID = installationID;
			EntityID = entityID;
			MyEntityID = myEntityID;
			LockingEntityID = lockingEntityID;
		}
	}
}
