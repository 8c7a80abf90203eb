using SolneDor.BusinessLogic;

namespace SolneDor.Media.GridObjects
{
    /// <summary>
    /// The grid object of a whole layout (a GridLayerEntity): the layer view model wraps it like
    /// a tile wraps its camera, so a layer can be selected, set in alarm and shown as one object.
    /// </summary>
    public class GridLayer : GridObjectImpl
    {
        public GridLayer(HeavyweightEntity entity) : base(entity)
        {
        }
    }
}
