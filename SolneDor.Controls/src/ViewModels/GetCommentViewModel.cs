/*
 * View model for a comment-entry dialog; it holds the typed comment and enables OK only when the
 * comment contains non-whitespace text.
 */
using System.Security;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// ViewModel of the GetComment view.
    /// </summary>
    public class GetCommentViewModel : WindowPositioningViewModel
    {
        private string _comment;

        public string Comment
        {
            get => _comment;

            set
            {
                _comment = value;
                // Each edit notifies ButtonOkEnabled so the OK button re-evaluates; a comment of
                // only spaces keeps it disabled.
                this.RaisePropertyChanged(nameof(ButtonOkEnabled));
            }
        }

        public bool ButtonOkEnabled => !string.IsNullOrWhiteSpace(this.Comment);
    }
}
