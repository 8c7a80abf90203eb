using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;

namespace SolneDor.Controls
{
    /// <summary>
    /// Base of the view models of a shape drawing control: the elements drawn on the picture (each with the data it
    /// stands for, kept relative to the picture size), the size of the drawing area, and the notices when an element
    /// is added, changed or deleted. The control reports the size and the mouse; the derived view models build and
    /// place the elements.
    /// </summary>
    public abstract class AbstractShapeDrawingControlViewModel : DependencyObject
    {
        public delegate void ElementModifiedEventHandler(object sender);

        public static readonly DependencyProperty IsDrawingModeEnabledProperty =
            DependencyProperty.Register("IsDrawingModeEnabled", typeof(bool), typeof(AbstractShapeDrawingControlViewModel), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDraggingEnabledProperty =
            DependencyProperty.Register("IsDraggingEnabled", typeof(bool), typeof(AbstractShapeDrawingControlViewModel), new PropertyMetadata(true));

        public event ElementModifiedEventHandler OnElementAdded;

        public event ElementModifiedEventHandler OnElementDeleted;

        public event ElementModifiedEventHandler OnElementModified;

        /// <summary>The drawing area changed its size; the elements are placed again before this is raised.</summary>
        public event Action OnSizeChangedEvent;

        /// <summary>Each drawn element with its data (for shapes, the UniversalShape in coordinates relative to the picture).</summary>
        public ObservableCollection<Tuple<FrameworkElement, object>> ElementsToBeDrawn { get; protected set; }

        /// <summary>The elements the control shows, in drawing order.</summary>
        public ObservableCollection<FrameworkElement> FrameworkElementsToBeDrawn { get; protected set; }

        public ICommand DeleteSelectedShapeCommand { get; protected set; }

        /// <summary>True while a shape is being drawn, so mouse input draws rather than selects.</summary>
        public bool IsDrawingModeEnabled
        {
            get => (bool)GetValue(IsDrawingModeEnabledProperty);
            set => SetValue(IsDrawingModeEnabledProperty, value);
        }

        /// <summary>Whether the drawn elements can be moved and resized.</summary>
        public bool IsDraggingEnabled
        {
            get => (bool)GetValue(IsDraggingEnabledProperty);
            set => SetValue(IsDraggingEnabledProperty, value);
        }

        public double CurrentWidth { get; private set; }

        public double CurrentHeight { get; private set; }

        /// <summary>Set while the view models of the elements are filled from the relative data, so that is not written back.</summary>
        protected bool IgnoreElementChanges { get; set; }

        /// <summary>The control's drawing area has this size: the elements are placed again for it.</summary>
        public void SetCurrentSize(double width, double height)
        {
            if (width <= 0 || height <= 0 || (width == CurrentWidth && height == CurrentHeight))
                return;
            CurrentWidth = width;
            CurrentHeight = height;
            SizeChanged();
            OnSizeChangedEvent?.Invoke();
        }

        /// <summary>Shows an element that stands for no data (a helper shape).</summary>
        public void AddElement(FrameworkElement element)
        {
            AddElement(element, null);
        }

        protected void AddElement(FrameworkElement element, object data)
        {
            FrameworkElementsToBeDrawn.Add(element);
            ElementsToBeDrawn.Add(new Tuple<FrameworkElement, object>(element, data));
        }

        protected void DeleteElement(FrameworkElement element)
        {
            FrameworkElementsToBeDrawn.Remove(element);
            var entry = ElementsToBeDrawn.Find(e => e.Item1 == element);
            if (entry != null)
                ElementsToBeDrawn.Remove(entry);
            RaiseElementDeletedEvent();
        }

        public void ClearElements()
        {
            FrameworkElementsToBeDrawn.Clear();
            ElementsToBeDrawn.Clear();
        }

        /// <summary>The shapes drawn, in coordinates relative to the picture.</summary>
        public UniversalShapeCollection GetRelativeShapes()
        {
            var shapes = new UniversalShapeCollection();
            foreach (var element in ElementsToBeDrawn)
            {
                if (element.Item2 is UniversalShape shape)
                    shapes.Add(shape);
            }
            return shapes;
        }

        public void ShowElements()
        {
            SetElementsVisibility(Visibility.Visible);
        }

        public void HideElements()
        {
            SetElementsVisibility(Visibility.Collapsed);
        }

        public virtual void MouseLeftButtonDownHandler(Point p)
        {
        }

        public virtual void MouseLeftButtonUpHandler(Point p)
        {
        }

        public virtual void MouseMoveHandler(Point p)
        {
        }

        public virtual void MouseLeftButtonDoubleClick(Point p)
        {
        }

        protected void RaiseElementAddedEvent()
        {
            OnElementAdded?.Invoke(this);
        }

        protected void RaiseElementDeletedEvent()
        {
            OnElementDeleted?.Invoke(this);
        }

        protected void RaiseElementModifiedEvent()
        {
            OnElementModified?.Invoke(this);
        }

        /// <summary>Writes the element view model's (sender's) new place and size back into its relative data.</summary>
        protected abstract void UpdateRelativeData(object sender);

        /// <summary>Places the elements again for the new CurrentWidth and CurrentHeight.</summary>
        protected abstract void SizeChanged();

        protected abstract void DeleteSelectedShapeCommandHandler();

        private void SetElementsVisibility(Visibility visibility)
        {
            foreach (var element in FrameworkElementsToBeDrawn)
                element.Visibility = visibility;
        }
    }
}
