/*
 * Expands an entity into the IDs that go with it when it is deleted. Three handlers are tried in
 * order, and the first whose CanHandle accepts the entity supplies the IDs; an entity none of them
 * accepts yields just its own ID. A video server brings its video source children. A video source
 * that is not archive-only brings its parent server and that server's video sources, unless the
 * parent is an archive server. An access control device brings its peripheral device children.
 * Handler results are lazy iterators, so children are read when the caller enumerates them.
 */
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.Archive;

namespace SolneDor.BusinessLogic
{
  internal class EntityIdForDeletionProvider
  {
    internal IEnumerable<long> GetEntityIds(ILightweightEntity entity)
    {
      // Order decides which handler wins for an entity that more than one accepts. A new set of
      // handlers is built on every call.
      var entityHandler = new IEntityHandler[]
      {
        new VideoServerHandler(),
        new VideoSourceHandler(),
        new AccessControlHandler()
      };

      foreach (var handler in entityHandler)
      {
        if (handler.CanHandle(entity))
        {
          return handler.Handle(entity);
        }
      }

      return new[] { entity.ID };
    }

    private interface IEntityHandler
    {
      bool CanHandle(ILightweightEntity entity);

      IEnumerable<long> Handle(ILightweightEntity entity);
    }

    private class VideoServerHandler : IEntityHandler
    {
      public bool CanHandle(ILightweightEntity entity)
      {
        return entity.IsEqualOrSubtypeOf(EntityType.SMARTLIC_VIDEOSERVER);
      }

      /// <summary>
      /// Yields the video source children first and the server's own ID last, skipping null
      /// children and children of other types. A server with no video sources yields only its ID.
      /// </summary>
      public IEnumerable<long> Handle(ILightweightEntity entity)
      {
        var videoServer = entity;
        foreach (var videoSource in videoServer.GetPhysicalChildrenInterfaces())
        {
          if (videoSource != null && videoSource.IsEqualOrSubtypeOf(EntityType.SMARTLIC_VIDEOSOURCE))
          {
            yield return videoSource.ID;
          }
        }

        yield return videoServer.ID;
      }
    }

    private class VideoSourceHandler : IEntityHandler
    {
      private readonly OnlyInArchiveModeCheck _onlyInArchive = new OnlyInArchiveModeCheck();

      public bool CanHandle(ILightweightEntity entity)
      {
        // Sources that OnlyInArchiveModeCheck reports as archive-only are refused here and go on
        // to the remaining handler, then to the single-ID default.
        return entity.IsEqualOrSubtypeOf(EntityType.SMARTLIC_VIDEOSOURCE) && !_onlyInArchive.IsOnlyArchiveModeVideoSourceOrSubtype(entity);
      }

      public IEnumerable<long> Handle(ILightweightEntity entity)
      {
        var videoServer = entity.GetPhysicalParentInterface();
        if (videoServer != null && !videoServer.IsEqualOrSubtypeOf(EntityType.ARCHIVESERVER))
        {
          // Delete videoservers and videosources that are not on an Archive Server
          foreach (var videoSource in videoServer.GetPhysicalChildrenInterfaces())
          {
            if (videoSource != null && videoSource.IsEqualOrSubtypeOf(EntityType.SMARTLIC_VIDEOSOURCE))
            {
              yield return videoSource.ID;
            }
          }

          yield return videoServer.ID;
        }
        else
        {
          // Reached when the source has no physical parent or its parent is an archive server;
          // only the source itself is returned.
          yield return entity.ID;
        }
      }
    }

    private class AccessControlHandler : IEntityHandler
    {
      public bool CanHandle(ILightweightEntity entity)
      {
        return entity.IsEqualOrSubtypeOf(EntityType.ACCESS_CONTROL_DEVICE);
      }

      /// <summary>
      /// Yields the peripheral device children first, skipping nulls and other types, then the
      /// device's own ID.
      /// </summary>
      public IEnumerable<long> Handle(ILightweightEntity entity)
      {
        var accessControlDevice = entity;
        foreach (var accessUnitPeripheralDevice in accessControlDevice.GetPhysicalChildrenInterfaces())
        {
          if (accessUnitPeripheralDevice != null && accessUnitPeripheralDevice.IsEqualOrSubtypeOf(EntityType.ACCESS_UNIT_PERIPHERAL_DEVICE))
          {
            yield return accessUnitPeripheralDevice.ID;
          }
        }
        yield return accessControlDevice.ID;
      }
    }
  }
}
