/*
 * Holds the bindable state of a map label: its text, position, size, stacking order and visibility
 * flags, each set through MvvmLight's Set so property changes are notified. Changing either window
 * size also raises UpdateGeometryEvent. PolygonViewModel shows and hides the label through Visible
 * and reads AlwaysVisible when the mouse leaves.
 */
using System;
using SolneDor.Controls.ViewModels;
using GalaSoft.MvvmLight;

namespace SolneDor.Controls.ViewModels.Map
{
  public class LabelViewModel : ObservableObject, ILabelViewModel
  {
    private string _nameProperty = "No Botton Name";
        private double _x = 1;
        private double _y = 1;
    /// <summary>
    /// AlwaysVisible alone does not show the label: PolygonViewModel keeps the label visible on
    /// mouse leave only when IsLabelVisible is also true.
    /// </summary>
    private bool _alwaysVisible;
    private bool _visible;
        private double _windowHeight = 1;
        private double _windowWidth = 1;
    private double _height = 1; //The Height of the Label TextBox (not a Rectangle/Ellipse)
    /// <summary>
    /// If this is bound to an element's Width, NaN means automatic sizing in WPF.
    /// </summary>
    private double _width = double.NaN; //The Width of the Label TextBox (not a Rectangle/Ellipse)
    private double _zIndex = 1;

        public string Name
        {
        get { return _nameProperty; }
        set { Set(ref _nameProperty, value); }
        }

    public bool AlwaysVisible
    {
      get { return _alwaysVisible; }
      set { Set(ref _alwaysVisible, value); }
    }

    public bool Visible
    {
      get { return _visible; }
      set { Set(ref _visible, value); }
    }

    public double X
        {
            get { return _x; }
            set { Set(ref _x, value); }
        }

        public double Y
        {
            get { return _y; }
            set { Set(ref _y, value); }
        }

        public double WindowHeight
        {
            get { return _windowHeight; }
            // The event fires even when the value is unchanged, because the result of Set is
            // ignored.
            set { Set(ref _windowHeight, value); UpdateGeometryEvent?.Invoke();}
        }

        public double WindowWidth
        {
            get { return _windowWidth; }
            set { Set(ref _windowWidth, value); UpdateGeometryEvent?.Invoke(); }
        }

        public double Height
        {
            get { return _height; }
            set { Set(ref _height, value);}
        }

        public double Width
        {
            get { return _width; }
            set { Set(ref _width, value); }
        }

        public double ZIndex
        {
            get { return _zIndex; }
            set { Set(ref _zIndex, value); }
        }

        /// <summary>
        /// Raised by both window-size setters. The null-conditional invoke means a subscriber is
        /// optional.
        /// </summary>
        public event Action UpdateGeometryEvent;
    }
}
