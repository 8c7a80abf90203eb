/*
 * Wraps one click-to-track region for display and editing: the constructor builds its polygon view
 * model from the region's stored relative points at the parent's size, then hooks clicks and makes
 * a PolygonView. The polygon's colour follows the region's camera ID and ErrorCode. In config
 * mode, polygon edits flow through OnPolygonModified to the Modified callback, and finishing a
 * drawing writes the points back into the region. Resizing rescales the polygon without reporting
 * an edit.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using Control = System.Windows.Controls.Control;
using SolneDor.Controls.Map;
using GalaSoft.MvvmLight;

namespace SolneDor.Controls.ViewModels.Click2Track
{
    public class Click2TrackRegionViewModel : ObservableObject
    {
        internal Action Modified { get; set; }
        public Click2TrackViewModel Click2TrackViewModel { get; }
        public Click2TrackRegion Click2TrackRegion { get; }

        private Control _polygonView;
        private bool _ignoreModified;
        private ErrorCode _errorCode;

        public ErrorCode ErrorCode
        {
            get => _errorCode;
            set
            {
                // Every assignment, even of the same code, recomputes the polygon colour.
                _errorCode = value;
                DetermineRegionColor();
            }
        }

        public Click2TrackRegionViewModel(Click2TrackViewModel click2TrackViewModel, Click2TrackRegion click2TrackRegion)
        {
            this.Click2TrackViewModel = click2TrackViewModel;
            Click2TrackRegion = click2TrackRegion;

            // Must run first: the next step subscribes to the polygon's MouseClick and uses it as
            // DataContext.
            CreatePolygonViewModel();
            AfterPolygonViewModelCreation();

            if (this.Click2TrackViewModel.IsConfigMode && HasPolygon)
            {
                Click2TrackPolygonViewModel.Modified = OnPolygonModified;
                // Clears the parent's selection once a region with a polygon is set up for
                // editing.
                this.Click2TrackViewModel.SelectedObject = null;
            }
        }

        private void CreatePolygonViewModel()
        {
            Click2TrackPolygonViewModel = new Click2TrackPolygonViewModel(this)
            {
                IsEnabled = true,
                AlarmActive = false,
                Width = Click2TrackViewModel.Width,
                Height = Click2TrackViewModel.Height
            };

            Click2TrackPolygonViewModel.SetRelativePointsToPolygon(Click2TrackRegion.Points);
            Click2TrackPolygonViewModel.TransparencyLevel = 80;
            DetermineRegionColor();
            Click2TrackPolygonViewModel.ZIndex = -1;
        }

        internal void DetermineRegionColor()
        {
            // Example: CameraID 5 with ErrorCode.None gives petrol; CameraID 0, or any error code,
            // gives crimson.
            if (Click2TrackRegion.CameraID > 0 && ErrorCode == ErrorCode.None)
            {
                Click2TrackPolygonViewModel.Color = SolneDorColors.LanratraPetrol;
            }
            else
            {
                Click2TrackPolygonViewModel.Color = Colors.Crimson;
            }
        }

        public void AddPointToPolygon(Point polygonPoint, bool temporary)
        {
            Click2TrackPolygonViewModel?.AddPointToPolygon(polygonPoint, temporary);
        }

        public Click2TrackPolygonViewModel Click2TrackPolygonViewModel { get; set; }

        /// <summary>
        /// A missing polygon view model makes the lifted comparison null &gt; 0, which is false.
        /// </summary>
        public bool HasPolygon => Click2TrackPolygonViewModel?.Polygon.Points.Count > 0;

        public void OnPolygonFinished()
        {
            // Points are copied into the region before Modified fires, so listeners read the
            // finished shape.
            UpdatePoints();
            OnPolygonModified();
            RaisePropertyChanged(nameof(HasPolygon));
        }

        public void PermanentHighlightIcon(bool flag)
        {
            if (HasPolygon)
            {
                Click2TrackPolygonViewModel.PermanentHighlight = flag;
            }
        }
        
        private void AfterPolygonViewModelCreation()
        {
            Click2TrackPolygonViewModel.MouseClick += OnRegionClicked;

            // A view exists only if the region had points at construction.
            if (Click2TrackRegion.Points.Count > 0)
            {
                _polygonView = new PolygonView
                {
                    DataContext = Click2TrackPolygonViewModel
                };
            }
        }
        
        private void OnRegionClicked()
        {
            Click2TrackViewModel.OnClick2TrackRegionClicked(Click2TrackRegion.CameraID);
        }
        
        public IEnumerable<Control> GetControls()
        {
            return new List<Control> { _polygonView };
        }
        
        private void UpdatePoints()
        {
            // Overwrites the region's point list with the polygon's current points in relative
            // form.
            Click2TrackRegion.Points = Click2TrackPolygonViewModel.GetRelativePoints();
        }
        
        public void OnMouseLeave()
        {
            // Hides the preview window first, then disposes any remaining ones.
            ApplicationViewModel.ViewModel.PreviewWindowHandling.HidePreviewWindow();
            ApplicationViewModel.ViewModel.PreviewWindowHandling.DisposeExistingPreviewWindows();
        }
        
        private void OnPolygonModified()
        {
            // While OnSizeChanged rescales, _ignoreModified is true, so the rescaling is not
            // reported as a user edit.
            if (!_ignoreModified)
            {
                Modified?.Invoke();
            }
        }
        
        public void OnSizeChanged()
        {
            _ignoreModified = true;

            if (HasPolygon)
            {
                // Relative points are read before Width and Height change and applied again
                // afterwards, so the shape keeps its proportions at the new size.
                List<Point> points = Click2TrackPolygonViewModel.GetRelativePoints();
                Click2TrackPolygonViewModel.Width = Click2TrackViewModel.Width;
                Click2TrackPolygonViewModel.Height = Click2TrackViewModel.Height;
                Click2TrackPolygonViewModel.SetRelativePointsToPolygon(points);
                Click2TrackPolygonViewModel.ZIndex = -1;
            }

            // Reset so that later edits are reported again.
            _ignoreModified = false;
        }
    }
}
