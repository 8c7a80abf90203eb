/*
 * Test double of MapObject. Its constructor replaces the entity data with fixed fake camera
 * entities, and SendFakedEntityChangedEvent lets a test run the entity-changed handling directly
 * with any HeavyweightEvent.
 */
using System;
using SolneDor.BusinessLogic;

namespace SolneDor.Media
{
   public class TestableMapObject : MapObject
   {
      #region Methods

      public TestableMapObject(MapGridObject gridobject, SolneDor.BusinessLogic.HeavyweightEntities.LayoutElement layoutElement)
         : base(gridobject, layoutElement)
      {
         LightweightEntity = new LightweightEntity(Guid.NewGuid(), 666, "FakeEntityName", SolneDor.Base.EntityType.Camera, 666, true, 0);
         CorrespondingEntity = new LightweightEntity(Guid.NewGuid(), 777, "FakeCorrespondingEntityName", SolneDor.Base.EntityType.Camera, 999, true, 1);
         // Built from LightweightEntity's ID, name and type, so both describe the same fake
         // camera.
         Entity = new HeavyweightEntity(LightweightEntity.ID, LightweightEntity.Name,LightweightEntity.Type, 666);
      }
      public void SendFakedEntityChangedEvent(HeavyweightEvent args)
      {
         OnEntityChanged(args);
      }
      #endregion
   }
}
