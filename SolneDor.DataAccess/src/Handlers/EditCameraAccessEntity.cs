/*
 * Changes one camera access entity. The request name comes from the translator for TEntity, and
 * the children are sent in the order @for, id, start and stop. Only the send status is returned.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class EditCameraAccessEntity<TEntity> where TEntity : CameraAccessEntity<TEntity>
    {
      public Error Handle(SendDelegate send, long @for, long id, long startAt, long stopAt, VmsTimeout timeout)
      {
        var request = new GObject(GObject.TYPE.OBJECT, CoreServiceRequestNameTranslator<TEntity>.EditEntity, false);

        request.AddChild(new GObject(@for));
        request.AddChild(new GObject(id));
        request.AddChild(new GObject(startAt));
        request.AddChild(new GObject(stopAt));

        return send(request, false, true, timeout).Result;
      }
    }
}
