/*
 * Backs a feedback dialog for a search. Three commands each record one ISearchUserFeedbackResult
 * in Feedback: EventFound, SearchForwards or SearchBackwards. Three dependency properties expose
 * whether the do-not-show-again option is set and whether the backward and forward search buttons
 * are enabled. These default to false, true and true. Feedback holds the enum's default value
 * until one of the commands runs.
 */
using SolneDor.Base;
using System.Windows;
using System.Windows.Input;

namespace SolneDor.Controls
{
    public class ISearchUserFeedbackWindowViewModel : DependencyObject
    {
        #region Properties
        public static readonly DependencyProperty IsDoNotShowDialogAgainEnabledProperty =
                        DependencyProperty.Register(nameof(IsDoNotShowDialogAgainEnabled), typeof(bool), typeof(ISearchUserFeedbackWindowViewModel), new UIPropertyMetadata(false));
        public bool IsDoNotShowDialogAgainEnabled
        {
            get => (bool)GetValue(IsDoNotShowDialogAgainEnabledProperty);
            set => SetValue(IsDoNotShowDialogAgainEnabledProperty, value);
        }

        /// <summary>
        /// The protected setter lets derived view models record a result without going through the
        /// commands.
        /// </summary>
        public ISearchUserFeedbackResult Feedback { get; protected set; }

        public static readonly DependencyProperty SearchBackwardsButtonEnabledProperty =
            DependencyProperty.Register(nameof(SearchBackwardsButtonEnabled), typeof(bool), typeof(ISearchUserFeedbackWindowViewModel), new UIPropertyMetadata(true));
        public bool SearchBackwardsButtonEnabled
        {
            get => (bool)GetValue(SearchBackwardsButtonEnabledProperty);
            set => SetValue(SearchBackwardsButtonEnabledProperty, value);
        }

        public static readonly DependencyProperty SearchForwardButtonEnabledProperty =
        DependencyProperty.Register(nameof(SearchForwardButtonEnabled), typeof(bool), typeof(ISearchUserFeedbackWindowViewModel), new UIPropertyMetadata(true));
        public bool SearchForwardButtonEnabled
        {
            get => (bool)GetValue(SearchForwardButtonEnabledProperty);
            set => SetValue(SearchForwardButtonEnabledProperty, value);
        }
        #endregion

        #region Commands
        public ICommand EventFoundCommand { get; protected set; }

        public ICommand SearchLaterCommand { get; protected set; }

        public ICommand SearchEarlierCommand { get; protected set; }
        #endregion

        /// <summary>
        /// Each RelayCommand ignores its parameter, so whatever the view passes has no effect on
        /// the recorded result.
        /// </summary>
        public ISearchUserFeedbackWindowViewModel()
        {
            EventFoundCommand = new RelayCommand((param) =>
            {
                SetUserFeedback(ISearchUserFeedbackResult.EventFound);
            });

            SearchLaterCommand = new RelayCommand((param) =>
            {
                SetUserFeedback(ISearchUserFeedbackResult.SearchForwards);
            });

            SearchEarlierCommand = new RelayCommand((param) =>
            {
                SetUserFeedback(ISearchUserFeedbackResult.SearchBackwards);
            });
        }

        /// <summary>
        /// This overwrites any earlier choice, so if several commands run, only the last one is
        /// kept. The button-enabled flags are not checked here.
        /// </summary>
        private void SetUserFeedback(ISearchUserFeedbackResult result)
        {
            Feedback = result;
        }
    }
}
