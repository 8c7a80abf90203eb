namespace SolneDor.Controls.ViewModels.Map
{
    /// <summary>
    ///     Interface for a map object item which is shown by the cluster view. The used template for the view model must contain
    ///     a MapObject called 'mapObject' which is bound to the MapObjectViewModel property in this interface 
    /// </summary>
    public interface IMapObjectItem
    {
        /// <summary>
        /// The cluster view binds the 'mapObject' element to this property, so it must not return
        /// null.
        /// </summary>
        MapObjectViewModel MapObjectViewModel { get; }
    }
}
