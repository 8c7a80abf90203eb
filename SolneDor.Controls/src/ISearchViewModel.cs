using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.ISearch;
using SolneDor.Media;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    /// <summary>
    /// The image search of a camera tile: whether it is on, the time range it searches, the areas
    /// drawn on the picture and the kind of search, and the pictures it found, which the main
    /// window's search panel lists.
    /// </summary>
    public class ISearchViewModel : ObservableObject
    {
        private bool _isISearchEnabled;
        private DateTime _filterFrom;
        private DateTime _filterTill;
        private bool _isSingleEvent;

        public ISearchViewModel()
        {
            Results = new ISearchResultListViewModel();
            Areas = new ShapeDrawingControlViewModel();
            Areas.SetSupportedDrawingModes(ShapeType.Rectangle | ShapeType.Ellipse | ShapeType.Polygon);
            DrawAreaCommand = new RelayCommand(param => Areas.SetCurrentDrawingMode((ShapeType)param));
            DeleteAllAreasCommand = new RelayCommand(param => Areas.DeleteAllShapes());
            StartSearchCommand = new RelayCommand(param => StartSearch(), param => Results.Entity != null);
        }

        public ISearchResultListViewModel Results { get; private set; }

        /// <summary>The areas of the picture the search looks for changes in.</summary>
        public ShapeDrawingControlViewModel Areas { get; private set; }

        /// <summary>Draws the next area as the shape given (a ShapeType).</summary>
        public ICommand DrawAreaCommand { get; private set; }

        public ICommand DeleteAllAreasCommand { get; private set; }

        public ICommand StartSearchCommand { get; private set; }

        /// <summary>
        /// The single change between the range's first and last picture (bisection) rather than
        /// every movement in the range.
        /// </summary>
        public bool IsSingleEvent
        {
            get { return _isSingleEvent; }
            set { Set(ref _isSingleEvent, value); }
        }

        public bool IsISearchEnabled
        {
            get { return _isISearchEnabled; }
            set { Set(ref _isISearchEnabled, value); }
        }

        public DateTime FilterFrom
        {
            get { return _filterFrom; }
            set { Set(ref _filterFrom, value); }
        }

        public DateTime FilterTill
        {
            get { return _filterTill; }
            set { Set(ref _filterTill, value); }
        }

        public void JumpToSelectedResultInArchive()
        {
            Results.JumpToSelectedResultInArchive();
        }

        /// <summary>
        /// Searches the camera's archive from FilterFrom to FilterTill within the drawn areas; the
        /// progress window shows while the search runs off the UI thread, and its hits replace the
        /// listed results.
        /// </summary>
        private void StartSearch()
        {
            UniversalShapeCollection areas = Areas.GetRelativeShapes();
            if (areas.Count == 0)
            {
                VmsDialogs.ShowInfo(Resource1.ISearch_Mode_NoRegionDialogMsg, Resource1.ISearch_Mode_NoRegionDialogDsc);
                return;
            }

            LightweightEntity camera = Results.Entity;
            SolneDor.Media.ISearch search = IsSingleEvent ? (SolneDor.Media.ISearch)new ISearchBisection() : new ISearchFull();
            search.Init(camera.ID, TimeConversion.DateTimeToLong(FilterFrom), TimeConversion.DateTimeToLong(FilterTill), areas,
                new ISearchPreferences(), InstallationManager.GetInstance().GetInstallation(camera.InstallationID).EntityAgent);
            search.JumpToPointInArchive = Results.JumpToTimeInArchive;

            // The search ends the progress window when it is through; the continuation ends it too,
            // for a search that returned at once.
            Window progressView = null;
            void CloseProgressView() => progressView.Dispatcher.Invoke(new Action(() =>
            {
                if (progressView.IsVisible)
                {
                    progressView.Close();
                }
            }));
            var progressViewFactory = new ProgressViewFactory();
            progressView = progressViewFactory.CreateView(() => new ISearchProgressWindow(),
                progressViewFactory.CreateViewModel(search, CloseProgressView));
            progressView.Show();

            Task.Run(() => search.Start()).ContinueWith(task =>
            {
                CloseProgressView();
                Results.SetResults(task.IsFaulted ? null : task.Result);
                search.Dispose();
            });
        }
    }
}
