/*
 * Fetches the camera access entities of type TEntity for the given token. Each entity is read as
 * an id plus a list of pairs of longs. Only reply children with exactly two children are used, and
 * the rest are skipped.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class GetCameraAccessEntities<TEntity> where TEntity : CameraAccessEntity<TEntity>
    {
      public MethodResult<GetCameraAccessEntitiesResult<TEntity>> Handle(SendDelegateWithToken send, byte[] token, VmsTimeout timeout)
      {
        var gObj = new GObject(GObject.TYPE.OBJECT, CoreServiceRequestNameTranslator<TEntity>.GetEntity, false);

        var requestResult = send(gObj, false, token, timeout);
        // An empty result object is always attached, so callers get an empty collection rather
        // than null when nothing parses.
        var result = new MethodResult<GetCameraAccessEntitiesResult<TEntity>>(requestResult.Result, new GetCameraAccessEntitiesResult<TEntity>());

        if (requestResult.ReturnValue?.IsComplex == true && requestResult.ReturnValue.ChildCount > 0)
        {
          for (var i = 0; i < requestResult.ReturnValue.ChildCount; i++)
          {
            AddSingleResult(result, requestResult.ReturnValue.GetChildAt(i));
          }
        }

        return result;
      }

      private static void AddSingleResult(MethodResult<GetCameraAccessEntitiesResult<TEntity>> methodResult, GObject entity)
      {
        var tuple = new List<Tuple<long, long>>();

        if (entity.IsComplex && entity.ChildCount == 2)
        {
          var id = entity.GetChildAt(0).AsInt8;
          // Each child of the second element holds a pair at positions 0 and 1. For example, [5,
          // [[1,2],[3,4]]] adds id 5 with (1,2) and (3,4).
          foreach (var extTuple in entity.GetChildAt(1).GetChildren())
          {
            tuple.Add(new Tuple<long, long>(extTuple.GetChildAt(0).AsInt8, extTuple.GetChildAt(1).AsInt8));
          }

          methodResult.ReturnValue.AddResult(id, tuple);
        }
      }
    }
}
