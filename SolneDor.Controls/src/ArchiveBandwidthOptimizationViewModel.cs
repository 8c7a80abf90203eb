/*
 * Keeps a list of archive bandwidth-optimization entries in step with the manager from
 * BandwidthOptimizationManagerFactory and pushes the user's selection back to it. UpdateEntries
 * rebuilds the sorted list with a null-model entry first, then restores the previous selection by
 * model or falls back to that first entry. Changing SelectedItem runs OnSelectedItemChanged, which
 * ticks the matching entry, raises CurrentBandwidthOptimizationChanged and calls
 * SetCurrentArchiveBandwidthOptimization. The constructor subscribes to two manager events that
 * repeat these steps, and Dispose must run to detach them.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class ArchiveBandwidthOptimizationViewModel : ObservableObject, IDisposable
    {
        private bool _isButtonEnabledProperty;
        private ArchiveBandwidthOptimizationEntryViewModel _noOptimzation;
        private ArchiveBandwidthOptimizationEntryViewModel _selectedItemProperty;
        private string _tooltipTextProperty;

        public ArchiveBandwidthOptimizationViewModel()
        {
            _tooltipTextProperty = string.Empty;
            // Seeds the selection with a fresh entry for the manager's current optimization. That
            // entry is not in the list, and UpdateEntries below swaps it for the list entry whose
            // model matches.
            _selectedItemProperty = ArchiveBandwidthOptimization;
            var manager = BandwidthOptimizationManagerFactory.Manager;
            // Placeholder entry with a null model, created once and reinserted at index 0 on every
            // rebuild.
            _noOptimzation = new ArchiveBandwidthOptimizationEntryViewModel(null);
            AvailableBandwidthOptimizations = new ObservableCollection<ArchiveBandwidthOptimizationEntryViewModel>();
            UpdateEntries();
            OnSelectedItemChanged();

            // Subscribed only after the initial build, so events raised while the constructor runs
            // are not handled.
            manager.AllArchiveBandwidthOptimizationsChanged += ManagerOnAllArchiveBandwidthOptimizationsChanged;
            manager.CurrentArchiveBandwidthOptimizationChanged += ManagerOnCurrentArchiveBandwidthOptimizationChanged;
        }

        private static ArchiveBandwidthOptimizationEntryViewModel ArchiveBandwidthOptimization
        {
            get
            {
                if (BandwidthOptimizationManagerFactory.Manager != null)
                {
                    return new ArchiveBandwidthOptimizationEntryViewModel(BandwidthOptimizationManagerFactory.Manager.GetCurrentArchiveBandwidthOptimization());
                }

                return null;
            }
        }

        public bool IsButtonEnabled
        {
            get { return _isButtonEnabledProperty; }
            set { Set(ref _isButtonEnabledProperty, value); }
        }

        public string TooltipText
        {
            get { return _tooltipTextProperty; }
            set { Set(ref _tooltipTextProperty, value); }
        }

        public ArchiveBandwidthOptimizationEntryViewModel SelectedItem
        {
            get { return _selectedItemProperty; }
            set
            {
                // Set returns true only when the value changed, so assigning an equal entry skips
                // the update. Entries compare equal by their display text.
                if (Set(ref _selectedItemProperty, value))
                {
                    OnSelectedItemChanged();
                }
            }
        }

        /// <summary>
        /// True when the selection differs from the placeholder at index 0. The overloaded !=
        /// compares by text.
        /// </summary>
        public bool IsBandwidthOptimizationSelected => _selectedItemProperty != AvailableBandwidthOptimizations.FirstOrDefault();

        public ObservableCollection<ArchiveBandwidthOptimizationEntryViewModel> AvailableBandwidthOptimizations { get; private set; }

        public Action CurrentBandwidthOptimizationChanged;
        private readonly ArchiveBandwidthOptimizationsComparer _comparer = new ArchiveBandwidthOptimizationsComparer();

        public void Dispose()
        {
            var manager = BandwidthOptimizationManagerFactory.Manager;

            // Removal only takes effect if the factory still returns the same manager instance the
            // constructor subscribed to.
            manager.AllArchiveBandwidthOptimizationsChanged -= ManagerOnAllArchiveBandwidthOptimizationsChanged;
            manager.CurrentArchiveBandwidthOptimizationChanged -= ManagerOnCurrentArchiveBandwidthOptimizationChanged;
        }

        public void OnSelectedItemChanged()
        {
            // When DelegateUtils.CheckAccess fails, the call is reissued through
            // DelegateUtils.Invoke and this invocation does nothing more.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(OnSelectedItemChanged));
                return;
            }

            var selectedItem = SelectedItem;
            if (selectedItem != null)
            {
                foreach (var bandwidthOptimizationEntry in AvailableBandwidthOptimizations)
                {
                    // Uses the text-based ==, so every entry whose text equals the selection's
                    // text is checked.
                    bandwidthOptimizationEntry.IsChecked = (bandwidthOptimizationEntry == selectedItem);
                }

                EntryIsSelected(selectedItem);
            }
            else
            {
                if (AvailableBandwidthOptimizations != null)
                {
                    // Assigning through the property can run this method again via the setter
                    // before EntryIsSelected is called here.
                    SelectedItem = AvailableBandwidthOptimizations.FirstOrDefault();
                    EntryIsSelected(SelectedItem);
                }
            }
        }

        private void ManagerOnCurrentArchiveBandwidthOptimizationChanged(VideoClassificationBandwidthOptimization videoClassificationBandwidthOptimization)
        {
            UpdateSelectedItem(videoClassificationBandwidthOptimization);
            OnSelectedItemChanged();
        }

        private void ManagerOnAllArchiveBandwidthOptimizationsChanged()
        {
            UpdateEntries();
            OnSelectedItemChanged();
        }

        private void UpdateEntries()
        {
            // Sorted by resolution height, then frame rate, then quality, all descending. For
            // example, a 1080-high entry comes before a 720-high one, and two 720-high entries at
            // 30000 and 15000 stay in that order.
            var entries = BandwidthOptimizationManagerFactory.Manager.GetAllArchiveBandwidthOptimizations()
                .Select(CreateViewModel)
                .OrderByDescending(o => Constants.BandwidthOptimization.ResolutionByID(o.Model.ResolutionID).Height)
                .ThenByDescending(o => o.Model.FrameRate)
                .ThenByDescending(o => o.Model.Quality)
                .ToList();
            // Counted before the placeholder is inserted, so the button is enabled only when the
            // manager reports at least one optimization.
            IsButtonEnabled = entries.Count > 0;

            entries.Insert(0, _noOptimzation);

            ClearAndAddNewEntries(entries);

            UpdateTooltip();
        }

        private void ClearAndAddNewEntries(List<ArchiveBandwidthOptimizationEntryViewModel> newEntries)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<List<ArchiveBandwidthOptimizationEntryViewModel>>(ClearAndAddNewEntries), newEntries);
                return;
            }

            var oldSelectedItem = SelectedItem?.Model;
            AvailableBandwidthOptimizations.ClearAndAddRange(newEntries);
            // The old selection's model is captured before the clear, so the equivalent new entry
            // can be selected again.
            UpdateSelectedItem(oldSelectedItem);
        }

        private void UpdateSelectedItem(VideoClassificationBandwidthOptimization bandwidthOptimization)
        {
            if (AvailableBandwidthOptimizations.Any(viewmodel => _comparer.Equals(viewmodel.Model, bandwidthOptimization)))
            {
                SelectedItem = AvailableBandwidthOptimizations.Find(viewmodel => _comparer.Equals(viewmodel.Model, bandwidthOptimization));
            }
            else
            {
                // Falls back to the placeholder at index 0, which UpdateEntries always inserts.
                SelectedItem = AvailableBandwidthOptimizations[0];
            }
        }

        private ArchiveBandwidthOptimizationEntryViewModel CreateViewModel(VideoClassificationBandwidthOptimization model)
        {
            return new ArchiveBandwidthOptimizationEntryViewModel(model);
        }

        private void UpdateTooltip()
        {
            // An enabled button means options exist. Otherwise the licence check decides between
            // the not-enabled and the not-licensed message.
            if (IsButtonEnabled)
            {
                TooltipText = Resource1.ArchivePlayer_ToolTip_BandwidthOptimization;
            }
            else if (BandwidthOptimizationManagerFactory.Manager.IsArchiveBandwidthOptimizationLicensed())
            {
                TooltipText = Resource1.ArchivePlayer_ToolTip_BandwidthOptimizationNotEnabled;
            }
            else
            {
                TooltipText = Resource1.NotLicensedMessage;
            }
        }

        private void EntryIsSelected(ArchiveBandwidthOptimizationEntryViewModel entry)
        {
            if (entry == null)
            {
                return;
            }

            // The callback runs before the manager is told of the new model. The placeholder entry
            // passes a null model.
            CurrentBandwidthOptimizationChanged?.Invoke();
            BandwidthOptimizationManagerFactory.Manager.SetCurrentArchiveBandwidthOptimization(entry.Model);
        }
    }
}
