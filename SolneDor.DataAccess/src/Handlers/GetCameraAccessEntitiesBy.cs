/*
 * Fetches camera access entity records of type TEntity, each read from a reply child with exactly
 * eight positional values. Children of any other shape are skipped, and an empty result object is
 * attached even when the send fails.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class GetCameraAccessEntitiesBy<TEntity> where TEntity : CameraAccessEntity<TEntity>
    {
      public MethodResult<GetCameraAccessEntitiesByResult<TEntity>> Handle(SendDelegateWithToken send, byte[] token, VmsTimeout timeout)
      {
        var gObj = new GObject(GObject.TYPE.OBJECT, CoreServiceRequestNameTranslator<TEntity>.GetEntityBy, false);

        var requestResult = send(gObj, false, token, timeout);
        var result = new MethodResult<GetCameraAccessEntitiesByResult<TEntity>>(requestResult.Result, new GetCameraAccessEntitiesByResult<TEntity>());

        if (requestResult.ReturnValue?.IsComplex == true && requestResult.ReturnValue.ChildCount > 0)
        {
          for (var i = 0; i < requestResult.ReturnValue.ChildCount; i++)
          {
            AddSingleResult(result, requestResult.ReturnValue.GetChildAt(i));
          }
        }

        return result;
      }

      private static void AddSingleResult(MethodResult<GetCameraAccessEntitiesByResult<TEntity>> methodResult, GObject entityBy)
      {
        // Layout: 0 field value, 1 receiver id, 2 entity id, 3 and 4 interval start and end, 5
        // import number, 6 icon path, 7 icon text.
        if (entityBy.IsComplex && entityBy.ChildCount == 8)
        {
          var fieldValue = entityBy.GetChildAt(0).AsInt8;
          var receiverId = entityBy.GetChildAt(1).AsInt8;
          var entityId = entityBy.GetChildAt(2).AsInt8;
          var importNumber = entityBy.GetChildAt(5).AsInt8;
          var iconPath = entityBy.GetChildAt(6).AsString;
          var iconText = entityBy.GetChildAt(7).AsString;

          // Positions 3 and 4 are joined into one interval tuple. The other values are passed in a
          // different order from their positions.
          var interval = new System.Tuple<long, long>(entityBy.GetChildAt(3).AsInt8, entityBy.GetChildAt(4).AsInt8);
          methodResult.ReturnValue.AddResult(fieldValue, receiverId, entityId, interval, importNumber, iconPath, iconText);
        }
      }
    }
}
