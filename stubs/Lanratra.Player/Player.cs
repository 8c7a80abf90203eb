// Stand-in for Lanratra's player library as the export designer uses it: the player shows an export's sequences,
// one timeline each (made by the caller's timeline factory over a range service per camera), and moves the video
// controller to the first sequence's start; a timeline keeps the normal and alarm recordings that its range
// service reports, and stops that service when it is disposed.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Player.PlayerControl.ViewModels;
using Lanratra.Player.TimeLine.ViewModels;
using VMS.Contract.Controller;
using VMS.Contract.Controller.Ranges;

namespace Lanratra.Player.TimeLine.ViewModels
{
    public interface ITimeLineViewModel : IDisposable
    {
    }

    public interface ITimeLineViewModelFactory
    {
        ITimeLineViewModel Create(IVideoSourceProperties camera, IRangeService rangeService, ISequence sequence);
    }

    public class TimeLineViewModel : ViewModelBase, ITimeLineViewModel
    {
        /// <summary>
        /// Milliseconds between two fetches of the recording ranges.
        /// </summary>
        private const int RangeUpdateInterval = 2000;

        private readonly IRangeService _rangeService;
        private IList<ITimeRange> _normalRanges = new List<ITimeRange>();
        private IList<ITimeRange> _alarmRanges = new List<ITimeRange>();

        public TimeLineViewModel(string name, ImageSource icon, IRangeService rangeService, IExportController exportController,
            ISequence sequence)
        {
            Name = name;
            Icon = icon;
            Sequence = sequence;
            _rangeService = rangeService ?? throw new ArgumentNullException(nameof(rangeService));
            _rangeService.RangesUpdated += OnRangesUpdated;
            _rangeService.StartUpdateRanges(RangeUpdateInterval);
        }

        public string Name { get; }

        public ImageSource Icon { get; }

        /// <summary>
        /// Null for a camera shown without a sequence.
        /// </summary>
        public ISequence Sequence { get; }

        public IList<ITimeRange> NormalRanges { get => _normalRanges; private set => Set(ref _normalRanges, value); }

        public IList<ITimeRange> AlarmRanges { get => _alarmRanges; private set => Set(ref _alarmRanges, value); }

        public void Dispose()
        {
            _rangeService.RangesUpdated -= OnRangesUpdated;
            (_rangeService as IDisposable)?.Dispose();
        }

        private void OnRangesUpdated(IRecordingRanges ranges)
        {
            NormalRanges = ranges.GetNormalRanges().ToList();
            AlarmRanges = ranges.GetAlarmRanges().ToList();
        }
    }
}

namespace Lanratra.Player.PlayerControl.ViewModels
{
    /// <summary>
    /// The player's control bar; the callers only create it.
    /// </summary>
    public class PlayerControlViewModel : ViewModelBase
    {
        public PlayerControlViewModel(IVideoController videoController)
        {
        }
    }
}

namespace Lanratra.Player.Player.ViewModels
{
    public class PlayerViewModel : ViewModelBase, IDisposable
    {
        private readonly IVideoController _videoController;
        private readonly ITimeLineViewModelFactory _timeLineViewModelFactory;
        private readonly IRangeServiceFactory _rangeServiceFactory;

        public PlayerViewModel(IVideoController videoController, ITimeLineViewModelFactory timeLineViewModelFactory,
            PlayerControlViewModel playerControlViewModel, IRangeServiceFactory rangeServiceFactory)
        {
            _videoController = videoController ?? throw new ArgumentNullException(nameof(videoController));
            _timeLineViewModelFactory = timeLineViewModelFactory ?? throw new ArgumentNullException(nameof(timeLineViewModelFactory));
            _rangeServiceFactory = rangeServiceFactory ?? throw new ArgumentNullException(nameof(rangeServiceFactory));
            PlayerControlViewModel = playerControlViewModel;
        }

        public PlayerControlViewModel PlayerControlViewModel { get; }

        public ObservableCollection<ITimeLineViewModel> TimeLines { get; } = new ObservableCollection<ITimeLineViewModel>();

        public void ShowSequences(IEnumerable<ISequence> sequences)
        {
            ClearTimeLines();
            foreach (var sequence in sequences)
                TimeLines.Add(_timeLineViewModelFactory.Create(sequence.Camera, _rangeServiceFactory.Create(sequence.Camera), sequence));
            var first = sequences.FirstOrDefault();
            if (first != null)
                _videoController.Goto(first.From);
        }

        public void Dispose()
        {
            ClearTimeLines();
        }

        private void ClearTimeLines()
        {
            foreach (var timeLine in TimeLines)
                timeLine.Dispose();
            TimeLines.Clear();
        }
    }
}
