/*
 * Represents a set of map object view models drawn as a single cluster marker on the map. The
 * constructor hides each member's own icon and subscribes to each member's alarm changes. It then
 * places a Cluster control, labelled with the member count, at the mean of the members' relative
 * points. Most interface members forward to the first member or do nothing. Size and icon-position
 * updates are passed to all members before the center is recomputed. Dispose unsubscribes from and
 * disposes every member, so the cluster owns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.Controls.Map;
using SolneDor.Controls.ViewModels.Map.Advanced;
using SolneDor.Media.GridObjects;
using Control = System.Windows.Controls.Control;

namespace SolneDor.Controls.ViewModels.Map.Advanced
{
    public class ClusterMapObjectViewModel : ObservableObject, IMapObjectViewModel, IDisposable, IMouseWheelEventReceiver
    {
        /// <summary>
        /// The members are copied once at construction. An empty input makes the center coordinates
        /// NaN (0 divided by 0), and every forwarding property throws from First().
        /// </summary>
        private readonly List<IMapObjectViewModel> _mapObjectViewModels;
        private readonly Control _control;
        private IConfigAdvancedMapViewModel AdvancedMapViewModel { get; }

        public ClusterMapObjectViewModel(IEnumerable<IMapObjectViewModel> mapObjectViewModels, IConfigAdvancedMapViewModel advancedMapViewModel)
        {
            AdvancedMapViewModel = advancedMapViewModel;

            _mapObjectViewModels = mapObjectViewModels.ToList();
            foreach (var vm in _mapObjectViewModels)
            {
                // Each member's own icon is hidden so that only the cluster marker is visible for
                // these objects.
                vm.IconViewModel.IconVisibility = false;
                vm.MapObject.AlarmStateChanged += OnAlarmStateChanged;
            }
            // The initial alarm state is computed here because the subscription only reports later
            // changes.
            SetAlarmStatus();

            // The control must exist before the center is placed, because UpdateControlLocation
            // positions _control. The DataContext is bound last, once AlarmActive and the position
            // are already set.
            _control = CreateControl();
            CalculateGeometricFocus();
            UpdateControlLocation();
            _control.DataContext = this;
        }

        private void SetAlarmStatus()
        {
            // The cluster shows an alarm as long as at least one member is in alarm.
            AlarmActive = _mapObjectViewModels.Any(vm => vm.MapObject.AlarmState);
        }

        private void OnAlarmStateChanged(bool alarmState)
        {
            // When CheckAccess fails, the handler runs itself again through DelegateUtils.Invoke.
            // The alarmState argument is not used, since the status is always recomputed from all
            // members.
            if (DelegateUtils.CheckAccess())
            {
                SetAlarmStatus();
                return;
            }
            DelegateUtils.Invoke(new Action<bool>(OnAlarmStateChanged), alarmState);
        }

        private Control CreateControl()
        {
            // The label is just the member count, for example "3" for three objects.
            return new Cluster($"{_mapObjectViewModels.Count}");
        }

        private void UpdateControlLocation()
        {
            // The cluster is placed on its canvas at the averaged relative point, not at any
            // single member's position.
            Canvas.SetLeft(_control, _relativeMapObjectPoint.X);
            Canvas.SetTop(_control, _relativeMapObjectPoint.Y);
        }

        public void Dispose()
        {
            foreach (var vm in _mapObjectViewModels)
            {
                vm.MapObject.AlarmStateChanged -= OnAlarmStateChanged;
                // Disposing the cluster also disposes every member view model.
                vm.Dispose();
            }
        }

        #region New Features

        /// <summary>
        /// Computes the arithmetic mean of the members' points. For example, (0,0) and (4,2) give
        /// (2,1).
        /// </summary>
        private void CalculateGeometricFocus()
        {
            var transformedLocationX = 0.0;
            var transformedLocationY = 0.0;

            foreach (var mapObjectViewModel in _mapObjectViewModels)
            {
                transformedLocationX += mapObjectViewModel.RelativeMapObjectPoint.X;
                transformedLocationY += mapObjectViewModel.RelativeMapObjectPoint.Y;
            }

            // The result is written to the backing field, so no notification is raised and the
            // control does not move until UpdateControlLocation runs.
            _relativeMapObjectPoint.X = transformedLocationX / _mapObjectViewModels.Count;
            _relativeMapObjectPoint.Y = transformedLocationY / _mapObjectViewModels.Count;
        }

        #endregion

        #region IMapObjectViewModel

        public bool SupportsPolygon { get; set; }

        /// <summary>
        /// Polygon, menu, map object, icon and label queries all answer with the first member's
        /// values.
        /// </summary>
        public bool HasPolygon => _mapObjectViewModels.First().HasPolygon;

        public bool IsContextMenuVisible => _mapObjectViewModels.First().IsContextMenuVisible;

        public IMapObject MapObject => _mapObjectViewModels.First().MapObject;

        public IEnumerable<Control> GetControls()
        {
            return new[] {_control};
        }

        public IconViewModel IconViewModel => _mapObjectViewModels.First().IconViewModel;

        private bool _alarmActive;

        public bool AlarmActive
        {
            get => _alarmActive;
            set => Set(ref _alarmActive, value);
        }

        public PolygonViewModel PolygonViewModel => _mapObjectViewModels.First().PolygonViewModel;

        public LabelViewModel LabelViewModel => _mapObjectViewModels.First().LabelViewModel;

        private Point _relativeMapObjectPoint;
        public Point RelativeMapObjectPoint
        {
            get => _relativeMapObjectPoint;
            // The setter changes only the stored point. It neither moves the control nor notifies,
            // and the next UpdateIconPosition overwrites it.
            set => _relativeMapObjectPoint = value;
        }

        public bool LabelAlwaysVisible { get; set; }
        public double RelativeSize { get; set; }

        public void OnPolygonFinished()
        {
        }

        /// <summary>
        /// The cluster reports a fixed 10 for its position and size, whatever its members are.
        /// </summary>
        public double X => 10;
        public double Y => 10;
        public double Width => 10;
        public double Height => 10;
        public double ZIndex { get; set; }

        public void OnMapSizeChanged()
        {
            // Members are resized individually, but the cluster's center is not recomputed here.
            _mapObjectViewModels.ForEach(vm => vm.OnMapSizeChanged());
        }

        public void UpdateIsFieldOfViewVisible()
        {
            //Cluster has no view
        }

        public void UpdateIconPosition()
        {
            // Members update first so that the recomputed mean uses their new points, and the
            // control is moved after that.
            _mapObjectViewModels.ForEach(vm => vm.UpdateIconPosition());
            CalculateGeometricFocus();
            UpdateControlLocation();
        }

        public void UpdateIsFieldOfViewVisibleDependingOnScale(bool displayFieldOfView)
        {
            //don't show field of view on cluster icons
        }

        public void UpdateEntity()
        {
        }

        public void HighlightIcon(bool b)
        {
        }

        public void AddPointToPolygon(Point polygonPoint, bool temporary)
        {
        }

        public Point? GetRelativeCenterPointOfIcon(double oldImageWidth, double oldImageHeight)
        {
            return _mapObjectViewModels.First().GetRelativeCenterPointOfIcon(oldImageWidth, oldImageHeight);
        }

        public void UpdateIsPolygonLabelVisibleDependingOnScale(bool displayPolygonLabel)
        {
            //Not relevant for clusters
        }

        #endregion

        #region IMouseWheelEventReceiver

        public void MouseWheelUp()
        {
            // The zoom is centered on the cluster's mean point.
            AdvancedMapViewModel.ZoomOnIcon(RelativeMapObjectPoint.X, RelativeMapObjectPoint.Y, ZoomMode.ZOOM_IN);
        }

        public void MouseWheelDown()
        {
            AdvancedMapViewModel.ZoomOnIcon(RelativeMapObjectPoint.X, RelativeMapObjectPoint.Y, ZoomMode.ZOOM_OUT);
        }

        #endregion
    }
}
