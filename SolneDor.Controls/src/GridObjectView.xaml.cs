/*
 * Hosts one grid cell and builds a controls panel that matches the type of its view model. Each
 * DataContext change rebuilds the panel on the UI thread: it caches the select and deselect
 * commands, clears the panel grid, adds a map or web-page panel, and binds the title bar to the
 * matching view-model property. A dispatcher timer created on Load fades the border controls by
 * lowering their opacity on each tick until they are hidden. Mouse presses restore full opacity
 * and stop the timer, and Unload disposes disposable panels and releases the timer.
 */
using SolneDor.Base;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for GridObjectView.xaml
    /// </summary>
    public partial class GridObjectView : UserControl
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ICommand _selectObjectCommand;
        private ICommand _deselectObjectCommand;
        /// <summary>
        /// Read on each left-button release; while true, a click gives this control keyboard focus
        /// before the select command runs.
        /// </summary>
        private bool _setFocusOnClick = true;

        private DispatcherTimer _dispatcherTimer;

        /// <summary>
        /// Creates the fade timer only once; Unload stops it and sets the field to null, so a later
        /// Load builds a fresh one.
        /// </summary>
        private void InitTimer()
        {
            if (null == _dispatcherTimer)
            {
                _dispatcherTimer = new DispatcherTimer();
                _dispatcherTimer.Tick += Hide;
                // At 100 ms per tick and 0.01 opacity per tick, a fade from opacity 1 to hidden
                // takes about 100 ticks, roughly ten seconds.
                _dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            }
        }

        public GridObjectView()
        {
            InitializeComponent();
            this.DataContextChanged += OnDataContextChanged;
        }

        internal void CreateControlsPanels()
        {
            try
            {
                // Panels are UI elements, so a call from another thread re-enters this method
                // synchronously through the dispatcher, and the outer call then returns.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(CreateControlsPanels);
                    return;
                }
                var viewModel = this.DataContext as GridObjectViewModel;
                if (viewModel == null)
                    return;

                _selectObjectCommand = viewModel.SelectObjectCommand;
                _deselectObjectCommand = viewModel.DeselectObjectCommand;

                // The grid is cleared before the type switch, so a view model that matches no case
                // leaves it empty instead of keeping the previous panel.
                ControlsPanelGrid.Children.Clear();

                switch (viewModel)
                {
                    case ViewModels.Map.MapViewModel _:
                        CreateMapControlsPanel(viewModel);
                        break;
                    case WebPageGridObjectViewModel _:
                        CreateWebpageControlsPanel(viewModel);
                        break;
                    default:
                        {
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Any failure while building panels is logged and swallowed, so a DataContext
                // change cannot throw out of the event handler.
                Log.Info(nameof(CreateControlsPanels), "Exception: " + ex);
            }
        }

        private void CreateWebpageControlsPanel(GridObjectViewModel viewModel)
        {
            ContentControlView.Margin = new Thickness(5, 0, 5, 0);
            SetBorderVisibility(viewModel);
            var controlsPanel = new WebPageControlsPanel();
            controlsPanel.DataContext = viewModel;
            ControlsPanelGrid.Children.Add(controlsPanel);

            BindTitelbarTextToProperty(viewModel, nameof(WebPageGridObjectViewModel.UrlTitlebarText));
        }

        private void CreateMapControlsPanel(GridObjectViewModel viewModel)
        {
            if (viewModel is ViewModels.Map.MapViewModel model)
            {
                // Order matters: video mode first switches off the eye, lasso, zoom and 1x1
                // options, then config mode turns digital zoom back on, so a config-mode map in
                // video mode still ends with zoom available.
                if (ApplicationViewModel.ViewModel.CurrentDisplayMode == DisplayMode.Video)
                {
                    model.EyeOptionsAvailable = false;
                    model.LassoModeAvailable = false;
                    model.DigitalZoomAvailable = false;
                    model.Show1x1LayerAllowed = false;
                }
                if (model.IsConfigMode)
                {
                    TitelbarText.Visibility = Visibility.Hidden;
                    model.DigitalZoomAvailable = true;
                }
            }
            SetBorderVisibility(viewModel);
            var controlsPanel = new MapControlsPanel();
            controlsPanel.DataContext = viewModel;
            ControlsPanelGrid.Children.Add(controlsPanel);

            BindTitelbarTextToProperty(viewModel, nameof(ViewModels.Map.MapViewModel.Name));
        }

        /// <summary>
        /// Shows or collapses the lower border according to HideButtonPanel, and in every case
        /// makes the border controls visible again, which undoes a finished fade.
        /// </summary>
        private void SetBorderVisibility(GridObjectViewModel viewModel)
        {
            if (viewModel.HideButtonPanel)
            {
                BorderDown.Visibility = Visibility.Collapsed;
            }
            else
            {
                BorderDown.Visibility = Visibility.Visible;
            }
            GridBorderControls.Visibility = Visibility.Visible;
        }

        private void BindTitelbarTextToProperty(GridObjectViewModel viewModel, string propertyName)
        {
            // A two-way binding with the PropertyChanged trigger writes title edits straight back
            // into the named property, for example Name for maps or UrlTitlebarText for web pages.
            var binding = new Binding();
            binding.Source = viewModel;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.Path = new PropertyPath(propertyName);
            binding.Mode = BindingMode.TwoWay;
            TitelbarText.SetBinding(ContentProperty, binding);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CreateControlsPanels();
        }
				
		/// <summary>
		/// Timer tick: lowers opacity by 0.01, and once it reaches zero or below hides the controls
		/// and stops the timer so no further ticks arrive.
		/// </summary>
		private void Hide(object sender, EventArgs e)
        {
            GridBorderControls.Opacity = GridBorderControls.Opacity - 0.01;
            if (GridBorderControls.Opacity <= 0)
            {
                GridBorderControls.Visibility = Visibility.Hidden;
                _dispatcherTimer.Stop();
            }
        }

        protected void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_setFocusOnClick)
            {
                this.Focus();
            }

            if (_selectObjectCommand != null)
            {
                _selectObjectCommand.Execute(this);
            }
        }

		/// <summary>
		/// For maps outside video mode and for web pages, a press restores full opacity and
		/// visibility and halts any fade; for a map in video mode it only stops the timer and
		/// leaves the current opacity.
		/// </summary>
		private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var baseModel = this.DataContext as GridObjectViewModel;
            if (baseModel != null)
            {
                if (baseModel is ViewModels.Map.MapViewModel)
                {
                    if (ApplicationViewModel.ViewModel.CurrentDisplayMode == DisplayMode.Video)
                    {
                        _dispatcherTimer.Stop();
                    }
                    else
                    {
                        GridBorderControls.Opacity = 1;
                        if (GridBorderControls.Opacity > 0)
                        {
                            GridBorderControls.Visibility = Visibility.Visible;
                        }
                        _dispatcherTimer?.Stop();
                    }
                }

                if (baseModel is WebPageGridObjectViewModel)
                {
                    GridBorderControls.Opacity = 1;
                    if (GridBorderControls.Opacity > 0)
                    {
                        GridBorderControls.Visibility = Visibility.Visible;
                    }
                    _dispatcherTimer?.Stop();
                }
            }
        }

        /// <summary>
        /// Forwards double clicks to the view model and ignores them when the DataContext is not a
        /// GridObjectViewModel.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var baseModel = this.DataContext as GridObjectViewModel;
            if (null == baseModel)
                return;

            baseModel.OnMouseDoubleClick();
        }

        #region View-Lifecycle

		/// <summary>
		/// Applies colours and creates the fade timer, so the timer exists only between Load and
		/// Unload.
		/// </summary>
		private void TheGridObjectView_Loaded(object sender, RoutedEventArgs e)
		{
			ColorUpdater.Update(this);
            InitTimer();
		}

		private void GridObjectView_Unload(object sender, EventArgs e)
		{
			// Panels that implement IDisposable are disposed here, but the grid is not cleared, so
			// they stay as children until the next rebuild.
			foreach (var child in ControlsPanelGrid.Children)
			{
				var d = child as IDisposable;
				if (null != d)
				{
					d.Dispose();
				}
			}

			// Detaching Tick and setting the field to null releases the timer; InitTimer recreates
			// it on the next Load.
			if (_dispatcherTimer != null)
			{
				_dispatcherTimer.Stop();
				_dispatcherTimer.Tick -= Hide;
				_dispatcherTimer = null;
			}
		}

		#endregion
	}
}
