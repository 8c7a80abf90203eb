/*
 * Holds the choices made in a patrol window dialog: whether to show it in a focus tile, whether
 * that option is available, and a window index, plus a DialogResult that the OK and Cancel
 * commands set to true or false.
 */
using GalaSoft.MvvmLight;
using SolneDor.Base;
using System.Windows.Input;

namespace SolneDor.ConfigurationUI.ViewModels.Patrol
{
    public class PatrolWindowViewModel : ObservableObject
    {
        private bool _showInFocusTile;
        public bool ShowInFocusTile
        {
            get { return _showInFocusTile; }
            // Set from ObservableObject stores the value and raises PropertyChanged only when it
            // differs; the other properties follow the same pattern.
            set { Set(ref _showInFocusTile, value); }
        }

        private bool _isShowInFocusTileAvailable;
        public bool IsShowInFocusTileAvailable
        {
            get { return _isShowInFocusTileAvailable; }
            set { Set(ref _isShowInFocusTileAvailable, value); }
        }

        private int _windowIndex;
        public int WindowIndex
        {
            get { return _windowIndex; }
            set { Set(ref _windowIndex, value); }
        }

        private bool? _dialogResult;
        public bool? DialogResult
        {
            get { return _dialogResult; }
            set { Set(ref _dialogResult, value); }
        }

        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        public PatrolWindowViewModel()
        {
            OkCommand = new RelayCommand((param) =>
            {
                OnOk();
            });
            CancelCommand = new RelayCommand((param) =>
            {
                OnCancel();
            });

            // Equals the field's default, so Set sees no change and raises no notification here.
            WindowIndex = 0;
        }

        private void OnOk()
        {
            DialogResult = true;
        }

        private void OnCancel()
        {
            DialogResult = false;
        }
    }
}
