/*
 * Asks the server to create camera access entities that link the given source ids to receivers for
 * a start and stop time, and collects the ids it created. The request name is taken from
 * CoreServiceRequestNameTranslator for TEntity, so one handler serves every entity type. Each
 * reply child with exactly three children is read as source id, receiver id and created id and
 * added to the result. Other children are skipped.
 */
using System.Linq;
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class CreateCameraAccessEntities<TEntity> where TEntity : CameraAccessEntity<TEntity>
    {
      public MethodResult<CreateCameraAccessEntitiesResult<TEntity>> Handle(SendDelegate send,
                                                                            System.Collections.Generic.IEnumerable<long> entities,
                                                                            System.Collections.Generic.IEnumerable<long> receivers,
                                                                            long startAt, long stopAt, VmsTimeout timeout)
      {
        // Both sequences are checked before ToArray, which would throw on null.
        if (entities == null || receivers == null)
          return new MethodResult<CreateCameraAccessEntitiesResult<TEntity>>(new Error(ErrorCode.ParameterIsNull));
          
        var gObj = new GObject(GObject.TYPE.OBJECT, CoreServiceRequestNameTranslator<TEntity>.CreateEntities, false);
        gObj.AddChild(new GObject(entities.ToArray()));
        gObj.AddChild(new GObject(receivers.ToArray()));

        gObj.AddChild(new GObject(startAt));
        gObj.AddChild(new GObject(stopAt));

        var requestResult = send(gObj, false, true, timeout);
        // The result always carries an empty result object, so ReturnValue is set even when the
        // send fails or the reply has no children.
        var result = new MethodResult<CreateCameraAccessEntitiesResult<TEntity>>(requestResult.Result, new CreateCameraAccessEntitiesResult<TEntity>());

        if (requestResult.ReturnValue?.IsComplex == true && requestResult.ReturnValue.ChildCount > 0)
        {
          for (var i = 0; i < requestResult.ReturnValue.ChildCount; i++)
          {
            AddSingleResult(result, requestResult.ReturnValue.GetChildAt(i));
          }
        }

        return result;
      }

      private static void AddSingleResult(MethodResult<CreateCameraAccessEntitiesResult<TEntity>> methodResult, GObject singleResult)
      {
        // Children that are not complex or do not have exactly three children are dropped without
        // logging.
        if (singleResult.IsComplex && singleResult.ChildCount == 3)
        {
          // The source id is read as a 32-bit value, while the receiver id and created id are read
          // as 64-bit values.
          var sourceId = singleResult.GetChildAt(0).AsInt4;
          var receiverId = singleResult.GetChildAt(1).AsInt8;
          var createdId = singleResult.GetChildAt(2).AsInt8;

          methodResult.ReturnValue.AddResult(receiverId, createdId, sourceId);
        }
      }
    }
}
