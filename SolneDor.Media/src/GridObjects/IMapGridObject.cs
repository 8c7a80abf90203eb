/*
 * Declares a disposable map grid object that holds a map entity, with its background as a bitmap
 * or as PDF bytes. It is initialised in config or normal mode and has events for adding and
 * clearing map objects and for background updates.
 */
using System;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.GridObjects
{
    public interface IMapGridObject : IGridObject, IDisposable
    {
        MapEntity MapEntity { get; }

        BitmapSource EntityImage { get; set; }

        byte[] PdfBytes { get; set; }

        event Action<IMapObject> AddMapObjectEvent;

        event Action ClearMapObjectEvent;

        event Action UpdateBackgroundImageEvent;

        Error Init(bool isConfigMode);

        void UpdateEntity();

        Error AddLayoutObject(MapElement mapElement);

        void RemoveMapObject(IMapObject objectToRemove);
    }
}
