/*
 * Holds one search hit for display. The constructor sets the time, preview image, source ID and
 * installation ID once. IsSelected is a dependency property that the view can toggle. When WPF
 * changes IsSelected, the static OnIsSelectedChanged callback forwards to
 * RaiseIsSelectedChangedEvent, which hands the new value to IsSelectedChanged subscribers. Because
 * the class derives from DependencyObject, IsSelected must be read and written on the thread that
 * created the instance.
 */
using GalaSoft.MvvmLight;
using SolneDor.Base;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SolneDor.Controls
{
    public class ISearchResultItemViewModel : DependencyObject
    {
        #region Properties
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(ISearchResultItemViewModel), new UIPropertyMetadata(false, OnIsSelectedChanged));
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// This is formatted from TimeOfOccurence on every read. It raises no change notification
        /// of its own.
        /// </summary>
        public string TimeWithMilliseconds { get => TimeConversion.DateTimeToStringWithMillisec(TimeOfOccurence); }

        public DateTime TimeOfOccurence { get; protected set; }

        public BitmapSource PreviewImage { get; protected set; }

        public long SourceID { get; private set; }
        public Guid InstallationID { get; protected set; }
        #endregion

        #region Events
        /// <summary>
        /// WPF calls this only when the effective value actually changes, so setting IsSelected to
        /// its current value raises no event.
        /// </summary>
        private static void OnIsSelectedChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            if (source is ISearchResultItemViewModel viewModel)
            {
                viewModel.RaiseIsSelectedChangedEvent();
            }
        }

        /// <summary>
        /// This is public, so callers can re-announce the current IsSelected without changing it.
        /// The null-conditional call makes it a no-op when there are no subscribers.
        /// </summary>
        public void RaiseIsSelectedChangedEvent()
        {
            IsSelectedChanged?.Invoke(IsSelected);
        }

        public event Action<bool> IsSelectedChanged;
        #endregion

        public ISearchResultItemViewModel(DateTime timeOfOccurence, BitmapSource previewImage, long sourceID, Guid installationID)
        {
            TimeOfOccurence = timeOfOccurence;
            PreviewImage = previewImage;
            SourceID = sourceID;
            InstallationID = installationID;
        }
    }
}
