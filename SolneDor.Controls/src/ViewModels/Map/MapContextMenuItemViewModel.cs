/*
 * Base view model for one map context menu entry: the label is fixed at construction, while the
 * command can be replaced later and notifies bindings.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight;

namespace SolneDor.Controls.ViewModels.Map
{
    public abstract class MapContextMenuItemViewModel : ObservableObject
    {
        private ICommand _command;
        private string _label;

        public ICommand Command
        {
            get { return _command; }
            set { Set(ref _command, value); }
        }

        public string Label
        {
            get { return _label; }
            private set { Set(ref _label, value); }
        }

        public MapContextMenuItemViewModel(string label)
        {
            Label = label;
        }
    }
}
