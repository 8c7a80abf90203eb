/*
 * Holds map settings, namely a map URL, X and Y coordinates and an integer scale, as bindable
 * properties whose setters go through Set, so bindings are notified only when a value actually
 * changes.
 */
using GalaSoft.MvvmLight;

namespace SolneDor.Controls.ViewModels.Map.Advanced
{
    public class SettingsViewModel : ObservableObject
    {
        private string _mapUrl;

        public string MapUrl
        {
            get => _mapUrl;
            set => Set(ref _mapUrl, value);
        }

        private double _coordinateX;

        public double CoordinateX
        {
            get => _coordinateX;
            set => Set(ref _coordinateX, value);
        }

        private double _coordinateY;

        public double CoordinateY
        {
            get => _coordinateY;
            set => Set(ref _coordinateY, value);
        }

        private int _scale;

        public int Scale
        {
            get => _scale;
            set => Set(ref _scale, value);
        }
    }
}
