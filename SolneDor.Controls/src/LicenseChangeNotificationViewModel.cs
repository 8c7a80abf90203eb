using GalaSoft.MvvmLight;

namespace SolneDor.Controls
{
    /// <summary>
    /// What the licence change dialog shows: a title and the messages of the licence changes, newest first.
    /// </summary>
    public class LicenseChangeNotificationViewModel : ObservableObject
    {
        private string _title;
        private string _message;

        public string Title
        {
            get { return _title; }
            set { Set(ref _title, value); }
        }

        public string Message
        {
            get { return _message; }
            set { Set(ref _message, value); }
        }
    }
}
