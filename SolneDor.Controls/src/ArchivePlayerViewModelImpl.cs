using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ViewModels.ArchiveMode;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls
{
    /// <summary>
    /// The archive (or LPR) player of the main window: a time line for each archive tile its controller plays, and
    /// play, pause, step, speed and goto handed on to that controller, which plays the tiles (all of them while
    /// synchronized, else the selected one).
    /// </summary>
    public class ArchivePlayerViewModelImpl : ObservableObject, ArchivePlayerViewModel
    {
        private readonly IDispatcherWrapper _dispatcherWrapper;
        private readonly IArchiveMediaSourceViewModelFactory _mediaSourceFactory;

        public event EventHandler VisibleMediaSourcesChanged;

        /// <summary>
        /// The media sources are made by the factory given, else by the archive mode's own.
        /// </summary>
        public ArchivePlayerViewModelImpl(IDispatcherWrapper dispatcherWrapper, IArchiveController controller,
            IArchiveMediaSourceViewModelFactory mediaSourceFactory = null)
        {
            _dispatcherWrapper = dispatcherWrapper;
            _mediaSourceFactory = mediaSourceFactory ?? new ArchiveMediaSourceViewModelFactory();
            Controller = controller;
            Controller.ArchiveObjectsChanged += Update;
            Controller.CurrentArchiveTimeChanged += time => RaisePropertyChanged(nameof(CurrentArchiveTime));

            PlayForwardCommand = new RelayCommand(obj => PlayForward());
            PlayBackwardCommand = new RelayCommand(obj => PlayBackward());
            PauseCommand = new RelayCommand(obj => Pause());
            StepForwardCommand = new RelayCommand(obj => SingleStepForward());
            StepBackwardCommand = new RelayCommand(obj => SingleStepBackward());
            RealtimeCommand = new RelayCommand(obj => Speed = Speed < 0 ? -1 : 1);
            AlarmForwardCommand = new RelayCommand(obj => Controller.AlarmForward());
            SetSelectedRangeCommand = new RelayCommand(obj =>
            {
                SelectedMediaSource?.SetSelectedRange();
                VideoDataExportCommand.FireCanExecuteChanged();
            }, obj => IsSetSelectedRangeEnabledResult);
            VideoDataExportCommand = new RelayCommand(obj => StartAviExport(), obj => VisibleMediaSources.Any(HasSelectedRange));
        }

        protected IArchiveController Controller { get; }

        public ObservableCollection<IArchiveMediaSourceViewModel> VisibleMediaSources { get; } = new ObservableCollection<IArchiveMediaSourceViewModel>();

        public IArchiveMediaSourceViewModel SelectedMediaSource => VisibleMediaSources.FirstOrDefault(source => source.Selected);

        public long SelectedMediaSourceCurrentMediaTime => SelectedMediaSource?.CurrentTargetTime ?? Controller.CurrentArchiveTime;

        /// <summary>
        /// The controller's archive time, which the player shows.
        /// </summary>
        public long CurrentArchiveTime => Controller.CurrentArchiveTime;

        /// <summary>
        /// A new speed while the tiles play plays them on at that speed, its sign giving the direction (0 pauses);
        /// while they rest it is the speed the next play starts with.
        /// </summary>
        public float Speed
        {
            get => Controller.Speed;
            set
            {
                Controller.Speed = value;
                if (Controller.IsPlaying)
                {
                    if (value > 0)
                    {
                        Controller.StartPlayForward();
                    }
                    else if (value < 0)
                    {
                        Controller.StartPlayBackward();
                    }
                    else
                    {
                        Controller.Pause();
                    }
                }
                RaisePropertyChanged();
            }
        }

        public bool IsPlayForward => Controller.IsPlaying && Controller.Speed > 0;

        public bool IsPlayBackward => Controller.IsPlaying && Controller.Speed < 0;

        public bool IsPause => !Controller.IsPlaying;

        public bool JumpGaps
        {
            get => Controller.JumpGaps;
            set => Controller.JumpGaps = value;
        }

        public bool Synchronized
        {
            get => Controller.Synchronized;
            set => Controller.Synchronized = value;
        }

        public bool IsSetSelectedRangeEnabledResult { get; set; } = true;

        public RelayCommand PlayForwardCommand { get; }
        public RelayCommand PlayBackwardCommand { get; }
        public RelayCommand PauseCommand { get; }
        public RelayCommand StepForwardCommand { get; }
        public RelayCommand StepBackwardCommand { get; }
        public RelayCommand RealtimeCommand { get; }
        public RelayCommand AlarmForwardCommand { get; }
        public RelayCommand SetSelectedRangeCommand { get; }
        public RelayCommand VideoDataExportCommand { get; }

        public void Pause()
        {
            Controller.Pause();
        }

        /// <summary>
        /// Plays forward at the speed's amount, at normal speed from a standstill.
        /// </summary>
        public void PlayForward()
        {
            Controller.Speed = Controller.Speed == 0 ? 1 : Math.Abs(Controller.Speed);
            Controller.StartPlayForward();
            RaisePropertyChanged(nameof(Speed));
        }

        public void PlayBackward()
        {
            Controller.Speed = Controller.Speed == 0 ? -1 : -Math.Abs(Controller.Speed);
            Controller.StartPlayBackward();
            RaisePropertyChanged(nameof(Speed));
        }

        public void SingleStepForward()
        {
            Controller.StepForward();
        }

        public void SingleStepBackward()
        {
            Controller.StepBackward();
        }

        public void Goto(long time)
        {
            Controller.CurrentArchiveTime = time;
        }

        /// <summary>
        /// The sources whose range is marked go to the export designer, each camera with its range.
        /// </summary>
        public void StartAviExport()
        {
            var sources = VisibleMediaSources.Where(source => HasSelectedRange(source) && source.ArchiveGridObject.CameraGridObject != null).ToList();
            if (sources.Count > 0)
            {
                ApplicationViewModel.ViewModel.ExportDesignerHandling.ShowAdvancedExportView(sources[0].ArchiveGridObject.InstallationID,
                    sources.ConvertAll(source => new PlaybackSetting(source.ArchiveGridObject.CameraGridObject.Entity, StreamMode.Play, 1,
                        source.StartSelectedRangeTime, source.StopSelectedRangeTime)));
            }
        }

        /// <summary>
        /// The controller's archive tiles, each with its time line: the sources of tiles gone are let go, tiles come
        /// in get one.
        /// </summary>
        public void Update(IList<IArchiveGridObject> archiveObjects)
        {
            foreach (var source in VisibleMediaSources.Where(source => !archiveObjects.Contains(source.ArchiveGridObject)).ToList())
            {
                VisibleMediaSources.Remove(source);
                source.Dispose();
            }

            foreach (var archiveObject in archiveObjects.Where(archiveObject => VisibleMediaSources.All(source => source.ArchiveGridObject != archiveObject)))
            {
                var source = _mediaSourceFactory.Create(archiveObject, _dispatcherWrapper);
                // Dragging a time line moves the archive time.
                source.GotoTime += (time, mediaSource, precision) => Goto(time);
                source.SelectedChanged += mediaSource => SelectedGridObjectChanged();
                VisibleMediaSources.Add(source);
            }

            VisibleMediaSourcesChanged?.Invoke(this, EventArgs.Empty);
            SelectedGridObjectChanged();
        }

        public void SelectedGridObjectChanged()
        {
            RaisePropertyChanged(nameof(SelectedMediaSource));
        }

        public void Dispose()
        {
            Controller.ArchiveObjectsChanged -= Update;
            Update(new List<IArchiveGridObject>());
        }

        private static bool HasSelectedRange(IArchiveMediaSourceViewModel source)
        {
            return source.StartSelectedRangeTime >= 0 && source.StopSelectedRangeTime >= 0;
        }
    }
}
