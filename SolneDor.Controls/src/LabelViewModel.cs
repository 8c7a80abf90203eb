/*
 * Holds the bindable state of a label placed on a map object as WPF dependency properties: text,
 * enabled and visible flags, position, size, z-order and scale. Changing WindowWidth or
 * WindowHeight to a different value raises UpdateGeometryEvent. OnClick raises MouseDownEvent.
 * Dispose drops the reference to the owning MapObjectViewModel.
 */
using System;
using System.Windows;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    /// <summary>
    /// Label as child of a container (<see cref="MapObjectViewModel"/>)
    /// </summary>
    public class LabelViewModel : DependencyObject, MapObjectItemInterface, IDisposable
    {
        #region DependencyProperties

        /// <summary>
        /// Name of the Label that can be displayed or used by the MapObject
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// This default text is shown when Name is never set, as with the MapObjectViewModel
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register(
            "Name",
            typeof(string),
            typeof(LabelViewModel),
            new UIPropertyMetadata(
                "No Botton Name"
                ));

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so it defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register(
            "IsEnabled",
            typeof(bool),
            typeof(LabelViewModel));

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }
        /// <summary>
        /// Starts false, so the label is not marked visible until someone sets it.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register(
            "Visible",
            typeof(bool),
            typeof(LabelViewModel),
            new UIPropertyMetadata(
                   defaultValue: false));

        /// <summary>
        /// X-coordinate of the Label in the children canvas 
        /// </summary>
        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        /// <summary>
        /// X and Y both default to 1.0.
        /// </summary>
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register(
            "X",
            typeof(double),
            typeof(LabelViewModel),
            new UIPropertyMetadata(1.0));

        /// <summary>
        /// Y-coordinate of the Label in the children canvas 
        /// </summary>
        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }
        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register(
            "Y",
            typeof(double),
            typeof(LabelViewModel),
            new UIPropertyMetadata(1.0));
        /// <summary>
        /// Height of the gray area the encloses the Label and the MAp-Object
        /// </summary>
        public double WindowHeight
        {
            get { return (double)GetValue(WindowHeightProperty); }
            set { SetValue(WindowHeightProperty, value); }
        }
        /// <summary>
        /// Unlike most properties here, WindowHeight and WindowWidth have change callbacks that can
        /// raise UpdateGeometryEvent.
        /// </summary>
        public static readonly DependencyProperty WindowHeightProperty =
            DependencyProperty.Register(
            "WindowHeight",
            typeof(double),
            typeof(LabelViewModel),
            new UIPropertyMetadata(1.0, OnWindowHeightChanged));

        /// <summary>
        /// Width of the gray area the encloses the Label and the MAp-Object
        /// </summary>
        public double WindowWidth
        {
            get { return (double)GetValue(WindowWidthProperty); }
            set { SetValue(WindowWidthProperty, value); }
        }
        public static readonly DependencyProperty WindowWidthProperty =
            DependencyProperty.Register(
            "WindowWidth",
            typeof(double),
            typeof(LabelViewModel),
            new UIPropertyMetadata(1.0, OnWindowWidthChanged));

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register(
            "Height",
            typeof(double),
            typeof(LabelViewModel),
            new UIPropertyMetadata(1.0));
        public double ZIndex
        {
            get { return (double)GetValue(ZIndexProperty); }
            set { SetValue(ZIndexProperty, value); }
        }
        public static readonly DependencyProperty ZIndexProperty =
            DependencyProperty.Register(
            "ZIndex",
            typeof(double),
            typeof(LabelViewModel),
            new UIPropertyMetadata(1.0));
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        /// <summary>
        /// Width defaults to 150.0, while Height defaults to 1.0.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register(
            "Width",
            typeof(double),
            typeof(LabelViewModel),
            new UIPropertyMetadata(150.0));

        public double ScaleX
        {
            get { return (double)GetValue(ScaleXProperty); }
            set { SetValue(ScaleXProperty, value); }
        }
        /// <summary>
        /// ScaleX and ScaleY default to 1.0, meaning unscaled.
        /// </summary>
        public static readonly DependencyProperty ScaleXProperty =
            DependencyProperty.Register(
            "ScaleX",
            typeof(double),
            typeof(LabelViewModel),
            new UIPropertyMetadata(1.0));

        public double ScaleY
        {
            get { return (double)GetValue(ScaleYProperty); }
            set { SetValue(ScaleYProperty, value); }
        }
        public static readonly DependencyProperty ScaleYProperty =
            DependencyProperty.Register(
            "ScaleY",
            typeof(double),
            typeof(LabelViewModel),
            new UIPropertyMetadata(1.0));
        #endregion

        /// <summary>
        /// Label protrudes the boundaries of the MapObject
        /// </summary>
        public event Action UpdateGeometryEvent;

        /// <summary>
        /// MapObject-Wrapper the encloses the button
        /// </summary>
        public MapObjectViewModel MapObjectViewModel { set; get; }

        /// <summary>
        /// Left mouse button click on label
        /// </summary>
        public event Action MouseDownEvent;

        /// <summary>
        /// Calls MouseDownEvent.
        /// </summary>
        public void OnClick()
        {
            // Nothing happens when no handler is subscribed.
            if (MouseDownEvent != null)
                MouseDownEvent();
        }

        #region Constructor
        /// <summary>
        /// Constructor with the enclosing MapObject
        /// </summary>
        /// <param name="mapVM">MapObject the VM is based on</param>
        public LabelViewModel(MapObjectViewModel mapVM)
        {
            // Name keeps its default text here.
            MapObjectViewModel = mapVM;
        }
        /// <summary>
        /// Constructor with simple source of binding
        /// </summary>
        /// <param name="text">Label text</param>
        public LabelViewModel(string text)
        {
            // MapObjectViewModel stays null with this constructor.
            Name = text;
        }
        #endregion

        /// <summary>
        /// Dispose() "Label"
        /// </summary>
        public virtual void Dispose()
        {
            // Only the owner reference is dropped; handlers on UpdateGeometryEvent and
            // MouseDownEvent stay attached.
            MapObjectViewModel = null;
        }

        /// <summary>
        /// Triggers callback on Width-Changes
        /// </summary>
        /// <param name="source">Guess It</param>
        /// <param name="e">Guess It</param>
        private static void OnWindowWidthChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LabelViewModel labelViewModel = source as LabelViewModel;
            double newValue = (double)e.NewValue;
            double oldValue = (double)e.OldValue;

            // Example: 200 → 200 raises nothing, while 200 → 250 raises UpdateGeometryEvent.
            // Double.Equals also treats NaN as equal to NaN, so NaN → NaN raises nothing.
            if (newValue.Equals(oldValue))
                return;

            if (labelViewModel.UpdateGeometryEvent != null)
                labelViewModel.UpdateGeometryEvent();
        }

        /// <summary>
        /// Triggers callback on height-Changes
        /// </summary>
        /// <param name="source">Guess It</param>
        /// <param name="e">Guess It</param>
        private static void OnWindowHeightChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LabelViewModel labelViewModel = source as LabelViewModel;
            double newValue = (double)e.NewValue;
            double oldValue = (double)e.OldValue;

            // Same rule as for width: the event is raised only when the value actually differs.
            if (newValue.Equals(oldValue))
                return;

            if (labelViewModel.UpdateGeometryEvent != null)
                labelViewModel.UpdateGeometryEvent();

        }
    }
}
