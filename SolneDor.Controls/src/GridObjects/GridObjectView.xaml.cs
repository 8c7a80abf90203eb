/*
 * Hosts one grid object and builds the controls panel that matches the type of its view model.
 * Every data context change runs CreateControlsPanels. That method moves itself onto the UI
 * thread, caches the view model's select command and clears ControlsPanelGrid. It then adds a map,
 * advanced map or web page panel bound to the same view model and binds the title bar text. Mouse
 * handlers use the cached command and the current data context, and unloading disposes any child
 * panel that implements IDisposable.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Controls.Map;
using SolneDor.Controls.ViewModels.Map;
using SolneDor.Controls.ViewModels.Map.Advanced;

namespace SolneDor.Controls.GridObjects
{
    /// <summary>
    /// Interaction logic for GridObjectView.xaml
    /// </summary>
    public partial class GridObjectView : UserControl
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Taken from the view model on each rebuild so OnMouseUp can run it. It keeps its previous
        /// value when the new data context is not a GridObjectViewModel.
        /// </summary>
        private ICommand _selectObjectCommand;

        #region Constructors

        public GridObjectView()
        {
            InitializeComponent();
            // The panel is rebuilt on every data context change, so a new view model replaces the
            // old panel.
            DataContextChanged += OnDataContextChanged;            
        }
        #endregion

        #region Methods

        internal void CreateControlsPanels()
        {
            try
            {
                // When called from another thread, this runs the method synchronously on the
                // dispatcher thread, since the grid and its children can only be touched there.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(CreateControlsPanels);
                    return;
                }

                var viewModel = DataContext as GridObjectViewModel;

                // A null or non-GridObjectViewModel context leaves the existing panel and cached
                // command untouched.
                if (!(viewModel is { }))
                {
                    return;
                }

                _selectObjectCommand = viewModel.SelectObjectCommand;

                // Clearing keeps a single panel in the grid; cleared panels are not disposed here.
                ControlsPanelGrid.Children.Clear();

                // The type checks run in order and the first match wins. A GridObjectViewModel of
                // any other type ends with an empty panel grid.
                if (viewModel is MapViewModel)
                {
                    CreateMapControlsPanel(viewModel);
                }
                else if (viewModel is AdvancedMapViewModel)
                {
                    CreateAdvancedMapControlsPanel(viewModel);
                }
                else if (viewModel is WebPageGridObjectViewModel)
                {
                    CreateWebpageControlsPanel(viewModel);
                }
            }

            catch (Exception e)
            {
                // Any failure while building is logged at info level and not rethrown.
                Log.Info(nameof(CreateControlsPanels), "Exception: " + e);
            }
        }

        private void CreateWebpageControlsPanel(GridObjectViewModel viewModel)
        {
            this.ContentControlView.Margin = new Thickness(5, 0, 5, 0);
            SetBorderVisibility(viewModel);

            var webPageControlsPanel = new WebPageControlsPanel() { DataContext = viewModel };

            ControlsPanelGrid.Children.Add(webPageControlsPanel);
            // Web pages show UrlTitlebarText in the title bar, not Name.
            BindTitlebarTextToProperty(viewModel, "UrlTitlebarText");
        }

        private void CreateMapControlsPanel(GridObjectViewModel viewModel)
        {
            if (viewModel is MapViewModel mapViewModel)
            {
                // On the wall display, interactive map options are switched off before the panel
                // is created and bound to them.
                if (ApplicationViewModel.ViewModel.CurrentDisplayMode == DisplayMode.Wall)
                {
                    mapViewModel.EyeOptionsAvailable = false;
                    mapViewModel.LassoModeAvailable = false;
                    mapViewModel.DigitalZoomAvailable = false;
                    mapViewModel.Show1x1LayerAllowed = false;
                }

                // Config mode hides the title and turns digital zoom back on, overriding the wall
                // setting above.
                if (mapViewModel.IsConfigMode)
                {
                    TitlebarText.Visibility = Visibility.Hidden;
                    mapViewModel.DigitalZoomAvailable = true;
                }
            }

            SetBorderVisibility(viewModel);
            MapControlsPanel mapControlsPanel = new MapControlsPanel();
            mapControlsPanel.DataContext = viewModel;
            ControlsPanelGrid.Children.Add(mapControlsPanel);
            
            BindTitlebarTextToProperty(viewModel, "Name");
        }

        private void CreateAdvancedMapControlsPanel(GridObjectViewModel viewModel)
        {
            if (viewModel is AdvancedMapViewModel mapViewModel)
            {
                // These are the same wall restrictions as the plain map, except that digital zoom
                // is left as it is.
                if (ApplicationViewModel.ViewModel.CurrentDisplayMode == DisplayMode.Wall)
                {
                    mapViewModel.EyeOptionsAvailable = false;
                    mapViewModel.LassoModeAvailable = false;
                    mapViewModel.Show1x1LayerAllowed = false;
                }

                if (mapViewModel.IsConfigMode)
                {
                    TitlebarText.Visibility = Visibility.Hidden;
                }
            }

            SetBorderVisibility(viewModel);
            AdvancedMapControlsPanel mapControlsPanel = new AdvancedMapControlsPanel();
            mapControlsPanel.DataContext = viewModel;
            ControlsPanelGrid.Children.Add(mapControlsPanel);

            BindTitlebarTextToProperty(viewModel, "Name");
        }

        private void SetBorderVisibility(GridObjectViewModel viewModel)
        {
            // Collapsed removes BorderDown from layout, while GridBorderControls is shown in
            // either case.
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

        private void BindTitlebarTextToProperty(GridObjectViewModel viewModel, string propertyName)
        {
            // The two-way binding with the PropertyChanged trigger writes title edits straight
            // back to the named property. The name is resolved at runtime, so a misspelt name does
            // not throw.
            Binding binding = new Binding();
            binding.Source = viewModel;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.Path = new PropertyPath(propertyName);
            binding.Mode = BindingMode.TwoWay;

            TitlebarText.SetBinding(ContentControl.ContentProperty, binding);
        }

        #endregion

        #region OnEvent
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CreateControlsPanels();
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Focus is taken before selecting. The command receives this view as its parameter and
            // is skipped until a view model has supplied one.
            this.Focus();
            if (_selectObjectCommand != null)
            {
                _selectObjectCommand.Execute(this);
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only plain map and web page views show the border controls on mouse down, and never
            // on the wall display.
            if ((this.DataContext is MapViewModel || (this.DataContext is WebPageGridObjectViewModel)) && ApplicationViewModel.ViewModel.CurrentDisplayMode != DisplayMode.Wall)
            {
                GridBorderControls.Visibility = Visibility.Visible;
            }
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as GridObjectViewModel;
            // Double clicks are ignored when the data context is not a GridObjectViewModel.
            if (!(viewModel is { }))
            {
                return;
            }

            viewModel.OnMouseDoubleClick();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Colours are applied each time the control is loaded.
            ColorUpdater.Update(this);
        }

        private void OnUnloaded(object sender, EventArgs e)
        {
            // Each child panel that implements IDisposable is disposed; the children stay in the
            // grid afterwards.
            foreach (var child in ControlsPanelGrid.Children)
            {
                if (child is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }
        }

        #endregion
    }
}
